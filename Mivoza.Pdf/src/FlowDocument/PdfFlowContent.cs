using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the base class for groups of PDF elements that cannot be broken across pages.
    /// </summary>
    public abstract class PdfFlowContent
    {
        #region Fields
        /// <summary>
        /// The height of the content for specified width.
        /// </summary>
        protected double contentHeight;

        /// <summary>
        /// The width for which the content height has been calculated.
        /// </summary>
        protected double widthForContentHeight;

        // inner margins
        private PdfFlowContentMargins _oMargin;

        // outer margins
        private PdfFlowContentMargins _oPadding;

        // background brush
        private PdfBrush _pBackground;

        private string _sDestinationName;
        private object _oTag;

        /// <summary>
        /// The <see cref="PdfStructureElement"/> of the flow document content.
        /// </summary>
        protected PdfStructureElement structureElement;

        /// <summary>
        /// Custom add and remove keep handlers in private delegates raised by the protected On
        /// methods.
        /// </summary>
        private EventHandler<PdfFlowContentDrawEventArgs> _pBeforeContentDraw;
        private EventHandler<PdfFlowContentDrawEventArgs> _pAfterContentDraw;
        #endregion

        /// <summary>
        /// Initializes a new instance of the PdfFlowContent class.
        /// </summary>
        public PdfFlowContent()
        {
            // Both margin sets start at zero on every side and are never null; the setters reject
            // null.
            _oMargin = new PdfFlowContentMargins();
            _oPadding = new PdfFlowContentMargins();
        }

        /// <summary>
        /// Gets or sets the inner distance between the top, bottom, left, and right sides of the content's content area and the content's border.
        /// </summary>
        /// <seealso cref="PdfFlowContentMargins"/>
        /// <seealso cref="PdfFlowContent.OuterMargins"/>
        public PdfFlowContentMargins InnerMargins
        {
            get { return _oMargin; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("InnerMargins");
                }

                _oMargin = value;
            }
        }

        /// <summary>
        /// Gets or sets the outer distance between the top, bottom, left, and right sides of the content's content area and the content's border.
        /// </summary>
        /// <seealso cref="PdfFlowContentMargins"/>
        /// <seealso cref="PdfFlowContent.InnerMargins"/>
        public PdfFlowContentMargins OuterMargins
        {
            get { return _oPadding; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("OuterMargins");
                }

                _oPadding = value;
            }
        }

        /// <summary>
        /// Gets or sets the background of the content.
        /// </summary>
        public PdfBrush Background
        {
            get { return _pBackground; }
            set { _pBackground = value; }
        }

        /// <summary>
        /// Gets or sets the name of the named destination of the content.
        /// </summary>
        public string DestinationName
        {
            get { return _sDestinationName; }
            set { _sDestinationName = value; }
        }

        /// <summary>
        /// Gets or sets an object that contains arbitrary user data for the element.
        /// </summary>
        public object Tag
        {
            get { return _oTag; }
            set { _oTag = value; }
        }

        /// <summary>
        /// Gets or sets the logical structure element that contains this content element.
        /// </summary>
        public PdfStructureElement StructureElement
        {
            get { return structureElement; }
            set
            {
                structureElement = value;
            }
        }

        /// <summary>
        /// Registers a method to handle the event that occurs immediately before the flow content draws content 
        /// and allows custom content to be drawn to the content before it is drawn.
        /// </summary>
        /// <remarks>
        /// Use this event to provide private flowing content, such as watermarks.
        /// The graphics object is translated and rotated before this event occurs.
        /// You can use the graphics object to draw custom content on the page before the flow content is drawn.
        /// The callback method is called for each document flowing content element on each flow page except for 
        /// <see cref="PdfFlowPageBreakContent"/>, <see cref="PdfFlowLinkContent"/>, and <see cref="PdfFlowParagraphContent"/>.
        /// To distinguish individual flowing content elements, test if <see cref="PdfFlowContentDrawEventArgs.Content"/> of 
        /// <see cref="PdfFlowContentDrawEventArgs"/> is <b>null</b>.
        /// In such case the event is called for background content that will be used for the page.
        /// </remarks>
        public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw
        {
            add
            {
                _pBeforeContentDraw += value;
            }
            remove
            {
                _pBeforeContentDraw -= value;
            }
        }

        /// <summary>
        /// Registers a method to handle the event that occurs immediately after the flow content draws content 
        /// and allows custom content to be drawn over the content after it is drawn.
        /// </summary>
        /// <remarks>
        /// Use this event to provide private flowing content, such as watermarks.
        /// You can use the graphics object to draw custom content on the page after the flow content is drawn.
        /// The callback method is called for each document flowing content element on each flow page except for 
        /// <see cref="PdfFlowPageBreakContent"/>, <see cref="PdfFlowLinkContent"/>, and <see cref="PdfFlowParagraphContent"/>.
        /// To distinguish individual flowing content elements, test if <see cref="PdfFlowContentDrawEventArgs.Content"/> of 
        /// <see cref="PdfFlowContentDrawEventArgs"/> is <b>null</b>.
        /// In such case the event is called for background content that will be used for the page.
        /// </remarks>
        public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw
        {
            add
            {
                _pAfterContentDraw += value;
            }
            remove
            {
                _pAfterContentDraw -= value;
            }
        }

        internal virtual PdfGraphicAlign TestNetwork()
        {
            return PdfGraphicAlign.Near;
        }

        internal virtual void ResetLayout()
        {
        }

        /// <summary>
        /// Raises BeforeContentDraw event.
        /// </summary>
        /// <param name="page">The root text document page for which event handler is to be called.</param>
        /// <param name="contentBounds">The bounds of content in graphics space.</param>
        protected void OnBeforeContentDraw(PdfPage page, PdfVisualRectangle[] contentBounds)
        {
            // Passes copies of the bounds, so handlers cannot change the rectangles used for
            // drawing afterwards.
            if (_pBeforeContentDraw != null)
            {
                PdfFlowContentDrawEventArgs e = new PdfFlowContentDrawEventArgs(page, this);
                e.ContentBounds = new PdfVisualRectangle(contentBounds[0]);
                e.ContentInnerBounds = new PdfVisualRectangle(contentBounds[1]);
                e.ContentOuterBounds = new PdfVisualRectangle(contentBounds[2]);

                _pBeforeContentDraw(this, e);
            }
        }

        /// <summary>
        /// Raises AfterContentDraw event.
        /// </summary>
        /// <param name="page">The root text document page for which event handler is to be called.</param>
        /// <param name="contentBounds">The bounds of content in graphics space.</param>
		protected void OnAfterContentDraw(PdfPage page, PdfVisualRectangle[] contentBounds)
        {
            if (_pAfterContentDraw != null)
            {
                PdfFlowContentDrawEventArgs e = new PdfFlowContentDrawEventArgs(page, this);
                // Unlike the before event, these are the live rectangles, not copies; drawing is
                // already done when handlers run.
                e.ContentBounds = contentBounds[0];
                e.ContentInnerBounds = contentBounds[1];
                e.ContentOuterBounds = contentBounds[2];

                _pAfterContentDraw(this, e);
            }
        }

		internal virtual int Layout(double left, double top, double userWidth, double clientHeight,
			PdfVisualRectangle[] bounds,	ref double actualHeight)
        {
            // The base reports that content fits (1). Subclasses return -1 when the content must
            // move on.
            return 1;
        }

        internal virtual void DrawContent(PdfGraphics graphics, double left, double top, double width,
			double height, PdfVisualRectangle[] bounds)
        {
        }

        /// <summary>
        /// Gets content height.
        /// </summary>
        /// <param name="width">Width of the content.</param>
        /// <returns>Content height.</returns>
		public virtual double GetContentHeight(double width)
        {
            return 0;
        }

        /// <summary>
        /// Gets content height.
        /// </summary>
        /// <param name="width">Width of the content.</param>
        /// <param name="recalculate">A value indicating if recalculation is required.</param>
        /// <returns>Content height.</returns>
		public double GetContentHeight(double width, bool recalculate)
        {
            if (recalculate)
            {
                // Zeroing the cached width forces the next GetContentHeight to remeasure unless
                // the width passed is itself 0.
                this.widthForContentHeight = 0;
            }

            return GetContentHeight(width);
        }

        /// <summary>
        /// The base returns null, so callers must handle content types that do not override this.
        /// </summary>
        internal virtual PdfFlowContent[] Split(double clientWidth, double clientHeight)
        {
            return null;
        }

        internal virtual void AppendStructure(PdfStructureElement element)
        {
		}
	}
}
