using System.Collections.Generic;
using System.ComponentModel;

// ReSharper disable once CheckNamespace

namespace Mivoza.Pdf.Rendering.Core.Fonts
{
    /// <summary>
    /// Represents a glyph made of graphic paths.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GlyphDefinition
    {   

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GlyphDefinition()
        {
            // The list is created here and its property has no setter, so it is never null.
            Paths = new List<GraphicPath>();
        }

        /// <summary>
        /// Get list of paths.
        /// </summary>
        internal List<GraphicPath> Paths { get; }
    }
}
