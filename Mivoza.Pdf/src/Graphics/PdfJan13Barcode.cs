/*
 * Reconfigures the EAN base, after its own Initialize runs, for ten-digit data with prefix 49, an
 * inline check digit and group counts of six.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfJan13Barcode : PdfEanBarcode
	{
        public PdfJan13Barcode()
		{
		}

		public PdfJan13Barcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			separateCheckDigit = false;
			splitData = true;
			requiredLength = new[] { 10 };
			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		protected override string GetDataPrefix()
		{
		    return "49";
		}
	}
}
