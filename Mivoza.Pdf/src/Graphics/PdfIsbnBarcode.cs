namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a barcode in Isbn barcode symbology.
    /// </summary>
    public class PdfIsbnBarcode : PdfEanBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfIsbnBarcode class.
        /// </summary>
        public PdfIsbnBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfIsbnBarcode class with barcode data.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfIsbnBarcode(string data) : base(data)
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
            this.separateCheckDigit = false;  // isbn does not have separate check digit
            this.splitData = true;
            // Nine data digits plus the 978 prefix and the check digit make 13 characters, and the
            // first 9 is not encoded.
            this.requiredLength = new int[] { 9 };   // barcode data size
            // After the first digit is dropped, 12 characters remain, split into two groups of 6
            // for both encoding and display.
            this.groupEncodeCount = 6;    // to be encoded / displayed in first group
            this.groupDisplayCount = 6;
        }

        protected override string GetDataPrefix()
        {
            // The prefix is part of the displayed text and of the checksum, but it is not part of
            // the data the caller supplies.
            return "978";
        }
        #endregion
    }
}
