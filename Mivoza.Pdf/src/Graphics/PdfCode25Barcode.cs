/*
 * Draws a numeric barcode in which each symbol is a run of alternating bars and spaces, each
 * either narrow or wide. Initialize fills symbolTable with the ten digits plus start and stop keys
 * 254 and 255, and sets the wide-to-narrow ratio to 3. FormatTemplate uses that table and ratio to
 * measure a symbol, and UnregisterDockingPane uses them to paint one. GetCheckSumSymbols computes
 * one weighted modulo-10 check digit from data.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode25Barcode : Pdf1DBarcode
    {
        #region Fields

        /// <summary>
        /// Width of a wide element as a multiple of the module width. Initialize sets it to 3, and
        /// the setter takes any value unchecked.
        /// </summary>
        protected double wideToNarrowRatio;

        #endregion

        #region Constructors

        public PdfCode25Barcode()
        {
        }

        public PdfCode25Barcode(string data) : base(data)
        {
        }

        #endregion

        #region WideToNarrowRation

        public double WideToNarrowRatio
        {
            get { return wideToNarrowRatio; }
            set { wideToNarrowRatio = value; }
        }

        #endregion

        #region Initialize

        protected override void Initialize()
        {
            startSymbol = (char) 254;
            stopSymbol = (char) 255;
            allowedSymbols = "0123456789";
            wideToNarrowRatio = 3;
            symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] {1, 1, 1, 1, 3, 1, 3, 1, 1});
            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] {3, 1, 1, 1, 1, 1, 1, 1, 3});
            symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] {1, 1, 3, 1, 1, 1, 1, 1, 3});
            symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] {3, 1, 3, 1, 1, 1, 1, 1, 1});
            symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] {1, 1, 1, 1, 3, 1, 1, 1, 3});
            symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] {3, 1, 1, 1, 3, 1, 1, 1, 1});
            symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] {1, 1, 3, 1, 3, 1, 1, 1, 1});
            symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] {1, 1, 1, 1, 1, 1, 3, 1, 3});
            symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] {3, 1, 1, 1, 1, 1, 3, 1, 1});
            symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] {1, 1, 3, 1, 1, 1, 3, 1, 1});
            symbolTable[(char) 254] = new BarcodeSymbol((char) 254, 0, new byte[] {3, 1, 3, 1, 1});
            symbolTable[(char) 255] = new BarcodeSymbol((char) 255, 0, new byte[] {3, 1, 1, 1, 3});
        }

        #endregion

        #region GetCheckSumSymbols

        /// <summary>
        /// Weights the digits from the right, 3 for the last one and then alternating with 1, and
        /// returns the digit that brings the sum up to a multiple of 10. Returns null when
        /// checksums are off. Example: "123" gives 3*3 + 2*1 + 1*3 = 14, so the check digit is 10 -
        /// 4 = 6.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] checkSumSymbols = new char[1];

                int evenOddSumm = 0;
                bool oddChar = true;

                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int multiplier = oddChar ? 3 : 1;
                    int symbolPosition = data[i] - '0';
                    evenOddSumm += symbolPosition*multiplier;

                    oddChar = !oddChar;
                }

                // A sum already divisible by 10 needs check digit 0; without this branch, 10 - 0
                // would produce the char after '9'.
                if (evenOddSumm%10 == 0)
                {
                    checkSumSymbols[0] = '0';
                }
                else
                {
                    checkSumSymbols[0] = (char) ('0' + (10 - evenOddSumm%10));
                }

                return checkSumSymbols;
            }
            return null;
        }

        #endregion

        #region FormatTemplate

        /// <summary>
        /// Returns BarcodeSymbol.GetWidth for the current ratio, or 0 for a key with no table
        /// entry.
        /// </summary>
        internal override double FormatTemplate(char variableToken)
        {
            BarcodeSymbol content = symbolTable[variableToken];
            if (content == null)
            {
                return 0;
            }

            return content.GetWidth(wideToNarrowRatio);
        }

        #endregion

        #region RegisterSymbol

        /// <summary>
        /// Paints one symbol starting at this.left + left and returns how far it advanced.
        /// Even-index widths are bars and odd-index widths are spaces. Any width above 1 takes
        /// moduleWidth*wideToNarrowRatio, and any other width takes moduleWidth. Example: the start
        /// entry at moduleWidth 1 and ratio 3 advances 3+1+3+1+1 = 9.
        /// </summary>
        internal override double UnregisterDockingPane(char variableToken, double left, double top,
            double height, double moduleWidth)
        {
            BarcodeSymbol componentRef = symbolTable[variableToken];

            double startX = this.left + left;

            if (componentRef != null)
            {
                for (int i = 0; i < componentRef.Widths.Length; i++)
                {
                    if (i%2 == 0)
                    {
                        // Each bar is narrowed by barWidthReduction and shifted right by half of
                        // it, so the trim is split evenly on both sides while the advance keeps
                        // the full width.
                        if (componentRef.Widths[i] > 1)
                        {
                            addressMap.FillRectangle(startX + barWidthReduction/2d, top,
                                moduleWidth*wideToNarrowRatio - barWidthReduction, height, barColor);
                            startX += moduleWidth*wideToNarrowRatio;
                        }
                        else
                        {
                            addressMap.FillRectangle(startX + barWidthReduction/2d, top,
                                moduleWidth - barWidthReduction, height, barColor);
                            startX += moduleWidth;
                        }
                    }
                    else if (componentRef.Widths[i] > 1)
                    {
                        startX += moduleWidth*wideToNarrowRatio;
                    }
                    else
                    {
                        startX += moduleWidth;
                    }
                }
            }

            // Subtracting both offsets leaves only this symbol's width, which is 0 for an unknown
            // key.
            return startX - this.left - left;
        }

        #endregion
    }
}
