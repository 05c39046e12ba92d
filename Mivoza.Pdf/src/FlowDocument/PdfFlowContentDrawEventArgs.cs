using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Provides data for content draw events.
    /// </summary>
    /// <remarks>
    /// You can use the event callback <see cref="PdfFlowContent.BeforeContentDraw"/> to override the default or custom drawing of content.
    /// The graphics object is translated and rotated before this event occurs. For more info, see <b>Remarks</b> section of <see cref="PdfFlowContent.BeforeContentDraw"/> event description. 
    /// </remarks>
    public class PdfFlowContentDrawEventArgs : EventArgs
    {
        private PdfPage _pPage;
        private PdfFlowContent _oContent;
        /// <summary>
        /// Bounds are set after construction and stay null until the raising code assigns them.
        /// </summary>
        private PdfVisualRectangle _oContentBounds;
        private PdfVisualRectangle _oContentInnerBounds;
        private PdfVisualRectangle _oContentOuterBounds;

        /// <summary>
        /// A null content marks an event for page background, not for a single piece.
        /// </summary>
        internal PdfFlowContentDrawEventArgs(PdfPage page, PdfFlowContent content)
        {
            _pPage = page;
            _oContent = content;
        }

        /// <summary>
        /// Gets the page drawing which is in progress.
        /// </summary>
        /// <remarks>
        /// You can use <see cref="PdfPage"/> methods and properties to create PDF document specialized appearance and behaviors.
        /// </remarks>
        public PdfPage Page
        {
            get { return _pPage; }
        }

        /// <summary>
        /// Gets the <see cref="PdfFlowContent"/> element that raised the event.
        /// </summary>
        /// <remarks>
        /// If the property value is <b>null</b> the event has been raised for background content of PDF document.
        /// </remarks>
        public PdfFlowContent Content
        {
            get { return _oContent; }
        }

        /// <summary>
        /// Gets the content drawing area in graphics coordinates.
        /// </summary>
        public PdfVisualRectangle ContentBounds
        {
            // Holds the drawing area only, without margins.
            get { return _oContentBounds; }
            internal set { _oContentBounds = value; }
        }

        /// <summary>
        /// Gets the content drawing area and content inner margins in graphics coordinates.
        /// </summary>
        public PdfVisualRectangle ContentInnerBounds
        {
            get { return _oContentInnerBounds; }
            internal set { _oContentInnerBounds = value; }
        }

        /// <summary>
        /// Gets the content drawing area and content inner and outer margins in graphics coordinates.
        /// </summary>
        public PdfVisualRectangle ContentOuterBounds
        {
            get { return _oContentOuterBounds; }
            internal set { _oContentOuterBounds = value; }
        }   
    }
}
