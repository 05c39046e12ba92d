using System;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Implements rgba rendering surface.
    /// </summary>
    public class PdfRgbaRenderingSurface<T> : PdfRenderingSurface where T : struct
    {
        /// <summary>
        /// Holds the bitmap data of the rendering surface.
        /// </summary>
        private object bitmap;
        /// <summary>
        /// Creates rendering surface.
        /// </summary>
        /// <param name="width">width of rendering surface</param>
        /// <param name="height">height of rendering surface</param>
        public PdfRgbaRenderingSurface(int width, int height)
            :this(0, 0, width, height)
        {
        }

        public PdfRgbaRenderingSurface()
            :this(0,0,0,0)
        {
            
        }

        /// <summary>
        /// Creates rendering surface.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="width">width of rendering surface</param>
        /// <param name="height">height of rendering surface</param>
        internal PdfRgbaRenderingSurface(int x, int y, int width, int height)
            : this(null, x, y, width, height)
        {
        }

        /// <summary>
        /// Creates rendering surface.
        /// </summary>
        /// <param name="backGround">data buffer for the surface</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="width">width of rendering surface</param>
        /// <param name="height">height of rendering surface</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PdfRgbaRenderingSurface(T[] backGround, int x, int y, int width, int height)
        {
            // The generic surface holds no pixels itself; it forwards to a byte or int RGBA
            // surface kept in baseSurface, and takes its type and channel count from it.
            hasAlphaChannel = true;
            if (typeof(T) == typeof(byte))
            {
                // For byte surfaces the backGround buffer is not used; a new buffer is allocated.
                baseSurface = new PdfRgbaByteRenderingSurface(x, y, width, height);
                bitmap = (baseSurface as PdfRgbaByteRenderingSurface).Bitmap;
            }
            else if (typeof(T) == typeof(int))
            {
                var backGroundBmp = backGround as int[];
                baseSurface = new PdfRgbaIntRenderingSurface(backGroundBmp, x, y, width, height);
                bitmap = (baseSurface as PdfRgbaIntRenderingSurface).Bitmap;
            }
            else
            {
                // Any T other than byte or int is rejected here, so Bitmap always resolves to the
                // array of the wrapped surface.
                throw new ArgumentOutOfRangeException("Surface type can be only byte or int");
            }

            type = baseSurface.Type;
            channelCount = baseSurface.BuildControl;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Rendering surface.
        /// </summary>
        public T[] Bitmap
        {
            get
            {
                return bitmap as T[];
            }
        }

        internal override void Allocate(int x, int y, int width, int height)
        {
            this.width = width;
            this.height = height;
            // After the base surface is resized it may hold a new array, so the cached bitmap
            // reference is fetched again.
            baseSurface.Allocate(x, y, width, height);

            if (typeof(T) == typeof(byte))
            {
                bitmap = (baseSurface as PdfRgbaByteRenderingSurface).Bitmap;
            }
            else if (typeof(T) == typeof(int))
            {
                bitmap = (baseSurface as PdfRgbaIntRenderingSurface).Bitmap;
            }
        }
        internal override SurfaceStream GetRawStream()
        {
            return baseSurface.GetRawStream();
        }

        internal override bool BitmapFits(int width, int height)
        {
            return baseSurface.BitmapFits(width, height);
        }
    }
}
