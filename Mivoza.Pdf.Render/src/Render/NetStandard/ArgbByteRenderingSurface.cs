/*
 * Keeps a surface's pixels as bytes in A, R, G, B order, four bytes per pixel, with rows packed
 * end to end. Callers see colours as R, G, B, A: GetPixel, GetSpan and WriteBitmap reorder bytes
 * on the way out, and SetPixel and SetSpan reorder them on the way in. The pixel methods index
 * from the surface's own top-left, while CreateCompatibleSurface takes coordinates in the space of
 * Bounds. ResolveMemory rewrites the whole buffer in place into R, G, B, A order.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
  internal class ArgbByteRenderingSurface : PdfByteRenderingSurface
  {
    internal ArgbByteRenderingSurface(int width, int height) : this(0, 0, width, height) { }

    internal ArgbByteRenderingSurface()
    {
      Allocate(0, 0, 0, 0);
    }

    internal ArgbByteRenderingSurface(int x, int y, int width, int height)
    {
      Allocate(x, y, width, height);
    }

    internal override void Allocate(int x, int y, int width, int height)
    {
      this.hasAlphaChannel = true;
      this.width = width;
      this.height = height;
      // The new buffer is zero-filled, so every pixel starts with alpha 0; Bounds runs from x, y
      // to x + width, y + height.
      this.bitmap = new byte[width * height * 4];
      channelCount = 4;
      this.colorSpace = new PdfRgbColorSpace();
      this.type = PdfRenderingSurfaceType.ArgbByte;
      this.Bounds = new BoundingBox(x, y, x + this.width, y + this.height);
    }

    internal override PdfRenderingSurface CreateShallowCopy()
    {
      // The copy is built at 0 x 0 and takes only the buffer reference, so both surfaces write the
      // same pixels while the copy's width, height and Bounds stay zero.
      ArgbByteRenderingSurface rs = new ArgbByteRenderingSurface(0, 0);

      rs.bitmap = this.bitmap;

      return rs;
    }

    internal override void ResolveMemory()
    {
      byte temp;

      for (int i = 0; i < this.bitmap.Length; i += 4)
      {
        // Byte 0 (alpha) moves to byte 3, and red, green and blue each shift down one place.
        temp = this.bitmap[i];
        this.bitmap[i] = this.bitmap[i + 1]; // r
        this.bitmap[i + 1] = this.bitmap[i + 2]; // g
        this.bitmap[i + 2] = this.bitmap[i + 3]; // b
        this.bitmap[i + 3] = temp; // a
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
    {
      ArgbByteRenderingSurface newSurface = new ArgbByteRenderingSurface(x, y, width, height);

      if (copyData)
      {
        for (int i = 0; i < height; i++)
        {
          // The source row is y - Bounds.Y1 + i, starting at column x - Bounds.X1. With Bounds at
          // 100, 50, this.width 200, x 110 and y 60, row 0 starts at byte (10 * 200 + 10) * 4 =
          // 8040; a region outside this surface makes Array.Copy throw.
          Array.Copy(this.bitmap, ((y - Bounds.Y1 + i) * this.width + (x - Bounds.X1)) * 4, newSurface.bitmap, i * width * 4, width * 4);
        }
      }

      return newSurface;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void Clear(byte r, byte g, byte b, byte a)
    {
      for (int i = 0; i < this.bitmap.Length; i += 4)
      {
        // The arguments arrive as r, g, b, a but are stored as a, r, g, b to match the buffer
        // layout.
        this.bitmap[i] = a;
        this.bitmap[i + 1] = r;
        this.bitmap[i + 2] = g;
        this.bitmap[i + 3] = b;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int GetPixel(int x, int y, byte[] color, int colorOffset)
    {
      // For width 200, x 3 and y 2 the index is 4 * 403 = 1612; the return value is the 4 channels
      // written into color.
      int index = 4 * (y * this.width + x);

      color[colorOffset + 0] = this.bitmap[index + 1];
      color[colorOffset + 1] = this.bitmap[index + 2];
      color[colorOffset + 2] = this.bitmap[index + 3];
      color[colorOffset + 3] = this.bitmap[index];

      return channelCount;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void SetPixel(int x, int y, byte[] color, int colorOffset)
    {
      int index = 4 * (y * this.width + x);

      this.bitmap[index] = color[colorOffset + 3];
      this.bitmap[index + 1] = color[colorOffset + 0];
      this.bitmap[index + 2] = color[colorOffset + 1];
      this.bitmap[index + 3] = color[colorOffset + 2];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
    {
      int index = 4 * (y * this.width + x);

      // The width parameter is the span length in pixels, not the surface width, and a span
      // running past the row end continues into the next row.
      for (int i = 0; i < width; i++)
      {
        span[spanOffset + 0] = this.bitmap[index + 1];
        span[spanOffset + 1] = this.bitmap[index + 2];
        span[spanOffset + 2] = this.bitmap[index + 3];
        span[spanOffset + 3] = this.bitmap[index];

        spanOffset += 4;
        index += 4;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
    {
      int index = 4 * (y * this.width + x);

      while (width-- > 0)
      {
        this.bitmap[index] = span[spanOffset + 3];
        this.bitmap[index + 1] = span[spanOffset + 0];
        this.bitmap[index + 2] = span[spanOffset + 1];
        this.bitmap[index + 3] = span[spanOffset + 2];

        spanOffset += 4;
        index += 4;
      }
    }

    internal override void WriteBitmap(Stream stream)
    {
      int index = 0;
      // One row buffer is reused, so the stream receives height writes of width * 4 bytes each,
      // top row first.
      byte[] buffer = new byte[this.width * 4];

      for (int y = 0; y < this.height; y++)
      {
        index = y * this.width * 4;

        for (int x = 0; x < this.width; x++)
        {
          buffer[x * 4 + 0] = this.bitmap[index + 1];
          buffer[x * 4 + 1] = this.bitmap[index + 2];
          buffer[x * 4 + 2] = this.bitmap[index + 3];
          buffer[x * 4 + 3] = this.bitmap[index];

          index += 4;
        }

        stream.Write(buffer, 0, buffer.Length);
      }
    }

    internal override RgbaSurfaceStream GetRgbaStream()
    {
      return new ArgbByteToRgbaStream(this);
    }

    internal override SurfaceStream GetRawStream()
    {
      // Returns the same converter as GetRgbaStream.
      return new ArgbByteToRgbaStream(this);
    }

    internal override bool BitmapFits(int width, int height)
    {
      // Checks against the buffer length only, so 10 x 10 needs 400 bytes; the stored width and
      // height are left unchanged.
      return width * height * 4 <= this.bitmap.Length;
    }

    internal override void SetBitmap(object data)
    {
      // Only the buffer changes; width, height and Bounds stay as they were.
      this.bitmap = (byte[])data;
    }
  }
}
