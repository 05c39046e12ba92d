namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the EAN-13 barcode element that can be drawn using <see cref="PdfGraphics"/>.
	/// </summary>
	public
#if !Mivoza4Barcode
		class
#else
		partial class
#endif
		PdfEan13Barcode : PdfEanBarcode
	{
		/// <summary>
		/// Creates instance of the <see cref="PdfEan13Barcode"/> class.
		/// </summary>
		public PdfEan13Barcode()
		{

		}

		/// <summary>
		/// Creates instance of the <see cref="PdfEan13Barcode"/> class.
		/// </summary>
		/// <param name="data">The text to encode in the barcode.</param>
		public PdfEan13Barcode(string data)
			: base(data)
		{
		}

		/// <inheritdoc />
		protected override void Initialize()
		{
			base.Initialize();
			separateCheckDigit = false;
			splitData = true;
			requiredLength = new int[] { 12 };
			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}
	}
}
