using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// WinAnsiEncoding (Windows code page 1252): the default encoding of simple fonts, also
	/// used to turn PDF tokens and keywords into text and back.
	/// </summary>
	internal class PdfWinAnsiEncoding : PdfSingleByteEncoding
	{
		private static readonly PdfWinAnsiEncoding instance = new PdfWinAnsiEncoding();

		// Characters of the codes 0x80-0x9F; codes WinAnsi leaves undefined keep their own value.
		private const string upperControlRange =
			"\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F" +
			"\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178";

		internal PdfWinAnsiEncoding()
		{
			char[] chars = new char[256];
			for (int code = 0; code < 256; code++)
			{
				this.codes[code] = (byte)code;
				chars[code] = (code >= 0x80 && code <= 0x9F) ? upperControlRange[code - 0x80] : (char)code;
			}
			this.characters = new string(chars);
		}

		/// <summary>
		/// Shared instance for conversions that do not change the table.
		/// </summary>
		internal static PdfWinAnsiEncoding FreePlugin
		{
			get { return instance; }
		}
	}
}
