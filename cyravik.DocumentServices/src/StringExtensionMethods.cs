/*
 * Cuts text past maxLength and appends "...", so output may be three characters longer.
 */
namespace cyravik.DocumentServices
{
    public static class StringExtensionMethods
    {
        public static string Truncate(this string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength) + "...";
        }
    }
}
