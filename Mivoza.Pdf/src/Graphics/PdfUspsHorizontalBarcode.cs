/*
 * Draws a USPS bar pattern with its axes swapped relative to the usual layout. Each symbol becomes
 * a bar yDimension wide and xDimension tall, and successive bars step downward rather than across.
 * GetActualWidth therefore combines yDimension with the top and bottom quiet zones, while
 * GetActualHeight scales the symbol width by xDimension. Render draws one bar per character of
 * GetBarcodeSymbols, whatever that character is, and places any text with the same coordinates.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Class representing USPS horizontal barcode.
    /// </summary>
    public class PdfUspsHorizontalBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Create new PdfUspsHorizontalBarcode object.
        /// </summary>
        public PdfUspsHorizontalBarcode()
            : base()
        {
        }

        /// <summary>
        /// Create new and initialize PdfUspsHorizontalBarcode object.
        /// </summary>
        /// <param name="data">Barcode data.</param>
        public PdfUspsHorizontalBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes default values for internal data structures.
        /// </summary>
        protected override void Initialize()
        {
            // Quiet zones are counted in multiples of xDimension. With xDimension 9 and yDimension
            // 72, the width is 72 + (1 + 1) × 9 = 90.
            base.QuietZones.Left = base.QuietZones.Right = base.QuietZones.Top = base.QuietZones.Bottom = 1;
            // The stop symbol adds one more character to GetBarcodeSymbols, and Render draws it as
            // one more bar.
            this.stopSymbol = 'E';
            this.barcodeTextPosition = PdfBarcodeTextPosition.None;
            // Only '1' passes validation; the data's length, not its content, decides how many
            // bars are drawn.
            this.allowedSymbols = "1";

            this.xDimension = 9;
            this.yDimension = 72;
            this.intercharacterGapSize = 0;

            this.symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 1 });
            this.symbolTable['E'] = new BarcodeSymbol('E', 1, new byte[] { 1 });
        }

        /// <summary>
        /// Get actual width of the barcode.
        /// </summary>
        /// <returns>Actual width of the barcode.</returns>
        protected override double GetActualWidth()
        {
            // Uses the top and bottom quiet zones because the bars run horizontally, so their
            // length is the horizontal extent.
            double width_ = this.yDimension + (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;
            // Text is set to None in Initialize, so the font is only added if barcodeTextPosition
            // is changed later.
            if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (this.font != null)
                    width_ += this.font.Size;
            }

            return width_;
        }
        /// <summary>
        /// Get actual height of the barcode.
        /// </summary>
        /// <returns>Actual height of the barcode.</returns>
        protected override double GetActualHeight()
        {
            // The symbol width runs vertically here, so it becomes the height.
            double height_ = this.GetBarcodeWidth() * this.xDimension;
            return height_;
        }

        /// <summary>
        /// Render barcode to device context.
        /// </summary>
        protected internal override void Render()
        {
            string barcodeData = this.GetBarcodeSymbols();

            double actualWidth = this.GetActualWidth();
            // A zero width stops rendering before any background or bars are drawn.
            if (actualWidth == 0.0) return;

            double text_width_ = 0;
            double text_height_ = 0;
            double actualHeight = this.Height;
            double actualTotalWidth = this.Width;
            // currentX tracks the vertical position despite its name: it starts at activeUrl plus
            // the top quiet zone.
            double currentX = this.activeUrl + this.QuietZoneTop * xDimension;
            string barcodeText = this.GetBarcodeText();
            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                text_width_ = font.GetTextWidth(barcodeText);
                text_height_ = font.Size;
            }
            // The background covers the full Width × Height, including the quiet zones, and is
            // drawn before the bars so they lie on top.
            if (this.backgroundColor != null)
                this.addressMap.FillRectangle(this.left, this.activeUrl, actualTotalWidth, actualHeight, this.backgroundColor);

            // The reduced height is used only for positioning the text in DrawText.
            actualHeight -= (this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension;

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    // Text placed on top pushes every bar down by the font size plus one.
                    if (this.barcodeTextPosition == PdfBarcodeTextPosition.Top)
                        currentX += text_height_ + 1;
                }
            }

            // currentY is the horizontal start of every bar: the left edge plus the left quiet
            // zone.
            double currentY = this.left + this.QuietZoneLeft * this.xDimension;

            for (int i = 0; i < barcodeData.Length; i++)
            {
                this.addressMap.FillRectangle(currentY, currentX, this.yDimension, this.xDimension, this.barColor);
                // Each step is one bar plus an equal gap. With xDimension 9, the first bar starts
                // at activeUrl + 9 and the next at activeUrl + 27.
                currentX += 2 * this.xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // TopEmbedded is also aligned to the top, so only Bottom and BottomEmbedded text
                // goes to the bottom.
                PdfStringVerticalAlign textVerAlign = this.barcodeTextPosition == PdfBarcodeTextPosition.Top || this.barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

                this.addressMap.DrawText(barcodeText, this.font, this.left, this.activeUrl + this.QuietZoneTop * this.xDimension, actualWidth, actualHeight, text_width_, textVerAlign, this.textColor, this.backgroundColor);

            }
        }

        /// <summary>
        /// Get data to encode with current symbology.
        /// </summary>
        /// <param name="originalData">Original data.</param>
        /// <returns>Data to encode with current symbology.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // Ignores the characters and returns one fewer '1' than the input length; for example,
            // "1111" becomes "111". Empty input gives a count of -1, which PadLeft rejects with
            // ArgumentOutOfRangeException.
            return "".PadLeft(originalData.Length - 1, '1');
        }
    }
}
