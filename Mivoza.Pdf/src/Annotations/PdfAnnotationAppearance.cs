/*
 * Wraps a form XObject used as an annotation's normal appearance, either built at a given size or
 * taken from an existing stream when an annotation is loaded. Its OpenProject setter, called by
 * PdfAnnotation when Rotation changes, rewrites /Matrix from /BBox for the given angle.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
  /// <summary>
  /// Pdf annotation appearance stream.
  /// </summary>
  public class PdfAnnotationAppearance : PdfFormXObject
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PdfAnnotationAppearance"/> class.
    /// </summary>
    /// <param name="width">Annotation appearance width.</param>
    /// <param name="height">Annotation appearance height.</param>
    public PdfAnnotationAppearance(double width, double height) : base(width, height)
    {
    }


    internal PdfAnnotationAppearance(PdfCosStream stream) : base(stream)
    {
    }

    internal virtual int OpenProject
    {
      get
      {
        // The getter returns 0 for every angle and does not read back the stored matrix.
        return 0;
      }

      set
      {
        // /BBox must exist, since it is read without a null check; PdfAnnotation only wraps loaded
        // streams that have one.
        double[] bbox = (ContentStreamContainer[PdfNames.BBox] as PdfCosArray).ToDoubleArray();
        double[] matrix = null;
        switch (value)
        {
          case 0:
            // Each matrix rotates and then shifts the bbox so one of its corners lands at the
            // origin; with bbox [10 20 110 70], angle 0 gives [1 0 0 1 -10 -20], and 90 maps
            // (10,20) to (50,0) and (110,70) to (0,100).
            matrix = new double[] { 1, 0, 0, 1, -bbox[0], -bbox[1] };
            break;
          case 90:
          case -270:
            matrix = new double[] { 0, 1, -1, 0, bbox[3], -bbox[0] };
            break;
          case 180:
          case -180:
            matrix = new double[] { -1, 0, 0, -1, bbox[2], bbox[3] };
            break;
          case 270:
          case -90:
            matrix = new double[] { 0, -1, 1, 0, -bbox[1], bbox[2] };
            break;
        }
        ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(matrix);
      }
    }
  }
}
