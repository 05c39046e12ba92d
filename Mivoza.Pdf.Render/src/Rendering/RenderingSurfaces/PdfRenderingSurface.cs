using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Rendering surface.
    /// </summary>
    public abstract class PdfRenderingSurface
    {
        protected PdfRenderingSurfaceType type;
        internal int width;
        internal int height;

        protected int channelCount;

        /// <summary>
        /// Area of coverage for underlying surface. Shall be relative to the entire page 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox Bounds;

        protected PdfColorSpace colorSpace;
        protected bool hasAlphaChannel;

        /*Group Attributes*/
        private bool isIsolated;//Denotes whether or not this group is isolated
        private bool isKnockout;//Denotes whether or not this group is knockout
        private double alpha;//Denotes the transparency associated with this group
        /*End of Group attributes*/

        /// <summary>
        /// If this surface was composited or cloned to form another surface, BaseSurface is the actual surface it was 
        /// originated from. For example, consider soft mask creation. a new CompatibleSurface is created and the original 
        /// backdrop is copied to it. This new Surface will have the backdrop surface set as the base surface. 
        /// </summary>
        protected PdfRenderingSurface baseSurface;
        /// <summary>
        /// A new surface is its own base surface until a subclass replaces baseSurface with the
        /// surface it wraps.
        /// </summary>
        public PdfRenderingSurface()
        {
            baseSurface = this;
        }

        /// <summary>
        /// Type of surface
        /// </summary>
        public PdfRenderingSurfaceType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Pixel format of the surface
        /// </summary>
        internal PixelFormatKind PixelFormat
        {
            get
            {
                // Surface types not listed below throw NotImplementedException rather than falling
                // back to this default.
                PixelFormatKind pfType = PixelFormatKind.cy1;

                switch (type)
                {
                    case PdfRenderingSurfaceType.ArgbInt:
                    case PdfRenderingSurfaceType.RgbaInt:
                    case PdfRenderingSurfaceType.BgraInt:
                        pfType = PixelFormatKind.rad;
                        break;

                    case PdfRenderingSurfaceType.ArgbByte:
                    case PdfRenderingSurfaceType.RgbaByte:
                    case PdfRenderingSurfaceType.BgraByte:
                        pfType = PixelFormatKind.cx1;
                        break;

                    case PdfRenderingSurfaceType.RgbByte:
                    case PdfRenderingSurfaceType.BgrByte:
                    case PdfRenderingSurfaceType.Gray8:
                    case PdfRenderingSurfaceType.BlackWhite:
                        pfType = PixelFormatKind.cy1;
                        break;

                    default:
                        throw new NotImplementedException();
                }

                return pfType;
            }

        }

        /// <summary>
        /// Starting x co-ordinate of the surface.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int X
        {
            get
            {
                return Bounds.X1;
            }
        }

        /// <summary>
        /// Starting y co-ordinate of the surface.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Y
        {
            get
            {
                return Bounds.Y1;
            }
        }

        /// <summary>
        /// Width of the surface. This is used in all inner calculation.
        /// This is meant to be preferred over Bounds.Width.
        /// </summary>
        public int Width
        {
            get
            {
                // Width is the stored pixel count per row, which can differ from Bounds.Width when
                // only the location has been moved.
                return this.width;
            }
        }

        /// <summary>
        /// Height of the surface. This is used in all inner calculation.
        /// This is meant to be preferred over Bounds.Height.
        /// </summary>
        public int Height
        {
            get
            {
                return this.height;
            }
        }

        /// <summary>
        /// Number of color and alpha channels of the surface.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int BuildControl
        {
            get
            {
                return channelCount;
            }
            internal set
            {
                channelCount = value;
            }
        }

        /// <summary>
        /// Color Space of the rendering surface
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;
            }
        }

        /// <summary>
        /// Denotes whether or not this surface has alpha channels
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool HasAlphaChannel
        {
            get
            {
                return hasAlphaChannel;
            }
        }

        #region GROUP EVALUATION
        /// <summary>
        /// Denotes whether or not this surface is isolated when used as transparency group
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsIsolated
        {
            get
            {
                return isIsolated;
            }
            set
            {
                isIsolated = value;
            }
        }

        /// <summary>
        /// Denotes whether or not this surface is knockout when used as transparency group
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsKnockout
        {
            get
            {
                return isKnockout;
            }
            set
            {
                isKnockout = value;
            }
        }

        /// <summary>
        /// Alpha value of the surface when used as transparency group
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                alpha = value;
            }
        }

        /// <summary>
        /// Base surface
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface BaseSurface
        {
            get
            {
                return baseSurface;
            }
        }
        #endregion


        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetSize(int width, int height)
        {
            // The surface is reset to origin (0, 0), so any earlier location in Bounds is lost.
            Allocate(0, 0, width, height);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLocation(int x, int y)
        {
            // X2 and Y2 are shifted before X1 and Y1 change, because the shift needs the old
            // origin; for bounds (10, 10, 50, 30) moved to (0, 5) the result is (0, 5, 40, 25).
            Bounds.X2 = x + Bounds.X2 - Bounds.X1;
            Bounds.Y2 = y + Bounds.Y2 - Bounds.Y1;
            Bounds.X1 = x;
            Bounds.Y1 = y;
        }

        internal virtual void Allocate(int x, int y, int width, int height)
        {
            // Do Nothing!
        }

        internal virtual void ScaleAlpha(byte value)
        {
            // Do Nothing!
        }

        internal virtual void DetachDatabase(int value)
        {
            // Do Nothing!
        }

        internal virtual SurfacePainter CreatePainter(byte[] data)
        {
            return null;
        }

        internal virtual void RemoveConfig()
        {
            // Do Nothing!
        }

        public virtual void ConvertFromBgra()
        {
            // Do Nothing!
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface ShallowClone()
        {
            // CreateShallowCopy supplies the concrete instance and pixel buffer; the fields below copy
            // only metadata, so the pixel buffer may be shared with this surface.
            var surface = CreateShallowCopy();
            surface.Bounds.X1 = Bounds.X1;
            surface.Bounds.Y1 = Bounds.Y1;
            surface.Bounds.X2 = Bounds.X2;
            surface.Bounds.Y2 = Bounds.Y2;
            surface.width = this.width;
            surface.height = this.height;
            surface.type = type;
            surface.channelCount = channelCount;
            surface.colorSpace = colorSpace;
            surface.hasAlphaChannel = hasAlphaChannel;
            surface.isIsolated = isIsolated;
            surface.isKnockout = isKnockout;
            surface.alpha = alpha;
            return surface;
        }

        internal virtual PdfRenderingSurface CreateShallowCopy()
        {
            throw new NotImplementedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height)
        {
            return CreateCompatibleSurface(x, y, width, height, false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            throw new NotImplementedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Clear(int color)
        {
            // The int is read as ARGB: for 0x80FF0000 this gives r = 255, g = 0, b = 0, a = 128.
            Clear((byte)((color >> 16) & 0x00FF), (byte)((color >> 8) & 0x0000FF), (byte)((color) & 0x000000FF), (byte)((color >> 24) & 0xFF));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Clear(byte r, byte g, byte b, byte a)
        {
            // Do Nothing!
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // Do Nothing!
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            return -1;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            throw new NotImplementedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            throw new NotImplementedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetNthPixel(int pixelIndex, byte[] color, int colorOffset)
        {
            // The index runs row by row over the stored width; with width 100, index 250 becomes x
            // = 50, y = 2. A width of zero throws DivideByZeroException.
            int x = (pixelIndex % this.width);
            int y = (pixelIndex / this.width);
            return GetPixel(x, y, color, colorOffset);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset)
        {
            int x = (pixelIndex % this.width);
            int y = (pixelIndex / this.width);
            GetSpan(x, y, width, color, colorOffset);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetNthPixel(int pixelIndex, byte[] color, int colorOffset)
        {
            int x = (pixelIndex % this.width);
            int y = (pixelIndex / this.width);
            SetPixel(x, y, color, colorOffset);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset)
        {
            int x = (pixelIndex % this.width);
            int y = (pixelIndex / this.width);
            SetSpan(x, y, width, color, colorOffset);
        }

        internal virtual void WriteBitmap(Stream stream)
        {
        }

        internal virtual RgbaSurfaceStream GetRgbaStream()
        {
            return null;
        }

        internal virtual SurfaceStream GetRawStream()
        {
            return null;
        }

        internal virtual bool BitmapFits(int width, int height)
        {
            throw new NotImplementedException();
        }

        internal virtual void SetBitmap(Object data)
        {
            // Do Nothing!
        }

        internal void GrowTo(BoundingBox area)
        {
            // The surface only grows: the new bounds are the union of the current bounds and the
            // area, and an area already inside leaves everything unchanged.
            var bounds = BoundingBox.Union(Bounds, area);
            if (!BoundingBox.AreEqual(bounds, Bounds))
            {
                //Copy the existing data to the enlarged buffer
                var clone = this as PdfByteRenderingSurface;
                if (clone != null)
                {
                    // A byte surface needs channelCount bytes per pixel in the enlarged buffer.
                    byte[] newBitmap = new byte[bounds.Width * bounds.Height * channelCount];
                    CopyRows(newBitmap, bounds, clone.Bitmap, Bounds, channelCount);
                    SetBitmap(newBitmap);
                }
                else
                {
                    // Any surface that is not a byte surface is handled as an int surface with one
                    // int per pixel.
                    var intClone = this as PdfIntRenderingSurface;
                    var newBitmap = new int[bounds.Width * bounds.Height];
                    CopyRows(newBitmap, bounds, intClone.Bitmap, Bounds);
                    SetBitmap(newBitmap);
                }

                // Bounds and the size are updated only after the old rows are copied, because
                // CopyRows still needs the old bounds as the source layout.
                Bounds = bounds;
                this.width = bounds.Width;
                this.height = bounds.Height;
            }
        }

        private void CopyRows(byte[] target, BoundingBox targetBounds, byte[] source, BoundingBox sourceBounds, int channels)
        {
            int xOffset = sourceBounds.X1 - targetBounds.X1;
            int yOffset = sourceBounds.Y1 - targetBounds.Y1;
            int newWidth = targetBounds.Width;
            int rowWidth = sourceBounds.Width * channels;
            int rowHeight = sourceBounds.Height;
            for (int y = 0; y < rowHeight; y++)
            {
                // Each source row lands at its offset inside the wider target; a source at (10,
                // 20) in a target at (0, 0) that is 100 pixels wide puts row 0 at pixel 20 * 100 +
                // 10.
                Buffer.BlockCopy(source, y * rowWidth, target, ((y + yOffset) * newWidth + xOffset) * channels, rowWidth);
            }
        }

        private void CopyRows(int[] target, BoundingBox targetBounds, int[] source, BoundingBox sourceBounds)
        {
            int xOffset = sourceBounds.X1 - targetBounds.X1;
            int yOffset = sourceBounds.Y1 - targetBounds.Y1;
            int newWidth = targetBounds.Width;
            int rowWidth = sourceBounds.Width;
            int rowHeight = sourceBounds.Height;
            for (int y = 0; y < rowHeight; y++)
            {
                // Buffer.BlockCopy counts bytes, so int offsets and lengths are multiplied by 4.
                Buffer.BlockCopy(source, y * rowWidth * 4, target, ((y + yOffset) * newWidth + xOffset) * 4, rowWidth * 4);
            }
        }

        /// <summary>
        /// Calls to Save are removed unless DEBUG or EXPERIMENTAL is defined; the file name records
        /// the size and channel count, because the raw dump holds no header.
        /// </summary>
        [Conditional("EXPERIMENTAL")]
        [Conditional("DEBUG")]
        public void Save(string name)
        {
            var fs = System.IO.File.OpenWrite(String.Format("{0}_W{1}_H{2}_CC{3}.raw", name, Width, Height, channelCount));
            WriteBitmap(fs);
            fs.Flush();
            fs.Close();
        }
    }
}
