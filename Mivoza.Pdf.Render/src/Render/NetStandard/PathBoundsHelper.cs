/*
 * Computes an axis-aligned bounding box for a linked chain of path items, in the space a matrix
 * maps them to. Each coordinate pair an item carries is pushed through the matrix and folded into
 * a four-slot array ordered min X, min Y, max X, max Y, by a helper that widens the array in
 * place. A clip request also pulls the mapped user-space origin into the box. A stroke request
 * then pads each side by half the line width, scaled by the miter limit and by the matrix. The
 * graphics-state overload feeds the current transformation matrix, line width and miter limit into
 * the full overload.
 */
using System;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class PathBoundsHelper
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PathBoundsHelper()
        {
        }

        #region Internal Functions

        /// <summary>
        /// Never asks for clip handling, and gfxstate must be non-null because its members are read
        /// directly.
        /// </summary>
        internal static double[] GetBounds(GraphicPathItem item, PdfGraphicsState gfxstate, bool forStroke)
        {
            return GetBounds(item, gfxstate.CTM, gfxstate.LineWidth, gfxstate.MiterLimit, forStroke, false);
        }

        internal static double[] GetBounds(GraphicPathItem item, PdfMatrix matrix, double lineWidth, double miterLimit, bool forStroke, bool forClip)
        {

            // Stays all zeros when item is null, so a null chain yields the box (0,0)-(0,0) unless
            // the clip or stroke steps change it.
            double[] array = new double[4];
            PdfPoint p = new PdfPoint();

            // Seeds both corners with the first mapped point so the min and max comparisons start
            // from a real coordinate; the first item must therefore carry at least one x,y pair.
            if (item != null)
            {
                //first point
                p.X = item.Points[0];
                p.Y = item.Points[1];
                p = matrix.TransformPoint(p);
                array[0] = array[2] = p.X;
                array[1] = array[3] = p.Y;
            }

            if (forClip) // some additional logic to take into account clip region
            {
                p.X = 0;
                p.Y = 0;
                p = matrix.TransformPoint(p);
                array = IncludePoint(array, p);
            }

            // Walks the Next chain to its end; items with any other command, such as a close that
            // has no coordinates, add nothing to the box.
            while (item != null)
            {
                //check all segments
                switch (item.ItemCommand)
                {
                    case GraphicPathItem.CmdMoveTo:
                    case GraphicPathItem.CmdLineTo:
                        {
                            //single point
                            p.X = item.Points[0];
                            p.Y = item.Points[1];
                            p = matrix.TransformPoint(p);
                            array = IncludePoint(array, p);
                            break;
                        }
                    // A cubic contributes both control points and its end point, so the box
                    // encloses the control polygon and hence the curve, though it can be larger
                    // than the curve itself.
                    case GraphicPathItem.CmdCCurve:
                        {
                            //three points
                            p.X = item.Points[0];
                            p.Y = item.Points[1];
                            p = matrix.TransformPoint(p);
                            array = IncludePoint(array, p);
                            p.X = item.Points[2];
                            p.Y = item.Points[3];
                            p = matrix.TransformPoint(p);
                            array = IncludePoint(array, p);
                            p.X = item.Points[4];
                            p.Y = item.Points[5];
                            p = matrix.TransformPoint(p);
                            array = IncludePoint(array, p);
                            break;
                        }
                    // These two commands carry two coordinate pairs rather than three, so only the
                    // first four values are read.
                    case GraphicPathItem.CmdVCurve:
                    case GraphicPathItem.CmdYCurve:
                        {
                            //two points
                            p.X = item.Points[0];
                            p.Y = item.Points[1];
                            p = matrix.TransformPoint(p);
                            array = IncludePoint(array, p);
                            p.X = item.Points[2];
                            p.Y = item.Points[3];
                            p = matrix.TransformPoint(p);
                            array = IncludePoint(array, p);
                            break;
                        }
                }
                item = item.Next;
            }

            // Widens every side by half the stroke width times the miter limit, mapped to device
            // space, so that the line's outer edge and mitered corners are included. Example:
            // lineWidth 4 with miter limit 1 and an identity matrix moves each side out by 2.
            if (forStroke)
            {
                // Width is in user units, so it is scaled per axis by the matrix; the miter
                // limit bounds how far a mitered corner can reach from its vertex.
                double sr = (Math.Max(miterLimit, 1.0) * lineWidth) * 0.5;
                // Mapping the origin and the two unit vectors gives the matrix's linear part as
                // differences: ux - o and uy - o, with the translation cancelled out. A miter
                // limit below 1 counts as 1, so for a non-negative line width sr is never below
                // half of it.
                PdfPoint o = matrix.TransformPoint(new PdfPoint { X = 0, Y = 0 });
                PdfPoint ux = matrix.TransformPoint(new PdfPoint { X = 1, Y = 0 });
                PdfPoint uy = matrix.TransformPoint(new PdfPoint { X = 0, Y = 1 });
                // sx measures how far a unit step in user x or y moves device x, and sy does the
                // same for device y. Example: a matrix scaling x by 3 and y by 1, with lineWidth 1
                // and miterLimit 2, gives sr 1, sx 3 and sy 1.
                double sx = sr * Math.Sqrt((ux.X - o.X) * (ux.X - o.X) + (uy.X - o.X) * (uy.X - o.X));
                double sy = sr * Math.Sqrt((ux.Y - o.Y) * (ux.Y - o.Y) + (uy.Y - o.Y) * (uy.Y - o.Y));
                // Min sides move down and max sides move up, which relies on the array already
                // being ordered min then max, as the seeding and IncludePoint keep it.
                array[0] = array[0] - sx;
                array[1] = array[1] - sy;
                array[2] = array[2] + sx;
                array[3] = array[3] + sy;
            }

            return array;
        }

        /// <summary>
        /// Grows bbox in place to cover point and returns the same array, so reassigning the result
        /// at call sites keeps the same reference; a point already inside leaves it unchanged.
        /// </summary>
        private static double[] IncludePoint(double[] bbox, PdfPoint point)
        {
            if (point.X < bbox[0])
                bbox[0] = point.X;

            if (point.Y < bbox[1])
                bbox[1] = point.Y;

            if (point.X > bbox[2])
                bbox[2] = point.X;

            if (point.Y > bbox[3])
                bbox[3] = point.Y;

            return bbox;
        }

        #endregion
    }
}
