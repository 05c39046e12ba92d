using Mivoza.Pdf.Core;
using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing USPS PIC barcode.
    /// </summary>
    public class PdfUspsPicBarcode : PdfCode128CBarcode
    {

        /// <summary>
        /// Create new PdfUspsPicBarcode object.
        /// </summary>
        public PdfUspsPicBarcode()
            : base()
        {
        }

        /// <summary>
        /// Create new and initialize PdfUspsPicBarcode object.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfUspsPicBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes default values for internal data structures.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.allowedSymbols = "0123456789";
            // A tracking number is 21 or 29 digits before the check digit is added.
            this.requiredLength = new int[] { 21, 29 };
            this.showCheckSum = true;
            this.enableCheckSum = true;
        }


        /// <summary>
        /// Get barcode text.
        /// </summary>
        /// <returns>Barcode text.</returns>
        protected override string GetBarcodeText()
        {
            string originalData = this.GetDataForChecksum();
            // Numbers starting with "91", and numbers shorter than 28 characters including the
            // check digit, use a 4-4-4-4-4 grouping with the rest at the end. All others use a
            // 3-5-4-4-4-4-4 grouping.
            if (originalData.StartsWith("91") || originalData.Length < 28)
            {
                return originalData.Substring(0, 4) + " " + originalData.Substring(4, 4) + " " + originalData.Substring(8, 4) + " " +
               originalData.Substring(12, 4) + " " + originalData.Substring(16, 4) + " " + originalData.Substring(20);
            }
            else
            {
                return originalData.Substring(0, 3) + " " + originalData.Substring(3, 5) + " " + originalData.Substring(8, 4) + " " +
               originalData.Substring(12, 4) + " " + originalData.Substring(16, 4) + " " + originalData.Substring(20, 4) + " " +
               originalData.Substring(24, 4) + " " + originalData.Substring(28);
            }
        }

        /// <summary>
        /// Get data for calculating checksum.
        /// </summary>
        /// <returns>Data for calculating checksum.</returns>
        protected internal override string GetDataForChecksum()
        {
            string trackingNumber = this.data;
            // With a "420" prefix, the first 8 characters are left out of the checksum but kept in
            // the returned data.
            if (trackingNumber.StartsWith("420"))
            {
                trackingNumber = trackingNumber.Substring(8, trackingNumber.Length - 8);
            }

            int x = 0, s = 0;
            for (int i = 0; i < trackingNumber.Length; i++)
            {
                // Digits at even positions, counted from the left starting at 0, are weighted 3,
                // and the others 1. For example, "12" gives 3*1 + 2 = 5, so the check digit is 5.
                if (i % 2 == 0)
                {
                    x += 3 * (trackingNumber[i] - '0');
                }
                else
                {
                    s += trackingNumber[i] - '0';
                }
            }
            int z = (x + s) % 10;
            // This maps a sum that ends in 0 to check digit 0 instead of 10.
            z = (10 - z) % 10;
            return this.data + ((char)(z + '0')).ToString();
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


            string S74 = new string('\u00F0', 1);
            char[] checkSymbols = this.GetCheckSumSymbols();
            string originalData = this.GetDataForChecksum();

            // The check symbol goes after the data that already carries the computed check digit.
            string data = start_char + S74 + this.GetDataToEncode(originalData) + checkSymbols[0] + stop_char;
            return data;
        }
    }
}
