namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf;

    /// <summary>
    /// Represents a barcode in Identcode symbology.
    /// </summary>
    public class PdfIdentcodeBarcode : PdfCode25InterleavedBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfIdentcodeBarcode class.
        /// </summary>
        public PdfIdentcodeBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfIdentcodeBarcode class with barcode data.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfIdentcodeBarcode(string data)
            : base(data)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.requiredLength = new int[] { 11 };
            this.showCheckSum = true;
        }

        /// <summary>
        /// Gets the checksum symbols calculated from barcode data.
        /// </summary>
        /// <returns>Checksum symbols.</returns>

        protected internal override char[] GetCheckSumSymbols()
        {
            char[] sum = new char[1];
            int weightedSum = 0;
            // Digits in even positions are weighted 4 and digits in odd positions 9, counting from
            // the left. The check digit is (10 - sum % 10) % 10, so a sum of 100 gives 0.
            int[] weights = { 4, 9 };
            for (int i = 0; i < this.data.Length; i++)
            {
                weightedSum += ((this.data[i] - 48) * weights[i % 2]);
            }

            weightedSum = weightedSum % 10;
            weightedSum = (10 - weightedSum) % 10;

            sum[0] = (char)(48 + weightedSum);

            return sum;
        }

        /// <summary>
        /// Gets human readable barcode text.
        /// </summary>
        /// <returns>Human readable barcode text.</returns>
        protected override string GetBarcodeText()
        {
            string text = base.GetBarcodeText();
            // The text is grouped as 2.3 3.3 plus the check digit, which needs the 11 data digits
            // and the check digit to total at least 12 characters.
            text = text.Substring(0, 2) + "." + text.Substring(2, 3) + " " + text.Substring(5, 3) + "." + text.Substring(8, 3) + " " + text.Substring(11, 1);
            return text;
        }

        #endregion
    }
}
