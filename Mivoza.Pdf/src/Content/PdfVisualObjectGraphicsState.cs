namespace Mivoza.Pdf.Content
{
  /// <summary>Encapsulates Pdf graphics state.</summary>
  public class PdfVisualObjectGraphicsState
  {
    /// <summary>
    /// Alpha values and the clipping path are set only from inside the library; callers get a
    /// read-only view of the state.
    /// </summary>
    private double fillAlpha;
    private double strokeAlpha;
    private PdfPathVisualObject clippingPath;
    private string updateActivator;

    /// <summary>
    /// Internal constructor, so instances come only from the library; both alpha fields start at 0
    /// until they are assigned.
    /// </summary>
    internal PdfVisualObjectGraphicsState()
    {
    }

    /// <summary>Gets the constant alpha value used for nonstroking operations.</summary>
    public double FillAlpha
    {
      get
      {
        return this.fillAlpha;
      }
      internal set
      {
        this.fillAlpha = value;
      }
    }

    /// <summary>Gets the constant alpha value used for stroking operations.</summary>
    public double StrokeAlpha
    {
      get
      {
        return this.strokeAlpha;
      }
      internal set
      {
        this.strokeAlpha = value;
      }
    }

    /// <summary>Gets the clipping path.</summary>
    public PdfPathVisualObject ClippingPath
    {
      get
      {
        return this.clippingPath;
      }
      internal set
      {
        this.clippingPath = value;
      }
    }

    /// <summary>
    /// Kept as a plain string field with no checks, so null or empty values are stored unchanged.
    /// </summary>
    internal string UpdateActivator
    {
      get
      {
        return this.updateActivator;
      }
      set
      {
        this.updateActivator = value;
      }
    }
  }
}
