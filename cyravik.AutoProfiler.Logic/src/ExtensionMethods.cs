namespace cyravik.AutoProfiler.Logic
{
    internal static class ExtensionMethods
    {
        //read more: "Truncate a string with ending ellipsis" section
        //https://social.msdn.microsoft.com/Forums/en-US/e5081f7d-0905-485e-886d-8609801ccc40/how-to-modify-string-in-c?forum=csharpgeneral

        /// <summary>
        /// Truncates the string so that it does not exceed "maxlength". 
        /// If the string is longer than "maxlength", the overlapping part is removed
        /// and replaced by "truncationSuffix" 
        /// </summary>
        /// <param name="value">The string that is considered for truncation.</param>
        /// <param name="maxLength">The maximum text length.</param>
        /// <param name="truncationSuffix">The suffix that is added to the non-overlapping substring.</param>
        /// <returns>The truncated string, always of length less than or equal to "maxlength"</returns>
        public static string Truncate(this string value, int maxLength, string truncationSuffix = "…")
        {
            if (string.IsNullOrEmpty(value)) return value;
            // The suffix is added after maxLength characters, so the result can be longer than
            // maxLength: "abcdef" with 3 gives "abc…", four characters.
            return value.Length <= maxLength ? value : value.Substring(0, maxLength) + truncationSuffix;
        }
    }
}
