namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// PDFDocEncoding (PDF 32000-1, Annex D) as a font encoding: Latin-1 with the codes 0x18-0x1F
	/// and 0x80-0xA0 taken from the PDFDocEncoding table that PdfTokenConverter uses for text strings.
	/// </summary>
	internal class PdfDocEncoding : PdfSingleByteEncoding
	{
		private static readonly PdfDocEncoding instance = new PdfDocEncoding();

		internal PdfDocEncoding()
		{
			byte[] codes = new byte[256];
			for (int code = 0; code < 256; code++)
			{
				this.codes[code] = (byte)code;
				codes[code] = (byte)code;
			}
			// Single bytes never start with a byte order mark, so every code is read as PDFDocEncoding.
			char[] chars = new char[256];
			for (int code = 0; code < 256; code++)
			{
				chars[code] = PdfTokenConverter.DecodeTextString(codes, code, 1)[0];
			}
			this.characters = new string(chars);
		}

		/// <summary>
		/// Shared instance for conversions that do not change the table.
		/// </summary>
		internal static PdfDocEncoding FreePlugin
		{
			get { return instance; }
		}
	}
}
