using System;
using System.IO;

namespace cyravik.Admin.Helpers
{
	/// <summary>
	/// Class containing static helper methods for <see cref="string"/> operations
	/// </summary>
	public static class StringHelper
	{
		/// <summary>
		/// Replaces a <see cref="string"/>s content using a <see cref="StringComparison"/> setting
		/// </summary>
		/// <param name="originalString">The <see cref="string"/> where the replacement should occure in</param>
		/// <param name="oldValue">Value to search for</param>
		/// <param name="newValue">New value to replace with</param>
		/// <param name="comparisonType">The <see cref="StringComparison"/> used</param>
		/// <returns><paramref name="originalString"/> with replaced content</returns>
		/// <see cref="https://stackoverflow.com/a/6275748"/>
		public static string Replace(this string originalString, string oldValue, string newValue, StringComparison comparisonType)
		{
			// Null or empty input is returned unchanged. oldValue must be non-null because IndexOf
			// throws on null, and newValue must be non-null for the Length below.
			if (string.IsNullOrEmpty(originalString)) return originalString;
			int startIndex = 0;
			while (true)
			{
				startIndex = originalString.IndexOf(oldValue, startIndex, comparisonType);
				if (startIndex == -1)
				{
					break;
				}

				originalString = originalString.Substring(0, startIndex) + newValue + originalString.Substring(startIndex + oldValue.Length);

				// Skipping past the inserted text stops a newValue that contains oldValue from
				// being replaced again. For example, "aa" with "a" replaced by "ab" gives "abab".
				startIndex += newValue.Length;
			}

			return originalString;
		}

		/// <summary>
		/// Gets a path with the given path and the given <see cref="string"/> to add in parallel. Can be used to combine <see cref="AppDomain.CurrentDomain.BaseDirectory"/> with a project folder name etc.
		/// </summary>
		/// <param name="path">A <see cref="string"/> containing a valid directory path. Must be existing on file system.</param>
		/// <param name="pathToAdd">A <see cref="string"/> that should be translated to be in parallel to <paramref name="path"/></param>
		/// <returns>A <see cref="string"/> with a path containing <paramref name="path"/> in parallel plus <paramref name="pathToAdd"/></returns>
		/// <example>
		/// path: "C:\MyFolder\Something\bin"
		/// pathToAdd: "..\Host"
		/// Result: "C:\MyFolder\Something\Host"
		/// </example>
		public static string GetParallelPath(string path, string pathToAdd)
		{
			// With a trailing separator, GetParent returns the same folder: "C:\A\bin\" gives
			// "C:\A\bin". A root path has no parent and throws here. Path.Combine keeps ".."
			// segments unresolved.
			return Path.Combine(Directory.GetParent(path).FullName, pathToAdd);
		}

		/// <summary>
		/// Trim trailing backlashes from a path
		/// </summary>
		/// <param name="path">Path to trim</param>
		/// <returns>Path without trailing backlash</returns>
		public static string TrimPathBacktrail(string path)
		{
			// Removes every trailing backslash, so "C:\" becomes "C:". Forward slashes are kept.
			path = path.TrimEnd('\\');
			return path;
		}
	}
}
