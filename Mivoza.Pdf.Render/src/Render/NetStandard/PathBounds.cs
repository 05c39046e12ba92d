using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Device-space bounds of a path for fill or stroke, used to size groups, pattern areas and
	/// the painted region of a page.
	/// </summary>
	internal class PathBounds
	{
		PathBounds() { }

		/// <summary>
		/// Returns x1, y1, x2, y2 of the path under matrix. For a stroke the box grows by half the
		/// line width (times the miter limit, the farthest a miter join can reach). With
		/// controlPointsOnly the curve control points are taken as they are (a box that may be
		/// larger than the curve); otherwise curves are followed exactly enough for a tight box.
		/// </summary>
		internal static double[] GetBounds(GraphicPathItem start, PdfMatrix matrix, double lineWidth, double miterLimit, bool isStroke, bool controlPointsOnly)
		{
			double x1 = double.MaxValue, y1 = double.MaxValue, x2 = double.MinValue, y2 = double.MinValue;
			double cx = 0, cy = 0;

			for (GraphicPathItem item = start; item != null; item = item.Next)
			{
				double[] points = item.Points;
				int command = item.ItemCommand & GraphicPathItem.CmdMask;
				if (!controlPointsOnly && (command == GraphicPathItem.CmdCCurve || command == GraphicPathItem.CmdVCurve || command == GraphicPathItem.CmdYCurve))
				{
					double[] c;
					if (command == GraphicPathItem.CmdCCurve)
						c = new double[] { cx, cy, points[0], points[1], points[2], points[3], points[4], points[5] };
					else if (command == GraphicPathItem.CmdVCurve)
						c = new double[] { cx, cy, cx, cy, points[0], points[1], points[2], points[3] };
					else
						c = new double[] { cx, cy, points[0], points[1], points[2], points[3], points[2], points[3] };
					for (int i = 0; i <= 32; i++)
					{
						double t = i / 32.0, u = 1 - t;
						double x = u * u * u * c[0] + 3 * u * u * t * c[2] + 3 * u * t * t * c[4] + t * t * t * c[6];
						double y = u * u * u * c[1] + 3 * u * u * t * c[3] + 3 * u * t * t * c[5] + t * t * t * c[7];
						Include(matrix, x, y, ref x1, ref y1, ref x2, ref y2);
					}
				}
				else
				{
					for (int i = 0; i + 1 < points.Length; i += 2)
					{
						Include(matrix, points[i], points[i + 1], ref x1, ref y1, ref x2, ref y2);
					}
				}

				if (points.Length >= 2)
				{
					cx = points[points.Length - 2];
					cy = points[points.Length - 1];
				}
			}

			if (x1 > x2)
			{
				return new double[] { 0, 0, 0, 0 };
			}

			if (isStroke)
			{
				double grow = lineWidth / 2 * MatrixHelper.GetScale(matrix) * Math.Max(1, miterLimit);
				// Hairlines still cover one device pixel.
				if (grow < 1)
				{
					grow = 1;
				}
				x1 -= grow;
				y1 -= grow;
				x2 += grow;
				y2 += grow;
			}

			return new double[] { x1, y1, x2, y2 };
		}

		private static void Include(PdfMatrix m, double x, double y, ref double x1, ref double y1, ref double x2, ref double y2)
		{
			double tx = m.M11 * x + m.M21 * y + m.TX;
			double ty = m.M12 * x + m.M22 * y + m.TY;
			if (tx < x1) x1 = tx;
			if (tx > x2) x2 = tx;
			if (ty < y1) y1 = ty;
			if (ty > y2) y2 = ty;
		}
	}
}
