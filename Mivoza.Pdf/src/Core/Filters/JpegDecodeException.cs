/*
 * Gives JPEG decoding errors their own catchable type, built from a message only.
 */
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Core.Filters
{
    public class JpegDecodeException : PdfImageDecodeException
    {
        public JpegDecodeException(string message) : base(message)
        {
        }
    }
}
