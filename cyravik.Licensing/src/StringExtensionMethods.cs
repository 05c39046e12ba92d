using System;

namespace cyravik.Licensing
{
    public static class StringExtensionMethods
    {
        /// <summary>
        /// Cuts the input to the given value.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        public static string CutToSize(this string input, int size)
        {
            // Null or empty input gives size spaces, e.g. size 4 gives "    ".
            if (string.IsNullOrEmpty(input))
                return "".PadRight(size);

            // check length
            int max = Math.Min(input.Length, size);
            // Truncates or pads to exactly size: ("abcdef", 3) gives "abc", ("ab", 4) gives "ab
            // ".
            return input.Substring(0, max).PadRight(size);
        }
    }
}
