using System.Collections.Generic;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>Represents the settings used by the PdfPageRenderer class.</summary>
    public class PdfRendererSettings
    {
        private Dictionary<long, object> customStore;
        private int backgroundColor;
        private double dpiX;
        private double dpiY;
        private double infoDpiX;
        private double infoDpiY;
        private PdfRenderingSurface renderingSurface;
        private bool snapRectanglesToGrid;
        private bool enableRenderingCache;
        private PdfFontSubstitution fontSubstitution;
        private bool renderText;
        private bool renderImages;
        private bool renderGraphics;
        private bool renderAnnotations;
        private bool renderFormFields;
        private PdfRenderingErrorHandling errorHandling;

        /// <summary>Initializes new instance of the PdfRendererSettings class.</summary>
        public PdfRendererSettings()
            : this(96, 96)
        {
        }

        /// <summary>Initializes new instance of the PdfRendererSettings class with specified horizontal and vertical resolution.</summary>
        /// <param name="dpiX">Horizontal resolution.</param>
        /// <param name="dpiY">Vertical resolution.</param>
        public PdfRendererSettings(double dpiX, double dpiY)
            : this(dpiX, dpiY, null)
        {
        }

        /// <summary>Initializes new instance of the PdfRendererSettings class with specified resolution and rendering surface.</summary>
        /// <param name="dpiX">Horizontal resolution.</param>
        /// <param name="dpiY">Vertical resolution.</param>
        /// <param name="renderingSurface">Surface to render to.</param>
        public PdfRendererSettings(double dpiX, double dpiY, PdfRenderingSurface renderingSurface)
        {
            this.dpiX = dpiX;
            this.dpiY = dpiY;
            this.infoDpiX = dpiX;
            this.infoDpiY = dpiY;
            this.renderingSurface = renderingSurface;
            // -1 means no colour is set, so the surface's own background, or white, is used.
            this.backgroundColor = -1; // unspecified...
            this.snapRectanglesToGrid = false;
            this.enableRenderingCache = false;
            this.renderText = true;
            this.renderImages = true;
            this.renderGraphics = true;
            this.renderAnnotations = true;
            this.renderFormFields = true;
            // By default errors in page content are handled by IgnorePageContentErrors rather than
            // stopping the render.
            this.errorHandling = PdfRenderingErrorHandling.IgnorePageContentErrors;
            this.customStore = new Dictionary<long, object>();
        }

        /// <summary>
        /// A per-settings store keyed by long for internal use; each instance starts with its own
        /// empty dictionary.
        /// </summary>
        internal Dictionary<long, object> CustomStore
        {
            get { return this.customStore; }
        }

        /// <summary>Gets or sets background color in ARGB format to use when rendering the page.</summary>
        /// <remarks>If not set the color of known surfaces is used. If the color is not know the white color is used.</remarks>
        public int BackgroundColor
        {
            get { return this.backgroundColor; }
            set { this.backgroundColor = value; }
        }

        /// <summary>Gets or sets horizontal resolution (DPI).</summary>
        public double DpiX
        {
            get { return this.dpiX; }
            // Setting DpiX also resets InfoDpiX, so set InfoDpiX after DpiX to tag a different
            // resolution.
            set
            {
                this.dpiX = value;
                this.infoDpiX = value;
            }
        }

        /// <summary>Gets or sets vertical resolution (DPI).</summary>
        public double DpiY
        {
            get { return this.dpiY; }
            // Setting DpiY also resets InfoDpiY, so set InfoDpiY after DpiY to tag a different
            // resolution.
            set
            {
                this.dpiY = value;
                this.infoDpiY = value;
            }
        }

        /// <summary>Gets or sets horizontal resolution value in image info tag.</summary>
        /// <remarks>
        /// <para>If this property is not set, DpiX is used instead.</para>
        /// <para>This proprety is used also as horizontal value in tiff tags.</para>
        /// </remarks>
        public double InfoDpiX
        {
            get { return this.infoDpiX; }
            // Changes only the resolution written into TIFF tags, not the pixel size of the image.
            set { this.infoDpiX = value; }
        }

        /// <summary>Gets or sets vertical resolution value in image info tag.</summary>
        /// <remarks>
        /// <para>If this property is not set, DpiY is used instead.</para>
        /// <para>This proprety is used also as vertical value in tiff tags.</para>
        /// </remarks>
        public double InfoDpiY
        {
            get { return this.infoDpiY; }
            set { this.infoDpiY = value; }
        }

        /// <summary>Gets or sets rendering surface.</summary>
        public PdfRenderingSurface RenderingSurface
        {
            get { return this.renderingSurface; }
            set { this.renderingSurface = value; }
        }

        /// <summary>Gets or sets a value indicating whether rectangles should be snapped to grid or not.</summary>
        /// <remarks>When enabled, height and width of a rectangle is forced to at least one pixel (thus grid is determined.</remarks>
        public bool SnapRectanglesToGrid
        {
            get { return this.snapRectanglesToGrid; }
            set { this.snapRectanglesToGrid = value; }
        }

        /// <summary>Gets or sets a value indicating whether simple cache should be used when rendering to improve performance.</summary>
        /// <remarks>Caching is best-effort only, if there is any suspicious characteristic of the content, the caching is skipped. Also the cache can be thrown away any time (i.e. avoid using the caching as result processing).</remarks>
        public bool EnableRenderingCache
        {
            get { return this.enableRenderingCache; }
            set { this.enableRenderingCache = value; }
        }

        /// <summary>Gets or sets font substitution rule.</summary>
        public PdfFontSubstitution FontSubstitution
        {
            get { return this.fontSubstitution; }
            set { this.fontSubstitution = value; }
        }

        /// <summary>Gets or sets a value indicating whether text should be rendered.</summary>
        public bool RenderText
        {
            get { return this.renderText; }
            set { this.renderText = value; }
        }

        /// <summary>Gets or sets a value indicating whether images should be rendered.</summary>
        public bool RenderImages
        {
            get { return this.renderImages; }
            set { this.renderImages = value; }
        }

        /// <summary>Gets or sets a value indicating whether graphics should be rendered.</summary>
        public bool RenderGraphics
        {
            get { return this.renderGraphics; }
            set { this.renderGraphics = value; }
        }

        /// <summary>Gets or sets a value indicating whether annotations should be rendered.</summary>
        public bool RenderAnnotations
        {
            get { return this.renderAnnotations; }
            set { this.renderAnnotations = value; }
        }

        /// <summary>Gets or sets a value indicating whether form fields should be printed.</summary>
        public bool RenderFormFields
        {
            get { return this.renderFormFields; }
            set { this.renderFormFields = value; }
        }

        /// <summary>Gets or sets an error handling type used when rendering page content.</summary>
        public PdfRenderingErrorHandling ErrorHandling
        {
            get { return this.errorHandling; }
            set { this.errorHandling = value; }
        }
    }
}
