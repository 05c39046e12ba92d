using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Soft mask of an image: a one-component image whose samples give the opacity of the masked
  /// image's pixels.
  /// </summary>
  public class PdfSoftMask
  {
    private PdfCosStream maskStream;

    /// <summary>
    /// Initializes a new soft mask from a gray image.
    /// </summary>
    /// <param name="image">8-bit gray image giving the opacity.</param>
    public PdfSoftMask(PdfImage image)
    {
      maskStream = image.ImageStream;
      maskStream[PdfNames.Type] = PdfNames.XObject;
      maskStream[PdfNames.Subtype] = PdfNames.Image;
      maskStream[PdfNames.ColorSpace] = PdfNames.DeviceGray;
    }

    internal PdfCosStream MaskStream
    {
      get { return maskStream; }
    }
  }

  /// <summary>
  /// Stencil mask: a 1-bit image (/ImageMask true) painted with the current fill colour.
  /// </summary>
  public class PdfStencilMask
  {
    private PdfCosStream maskStream;

    internal PdfStencilMask(PdfCosStream maskStream)
    {
      this.maskStream = maskStream;
      this.maskStream[PdfNames.Type] = PdfNames.XObject;
      this.maskStream[PdfNames.Subtype] = PdfNames.Image;
      this.maskStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
      this.maskStream[PdfNames.BitsPerComponent] = new PdfCosNumber(1);
    }

    internal PdfCosObject BatchBuildMenu()
    {
      return maskStream;
    }
  }

  /// <summary>
  /// Extended graphics state (/ExtGState): stroke and fill opacity.
  /// </summary>
  public class PdfExtendedGraphicState
  {
    private PdfCosDictionary graphicState;

    /// <summary>
    /// Initializes a new instance of the Mivoza.Pdf.Graphics.PdfExtendedGraphicState class.
    /// </summary>
    public PdfExtendedGraphicState()
    {
      graphicState = new PdfCosDictionary();
      graphicState[PdfNames.Type] = PdfNames.ExtGState;
    }

    /// <summary>
    /// Gets or sets the stroking opacity (/CA), 0 to 1.
    /// </summary>
    public double StrokeAlpha
    {
      get { return graphicState.GetKeyValueAsNumber("/CA", 1); }
      set { graphicState[PdfNames.CA] = new PdfCosNumber(value); }
    }

    /// <summary>
    /// Gets or sets the non-stroking opacity (/ca), 0 to 1.
    /// </summary>
    public double FillAlpha
    {
      get { return graphicState.GetKeyValueAsNumber("/ca", 1); }
      set { graphicState[PdfNames.ca] = new PdfCosNumber(value); }
    }

    internal PdfCosDictionary GraphicStateDictionary
    {
      get { return graphicState; }
    }
  }
}
