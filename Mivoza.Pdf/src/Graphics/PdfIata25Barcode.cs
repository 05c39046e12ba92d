/*
 * Configures a digit-only barcode whose symbols are listed directly in symbolTable. Initialize
 * sets the start and stop characters, the allowed digits, a wide-to-narrow ratio of 2 and one
 * width pattern per digit, leaving layout and drawing to the base class.
 */
namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Represents a barcode in IATA Code 2 of 5 symbology.
    /// </summary>
    public class PdfIata25Barcode : PdfCode25Barcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfIata25Barcode class.
        /// </summary>
        public PdfIata25Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfIata25Barcode class with barcode data.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfIata25Barcode(string data) : base(data)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // This method does not call base.Initialize, so the values set here are the only ones
            // it provides. The start and stop keys are characters outside the digits, so all
            // twelve entries share one table.
            this.startSymbol = 'þ';
            this.stopSymbol = 'ÿ';
            this.allowedSymbols = "0123456789";
            this.wideToNarrowRatio = 2;

            // Each digit entry has nine widths of 1 or 2, with exactly two 2s, both at even
            // positions. The start entry holds three 1s, and the stop entry starts with a 2.
            this.symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 2, 1, 2, 1, 1 });
            this.symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 1, 1, 1, 1, 2 });
            this.symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 1, 1, 1, 1, 2 });
            this.symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 1, 2, 1, 1, 1, 1, 1, 1 });
            this.symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 1, 2, 1, 1, 1, 2 });
            this.symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 1, 1, 2, 1, 1, 1, 1 });
            this.symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 2, 1, 2, 1, 1, 1, 1 });
            this.symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 2, 1, 2 });
            this.symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 1, 1, 1, 2, 1, 1 });
            this.symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 2, 1, 1, 1, 2, 1, 1 });
            this.symbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[] { 1, 1, 1 });
            this.symbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 2, 1, 1 });
        }

        #endregion
    }
}
