using Xunit;

namespace Obsalin.Tests
{
    public class StringHelperTests
    {
        [Fact]
        public void GetBetweenTakesTheFirstStartAndTheNextEnd()
        {
            // The "]" before the first "[" is skipped; the result ends at the first "]" after the
            // start.
            Assert.Equal("b", StringHelper.GetBetween("a]b[b]c[d]", "[", "]"));
            Assert.Equal("", StringHelper.GetBetween("abc]", "[", "]"));
            Assert.Equal("", StringHelper.GetBetween("a[bc", "[", "]"));
        }

        [Fact]
        public void FormatPhoneFiltersThenFormats()
        {
            // With "1" as the third argument, "0123" gives an empty string while "123" is
            // formatted; empty arguments return the input unchanged.
            Assert.Equal("", StringHelper.FormatPhone("0123", "+60 {0}", "1"));
            Assert.Equal("+60 123", StringHelper.FormatPhone("123", "+60 {0}", "1"));
            Assert.Equal("123", StringHelper.FormatPhone("123", "", ""));
        }

        [Fact]
        public void ReplaceByEmptyRemovesEachValue()
        {
            Assert.Equal("0123456", "(012) 345-6".ReplaceByEmpty("(", ")", " ", "-"));
        }
    }
}
