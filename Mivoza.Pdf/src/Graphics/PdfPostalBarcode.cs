/*
 * Draws barcodes made of bars of equal width that differ only in height and vertical position,
 * with an optional line of text. Render sizes the bar area from Height, the quiet zones and, when
 * text is shown, the font size. It fills the background, walks the characters from
 * GetBarcodeSymbols through UnregisterDockingPane with an intercharacter gap, and draws the text
 * above or below. UnregisterDockingPane reads each entry's width codes and draws one rectangle per
 * code.
 */
namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.NetStandard;

    /// <summary>
    /// Represents an abstract base class for the postal-type set of barcodes.
    /// </summary>
    public abstract class PdfPostalBarcode : Pdf1DBarcode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfPostalBarcode class.
        /// </summary>
        public PdfPostalBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfPostalBarcode class with barcode data.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfPostalBarcode(string data) : base(data)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method only enables checksums; it sets no symbol table, allowed symbols or start
        /// and stop characters.
        /// </summary>
        protected override void Initialize()
        {
            this.enableCheckSum = true;
        }

        /// <summary>
        /// Renders barcode to the PDF page.
        /// </summary>
        protected internal override void Render()
        {
            // calculate barcode width
            string barcodeChars = this.GetBarcodeSymbols();
            // The symbols are built before this check. A zero width stops rendering before
            // anything, background included, is drawn.
            if (this.GetBarcodeWidth() == 0)
            {
                return;
            }

            double textWidth = 0;
            double fontHeight = 0;
            double actualHeight = this.Height;
            // Bar height is Height less the top and bottom quiet zones. For example, Height 40,
            // xDimension 1 and quiet zones of 2 and 2 give 36, and with font size 8 and text
            // shown, 36 - 8 - 1 = 27.
            double actualBarHeight = actualHeight - (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;
            double actualWidth = this.Width;
            double actualTop = this.activeUrl + (this.QuietZoneTop * this.xDimension);
            string barcodeText = this.GetBarcodeText();   // barcode human readable text, without leading UPC-0 for example

            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textWidth = this.font.GetTextWidth(barcodeText);
                fontHeight = this.font.Size;
                actualBarHeight = actualBarHeight - (fontHeight) - 1; // padding 1 is between bars and text

                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
                {
                    // Text above the bars pushes them down by the font size plus the same one-unit
                    // padding taken from the bar height. For Bottom and BottomEmbedded, the bars
                    // keep their top and the text fills the band below.
                    actualTop = this.activeUrl + (this.QuietZoneTop * this.xDimension) + fontHeight + 1; // padding 1 is between text and bars
                }
            }

            if (this.backgroundColor != null)
            {
                this.addressMap.FillRectangle(this.left, this.activeUrl, actualWidth, actualHeight, this.backgroundColor);
            }

            double actualLeft = this.QuietZoneLeft * this.xDimension;

            // iterate through barcode symbols and render each of then
            for (int i = 0; i < barcodeChars.Length; i++)
            {
                double symbolWidth = this.UnregisterDockingPane(barcodeChars[i], actualLeft, actualTop, actualBarHeight, this.xDimension);
                // Each symbol advances by its drawn width plus intercharacterGapSize modules.
                actualLeft = actualLeft + symbolWidth + this.intercharacterGapSize * this.xDimension;
            }

            // add text
            if (this.barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // calculate text position - top/bottom
                PdfStringVerticalAlign verticalAlign = this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
                // The text box spans the whole Width and the height without quiet zones. Aligning
                // to its top or bottom puts the text in the band left free beside the bars.
                this.addressMap.DrawText(barcodeText, this.font, this.left, this.activeUrl + (this.QuietZoneTop * this.xDimension), this.Width, actualHeight - (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension, textWidth, verticalAlign, this.textColor, this.backgroundColor);
            }
        }

        /// <inheritdoc />
        internal override double UnregisterDockingPane(char symbol, double symbolLeft, double symbolTop, double barHeight, double moduleWidth)
        {
            // The cast assumes every entry in symbolTable for a postal barcode is a
            // PostalBarcodeSymbol; any other type throws an InvalidCastException.
            PostalBarcodeSymbol deviceContext = (PostalBarcodeSymbol)this.symbolTable[symbol];

            double startLeft = symbolLeft;
            // Drawing uses the absolute position, and the return value is the advance relative to
            // the position passed in.
            symbolLeft = this.left + symbolLeft;

            if (deviceContext != null)
            {
                for (int i = 0; i < deviceContext.Widths.Length; i++)
                {
                    // Each code draws one bar of moduleWidth narrowed by barWidthReduction. Code 1
                    // fills the lower half, 2 the full height, 3 the top 62.5%, 0 the band from
                    // 37.5% to 62.5%, and 6 from 37.5% down to the bottom. Any other code draws
                    // nothing but still takes space.
                    if (deviceContext.Widths[i] == 1)
                    {
                        this.addressMap.FillRectangle(symbolLeft + this.barWidthReduction / 2.0, symbolTop + (barHeight / 2), moduleWidth - this.barWidthReduction, barHeight / 2, this.barColor);
                    }

                    if (deviceContext.Widths[i] == 2)
                    {
                        this.addressMap.FillRectangle(symbolLeft + this.barWidthReduction / 2.0, symbolTop, moduleWidth - this.barWidthReduction, barHeight, this.barColor);
                    }

                    if (deviceContext.Widths[i] == 3)
                    {
                        this.addressMap.FillRectangle(symbolLeft + this.barWidthReduction / 2.0, symbolTop, moduleWidth - this.barWidthReduction, 0.625 * barHeight, this.barColor);
                    }

                    if (deviceContext.Widths[i] == 0)
                    {
                        this.addressMap.FillRectangle(symbolLeft + this.barWidthReduction / 2.0, symbolTop + (0.375 * barHeight), moduleWidth - this.barWidthReduction, 0.25 * barHeight, this.barColor);
                    }

                    if (deviceContext.Widths[i] == 6)
                    {
                        this.addressMap.FillRectangle(symbolLeft + this.barWidthReduction / 2.0, symbolTop + (0.375 * barHeight), moduleWidth - this.barWidthReduction, 0.625 * barHeight, this.barColor);
                    }

                    // Every entry advances one module, and every entry but the last adds another
                    // module of space, so a symbol with five entries spans 9 modules.
                    symbolLeft += moduleWidth;

                    if (i != (deviceContext.Widths.Length - 1))
                    {
                        symbolLeft += moduleWidth;
                    }
                }
            }

            return symbolLeft - this.left - startLeft;
        }
        #endregion
    }
}
