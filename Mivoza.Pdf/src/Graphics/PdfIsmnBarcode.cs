/*
 * Reconfigures the EAN base, after its own Initialize runs, for nine-digit data with prefix 979,
 * an inline check digit and group counts of six.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfIsmnBarcode : PdfEanBarcode
	{
        public PdfIsmnBarcode()
		{
		}

		public PdfIsmnBarcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			separateCheckDigit = false;
			splitData = true;
			requiredLength = new[] { 9 };
			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		protected override string GetDataPrefix()
		{
			return "979";
		}
	}
}
