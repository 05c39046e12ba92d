namespace Mivoza.Pdf.Imaging.Tiff
{
    /// <summary>
    /// Represents error encountered by TIFF decode.
    /// </summary>
    public class TiffDecodeException : PdfImageDecodeException
    {
        public TiffDecodeException(string message)
            : base(message)
        {
        }
    }
}
