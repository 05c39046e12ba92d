/*
 * Draws the drop insertion marker for a thumbnail and can show it again after it has been removed.
 * The manager creates each instance and sets which edge is marked before showing it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace cyravik.Client.ScanModule.UI
{
    /// <summary>
    /// This is the insertion marker: a red line along the top or bottom edge of a thumbnail with a
    /// circle at each end. It adds itself to the layer on construction, and Remove collapses it and
    /// takes it off the layer.
    /// </summary>
    class ThumbnailListViewAdorner : Adorner
    {
        /// <summary>
        /// The layer the marker lives on, kept so that Update and Remove can add the marker back or
        /// take it off.
        /// </summary>
        private AdornerLayer adornerLayer;

        /// <summary>
        /// Chooses the top or bottom edge. Changing it does not redraw by itself, so callers set it
        /// before calling Update.
        /// </summary>
        public bool IsAboveElement { get; set; }

        public ThumbnailListViewAdorner(UIElement adornedElement, AdornerLayer adornerLayer) : base(adornedElement)
        {
            this.adornerLayer = adornerLayer;
            this.adornerLayer.Add(this);
        }

        internal void Update()
        {
            // After Remove the marker has no visual parent, so it is put back on the layer before
            // being shown.
            if (VisualParent == null)
                adornerLayer.Add(this);
            // Asks the layer to re-render this element's adorners, so OnRender runs with the
            // current IsAboveElement.
            adornerLayer.Update(AdornedElement);
            this.Visibility = Visibility.Visible;
        }

        public void Remove()
        {
            this.Visibility = Visibility.Collapsed;
            adornerLayer.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = AdornedElement.DesiredSize.Width;
            double height = AdornedElement.DesiredSize.Height;
            // A rectangle at the origin with the element's desired size, in the adorned element's
            // own coordinates, so its corners are the element's corners.
            Rect thumbnailDimensions = new Rect(AdornedElement.DesiredSize);
            SolidColorBrush color = new SolidColorBrush(Colors.Red);
            color.Opacity = 0.5;
            Pen pen = new Pen(new SolidColorBrush(Colors.White), 1.5);
            
            // This value is passed as both radii to DrawEllipse, so each end circle is 10 px
            // across, filled with half-transparent red and rimmed in white at 1.5 px.
            double circleDiameter = 5;
            Pen drawingPen = new Pen(new SolidColorBrush(Colors.Red), 1.5);

            if (IsAboveElement)
            {
                drawingContext.DrawLine(drawingPen, thumbnailDimensions.TopLeft, thumbnailDimensions.TopRight);
                drawingContext.DrawEllipse(color, pen, thumbnailDimensions.TopLeft, circleDiameter, circleDiameter);
                drawingContext.DrawEllipse(color, pen, thumbnailDimensions.TopRight, circleDiameter, circleDiameter);
            }
            else
            {
                drawingContext.DrawLine(drawingPen, thumbnailDimensions.BottomLeft, thumbnailDimensions.BottomRight);
                drawingContext.DrawEllipse(color, pen, thumbnailDimensions.BottomLeft, circleDiameter, circleDiameter);
                drawingContext.DrawEllipse(color, pen, thumbnailDimensions.BottomRight, circleDiameter, circleDiameter);
            }

        }
    }
}
