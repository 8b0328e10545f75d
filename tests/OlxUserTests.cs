using Newtonsoft.Json;
using Xunit;

namespace Obsalin.Tests
{
    public class OlxUserTests
    {
        [Fact]
        public void ReadsAUserWithShowroomAddressAndImages()
        {
            // The image id 3000000000 is above Int32.MaxValue (2147483647), so reading it only
            // works if images[].id holds 64-bit values.
            var json = @"{""data"":{""id"":42,""name"":""Ann"",""has_phone"":true,""is_business"":true,
                ""showroom_address"":{""pincode"":""50450"",""addressLine1"":""Jalan 1"",""city"":""Kuala Lumpur"",""latitude"":""3.15""},
                ""images"":[{""external_id"":""x1"",""id"":3000000000,""height"":480,""url"":""http://img/1""}],
                ""locations"":[{""id"":1}]}}";
            var user = JsonConvert.DeserializeObject<OlxUser>(json);
            Assert.Equal(42, user.data.id);
            Assert.True(user.data.has_phone && user.data.is_business);
            // The JSON key is "pincode" but the property is Pincode; Newtonsoft matches member
            // names case-insensitively by default.
            Assert.Equal("50450", user.data.showroom_address.Pincode);
            Assert.Equal("Kuala Lumpur", user.data.showroom_address.city);
            Assert.Equal("3.15", user.data.showroom_address.latitude);
            Assert.Equal(3000000000L, user.data.images[0].id);
            Assert.Equal("http://img/1", user.data.images[0].url);
            Assert.NotNull(user.data.locations);
        }
    }
}
