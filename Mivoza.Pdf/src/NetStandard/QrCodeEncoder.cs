/*
 * Encodes data into a QR symbol and returns it as a QrModuleMatrix with blank margins around it.
 * The byte overload first turns the bytes into text, and the public text overload first turns the
 * character-set enum into an encoding name. Both then call the private overload, which maps the
 * error correction level and has ZXing build the symbol. That overload then copies the symbol into
 * a larger grid padded by the left, right, top and bottom widths.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using ZXing;
using ZXing.QrCode.Internal;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// QR encoder of PdfQrBarcode: the symbol itself (mode, version, error correction, mask) is
    /// built by ZXing.Net; this adds the quiet zones and turns it into a QrModuleMatrix.
    /// </summary>
    internal class QrCodeEncoder
    {
        /// <summary>
        /// Encodes raw bytes in byte mode.
        /// </summary>
        internal QrModuleMatrix DisconnectSelection(byte[] data, PdfQrBarcodeErrorCorrectionLevel level, int left, int right, int top, int bottom)
        {
            // ISO-8859-1 maps every byte to the character of the same code, so byte mode carries
            // the bytes unchanged.
            string text = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(data);
            // The string argument selects the private overload, so the character-set mapping is
            // skipped.
            return DisconnectSelection(text, level, "ISO-8859-1", left, right, top, bottom);
        }

        /// <summary>
        /// Encodes text in the given character set.
        /// </summary>
        internal QrModuleMatrix DisconnectSelection(string data, PdfQrBarcodeErrorCorrectionLevel level, PdfQrBarcodeCharacterSet characterSet, int left, int right, int top, int bottom)
        {
            string encoding;
            // Any value not listed here, Latin-1 included, falls back to ISO-8859-1.
            switch (characterSet)
            {
                case PdfQrBarcodeCharacterSet.Cp437:
                    encoding = "IBM437";
                    break;
                case PdfQrBarcodeCharacterSet.ShiftJIS:
                    encoding = "Shift_JIS";
                    break;
                case PdfQrBarcodeCharacterSet.UTF8:
                    encoding = "UTF-8";
                    break;
                default:
                    encoding = "ISO-8859-1";
                    break;
            }
            return DisconnectSelection(data, level, encoding, left, right, top, bottom);
        }

        private static QrModuleMatrix DisconnectSelection(string data, PdfQrBarcodeErrorCorrectionLevel level, string encoding, int left, int right, int top, int bottom)
        {
            ErrorCorrectionLevel ecLevel;
            // Any level other than M, Q or H becomes L.
            switch (level)
            {
                case PdfQrBarcodeErrorCorrectionLevel.M:
                    ecLevel = ErrorCorrectionLevel.M;
                    break;
                case PdfQrBarcodeErrorCorrectionLevel.Q:
                    ecLevel = ErrorCorrectionLevel.Q;
                    break;
                case PdfQrBarcodeErrorCorrectionLevel.H:
                    ecLevel = ErrorCorrectionLevel.H;
                    break;
                default:
                    ecLevel = ErrorCorrectionLevel.L;
                    break;
            }
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            // The hint sets how ZXing turns the text into bytes, so it must match the encoding
            // used on the byte path.
            hints[EncodeHintType.CHARACTER_SET] = encoding;
            ByteMatrix matrix = Encoder.encode(data, ecLevel, hints).Matrix;

            // The margins add to the symbol size: a 21x21 symbol with 4 on every side gives a
            // 29x29 grid.
            sbyte[][] modules = new sbyte[top + matrix.Height + bottom][];
            for (int row = 0; row < modules.Length; row++)
            {
                modules[row] = new sbyte[left + matrix.Width + right];
                for (int column = 0; column < modules[row].Length; column++)
                {
                    int x = column - left;
                    int y = row - top;
                    // Shifting by left and top maps a grid cell to a symbol cell. Cells that fall
                    // outside the symbol are margin and stay light.
                    bool dark = x >= 0 && y >= 0 && x < matrix.Width && y < matrix.Height && matrix[x, y] == 1;
                    // Dark cells are stored as 0 and light cells as 1, the reverse of ZXing's 1
                    // for dark.
                    modules[row][column] = (sbyte)(dark ? 0 : 1);
                }
            }
            return new QrModuleMatrix(modules);
        }
    }
}
