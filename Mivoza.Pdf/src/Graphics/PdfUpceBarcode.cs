/*
 * Encodes seven-digit UPC-E data: a leading digit that must be 0 or 1, followed by six digits. The
 * check digit is computed by expanding the data to its eleven-digit UPC-A form and running the
 * inherited check-sum on that form, but it is appended to the original seven digits for display.
 * The leading digit and the check digit together pick one row of colorCollection. That row shifts
 * each of the six encoded digit codes by 0 or 16, so no separate check character is drawn.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using System;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing UPC-E barcode.
    /// </summary>
    public class PdfUpceBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Holds 20 rows of six offsets. Rows 0–9 are chosen by the check digit when the leading
        /// digit is 0, and rows 10–19 when it is 1.
        /// </summary>
        private byte[][] colorCollection;

        /// <summary>
        /// Create new PdfUpceBarcode object.
        /// </summary>
        public PdfUpceBarcode()
            : base()
        {
        }
        /// <summary>
        /// Create new and initialize PdfUpceBarcode object.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfUpceBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes default values for internal data structures.
        /// </summary>
        protected override void Initialize()
        {
            // Runs first because the symbol table it builds is extended at the end of this method.
            base.Initialize();
            this.separateCheckDigit = true;
            this.splitData = false;
            // One leading digit plus six encoded digits; ExpandToUpca reads index 6, so shorter
            // data would fail there.
            this.requiredLength = new int[] { 7 };

            this.colorCollection = new byte[20][];
            this.colorCollection[0] = new byte[] { 16, 16, 16, 0, 0, 0 };
            this.colorCollection[1] = new byte[] { 16, 16, 0, 16, 0, 0 };
            this.colorCollection[2] = new byte[] { 16, 16, 0, 0, 16, 0 };
            this.colorCollection[3] = new byte[] { 16, 16, 0, 0, 0, 16 };
            this.colorCollection[4] = new byte[] { 16, 0, 16, 16, 0, 0 };
            this.colorCollection[5] = new byte[] { 16, 0, 0, 16, 16, 0 };
            this.colorCollection[6] = new byte[] { 16, 0, 0, 0, 16, 16 };
            this.colorCollection[7] = new byte[] { 16, 0, 16, 0, 16, 0 };
            this.colorCollection[8] = new byte[] { 16, 0, 16, 0, 0, 16 };
            this.colorCollection[9] = new byte[] { 16, 0, 0, 16, 0, 16 };
            this.colorCollection[10] = new byte[] { 0, 0, 0, 16, 16, 16 };
            this.colorCollection[11] = new byte[] { 0, 0, 16, 0, 16, 16 };
            this.colorCollection[12] = new byte[] { 0, 0, 16, 16, 0, 16 };
            this.colorCollection[13] = new byte[] { 0, 0, 16, 16, 16, 0 };
            this.colorCollection[14] = new byte[] { 0, 16, 0, 0, 16, 16 };
            this.colorCollection[15] = new byte[] { 0, 16, 16, 0, 0, 16 };
            this.colorCollection[16] = new byte[] { 0, 16, 16, 16, 0, 0 };
            this.colorCollection[17] = new byte[] { 0, 16, 0, 16, 0, 16 };
            this.colorCollection[18] = new byte[] { 0, 16, 0, 16, 16, 0 };
            this.colorCollection[19] = new byte[] { 0, 16, 16, 0, 16, 0 };

            // Must come after base.Initialize, because it adds to the symbol table that call sets
            // up.
            this.symbolTable['\xff'] = new BarcodeSymbol('\xff', 0, new byte[] { 0, 1, 1, 1, 1, 1, 1 });
        }

        /// <summary>
        /// Get barcode text.
        /// </summary>
        /// <returns>Barcode text.</returns>
        protected override string GetBarcodeText()
        {
            // For example, "0123455" expands to "01234500005", and the check-sum is taken over
            // that expanded form.
            string sData = this.ExpandToUpca(this.data);
            string temp_data = new string(this.GetCheckSumSymbols(sData));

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


            // Drops the leading digit; it is carried by the offset row chosen in GetDataToEncode
            // rather than drawn as a symbol.
            string data = start_char + this.GetDataToEncode(this.data.Substring(1)) + stop_char;
            return data;
        }

        /// <summary>
        /// Get data to encode with UPC-E.
        /// </summary>
        /// <param name="originalData">Input data.</param>
        /// <returns>Data obtained after encoding with UPC-E.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder builder = new StringBuilder();

            string sData = this.ExpandToUpca(this.data);
            // Recomputes the check digit from the UPC-A expansion, as GetBarcodeText does, and
            // converts its character to a value from 0 to 9.
            int nCheckSum = GetCheckSumSymbols(sData)[0] - '0';

            // For example, a leading '1' with check digit 7 selects row 17, which is {0, 16, 0,
            // 16, 0, 16}.
            nCheckSum = this.data[0] == '0' ? nCheckSum : nCheckSum + 10;
            byte[] od = this.colorCollection[nCheckSum];

            // The row has six entries, so originalData can hold at most six digits, which is what
            // GetBarcodeSymbols passes.
            for (int i = 0; i < originalData.Length; i++)
            {
                int k = originalData[i] - '0';
                // Produces a raw code, not a digit character. For example, '3' with offset 16
                // becomes (char)19, and with offset 0 it becomes (char)3.
                builder.Append((char)(k + od[i]));
            }

            return builder.ToString();

        }

        /// <summary>
        /// The rule depends on the last digit. "0123450" becomes "01200000345", "0123453" becomes
        /// "01230000045", and "0123454" becomes "01234000005". If the last character is not a
        /// digit, sE stays empty and only the first character is returned.
        /// </summary>
        private string ExpandToUpca(string upceData)
        {

            string sE = "";
            if (upceData[6] == '0' || upceData[6] == '1' || upceData[6] == '2')
            {
                sE = upceData.Substring(1, 2) + upceData.Substring(6, 1) + "0000" + upceData.Substring(3, 3);
            }
            if (upceData[6] == '3')
            {
                sE = upceData.Substring(1, 3) + "00000" + upceData.Substring(4, 2);
            }
            if (upceData[6] == '4')
            {
                sE = upceData.Substring(1, 4) + "00000" + upceData.Substring(5, 1);
            }
            if (upceData[6] == '5' || upceData[6] == '6' || upceData[6] == '7' || upceData[6] == '8' || upceData[6] == '9')
            {
                sE = upceData.Substring(1, 5) + "0000" + upceData.Substring(6, 1);
            }

            return upceData.Substring(0, 1) + sE;
        }

        /// <summary>
        /// Determines whether the data string meets the barcode requirements.
        /// </summary>
        /// <param name="rawData">String to validate.</param>
        /// <returns>true if data string meets the barcode requirements; otherwise, false.</returns>
        protected internal override bool ValidateData(string rawData)
        {
            // rawData[0] is only read once base validation has passed.
            bool flag = base.ValidateData(rawData);
            if (flag)
            {
                if (rawData[0] != '0' && rawData[0] != '1')
                {
                    flag = false;
                }
            }
            return flag;
        }
    }
}
