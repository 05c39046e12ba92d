/*
 * Extends PdfGraphicsState with the extra state a renderer carries while drawing: stroke and fill
 * patterns, a soft mask, a font, a list of active glyphs, a clipping path and two matrices. The
 * copy constructor builds a new state from an existing one. Colors and patterns are kept
 * exclusive: setting a color clears the matching pattern, and setting a pattern clears the
 * matching base color. After any of these setters runs, at most one member of each pair is
 * non-null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfRenderingGraphicsState : PdfGraphicsState
    {
        private string currentName;
        private GraphicPattern _strokePattern;
        private GraphicPattern _fillPattern;
        private GraphicSoftMask softMask;
        private bool flag;
        private int level;
        private RenderFont currentForm;
        private List<GlyphDisplayContext> activeGlyphs;
        private GraphicPath clippingPath;
        private PdfMatrix transformationMatrix;
        private PdfMatrix tempTransformationMatrix;

        /// <summary>
        /// Starts with an empty glyph list and new matrices for FormatTemplate and CheckAssembly.
        /// The patterns, soft mask, font, clipping path and CurrentName stay null, CloseSolution is
        /// false and TestNetwork is zero.
        /// </summary>
        internal PdfRenderingGraphicsState()
        {
            this.activeGlyphs = new List<GlyphDisplayContext>();
            this.transformationMatrix = new PdfMatrix();
            this.tempTransformationMatrix = new PdfMatrix();
            this.flag = false;
            this.level = 0;
        }

        /// <summary>
        /// The base constructor copies the PdfGraphicsState part first, and the rest is taken from
        /// state. Patterns, font and soft mask are assigned as they are, and a new FormatTemplate
        /// matrix is built from the source's. CurrentName, ClippingPath and CheckAssembly are not
        /// carried over, so they start null here.
        /// </summary>
        internal PdfRenderingGraphicsState(PdfRenderingGraphicsState state)
            : base(state)
        {
            this._strokePattern = state.StrokePattern;
            this._fillPattern = state.FillPattern;
            this.currentForm = state.currentForm;

            // A new list with the same entries, so adding or removing glyphs in this state leaves
            // the source's list unchanged.
            this.activeGlyphs = new List<GlyphDisplayContext>();
            this.activeGlyphs.AddRange(state.ActiveGlyphs); 

            this.transformationMatrix = new PdfMatrix(state.FormatTemplate);
            this.flag = state.flag;
            this.softMask = state.softMask;
            this.level = state.level;
        }

        internal string CurrentName
        {
            get { return this.currentName; }
            set { this.currentName = value; }
        }

        /// <inheritdoc />
        public override double[] StrokeColor
        {
            get { return base.StrokeColor; }
            // Assigning any color, null included, drops the stroke pattern, so a stroke is never
            // both a color and a pattern.
            set
            {
                base.StrokeColor = value;
                this._strokePattern = null;
            }
        }

        /// <inheritdoc />
        public override double[] FillColor
        {
            get { return base.FillColor; }
            // Same exclusion for fill: a new fill color clears FillPattern.
            set
            {
                base.FillColor = value;
                this._fillPattern = null;
            }
        }

        /// <summary>Gets current non-color stroke pattern.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPattern StrokePattern
        {
            get { return this._strokePattern; }
            // Clears the base stroke color before storing the pattern, so assigning null here
            // leaves both color and pattern null.
            set
            {
                base.StrokeColor = null;
                this._strokePattern = value;
            }
        }

        /// <summary>Gets current non-color fill pattern.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPattern FillPattern
        {
            get { return this._fillPattern; }
            // Mirrors StrokePattern for the fill pair.
            set
            {
                base.FillColor = null;
                this._fillPattern = value;
            }
        }

        /// <summary>Gets or sets current soft mask.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal GraphicSoftMask SoftMask
        {
            get { return this.softMask; }
            set { this.softMask = value; }
        }

        internal bool CloseSolution
        {
            get { return this.flag; }
            set { this.flag = value; }
        }

        internal int TestNetwork
        {
            get { return this.level; }
            set { this.level = value; }
        }

        internal RenderFont Font
        {
            get { return this.currentForm; }
            set { this.currentForm = value; }
        }

        internal List<GlyphDisplayContext> ActiveGlyphs
        {
            get { return this.activeGlyphs; }
            set { this.activeGlyphs = value; }
        }

        internal GraphicPath ClippingPath
        {
            get { return this.clippingPath; }
            set { this.clippingPath = value; }
        }

        internal PdfMatrix FormatTemplate
        {
            get { return this.transformationMatrix; }
            set { this.transformationMatrix = value; }
        }

        internal PdfMatrix CheckAssembly
        {
            get { return this.tempTransformationMatrix; }
            set { this.tempTransformationMatrix = value; }
        }
    }
}
