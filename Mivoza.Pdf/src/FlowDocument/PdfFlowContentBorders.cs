using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the borders of a PDF flow content element.
    /// </summary>
    /// <remarks>
    /// Provides access to <see cref="PdfPen"/> objects that define the borders of content that is drawn.
    /// </remarks>
    public class PdfFlowContentBorders
    {
        private PdfPen _pTop;
        /// <summary>
        /// Each side keeps a flag telling whether it was assigned, so an explicit null pen differs
        /// from an unset one.
        /// </summary>
        private bool _bTopSet;
        private PdfPen _pRight;
        private bool _bRightSet;
        private PdfPen _pBottom;
        private bool _bBottomSet;
        private PdfPen _pLeft;
        private bool _bLeftSet;

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentBorders class.
        /// </summary>
        public PdfFlowContentBorders()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentBorders class that contains the specified PdfFlowContentBorders object.
        /// </summary>
        /// <param name="source">The PdfFlowContentBorders from which to create the new structure.</param>
        public PdfFlowContentBorders(PdfFlowContentBorders source)
        {
            // Copies the pen references and set flags, so both objects share the same pen
            // instances.
            _pTop = source._pTop;
            _bTopSet = source._bTopSet;
            _pBottom = source._pBottom;
            _bBottomSet = source._bBottomSet;
            _pLeft = source._pLeft;
            _bLeftSet = source._bLeftSet;

            _pRight = source._pRight;
            _bRightSet = source._bRightSet;
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentBorders class that contains the specified pen.
        /// </summary>
        /// <param name="border">The <see cref="PdfPen"/> to initialize all sides.</param>
        public PdfFlowContentBorders(PdfPen border)
        {
            // Goes through the setters, so all four sides count as set even when the pen is null.
            this.Top = border;
            this.Right = border;
            this.Bottom = border;
            this.Left = border;
        }

        /// <summary>
        /// Gets or sets a <see cref="PdfPen"/> that defines the appearance of the top border of the content.
        /// </summary>
        public PdfPen Top
        {
            get { return _pTop; }
            set
            {
                _pTop = value;
                _bTopSet = true;
            }
        }

        /// <summary>
        /// Exposes the top set flag; it can be cleared without clearing the pen.
        /// </summary>
        internal bool TopSet
        {
            get { return _bTopSet; }
            set { _bTopSet = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="PdfPen"/> that defines the appearance of the right border of the content.
        /// </summary>
        public PdfPen Right
        {
            get { return _pRight; }
            set
            {
                _pRight = value;
                _bRightSet = true;
            }
        }

        /// <summary>
        /// Exposes the right set flag.
        /// </summary>
        internal bool RightSet
        {
            get { return _bRightSet; }
            set { _bRightSet = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="PdfPen"/> that defines the appearance of the bottom border of the content.
        /// </summary>
        public PdfPen Bottom
        {
            get { return _pBottom; }
            set
            {
                _pBottom = value;
                _bBottomSet = true;
            }
        }

        /// <summary>
        /// Exposes the bottom set flag.
        /// </summary>
        internal bool BottomSet
        {
            get { return _bBottomSet; }
            set { _bBottomSet = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="PdfPen"/> that defines the appearance of the left border of the content.
        /// </summary>
        public PdfPen Left
        {
            get { return _pLeft; }
            set
            {
                _pLeft = value;
                _bLeftSet = true;
            }
        }

        /// <summary>
        /// Exposes the left set flag.
        /// </summary>
        internal bool LeftSet
        {
            get { return _bLeftSet; }
            set { _bLeftSet = value; }
        }
	}
}
