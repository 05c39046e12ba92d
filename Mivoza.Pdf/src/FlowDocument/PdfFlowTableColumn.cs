#if PORTABLE || NETCORE || NETSTANDARD || WINDOWS_UWP
#else
#endif
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents column settings of the PDF flow document table.
    /// </summary>
    public class PdfFlowTableColumn
    {
        /// <summary>
        /// Creates a new instance of PdfFlowTableColumn.
        /// </summary>
        public PdfFlowTableColumn()
            : this(0)
        {
        }

        /// <summary>
        /// Creates a new instance of PdfFlowTableColumn as a copy of specified column.
        /// </summary>
        /// <param name="source">The source column.</param>
        public PdfFlowTableColumn(PdfFlowTableColumn source)
        {
            _width = source._width;
            _widthIsRelativeToTable = source._widthIsRelativeToTable;
            _hAlign = source._hAlign;
            _vAlign = source._vAlign;
            _background = source._background;
        }

        /// <summary>
        /// Creates a new instance of PdfFlowTableColumn with the specified column maximum width.
        /// </summary>
        /// <param name="width">The column maximum width.</param>
        public PdfFlowTableColumn(double width)
            : this(width, false)
        {
        }

        /// <summary>
        /// Creates an instance of PdfFlowTableColumn with the specified column maximum width and width calculation mode.
        /// </summary>
        /// <param name="width">The column maximum width.</param>
        /// <param name="widthIsRelativeToTable">Specifies whether width is relative to table. If true the table width is divided on number of columns and multiplied by width value.</param>
        public PdfFlowTableColumn(double width, bool widthIsRelativeToTable)
            : this(width, PdfGraphicAlign.Near, PdfGraphicAlign.Near, null)
        {
            _widthIsRelativeToTable = widthIsRelativeToTable;
        }

        /// <summary>
        /// Creates a new instance of PdfFlowTableColumn with the defined settings.
        /// </summary>
        /// <param name="width">The column maximum width.</param>
        /// <param name="horizontalAlign">Horizontal content alignment.</param>
        /// <param name="verticalAlign">Vertical content alignment.</param>
        /// <param name="background">Background.</param>
        public PdfFlowTableColumn(double width, PdfGraphicAlign horizontalAlign, PdfGraphicAlign verticalAlign, PdfBrush background)
        {
            _width = width;
            _widthIsRelativeToTable = false;
            _hAlign = horizontalAlign;
            _vAlign = verticalAlign;
            _background = background;
        }

        /// <summary>
        /// Gets or sets the column maximum width.
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        /// <summary>
        /// Gets or sets whether width is relative to table.
        /// If true the table width is divided on number of columns and multiplied by width value.
        /// </summary>
        public bool WidthIsRelativeToTable
        {
            get
            {
                return _widthIsRelativeToTable;
            }
            set
            {
                _widthIsRelativeToTable = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment for content in all cells of this column.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return _hAlign;
            }
            set
            {
                _hAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment for content in all cells of this column.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get
            {
                return _vAlign;
            }
            set
            {
                _vAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets background brush.
        /// </summary>
        public PdfBrush Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }

        /// <summary>
        /// The maximum width of the column.
        /// </summary>
        private double _width;

        /// <summary>
        /// The width is relative to table.
        /// </summary>
        private bool _widthIsRelativeToTable;

        /// <summary>
        /// Specifies the horizontal alignment.
        /// </summary>
        private PdfGraphicAlign _hAlign;

        /// <summary>
        /// Specifies the vertical alignment.
        /// </summary>
        private PdfGraphicAlign _vAlign;

        /// <summary>
        /// The background brush.
        /// </summary>
        private PdfBrush _background;
    }
}
