/*
 * Sizes and draws a QR code symbol onto a PDF page. GetActualHeight, GetActualWidth and Render
 * each re-encode the current input into qrSymbol. They use binaryData when it is set, otherwise
 * the text as UTF-8 with the preamble prepended, otherwise the text with the chosen character set.
 * Sizes are module counts times xDimension. Render fills the background, then adds one square per
 * module whose value is 0 and fills them all at once.
 */
namespace Mivoza.Pdf.Graphics
{
    using NetStandard;
    using System;


    /// <summary>
    /// Changing the error correction level, character set or quiet zones only stores the value; the
    /// symbol is rebuilt at the next size or render call.
    /// </summary>
    public class PdfQrBarcode : Pdf2DBarcode
    {
        private QrCodeEncoder qrEncoder;
        /// <summary>
        /// Holds the matrix from whichever of the three methods ran last; each one reassigns it
        /// before reading it, so none depends on an earlier call.
        /// </summary>
        private QrModuleMatrix qrSymbol;

        private PdfQrBarcodeErrorCorrectionLevel errorCorrectionLevel;
        private PdfQrBarcodeCharacterSet characterSet;

        public PdfQrBarcode()
        {
            errorCorrectionLevel = PdfQrBarcodeErrorCorrectionLevel.L;
            characterSet = PdfQrBarcodeCharacterSet.ISO88591;

            // The text starts as one space rather than empty.
            data = " ";
            qrEncoder = new QrCodeEncoder();

            // Quiet zones are cast to int when passed to the encoder, so a value such as 4.7 is
            // sent as 4.
            this.QuietZones.Left = this.QuietZones.Right = this.QuietZones.Top = this.QuietZones.Bottom = 4;
        }

        public PdfQrBarcodeErrorCorrectionLevel ErrorCorrectionLevel
        {
            get
            {
                return errorCorrectionLevel;
            }
            set
            {
                errorCorrectionLevel = value;
            }
        }

        public PdfQrBarcodeCharacterSet CharacterSet
        {
            get
            {
                return characterSet;
            }
            set
            {
                characterSet = value;
            }
        }

        protected override double GetActualHeight()
        {
            // Binary data takes precedence over both the text and the character set; only the
            // error correction level and quiet zones still apply.
            if (binaryData != null)
            {
                qrSymbol = qrEncoder.DisconnectSelection(binaryData, errorCorrectionLevel, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            else if (this.characterSet == PdfQrBarcodeCharacterSet.UTF8)
            {
                var utf8Data = System.Text.Encoding.UTF8.GetBytes(this.Data);
                // The UTF-8 preamble is the three bytes EF BB BF, so the text "é" (two bytes)
                // becomes a five-byte array.
                var bom = System.Text.Encoding.UTF8.GetPreamble();

                var data = new byte[bom.Length + utf8Data.Length];
                System.Array.Copy(bom, data, bom.Length);
                // The text bytes go directly after the preamble, at offset bom.Length.
                System.Array.Copy(utf8Data, 0, data, bom.Length, utf8Data.Length);

                this.qrSymbol = this.qrEncoder.DisconnectSelection(data, errorCorrectionLevel, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            else
            {
                // Non-UTF-8 sets pass the string and the set to the encoder, which does the
                // conversion itself.
                qrSymbol = qrEncoder.DisconnectSelection(Data, errorCorrectionLevel, characterSet, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            
            // For example, 29 module rows at an xDimension of 2 give a height of 58.
            return xDimension * qrSymbol.GetHeight();
        }

        /// <summary>
        /// Repeats the height method's input selection, so width and height come from the same
        /// encoding of the same settings.
        /// </summary>
        protected override double GetActualWidth()
        {
            if (binaryData != null)
            {
                qrSymbol = qrEncoder.DisconnectSelection(binaryData, errorCorrectionLevel, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            else if (this.characterSet == PdfQrBarcodeCharacterSet.UTF8)
            {
                var utf8Data = System.Text.Encoding.UTF8.GetBytes(this.Data);
                var bom = System.Text.Encoding.UTF8.GetPreamble();

                var data = new byte[bom.Length + utf8Data.Length];
                System.Array.Copy(bom, data, bom.Length);
                System.Array.Copy(utf8Data, 0, data, bom.Length, utf8Data.Length);

                this.qrSymbol = this.qrEncoder.DisconnectSelection(data, errorCorrectionLevel, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            else
            {
                qrSymbol = qrEncoder.DisconnectSelection(Data, errorCorrectionLevel, characterSet, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }

            return xDimension * qrSymbol.GetWidth();
        }

        protected internal override void Render()
        {
            if (binaryData != null)
            {
                qrSymbol = qrEncoder.DisconnectSelection(binaryData, errorCorrectionLevel, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            else if (this.characterSet == PdfQrBarcodeCharacterSet.UTF8)
            {
                var utf8Data = System.Text.Encoding.UTF8.GetBytes(this.Data);
                var bom = System.Text.Encoding.UTF8.GetPreamble();

                var data = new byte[bom.Length + utf8Data.Length];
                System.Array.Copy(bom, data, bom.Length);
                System.Array.Copy(utf8Data, 0, data, bom.Length, utf8Data.Length);

                this.qrSymbol = this.qrEncoder.DisconnectSelection(data, errorCorrectionLevel, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }
            else
            {
                qrSymbol = qrEncoder.DisconnectSelection(Data, errorCorrectionLevel, characterSet, (int)this.QuietZones.Left, (int)this.QuietZones.Right, (int)this.QuietZones.Top, (int)this.QuietZones.Bottom);
            }

            // Rows come first: matrix[i][j] is row i, column j, which sets the vertical offset
            // from i and the horizontal offset from j below.
            var matrix = qrSymbol.GetModules();

            if (backgroundColor != null)
            {
                // The background covers the whole symbol area, starting at left and activeUrl.
                addressMap.FillRectangle(left, activeUrl, qrSymbol.GetWidth() * xDimension, qrSymbol.GetHeight() * xDimension, backgroundColor);
            }

            // With no bar color, only the background (if any) is drawn.
            if (barColor != null)
            {
                var contentStream = new PdfContentStream(addressMap.Graphics);

                contentStream.SetFillColorSpace(barColor.ColorSpace);
                contentStream.SetFillColor(barColor.Components);

                for (int i = 0; i < matrix.Length; i++)
                {
                    for (int j = 0; j < matrix[i].Length; j++)
                    {
                        if (matrix[i][j] == 0)
                        {
                            // Modules with value 0 are the ones drawn; for example, i = 2, j = 3
                            // and xDimension 1.5 give a square at left + 4.5, activeUrl + 3.
                            contentStream.Rectangle(left + j * xDimension, activeUrl + i * xDimension, xDimension, xDimension);
                        }
                    }
                }

                // All the squares form a single path, so one fill call paints every drawn module.
                contentStream.FillPath(PdfFillMode.NonZeroWinding);
            }
        }
    }
}
