/*
 * Lays out and draws a form XObject as one flow element that is never divided across pages. Layout
 * sizes the form from fixed or percentage dimensions, keeps its aspect ratio when one dimension is
 * zero, places it by alignment inside the margins and fills three rectangles: content, content
 * plus inner margins, and that plus outer margins. GetContentHeight, Split and DrawContent all
 * work from these rectangles, so bounds arrays need at least three entries. A counter raised by
 * each Layout call lets Layout reject the element only on the first attempt since the last reset,
 * so a repeated attempt places it even when it does not fit.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents highly customizable PDF flow form xobject content element.
    /// </summary>
    public class PdfFlowFormXObjectContent : PdfFlowContent
    {
        #region Members

        // form xobject object
        private PdfFormXObject _pFormXObject;

        // size
        private int _iToggleResult;
        /// <summary>
        /// Number of Layout calls since the last reset; Layout can return -1 only while this equals
        /// 1.
        /// </summary>
        private int _iToggleCount;
        /// <summary>
        /// When true, _dWidth and _dHeight are percentages of the available width and height rather
        /// than points.
        /// </summary>
        private bool _bSizeIsRelative;
        /// <summary>
        /// Zero means the size is derived: from the aspect ratio if the other side is set, or from
        /// the form's own size if both are zero.
        /// </summary>
        private double _dWidth;
        private double _dHeight;

        // alignment
        private PdfGraphicAlign _pHorizontalAlign;
        private PdfGraphicAlign _pVerticalAlign;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfFlowFormXObjectContent class with the specified form.
        /// </summary>
        /// <param name="formXObject">The <see cref="PdfFormXObject"/> with which to draw PDF flow form xobject content.</param>
        public PdfFlowFormXObjectContent(PdfFormXObject formXObject)
			: this(formXObject, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfFlowFormXObjectContent class with the specified form xobject and width and height of the image.
        /// </summary>
        /// <param name="formXObject">The <see cref="PdfFormXObject"/> with which to draw PDF flow form xobject content.</param>
        /// <param name="width">Width of PDF flow content formXObject.</param>
        /// <param name="height">Height of PDF flow content formXObject.</param>
        public PdfFlowFormXObjectContent(PdfFormXObject formXObject, double width, double height)
        {
            if (formXObject == null)
            {
                throw new ArgumentNullException("formXObject");
            }

            // Instantiate local variables
            _pFormXObject = formXObject;
            _dWidth = width;
            _dHeight = height;
            // Starting at zero makes the first Layout call see a count of 1, which is the only
            // call allowed to reject the element.
            _iToggleCount = 0;
            _bSizeIsRelative = false;
            _pHorizontalAlign = PdfGraphicAlign.Near;
            _pVerticalAlign = PdfGraphicAlign.Near;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating wheather size is relative or not.
        /// </summary>
        public bool SizeIsRelativeToAvailableSpace
        {
            get { return _bSizeIsRelative; }
            set { _bSizeIsRelative = value; }
        }

        /// <summary>
        /// Gets or sets the width of form xobject.
        /// </summary>
        public double FormXObjectWidth
        {
            get { return _dWidth; }
            set
            {
                // Zero stays allowed because it selects a derived size in Layout.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectWidth");
                }

                _dWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of form xobject.
        /// </summary>
        public double FormXObjectHeight
        {
            get { return _dHeight; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectHeight");
                }

                _dHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the content.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get { return _pHorizontalAlign; }
            set { _pHorizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the content.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get { return _pVerticalAlign; }
            set { _pVerticalAlign = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets content height.
        /// </summary>
        /// <param name="width">Width of the content.</param>
        /// <returns>Content height.</returns>
        public override double GetContentHeight(double width)
        {
            // calculate toggled width
            if (this.widthForContentHeight != width)
            {
                // The height is cached per width and recomputed only when the width changes; the
                // two-argument overload forces a recomputation by zeroing the cached width.
                this.widthForContentHeight = width;

                double localHeight = 0;
                var markedContentBounds = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                ResetLayout();
                // The huge available height keeps the vertical fit test from rejecting, so only a
                // too-wide form can be rejected here; the returned value is not used.
                var orientation = Layout(0, 0, width, 999999999, markedContentBounds, ref localHeight);
                // Layout raised the counter, so it is cleared again to let the next Split count as
                // a first attempt.
                _iToggleCount = 0;

                // The outer rectangle is used instead of actualHeight because Center and Far
                // alignment would set actualHeight to the huge available height. If the width test
                // rejected, this is only the top plus bottom outer margins.
                this.contentHeight = markedContentBounds[2].Height;
            }

            return this.contentHeight;
        }

        /// <summary>
        /// Toggles content to fit into client rectangle.
        /// </summary>
        /// <param name="clientWidth">Width of the available client rectangle.</param>
        /// <param name="clientHeight">Height of the available client rectangle.</param>
        /// <returns>Toggled content.</returns>
        internal override PdfFlowContent[] Split(double clientWidth, double clientHeight)
        {
            // Slot 0 holds what goes on the current page and slot 1 what is deferred; the whole
            // element goes into exactly one slot.
            PdfFlowContent[] container = new PdfFlowContent[2];

            double actualHeight = 0;
            var bounds = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

            // The counter is zeroed only after a fit, so a piece that failed once is placed on the
            // next call instead of being pushed on forever.
            var result = Layout(0, 0, clientWidth, clientHeight, bounds, ref actualHeight);
            if (result == 1)
            {
                _iToggleCount = 0;
            }

            // On -1 the element is deferred whole, and since the counter is left at 1, the next
            // Split runs Layout as a second attempt that places it.
            if (result == 1)
            {
                container[0] = this;
                container[1] = null;
            }
            else
            {
                container[0] = null;
                container[1] = this;
            }

            return container;
        }

        internal override void ResetLayout()
        {
            // Clearing the counter lets the next Layout reject the element again if it does not
            // fit.
            base.ResetLayout();

            // clean temporary state
            _iToggleCount = 0;
        }

        internal override int Layout(double left, double top, double userWidth, double availableHeight,
			PdfVisualRectangle[] bounds, ref double actualHeight)
        {
            PdfPoint iPoint = new PdfPoint();
            PdfSize iSize = new PdfSize();

            PdfPoint oPoint = new PdfPoint();
            PdfSize oSize = new PdfSize();

            // Stays zero when the element is rejected.
            actualHeight = 0;
            _iToggleCount++;

            // For a 200 by 100 form the ratio is 2.
            double formXObjectRatio = (_pFormXObject.Width * 1.0) / (_pFormXObject.Height * 1.0);

            if (_dWidth == 0 && _dHeight == 0)
            {
                iSize.Width = _pFormXObject.Width;
                iSize.Height = _pFormXObject.Height;
            }
            else
            {
                if (_bSizeIsRelative)
                {
                    // For example, a width of 50 with 400 points available gives 200 points.
                    iSize.Width = userWidth * _dWidth / 100.0;
                    iSize.Height = availableHeight * _dHeight / 100.0;
                }
                else
                {
                    iSize.Width = _dWidth;
                    iSize.Height = _dHeight;
                }

                // With width 200 and ratio 2, height 0 gives a height of 100.
                if (_dHeight == 0)
                {
                    iSize.Height = iSize.Width / formXObjectRatio;
                }
                else if (_dWidth == 0)
                {
                    iSize.Width = iSize.Height * formXObjectRatio;
                }
            }

            // The width test adds inner and outer margins on both sides, but the height test adds
            // only the top margins, so bottom margins may spill past the available height.
            _iToggleResult = 1;

            // check toggling options
            if (iSize.Width + base.InnerMargins.Left + base.InnerMargins.Right + base.OuterMargins.Left + base.OuterMargins.Right > userWidth)
            {
                // override toggling control
                if (_iToggleCount == 1)
                {
                    // A too-wide form is rejected only on the first attempt; later attempts keep
                    // the result 1 and the form may extend past the right edge.
                    _iToggleResult = -1;
                }
            }
            else if (iSize.Height + base.InnerMargins.Top + base.OuterMargins.Top > availableHeight && _iToggleCount == 1)
            {
                // stop toggling recursion, cut bottom content
                _iToggleResult = -1;
            }

            // toggle and fit content
            if (_iToggleResult == 1)
            {
                // Size of the box made of the content plus its inner margins.
                oSize.Width = iSize.Width + base.InnerMargins.Left + base.InnerMargins.Right;
                oSize.Height = iSize.Height + base.InnerMargins.Top + base.InnerMargins.Bottom;

                switch (_pHorizontalAlign)
                {
                    case PdfGraphicAlign.Near:
                        iPoint.X = base.OuterMargins.Left + base.InnerMargins.Left;
                        break;
                    case PdfGraphicAlign.Center:
                        // Centres the content in the full width without subtracting margins, then
                        // clamps to the left margins; 400 wide with a 200 wide form gives 100.
                        iPoint.X = (userWidth - iSize.Width) / 2.0;
                        if (iPoint.X < base.InnerMargins.Left + base.OuterMargins.Left)
                        {
                            iPoint.X = base.InnerMargins.Left + base.OuterMargins.Left;
                        }
                        break;
                    case PdfGraphicAlign.Far:
                        // Can go below the left margins when the content is wider than the space
                        // left.
                        iPoint.X = userWidth - iSize.Width - base.InnerMargins.Right - base.OuterMargins.Right;
                        break;
                }

                switch (_pVerticalAlign)
                {
                    case PdfGraphicAlign.Near:
                        iPoint.Y = base.OuterMargins.Top + base.InnerMargins.Top;
                        // Near uses only the space the content and all margins need; Center and
                        // Far consume the whole available height.
                        actualHeight = iSize.Height + base.InnerMargins.Top + base.InnerMargins.Bottom + base.OuterMargins.Top + base.OuterMargins.Bottom;
                        break;
                    case PdfGraphicAlign.Center:
                        iPoint.Y = (availableHeight - iSize.Height) / 2.0;
                        if (iPoint.Y < base.InnerMargins.Top + base.OuterMargins.Top)
                        {
                            iPoint.Y = base.InnerMargins.Top + base.OuterMargins.Top;
                        }
                        // Centring ignores margins as in the horizontal case, then clamps to the
                        // top margins.
                        actualHeight = availableHeight;
                        break;
                    case PdfGraphicAlign.Far:
                        iPoint.Y = availableHeight - iSize.Height - base.InnerMargins.Bottom - base.OuterMargins.Bottom;
                        actualHeight = availableHeight;
                        break;
                }

                // Origin of the inner-margin box, one inner margin up and left of the content.
                oPoint.X = iPoint.X - base.InnerMargins.Left;
                oPoint.Y = iPoint.Y - base.InnerMargins.Top;
            }

            // Filled even on rejection, when the positions and inner-margin size are zero and only
            // the content size is set.
            bounds[0].Left = left + iPoint.X;
            bounds[0].Top = top + iPoint.Y;
            bounds[0].Width = iSize.Width;
            bounds[0].Height = iSize.Height;

            bounds[1].Left = left + oPoint.X;
            bounds[1].Top = top + oPoint.Y;
            bounds[1].Width = oSize.Width;
            bounds[1].Height = oSize.Height;

            // The outer rectangle grows the inner-margin box by the outer margins on every side.
            bounds[2].Left = left + oPoint.X - base.OuterMargins.Left;
            bounds[2].Top = top + oPoint.Y - base.OuterMargins.Top;
            bounds[2].Width = oSize.Width + base.OuterMargins.Left + base.OuterMargins.Right;
            bounds[2].Height = oSize.Height + base.OuterMargins.Top + base.OuterMargins.Bottom;

            return _iToggleResult;
        }

        internal override void DrawContent(PdfGraphics graphics, double left, double top, double width,
			double height, PdfVisualRectangle[] bounds)
        {
            // Expects the graphics to be page graphics whose container is a page, which is passed
            // to the handlers.
            OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, bounds);

            // The background fills content plus inner margins and is marked as an artifact, so it
            // is kept out of the logical structure.
            if (base.Background != null)
            {
                graphics.BeginArtifactMarkedContent();
                graphics.DrawRectangle(base.Background, bounds[1].Left, bounds[1].Top, bounds[1].Width, bounds[1].Height);
                graphics.EndMarkedContent();
            }

            if (base.structureElement != null)
            {
                if (base.structureElement.GenerateMarkedContentSequence)
                {
                    graphics.BeginStructureElement(base.structureElement);
                }

                // When the element's children are an object reference, the form is mapped to the
                // element in the structure tree and the reference is tied to the page being drawn.
                PdfObjectReference objectReference = base.structureElement.Children as PdfObjectReference;
                if (objectReference != null)
                {
                    (graphics.GraphicsContainer as PdfPage).Document.StructureTree.MapObjectReference(this._pFormXObject, base.structureElement);
                    objectReference.Page = graphics.GraphicsContainer as PdfPage;
                }
            }

            graphics.DrawFormXObject(_pFormXObject, bounds[0].Left, bounds[0].Top, bounds[0].Width, bounds[0].Height);

            // Closes the sequence opened above under the same condition, keeping begin and end
            // calls paired.
            if (base.structureElement != null && base.structureElement.GenerateMarkedContentSequence)
            {
                graphics.EndStructureElement();
            }

            OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, bounds);
        }

        /// <summary>
        /// Chooses the structure element in order: one already set, then the form's own, then a new
        /// Figure element, and attaches the choice to the given parent.
        /// </summary>
        internal override void AppendStructure(PdfStructureElement element)
        {
            if (base.structureElement == null)
            {
                base.structureElement = _pFormXObject.StructureElement;
            }

            if (base.structureElement == null)
            {
                base.structureElement = new PdfStructureElement("Figure");
            }

            // When the form has its own element and another element was chosen, the form's element
            // is nested under it so it is not lost.
            if (base.structureElement != _pFormXObject.StructureElement && _pFormXObject.StructureElement != null)
            {
                base.structureElement.AppendChild(_pFormXObject.StructureElement);
            }

            element.AppendChild(base.structureElement);
        }
        #endregion
    }
}
