/*
 * Builds and draws digit-only barcodes that have a weighted check digit, left-half patterns picked
 * by the first digit, and an optional 2- or 5-digit supplement drawn at the right. Initialize
 * fills the parity rows and symbolTable. GetBarcodeText joins GetDataPrefix, the data and the
 * check digit. GetDataToEncode turns that text into symbolTable keys, and GetBarcodeSymbols wraps
 * the keys in the start and stop characters. For embedded text, Render draws the bars itself with
 * shortened data bars and places the digits beside and beneath them; otherwise it calls
 * base.Render. Unless the embedded path stops early on a zero barcode width, Render then calls
 * RenderSupplement. Subclasses shape the layout through separateCheckDigit, splitData, the group
 * counts, GetDataPrefix and GetFirstDigit.
 */
namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf;
    using Mivoza.Pdf.NetStandard;
    using System;
    using System.Text;

    /// <summary>
    /// Represents an abstract base class for the EAN-type set of barcodes.
    /// </summary>
    public abstract class PdfEanBarcode : Pdf1DBarcode
    {
        #region Fields

        /// <summary>
        /// Field that indicates enabled state of the first digit positioning.
        /// </summary>
        private bool firstDigitOnSameBaseline;

        /// <summary>
        /// Field that stores the supplement.
        /// </summary>
        protected string supplement;

        /// <summary>
        /// Field that stores the supplement text position.
        /// </summary>
        protected PdfBarcodeTextPosition supplementTextPosition;

        /// <summary>
        /// Field that stores the supplement Y dimension.
        /// </summary>
        protected double supplementYDimension;

        /// <summary>
        /// Field that stores the bar width correction factor.
        /// </summary>
        private double barWidthCorrection;

        /// <summary>
        /// Field that stores the number of digits for grouping.
        /// </summary>
        protected int groupEncodeCount;

        /// <summary>
        /// Field that stores the number of digits for displaying.
        /// </summary>
        protected int groupDisplayCount;

        /// <summary>
        /// The number of modules of a digit symbol.
        /// </summary>
        private int digitModuleCount;

        /// <summary>
        /// The separate check digit.
        /// </summary>
        protected bool separateCheckDigit;

        /// <summary>
        /// The split data.
        /// </summary>
        protected bool splitData;

        /// <summary>
        /// The middle symbol.
        /// </summary>
        protected char middleSymbol;

        /// <summary>
        /// The parity patterns selected by the first digit.
        /// </summary>
        private byte[][] firstDigitParityPatterns;

        /// <summary>
        /// The parity patterns for 2 digit supplements.
        /// </summary>
        private byte[][] supplement2ParityPatterns;

        /// <summary>
        /// The parity patterns for 5 digit supplements.
        /// </summary>
        private byte[][] supplement5ParityPatterns;

        /// <summary>
        /// The gap between the barcode and the supplement, in modules.
        /// </summary>
        private double supplementGap;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfEanBarcode class.
        /// </summary>
        public PdfEanBarcode()
        {
            // Both constructors set the same defaults. With barWidthCorrection at 0, every
            // correction in UnregisterDockingPane works out to zero, so bars keep their table
            // widths.
            this.barWidthCorrection = 0;
            this.firstDigitOnSameBaseline = false;
        }

        /// <summary>
        /// Initializes a new instance of the PdfEanBarcode class with barcode data.
        /// </summary>
        /// <param name="data">>Barcode data.</param>
        public PdfEanBarcode(string data)
            : base(data)
        {
            this.barWidthCorrection = 0;
            this.firstDigitOnSameBaseline = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the first digit is rendered on the same baseline as the rest of the barcode symbols, if false the first number is positioned in the top left corner of the barcode symbols and if true the number is positioned in the bottom left corner of the barcode symbols. Default is false.
        /// </summary>
        public bool FirstDigitOnSameBaseline
        {
            get
            {
                return this.firstDigitOnSameBaseline;
            }
            set
            {
                this.firstDigitOnSameBaseline = value;
            }
        }

        /// <summary>
        /// Gets or sets the barcode supplement.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If the supplement contains invalid characters.</exception>
        public string Supplement
        {
            get
            {
                return this.supplement;
            }
            set
            {
                // A null or empty value is stored without any check and turns the supplement off,
                // because GetSupplementWidth and RenderSupplement skip both cases.
                if (value != null)
                {
                    if (value.Length > 0)
                    {
                        for (int i = 0; i < value.Length; i++)
                        {
                            // Characters are checked against allowedSymbols, which Initialize sets
                            // to the ten digits, before the length is checked, so "12a" reports
                            // invalid characters rather than a bad length.
                            if (this.allowedSymbols.IndexOf(value[i]) == -1)
                            {
                                throw new ArgumentOutOfRangeException("Supplement", "Invalid characters in data supplement");
                            }
                        }

                        // Only lengths 2 and 5 pass, because the supplement parity tables and
                        // GetSupplementParity cover just those two sizes; "123" throws here.
                        if (value.Length != 2 && value.Length != 5)
                        {
                            throw new ArgumentOutOfRangeException("Supplement", "Supplement allows only 2 or 5 digits.");
                        }
                    }
                }

                // From here on, GetSupplementParity and GetSupplementSymbols can assume a
                // non-empty supplement is 2 or 5 digits.
                this.supplement = value;
            }
        }

        /// <summary>
        /// Gets or sets the barcode supplement text position. Default is Top. If TopEmbedded or BottomEmbedded supplement is embeded in the barcode. If BarcodeTextPosition property is set to TopEmbedded or BottomEmbedded, supplement will not be embeded in the barcode.
        /// </summary>
        public PdfBarcodeTextPosition SupplementTextPosition
        {
            get
            {
                return this.supplementTextPosition;
            }
            set
            {
                this.supplementTextPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the supplement barcode bar height.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If the value is les than or equal to zero.</exception>
        public double SupplementYDimension
        {
            get
            {
                return this.supplementYDimension;
            }
            set
            {
                // Zero and negative heights are rejected. RenderSupplement uses the value both as
                // the supplement bar height and in the vertical centring.
                if (value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("SupplementYDimension", "SupplementYDimension can not be less than or equal to zero.");
                }

                this.supplementYDimension = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // The seven-module digit width matches every digit entry in the table below, each of
            // whose widths sum to 7. Render uses it to size the human readable text boxes.
            // supplementGap is the space, in modules, between the main bars and the supplement.
            this.digitModuleCount = 7;
            this.supplementGap = 10;
            this.font.Size = 8;
            // The guard characters differ from every digit key, so they share symbolTable with the
            // data keys without clashing.
            this.startSymbol = 'ý';
            this.middleSymbol = 'þ';
            this.stopSymbol = 'ÿ';
            // The Supplement setter validates against this same list.
            this.allowedSymbols = "0123456789";
            this.intercharacterGapSize = 0;
            // With checksums enabled, GetBarcodeText appends the check digit to the human readable
            // text and to the encoded data.
            this.enableCheckSum = true;
            this.showCheckSum = true;
            this.barcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded;
            this.supplementTextPosition = PdfBarcodeTextPosition.Top;

            // GetDataToEncode picks a row by the first character of the barcode text. Each of the
            // row's six entries is added to the matching left-half digit, so an entry of 0 keeps
            // the first key set and an entry of 16 moves the digit into the second.
            this.firstDigitParityPatterns = new byte[10][];
            this.firstDigitParityPatterns[0] = new byte[] { 0, 0, 0, 0, 0, 0 };
            this.firstDigitParityPatterns[1] = new byte[] { 0, 0, 16, 0, 16, 16 };
            this.firstDigitParityPatterns[2] = new byte[] { 0, 0, 16, 16, 0, 16 };
            this.firstDigitParityPatterns[3] = new byte[] { 0, 0, 16, 16, 16, 0 };
            this.firstDigitParityPatterns[4] = new byte[] { 0, 16, 0, 0, 16, 16 };
            this.firstDigitParityPatterns[5] = new byte[] { 0, 16, 16, 0, 0, 16 };
            this.firstDigitParityPatterns[6] = new byte[] { 0, 16, 16, 16, 0, 0 };
            this.firstDigitParityPatterns[7] = new byte[] { 0, 16, 0, 16, 0, 16 };
            this.firstDigitParityPatterns[8] = new byte[] { 0, 16, 0, 16, 16, 0 };
            this.firstDigitParityPatterns[9] = new byte[] { 0, 16, 16, 0, 16, 0 };

            // Indexed by the 0 to 3 result of GetSupplementParity for two-digit supplements, with
            // one offset per supplement digit.
            this.supplement2ParityPatterns = new byte[4][];
            this.supplement2ParityPatterns[0] = new byte[] { 0, 0 };
            this.supplement2ParityPatterns[1] = new byte[] { 0, 16 };
            this.supplement2ParityPatterns[2] = new byte[] { 16, 0 };
            this.supplement2ParityPatterns[3] = new byte[] { 16, 16 };

            // Indexed by the 0 to 9 result of GetSupplementParity for five-digit supplements, with
            // one offset per supplement digit.
            this.supplement5ParityPatterns = new byte[10][];
            this.supplement5ParityPatterns[0] = new byte[] { 16, 16, 0, 0, 0 };
            this.supplement5ParityPatterns[1] = new byte[] { 16, 0, 16, 0, 0 };
            this.supplement5ParityPatterns[2] = new byte[] { 16, 0, 0, 16, 0 };
            this.supplement5ParityPatterns[3] = new byte[] { 16, 0, 0, 0, 16 };
            this.supplement5ParityPatterns[4] = new byte[] { 0, 16, 16, 0, 0 };
            this.supplement5ParityPatterns[5] = new byte[] { 0, 0, 16, 16, 0 };
            this.supplement5ParityPatterns[6] = new byte[] { 0, 0, 0, 16, 16 };
            this.supplement5ParityPatterns[7] = new byte[] { 0, 16, 0, 16, 0 };
            this.supplement5ParityPatterns[8] = new byte[] { 0, 16, 0, 0, 16 };
            this.supplement5ParityPatterns[9] = new byte[] { 0, 0, 16, 0, 16 };

            // Keys 0 to 9 are the first left-half set. Each entry starts with a zero width, which
            // adds no advance in UnregisterDockingPane, so the next entry, at an odd index, makes
            // the pattern open with a space.
            this.symbolTable['\0'] = new BarcodeSymbol('\0', 0, new byte[] { 0, 3, 2, 1, 1 });
            this.symbolTable['\u0001'] = new BarcodeSymbol('\u0001', 1, new byte[] { 0, 2, 2, 2, 1 });
            this.symbolTable['\u0002'] = new BarcodeSymbol('\u0002', 2, new byte[] { 0, 2, 1, 2, 2 });
            this.symbolTable['\u0003'] = new BarcodeSymbol('\u0003', 3, new byte[] { 0, 1, 4, 1, 1 });
            this.symbolTable['\u0004'] = new BarcodeSymbol('\u0004', 4, new byte[] { 0, 1, 1, 3, 2 });
            this.symbolTable['\u0005'] = new BarcodeSymbol('\u0005', 5, new byte[] { 0, 1, 2, 3, 1 });
            this.symbolTable['\u0006'] = new BarcodeSymbol('\u0006', 6, new byte[] { 0, 1, 1, 1, 4 });
            this.symbolTable['\u0007'] = new BarcodeSymbol('\u0007', 7, new byte[] { 0, 1, 3, 1, 2 });
            this.symbolTable['\u0008'] = new BarcodeSymbol('\u0008', 8, new byte[] { 0, 1, 2, 1, 3 });
            this.symbolTable['\t'] = new BarcodeSymbol('\t', 9, new byte[] { 0, 3, 1, 1, 2 });
            // Keys 16 to 25 are the second left-half set, reached by adding 16 from a parity row
            // to the digit. The value argument stays the plain digit.
            this.symbolTable['\u0010'] = new BarcodeSymbol('\u0010', 0, new byte[] { 0, 1, 1, 2, 3 });
            this.symbolTable['\u0011'] = new BarcodeSymbol('\u0011', 1, new byte[] { 0, 1, 2, 2, 2 });
            this.symbolTable['\u0012'] = new BarcodeSymbol('\u0012', 2, new byte[] { 0, 2, 2, 1, 2 });
            this.symbolTable['\u0013'] = new BarcodeSymbol('\u0013', 3, new byte[] { 0, 1, 1, 4, 1 });
            this.symbolTable['\u0014'] = new BarcodeSymbol('\u0014', 4, new byte[] { 0, 2, 3, 1, 1 });
            this.symbolTable['\u0015'] = new BarcodeSymbol('\u0015', 5, new byte[] { 0, 1, 3, 2, 1 });
            this.symbolTable['\u0016'] = new BarcodeSymbol('\u0016', 6, new byte[] { 0, 4, 1, 1, 1 });
            this.symbolTable['\u0017'] = new BarcodeSymbol('\u0017', 7, new byte[] { 0, 2, 1, 3, 1 });
            this.symbolTable['\u0018'] = new BarcodeSymbol('\u0018', 8, new byte[] { 0, 3, 1, 2, 1 });
            this.symbolTable['\u0019'] = new BarcodeSymbol('\u0019', 9, new byte[] { 0, 2, 1, 1, 3 });
            // The digit characters themselves are the right-half keys. They carry the same widths
            // as keys 0 to 9 but without the leading zero, so each opens with a bar.
            this.symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 3, 2, 1, 1 });
            this.symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 2, 2, 1 });
            this.symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 2, 1, 2, 2 });
            this.symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 4, 1, 1 });
            this.symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 3, 2 });
            this.symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 3, 1 });
            this.symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 1, 4 });
            this.symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 3, 1, 2 });
            this.symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 1, 2, 1, 3 });
            this.symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 3, 1, 1, 2 });
            // 'ð' opens a supplement and 'ñ' separates its digits. The leading zero of 'ñ' makes
            // it start with a space.
            this.symbolTable['ð'] = new BarcodeSymbol('ð', 0, new byte[] { 1, 1, 2 });
            this.symbolTable['ñ'] = new BarcodeSymbol('ñ', 1, new byte[] { 0, 1, 1 });
            // The start and stop entries are three single modules beginning with a bar. The middle
            // entry begins with a space and spans five modules.
            this.symbolTable['ý'] = new BarcodeSymbol('ý', 0, new byte[] { 1, 1, 1 });
            this.symbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[] { 0, 1, 1, 1, 1, 1 });
            this.symbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 1, 1, 1 });
        }

        /// <summary>
        /// Returns the first digit from barcode data.
        /// </summary>
        /// <returns>First digit.</returns>
        protected virtual string GetFirstDigit()
        {
            // Takes the first character of the full text, prefix included. An empty text makes
            // Substring throw, so the Length checks in GetActualWidth only matter for overrides
            // that return an empty string.
            return this.GetBarcodeText().Substring(0, 1);
        }

        /// <summary>
        /// Gets the actual barcode width. Width included supplement..
        /// </summary>
        /// <returns>Barcode width.</returns>
        protected override double GetActualWidth()
        {
            // Starts from the base width and, for embedded text, adds the first digit's width on
            // the left. On the right it adds either the separate check digit's width or the first
            // digit's width again. It finally adds the supplement width.
            double actualWidth = base.GetActualWidth();

            // calculate how to position first digit when embedded
            if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded
                || this.barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
            {
                string firstDigit = this.GetFirstDigit();
                if (firstDigit.Length > 0)
                {
                    actualWidth += this.font.GetTextWidth(firstDigit);
                }

                if (this.separateCheckDigit)
                {
                    // calculate space for the separeted check digit
                    char[] checkSumSymbols = this.GetCheckSumSymbols();
                    actualWidth += this.font.GetTextWidth(new string(checkSumSymbols));
                }
                else
                {
                    // calculate space for the last digit
                    if (firstDigit.Length > 0)
                    {
                        actualWidth += this.font.GetTextWidth(firstDigit);
                    }
                }
            }

            // GetSupplementWidth returns zero when there is no supplement, so this adds nothing in
            // that case.
            actualWidth += this.GetSupplementWidth();

            return actualWidth;
        }

        /// <summary>
        /// Gets the actual barcode height.
        /// </summary>
        /// <returns>Barcode height.</returns>
        protected override double GetActualHeight()
        {
            // Bar height plus top and bottom quiet zones in modules. For example, yDimension 50,
            // xDimension 1 and quiet zones of 2 and 2 give 54. With font size 8, that becomes 62
            // for Top or Bottom text and 58 for embedded text.
            double actualHeight = this.yDimension + (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                double fontHeight = this.font.Size;

                // Calculate space for human readable text
                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    actualHeight += fontHeight;
                }

                // add space if text is embeded
                if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || this.barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
                {
                    // Embedded text needs only half a line here because Render shortens the data
                    // bars by the other half.
                    actualHeight += fontHeight / 2;
                }
            }

            return actualHeight;
        }

        /// <summary>
        /// Gets the checksum symbols calculated from barcode data.
        /// </summary>
        /// <returns>Checksum symbols.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // Passes the raw data. The overload adds the prefix itself, so the prefix is never
            // counted twice.
            return this.GetCheckSumSymbols(this.data);
        }

        /// <summary>
        /// Gets the checksum symbols calculated from data.
        /// </summary>
        /// <param name="data">Data form which the checksum is calculated.</param>
        /// <returns>Checksum symbols.</returns>
        protected char[] GetCheckSumSymbols(string data)
        {
            char[] checkSumsymbols = new char[1];
            int sum = 0;
            bool oddIteration = true;
            // The prefix is part of the weighted digits, so a subclass prefix changes the check
            // digit.
            string dataPrefix = this.GetDataPrefix();
            string dataForChecksum = dataPrefix + data;

            // Weights run 3, 1, 3, and so on, starting from the rightmost character. For
            // "123456789012" the products are 6+1+0+9+24+7+18+5+12+3+6+1 = 92, so the check digit
            // is 10 - 2 = 8.
            for (int i = dataForChecksum.Length - 1; i >= 0; i--)
            {
                int weight = oddIteration ? 3 : 1;
                // Subtracting 48, the code of '0', turns a digit character into its value. No
                // check is made here that the character is a digit.
                int digit = ((int)dataForChecksum[i]) - 48;

                sum += digit * weight;
                oddIteration = !oddIteration;
            }

            // The zero case is split off because 10 - 0 would give 10, which is not a single
            // digit.
            if (sum % 10 == 0)
            {
                checkSumsymbols[0] = (char)48;
            }
            else
            {
                checkSumsymbols[0] = (char)(48 + (10 - (sum % 10)));
            }

            return checkSumsymbols;
        }

        /// <summary>
        /// Gets human readable barcode text.
        /// </summary>
        /// <returns>Human readable barcode text.</returns>
        protected override string GetBarcodeText()
        {
            char[] checkSumSymbols = null;
            string checkSumSymbolsText = "";

            // With checksums disabled, the text is just the prefix and the data.
            if (this.enableCheckSum)
            {
                checkSumSymbols = this.GetCheckSumSymbols();
                for (int i = 0; i < checkSumSymbols.Length; i++)
                {
                    checkSumSymbolsText = checkSumSymbolsText + checkSumSymbols[i];
                }
            }

            // This string is what GetDataToEncode, GetFirstDigit and Render read. For example, an
            // empty prefix and data "123456789012" give "1234567890128".
            return this.GetDataPrefix() + this.data + checkSumSymbolsText;
        }

        /// <summary>
        /// Gets the prefix added to the begining of the data.
        /// </summary>
        /// <returns>Prefix for the data.</returns>
        protected virtual string GetDataPrefix()
        {
            // The base prefix is empty. Any override's digits enter the checksum, the text and the
            // first-digit choice.
            return "";
        }

        /// <summary>
        /// Gets the string of characters representing barcode symbols for the current barcode data.
        /// </summary>
        /// <returns>Barcode symbols characters.</returns>
        protected override string GetBarcodeSymbols()
        {
            string startStopSymbol;
            string middleSymbol;

            // The leading guard is added only when showStartStopCharacters is set and the symbol
            // is not the null character. The middle guard comes from GetDataToEncode, not from
            // here.
            if (this.startSymbol != Char.MinValue && this.showStartStopCharacters)
            {
                startStopSymbol = new string(this.startSymbol, 1);
            }
            else
            {
                startStopSymbol = "";
            }

            // The trailing guard is stopSymbol, held in the local named middleSymbol.
            if (this.stopSymbol != Char.MinValue && this.showStartStopCharacters)
            {
                middleSymbol = new string(this.stopSymbol, 1);
            }
            else
            {
                middleSymbol = "";
            }

            string barcodeText = this.GetBarcodeText();
            // For "1234567890128" with guards shown, the result is the start guard, six left-half
            // keys, the middle guard, "890128" and the stop guard: 15 characters.
            string data = startStopSymbol + this.GetDataToEncode(barcodeText) + middleSymbol;

            return data;
        }

        /// <summary>
        /// Splits the text after its first character into a left half, encoded through the parity
        /// row, and a right half kept as digit characters. For "1234567890128", first digit 1 picks
        /// { 0, 0, 16, 0, 16, 16 } and the half length is (13 - 1) / 2 = 6. Digits 2 to 7 become
        /// keys 2, 3, 20, 5, 22, 23, followed by the middle guard and "890128".
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder sb = new StringBuilder();

            // A first character outside '0' to '9' gives an index outside the ten rows and throws.
            int firstDigit = originalData[0] - 48;
            byte[] parityPattern = this.firstDigitParityPatterns[firstDigit];

            // With an odd number of remaining characters, integer division gives the extra one to
            // the right half. A half length above six would read past the six-entry parity row.
            int length = (originalData.Length - 1) / 2;

            for (int index = 1; index <= length; index++)
            {
                int digit = originalData[index] - 48;
                // Adding 16 turns the digit into a key from the second set of left-half patterns
                // in symbolTable.
                digit += parityPattern[index - 1];
                sb.Append((char)digit);
            }

            // The middle guard sits between the halves, which is where Render's Length / 2 test
            // expects a long-bar symbol.
            sb.Append(this.middleSymbol);

            sb.Append(originalData.Substring(length + 1));

            return sb.ToString();
        }

        /// <summary>
        /// Returns the row index into the supplement parity tables. Two digits give the value
        /// modulo 4: "34" gives 2. Five digits give three times the odd-position digits plus nine
        /// times the even-position digits, modulo 10: "12345" gives (1+3+5)*3 + (2+4)*9 = 81, so 1.
        /// </summary>
        private int GetSupplementParity()
        {
            int sum2 = 0;

            if (this.supplement.Length == 2)
            {
                // int.Parse can read the whole value because the setter admits only digits.
                sum2 = int.Parse(this.supplement) % 4;
            }

            if (this.supplement.Length == 5)
            {
                int one = (int)this.supplement[0] - 48;
                int two = (int)this.supplement[1] - 48;
                int three = (int)this.supplement[2] - 48;
                int four = (int)this.supplement[3] - 48;
                int five = (int)this.supplement[4] - 48;

                int sum1 = (one + three + five) * 3;
                int sum2_ = (two + four) * 9;
                sum2 = (sum1 + sum2_) % 10;
            }

            return sum2;
        }

        /// <summary>
        /// Builds the supplement key string: an opening 'ð', then each digit plus its parity
        /// offset, with 'ñ' between digits. "12345" with row { 16, 0, 16, 0, 0 } gives 'ð', key 17,
        /// 'ñ', key 2, 'ñ', key 19, 'ñ', key 4, 'ñ', key 5: ten characters.
        /// </summary>
        private string GetSupplementSymbols()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append('ð');

            int parity = this.GetSupplementParity();

            byte[] parityPattern = this.supplement.Length == 2 ? this.supplement2ParityPatterns[parity] : this.supplement5ParityPatterns[parity];

            for (int index = 0; index < this.supplement.Length; index++)
            {
                int digit = (int)this.supplement[index] - 48;
                digit += parityPattern[index];
                sb.Append((char)digit);

                // No separator follows the last digit, so n digits yield 2n characters including
                // the opening symbol.
                if (index != (this.supplement.Length - 1))
                {
                    sb.Append('ñ');
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sums each supplement symbol's width from GetWidth(1.0), scaled by xDimension, then adds
        /// the gap and the right quiet zone. Returns zero for a null or empty supplement.
        /// RenderSupplement subtracts the gap again to find the drawn part.
        /// </summary>
        private double GetSupplementWidth()
        {
            double width = 0;

            if (this.supplement != null)
            {
                if (this.supplement.Length > 0)
                {
                    string symbol = this.GetSupplementSymbols();

                    for (int i = 0; i < symbol.Length; i++)
                    {
                        BarcodeSymbol dContextSymbol = this.symbolTable[symbol[i]];
                        width += dContextSymbol.GetWidth(1.0) * this.xDimension;
                    }

                    width = width + (this.supplementGap * this.xDimension) + (this.QuietZoneRight * this.xDimension);
                }
            }

            return width;
        }

        /// <summary>
        /// Renders barcode to the PDF page.
        /// </summary>
        protected internal override void Render()
        {
            // The width comes from Width, while the height comes from GetActualHeight, so
            // background and supplement follow the quiet zones and text space counted there.
            double actualXDimension = this.xDimension;
            double actualYDimension = this.yDimension;
            double actualHeight = this.GetActualHeight();
            double actualWidth = this.Width;
            double textWidth = 0;
            double fontHeight = 0;
            string barcodeText = this.GetBarcodeText();   // barcode human readable text, without leading UPC-0 for example
            textWidth = this.font.GetTextWidth(barcodeText);
            fontHeight = this.font.Size;

            if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded
                || this.barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
            {
                // The symbols are built before the width check. A zero width ends rendering before
                // the background, bars, text or supplement are drawn.
                string barcodeChars = this.GetBarcodeSymbols();

                // calculate barcode width
                if (this.GetBarcodeWidth() == 0)
                {
                    return;
                }

                // Top of the bar area, below the top quiet zone, measured from activeUrl.
                double actualTop = this.activeUrl + (this.QuietZoneTop * actualXDimension);

                if (this.backgroundColor != null)
                {
                    // The background covers the full width and height, quiet zones included, and
                    // is drawn first so that the bars and text paint over it.
                    this.addressMap.FillRectangle(this.left, this.activeUrl, actualWidth, actualHeight, this.backgroundColor);
                }

                // From here on, actualHeight excludes the quiet zones, and RenderSupplement
                // receives this reduced value.
                actualHeight -= (this.QuietZoneTop + this.QuietZoneBottom) * actualXDimension;

                // calculate space for the first digit
                double firstDigitSpace = this.font.GetTextWidth(this.GetFirstDigit());

                // calculate space for the last digit
                double lastDigitSpace = 0;
                char[] output;
                // lastDigitSpace stays 0 when the check digit is not drawn separately.
                if (this.separateCheckDigit)
                {
                    output = this.GetCheckSumSymbols();
                    lastDigitSpace = this.font.GetTextWidth(new string(output));
                }

                // Bars start after the left quiet zone and the room kept for the first digit. The
                // position is relative, because UnregisterDockingPane adds this.left itself.
                double actualLeft = this.QuietZoneLeft * actualXDimension + firstDigitSpace;

                // iterate through barcode symbols and render each of them
                double symbolWidth = 0;
                double startStopCharsBarHeightReduction = 0;
                double topPositionAdjustment = 0;
                for (int i = 0; i < barcodeChars.Length; i++)
                {
                    // start, stop and middle characters have longer bars
                    if (i == 0 || i == barcodeChars.Length - 1 || (this.splitData && i == barcodeChars.Length / 2))
                    {
                        // Guard symbols keep full bar height: the first, the last and, with
                        // splitData, the one at Length / 2. With 15 symbols, that is index 7, the
                        // middle guard.
                        startStopCharsBarHeightReduction = 0;
                    }
                    else
                    {
                        // All other symbols lose half a font height to make room for the embedded
                        // digits.
                        startStopCharsBarHeightReduction = fontHeight / 2;
                    }

                    if (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                    {
                        // For TopEmbedded, guards move down half a font height and data bars a
                        // whole one, so all bottoms line up. With font 8, guards start 4 below
                        // actualTop at full height, and data bars start 8 below and are 4 shorter.
                        // For BottomEmbedded the adjustment stays 0, so the tops line up instead.
                        topPositionAdjustment = startStopCharsBarHeightReduction + fontHeight / 2;
                    }

                    // The return value is the horizontal advance, corrections included, so each
                    // symbol starts where the previous one ended.
                    symbolWidth = this.UnregisterDockingPane(barcodeChars[i], actualLeft, actualTop + topPositionAdjustment, actualYDimension - startStopCharsBarHeightReduction, actualXDimension);
                    actualLeft += symbolWidth;
                }

                // Calculate text position - top/bottom
                PdfStringVerticalAlign verticalAlign = (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);

                // Add first digit
                if (firstDigitSpace > 0)
                {
                    // Unless FirstDigitOnSameBaseline is set, the first digit's box starts half a
                    // font lower and is a whole font shorter than the bar area.
                    double top = this.firstDigitOnSameBaseline ? actualTop : (actualTop + fontHeight / 2);
                    double height = this.firstDigitOnSameBaseline ? actualHeight : (actualHeight - (fontHeight));
                    this.addressMap.DrawText(this.GetFirstDigit(), this.font, this.left + (this.QuietZoneLeft * actualXDimension), top, firstDigitSpace, height, firstDigitSpace, PdfStringHorizontalAlign.Left, verticalAlign, this.textColor, null);
                }

                // Three modules, the width of the start guard's 1, 1, 1 entry.
                double sideGuardAdjustment = 3 * actualXDimension;

                // Add human readable text
                if (this.splitData)
                {
                    // Skips the leading character of the text when it is drawn separately as the
                    // first digit.
                    int groupOffset = firstDigitSpace > 0 ? 1 : 0;

                    // Each group box is groupEncodeCount digits of seven modules wide; 6 digits
                    // give 42 modules.
                    double sideGuardWidth = this.digitModuleCount * actualXDimension * this.groupEncodeCount;
                    string firstGroup = barcodeText.Substring(groupOffset, this.groupDisplayCount);
                    textWidth = this.font.GetTextWidth(firstGroup);

                    // The first group starts after the left quiet zone, the first-digit space and
                    // the start guard.
                    this.addressMap.DrawText(firstGroup, this.font, this.left + (this.QuietZoneLeft * actualXDimension) + firstDigitSpace + sideGuardAdjustment, actualTop, sideGuardWidth, actualHeight, textWidth, verticalAlign, this.textColor, null);

                    // The second group is all text after the first group. For a 13-character text
                    // with groupOffset 1 and groupDisplayCount 6, that is characters 7 to 12.
                    string secondGroup = barcodeText.Substring(this.groupDisplayCount + groupOffset);
                    if (this.separateCheckDigit)
                    {
                        // With a separate check digit, its character is removed here and drawn on
                        // its own further down.
                        secondGroup = secondGroup.Substring(0, secondGroup.Length - 1);
                    }

                    textWidth = this.font.GetTextWidth(secondGroup);

                    // The second box starts one group width plus four modules after the first
                    // box's left edge.
                    this.addressMap.DrawText(secondGroup, this.font, this.left + (this.QuietZoneLeft * actualXDimension) + firstDigitSpace + sideGuardAdjustment + sideGuardWidth + sideGuardAdjustment + actualXDimension, actualTop, sideGuardWidth, actualHeight, textWidth, verticalAlign, this.textColor, null);
                }
                else
                {
                    // The box spans requiredLength[0] digits of seven modules plus the
                    // three-module guard width.
                    textWidth = this.digitModuleCount * actualXDimension * this.requiredLength[0] + sideGuardAdjustment;

                    string humanReadableText = barcodeText;

                    // remove first digit if present
                    if (firstDigitSpace > 0)
                    {
                        // The first digit was already drawn to the left of the bars, so it is
                        // removed from the centred text.
                        humanReadableText = humanReadableText.Substring(1);
                    }

                    if (this.separateCheckDigit)
                    {
                        humanReadableText = humanReadableText.Substring(0, humanReadableText.Length - 1);
                    }

                    this.addressMap.DrawText(humanReadableText, this.font, this.left + (this.QuietZoneLeft * actualXDimension) + firstDigitSpace + 1 + sideGuardAdjustment, actualTop, textWidth, actualHeight, textWidth, verticalAlign, this.textColor, null);
                }

                // Add check digit
                if (this.separateCheckDigit)
                {
                    PdfStringVerticalAlign verticalAlignSupplement = (this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
                    // The check digit's box starts the base width less both quiet zones past the
                    // first-digit space, and the digit is right-aligned in it.
                    double checkDigitAdjustment = base.GetActualWidth() - ((this.QuietZoneLeft + this.QuietZoneRight) * actualXDimension);
                    string checkDigit = barcodeText.Substring(barcodeText.Length - 1);
                    this.addressMap.DrawText(checkDigit, this.font, this.left + (this.QuietZoneLeft * actualXDimension) + firstDigitSpace + checkDigitAdjustment, actualTop + fontHeight / 2, lastDigitSpace, actualHeight - fontHeight, lastDigitSpace, PdfStringHorizontalAlign.Right, verticalAlignSupplement, this.textColor, null);
                }
            }
            else
            {
                // call base method to render with barcode bars and barcode text separated
                base.Render();
            }

            // Add supplement
            bool heightReduced = this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || this.barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded;
            // The embedded path has already removed the quiet zones from actualHeight and the base
            // path has not, so both hand RenderSupplement the bar-area height. fontHeight holds
            // the font size on both paths.
            this.RenderSupplement(heightReduced ? actualHeight : actualHeight - (this.QuietZoneTop + this.QuietZoneBottom) * actualXDimension, fontHeight);
        }

        /// <inheritdoc />
        internal override double UnregisterDockingPane(char symbol, double symbolLeft, double symbolTop, double barHeight, double moduleWidth)
        {
            // direction decides whether the next non-zero element's position moves back or forward
            // by the correction. It flips after each such element.
            int direction = 1;
            double correction = 0;

            // Only twelve keys get a correction. In each of them, correction and direction have
            // opposite signs, so the first non-zero element always shifts the next position by
            // -moduleWidth * barWidthCorrection.
            switch (symbol)
            {
                case '\u0001':
                    correction = this.barWidthCorrection;
                    direction = -1;
                    break;
                case '\u0002':
                    correction = this.barWidthCorrection;
                    direction = -1;
                    break;
                case '\u0007':
                    correction = -this.barWidthCorrection;
                    direction = 1;
                    break;
                case '\u0008':
                    correction = -this.barWidthCorrection;
                    direction = 1;
                    break;
                case '\u0011':
                    correction = -this.barWidthCorrection;
                    direction = 1;
                    break;
                case '\u0012':
                    correction = -this.barWidthCorrection;
                    direction = 1;
                    break;
                case '\u0017':
                    correction = this.barWidthCorrection;
                    direction = -1;
                    break;
                case '\u0018':
                    correction = this.barWidthCorrection;
                    direction = -1;
                    break;
                case '1':
                    correction = -this.barWidthCorrection;
                    direction = 1;
                    break;
                case '2':
                    correction = -this.barWidthCorrection;
                    direction = 1;
                    break;
                case '7':
                    correction = this.barWidthCorrection;
                    direction = -1;
                    break;
                case '8':
                    correction = this.barWidthCorrection;
                    direction = -1;
                    break;
                default:
                    break;
            }

            BarcodeSymbol deviceContext = this.symbolTable[symbol];

            double startLeft = symbolLeft;
            // Positions arrive relative to this.left. The absolute value is used for drawing, and
            // the relative advance is returned.
            symbolLeft = this.left + symbolLeft;

            if (deviceContext != null)
            {
                // This is a horizontal length, moduleWidth times correction. It is taken off each
                // drawn bar's width and added to or subtracted from each advance.
                double barHeightReduction = moduleWidth * correction;

                for (int i = 0; i < deviceContext.Widths.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        // Even indices are bars. A bar is drawn only if its width stays positive
                        // after barWidthReduction, and it is shifted right by half the reduction.
                        if (((deviceContext.Widths[i] * moduleWidth) - this.barWidthReduction) > 0)
                        {
                            this.addressMap.FillRectangle(symbolLeft + this.barWidthReduction / 2.0, symbolTop, (deviceContext.Widths[i] * moduleWidth) - this.barWidthReduction - barHeightReduction, barHeight, this.barColor);
                        }
                    }

                    // Zero-width entries neither advance nor flip direction. This is how a
                    // left-half key's leading zero turns its first real element into a space.
                    if (deviceContext.Widths[i] > 0)
                    {
                        symbolLeft = symbolLeft + deviceContext.Widths[i] * moduleWidth + direction * barHeightReduction;
                        direction = -direction;
                    }
                }
            }

            // For example, key '0' { 3, 2, 1, 1 } at moduleWidth 1 with zero correction draws bars
            // of 3 and 1 and returns 7.
            return symbolLeft - this.left - startLeft;
        }

        /// <summary>
        /// Draws the supplement bars and text flush against the right quiet zone, centred
        /// vertically in the main bar area. Does nothing for a null or empty supplement.
        /// </summary>
        private void RenderSupplement(double barsHeight, double fontHeight)
        {
            if (this.supplement != null)
            {
                if (this.supplement.Length > 0)
                {
                    double actualXDimension = this.xDimension;
                    double supplementBarHeight = this.supplementYDimension;
                    double supplementTextSpace = supplementBarHeight;
                    if (this.supplementTextPosition != PdfBarcodeTextPosition.None)
                    {
                        // When text is shown, the block to centre is the bar height plus one font
                        // line.
                        supplementTextSpace += fontHeight;
                    }

                    // Removing the gap leaves the drawn supplement plus the right quiet zone, so
                    // starting at Width minus this value leaves exactly the right quiet zone after
                    // the last bar.
                    double supplementWidth = this.GetSupplementWidth() - this.supplementGap * actualXDimension;
                    double supplementLeft = this.Width - supplementWidth;

                    double symbolWidth = 0;
                    // Bars and text together are centred in barsHeight. barsHeight 50,
                    // supplementYDimension 30 and font 8 give (50 - 38) / 2 = 6 below the top
                    // quiet zone.
                    double actualTop = this.activeUrl + (this.QuietZoneTop * actualXDimension) + ((barsHeight - supplementTextSpace) / 2);
                    double supplementTop = actualTop;
                    if (this.supplementTextPosition == PdfBarcodeTextPosition.Top || this.supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                    {
                        // Text placed above the bars pushes them down by one font line, so with
                        // the example above the bars start 14 below the top quiet zone.
                        supplementTop += fontHeight;
                    }

                    string symbol = this.GetSupplementSymbols();

                    for (int fIndex = 0; fIndex < symbol.Length; fIndex++)
                    {
                        // UnregisterDockingPane adds this.left, so supplementLeft stays relative,
                        // like the main bars.
                        symbolWidth = this.UnregisterDockingPane(symbol[fIndex], supplementLeft, supplementTop, supplementBarHeight, actualXDimension);
                        supplementLeft += symbolWidth;
                    }

                    if (this.supplementTextPosition != PdfBarcodeTextPosition.None)
                    {
                        PdfStringVerticalAlign verticalAlign = (this.supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded || this.supplementTextPosition == PdfBarcodeTextPosition.Top ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
                        double supplementTextWidth = this.font.GetTextWidth(this.supplement);
                        // The text box spans the same horizontal range and the combined
                        // bar-and-text height. Top and TopEmbedded align the text to the top of
                        // the box, and every other value aligns it to the bottom.
                        this.addressMap.DrawText(this.supplement, this.font, this.left + this.Width - supplementWidth, actualTop, supplementWidth, supplementTextSpace, supplementTextWidth, verticalAlign, this.textColor, null);
                    }
                }
            }
        }

        #endregion
    }
}
