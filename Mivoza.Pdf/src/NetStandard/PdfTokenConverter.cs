using System;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Conversions between PDF tokens and .NET values: numbers, text strings, dates, hex strings.
	/// </summary>
	internal static class PdfTokenConverter
	{
		// PDFDocEncoding characters 0x18-0x1F and 0x80-0xA0 that differ from Latin-1.
		private static readonly char[] pdfDocLow = new char[] { '\u02D8', '\u02C7', '\u02C6', '\u02D9', '\u02DD', '\u02DB', '\u02DA', '\u02DC' };
		private static readonly char[] pdfDocHigh = new char[]
		{
			'\u2022', '\u2020', '\u2021', '\u2026', '\u2014', '\u2013', '\u0192', '\u2044', '\u2039', '\u203A', '\u2212', '\u2030', '\u201E', '\u201C', '\u201D', '\u2018',
			'\u2019', '\u201A', '\u2122', '\uFB01', '\uFB02', '\u0141', '\u0152', '\u0160', '\u0178', '\u017D', '\u0131', '\u0142', '\u0153', '\u0161', '\u017E', '\uFFFD',
			'\u20AC'
		};

		/// <summary>
		/// Reads a PDF number token, for example "12", "-3.5", ".25" or "+4.".
		/// </summary>
		internal static double ParseNumber(byte[] buffer, int offset, int length)
		{
			bool negative = false;
			double value = 0;
			double scale = 0;
			for (int i = offset; i < offset + length; i++)
			{
				int b = buffer[i];
				if (b == '-')
				{
					// A second minus (as in "--5") is ignored, like readers do.
					if ((value == 0) && (scale == 0))
					{
						negative = true;
					}
				}
				else if (b == '.')
				{
					if (scale == 0)
					{
						scale = 1;
					}
				}
				else if ((b >= '0') && (b <= '9'))
				{
					if (scale == 0)
					{
						value = value * 10 + (b - '0');
					}
					else
					{
						scale /= 10;
						value += (b - '0') * scale;
					}
				}
			}

			return negative ? -value : value;
		}

		/// <summary>
		/// Decodes a PDF text string: UTF-16BE or UTF-8 when it starts with a byte order mark,
		/// otherwise PDFDocEncoding.
		/// </summary>
		internal static string DecodeTextString(byte[] data, int offset, int length)
		{
			if ((length >= 2) && (data[offset] == 0xFE) && (data[offset + 1] == 0xFF))
			{
				return Encoding.BigEndianUnicode.GetString(data, offset + 2, (length - 2) & ~1);
			}
			if ((length >= 3) && (data[offset] == 0xEF) && (data[offset + 1] == 0xBB) && (data[offset + 2] == 0xBF))
			{
				return Encoding.UTF8.GetString(data, offset + 3, length - 3);
			}

			char[] chars = new char[length];
			for (int i = 0; i < length; i++)
			{
				int b = data[offset + i];
				if ((b >= 0x18) && (b <= 0x1F))
				{
					chars[i] = pdfDocLow[b - 0x18];
				}
				else if ((b >= 0x80) && (b <= 0xA0))
				{
					chars[i] = pdfDocHigh[b - 0x80];
				}
				else
				{
					chars[i] = (char)b;
				}
			}

			return new string(chars);
		}

		/// <summary>
		/// Encodes a text string: PDFDocEncoding when every character has a code there, otherwise
		/// UTF-16BE with byte order mark. Null gives null.
		/// </summary>
		internal static byte[] EncodeTextString(string text)
		{
			if (text == null)
			{
				return null;
			}

			byte[] data = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				int code = -1;
				if ((c < 0x18) || ((c > 0x1F) && (c < 0x80)) || ((c > 0xA0) && (c <= 0xFF)))
				{
					code = c;
				}
				else
				{
					int low = Array.IndexOf(pdfDocLow, c);
					int high = Array.IndexOf(pdfDocHigh, c);
					if (low >= 0)
					{
						code = 0x18 + low;
					}
					else if ((high >= 0) && (c != '\uFFFD'))
					{
						code = 0x80 + high;
					}
				}

				if (code < 0)
				{
					byte[] unicode = Encoding.BigEndianUnicode.GetBytes(text);
					byte[] result = new byte[unicode.Length + 2];
					result[0] = 0xFE;
					result[1] = 0xFF;
					Array.Copy(unicode, 0, result, 2, unicode.Length);
					return result;
				}

				data[i] = (byte)code;
			}

			return data;
		}

		/// <summary>
		/// Formats a date as a PDF date string, for example "D:20240131142500+01'00'".
		/// </summary>
		internal static string FormatDate(DateTime value)
		{
			string text = "D:" + value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			if (value.Kind == DateTimeKind.Utc)
			{
				return text + "Z";
			}

			TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(value);
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			offset = offset.Duration();
			return text + string.Format(CultureInfo.InvariantCulture, "{0}{1:00}'{2:00}'", sign, offset.Hours, offset.Minutes);
		}

		/// <summary>
		/// Formats a date for XMP, for example "2024-01-31T14:25:00+01:00".
		/// </summary>
		internal static string FormatXmpDate(DateTime value)
		{
			if (value.Kind == DateTimeKind.Utc)
			{
				return value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + "Z";
			}

			TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(value);
			string sign = offset < TimeSpan.Zero ? "-" : "+";
			offset = offset.Duration();
			return value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) + string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}", sign, offset.Hours, offset.Minutes);
		}

		/// <summary>
		/// Reads a PDF date string ("D:YYYYMMDDHHmmSSOHH'mm'", every part after the year optional)
		/// as local time. Text that is no date gives DateTime.MinValue.
		/// </summary>
		internal static DateTime ParseDate(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return DateTime.MinValue;
			}

			string s = text.Trim();
			if (s.StartsWith("D:", StringComparison.Ordinal))
			{
				s = s.Substring(2);
			}

			int[] parts = new int[] { 0, 1, 1, 0, 0, 0 };
			int[] widths = new int[] { 4, 2, 2, 2, 2, 2 };
			int pos = 0;
			for (int i = 0; i < parts.Length; i++)
			{
				if ((pos + widths[i] > s.Length) || !IsDigits(s, pos, widths[i]))
				{
					if (i == 0)
					{
						return DateTime.MinValue;
					}
					break;
				}
				parts[i] = int.Parse(s.Substring(pos, widths[i]), CultureInfo.InvariantCulture);
				pos += widths[i];
			}

			DateTime result;
			try
			{
				result = new DateTime(parts[0], Math.Max(1, parts[1]), Math.Max(1, parts[2]), parts[3], parts[4], parts[5]);
			}
			catch (ArgumentOutOfRangeException)
			{
				return DateTime.MinValue;
			}

			if (pos < s.Length)
			{
				char sign = s[pos];
				if (sign == 'Z')
				{
					return DateTime.SpecifyKind(result, DateTimeKind.Utc).ToLocalTime();
				}
				if ((sign == '+') || (sign == '-'))
				{
					string rest = s.Substring(pos + 1).Replace("'", "");
					int hours = (rest.Length >= 2) && IsDigits(rest, 0, 2) ? int.Parse(rest.Substring(0, 2), CultureInfo.InvariantCulture) : 0;
					int minutes = (rest.Length >= 4) && IsDigits(rest, 2, 2) ? int.Parse(rest.Substring(2, 2), CultureInfo.InvariantCulture) : 0;
					TimeSpan offset = new TimeSpan(hours, minutes, 0);
					DateTime utc = sign == '+' ? result - offset : result + offset;
					return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
				}
			}

			return result;
		}

		/// <summary>
		/// Formats bytes as a PDF hex string with its angle brackets, for example "&lt;0AFF&gt;".
		/// </summary>
		internal static string FormatHexString(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2 + 2);
			sb.Append('<');
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("X2", CultureInfo.InvariantCulture));
			}
			sb.Append('>');
			return sb.ToString();
		}

		private static bool IsDigits(string s, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				if ((s[i] < '0') || (s[i] > '9'))
				{
					return false;
				}
			}
			return true;
		}
	}
}
