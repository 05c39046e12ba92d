using System;
using System.IO;
using System.Linq;
using System.Text;

namespace cyravik.Contract.Helpers
{
    /// <summary>
    /// File name and string helpers used by the EmailAction when it stores attachments in temporary files.
    /// </summary>
    internal static class clsHelper
    {
        /// <summary>
        /// Drops every character that is not allowed in a file name, so an object name can be used as one.
        /// </summary>
        public static string CleanString(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            char[] invalidChars = Path.GetInvalidFileNameChars();
            return new string(input.Where(c => !invalidChars.Contains(c)).ToArray());
        }

        /// <summary>
        /// Cuts the input to at most size characters.
        /// </summary>
        public static string CutToSize(string input, int size)
        {
            if (input == null || input.Length <= size)
                return input;
            return input.Substring(0, Math.Max(size, 0));
        }

        /// <summary>
        /// Returns folder\baseFileName + fileExtension, or with (1), (2), ... appended to the base name while that file exists.
        /// </summary>
        public static string GetUniqueFileName(string folder, string baseFileName, string fileExtension)
        {
            int pass = 0;
            FileInfo fi = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));
            while (fi.Exists)
            {
                pass++;
                fi = new FileInfo(Path.Combine(folder, baseFileName + $"({pass}){fileExtension}"));
            }
            return fi.FullName;
        }

        /// <summary>
        /// string.Replace with a StringComparison (the framework has it from .NET Core 2.0 on); a null newValue removes the matches.
        /// </summary>
        public static string Replace(this string str, string oldValue, string newValue, StringComparison comparisonType)
        {
            StringBuilder result = new StringBuilder();
            int position = 0;
            int index;
            while ((index = str.IndexOf(oldValue, position, comparisonType)) >= 0)
            {
                result.Append(str, position, index - position).Append(newValue);
                position = index + oldValue.Length;
            }
            return result.Append(str, position, str.Length - position).ToString();
        }
    }
}
