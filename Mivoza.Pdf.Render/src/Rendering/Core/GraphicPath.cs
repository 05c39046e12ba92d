/*
 * Builds a vector path as a singly linked chain of path items, tracking head and tail so new items
 * are appended in constant time. Drawing calls create an item with a command code and its
 * coordinates, link it at the tail through AddItem, and update a current point that the relative
 * variants offset from; the quadratic variant instead reads the tail item's end point. PointCount
 * sums coordinate values and OperatorCount counts items, and the linking and unlinking methods
 * adjust both. Append splices another path's items in by reference, whereas the copy constructor
 * duplicates every item.
 */
using System.Text;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicPath
    {
        /// <summary>
        /// An extra offset that only RelativeMoveTo reads and then resets to zero; SetLastPoint is
        /// what sets it.
        /// </summary>
        private double lastPointX;

        private double lastPointY;

        /// <summary>
        /// End point of the latest MoveTo, LineTo or CurveTo; ClosePath, PrependMoveTo and Append
        /// leave it unchanged.
        /// </summary>
        private double currentPointX;

        private double currentPointY;

        private GraphicPathItem firstItem;

        /// <summary>
        /// Number of linked items, raised or lowered by each method that links or unlinks one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int OperatorCount;

        /// <summary>
        /// Counts coordinate values, not points: a LineTo adds 2 and a CurveTo adds 6.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int PointCount;

        private GraphicPathItem lastItem;

        /// <summary>
        /// Starts with a MoveTo to the origin, so the chain is never empty.
        /// </summary>
        internal GraphicPath()
        {
            this.Init();
            return;
        }

        /// <summary>
        /// Treats first as a one-item path: it counts only first's own coordinates and one
        /// operator, and makes first the tail as well.
        /// </summary>
        internal GraphicPath(GraphicPathItem first)
        {
            this.firstItem = first;
            this.lastItem = first;
            this.lastPointX = (this.lastPointY = (this.currentPointX = (this.currentPointY = 0)));
            this.PointCount = first.Points.Length;
            this.OperatorCount = 1;
            return;
        }

        /// <summary>
        /// Deep copy: each item is rebuilt by GraphicPathItem's copy constructor, which clones the
        /// coordinates and leaves Next null, so later Transform or AddItem calls on either path do
        /// not reach the other. The last and current points start at zero rather than being copied.
        /// </summary>
        internal GraphicPath(GraphicPath path)
        {
            this.firstItem = new GraphicPathItem(path.firstItem);
            this.lastItem = this.firstItem;
            this.PointCount = this.firstItem.Points.Length;
            this.OperatorCount = 1;
            // The head is already counted above, so copying resumes from its successor, with
            // AddItem bumping both counters for each item.
            GraphicPathItem graphicPathItem = path.firstItem.Next;
            while (graphicPathItem != null)
            {
                this.AddItem(new GraphicPathItem(graphicPathItem));
                graphicPathItem = graphicPathItem.Next;
            }

            return;
        }

        private void GetCurrentPoint(out double x, out double y)
        {

            x = this.currentPointX;
            y = this.currentPointY;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPathItem Start
        {
            get
            {
                return this.firstItem;
            }
        }

        internal GraphicPathItem End
        {
            get
            {
                return this.lastItem;
            }
        }

        /// <summary>
        /// Scans raw coordinates with no matrix applied, reading each item's array as x,y pairs, so
        /// every array needs an even length. A path whose items hold no coordinates returns min
        /// 999999 and max -999999.
        /// </summary>
        internal void GetBounds(ref double minX, ref double minY, ref double maxX, ref double maxY)
        {

            minX = 999999;
            minY = 999999;
            maxX = -999999;
            maxY = -999999;
            double item;
            GraphicPathItem graphicPathItem = this.firstItem;
            while (graphicPathItem != null)
            {
                // Close items have empty arrays and skip the inner loop.
                double[] points = graphicPathItem.Points;
                int num = 0;
                while (num < points.Length)
                {
                    item = points[num];
                    if (item < minX)
                    {
                        minX = item;
                    }

                    if (item > maxX)
                    {
                        maxX = item;
                    }

                    num++;
                    item = points[num];
                    if (item < minY)
                    {
                        minY = item;
                    }

                    if (item > maxY)
                    {
                        maxY = item;
                    }

                    num++;
                }

                graphicPathItem = graphicPathItem.Next;
            }

            return;
        }

        /// <summary>
        /// Resets the path to a single MoveTo(0,0) head, dropping any earlier items and zeroing the
        /// last and current points.
        /// </summary>
        internal void Init()
        {
            this.firstItem = new GraphicPathItem();
            this.lastItem = this.firstItem;
            this.lastPointX = (this.lastPointY = (this.currentPointX = (this.currentPointY = 0)));
            this.firstItem.ItemCommand = 1;
            this.firstItem.Points = new double[2];
            this.PointCount = 2;
            this.OperatorCount = 1;
            return;
        }

        /// <summary>
        /// Links path's items by reference, not as copies, so later changes to them, such as
        /// Transform, show in both paths; the current point is not updated.
        /// </summary>
        internal void Append(GraphicPath path)
        {
            this.lastItem.Next = path.Start;
            this.lastItem = path.End;
            this.PointCount = this.PointCount + path.PointCount;

            this.OperatorCount = this.OperatorCount + path.OperatorCount;

            return;
        }

        /// <summary>
        /// Adds item's coordinate count and one operator. Only item itself is counted, so it is
        /// expected to have a null Next and non-null Points.
        /// </summary>
        internal void AddItem(GraphicPathItem item)
        {
            this.lastItem.Next = item;
            this.lastItem = item;
            this.PointCount = this.PointCount + item.Points.Length;

            this.OperatorCount++;
            return;
        }

        /// <summary>
        /// Drops the head only when another item follows, so the path never becomes empty.
        /// </summary>
        internal void RemoveFirstItem()
        {
            if (this.firstItem.Next != null)
            {
                this.PointCount = this.PointCount - this.firstItem.Points.Length;
                this.OperatorCount--;
                this.firstItem = this.firstItem.Next;
            }

            return;
        }

        /// <summary>
        /// Puts a MoveTo in front of the head without moving the current point or the tail.
        /// </summary>
        internal void PrependMoveTo(double x, double y)
        {
            GraphicPathItem graphicPathItem = new GraphicPathItem();
            graphicPathItem.ItemCommand = 1;
            graphicPathItem.Points = new double[] { x, y };
            graphicPathItem.Next = this.firstItem;
            this.firstItem = graphicPathItem;
            this.PointCount = this.PointCount + 2;

            this.OperatorCount++;
            return;
        }

        /// <summary>
        /// Command 6 with no coordinates, so only OperatorCount grows and the current point stays
        /// where it was.
        /// </summary>
        internal void ClosePath()
        {
            GraphicPathItem graphicPathItem = new GraphicPathItem();
            graphicPathItem.ItemCommand = 6;
            graphicPathItem.Points = new double[0];
            this.AddItem(graphicPathItem);
            return;
        }

        /// <summary>
        /// Stores an offset that the next RelativeMoveTo consumes.
        /// </summary>
        internal void SetLastPoint(double x, double y)
        {
            this.lastPointX = x;
            this.lastPointY = y;
            return;
        }

        internal void MoveTo(double x, double y)
        {
            GraphicPathItem graphicPathItem = new GraphicPathItem();
            graphicPathItem.ItemCommand = 1;
            graphicPathItem.Points = new double[] { x, y };
            this.AddItem(graphicPathItem);
            this.currentPointX = x;
            this.currentPointY = y;
            return;
        }

        /// <summary>
        /// Adds the current point, the stored last point and the offset, then clears the stored
        /// last point so it applies once. Example: current (10,20), last point (1,1) and offset
        /// (5,5) give MoveTo(16,26).
        /// </summary>
        internal void RelativeMoveTo(double ControlX, double ControlY)
        {
            double x;
            double y;
            this.GetCurrentPoint(out x, out y);
            this.MoveTo((this.lastPointX + x) + ControlX, (this.lastPointY + y) + ControlY);
            lastPointX = lastPointY = 0d;
            return;
        }

        internal void LineTo(double x, double y)
        {
            GraphicPathItem graphicPathItem = new GraphicPathItem();
            graphicPathItem.ItemCommand = 2;
            graphicPathItem.Points = new double[] { x, y };
            this.AddItem(graphicPathItem);
            this.currentPointX = x;
            this.currentPointY = y;
            return;
        }

        /// <summary>
        /// Offsets from the current point only; the stored last point is not used.
        /// </summary>
        internal void RelativeLineTo(double x, double y)
        {
            double x1;
            double y1;

            this.GetCurrentPoint(out x1, out y1);
            this.LineTo(x1 + x, y1 + y);
            return;
        }

        internal void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            GraphicPathItem graphicPathItem = new GraphicPathItem();
            graphicPathItem.ItemCommand = 3;
            graphicPathItem.Points = new double[] { x1, y1, x2, y2, x3, y3 };
            this.AddItem(graphicPathItem);
            this.currentPointX = x3;
            this.currentPointY = y3;
            return;
        }

        /// <summary>
        /// Each control point is relative to the one before it, not to the start. Example: current
        /// (0,0) with offsets (1,0), (1,0) and (1,0) gives CurveTo with points (1,0), (2,0) and
        /// (3,0).
        /// </summary>
        internal void RelativeCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            double currentPointX;
            double currentPointY;
            this.GetCurrentPoint(out currentPointX, out currentPointY);
            this.CurveTo(currentPointX + x1, currentPointY + y1, (currentPointX + x1) + x2, (currentPointY + y1) + y2, ((currentPointX + x1) + x2) + x3, ((currentPointY + y1) + y2) + y3);
            return;
        }

        /// <summary>
        /// Turns a quadratic Bézier with control (x2,y2) and end (x32,y32) into a cubic by placing
        /// each cubic control two thirds of the way from an end point toward the quadratic control.
        /// The start point comes from the tail item, not from the current point.
        /// </summary>
        internal void QuadCurveTo(double x2, double y2, double x32, double y32)
        {
            double item = 0;
            double item1 = 0;
            // Start is the tail's end point, indexes 0-1 for MoveTo or LineTo and 4-5 for a cubic;
            // after any other command it stays (0,0).
            if ((this.lastItem.ItemCommand == 1 || this.lastItem.ItemCommand == 2))
            {
                item = this.lastItem.Points[0]; item1 = this.lastItem.Points[1];
            }
            else
            {
                if (this.lastItem.ItemCommand == 3)
                {
                    item = this.lastItem.Points[4]; item1 = this.lastItem.Points[5];
                }
            }

            // Example: start (0,0), control (3,3) and end (6,0) give cubic controls (2,2) and
            // (4,2).
            double x1 = (item + 2 * x2) / 3;
            double y1 = (item1 + 2 * y2) / 3;
            double x21 = (x32 + 2 * x2) / 3;
            double y21 = (y32 + 2 * y2) / 3;
            this.CurveTo(x1, y1, x21, y21, x32, y32);
            return;
        }

        /// <summary>
        /// Changes the points in place, so every path sharing these items through Append sees
        /// the change too.
        /// </summary>
        internal void Transform(PdfMatrix matrix)
        {
            GraphicPathItem graphicPathItem = this.firstItem;
            while (graphicPathItem != null)
            {
                graphicPathItem.Transform(matrix);
                graphicPathItem = graphicPathItem.Next;
            }

            return;
        }

        /// <summary>
        /// Each item's text is followed by a space, including the last item's.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            GraphicPathItem graphicPathItem = this.firstItem;
            while (graphicPathItem != null)
            {
                sb.Append(graphicPathItem.ToString() + " ");
                graphicPathItem = graphicPathItem.Next;
            }

            return sb.ToString();
        }
    }
}
