using System;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the margins of a PDF flow content element.
    /// </summary>
    public class PdfFlowContentMargins
    {
        private double _dLeft;
        private double _dRight;
        private double _dTop;
        private double _dBottom;

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class.
        /// </summary>
		public PdfFlowContentMargins()
			: this(0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class using the same value for the left, top, right, and bottom margins.
        /// </summary>
        /// <param name="margins">The margin for all four sides.</param>
		public PdfFlowContentMargins(double margins)
			:this(margins, margins, margins, margins)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class with the specified left, top, right, and bottom values.
        /// </summary>
        /// <param name="left">The left margin, in PDF points.</param>
        /// <param name="right">The right margin, in PDF points.</param>
        /// <param name="top">The top margin, in PDF points.</param>
        /// <param name="bottom">The bottom margin, in PDF points.</param>
		public PdfFlowContentMargins(double left, double right, double top, double bottom)
        {
            _dLeft = left;
            _dRight = right;
            _dTop = top;
            _dBottom = bottom;
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowContentMargins class.
        /// </summary>
        /// <param name="margins">The PdfFlowContentMargins structure to use to initialize the current instance.</param>
		public PdfFlowContentMargins(PdfFlowContentMargins margins)
        {
            if (margins == null)
            {
                throw new ArgumentNullException("margins");
            }

            // Copies values, so later edits to either object do not affect the other.
            _dLeft = margins._dLeft;
            _dRight = margins._dRight;
            _dTop = margins._dTop;
            _dBottom = margins._dBottom;
        }

        /// <summary>
        /// Gets or sets the margin that is applied to the left side of the flow content.
        /// </summary>
        public double Left
        {
            // Margins are not checked, so negative values are stored and shrink the space used in
            // layout.
            get { return _dLeft; }
            set { _dLeft = value; }
        }

        /// <summary>
        /// Gets or sets the margin that is applied to the right side of the flow content.
        /// </summary>
        public double Right
        {
            get { return _dRight; }
            set { _dRight = value; }
        }

        /// <summary>
        /// Gets or sets the margin that is applied to the top side of the flow content.
        /// </summary>
        public double Top
        {
            get { return _dTop; }
            set { _dTop = value; }
        }

        /// <summary>
        /// Gets or sets the margin that is applied to the bottom side of the flow content.
        /// </summary>
        public double Bottom
        {
            get { return _dBottom; }
            set { _dBottom = value; }
        }
	}
}
