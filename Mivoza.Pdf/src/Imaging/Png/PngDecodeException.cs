namespace Mivoza.Pdf.Imaging.Png
{
	/// <summary>
	/// Represents error encountered by PNG decode.
	/// </summary>
    public class PngDecodeException : PdfImageDecodeException
    {
        /// <summary>
        /// Passes the message unchanged to PdfImageDecodeException; no inner exception is taken.
        /// </summary>
        public PngDecodeException(string message)
            : base(message)
        {
        }
    }
}
