using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing UPC-A barcode.
    /// </summary>
    public class PdfUpcaBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Create new PdfUpcaBarcode object.
        /// </summary>
        public PdfUpcaBarcode()
            : base()
        {
        }

        /// <summary>
        /// Create new and initialize PdfUpcaBarcode object.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfUpcaBarcode(string data)
            : base(data)
        {
        }
        /// <summary>
        /// Initializes default values for internal data structures.
        /// </summary>
        protected override void Initialize()
        {
            // The base initialization runs first so the UPC-A settings below replace its defaults
            // rather than being replaced by them.
            base.Initialize();
            this.separateCheckDigit = true;
            this.splitData = true;
            // Only 11 data digits are accepted; the check digit is computed and appended, never
            // supplied.
            this.requiredLength = new int[] { 11 };
            this.groupEncodeCount = 6;
            this.groupDisplayCount = 5;
        }


        /// <summary>
        /// Get barcode text.
        /// </summary>
        /// <returns>Barcode text.</returns>
        protected override string GetBarcodeText()
        {
            char[] chk_char = null;
            string temp_data = "";

            // Without the checksum the text is the bare 11 data digits.
            if (this.enableCheckSum)
            {
                chk_char = this.GetCheckSumSymbols();
                temp_data += chk_char[0];

            }
            return this.data + temp_data;
        }
        /// <summary>
        /// Get barcode symbols.
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            string start_char, stop_char;
            if (this.startSymbol != '\0' && this.showStartStopCharacters)
            {
                start_char = new string(this.startSymbol, 1);
            }
            else
            {
                start_char = "";
            }
            if (this.stopSymbol != '\0' && this.showStartStopCharacters)
            {
                stop_char = new string(this.stopSymbol, 1);
            }
            else
            {
                stop_char = "";
            }

            string barcodeText = this.GetBarcodeText();
            // A leading "0" is prepended so the 11 digits plus check digit are encoded as a
            // 13-digit EAN value whose first digit is zero.
            string data = start_char + this.GetDataToEncode("0" + barcodeText) + stop_char;
            return data;
        }
    }
}
