namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// This object represents base implementation of 2D barcodes.
  /// </summary>
  // ReSharper disable once InconsistentNaming
  public abstract class Pdf2DBarcode : PdfBarcode
  {
    /// <summary>
    /// Raw bytes to encode; when set they take precedence over Data.
    /// </summary>
    protected byte[] binaryData;
  }
}
