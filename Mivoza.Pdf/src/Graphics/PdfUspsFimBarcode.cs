using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing USPS FIM barcode.
    /// </summary>
    public class PdfUspsFimBarcode : Pdf1DBarcode
    {

        /// <summary>
        /// Create new PdfUspsFimBarcode object.
        /// </summary>
        public PdfUspsFimBarcode() : base()
        {
        }

        /// <summary>
        /// Create new and initialize PdfUspsFimBarcode object.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfUspsFimBarcode(string data) : base(data)
        {
        }


        /// <summary>
        /// Initializes default values for internal data structures.
        /// </summary>
        protected override void Initialize()
        {
            // FIM uses no start or stop symbols and no checksum, so exactly one letter makes up
            // the whole code.
            this.startSymbol = '\0';
            this.stopSymbol = '\0';
            this.enableCheckSum = false;
            this.showCheckSum = false;
            this.allowedSymbols = "ABCD";
            this.intercharacterGapSize = 0;
            // Exactly one symbol from A to D is accepted.
            this.requiredLength = new int[] { 1 };

            // No human-readable text is drawn for FIM.
            this.barcodeTextPosition = PdfBarcodeTextPosition.None;


            // Each pattern is a fixed sequence of element widths registered under its letter. The
            // four patterns have different lengths, so the barcode width depends on the letter.
            this.symbolTable['A'] = new BarcodeSymbol('A', 0, new byte[] { 1, 1, 1, 5, 1, 5, 1, 1, 1 });
            this.symbolTable['B'] = new BarcodeSymbol('B', 1, new byte[] { 1, 3, 1, 1, 1, 3, 1, 1, 1, 3, 1 });
            this.symbolTable['C'] = new BarcodeSymbol('C', 2, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1, 1, 1 });
            this.symbolTable['D'] = new BarcodeSymbol('D', 3, new byte[] { 1, 1, 1, 1, 1, 3, 1, 3, 1, 1, 1, 1, 1 });
        }
    }
}
