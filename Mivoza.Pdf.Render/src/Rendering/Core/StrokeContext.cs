using System.ComponentModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Rendering.Core
{
    /// <summary>
    /// Represents a stroke context used inside of the graphic renderer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StrokeContext
    {
        /// <summary>
        /// Gets or sets the current transformation matrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix Ctm;

        /// <summary>
        /// Gets or sets the line flatness.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Flatness;

        /// <summary>
        /// Gets or sets a value specifying the style of line join.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfLineJoin LineJoin;

        /// <summary>
        /// Gets or sets a value specifying the style of line cap.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfLineCap LineCap;

        /// <summary>
        /// Gets or sets the width of the line.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double LineWidth;

        /// <summary>
        /// Gets or sets the miter limit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double MiterLimit;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Beg;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Seg;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Sn;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Bn;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsDot;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] DashPattern;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double DashPhase;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Toggle;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Offset;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Phase;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double CurrentX, CurrentY;

        /// <summary>
        /// Beg and Seg always get four slots here, and the copy constructor copies exactly four
        /// elements from each, so both arrays must hold at least four values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StrokeContext()
        {
            Beg = new double[4];
            Seg = new double[4];
        }

        /// <summary>
        /// Builds an independent copy. The matrix and every array are duplicated rather than
        /// shared, so changing the copy's dash pattern or segment buffers leaves the source
        /// unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public StrokeContext(StrokeContext src)
        {
            Ctm = new PdfMatrix(src.Ctm);
            Flatness = src.Flatness;
            LineJoin = src.LineJoin;
            LineCap = src.LineCap;
            LineWidth = src.LineWidth;
            MiterLimit = src.MiterLimit;
            Beg = new double[4]; System.Array.Copy(src.Beg, Beg, 4);
            Seg = new double[4]; System.Array.Copy(src.Seg, Seg, 4);
            Sn = src.Sn;
            Bn = src.Bn;
            IsDot = src.IsDot;
            // A null dash pattern stays null in the copy rather than becoming an empty array.
            if (src.DashPattern != null)
            { DashPattern = new double[src.DashPattern.Length]; System.Array.Copy(src.DashPattern, DashPattern, DashPattern.Length); }
            DashPhase = src.DashPhase;
            Toggle = src.Toggle;
            Offset = src.Offset;
            Phase = src.Phase;
            CurrentX = src.CurrentX;
            CurrentY = src.CurrentY;
        }
    }
}
