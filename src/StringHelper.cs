using System;

namespace Obsalin
{
    public static class StringHelper
    {
        /// <summary>
        /// The text between the first start and the next end after it; empty when either is missing.
        /// </summary>
        public static string GetBetween(string text, string start, string end)
        {
            var from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0) return "";
            from += start.Length;
            var to = text.IndexOf(end, from, StringComparison.Ordinal);
            return to < 0 ? "" : text.Substring(from, to - from);
        }

        /// <summary>
        /// Empty when filterInitial is set and the phone does not start with it; else the phone put
        /// into format at {0} where format is set; else the phone as it is.
        /// </summary>
        public static string FormatPhone(string phone, string format, string filterInitial)
        {
            if (!string.IsNullOrEmpty(filterInitial) && !phone.StartsWith(filterInitial, StringComparison.Ordinal)) return "";
            return string.IsNullOrEmpty(format) ? phone : format.Replace("{0}", phone);
        }

        /// <summary>
        /// Splits at each separator string, as .NET Framework's string has no such overload.
        /// </summary>
        public static string[] Split(this string text, string separator, StringSplitOptions options)
            => text.Split(new[] { separator }, options);

        public static string ReplaceByEmpty(this string text, params string[] values)
        {
            foreach (var value in values) text = text.Replace(value, "");
            return text;
        }
    }

    public class RandomGenerator
    {
        private static readonly Random Random = new Random();

        /// <summary>
        /// A number from min to max, both ends possible.
        /// </summary>
        public int RandomNumber(int min, int max)
        {
            lock (Random) return Random.Next(min, max + 1);
        }
    }
}
