using System;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Byte-level helpers of the PDF syntax: white space, byte search, name escaping.
	/// </summary>
	internal static class PdfSyntaxHelper
	{
		private static readonly Random nameRandom = new Random();

		/// <summary>
		/// True for the PDF white-space characters NUL, TAB, LF, FF, CR and SPACE.
		/// </summary>
		internal static bool IsWhiteSpace(int value)
		{
			return (value == 0) || (value == 9) || (value == 10) || (value == 12) || (value == 13) || (value == 32);
		}

		/// <summary>
		/// Compares count bytes of two buffers starting at the given offsets.
		/// </summary>
		internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
		{
			if ((firstOffset + count > first.Length) || (secondOffset + count > second.Length))
			{
				return false;
			}

			for (int i = 0; i < count; i++)
			{
				if (first[firstOffset + i] != second[secondOffset + i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the index of the first occurrence of pattern in buffer at or after offset, or
		/// -1.
		/// </summary>
		internal static int IndexOf(byte[] buffer, int offset, byte[] pattern)
		{
			for (int i = offset; i <= buffer.Length - pattern.Length; i++)
			{
				if (BytesEqual(buffer, i, pattern, 0, pattern.Length))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Escapes a name for writing: delimiters, white space, '#' and bytes outside 33-126 are
		/// written as #xx. Without the slash flag the name has no leading slash.
		/// </summary>
		internal static string EscapeName(string name, bool hasLeadingSlash)
		{
			if (name == null)
			{
				return null;
			}

			int start = (hasLeadingSlash && name.StartsWith("/", StringComparison.Ordinal)) ? 1 : 0;
			StringBuilder sb = new StringBuilder(name.Length + 4);
			if (start == 1)
			{
				sb.Append('/');
			}

			byte[] bytes = Encoding.UTF8.GetBytes(name.Substring(start));
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = bytes[i];
				if ((b < 33) || (b > 126) || (b == '#') || (b == '/') || (b == '%') || (b == '(') || (b == ')') ||
					(b == '<') || (b == '>') || (b == '[') || (b == ']') || (b == '{') || (b == '}'))
				{
					sb.Append('#');
					sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
				}
				else
				{
					sb.Append((char)b);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Escapes a name given without its leading slash.
		/// </summary>
		internal static string EscapeName(string name)
		{
			return EscapeName(name, false);
		}

		/// <summary>
		/// Reverses the #xx escapes of a name (for example "text#2Fplain" gives "text/plain").
		/// </summary>
		internal static string UnescapeName(string name)
		{
			if ((name == null) || (name.IndexOf('#') < 0))
			{
				return name;
			}

			byte[] bytes = new byte[name.Length];
			int count = 0;
			for (int i = 0; i < name.Length; i++)
			{
				int value;
				if ((name[i] == '#') && (i + 2 < name.Length) && int.TryParse(name.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
				{
					bytes[count++] = (byte)value;
					i += 2;
				}
				else
				{
					bytes[count++] = (byte)name[i];
				}
			}

			return Encoding.UTF8.GetString(bytes, 0, count);
		}

		/// <summary>
		/// Returns a random name of the given length made of upper-case letters, used for new
		/// resource names.
		/// </summary>
		internal static string RandomName(int length)
		{
			char[] chars = new char[length];
			lock (nameRandom)
			{
				for (int i = 0; i < length; i++)
				{
					chars[i] = (char)('A' + nameRandom.Next(26));
				}
			}

			return new string(chars);
		}

		/// <summary>
		/// Reads an enum member from a name value ("/Row" or "Row"); an empty or unknown value
		/// gives the default.
		/// </summary>
		internal static T ParseEnumName<T>(string value, T defaultValue) where T : struct
		{
			if (string.IsNullOrEmpty(value))
			{
				return defaultValue;
			}

			T result;
			return Enum.TryParse<T>(value.TrimStart('/'), out result) ? result : defaultValue;
		}
	}
}
