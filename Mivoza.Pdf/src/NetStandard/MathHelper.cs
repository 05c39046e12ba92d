/*
 * Stand-alone numeric helpers with no shared state: a rounded product scaled by 1/255, a linear
 * interpolation with guards for flat ranges, and the axis-aligned bounding box of a point array.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class MathHelper
    {
        /// <summary>
        /// Computes value * factor / 255, rounded, with shifts instead of division; 255 * 255 gives
        /// 65153, then (65153 + 254) &gt;&gt; 8 = 255, and 128 * 128 gives (16512 + 64) &gt;&gt; 8
        /// = 64.
        /// </summary>
        internal static int MultiplyDivide255(int value, int factor)
        {
            int product = value * factor + 128;
            int result = (product + (product >> 8)) >> 8;

            return result;
        }

        internal static double Interpolate(double x, double x0, double x1, double y0, double y1)
        {
            // Equal x bounds would divide by zero, so y0 is returned instead.
            if (x0 == x1)
            {
                return y0;
            }

            if (y0 == y1)
            {
                return y0;
            }

            // Example: x = 5 between x0 = 0 and x1 = 10, with y from 0 to 100, gives 50.
            return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
        }

        internal static Mivoza.Pdf.Graphics.PdfVisualRectangle BoundingBox(Mivoza.Pdf.Graphics.PdfPoint[] points)
        {
            // Sentinel extremes: an empty array leaves them as they are, giving width and height
            // of -1999999998.
            double minX = 999999999;
            double maxX = -999999999;
            double minY = 999999999;
            double maxY = -999999999;

            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].X < minX)
                {
                    minX = points[i].X;
                }

                if (points[i].X > maxX)
                {
                    maxX = points[i].X;
                }

                if (points[i].Y < minY)
                {
                    minY = points[i].Y;
                }

                if (points[i].Y > maxY)
                {
                    maxY = points[i].Y;
                }
            }

            // The rectangle is built from the minimum corner plus the extents on each axis.
            var bounds = new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);

            return bounds;
        }
    }
}
