namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf;
    using System;

    /// <summary>
    /// Represents a barcode in FedEx Ground 96 barcode symbology.
    /// </summary>
    public class PdfFedExGround96Barcode : PdfCode128CBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfFedExGround96Barcode class.
        /// </summary>
        public PdfFedExGround96Barcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFedExGround96Barcode class with barcode data.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfFedExGround96Barcode(string data)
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
            this.allowedSymbols = "0123456789";
            this.requiredLength = new int[] { 7 + 7 + 7 };
            this.showCheckSum = true;
            this.enableCheckSum = true;
        }

        /// <summary>
        /// Gets human readable barcode text.
        /// </summary>
        /// <returns>Human readable barcode text.</returns>
        protected override string GetBarcodeText()
        {
            string barcodeData = this.GetDataForChecksum();
            // Shows the data as (first 7 digits), then the next 7, then the rest including the
            // appended check digit. This requires a total length of at least 14.
            return "(" + barcodeData.Substring(0, 7) + ") " + barcodeData.Substring(7, 7) + " " + barcodeData.Substring(14);
        }

        /// <summary>
        /// Gets data that needs to be encoded and used in checksum.
        /// </summary>
        /// <returns>Checksum data.</returns>
        protected internal override string GetDataForChecksum()
        {
            // Only the 14 digits that follow the first 7 are used in the check digit. Even
            // positions are weighted 1 and odd positions 3, and the result is (10 - sum % 10) %
            // 10, so a sum of 40 gives 0 and not 10.
            string checkSumData = this.data.Substring(7, 14);
            int index = 0;
            int sum1 = 0;
            int sum2 = 0;
            while (index < checkSumData.Length)
            {
                if (index % 2 == 0)
                {
                    sum1 += (checkSumData[index] - 48);
                }
                else
                {
                    sum2 += 3 * (checkSumData[index] - 48);
                }

                index++;
            }

            int sumF = (sum1 + sum2) % 10;
            sumF = (10 - sumF) % 10;

            return this.data + ((char)(sumF + 48)).ToString();
        }

        protected override string GetBarcodeSymbols()
        {
            // calculate checkSum and add control bytes
            string startStopSymbol;
            string stopSymbolText;
            string checkSumSymbolsText;

            if (this.startSymbol != Char.MinValue && this.showStartStopCharacters)
            {
                startStopSymbol = new string(this.startSymbol, 1);
            }
            else
            {
                startStopSymbol = "";
            }

            if (this.stopSymbol != Char.MinValue && this.showStartStopCharacters)
            {
                stopSymbolText = new string(this.stopSymbol, 1);
            }
            else
            {
                stopSymbolText = "";
            }

            // The ð character is placed right after the start symbol and before the encoded data;
            // what it encodes is defined by the base class.
            string middleCharacter = new string('ð', 1);

            char[] checkSumSymbols = this.GetCheckSumSymbols();

            checkSumSymbolsText = checkSumSymbols[0].ToString();

            string barcodeText = this.GetDataForChecksum();

            string barcodeData = startStopSymbol + middleCharacter + this.GetDataToEncode(barcodeText) + checkSumSymbolsText + stopSymbolText;

            return barcodeData;
        }

        #endregion
    }
}
