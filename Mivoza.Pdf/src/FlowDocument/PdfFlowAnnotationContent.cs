/*
 * Places a PDF annotation inside a flow document. Layout works out the annotation's size from its
 * natural rectangle, from fixed or percentage dimensions and from the margins. It then aligns the
 * annotation in the available area and fills three rectangles: the annotation, its box with inner
 * margins, and that box with outer margins. Split and GetContentHeight call Layout to decide
 * whether the content fits and how tall it is, and layoutCount tracks how many times Layout has
 * run since the last reset. DrawContent paints the background into the box, attaches the
 * annotation to the page at the computed position and links it to the structure element that
 * AppendStructure creates.
 */
using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the PDF annotation object contained within PdfFlowDocument object.
    /// </summary>
    public class PdfFlowAnnotationContent : PdfFlowContent
    {
        /// <summary>
        /// The annotation being placed; DrawContent adds this same instance to the page it is drawn
        /// on and overwrites its position.
        /// </summary>
        private PdfAnnotation annotation;

        /// <summary>
        /// Result of the last Layout call: 1 when the content is placed, -1 when it did not fit on
        /// the first attempt.
        /// </summary>
        private int layoutResult;
        /// <summary>
        /// Number of Layout calls since the last ResetLayout; only the first call can report -1, so
        /// content that is too large is accepted on a later call instead of being deferred again.
        /// </summary>
        private int layoutCount;
        /// <summary>
        /// When true, annotationWidth and annotationHeight are read as percentages of the available
        /// width and height instead of absolute sizes.
        /// </summary>
        private bool sizeIsRelative;
        /// <summary>
        /// Zero means not set: when both dimensions are zero the natural size is used, and when
        /// only one is zero it is derived from the other through the natural aspect ratio.
        /// </summary>
        private double annotationWidth;
        private double annotationHeight;
        private PdfGraphicAlign horizontalAlign;
        private PdfGraphicAlign verticalAlign;

        /// <summary>
        /// Initializes new instance of PdfFlowAnnotationContent class with specified annotation object.
        /// </summary>
        public PdfFlowAnnotationContent(PdfAnnotation annotation) : this(annotation, 0, 0)
        {
        }

        /// <summary>
        /// Initializes new instance of PdfFlowAnnotationContent class with specified annotation object, and its width and height.
        /// </summary>
        public PdfFlowAnnotationContent(PdfAnnotation annotation, double width, double height)
        {
            if (null == annotation)
            {
                throw new ArgumentNullException("image");
            }

            this.annotation = annotation;

            annotationWidth = width;
            annotationHeight = height;

            // A fresh instance starts with no layout attempts, so its first Layout call may still
            // report that the content does not fit.
            layoutCount = 0;

            sizeIsRelative = false;

            horizontalAlign = PdfGraphicAlign.Near;
            verticalAlign = PdfGraphicAlign.Near;
        }

        /// <summary>
        /// Gets or sets whether size of found content is relative to available space.
        /// If this property is set to true the size of the content will be recalculated relative to available space, i.e. the size
        /// will be changeable depends upon available space.
        /// </summary>
        public bool SizeIsRelativeToAvailableSpace
        {
            get { return sizeIsRelative; }
            set { sizeIsRelative = value; }
        }

        /// <summary>
        /// Gets or sets the width of the found annotation.
        /// If width is is not specified it will be constrained relative to other parameters.
        /// </summary>
        public double AnnotationWidth
        {
            get { return annotationWidth; }
            set
            {
                // Zero is allowed and lets Layout derive the width from the height or use the
                // natural size.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("AnnotationWidth");
                }

                annotationWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the annotation.
        /// If height is not specified it will be constrained relative to other parameters.
        /// </summary>
        public double AnnotationHeight
        {
            get { return annotationHeight; }
            set
            {
                // Zero is allowed and lets Layout derive the height from the width through the
                // aspect ratio.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("AnnotationHeight");
                }

                annotationHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignement of the annotation.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get { return horizontalAlign; }
            set { horizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the verical alignemnt of the annotation.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get { return verticalAlign; }
            set { verticalAlign = value; }
        }

        /// <summary>
        /// Gets content height calculated to be used within area with specified width.
        /// </summary>
        public override double GetContentHeight(double width)
        {
            // widthForContentHeight and contentHeight cache the last measurement, so repeated
            // calls with the same width skip layout, while any other width recomputes it.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;

                double usedHeight = 0;

                PdfVisualRectangle[] rectangles = new PdfVisualRectangle[3] 
                { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                ResetLayout(); // Resets counter

                // A very large height keeps vertical space from limiting the measurement, so only
                // the width can make this first attempt fail; the counter is then cleared so later
                // Split calls start fresh.
                Layout(0, 0, width,
                    999999999, rectangles, ref usedHeight);
                layoutCount = 0;

                // The outer rectangle's height includes inner and outer margins: a 100x50
                // annotation with inner margins of 2 and outer margins of 5 on every side measures
                // 50 + 4 + 10 = 64. When the width does not fit, the box stays empty and only the
                // outer top and bottom margins remain.
                contentHeight = rectangles[2].Height;
            }

            return contentHeight;
        }

        internal override PdfFlowContent[] Split(double width, double height)
        {
            PdfFlowContent[] result = new PdfFlowContent[2];

            double verticalOffset = 0;
            PdfVisualRectangle[] rectangles = new PdfVisualRectangle[3]
            { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

            // The annotation is never broken: it is either placed whole or carried over whole.
            int layout = Layout(0, 0, width, height,
                rectangles, ref verticalOffset);
            // The counter is cleared only after success; after a failed first attempt it stays at
            // 1, so the next Layout call counts as a retry and accepts the content even if it
            // still does not fit.
            if (1 == layout)
            {
                layoutCount = 0;
            }

            // Element 0 is the part placed in the current area and element 1 is the remainder
            // carried to the next area.
            if (1 == layout)
            {
                // all area available
                result[0] = this;
                result[1] = null;
            }
            else
            {
                result[0] = null;
                result[1] = this;
            }

            return result;
        }

        internal override void ResetLayout()
        {
            layoutCount = 0;
        }

        internal override int Layout(double x, double y, double width, double height,
            PdfVisualRectangle[] rectangles, ref double usedHeight)
        {
            PdfPoint location = new PdfPoint();
            PdfSize size = new PdfSize();

            PdfPoint boxLocation = new PdfPoint();
            PdfSize boxSize = new PdfSize();

            usedHeight = 0;

            // Counting happens before any size check, so the first call after ResetLayout sees 1.
            ++this.layoutCount;

            // Calculate annotation size based on available width

            double naturalWidth = this.annotation.VisualRectangle.Width;
            double naturalHeight = this.annotation.VisualRectangle.Height;

            // Aspect ratio of the natural rectangle, used to fill in whichever requested dimension
            // is zero; for example 200x100 gives 2.
            double ratio = naturalWidth / naturalHeight;
            if (0 == this.annotationWidth &&
                0 == this.annotationHeight)
            {
                size.Width = naturalWidth;
                size.Height = naturalHeight;
            }
            else
            {
                // Relative sizes are percentages: with 50 and an available width of 400 the width
                // becomes 200.
                if (this.sizeIsRelative)
                {
                    size.Width = width * this.annotationWidth / 100;
                    size.Height = height * this.annotationHeight / 100;
                }
                else
                {
                    size.Width = this.annotationWidth;
                    size.Height = this.annotationHeight;
                }

                // A zero height becomes width divided by ratio, so width 200 and ratio 2 give
                // height 100; in relative mode a height percentage of zero first yields 0 and is
                // replaced here.
                if (0 == this.annotationHeight)
                {
                    size.Height = size.Width / ratio;
                }
                else if (0 == this.annotationWidth)
                {
                    size.Width = size.Height * ratio;
                }
            }

            this.layoutResult = 1;
            // The width check counts the inner and outer left and right margins; the height check
            // runs only when the width fits and counts only the top margins.
            if (size.Width + InnerMargins.Left + InnerMargins.Right +
                OuterMargins.Left + OuterMargins.Right > width)
            {
                // Overflow is reported only on the first call since the last reset; later calls
                // keep the result 1 and place the content anyway.
                if (1 == this.layoutCount)
                {
                    this.layoutResult = -1;
                }
            }
            else if (size.Height + InnerMargins.Top + OuterMargins.Top > height)
            {
                if (1 == this.layoutCount)
                {
                    this.layoutResult = -1;
                }
            }

            // On failure the location, box location and box size stay zero, so the rectangles
            // below start at x, y and have an empty box.
            if (1 == this.layoutResult) // we have a space
            {
                boxSize.Width = size.Width + InnerMargins.Left + InnerMargins.Right;
                boxSize.Height = size.Height + InnerMargins.Top + InnerMargins.Bottom;

                // find annotation position
                switch (horizontalAlign)
                {
                    case PdfGraphicAlign.Near:
                        location.X = OuterMargins.Left + InnerMargins.Left;
                        break;
                    // Center is clamped so the annotation does not start left of the combined left
                    // margins; for example width 300 and annotation width 100 give X = 100.
                    case PdfGraphicAlign.Center:
                        location.X = (width - size.Width) / 2;
                        if (location.X < InnerMargins.Left + OuterMargins.Left)
                        {
                            location.X = InnerMargins.Left + OuterMargins.Left;
                        }
                        break;
                    // Far keeps the right edge inside the right inner and outer margins: width
                    // 300, annotation 100 and margins 2 and 5 give X = 193.
                    case PdfGraphicAlign.Far:
                        location.X = width - size.Width - InnerMargins.Right - OuterMargins.Right;
                        break;
                }

                switch (verticalAlign)
                {
                    case PdfGraphicAlign.Near:
                        // Near uses only the annotation's own height plus all vertical margins,
                        // while Center and Far report the whole available height as used.
                        location.Y = OuterMargins.Top + InnerMargins.Top;
                        usedHeight = size.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
                        break;
                    case PdfGraphicAlign.Center:
                        location.Y = (height - size.Height) / 2;
                        if (location.Y < InnerMargins.Top + OuterMargins.Top)
                        {
                            location.Y = InnerMargins.Top + OuterMargins.Top;
                        }
                        usedHeight = height;
                        break;
                    case PdfGraphicAlign.Far:
                        location.Y = (height - size.Height) - InnerMargins.Bottom - OuterMargins.Bottom;
                        usedHeight = height;
                        break;
                }

                // The box location steps back by the inner left and top margins, so the box
                // surrounds the annotation with its padding.
                boxLocation.X = location.X - InnerMargins.Left;
                boxLocation.Y = location.Y - InnerMargins.Top;
            }


            // rectangles[0] is the annotation itself, rectangles[1] is the box including inner
            // margins where the background is drawn, and rectangles[2] is that box grown by the
            // outer margins; all are offset by x and y.
            rectangles[0].Left = x + location.X;
            rectangles[0].Top = y + location.Y;
            rectangles[0].Width = size.Width;
            rectangles[0].Height = size.Height;

            rectangles[1].Left = x + boxLocation.X;
            rectangles[1].Top = y + boxLocation.Y;
            rectangles[1].Width = boxSize.Width;
            rectangles[1].Height = boxSize.Height;

            rectangles[2].Left = x + boxLocation.X - OuterMargins.Left;
            rectangles[2].Top = y + boxLocation.Y - OuterMargins.Top;
            rectangles[2].Width = boxSize.Width + OuterMargins.Left + OuterMargins.Right;
            rectangles[2].Height = boxSize.Height + OuterMargins.Top + OuterMargins.Bottom;


            return this.layoutResult;
        }

        internal override void DrawContent(PdfGraphics graphics, double x, double y, double width,
            double height, PdfVisualRectangle[] rectangles)
        {
            // The hooks run before and after drawing and receive the page the graphics belong to.
            OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, rectangles);

            // The background fills the box rectangle and is marked as an artifact, so it stays
            // outside the tagged content.
            if (Background != null)
            {
                graphics.BeginArtifactMarkedContent();

                graphics.DrawRectangle(Background,
                    rectangles[1].Left, rectangles[1].Top,
                    rectangles[1].Width, rectangles[1].Height);

                graphics.EndMarkedContent();
            }

            // Only page graphics receive the annotation; for other containers nothing is added.
            PdfPage page = graphics.GraphicsContainer as PdfPage;
            if (null != page)
            {
                // The annotation is added to the page's list every time DrawContent runs with a
                // page.
                page.Annotations.Add(this.annotation);

                // Text and file attachment annotations take only the top-left corner of the
                // computed rectangle; every other annotation gets the whole rectangle, which also
                // sets its size.
                if (this.annotation is PdfTextAnnotation)
                {
                    (this.annotation as PdfTextAnnotation).Location = new PdfPoint(rectangles[0].Left,
                        rectangles[0].Top);
                }
                else if (this.annotation is PdfFileAttachmentAnnotation)
                {
                    (this.annotation as PdfFileAttachmentAnnotation).Location = new PdfPoint(rectangles[0].Left,
                        rectangles[0].Top);
                }
                else
                {
                    this.annotation.VisualRectangle = rectangles[0];
                }


                // The structure element exists only after AppendStructure ran; it then gets a
                // reference to the annotation on this page.
                if (null != structureElement)
                {
                    Mivoza.Pdf.LogicalStructure.PdfObjectReference objectReference = new Mivoza.Pdf.LogicalStructure.PdfObjectReference();
                    objectReference.Page = page;
                    objectReference.Stream = this.annotation.CosDictionary as Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer;

                    structureElement.AppendChild(objectReference);
                }
            }

            OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, rectangles);
        }


        internal override void AppendStructure(Mivoza.Pdf.LogicalStructure.PdfStructureElement parent)
        {
            // The structure element is created once and reused, so calling this again attaches the
            // same element to the new parent.
            if (null == structureElement)
            {
                structureElement = new Mivoza.Pdf.LogicalStructure.PdfStructureElement("Annot");
            }

            parent.AppendChild(structureElement);
        }
    }
}
