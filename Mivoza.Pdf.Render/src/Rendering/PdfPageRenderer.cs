/*
 * Renders one PdfPage either into pixels or into a PdfRenderList that ConvertRenderListToImage
 * rasterises later. GetImageBoundingBox turns the crop box (or the media box when none is set) and
 * the chosen DPI into an integer pixel box, and stores the transform in _rootTransform. Every
 * image path and size query starts from that box. ConvertPageToImage and ConvertPageToRenderList
 * each create a new PageRenderingContext around a new error list, then publish the collected
 * errors through RenderingErrors. StopPageToRenderListConversion may run on another thread, which
 * is why stopRendering is volatile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>Represents an PDF page renderer.</summary>
    public class PdfPageRenderer
    {
        private PdfPage _page;
        /// <summary>
        /// Null after a conversion with no errors. Each ConvertPageToImage or
        /// ConvertPageToRenderList call replaces it rather than merging.
        /// </summary>
        private PdfRenderingError[] _renderingErrors;
        /// <summary>
        /// Rewritten by every GetImageBoundingBox call: it maps page space to pixel space for the
        /// last DPI asked for.
        /// </summary>
        private PdfMatrix _rootTransform;
        /// <summary>
        /// The context of the latest conversion, kept so StopPageToRenderListConversion can reach
        /// it.
        /// </summary>
        private PageRenderingContext renderingContext;
        /// <summary>
        /// Set only by StopPageToRenderListConversion and cleared nowhere in this class, so once
        /// set, every later ConvertPageToRenderList on this instance returns null.
        /// </summary>
        private volatile bool stopRendering;
        /// <summary>
        /// When null, conversions use a built-in capability set instead of this renderer's
        /// Capabilities.
        /// </summary>
        private IGraphicRenderer graphicRenderer;

        /// <summary>Initializes new instance of the PdfPageRenderer class with specified page.</summary>
        /// <param name="page">The PDF page.</param>
        public PdfPageRenderer(PdfPage page)
        {
            this._page = page;
        }

        /// <summary>Gets or sets the custom graphic renderer.</summary>
        public IGraphicRenderer GraphicRenderer
        {
            get { return this.graphicRenderer; }
            set { this.graphicRenderer = value; }
        }

        /// <summary>Gets an array of errors which occured during rendering process.</summary>
        public PdfRenderingError[] RenderingErrors
        {
            get { return this._renderingErrors; }
        }

        /// <summary>Creates new rendering surface with dimensions suitable for rendering the page.</summary>
        /// <typeparam name="T">Rendering surface type.</typeparam>
        /// <param name="dpiX">Horizontal resolution.</param>
        /// <param name="dpiY">Vertical resolution.</param>
        /// <returns>Rendering surface.</returns>
        public T CreateRenderingSurface<T>(double dpiX, double dpiY) where T : PdfRenderingSurface, new()
        {
            // Width and height come from integer box differences, so the int casts lose nothing.
            // For example, at 144 dpi an unrotated 612×792-point page gives a 1224×1584 surface.
            PdfSize size = this.GetPageImageSize(dpiX, dpiY);
            T surface = new T();
            surface.SetSize((int)size.Width, (int)size.Height);

            return surface;
        }

        /// <summary>Gets the size of image which can be rendered from the page at specified resolution.</summary>
        /// <param name="dpi">Resolution.</param>
        /// <returns>The size.</returns>
        public PdfSize GetPageImageSize(double dpi)
        {
            return GetPageImageSize(dpi, dpi);
        }

        /// <summary>Gets the size of image which can be rendered from the page at specified resolution.</summary>
        /// <param name="dpiX">Horizontal resolution.</param>
        /// <param name="dpiY">Vertical resolution.</param>
        /// <returns>The size.</returns>
        public PdfSize GetPageImageSize(double dpiX, double dpiY)
        {
            int[] bbox = this.GetPageImageBox(dpiX, dpiY);

            // Width is x2 − x1 and height is y2 − y1 of the pixel box, so a box of {0, 0, 1224,
            // 1584} gives 1224 × 1584.
            return new PdfSize(bbox[2] - bbox[0], bbox[3] - bbox[1]);
        }

        /// <summary>Gets the bounding box for image created from the page at specified DPI.</summary>
        /// <param name="dpiX">Horizontal resolution.</param>
        /// <param name="dpiY">Vertical resolution.</param>
        /// <returns>Array with x1, y1, x2, y2 values.</returns>
        public int[] GetPageImageBox(double dpiX, double dpiY)
        {
            // Also refreshes _rootTransform as a side effect.
            BoundingBox box = this.GetImageBoundingBox(dpiX, dpiY);

            return new int[] {box.X1, box.Y1, box.X2, box.Y2};
        }

        internal BoundingBox GetImageBoundingBox(double dpiX, double dpiY)
        {
            // The crop box takes priority; the media box is used only when no crop box is set.
            PdfStandardRectangle rect = this._page.CropBox;
            if (rect == null)
                rect = this._page.MediaBox;

            // Passing the rectangle through BoundingBox snaps its corners to the integer
            // coordinates BoundingBox holds, and the rest of the method works on those.
            BoundingBox box = new BoundingBox(rect.LLX, rect.LLY, rect.URX, rect.URY);
            rect = new PdfStandardRectangle(box.X1, box.Y1, box.X2, box.Y2);

            // A new matrix on each call, so transforms from earlier DPIs never accumulate.
            this._rootTransform = new PdfMatrix();

            // PDF user space has 72 units per inch, so 144 dpi gives a scale of 2 on that axis.
            // The y scale is negated because PDF's y axis points up while image rows run down.
            double sx = dpiX / 72;
            double sy = dpiY / 72;
            this._rootTransform.Translate(-rect.LLX, -rect.URY);
            this._rootTransform.Multiply(PdfMatrix.ScaledMatrix(sx, -sy), true);
            this._rootTransform.Multiply(PdfMatrix.RotatedMatrix(this._page.Rotation), true);

            double[] box1 = this._rootTransform.TransformRectangle(rect.LLX, rect.LLY, rect.URX, rect.URY);

            return new BoundingBox(box1[0], box1[1], box1[2], box1[3]);
        }

        /// <include file='docs.xml' path='PdfPageRenderer/ConvertPageToImage/*'/>
        public PdfSize ConvertPageToImage(PdfRendererSettings settings)
        {
            // This overload renders only into the caller's surface, so both the settings and their
            // RenderingSurface are required.
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (settings.RenderingSurface == null)
            {
                throw new ArgumentNullException("settings.RenderingSurface");
            }

            // A null stream means nothing is encoded, and the result stays in the surface.
            return this.ConvertPageToImage(null, PdfPageImageFormat.Raw, settings);
        }

        /// <summary>Renders the page with specified resolution into the stream.</summary>
        /// <param name="resolution">Resolution.</param>
        /// <param name="stream">Where the image is create.</param>
        /// <param name="pageImageFormat">Page image format</param>
        /// <returns>Image size.</returns>
        public PdfSize ConvertPageToImage(double resolution, Stream stream, PdfPageImageFormat pageImageFormat)
        {
            PdfRendererSettings settings = new PdfRendererSettings();
            // The DpiX and DpiY setters also set InfoDpiX and InfoDpiY, which WriteTiffImage
            // writes as the resolution values.
            settings.DpiX = settings.DpiY = resolution;

            return this.ConvertPageToImage(stream, pageImageFormat, settings);
        }

        /// <include file='docs.xml' path='PdfPageRenderer/ConvertPageToImage/*'/>
        public PdfSize ConvertPageToImage(Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
        {
            PdfStandardRectangle rect = this._page.CropBox;
            if (rect == null)
                rect = this._page.MediaBox;

            // Null settings fall back to the defaults: 96 dpi on both axes and no rendering
            // surface.
            if (settings == null)
            {
                settings = new PdfRendererSettings();
            }

            // Computed before the surface is chosen, because every surface below is sized from
            // this box.
            BoundingBox box = this.GetImageBoundingBox(settings.DpiX, settings.DpiY);

            PdfRenderingSurface surface = settings.RenderingSurface;
            if (surface != null)
            {
                // A black-and-white target is drawn first into an 8-bit gray surface;
                // WritePngImage and WriteTiffImage, or the no-stream path below, binarise it
                // into the caller's surface afterwards.
                surface = surface.BaseSurface;
                if (surface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    surface = new PdfGray8RenderingSurface(box.X1, box.Y1, box.X2 - box.X1, box.Y2 - box.Y1);
                }
            }
            else
            {
                // With no surface given, the page is drawn into a new PdfArgbIntRenderingSurface
                // sized to the box.
                surface = new PdfArgbIntRenderingSurface(box.X1, box.Y1, box.X2 - box.X1, box.Y2 - box.Y1);
            }

            // A caller-supplied surface may be smaller than the page box at this DPI; if it can't
            // hold the box, this throws before any drawing.
            if (!surface.BitmapFits(box.X2 - box.X1, box.Y2 - box.Y1))
            {
                throw new ArgumentException("Rendering surface is too small for the page.");
            }

            // Bounds, width and height are overwritten to match this page box, even on a surface
            // the caller passed in.
            surface.Bounds = new BoundingBox(box);
            surface.width = box.X2 - box.X1;
            surface.height = box.Y2 - box.Y1;

            // The cache flag from settings reaches the tile renderer here;
            // ConvertRenderListToImage builds its renderer without it.
            PdfTileRenderer renderer = new PdfTileRenderer(settings.EnableRenderingCache);
            renderer.GraphicRenderer = this.graphicRenderer;
            // Rendering is set up here, and EndRender below waits for it to finish before the
            // surface is encoded.
            renderer.BeginRender(surface, box, rect, rect, settings, this._page.Rotation);

            List<PdfRenderingError> renderingErrors = new List<PdfRenderingError>();

            // Stays -1 when the page belongs to no document, and this value is handed with the
            // error list to PageRenderingContext.
            int pageIndex = -1;

            if (this._page.Document != null)
            {
                pageIndex = this._page.Document.Pages.IndexOf(this._page);
            }

            // The context receives renderingErrors, which is read back after EndRender.
            this.renderingContext = new PageRenderingContext(this._page, pageIndex, renderingErrors);

            Dictionary<string, string> capabilities = this.graphicRenderer != null ? this.graphicRenderer.Capabilities : new Dictionary<string, string>();

            if (this.graphicRenderer == null)
            {
                capabilities = new Dictionary<string, string>();
                // Without a custom renderer, a fixed single-entry capability set is used.
                capabilities["Quadrifoglio"] = "true";
            }

            // The scale factors are DPI / 72, so 96 dpi passes 1.333… on each axis.
            PdfRenderNode node = this.renderingContext.HideOptions(renderer, settings.DpiX / 72, settings.DpiY / 72, settings, capabilities);

            renderer.EndRender();

            if (stream == null && settings.RenderingSurface != null && settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
            {
                PdfBlackWhiteRenderingSurface bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;
                bwSurface.BinarizationFilter.DisposeSymbol(surface as PdfByteRenderingSurface, bwSurface);
            }

            if (stream != null)
            {
                switch (pageImageFormat)
                { 
                    case PdfPageImageFormat.Png:
                        this.WritePngImage(surface, settings, stream);
                        break;
                    case PdfPageImageFormat.Tiff:
                    case PdfPageImageFormat.TiffZipCompressed:
                    case PdfPageImageFormat.TiffLzwCompressed:
                        // The enum's integer value is passed as the compression argument, so all
                        // three TIFF formats share one writer.
                        this.WriteTiffImage(surface, settings, stream, (int)pageImageFormat);
                        break;
                    default:
                        // Raw and any other format go through the surface's own WriteBitmap.
                        surface.WriteBitmap(stream);
                        break;
                }
                    
            }
 
            // Cleared first so errors from an earlier call never remain visible after this one.
            this._renderingErrors = null;

            if (renderingErrors.Count > 0)
            {
                this._renderingErrors = renderingErrors.ToArray();
            }

            // The returned size is in pixels, taken from the same box as the surface.
            return new PdfSize(box.X2 - box.X1, box.Y2 - box.Y1);
        }


        /// <summary>Creates render list from page.</summary>
        /// <remarks>Call this method from a separate thread if it takes long time to finish</remarks>
        /// <returns>Page render list or null if <see cref="StopPageToRenderListConversion" /> method was called.</returns>
        public PdfRenderList ConvertPageToRenderList()
        {
            return this.ConvertPageToRenderList(null);
        }


        /// <summary>Creates render list from page.</summary>
        /// <remarks>Call this method from a separate thread if it takes long time to finish</remarks>
        /// <param name="settings">Renderer settings (can be null).</param>
        /// <returns>Page render list or null if <see cref="StopPageToRenderListConversion" /> method was called.</returns>
        public PdfRenderList ConvertPageToRenderList(PdfRendererSettings settings)
        {
            if (settings == null)
            {
                settings = new PdfRendererSettings();
            }

            List<PdfRenderingError> renderingErrors = new List<PdfRenderingError>();

            int pageIndex = -1;

            if (this._page.Document != null)
            {
                pageIndex = this._page.Document.Pages.IndexOf(this._page);
            }

            // Stored on the instance before the stop check, so a StopPageToRenderListConversion
            // call from another thread finds this context.
            this.renderingContext = new PageRenderingContext(this._page, pageIndex, renderingErrors);

            // A stop requested earlier ends the conversion here with null, before HideOptions runs
            // and without updating RenderingErrors.
            if (this.stopRendering)
                return null;

            Dictionary<string, string> capabilities;

            if (this.graphicRenderer != null)
            {
                capabilities = this.graphicRenderer.Capabilities;
            }
            else
            {
                capabilities = new Dictionary<string, string>();
                capabilities["Quadrifoglio"] = "true";
            }

            // Called with no tile renderer and zero scales; the node it returns becomes the list's
            // root.
            PdfRenderList renderList = new PdfRenderList(this.renderingContext.HideOptions(null, 0, 0, settings, capabilities));

            renderList.RootRotation = this._page.Rotation;

            this._renderingErrors = null;

            if (renderingErrors.Count > 0)
            {
                this._renderingErrors = renderingErrors.ToArray();
            }

            return renderList;
        }


        /// <summary>Stops rendering page to render list.</summary>
        public void StopPageToRenderListConversion()
        {
            // The flag affects only a ConvertPageToRenderList call that has not yet passed its
            // stop check. A conversion already past it is reached through RemoveConfig on the
            // stored context.
            this.stopRendering = true;

            // Null until the first conversion on this instance.
            if (this.renderingContext != null)
            {
                this.renderingContext.RemoveConfig();
            }
        }


        /// <summary>Renders render list to image.</summary>
        /// <param name="renderList">Render list.</param>
        /// <param name="stream">Where the image is created.</param>
        /// <param name="pageImageFormat">Page Image Format.</param>
        /// <param name="settings">Renderer settings.</param>
        /// <returns>Image size.</returns>
        public PdfSize ConvertRenderListToImage(PdfRenderList renderList, Stream stream, PdfPageImageFormat pageImageFormat, PdfRendererSettings settings)
        {
            // The pixel box comes from this renderer's page and DPI, not from the render list, and
            // the surface setup follows the same steps as ConvertPageToImage.
            PdfStandardRectangle rect = this._page.CropBox;
            if (rect == null)
                rect = this._page.MediaBox;

            if (settings == null)
            {
                settings = new PdfRendererSettings();
            }

            BoundingBox box = this.GetImageBoundingBox(settings.DpiX, settings.DpiY);

            PdfRenderingSurface surface = settings.RenderingSurface;
            if (surface != null)
            {
                surface = surface.BaseSurface;
                if (surface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    surface = new PdfGray8RenderingSurface(box.X1, box.Y1, box.X2 - box.X1, box.Y2 - box.Y1);
                }
            }
            else
            {
                // Without a caller surface, the default here is a PdfRgbaByteRenderingSurface, not
                // the PdfArgbIntRenderingSurface used by ConvertPageToImage.
                surface = new PdfRgbaByteRenderingSurface(box.X1, box.Y1, box.X2 - box.X1, box.Y2 - box.Y1);
            }

            if (!surface.BitmapFits(box.X2 - box.X1, box.Y2 - box.Y1))
            {
                throw new ArgumentException("Rendering surface is too small for the page.");
            }

            surface.Bounds = new BoundingBox(box);
            surface.width = box.X2 - box.X1;
            surface.height = box.Y2 - box.Y1;

            // No cache flag is passed, and the whole list is drawn in one RenderSurface call
            // rather than a BeginRender/EndRender pair.
            PdfTileRenderer renderer = new PdfTileRenderer();
            renderer.GraphicRenderer = this.graphicRenderer;
            // Uses the page's current Rotation, not the list's RootRotation.
            renderer.RenderSurface(surface, box, rect, rect, settings, renderList, this._page.Rotation);

            if (stream == null && settings.RenderingSurface != null && settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
            {
                PdfBlackWhiteRenderingSurface bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;
                bwSurface.BinarizationFilter.DisposeSymbol(surface as PdfByteRenderingSurface, bwSurface);
            }

            if (stream != null)
            {
                switch (pageImageFormat)
                {
                    case PdfPageImageFormat.Png:
                        this.WritePngImage(surface, settings, stream);
                        break;
                    case PdfPageImageFormat.Tiff:
                    case PdfPageImageFormat.TiffZipCompressed:
                    case PdfPageImageFormat.TiffLzwCompressed:
                        this.WriteTiffImage(surface, settings, stream, (int)pageImageFormat);
                        break;
                    default:
                        surface.WriteBitmap(stream);
                        break;
                }

            }

            // This method leaves RenderingErrors untouched, so it still shows the last
            // conversion's errors.
            return new PdfSize(box.X2 - box.X1, box.Y2 - box.Y1);
        }

        /// <summary>
        /// Encodes the drawn surface as PNG at 8 bits per component. For a black-and-white caller
        /// surface, it first binarises the gray working surface into that surface and encodes it at
        /// 1 bit.
        /// </summary>
        private void WritePngImage(PdfRenderingSurface surface, PdfRendererSettings settings, Stream outputStream)
        {
            int bitsPerComponent = 8;

            if (settings.RenderingSurface != null)
            {
                if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    bitsPerComponent = 1;
                    PdfBlackWhiteRenderingSurface bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;
                    bwSurface.BinarizationFilter.DisposeSymbol(surface as PdfByteRenderingSurface, bwSurface);
                    // From here on, the caller's black-and-white surface, not the gray working
                    // surface, supplies size and pixels.
                    surface = bwSurface;
                }
            }

            PngEncoder encoder = new PngEncoder(surface.width, surface.height, surface.GetRawStream());
            encoder.BitsPerComponent = bitsPerComponent;
            encoder.Encode(outputStream);
        }

        /// <summary>
        /// Encodes the surface as a single TIFF frame. A black-and-white caller surface is
        /// binarised, CCITT-encoded here and written at 1 bit; otherwise the raw pixels go to the
        /// encoder with the format-derived compression value.
        /// </summary>
        private void WriteTiffImage(PdfRenderingSurface surface, PdfRendererSettings settings, Stream outputStream, int compression)
        {
            PdfStream stream = surface.GetRawStream();
            // TIFF photometric value 2 is RGB; the Gray8 case below switches to 1, where 0 is
            // black.
            short photometricInterpretation = 2;
            int bitsPerComponent = 8;

            // Checked on the working surface before any swap, so black-and-white output, which is
            // drawn into a Gray8 surface, keeps 1.
            if (surface.Type == PdfRenderingSurfaceType.Gray8)
            {
                photometricInterpretation = 1;
            }

            if (settings.RenderingSurface != null)
            {
                if (settings.RenderingSurface.Type == PdfRenderingSurfaceType.BlackWhite)
                {
                    bitsPerComponent = 1;
                    PdfBlackWhiteRenderingSurface bwSurface = settings.RenderingSurface as PdfBlackWhiteRenderingSurface;
                    bwSurface.BinarizationFilter.DisposeSymbol(surface as PdfByteRenderingSurface, bwSurface);
                    surface = bwSurface;
                    // The CCITT-encoded data replaces the raw stream taken above, and compression
                    // is reset to 0 instead of the value derived from the format.
                    stream = new CcittEncoder(bwSurface.width, bwSurface.height, bwSurface.GetRawStream(), true).Encode();
                    compression = 0;
                }
            }

            TiffEncoder encoder = new TiffEncoder(surface.Width, surface.Height, stream);
            // The cast truncates, so an InfoDpiX of 96.7 is written as 96.
            encoder.DpiX = (int)settings.InfoDpiX;
            encoder.DpiY = (int)settings.InfoDpiY;
            encoder.PhotometricInterpretation = photometricInterpretation;
            // Read after the swap, so for black-and-white output the caller's surface decides
            // whether alpha is included.
            encoder.IncludeAlphaChannel = surface.HasAlphaChannel;
            encoder.BitsPerComponent = bitsPerComponent;
            encoder.EncodeFrame(outputStream, 3, compression);
        }
    }
}
