using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Barcode class related exception.
  /// </summary>
  public class PdfBarcodeException : PdfException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfBarcodeException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public PdfBarcodeException(string message) : base(message)
    {
    }
  }
}
