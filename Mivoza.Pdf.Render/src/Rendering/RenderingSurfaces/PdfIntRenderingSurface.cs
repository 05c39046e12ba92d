/*
 * Base for surfaces holding one int per pixel; its alpha methods read alpha from the top 8 bits
 * and colour from the low 24. RemoveConfig calls the SortTextFile hook, which does nothing here.
 */
namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
  using Mivoza.Pdf.Render.NetStandard;

  /// <summary>
  /// Represents 32 bit per pixel rendering surface.
  /// </summary>
  public class PdfIntRenderingSurface : PdfRenderingSurface
  {
    /// <summary>
    /// Stores bitmap data.
    /// </summary>
    protected int[] bitmap;

    internal PdfIntRenderingSurface()
    {
    }

    /// <summary>
    /// Gets the underlying bitmap.
    /// </summary>
    public int[] Bitmap
    {
      get
      {
        return this.bitmap;
      }
    }

    internal override SurfacePainter CreatePainter(byte[] data)
    {
      return new IntSurfacePainter(this, data);
    }

    internal override void DetachDatabase(int color)
    {
      for (int i = 0; i < this.width * this.height; i++)
      {
        // The long mask keeps the top 8 bits, so pixels with alpha 0 are skipped; the others keep
        // their alpha and take the low 24 bits of color.
        if ((this.bitmap[i] & 4278190080L) != 0)
        {
          this.bitmap[i] = (int)((this.bitmap[i] & 4278190080L) + (color & 16777215));
        }
      }
    }

    internal override void ScaleAlpha(byte factor)
    {
      byte alpha = 0;

      for (int i = 0; i < this.bitmap.Length; i++)
      {
        // The byte cast keeps only the original top 8 bits after the shift. The new alpha, (255 +
        // alpha * factor) >> 8, is shifted back above the unchanged colour bits.
        alpha = (byte)(this.bitmap[i] >> 24);
        alpha = (byte)(255 + alpha * factor >> 8);
        this.bitmap[i] = (alpha << 24) + (this.bitmap[i] & 16777215);
      }
    }

    internal override void RemoveConfig()
    {
      this.SortTextFile();
    }

    internal virtual void SortTextFile()
    {
    }
  }
}
