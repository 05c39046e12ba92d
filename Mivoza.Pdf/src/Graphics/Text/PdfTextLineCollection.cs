namespace Mivoza.Pdf.Graphics.Text
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection of <see cref="PdfTextLine"/> bounding rectangles and texts.
    /// </summary>
    public class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
    {
        /// <summary>
        /// Wraps the list it is given as a read-only view, so WrapString gives up its own list and
        /// callers cannot add or remove lines.
        /// </summary>
        internal PdfTextLineCollection(IList<PdfTextLine> lineRectangles) : base(lineRectangles)
        {
        }
    }
}
