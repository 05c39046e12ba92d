using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Path rasterizer front end: flattens a path (or the outline of its stroke) into device-space
	/// edges on a sub-pixel grid of 17 columns by 15 rows per pixel (17 x 15 = 255 samples, one
	/// coverage byte) and steps them row by row for ScanlineFiller's scanline filler.
	/// Usage: BeginPath (clip), then AddFill / AddStroke / AddDashedStroke /
	/// AddContextStroke / AddContextDashedStroke, then EndPath, then the filler.
	/// </summary>
	internal class Rasterizer
	{
		private const int SubX = 17;

		private const int SubY = 15;

		private const int Denominator = 1 << 20;

		/// <summary>
		/// Sub-pixel bounds of all edges (X in 1/17, Y in 1/15 of a pixel).
		/// </summary>
		internal BoundingBox subPixelBounds;

		/// <summary>
		/// All edges, sorted by their first sub-pixel row after EndPath.
		/// </summary>
		internal List<RasterEdge> edges;

		/// <summary>
		/// Edges crossing the current row, sorted by x.
		/// </summary>
		internal List<RasterEdge> activeEdges;

		private BoundingBox clipBounds;

		private BoundingBox pixelBounds;

		private bool isRectangle;

		private int verticalEdges;

		private int slopedEdges;

		internal Rasterizer()
		{
			this.edges = new List<RasterEdge>();
			this.activeEdges = new List<RasterEdge>();
			this.subPixelBounds = new BoundingBox(0, 0, 0, 0);
			this.pixelBounds = new BoundingBox(0, 0, 0, 0);
			this.clipBounds = new BoundingBox(0, 0, 0, 0);
		}

		/// <summary>
		/// Pixel bounds of the edges, valid after EndPath; empty (all zero) for an empty path.
		/// </summary>
		internal BoundingBox PixelBounds
		{
			get { return this.pixelBounds; }
		}

		/// <summary>
		/// True when the path is one axis-aligned rectangle, so clipping to its pixel bounds (or
		/// filling them fully) gives the same result as scan conversion.
		/// </summary>
		internal bool IsRectangle
		{
			get { return this.isRectangle; }
		}

		/// <summary>
		/// Starts a new path; rows outside clip are never produced.
		/// </summary>
		internal void BeginPath(BoundingBox clip)
		{
			this.clipBounds = new BoundingBox(clip.X1, clip.Y1, clip.X2, clip.Y2);
			this.edges.Clear();
			this.activeEdges.Clear();
			this.subPixelBounds = new BoundingBox(0, 0, 0, 0);
			this.pixelBounds = new BoundingBox(0, 0, 0, 0);
			this.isRectangle = false;
			this.verticalEdges = 0;
			this.slopedEdges = 0;
		}

		/// <summary>
		/// Adds the path's outline for filling; open subpaths are closed.
		/// </summary>
		internal void AddFill(GraphicPathItem start, PdfMatrix matrix, double flatness)
		{
			double tolerance = DeviceTolerance(matrix, flatness);
			foreach (List<double> polygon in Flatten(start, matrix, tolerance))
			{
				this.AddPolygon(polygon);
			}
		}

		/// <summary>
		/// Adds the outline of a solid stroke drawn with the graphics state's caps and joins.
		/// </summary>
		internal void AddStroke(GraphicPathItem start, PdfGraphicsState gs, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, gs.LineCap, gs.LineJoin, gs.MiterLimit, null, 0);
		}

		/// <summary>
		/// Adds the outline of a dashed stroke drawn with the graphics state's dash pattern.
		/// </summary>
		internal void AddDashedStroke(GraphicPathItem start, PdfGraphicsState gs, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, gs.LineCap, gs.LineJoin, gs.MiterLimit, gs.DashPattern, gs.DashPhase);
		}

		/// <summary>
		/// Adds the outline of a solid stroke described by a stroke context.
		/// </summary>
		internal void AddContextStroke(GraphicPathItem start, StrokeContext strokeCtx, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, strokeCtx.LineCap, strokeCtx.LineJoin, strokeCtx.MiterLimit, null, 0);
		}

		/// <summary>
		/// Adds the outline of a dashed stroke described by a stroke context.
		/// </summary>
		internal void AddContextDashedStroke(GraphicPathItem start, StrokeContext strokeCtx, PdfMatrix matrix, double flatness, double lineWidth)
		{
			this.Stroke(start, matrix, flatness, lineWidth, strokeCtx.LineCap, strokeCtx.LineJoin, strokeCtx.MiterLimit, strokeCtx.DashPattern, strokeCtx.DashPhase);
		}

		/// <summary>
		/// Ends the path: sorts the edges by first row and works out the bounds.
		/// </summary>
		internal void EndPath()
		{
			this.edges.Sort((a, b) => a.firstRow.CompareTo(b.firstRow));
			this.activeEdges.Clear();

			if (this.edges.Count == 0)
			{
				this.subPixelBounds = new BoundingBox(0, 0, 0, 0);
				this.pixelBounds = new BoundingBox(0, 0, 0, 0);
				this.isRectangle = false;
				return;
			}

			int x1 = int.MaxValue, y1 = int.MaxValue, x2 = int.MinValue, y2 = int.MinValue;
			foreach (RasterEdge edge in this.edges)
			{
				x1 = Math.Min(x1, Math.Min(edge.minX, edge.maxX));
				x2 = Math.Max(x2, Math.Max(edge.minX, edge.maxX));
				y1 = Math.Min(y1, edge.firstRow);
				y2 = Math.Max(y2, edge.endRow);
			}

			this.subPixelBounds = new BoundingBox(x1, y1, x2, y2);
			this.pixelBounds = new BoundingBox(FloorDiv(x1, SubX), FloorDiv(y1, SubY), FloorDiv(x2, SubX) + 1, FloorDiv(y2 - 1, SubY) + 1);
			this.isRectangle = this.slopedEdges == 0 && this.verticalEdges == 2;
		}

		/// <summary>
		/// Moves to sub-pixel row y: edges ending at or above it leave the active list, edges
		/// starting at it join, and the active list is kept sorted by x.
		/// </summary>
		internal void MoveToRow(int y, ref int edgeIndex)
		{
			for (int i = this.activeEdges.Count - 1; i >= 0; i--)
			{
				if (this.activeEdges[i].endRow <= y)
				{
					this.activeEdges.RemoveAt(i);
				}
			}

			while (edgeIndex < this.edges.Count && this.edges[edgeIndex].firstRow <= y)
			{
				RasterEdge edge = this.edges[edgeIndex++];
				if (edge.endRow > y)
				{
					this.activeEdges.Add(edge);
				}
			}

			// Insertion sort: the order changes little from one row to the next.
			for (int i = 1; i < this.activeEdges.Count; i++)
			{
				RasterEdge edge = this.activeEdges[i];
				int j = i - 1;
				while (j >= 0 && this.activeEdges[j].x > edge.x)
				{
					this.activeEdges[j + 1] = this.activeEdges[j];
					j--;
				}
				this.activeEdges[j + 1] = edge;
			}
		}

		/// <summary>
		/// Steps every active edge down one sub-pixel row.
		/// </summary>
		internal void StepRow()
		{
			for (int i = 0; i < this.activeEdges.Count; i++)
			{
				RasterEdge edge = this.activeEdges[i];
				edge.x += edge.step;
				edge.xFraction += edge.stepFraction;
				if (edge.xFraction >= Denominator)
				{
					edge.x++;
					edge.xFraction -= Denominator;
				}
				// Rounding of the step never carries x past the edge's own span.
				if (edge.x < edge.minX)
				{
					edge.x = edge.minX;
				}
				else if (edge.x > edge.maxX)
				{
					edge.x = edge.maxX;
				}
			}
		}

		private static int FloorDiv(int a, int b)
		{
			return a < 0 ? (a - b + 1) / b : a / b;
		}

		private static double DeviceTolerance(PdfMatrix matrix, double flatness)
		{
			double tolerance = flatness * MatrixHelper.GetScale(matrix);
			if (!(tolerance > 0.01))
			{
				tolerance = 0.3;
			}
			return tolerance;
		}

		/// <summary>
		/// Turns the path into device-space polylines, one per subpath. Curves are split into
		/// enough segments to stay within tolerance.
		/// </summary>
		private static List<List<double>> Flatten(GraphicPathItem start, PdfMatrix m, double tolerance)
		{
			List<List<double>> result = new List<List<double>>();
			List<double> current = null;
			double cx = 0, cy = 0, sx = 0, sy = 0;

			for (GraphicPathItem item = start; item != null; item = item.Next)
			{
				double[] p = item.Points;
				switch (item.ItemCommand & GraphicPathItem.CmdMask)
				{
					case GraphicPathItem.CmdMoveTo:
						cx = sx = p[0];
						cy = sy = p[1];
						current = new List<double>();
						result.Add(current);
						AddPoint(current, m, cx, cy);
						break;
					case GraphicPathItem.CmdLineTo:
						if (current == null)
						{
							current = new List<double>();
							result.Add(current);
							AddPoint(current, m, cx, cy);
						}
						cx = p[0];
						cy = p[1];
						AddPoint(current, m, cx, cy);
						break;
					case GraphicPathItem.CmdCCurve:
					case GraphicPathItem.CmdVCurve:
					case GraphicPathItem.CmdYCurve:
						if (current == null)
						{
							current = new List<double>();
							result.Add(current);
							AddPoint(current, m, cx, cy);
						}
						double x1, y1, x2, y2, x3, y3;
						int command = item.ItemCommand & GraphicPathItem.CmdMask;
						if (command == GraphicPathItem.CmdCCurve)
						{
							x1 = p[0]; y1 = p[1]; x2 = p[2]; y2 = p[3]; x3 = p[4]; y3 = p[5];
						}
						else if (command == GraphicPathItem.CmdVCurve)
						{
							// v: the first control point is the current point.
							x1 = cx; y1 = cy; x2 = p[0]; y2 = p[1]; x3 = p[2]; y3 = p[3];
						}
						else
						{
							// y: the second control point is the end point.
							x1 = p[0]; y1 = p[1]; x2 = p[2]; y2 = p[3]; x3 = p[2]; y3 = p[3];
						}
						AddCurve(current, m, tolerance, cx, cy, x1, y1, x2, y2, x3, y3);
						cx = x3;
						cy = y3;
						break;
					case GraphicPathItem.CmdClose:
						if (current != null && current.Count >= 2)
						{
							// A closed subpath ends on its start point; a following segment starts
							// a new polyline there.
							AddPoint(current, m, sx, sy);
							current.Add(double.NaN);
							current = null;
						}
						cx = sx;
						cy = sy;
						break;
				}
			}

			return result;
		}

		private static void AddPoint(List<double> polyline, PdfMatrix m, double x, double y)
		{
			polyline.Add(m.M11 * x + m.M21 * y + m.TX);
			polyline.Add(m.M12 * x + m.M22 * y + m.TY);
		}

		private static void AddCurve(List<double> polyline, PdfMatrix m, double tolerance, double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			double[] p = new double[] { x0, y0, x1, y1, x2, y2, x3, y3 };
			m.TransformPoints(p);
			double ddx = Math.Max(Math.Abs(p[0] - 2 * p[2] + p[4]), Math.Abs(p[2] - 2 * p[4] + p[6]));
			double ddy = Math.Max(Math.Abs(p[1] - 2 * p[3] + p[5]), Math.Abs(p[3] - 2 * p[5] + p[7]));
			double dd = Math.Sqrt(ddx * ddx + ddy * ddy);
			int n = (int)Math.Ceiling(Math.Sqrt(0.75 * dd / tolerance));
			if (n < 1) n = 1;
			if (n > 256) n = 256;
			for (int i = 1; i <= n; i++)
			{
				double t = (double)i / n;
				double u = 1 - t;
				double a = u * u * u, b = 3 * u * u * t, c = 3 * u * t * t, d = t * t * t;
				polyline.Add(a * p[0] + b * p[2] + c * p[4] + d * p[6]);
				polyline.Add(a * p[1] + b * p[3] + c * p[5] + d * p[7]);
			}
		}

		/// <summary>
		/// Adds a closed polygon (device coordinates, x/y pairs; NaN marks a closed polyline).
		/// </summary>
		private void AddPolygon(List<double> polygon)
		{
			int count = polygon.Count;
			if (count > 0 && double.IsNaN(polygon[count - 1]))
			{
				count--;
			}
			if (count < 4)
			{
				return;
			}
			for (int i = 0; i + 1 < count; i += 2)
			{
				int j = (i + 2) % count;
				this.AddEdge(polygon[i], polygon[i + 1], polygon[j], polygon[j + 1]);
			}
		}

		private void AddPolygon(double[] polygon)
		{
			for (int i = 0; i + 1 < polygon.Length; i += 2)
			{
				int j = (i + 2) % polygon.Length;
				this.AddEdge(polygon[i], polygon[i + 1], polygon[j], polygon[j + 1]);
			}
		}

		/// <summary>
		/// Adds one edge, in device pixels, as a sub-pixel DDA record: rows firstRow up to (not
		/// including) endRow, x stepped by step plus
		/// stepFraction / 2^20 per row (xFraction holds the fraction); minX and
		/// maxX bound x, direction is +1 for a downward edge and -1 for an upward one.
		/// </summary>
		private void AddEdge(double x0, double y0, double x1, double y1)
		{
			if (double.IsNaN(x0) || double.IsNaN(y0) || double.IsNaN(x1) || double.IsNaN(y1))
			{
				return;
			}

			double fx0 = x0 * SubX, fy0 = y0 * SubY, fx1 = x1 * SubX, fy1 = y1 * SubY;
			int direction = 1;
			if (fy0 > fy1)
			{
				double t = fx0; fx0 = fx1; fx1 = t;
				t = fy0; fy0 = fy1; fy1 = t;
				direction = -1;
			}

			// Sub-pixel rows are sampled at their centres.
			int rowStart = (int)Math.Ceiling(fy0 - 0.5);
			int rowEnd = (int)Math.Ceiling(fy1 - 0.5);
			if (rowEnd <= rowStart)
			{
				return;
			}

			if (Math.Abs(x0 - x1) < 1e-9)
			{
				this.verticalEdges++;
			}
			else
			{
				this.slopedEdges++;
			}

			// Rows outside the clip are never drawn, so the edge is cut to the clip rows.
			int clipRowStart = this.clipBounds.Y1 * SubY;
			int clipRowEnd = this.clipBounds.Y2 * SubY;
			int firstRow = Math.Max(rowStart, clipRowStart);
			int lastRow = Math.Min(rowEnd, clipRowEnd);
			if (lastRow <= firstRow)
			{
				return;
			}

			double slope = (fx1 - fx0) / (fy1 - fy0);
			double xAtFirst = fx0 + (firstRow + 0.5 - fy0) * slope;
			double xAtLast = fx0 + (lastRow - 0.5 - fy0) * slope;

			// Fixed-point stepping (20 fraction bits) keeps the stepping integer only and the drift
			// far below one sub-pixel.
			long stepFixed = (long)Math.Round(slope * Denominator);

			RasterEdge edge = new RasterEdge();
			edge.firstRow = firstRow;
			edge.endRow = lastRow;
			edge.direction = direction;
			edge.x = (int)Math.Floor(xAtFirst);
			edge.xFraction = (int)Math.Floor((xAtFirst - Math.Floor(xAtFirst)) * Denominator);
			edge.step = (int)FloorDivLong(stepFixed, Denominator);
			edge.stepFraction = (int)(stepFixed - (long)edge.step * Denominator);
			edge.minX = (int)Math.Floor(Math.Min(xAtFirst, xAtLast));
			edge.maxX = (int)Math.Ceiling(Math.Max(xAtFirst, xAtLast));
			this.edges.Add(edge);
		}

		private static long FloorDivLong(long a, long b)
		{
			return a < 0 ? (a - b + 1) / b : a / b;
		}

		/// <summary>
		/// Builds the outline of a stroke: one quadrilateral per segment, join and cap pieces, all
		/// wound the same way so that the nonzero fill gives their union.
		/// </summary>
		private void Stroke(GraphicPathItem start, PdfMatrix matrix, double flatness, double lineWidth, PdfLineCap cap, PdfLineJoin join, double miterLimit, double[] dashPattern, double dashPhase)
		{
			double scale = MatrixHelper.GetScale(matrix);
			double halfWidth = lineWidth * scale / 2;
			if (halfWidth < 0.5)
			{
				halfWidth = 0.5;
			}
			double tolerance = DeviceTolerance(matrix, flatness);

			foreach (List<double> polyline in Flatten(start, matrix, tolerance))
			{
				bool closed = polyline.Count > 0 && double.IsNaN(polyline[polyline.Count - 1]);
				List<double> points = RemoveDuplicates(polyline);
				if (points.Count == 2)
				{
					// A zero-length subpath shows only its caps (round or square dot).
					if (cap != PdfLineCap.Flat)
					{
						this.AddCap(points[0], points[1], 1, 0, halfWidth, cap);
						this.AddCap(points[0], points[1], -1, 0, halfWidth, cap);
					}
					continue;
				}
				if (points.Count < 4)
				{
					continue;
				}

				if (dashPattern != null && dashPattern.Length > 0)
				{
					foreach (List<double> dash in Dash(points, closed, dashPattern, dashPhase * scale, scale))
					{
						this.StrokePolyline(dash, false, halfWidth, cap, join, miterLimit);
					}
				}
				else
				{
					this.StrokePolyline(points, closed, halfWidth, cap, join, miterLimit);
				}
			}
		}

		private static List<double> RemoveDuplicates(List<double> polyline)
		{
			List<double> points = new List<double>();
			for (int i = 0; i + 1 < polyline.Count; i += 2)
			{
				if (double.IsNaN(polyline[i]))
				{
					break;
				}
				int n = points.Count;
				if (n >= 2 && Math.Abs(points[n - 2] - polyline[i]) < 1e-9 && Math.Abs(points[n - 1] - polyline[i + 1]) < 1e-9)
				{
					continue;
				}
				points.Add(polyline[i]);
				points.Add(polyline[i + 1]);
			}
			return points;
		}

		private static List<List<double>> Dash(List<double> points, bool closed, double[] pattern, double phase, double scale)
		{
			List<List<double>> dashes = new List<List<double>>();
			double total = 0;
			foreach (double d in pattern)
			{
				total += Math.Abs(d);
			}
			if (total <= 0)
			{
				dashes.Add(points);
				return dashes;
			}

			List<double> path = new List<double>(points);
			if (closed)
			{
				path.Add(points[0]);
				path.Add(points[1]);
			}

			int index = 0;
			bool on = true;
			double remaining = Math.Abs(pattern[0]) * scale;
			phase = phase % (total * scale * (pattern.Length % 2 == 1 ? 2 : 1));
			while (phase > 0)
			{
				if (phase >= remaining)
				{
					phase -= remaining;
					index = (index + 1) % pattern.Length;
					on = !on;
					remaining = Math.Abs(pattern[index]) * scale;
				}
				else
				{
					remaining -= phase;
					phase = 0;
				}
			}

			List<double> current = on ? new List<double> { path[0], path[1] } : null;
			for (int i = 2; i + 1 < path.Count; i += 2)
			{
				double x0 = path[i - 2], y0 = path[i - 1], x1 = path[i], y1 = path[i + 1];
				double length = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
				double done = 0;
				while (length - done > remaining)
				{
					done += remaining;
					double x = x0 + (x1 - x0) * done / length, y = y0 + (y1 - y0) * done / length;
					if (on)
					{
						current.Add(x);
						current.Add(y);
						dashes.Add(current);
						current = null;
					}
					else
					{
						current = new List<double> { x, y };
					}
					on = !on;
					index = (index + 1) % pattern.Length;
					remaining = Math.Abs(pattern[index]) * scale;
				}
				remaining -= length - done;
				if (on)
				{
					current.Add(x1);
					current.Add(y1);
				}
			}
			if (on && current != null && current.Count >= 4)
			{
				dashes.Add(current);
			}
			return dashes;
		}

		private void StrokePolyline(List<double> p, bool closed, double hw, PdfLineCap cap, PdfLineJoin join, double miterLimit)
		{
			int n = p.Count / 2;
			if (closed && n > 2 && Math.Abs(p[0] - p[2 * n - 2]) < 1e-9 && Math.Abs(p[1] - p[2 * n - 1]) < 1e-9)
			{
				n--;
			}
			int segments = closed ? n : n - 1;
			for (int i = 0; i < segments; i++)
			{
				int j = (i + 1) % n;
				double x0 = p[2 * i], y0 = p[2 * i + 1], x1 = p[2 * j], y1 = p[2 * j + 1];
				double dx = x1 - x0, dy = y1 - y0;
				double length = Math.Sqrt(dx * dx + dy * dy);
				if (length < 1e-12)
				{
					continue;
				}
				double nx = -dy / length * hw, ny = dx / length * hw;
				this.AddOriented(new double[] { x0 + nx, y0 + ny, x1 + nx, y1 + ny, x1 - nx, y1 - ny, x0 - nx, y0 - ny });
			}

			// Joins at the inner vertices (and at the start of a closed polyline).
			for (int i = closed ? 0 : 1; i < (closed ? n : n - 1); i++)
			{
				int prev = (i - 1 + n) % n, next = (i + 1) % n;
				this.AddJoin(p[2 * prev], p[2 * prev + 1], p[2 * i], p[2 * i + 1], p[2 * next], p[2 * next + 1], hw, join, miterLimit);
			}

			if (!closed)
			{
				double sdx = p[0] - p[2], sdy = p[1] - p[3];
				this.AddCap(p[0], p[1], sdx, sdy, hw, cap);
				double edx = p[2 * n - 2] - p[2 * n - 4], edy = p[2 * n - 1] - p[2 * n - 3];
				this.AddCap(p[2 * n - 2], p[2 * n - 1], edx, edy, hw, cap);
			}
		}

		private void AddJoin(double xa, double ya, double x, double y, double xb, double yb, double hw, PdfLineJoin join, double miterLimit)
		{
			double d1x = x - xa, d1y = y - ya, d2x = xb - x, d2y = yb - y;
			double l1 = Math.Sqrt(d1x * d1x + d1y * d1y), l2 = Math.Sqrt(d2x * d2x + d2y * d2y);
			if (l1 < 1e-12 || l2 < 1e-12)
			{
				return;
			}
			d1x /= l1; d1y /= l1; d2x /= l2; d2y /= l2;
			double cross = d1x * d2y - d1y * d2x;
			if (Math.Abs(cross) < 1e-9 && d1x * d2x + d1y * d2y > 0)
			{
				return;
			}

			if (join == PdfLineJoin.Round)
			{
				this.AddOriented(Circle(x, y, hw));
				return;
			}

			// The outer side of the turn is opposite to the turning direction.
			double side = cross > 0 ? -1 : 1;
			double n1x = -d1y * hw * side, n1y = d1x * hw * side;
			double n2x = -d2y * hw * side, n2y = d2x * hw * side;

			double cosTheta = -(d1x * d2x + d1y * d2y);
			double miterRatio = Math.Sqrt(2 / Math.Max(1e-12, 1 - cosTheta));
			if (join == PdfLineJoin.Miter && miterRatio <= miterLimit)
			{
				double mx = n1x + n2x, my = n1y + n2y;
				double ml = Math.Sqrt(mx * mx + my * my);
				if (ml > 1e-12)
				{
					double reach = hw * miterRatio;
					this.AddOriented(new double[] { x, y, x + n1x, y + n1y, x + mx / ml * reach, y + my / ml * reach, x + n2x, y + n2y });
					return;
				}
			}

			this.AddOriented(new double[] { x, y, x + n1x, y + n1y, x + n2x, y + n2y });
		}

		/// <summary>
		/// Adds the cap at an end point; (dx, dy) points away from the line.
		/// </summary>
		private void AddCap(double x, double y, double dx, double dy, double hw, PdfLineCap cap)
		{
			if (cap == PdfLineCap.Round)
			{
				this.AddOriented(Circle(x, y, hw));
				return;
			}
			if (cap != PdfLineCap.Square)
			{
				return;
			}
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length < 1e-12)
			{
				return;
			}
			double ux = dx / length * hw, uy = dy / length * hw;
			double nx = -uy, ny = ux;
			this.AddOriented(new double[] { x + nx, y + ny, x + nx + ux, y + ny + uy, x - nx + ux, y - ny + uy, x - nx, y - ny });
		}

		private static double[] Circle(double x, double y, double r)
		{
			int n = Math.Max(8, Math.Min(64, (int)Math.Ceiling(r * 2)));
			double[] points = new double[2 * n];
			for (int i = 0; i < n; i++)
			{
				double a = 2 * Math.PI * i / n;
				points[2 * i] = x + r * Math.Cos(a);
				points[2 * i + 1] = y + r * Math.Sin(a);
			}
			return points;
		}

		/// <summary>
		/// Adds a stroke piece with positive orientation, so all pieces add up under nonzero.
		/// </summary>
		private void AddOriented(double[] polygon)
		{
			double area = 0;
			int n = polygon.Length / 2;
			for (int i = 0; i < n; i++)
			{
				int j = (i + 1) % n;
				area += polygon[2 * i] * polygon[2 * j + 1] - polygon[2 * j] * polygon[2 * i + 1];
			}
			if (area < 0)
			{
				double[] reversed = new double[polygon.Length];
				for (int i = 0; i < n; i++)
				{
					reversed[2 * i] = polygon[2 * (n - 1 - i)];
					reversed[2 * i + 1] = polygon[2 * (n - 1 - i) + 1];
				}
				polygon = reversed;
			}
			this.AddPolygon(polygon);
		}
	}
}
