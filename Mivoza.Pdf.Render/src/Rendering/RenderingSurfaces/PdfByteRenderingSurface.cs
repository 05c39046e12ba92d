/*
 * Base for surfaces whose pixels take four bytes each; it exposes the buffer through Bitmap and
 * paints through ByteSurfacePainter. Its alpha methods treat byte 3 of each pixel as alpha, and
 * RemoveConfig calls the ResolveMemory hook, which does nothing here.
 */
namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
  using System;
  using Mivoza.Pdf.Render.NetStandard;

  /// <summary>
  /// Represents 8 bit per sample rendering surface.
  /// </summary>
  public class PdfByteRenderingSurface : PdfRenderingSurface
  {
    /// <summary>
    /// Stores bitmap data.
    /// </summary>
    protected byte[] bitmap;

    internal PdfByteRenderingSurface()
    {
    }

    /// <summary>
    /// Gets the underlying bitmap.
    /// </summary>
    public byte[] Bitmap
    {
      get
      {
        return this.bitmap;
      }
    }

    internal override SurfacePainter CreatePainter(byte[] data)
    {
      return new ByteSurfacePainter(this, data);
    }

    internal override void DetachDatabase(int color)
    {
      byte[] alpha = new byte[3];

      alpha[0] = (byte)((uint)color >> 16 & 255);
      alpha[1] = (byte)((uint)color >> 8 & 255);
      alpha[2] = (byte)((uint)color & 255);

      // For each pixel whose byte 3 is non-zero, bytes 0 to 2 take the colour's bits 16–23, 8–15
      // and 0–7; pixels with a zero byte 3 are left as they are.
      for (int i = 0; i < this.width * this.height * 4; i += 4)
      {
        if (this.bitmap[i + 3] != 0)
        {
          Buffer.BlockCopy(alpha, 0, this.bitmap, i, 3);
        }
      }
    }

    internal override void ScaleAlpha(byte factor)
    {
      for (int i = 0; i < this.bitmap.Length; i += 4)
      {
        // Computes (255 + alpha * factor) >> 8, since + binds before >>; alpha 255 with factor 128
        // gives 32895 >> 8 = 128, and alpha 0 stays 0.
        this.bitmap[i + 3] = (byte)(255 + this.bitmap[i + 3] * factor >> 8);
      }
    }
    internal override void RemoveConfig()
    {
      this.ResolveMemory();
    }

    internal virtual void ResolveMemory()
    {
    }
  }
}
