namespace Mivoza.Pdf.Imaging.Bmp
{
	/// <summary>
	/// BMP decode exception class.
	/// </summary>
    public class BmpDecodeException : PdfImageDecodeException
    {
        #region Constructors

		///<summary>
		/// Decode exception constructor
		///</summary>
        public BmpDecodeException(string message)
            : base(message)
        {
        }

        #endregion

    }
}
