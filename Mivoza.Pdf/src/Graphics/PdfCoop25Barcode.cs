using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the COOP 2 of 5 barcode element that can be drawn using <see cref="PdfGraphics"/>.
	/// </summary>
	public 
#if !Mivoza4Barcode
		class 
#else
		partial class
#endif
		PdfCoop25Barcode : PdfCode25Barcode
	{
		/// <summary>
		/// Creates instance of the <see cref="PdfCoop25Barcode"/> class.
		/// </summary>
		public PdfCoop25Barcode()
		{

		}

		/// <summary>
		/// Creates instance of the <see cref="PdfCoop25Barcode"/> class.
		/// </summary>
		/// <param name="data">The text to encode in the barcode.</param>
		public PdfCoop25Barcode(string data)
			: base(data)
		{
		}

		/// <inheritdoc />
		protected override void Initialize()
		{
			startSymbol = '\xFE';
			stopSymbol = '\xFF';
			allowedSymbols = "0123456789";
			wideToNarrowRatio = 2.0d;

			symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 2, 2, 1, 1, 1 });
			symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 2 });
			symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 2 });
			symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 1, 2, 2, 1 });
			symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 2 });
			symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1 });
			symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 2, 1, 1, 1, 2 });
			symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 2, 1, 1 });
			symbolTable['\xFE'] = new BarcodeSymbol('\xFE', 0, new byte[] { 2, 1, 2 });
			symbolTable['\xFF'] = new BarcodeSymbol('\xFF', 0, new byte[] { 1, 2, 2 });
		}
	}
}
