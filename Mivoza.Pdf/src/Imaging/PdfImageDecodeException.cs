using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging
{
    /// <summary>
    /// Base of the errors raised while an image (JPEG, PNG, GIF, BMP, TIFF) is decoded.
    /// </summary>
    public class PdfImageDecodeException : PdfException
    {
        public PdfImageDecodeException(string message)
            : base(message)
        {
        }
    }
}
