namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// PdfBarcodeQuietZones represents whitespace area around barcode where it should not dive into any graphics 
  /// Quiet zone is an area around barcode, that should have no other graphics.
  /// </summary>
  public class PdfBarcodeQuietZones
  {
    /// <summary>
    /// Values are in modules; the barcode multiplies them by the X dimension when it lays out and
    /// draws.
    /// </summary>
    private double left;

    protected double right;

    protected double top;

    protected double bottom;

    /// <summary>
    /// Gets or sets width of quiet zone left of barcode.
    /// </summary>
    /// <value>The distance from left edge of barcode to nearest graphics.</value>
    public double Left
    {
      get { return left; }
      // No range check is made, so a negative value shrinks the computed width and height.
      set { left = value; }
    }

    /// <summary>
    /// Gets or sets width of quiet zone right of barcode.
    /// </summary>
    /// <value>The distance from right edge of barcode to nearest graphics.</value>
    public double Right
    {
      get { return right; }
      set { right = value; }
    }

    /// <summary>
    /// Gets or sets height of quiet zone above barcode in points.
    /// </summary>
    /// <value>The barcode quiet zone top in points.</value>
    public double Top
    {
      get { return top; }
      set { top = value; }
    }

    /// <summary>
    /// Gets or sets height of quiet zone below barcode in points.
    /// </summary>
    /// <value>The barcode quiet zone bottom in points.</value>
    public double Bottom
    {
      get { return bottom; }
      set { bottom = value; }
    }
  }
}
