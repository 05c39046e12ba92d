using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents event arguments of the table cell drawing event.
    /// </summary>
    public class PdfFlowTableCellDrawEventArgs : EventArgs
    {
        /// <summary>
        /// The page being drawn.
        /// </summary>
        private PdfPage _page;

        /// <summary>
        /// The cell being drawn.
        /// </summary>
        private PdfFlowTableCell _cell;

        /// <summary>
        /// The cell bounds.
        /// </summary>
        private PdfVisualRectangle _cellBounds;

        /// <summary>
        /// Creates new instance of PdfFlowTableCellDrawEventArgs.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="cell">The table cell.</param>
        internal PdfFlowTableCellDrawEventArgs(PdfPage page, PdfFlowTableCell cell)
        {
            // Page and cell are fixed at construction; only CellBounds can change afterwards, and
            // it stays default until the drawing code assigns it.
            _page = page;
            _cell = cell;
        }

        /// <summary>
        /// The page being drawn.
        /// </summary>
        public PdfPage Page
        {
            // Read-only for handlers; the page is fixed when the arguments are created.
            get
            {
                return _page;
            }
        }

        /// <summary>
        /// The cell being drawn.
        /// </summary>
        public PdfFlowTableCell Cell
        {
            get
            {
                return _cell;
            }
        }

        /// <summary>
        /// The drawing bounds.
        /// </summary>
        public PdfVisualRectangle CellBounds
        {
            get
            {
                return _cellBounds;
            }
            // Internal so that only the drawing code sets the bounds before raising the event;
            // handlers can read them but not move the cell.
            internal set
            {
                _cellBounds = value;
            }
        }
    }
}
