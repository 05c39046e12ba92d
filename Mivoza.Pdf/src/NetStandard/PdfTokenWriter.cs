using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Writes PDF tokens (text, numbers, file header) to an output stream.
	/// </summary>
	internal static class PdfTokenWriter
	{
		private static readonly byte[] headerMarker = new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' };

		/// <summary>
		/// Writes the text one byte per character (Latin-1).
		/// </summary>
		internal static void Write(Stream stream, string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			byte[] data = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				data[i] = (byte)text[i];
			}
			stream.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Writes the bytes as they are.
		/// </summary>
		internal static void Write(Stream stream, byte[] data)
		{
			if (data != null)
			{
				stream.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// Writes the numbers, each followed by one space.
		/// </summary>
		internal static void WriteNumbers(Stream stream, params double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				Write(stream, FormatNumber(values[i]));
				stream.WriteByte((byte)' ');
			}
		}

		/// <summary>
		/// Writes count numbers of the array from offset, each followed by one space.
		/// </summary>
		internal static void WriteNumbers(Stream stream, double[] values, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				Write(stream, FormatNumber(values[i]));
				stream.WriteByte((byte)' ');
			}
		}

		/// <summary>
		/// Writes the integers, each followed by one space.
		/// </summary>
		internal static void WriteIntegers(Stream stream, long[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				Write(stream, values[i].ToString(CultureInfo.InvariantCulture));
				stream.WriteByte((byte)' ');
			}
		}

		/// <summary>
		/// Writes colour components followed by the colour operator: count 1 gives G/g, 3 gives
		/// RG/rg, 4 gives K/k, any other count SCN/scn. Upper case is the stroking operator.
		/// </summary>
		internal static void WriteColor(Stream stream, double[] values, int offset, int count, bool stroke)
		{
			for (int i = offset; i < offset + count; i++)
			{
				Write(stream, FormatNumber(values[i]));
				stream.WriteByte((byte)' ');
			}

			string op;
			switch (count)
			{
				case 1:
					op = "G";
					break;
				case 3:
					op = "RG";
					break;
				case 4:
					op = "K";
					break;
				default:
					op = "SCN";
					break;
			}

			Write(stream, (stroke ? op : op.ToLowerInvariant()) + "\n");
		}

		/// <summary>
		/// Writes a ready-made piece of content (for example a path in content stream syntax)
		/// followed by a line end.
		/// </summary>
		internal static void WriteContent(Stream stream, string content)
		{
			Write(stream, content);
			stream.WriteByte((byte)'\n');
		}

		/// <summary>
		/// Writes the file header for the given version, for example "1.4", followed by the
		/// binary marker line.
		/// </summary>
		internal static void WriteHeader(Stream stream, string version)
		{
			Write(stream, "%PDF-" + version + "\n");
			stream.Write(headerMarker, 0, headerMarker.Length);
		}

		/// <summary>
		/// Formats a number in PDF syntax: integers without a decimal point, reals with up to six
		/// decimals and never in exponent form.
		/// </summary>
		internal static string FormatNumber(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return "0";
			}

			if ((value == Math.Floor(value)) && (Math.Abs(value) < 1e15))
			{
				return ((long)value).ToString(CultureInfo.InvariantCulture);
			}

			string text = value.ToString("0.######", CultureInfo.InvariantCulture);
			return text == "-0" ? "0" : text;
		}
	}
}
