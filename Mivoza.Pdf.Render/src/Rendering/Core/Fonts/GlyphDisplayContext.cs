/*
 * Holds a GlyphDefinition, a PdfRenderingSurface, two doubles and an int index in one mutable
 * object whose properties pass values straight to and from their fields.
 */
using System.ComponentModel;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    /// <summary>
    /// EditorBrowsable Never only hides the type from IntelliSense; it stays public and usable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GlyphDisplayContext
    {
        /// <summary>
        /// Nothing ties this field to bitmapGlyph: both, either or neither may be set, and null is
        /// accepted.
        /// </summary>
        private GlyphDefinition vectorGlyph;
        private PdfRenderingSurface bitmapGlyph;
        private double x;
        private double y;
        private int glyphIndex;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphDefinition VectorGlyph
        {
            get { return vectorGlyph; }
            set { vectorGlyph = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface BitmapGlyph
        {
            get { return bitmapGlyph; }
            set { bitmapGlyph = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Stored unchecked, so negative values are kept as given.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GlyphIndex
        {
            get { return glyphIndex; }
            set { glyphIndex = value; }
        }
    }
}
