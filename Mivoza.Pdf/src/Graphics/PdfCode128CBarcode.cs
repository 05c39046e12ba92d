/*
 * Builds the Code 128 subset C barcode, in which each pair of decimal digits becomes one symbol.
 * Initialize fills symbolTable, inherited from PdfCode128Barcode, with one entry for each digit
 * pair 00 to 99 plus the extra keys 240, 250, 251, 254 and 255. It also sets the start symbol and
 * the allowed characters. GetDataToEncode turns the digit string into one char per pair, whose
 * code equals the pair's number, so those chars index symbolTable directly. GetCheckSumSymbols
 * reads the same table: it starts from the start symbol's value and weights each pair by its
 * position, taking its digits from the overridable GetDataForChecksum.
 */
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode128CBarcode : PdfCode128Barcode
    {
        #region Constructors

        public PdfCode128CBarcode()
        {
        }

        public PdfCode128CBarcode(string data) : base(data)
        {
        }

        #endregion

        #region PdfCode128Barcode Members

        /// <summary>
        /// Keys of two of the table entries set in Initialize: sessionCollection is (char)250,
        /// whose entry has symbol value 101, and firstUri is (char)251, whose entry has symbol
        /// value 100.
        /// </summary>
        internal const char sessionCollection = (char) 250;
        internal const char firstUri = (char) 251;

        /// <summary>
        /// Rebuilds the settings and symbol table for subset C. base.Initialize runs first so that
        /// the assignments which follow override whatever the base class sets.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Key 254 maps to the entry with symbol value 105, which GetCheckSumSymbols also uses
            // as the starting sum.
            startSymbol = (char) 254;
            // Only the ten digits and (char)240 are allowed; (char)240 is the key of the entry
            // with symbol value 102.
            allowedSymbols = "0123456789" + (char) 240;

            // For keys 0 to 99, the key char, its symbol value and the digit pair it stands for
            // are the same number. For example, the pair "07" becomes (char)7 with value 7. The
            // array is the width list stored with that symbol.
            symbolTable[(char) 0] = new BarcodeSymbol((char) 0, 0, new byte[] {2, 1, 2, 2, 2, 2});
            symbolTable[(char) 1] = new BarcodeSymbol((char) 1, 1, new byte[] {2, 2, 2, 1, 2, 2});
            symbolTable[(char) 2] = new BarcodeSymbol((char) 2, 2, new byte[] {2, 2, 2, 2, 2, 1});
            symbolTable[(char) 3] = new BarcodeSymbol((char) 3, 3, new byte[] {1, 2, 1, 2, 2, 3});
            symbolTable[(char) 4] = new BarcodeSymbol((char) 4, 4, new byte[] {1, 2, 1, 3, 2, 2});
            symbolTable[(char) 5] = new BarcodeSymbol((char) 5, 5, new byte[] {1, 3, 1, 2, 2, 2});
            symbolTable[(char) 6] = new BarcodeSymbol((char) 6, 6, new byte[] {1, 2, 2, 2, 1, 3});
            symbolTable[(char) 7] = new BarcodeSymbol((char) 7, 7, new byte[] {1, 2, 2, 3, 1, 2});
            symbolTable[(char) 8] = new BarcodeSymbol((char) 8, 8, new byte[] {1, 3, 2, 2, 1, 2});
            symbolTable[(char) 9] = new BarcodeSymbol((char) 9, 9, new byte[] {2, 2, 1, 2, 1, 3});
            symbolTable[(char) 10] = new BarcodeSymbol((char) 10, 10, new byte[] {2, 2, 1, 3, 1, 2});
            symbolTable[(char) 11] = new BarcodeSymbol((char) 11, 11, new byte[] {2, 3, 1, 2, 1, 2});
            symbolTable[(char) 12] = new BarcodeSymbol((char) 12, 12, new byte[] {1, 1, 2, 2, 3, 2});
            symbolTable[(char) 13] = new BarcodeSymbol((char) 13, 13, new byte[] {1, 2, 2, 1, 3, 2});
            symbolTable[(char) 14] = new BarcodeSymbol((char) 14, 14, new byte[] {1, 2, 2, 2, 3, 1});
            symbolTable[(char) 15] = new BarcodeSymbol((char) 15, 15, new byte[] {1, 1, 3, 2, 2, 2});
            symbolTable[(char) 16] = new BarcodeSymbol((char) 16, 16, new byte[] {1, 2, 3, 1, 2, 2});
            symbolTable[(char) 17] = new BarcodeSymbol((char) 17, 17, new byte[] {1, 2, 3, 2, 2, 1});
            symbolTable[(char) 18] = new BarcodeSymbol((char) 18, 18, new byte[] {2, 2, 3, 2, 1, 1});
            symbolTable[(char) 19] = new BarcodeSymbol((char) 19, 19, new byte[] {2, 2, 1, 1, 3, 2});
            symbolTable[(char) 20] = new BarcodeSymbol((char) 20, 20, new byte[] {2, 2, 1, 2, 3, 1});
            symbolTable[(char) 21] = new BarcodeSymbol((char) 21, 21, new byte[] {2, 1, 3, 2, 1, 2});
            symbolTable[(char) 22] = new BarcodeSymbol((char) 22, 22, new byte[] {2, 2, 3, 1, 1, 2});
            symbolTable[(char) 23] = new BarcodeSymbol((char) 23, 23, new byte[] {3, 1, 2, 1, 3, 1});
            symbolTable[(char) 24] = new BarcodeSymbol((char) 24, 24, new byte[] {3, 1, 1, 2, 2, 2});
            symbolTable[(char) 25] = new BarcodeSymbol((char) 25, 25, new byte[] {3, 2, 1, 1, 2, 2});
            symbolTable[(char) 26] = new BarcodeSymbol((char) 26, 26, new byte[] {3, 2, 1, 2, 2, 1});
            symbolTable[(char) 27] = new BarcodeSymbol((char) 27, 27, new byte[] {3, 1, 2, 2, 1, 2});
            symbolTable[(char) 28] = new BarcodeSymbol((char) 28, 28, new byte[] {3, 2, 2, 1, 1, 2});
            symbolTable[(char) 29] = new BarcodeSymbol((char) 29, 29, new byte[] {3, 2, 2, 2, 1, 1});
            symbolTable[(char) 30] = new BarcodeSymbol((char) 30, 30, new byte[] {2, 1, 2, 1, 2, 3});
            symbolTable[(char) 31] = new BarcodeSymbol((char) 31, 31, new byte[] {2, 1, 2, 3, 2, 1});
            symbolTable[(char) 32] = new BarcodeSymbol((char) 32, 32, new byte[] {2, 3, 2, 1, 2, 1});
            symbolTable[(char) 33] = new BarcodeSymbol((char) 33, 33, new byte[] {1, 1, 1, 3, 2, 3});
            symbolTable[(char) 34] = new BarcodeSymbol((char) 34, 34, new byte[] {1, 3, 1, 1, 2, 3});
            symbolTable[(char) 35] = new BarcodeSymbol((char) 35, 35, new byte[] {1, 3, 1, 3, 2, 1});
            symbolTable[(char) 36] = new BarcodeSymbol((char) 36, 36, new byte[] {1, 1, 2, 3, 1, 3});
            symbolTable[(char) 37] = new BarcodeSymbol((char) 37, 37, new byte[] {1, 3, 2, 1, 1, 3});
            symbolTable[(char) 38] = new BarcodeSymbol((char) 38, 38, new byte[] {1, 3, 2, 3, 1, 1});
            symbolTable[(char) 39] = new BarcodeSymbol((char) 39, 39, new byte[] {2, 1, 1, 3, 1, 3});
            symbolTable[(char) 40] = new BarcodeSymbol((char) 40, 40, new byte[] {2, 3, 1, 1, 1, 3});
            symbolTable[(char) 41] = new BarcodeSymbol((char) 41, 41, new byte[] {2, 3, 1, 3, 1, 1});
            symbolTable[(char) 42] = new BarcodeSymbol((char) 42, 42, new byte[] {1, 1, 2, 1, 3, 3});
            symbolTable[(char) 43] = new BarcodeSymbol((char) 43, 43, new byte[] {1, 1, 2, 3, 3, 1});
            symbolTable[(char) 44] = new BarcodeSymbol((char) 44, 44, new byte[] {1, 3, 2, 1, 3, 1});
            symbolTable[(char) 45] = new BarcodeSymbol((char) 45, 45, new byte[] {1, 1, 3, 1, 2, 3});
            symbolTable[(char) 46] = new BarcodeSymbol((char) 46, 46, new byte[] {1, 1, 3, 3, 2, 1});
            symbolTable[(char) 47] = new BarcodeSymbol((char) 47, 47, new byte[] {1, 3, 3, 1, 2, 1});
            symbolTable[(char) 48] = new BarcodeSymbol((char) 48, 48, new byte[] {3, 1, 3, 1, 2, 1});
            symbolTable[(char) 49] = new BarcodeSymbol((char) 49, 49, new byte[] {2, 1, 1, 3, 3, 1});
            symbolTable[(char) 50] = new BarcodeSymbol((char) 50, 50, new byte[] {2, 3, 1, 1, 3, 1});
            symbolTable[(char) 51] = new BarcodeSymbol((char) 51, 51, new byte[] {2, 1, 3, 1, 1, 3});
            symbolTable[(char) 52] = new BarcodeSymbol((char) 52, 52, new byte[] {2, 1, 3, 3, 1, 1});
            symbolTable[(char) 53] = new BarcodeSymbol((char) 53, 53, new byte[] {2, 1, 3, 1, 3, 1});
            symbolTable[(char) 54] = new BarcodeSymbol((char) 54, 54, new byte[] {3, 1, 1, 1, 2, 3});
            symbolTable[(char) 55] = new BarcodeSymbol((char) 55, 55, new byte[] {3, 1, 1, 3, 2, 1});
            symbolTable[(char) 56] = new BarcodeSymbol((char) 56, 56, new byte[] {3, 3, 1, 1, 2, 1});
            symbolTable[(char) 57] = new BarcodeSymbol((char) 57, 57, new byte[] {3, 1, 2, 1, 1, 3});
            symbolTable[(char) 58] = new BarcodeSymbol((char) 58, 58, new byte[] {3, 1, 2, 3, 1, 1});
            symbolTable[(char) 59] = new BarcodeSymbol((char) 59, 59, new byte[] {3, 3, 2, 1, 1, 1});
            symbolTable[(char) 60] = new BarcodeSymbol((char) 60, 60, new byte[] {3, 1, 4, 1, 1, 1});
            symbolTable[(char) 61] = new BarcodeSymbol((char) 61, 61, new byte[] {2, 2, 1, 4, 1, 1});
            symbolTable[(char) 62] = new BarcodeSymbol((char) 62, 62, new byte[] {4, 3, 1, 1, 1, 1});
            symbolTable[(char) 63] = new BarcodeSymbol((char) 63, 63, new byte[] {1, 1, 1, 2, 2, 4});
            symbolTable[(char) 64] = new BarcodeSymbol((char) 64, 64, new byte[] {1, 1, 1, 4, 2, 2});
            symbolTable[(char) 65] = new BarcodeSymbol((char) 65, 65, new byte[] {1, 2, 1, 1, 2, 4});
            symbolTable[(char) 66] = new BarcodeSymbol((char) 66, 66, new byte[] {1, 2, 1, 4, 2, 1});
            symbolTable[(char) 67] = new BarcodeSymbol((char) 67, 67, new byte[] {1, 4, 1, 1, 2, 2});
            symbolTable[(char) 68] = new BarcodeSymbol((char) 68, 68, new byte[] {1, 4, 1, 2, 2, 1});
            symbolTable[(char) 69] = new BarcodeSymbol((char) 69, 69, new byte[] {1, 1, 2, 2, 1, 4});
            symbolTable[(char) 70] = new BarcodeSymbol((char) 70, 70, new byte[] {1, 1, 2, 4, 1, 2});
            symbolTable[(char) 71] = new BarcodeSymbol((char) 71, 71, new byte[] {1, 2, 2, 1, 1, 4});
            symbolTable[(char) 72] = new BarcodeSymbol((char) 72, 72, new byte[] {1, 2, 2, 4, 1, 1});
            symbolTable[(char) 73] = new BarcodeSymbol((char) 73, 73, new byte[] {1, 4, 2, 1, 1, 2});
            symbolTable[(char) 74] = new BarcodeSymbol((char) 74, 74, new byte[] {1, 4, 2, 2, 1, 1});
            symbolTable[(char) 75] = new BarcodeSymbol((char) 75, 75, new byte[] {2, 4, 1, 2, 1, 1});
            symbolTable[(char) 76] = new BarcodeSymbol((char) 76, 76, new byte[] {2, 2, 1, 1, 1, 4});
            symbolTable[(char) 77] = new BarcodeSymbol((char) 77, 77, new byte[] {4, 1, 3, 1, 1, 1});
            symbolTable[(char) 78] = new BarcodeSymbol((char) 78, 78, new byte[] {2, 4, 1, 1, 1, 2});
            symbolTable[(char) 79] = new BarcodeSymbol((char) 79, 79, new byte[] {1, 3, 4, 1, 1, 1});
            symbolTable[(char) 80] = new BarcodeSymbol((char) 80, 80, new byte[] {1, 1, 1, 2, 4, 2});
            symbolTable[(char) 81] = new BarcodeSymbol((char) 81, 81, new byte[] {1, 2, 1, 1, 4, 2});
            symbolTable[(char) 82] = new BarcodeSymbol((char) 82, 82, new byte[] {1, 2, 1, 2, 4, 1});
            symbolTable[(char) 83] = new BarcodeSymbol((char) 83, 83, new byte[] {1, 1, 4, 2, 1, 2});
            symbolTable[(char) 84] = new BarcodeSymbol((char) 84, 84, new byte[] {1, 2, 4, 1, 1, 2});
            symbolTable[(char) 85] = new BarcodeSymbol((char) 85, 85, new byte[] {1, 2, 4, 2, 1, 1});
            symbolTable[(char) 86] = new BarcodeSymbol((char) 86, 86, new byte[] {4, 1, 1, 2, 1, 2});
            symbolTable[(char) 87] = new BarcodeSymbol((char) 87, 87, new byte[] {4, 2, 1, 1, 1, 2});
            symbolTable[(char) 88] = new BarcodeSymbol((char) 88, 88, new byte[] {4, 2, 1, 2, 1, 1});
            symbolTable[(char) 89] = new BarcodeSymbol((char) 89, 89, new byte[] {2, 1, 2, 1, 4, 1});
            symbolTable[(char) 90] = new BarcodeSymbol((char) 90, 90, new byte[] {2, 1, 4, 1, 2, 1});
            symbolTable[(char) 91] = new BarcodeSymbol((char) 91, 91, new byte[] {4, 1, 2, 1, 2, 1});
            symbolTable[(char) 92] = new BarcodeSymbol((char) 92, 92, new byte[] {1, 1, 1, 1, 4, 3});
            symbolTable[(char) 93] = new BarcodeSymbol((char) 93, 93, new byte[] {1, 1, 1, 3, 4, 1});
            symbolTable[(char) 94] = new BarcodeSymbol((char) 94, 94, new byte[] {1, 3, 1, 1, 4, 1});
            symbolTable[(char) 95] = new BarcodeSymbol((char) 95, 95, new byte[] {1, 1, 4, 1, 1, 3});
            symbolTable[(char) 96] = new BarcodeSymbol((char) 96, 96, new byte[] {1, 1, 4, 3, 1, 1});
            symbolTable[(char) 97] = new BarcodeSymbol((char) 97, 97, new byte[] {4, 1, 1, 1, 1, 3});
            symbolTable[(char) 98] = new BarcodeSymbol((char) 98, 98, new byte[] {4, 1, 1, 3, 1, 1});
            symbolTable[(char) 99] = new BarcodeSymbol((char) 99, 99, new byte[] {1, 1, 3, 1, 4, 1});
            // From here on the keys lie outside 0 to 99, so their symbol values differ from their
            // keys, and GetDataToEncode never produces them from digit pairs.
            symbolTable[(char) 240] = new BarcodeSymbol((char) 240, 102, new byte[] {4, 1, 1, 1, 3, 1});
            symbolTable[(char) 250] = new BarcodeSymbol((char) 250, 101, new byte[] {3, 1, 1, 1, 4, 1});
            symbolTable[(char) 251] = new BarcodeSymbol((char) 251, 100, new byte[] {1, 1, 4, 1, 3, 1});
            symbolTable[(char) 254] = new BarcodeSymbol((char) 254, 105, new byte[] {2, 1, 1, 2, 3, 2});
            // Key 255 has seven widths instead of six, and its value of -1 lies outside the 0 to
            // 102 range that the checksum modulo produces.
            symbolTable[(char) 255] = new BarcodeSymbol((char) 255, -1, new byte[] {2, 3, 3, 1, 1, 1, 2});
        }

        /// <summary>
        /// Returns a one-element array holding the check symbol, or null when enableCheckSum is
        /// off. The sum is the start symbol's value plus each digit pair's value times its 1-based
        /// position, reduced modulo 103. Example: data "1234" gives pairs 12 and 34, so 105 + 12*1
        /// + 34*2 = 185, and 185 % 103 = 82.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                BarcodeSymbol bInst = symbolTable[startSymbol];
                int sumCode = bInst.SymbolValue;

                // The digits come through the virtual GetDataForChecksum rather than straight from
                // data, so a subclass can change which digits are weighed without touching this
                // loop.
                string dataCheckSum = GetDataForChecksum();
                // An odd count gets a leading '0', the same padding GetDataToEncode applies, so
                // the pairs weighed here line up with the encoded symbols. For example, "123"
                // becomes the pairs 01 and 23.
                if (dataCheckSum.Length%2 == 1)
                {
                    dataCheckSum = '0' + dataCheckSum;
                }

                for (int i = 0; i < dataCheckSum.Length; i += 2)
                {
                    // Each two-character slice is parsed as a number from 0 to 99, which is also
                    // the key of its table entry. A slice that int.Parse cannot read as a number
                    // throws a FormatException.
                    int propVal = int.Parse(dataCheckSum.Substring(i, 2));
                    bInst = symbolTable[(char) propVal];
                    if (bInst != null)
                    {
                        // The weight is the pair's position counting from 1: i/2 + 1 gives 1 for i
                        // = 0, 2 for i = 2, and so on. An entry the table returns as null adds
                        // nothing.
                        sumCode += bInst.SymbolValue*(i/2 + 1);
                    }
                }

                // Every value added here is nonnegative, so the remainder lies in 0 to 102.
                sumCode %= 103;
                //check sum
                char symbolCheckSum = (char) GetSymbolByValue(sumCode);

                return new[] {symbolCheckSum};
            }
            return null;
        }

        /// <summary>
        /// Supplies the digit string for the checksum. Here it is the raw, unpadded data, which
        /// GetCheckSumSymbols pads itself.
        /// </summary>
        protected internal virtual string GetDataForChecksum()
        {
            return data;
        }

        /// <summary>
        /// Packs the digit string into one char per digit pair, with the char code equal to the
        /// pair's numeric value, so each result char is a key of symbolTable. Example: "12345" is
        /// padded to "012345" and becomes chars 1, 23 and 45.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder stringBuilder = new StringBuilder();

            string modifratedData = originalData;
            // An odd length gets a leading zero so the digits split into whole pairs. The value
            // does not change, since "7" and "07" both mean 7.
            if (originalData.Length%2 == 1)
            {
                modifratedData = '0' + modifratedData;
            }

            for (int i = 0; i < modifratedData.Length; i += 2)
            {
                char currentSymbol = (char) int.Parse(modifratedData.Substring(i, 2));
                stringBuilder.Append(currentSymbol);
            }

            return stringBuilder.ToString();
        }

        #endregion
    }
}
