using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class ContentStreamWriter
	{
		/// <summary>
		/// Rotates the point (x, y) about the centre (centerX,
		/// centerY) by angle degrees and returns the result through the out
		/// parameters. The y axis points down, so the angle is measured with y negated. For
		/// example, centre (0,0), point (10,0) and 90 degrees give (0,-10).
		/// </summary>
		internal static void RotatePoint(double centerX, double centerY, double x, double y, double angle, out double rotatedX, out double rotatedY)
		{
			// The out values are assigned first because C# requires every out parameter to be set
			// before the method returns.
			rotatedX = x;

			rotatedY = y;

			// Distance from the centre. It stays the same under rotation, so only the angle
			// changes.
			double radius = System.Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));

			// Atan2 takes (centreY - pointY) so that the angle is counted upward on a page whose y
			// grows downward. The angle is converted to degrees so the caller's angle can be added
			// to it directly.
			double pointAngle = System.Math.Atan2(centerY - y, x - centerX) * 180d / System.Math.PI;

			pointAngle += angle;

			rotatedX = centerX + radius * System.Math.Cos(pointAngle * System.Math.PI / 180d);

			// The sine term is subtracted to map the y-up angle back into y-down coordinates.
			rotatedY = centerY - radius * System.Math.Sin(pointAngle * System.Math.PI / 180d);
		}

		internal static double MatrixExpansion(double[] matrixValues)
		{
			PdfMatrix matrix = new PdfMatrix(matrixValues);

			return matrix.Expansion;
		}

		/// <summary>
		/// Builds a six-value matrix for a rotation of 0, 90, 180 or 270 degrees, using elements 0
		/// to 3 of box as translation terms. Any other angle leaves the result null, so
		/// callers must handle a null return.
		/// </summary>
		internal static double[] PageRotationMatrix(double[] box, int rotation)
		{
			double[] matrix = null;

			switch (rotation)
			{
				case 0:
					matrix = new double[] { 1, 0, 0, 1, - box[0], - box[1] };
					break;

				case 90:
					matrix = new double[] { 0, 1, -1, 0, box[3], - box[0] };
					break;

				case 180:
					matrix = new double[] { -1, 0, 0, -1, box[2], box[3] };
					break;

				case 270:
					matrix = new double[] { 0, -1, 1, 0, - box[1], box[2] };
					break;
			}

			return matrix;
		}

		/// <summary>
		/// True only if every point lies inside the rectangle. An empty point array gives true.
		/// </summary>
		internal static bool ContainsAllPoints(PdfStandardRectangle rectangle, PdfPoint[] points)
		{
			bool result = true;

			for (int i = 0; i < points.Length; i++)
			{
				result = result && rectangle.IsPointInRectangle(points[i]);
			}

			return result;
		}

		internal static bool IntersectsPolygon(PdfStandardRectangle rectangle, PdfPoint[] points)
		{
			return ClipPolygonToRectangle(new PdfPoint[] { rectangle.LL, rectangle.UR }, points).Length > 0;
		}

		/// <summary>
		/// Clips the polygon polygon to the rectangle whose opposite corners are
		/// bounds[0] (lower bound) and bounds[1] (upper bound). It clips against one
		/// edge at a time, and each pass feeds its output to the next. bounds needs at least
		/// two points. A polygon entirely outside the rectangle comes back empty.
		/// </summary>
		internal static PdfPoint[] ClipPolygonToRectangle(PdfPoint[] bounds, PdfPoint[] polygon)
		{
			//Split using horizontal rectangle line
			List<PdfPoint> clipped = ClipToMaxY(bounds[1].Y, new List<PdfPoint>(polygon));

			//Split using vertical rectangle line
			clipped = ClipToMaxX(bounds[1].X, clipped);

			//Split using horizontal rectangle line
			clipped = ClipToMinY(bounds[0].Y, clipped);

			//Split using vertical rectangle line
			clipped = ClipToMinX(bounds[0].X, clipped);

			return clipped.ToArray();
		}

		/// <summary>
		/// Keeps the part of the polygon with Y &lt;= the line. Consecutive points are edges, and
		/// the last point wraps to the first to close the polygon.
		/// </summary>
		private static List<PdfPoint> ClipToMaxY(double line, List<PdfPoint> polygon)
		{
			//Clip polygon over horizontal line
			List<PdfPoint> clipped = new List<PdfPoint>();

			for (int i = 0; i < polygon.Count; i++)
			{
				PdfPoint point = polygon[i];
				PdfPoint nextPoint = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];

				// A vertex lying exactly on the line counts as inside and is kept.
				if (point.Y <= line)
				{
					clipped.Add(point);
				}

				// The crossing test is strict on both sides, so an edge that only touches the line
				// adds no extra intersection point.
				if (point.Y < line && nextPoint.Y > line || point.Y > line && nextPoint.Y < line)
				{
					// A vertical edge has no finite slope. Its crossing point is taken directly so
					// that IntersectHorizontal is never asked to divide by an infinite slope.
					if (point.X == nextPoint.X)
					{
						clipped.Add(new PdfPoint(point.X, line));
					}
					else
					{
						PdfPoint crossing = IntersectHorizontal(line, point, nextPoint);

						clipped.Add(crossing);
					}
				}
			}

			return clipped;
		}

		/// <summary>
		/// Keeps the part of the polygon with X &lt;= the line. This is the vertical counterpart of
		/// ClipToMaxY.
		/// </summary>
		private static List<PdfPoint> ClipToMaxX(double line, List<PdfPoint> polygon)
		{
			//Clip polygon over vertical line
			List<PdfPoint> clipped = new List<PdfPoint>();

			for (int i = 0; i < polygon.Count; i++)
			{
				PdfPoint point = polygon[i];
				PdfPoint nextPoint = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];

				if (point.X <= line)
				{
					clipped.Add(point);
				}

				if ((point.X < line && nextPoint.X > line) || (point.X > line && nextPoint.X < line))
				{
					// A horizontal edge crosses at its own Y, so the slope calculation is skipped
					// for it.
					if (point.Y == nextPoint.Y)
					{
						clipped.Add(new PdfPoint(line, point.Y));
					}
					else
					{
						PdfPoint crossing = IntersectVertical(line, point, nextPoint);

						clipped.Add(crossing);
					}
				}
			}

			return clipped;
		}

		/// <summary>
		/// Keeps the part of the polygon with Y &gt;= the line, for the opposite rectangle edge.
		/// </summary>
		private static List<PdfPoint> ClipToMinY(double line, List<PdfPoint> polygon)
		{
			//Clip polygon over horizontal line
			List<PdfPoint> clipped = new List<PdfPoint>();

			for (int i = 0; i < polygon.Count; i++)
			{
				PdfPoint point = polygon[i];
				PdfPoint nextPoint = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];

				if (point.Y >= line)
				{
					clipped.Add(point);
				}

				if (point.Y > line && nextPoint.Y < line || point.Y < line && nextPoint.Y > line)
				{
					if (point.X == nextPoint.X)
					{
						clipped.Add(new PdfPoint(point.X, line));
					}
					else
					{

						PdfPoint crossing = IntersectHorizontal(line, point, nextPoint);

						clipped.Add(crossing);
					}
				}
			}

			return clipped;
		}

		/// <summary>
		/// Keeps the part of the polygon with X &gt;= the line.
		/// </summary>
		private static List<PdfPoint> ClipToMinX(double line, List<PdfPoint> polygon)
		{
			//Clip polygon over vertical line
			List<PdfPoint> clipped = new List<PdfPoint>();

			for (int i = 0; i < polygon.Count; i++)
			{
				PdfPoint point = polygon[i];
				PdfPoint nextPoint = i == polygon.Count - 1 ? polygon[0] : polygon[i + 1];

				if (point.X >= line)
				{
					clipped.Add(point);
				}

				if ((point.X < line && nextPoint.X > line) || (point.X > line && nextPoint.X < line))
				{
					if (point.Y == nextPoint.Y)
					{
						clipped.Add(new PdfPoint(line, point.Y));
					}
					else
					{
						PdfPoint crossing = IntersectVertical(line, point, nextPoint);

						clipped.Add(crossing);
					}
				}
			}

			return clipped;
		}

		/// <summary>
		/// Point where the edge through point1 and point2 meets the vertical line x =
		/// x. The callers only reach this when the edge's X values differ, so the slope
		/// is finite.
		/// </summary>
		private static PdfPoint IntersectVertical(double x, PdfPoint point1, PdfPoint point2)
		{
			double slope, intercept;

			SlopeIntercept(point1, point2, out slope, out intercept);

			return new PdfPoint { X = x, Y = slope * x + intercept };
		}

		/// <summary>
		/// Point where the edge meets the horizontal line y = y, found by solving y =
		/// m*x + b for x. A crossing edge is never horizontal, so m is not zero.
		/// </summary>
		private static PdfPoint IntersectHorizontal(double y, PdfPoint point1, PdfPoint point2)
		{
			double slope, intercept;

			SlopeIntercept(point1, point2, out slope, out intercept);

			return new PdfPoint { X = (y - intercept) / slope, Y = y };
		}

		/// <summary>
		/// Slope and intercept of the line through two points. For example, (0,0) and (2,4) give
		/// slope 2 and intercept 0. The two X values must differ.
		/// </summary>
		private static void SlopeIntercept(PdfPoint point1, PdfPoint point2, out double slope, out double intercept)
		{
			slope = (point2.Y - point1.Y) / (point2.X - point1.X);

			intercept = (point1.Y * point2.X - point2.Y * point1.X) / (point2.X - point1.X);
		}

		/// <summary>
		/// Approximates an elliptical arc with cubic Bezier segments. The ellipse fills the box at
		/// (x, y) with size width x height. The arc starts at
		/// startAngle degrees and sweeps sweepAngle degrees. Each segment adds 8 values:
		/// start point, two control points and end point.
		/// </summary>
		internal static double[] EllipticalArcToBeziers(double x, double y, double width, double height, double startAngle, double sweepAngle)
		{
			double segmentSweep;

			int segmentCount;

			// Sweeps over 90 degrees are split into equal parts of at most 90 degrees, because one
			// cubic segment fits a longer arc poorly. For example, 200 degrees gives
			// ceiling(200/90) = 3 segments of about 66.67 degrees.
			if (System.Math.Abs(sweepAngle) <= 90)
			{
				segmentSweep = sweepAngle;

				segmentCount = 1;
			}
			else
			{
				segmentCount = (int)System.Math.Ceiling(System.Math.Abs(sweepAngle) / 90);

				segmentSweep = sweepAngle / segmentCount;
			}

			double[] points = new double[segmentCount * 8];

			double radiusX = width / 2;

			double radiusY = height / 2;

			// Half the segment angle, in radians.
			double halfSegmentAngle = (double)(segmentSweep * System.Math.PI / 360);

			// Control-point distance for one segment, equal to 4/3*tan(angle/4) in another form. A
			// 90-degree segment gives about 0.5523. Abs makes it unsigned, so the sign branch
			// below decides which way the control points lean.
			double controlFactor = halfSegmentAngle == 0 ? 0 : (double)System.Math.Abs((4 * (1 - System.Math.Cos(halfSegmentAngle))) / (3 * System.Math.Sin(halfSegmentAngle)));

			for (int i = 0; i < segmentCount; i++)
			{
				double centerX = x + width / 2;

				double centerY = y + height / 2;

				double segmentStart = (double)((startAngle + i * segmentSweep) * System.Math.PI / 180);

				double segmentEnd = (double)((startAngle + (i + 1) * segmentSweep) * System.Math.PI / 180);

				double cosStart = (double)System.Math.Cos(segmentStart);

				double cosEnd = (double)System.Math.Cos(segmentEnd);

				double sinStart = (double)System.Math.Sin(segmentStart);

				double sinEnd = (double)System.Math.Sin(segmentEnd);

				// For a negative sweep the arc runs the other way, so the tangent terms change
				// sign. Start and end points use the same formula in both branches.
				if (segmentSweep > 0)
				{
					points[8 * i] = centerX + radiusX * cosStart;

					// The sine term is subtracted so that angles increase counterclockwise on a
					// y-down page.
					points[8 * i + 1] = centerY - radiusY * sinStart;

					points[8 * i + 2] = centerX + radiusX * (cosStart - controlFactor * sinStart);

					points[8 * i + 3] = centerY - radiusY * (sinStart + controlFactor * cosStart);

					points[8 * i + 4] = centerX + radiusX * (cosEnd + controlFactor * sinEnd);

					points[8 * i + 5] = centerY - radiusY * (sinEnd - controlFactor * cosEnd);

					points[8 * i + 6] = centerX + radiusX * cosEnd;

					points[8 * i + 7] = centerY - radiusY * sinEnd;
				}
				else
				{
					points[8 * i] = centerX + radiusX * cosStart;

					points[8 * i + 1] = centerY - radiusY * sinStart;

					points[8 * i + 2] = centerX + radiusX * (cosStart + controlFactor * sinStart);

					points[8 * i + 3] = centerY - radiusY * (sinStart - controlFactor * cosStart);

					points[8 * i + 4] = centerX + radiusX * (cosEnd - controlFactor * sinEnd);

					points[8 * i + 5] = centerY - radiusY * (sinEnd + controlFactor * cosEnd);

					points[8 * i + 6] = centerX + radiusX * cosEnd;

					points[8 * i + 7] = centerY - radiusY * sinEnd;
				}
			}

			return points;
		}

		/// <summary>
		/// Writes cm operators that set up a top-left, y-down system for a page turned by
		/// rotation degrees. The translation is written first because each cm applies before
		/// what is already set. Angles other than 0, 90, 180, 270 and -90 write nothing.
		/// </summary>
		internal static void WritePageTransform(System.IO.Stream stream, double llx, double lly, double urx, double ury, int rotation)
		{
			//Coordinate system coincides with PDF (top-left)
			if (rotation == 0)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { llx, ury });

				PdfTokenWriter.Write(stream, "cm\n");

				PdfTokenWriter.Write(stream, "1 0 0 -1 0 0 cm\n");
			}

			//Coordinate system rotated clockwise by 90 degree
			if (rotation == 90)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { llx, lly });

				PdfTokenWriter.Write(stream, "cm\n");

				PdfTokenWriter.Write(stream, "0 1 -1 0 0 0 cm\n");

				PdfTokenWriter.Write(stream, "1 0 0 -1 0 0 cm\n");
			}

			//Coordinate system rotated clockwise by 180 degree
			if (rotation == 180)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { urx, lly });

				PdfTokenWriter.Write(stream, "cm\n");

				// -1 0 0 1 equals a 180-degree turn followed by the y flip, so this case needs no
				// separate flip line.
				PdfTokenWriter.Write(stream, "-1 0 0 1 0 0 cm\n");
			}

			//Coordinate system rotated clockwise by 270 degree
			if (rotation == 270 || rotation == -90)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { urx, ury });

				PdfTokenWriter.Write(stream, "cm\n");

				PdfTokenWriter.Write(stream, "0 -1 1 0 0 0 cm\n");

				PdfTokenWriter.Write(stream, "1 0 0 -1 0 0 cm\n");
			}
		}

		/// <summary>
		/// Line width, w.
		/// </summary>
		internal static void SetLineWidth(System.IO.Stream stream, double width)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { width });

			PdfTokenWriter.Write(stream, "w\n");
		}

		/// <summary>
		/// Miter limit, M.
		/// </summary>
		internal static void SetMiterLimit(System.IO.Stream stream, double miterLimit)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { miterLimit });

			PdfTokenWriter.Write(stream, "M\n");
		}

		/// <summary>
		/// Line cap style, J.
		/// </summary>
		internal static void SetLineCap(System.IO.Stream stream, int lineCap)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { lineCap });

			PdfTokenWriter.Write(stream, "J\n");
		}

		/// <summary>
		/// Line join style, j.
		/// </summary>
		internal static void SetLineJoin(System.IO.Stream stream, int lineJoin)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { lineJoin });

			PdfTokenWriter.Write(stream, "j\n");
		}

		/// <summary>
		/// Dash pattern, d. A null array writes the solid-line form [] 0 d.
		/// </summary>
		internal static void SetDashPattern(System.IO.Stream stream, double[] dashArray, double dashPhase)
		{
			if (dashArray == null)
			{
				PdfTokenWriter.Write(stream, "[] 0 d\n");
			}
			else
			{
				PdfTokenWriter.Write(stream, "[");

				PdfTokenWriter.WriteNumbers(stream, dashArray);

				PdfTokenWriter.Write(stream, "] ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { dashPhase });

				PdfTokenWriter.Write(stream, "d\n");
			}
		}

		/// <summary>
		/// Concatenates the six matrix values onto the current transform with cm.
		/// </summary>
		internal static void ConcatenateMatrix(System.IO.Stream stream, double a, double b, double c, double d, double e, double f)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { a, b, c, d, e, f });

			PdfTokenWriter.Write(stream, "cm\n");
		}

		/// <summary>
		/// Applies the named graphics state dictionary with gs. stateName must already be a
		/// resource name.
		/// </summary>
		internal static void SetGraphicsState(System.IO.Stream stream, string stateName)
		{
			PdfTokenWriter.Write(stream, stateName);

			PdfTokenWriter.Write(stream, " gs\n");
		}

		/// <summary>
		/// Saves the graphics state. Each q must be matched by a later Q in the same stream.
		/// </summary>
		internal static void SaveGraphicsState(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "q\n");
		}

		internal static void RestoreGraphicsState(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "Q\n");
		}

		/// <summary>
		/// Intersects the clip with the current path using the nonzero rule. n then ends the path
		/// without painting it.
		/// </summary>
		internal static void ClipNonZero(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "W\nn\n");
		}

		/// <summary>
		/// Same as ClipNonZero but with the even-odd rule.
		/// </summary>
		internal static void ClipEvenOdd(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "W*\nn\n");
		}

		internal static void SetStrokeColorSpace(System.IO.Stream stream, string colorSpaceName)
		{
			PdfTokenWriter.Write(stream, colorSpaceName);

			PdfTokenWriter.Write(stream, " CS\n");
		}

		internal static void SetFillColorSpace(System.IO.Stream stream, string colorSpaceName)
		{
			PdfTokenWriter.Write(stream, colorSpaceName);

			PdfTokenWriter.Write(stream, " cs\n");
		}

		internal static void SetStrokeColor(System.IO.Stream stream, PdfColorSpace colorSpace, double[] components, int offset, int count)
		{
			PdfTokenWriter.WriteNumbers(stream, components, offset, count);

			PdfTokenWriter.Write(stream, colorSpace.AttachStub + "\n");
		}

		/// <summary>
		/// Stroke colour with SCN. The components are written first, then the pattern name if one
		/// is given, because the operands must come before the operator.
		/// </summary>
		internal static void SetStrokeColorWithPattern(System.IO.Stream stream, PdfColorSpace colorSpace, string patternName, double[] components, int offset, int count)
		{
			if (components != null)
			{
				PdfTokenWriter.WriteNumbers(stream, components, offset, count);
			}

			if (patternName != null)
			{
				PdfTokenWriter.Write(stream, patternName + " ");
			}

			PdfTokenWriter.Write(stream, "SCN\n");
		}

		internal static void SetFillColor(System.IO.Stream stream, PdfColorSpace colorSpace, double[] components, int offset, int count)
		{
			PdfTokenWriter.WriteNumbers(stream, components, offset, count);

			PdfTokenWriter.Write(stream, colorSpace.HideServer + "\n");
		}

		/// <summary>
		/// Fill colour counterpart of SetStrokeColorWithPattern, using scn.
		/// </summary>
		internal static void SetFillColorWithPattern(System.IO.Stream stream, PdfColorSpace colorSpace, string patternName, double[] components, int offset, int count)
		{
			if (components != null)
			{
				PdfTokenWriter.WriteNumbers(stream, components, offset, count);
			}

			if (patternName != null)
			{
				PdfTokenWriter.Write(stream, patternName + " ");
			}

			PdfTokenWriter.Write(stream, "scn\n");
		}

		/// <summary>
		/// The painting operators below each end the current path.
		/// </summary>
		internal static void Stroke(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "S\n");
		}

		internal static void Fill(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "f\n");
		}

		internal static void FillEvenOdd(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "f*\n");
		}

		internal static void FillAndStroke(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "B\n");
		}

		internal static void FillAndStrokeEvenOdd(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "B*\n");
		}

		internal static void EndPath(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "n\n");
		}

		internal static void PaintShading(System.IO.Stream stream, string shadingName)
		{
			PdfTokenWriter.Write(stream, shadingName);

			PdfTokenWriter.Write(stream, " sh\n");
		}

		internal static void ClosePath(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "h\n");
		}

		/// <summary>
		/// m starts a new subpath. l, c, v and y below all extend the current one.
		/// </summary>
		internal static void MoveTo(System.IO.Stream stream, double x, double y)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { x, y });

			PdfTokenWriter.Write(stream, "m\n");
		}

		internal static void LineTo(System.IO.Stream stream, double x, double y)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { x, y });

			PdfTokenWriter.Write(stream, "l\n");
		}

		internal static void CurveTo(System.IO.Stream stream, double x1, double y1, double x2, double y2, double x3, double y3)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { x1, y1, x2, y2, x3, y3 });

			PdfTokenWriter.Write(stream, "c\n");
		}

		/// <summary>
		/// v curve: the first control point is the current point, so only the second control point
		/// and the end point are written.
		/// </summary>
		internal static void CurveToV(System.IO.Stream stream, double x2, double y2, double x3, double y3)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { x2, y2, x3, y3 });

			PdfTokenWriter.Write(stream, "v\n");
		}

		/// <summary>
		/// y curve: the second control point is the end point itself.
		/// </summary>
		internal static void CurveToY(System.IO.Stream stream, double x1, double y1, double x3, double y3)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { x1, y1, x3, y3 });

			PdfTokenWriter.Write(stream, "y\n");
		}

		/// <summary>
		/// A single straight segment, written as move then line.
		/// </summary>
		internal static void DrawLine(System.IO.Stream stream, double x1, double y1, double x2, double y2)
		{
			MoveTo(stream, x1, y1);

			LineTo(stream, x2, y2);
		}

		/// <summary>
		/// Closed rectangle at (x, y) with width width and height
		/// height, turned angle degrees about its top-left corner. The top-left
		/// corner needs no rotation, so it is written directly.
		/// </summary>
		internal static void DrawRectangle(System.IO.Stream stream, double x, double y, double width, double height, double angle)
		{
			double nonStyleX, nonStyleY;

			double deferredComparer, viewAssistant;

			double railsConfig, screenHeader;

			RotatePoint(x, y, x + width, y, angle, out nonStyleX, out nonStyleY);

			RotatePoint(x, y, x + width, y + height, angle, out deferredComparer, out viewAssistant);

			RotatePoint(x, y, x, y + height, angle, out railsConfig, out screenHeader);

			MoveTo(stream, x, y);

			LineTo(stream, nonStyleX, nonStyleY);

			LineTo(stream, deferredComparer, viewAssistant);

			LineTo(stream, railsConfig, screenHeader);

			ClosePath(stream);
		}

		/// <summary>
		/// Rounded rectangle with horizontal corner radius cornerWidth/2 and vertical radius
		/// cornerHeight/2, turned angle degrees about the top-left corner. Each corner is
		/// one y curve whose control point is the box corner itself. All points are computed
		/// unrotated first and then rotated in place.
		/// </summary>
		internal static void DrawRoundedRectangleWithYCurves(System.IO.Stream stream, double x, double y, double width, double height, double cornerWidth, double cornerHeight, double angle)
		{
			double cawxLocator = x;

			double nonStyleX = y;

			double dataAvailable = x + width;

			double nonStyleY = y;

			double deferredComparer = x + width;

			double viewAssistant = y + height;

			double captionSession = x;

			double screenHeader = y + height;

			double userHost = cawxLocator + cornerWidth / 2;

			double railsConfig = nonStyleX;

			double clientData = dataAvailable - cornerWidth / 2;

			double sqlCaption = nonStyleY;

			double jsonStringify = dataAvailable;

			double monitorPassword = nonStyleY + cornerHeight / 2;

			double parseTree = deferredComparer;

			double nuunitAttribute = viewAssistant - cornerHeight / 2;

			double qsqlResult = deferredComparer - cornerWidth / 2;

			double errorPackets = viewAssistant;

			double clsCompound = captionSession + cornerWidth / 2;

			double plotType = screenHeader;

			double captionService = captionSession;

			double formatError = screenHeader - cornerHeight / 2;

			double smqAttribute = cawxLocator;

			double keyboardRow = nonStyleX + cornerHeight / 2;

			RotatePoint(x, y, dataAvailable, nonStyleY, angle, out dataAvailable, out nonStyleY);

			RotatePoint(x, y, deferredComparer, viewAssistant, angle, out deferredComparer, out viewAssistant);

			RotatePoint(x, y, captionSession, screenHeader, angle, out captionSession, out screenHeader);

			RotatePoint(x, y, userHost, railsConfig, angle, out userHost, out railsConfig);

			RotatePoint(x, y, clientData, sqlCaption, angle, out clientData, out sqlCaption);

			RotatePoint(x, y, jsonStringify, monitorPassword, angle, out jsonStringify, out monitorPassword);

			RotatePoint(x, y, parseTree, nuunitAttribute, angle, out parseTree, out nuunitAttribute);

			RotatePoint(x, y, qsqlResult, errorPackets, angle, out qsqlResult, out errorPackets);

			RotatePoint(x, y, clsCompound, plotType, angle, out clsCompound, out plotType);

			RotatePoint(x, y, captionService, formatError, angle, out captionService, out formatError);

			RotatePoint(x, y, smqAttribute, keyboardRow, angle, out smqAttribute, out keyboardRow);

			// The path starts just right of the top-left corner and goes clockwise on the page.
			// The last y curve ends back at this start point, so no h is written.
			MoveTo(stream, userHost, railsConfig);

			LineTo(stream, clientData, sqlCaption);

			CurveToY(stream, dataAvailable, nonStyleY, jsonStringify, monitorPassword);

			LineTo(stream, parseTree, nuunitAttribute);

			CurveToY(stream, deferredComparer, viewAssistant, qsqlResult, errorPackets);

			LineTo(stream, clsCompound, plotType);

			CurveToY(stream, captionSession, screenHeader, captionService, formatError);

			LineTo(stream, smqAttribute, keyboardRow);

			CurveToY(stream, x, y, userHost, railsConfig);
		}

		/// <summary>
		/// Rounded rectangle with c curves. 0.55 is close to the 0.5523 quarter-circle constant, so
		/// each corner comes out close to an elliptical quarter.
		/// </summary>
		internal static void DrawRoundedRectangle(System.IO.Stream stream, double x, double y, double width, double height, double cornerWidth, double cornerHeight, double angle)
		{
			double objWrapper = 0.55;

			double clientService = cornerWidth / 2;

			double sidClient = cornerHeight / 2;

			double plotLimits = x + clientService;

			double plotModule = y;

			double xlsWorkbook = x + width - clientService;

			double xlsFormat = y;

			double xlsxStyle = xlsWorkbook + objWrapper * clientService;

			double pstStyle = y;

			double tinySlider = x + width;

			double gridConstant = y + sidClient - objWrapper * sidClient;

			double mtxMatrix = x + width;

			double cachConnected = y + sidClient;

			double zoomFactor = x + width;

			double menuPage = y + height - sidClient;

			double myspreadModule = x + width;

			double freebsdDirective = menuPage + objWrapper * sidClient;

			double credentialsParameters = x + width - clientService + objWrapper * clientService;

			double msqMemory = y + height;

			double vttClient = x + width - clientService;

			double dgramBase = y + height;

			double formatCaption = x + clientService;

			double openDocument = y + height;

			double myfilesEngine = formatCaption - objWrapper * clientService;

			double unixClient = y + height;

			double environmentCmd = x;

			double tablesName = y + height - sidClient + objWrapper * sidClient;

			double sqliteToken = x;

			double sqlserverFilter = y + height - sidClient;

			double pgroupsGlue = x;

			double oracleParser = y + sidClient;

			double sskNumber = x;

			double tcpClient = y + sidClient - objWrapper * sidClient;

			double sshPacket = x + clientService - objWrapper * clientService;

			double userEvent = y;

			double rtfContent = formatCaption;

			double propStoreCore = y;

			RotatePoint(x, y, plotLimits, plotModule, angle, out plotLimits, out plotModule);

			RotatePoint(x, y, xlsWorkbook, xlsFormat, angle, out xlsWorkbook, out xlsFormat);

			RotatePoint(x, y, xlsxStyle, pstStyle, angle, out xlsxStyle, out pstStyle);

			RotatePoint(x, y, tinySlider, gridConstant, angle, out tinySlider, out gridConstant);

			RotatePoint(x, y, mtxMatrix, cachConnected, angle, out mtxMatrix, out cachConnected);

			RotatePoint(x, y, zoomFactor, menuPage, angle, out zoomFactor, out menuPage);

			RotatePoint(x, y, myspreadModule, freebsdDirective, angle, out myspreadModule, out freebsdDirective);

			RotatePoint(x, y, credentialsParameters, msqMemory, angle, out credentialsParameters, out msqMemory);

			RotatePoint(x, y, vttClient, dgramBase, angle, out vttClient, out dgramBase);

			RotatePoint(x, y, formatCaption, openDocument, angle, out formatCaption, out openDocument);

			RotatePoint(x, y, myfilesEngine, unixClient, angle, out myfilesEngine, out unixClient);

			RotatePoint(x, y, environmentCmd, tablesName, angle, out environmentCmd, out tablesName);

			RotatePoint(x, y, sqliteToken, sqlserverFilter, angle, out sqliteToken, out sqlserverFilter);

			RotatePoint(x, y, pgroupsGlue, oracleParser, angle, out pgroupsGlue, out oracleParser);

			RotatePoint(x, y, sskNumber, tcpClient, angle, out sskNumber, out tcpClient);

			RotatePoint(x, y, sshPacket, userEvent, angle, out sshPacket, out userEvent);

			RotatePoint(x, y, rtfContent, propStoreCore, angle, out rtfContent, out propStoreCore);

			// Order: start after the top-left radius, top edge, top-right curve, then right,
			// bottom and left edges, each followed by its corner. The last curve returns to the
			// start, and no h is written.
			MoveTo(stream, plotLimits, plotModule);

			LineTo(stream, xlsWorkbook, xlsFormat);

			CurveTo(stream, xlsxStyle, pstStyle, tinySlider, gridConstant, mtxMatrix, cachConnected);

			LineTo(stream, zoomFactor, menuPage);

			CurveTo(stream, myspreadModule, freebsdDirective, credentialsParameters, msqMemory, vttClient, dgramBase);

			LineTo(stream, formatCaption, openDocument);

			CurveTo(stream, myfilesEngine, unixClient, environmentCmd, tablesName, sqliteToken, sqlserverFilter);

			LineTo(stream, pgroupsGlue, oracleParser);

			CurveTo(stream, sskNumber, tcpClient, sshPacket, userEvent, rtfContent, propStoreCore);
		}

		/// <summary>
		/// Closed polygon from a flat array of x,y pairs. The array needs at least one pair and an
		/// even length, or the loop reads past the end.
		/// </summary>
		internal static void DrawPolygon(System.IO.Stream stream, double[] points)
		{
			MoveTo(stream, points[0], points[1]);

			for (int i = 2; i < points.Length; i = i + 2)
			{
				LineTo(stream, points[i], points[i + 1]);
			}

			ClosePath(stream);
		}

		/// <summary>
		/// One closed subpath per polygon. With the even-odd fill these can form holes.
		/// </summary>
		internal static void DrawPolygons(System.IO.Stream stream, double[][] polygons)
		{
			for (int i = 0; i < polygons.Length; i++)
			{
				DrawPolygon(stream, polygons[i]);
			}
		}

		/// <summary>
		/// Ellipse in the box (x, y, width, height) drawn
		/// as four c curves. It starts at the right middle point and is turned angle
		/// degrees about the box's top-left corner. No h is written, but the last curve ends at the
		/// start point.
		/// </summary>
		internal static void DrawEllipse(System.IO.Stream stream, double x, double y, double width, double height, double angle)
		{
			double matcherResult = 0.55;

			double searchWord = width / 2;

			double searchForm = height / 2;

			double convCoords = x + width;

			double convServer = y + searchForm;

			double viewRobot = x + width;

			double faxDocument = y + searchForm + matcherResult * searchForm;

			double socketFilter = x + searchWord + matcherResult * searchWord;

			double identifierSession = y + height;

			double brandManager = x + searchWord;

			double sendcharHelper = y + height;

			double indexMax = x + searchWord - matcherResult * searchWord;

			double billCount = y + height;

			double engineOn = x;

			double quitParent = y + searchForm + matcherResult * searchForm;

			double escapeParsed = x;

			double extractColor = y + searchForm;

			double escapeChild = x;

			double extractArray = y + searchForm - matcherResult * searchForm;

			double appAccess = x + searchWord - matcherResult * searchWord;

			double userPassword = y;

			double responseData = x + searchWord;

			double responseCur = y;

			double calloutCurrent = x + searchWord + matcherResult * searchWord;

			double anchorArgument = y;

			double shmSegment = x + width;

			double factoryImage = y + searchForm - matcherResult * searchForm;

			double carouselToolbar = x + width;

			double netlistName = y + searchForm;

			RotatePoint(x, y, convCoords, convServer, angle, out convCoords, out convServer);

			RotatePoint(x, y, viewRobot, faxDocument, angle, out viewRobot, out faxDocument);

			RotatePoint(x, y, socketFilter, identifierSession, angle, out socketFilter, out identifierSession);

			RotatePoint(x, y, brandManager, sendcharHelper, angle, out brandManager, out sendcharHelper);

			RotatePoint(x, y, indexMax, billCount, angle, out indexMax, out billCount);

			RotatePoint(x, y, engineOn, quitParent, angle, out engineOn, out quitParent);

			RotatePoint(x, y, escapeParsed, extractColor, angle, out escapeParsed, out extractColor);

			RotatePoint(x, y, escapeChild, extractArray, angle, out escapeChild, out extractArray);

			RotatePoint(x, y, appAccess, userPassword, angle, out appAccess, out userPassword);

			RotatePoint(x, y, responseData, responseCur, angle, out responseData, out responseCur);

			RotatePoint(x, y, calloutCurrent, anchorArgument, angle, out calloutCurrent, out anchorArgument);

			RotatePoint(x, y, shmSegment, factoryImage, angle, out shmSegment, out factoryImage);

			RotatePoint(x, y, carouselToolbar, netlistName, angle, out carouselToolbar, out netlistName);

			MoveTo(stream, convCoords, convServer);

			CurveTo(stream, viewRobot, faxDocument, socketFilter, identifierSession, brandManager, sendcharHelper);

			CurveTo(stream, indexMax, billCount, engineOn, quitParent, escapeParsed, extractColor);

			CurveTo(stream, escapeChild, extractArray, appAccess, userPassword, responseData, responseCur);

			CurveTo(stream, calloutCurrent, anchorArgument, shmSegment, factoryImage, carouselToolbar, netlistName);
		}

		/// <summary>
		/// Elliptical arc turned angle degrees about (x, y).
		/// arcKind 0 draws an open arc, 1 a pie slice from the centre, and 2 a chord closed
		/// by h. Segments are split as in EllipticalArcToBeziers.
		/// </summary>
		internal static void DrawArc(System.IO.Stream stream, double x, double y, double width, double height, double startAngle, double sweepAngle, double angle, int arcKind)
		{
			double maxCount;

			int cacheManager;

			if (System.Math.Abs(sweepAngle) <= 90)
			{
				maxCount = sweepAngle;

				cacheManager = 1;
			}
			else
			{
				cacheManager = (int)System.Math.Ceiling(System.Math.Abs(sweepAngle) / 90);

				maxCount = sweepAngle / cacheManager;
			}

			double singleParse = width / 2;

			double themeBuilder = height / 2;

			double tmwParaMix = (double)(maxCount * System.Math.PI / 360);

			double objBuilder = tmwParaMix == 0 ? 0 : (double)System.Math.Abs((4 * (1 - System.Math.Cos(tmwParaMix))) / (3 * System.Math.Sin(tmwParaMix)));

			bool portalUrl = true;

			for (int i = 0; i < cacheManager; i++)
			{
				double backupState = x + width / 2;

				double drawData = y + height / 2;

				double fileManual = (double)((startAngle + i * maxCount) * System.Math.PI / 180);

				double sourceTable = (double)((startAngle + (i + 1) * maxCount) * System.Math.PI / 180);

				double sourceChart = (double)System.Math.Cos(fileManual);

				double graphTable = (double)System.Math.Cos(sourceTable);

				double navigationOf = (double)System.Math.Sin(fileManual);

				double graphOn = (double)System.Math.Sin(sourceTable);

				double[] sourceRow = null;

				if (maxCount > 0)
				{
					sourceRow = new double[]
					{
						backupState + singleParse * sourceChart, drawData - themeBuilder * navigationOf,
						backupState + singleParse * (sourceChart - objBuilder * navigationOf), drawData - themeBuilder * (navigationOf + objBuilder * sourceChart),
						backupState + singleParse * (graphTable + objBuilder * graphOn), drawData - themeBuilder * (graphOn - objBuilder * graphTable),
						backupState + singleParse * graphTable, drawData - themeBuilder * graphOn,
					};
				}
				else
				{
					sourceRow = new double[]
					{
						backupState + singleParse * sourceChart, drawData - themeBuilder * navigationOf,
						backupState + singleParse * (sourceChart + objBuilder * navigationOf), drawData - themeBuilder * (navigationOf - objBuilder * sourceChart),
						backupState + singleParse * (graphTable - objBuilder * graphOn), drawData - themeBuilder * (graphOn + objBuilder * graphTable),
						backupState + singleParse * graphTable, drawData - themeBuilder * graphOn
					};
				}

				// The centre is rotated on every pass, although only mode 1 uses it, and only on
				// the first segment.
				RotatePoint(x, y, backupState, drawData, angle, out backupState, out drawData);

				RotatePoint(x, y, sourceRow[0], sourceRow[1], angle, out sourceRow[0], out sourceRow[1]);

				RotatePoint(x, y, sourceRow[2], sourceRow[3], angle, out sourceRow[2], out sourceRow[3]);

				RotatePoint(x, y, sourceRow[4], sourceRow[5], angle, out sourceRow[4], out sourceRow[5]);

				RotatePoint(x, y, sourceRow[6], sourceRow[7], angle, out sourceRow[6], out sourceRow[7]);

				// Only the first segment begins a subpath. Later segments continue from the
				// previous end point, which equals their start.
				if (portalUrl)
				{
					switch (arcKind)
					{
						case 0:
						case 2:
							MoveTo(stream, sourceRow[0], sourceRow[1]);

							break;

						case 1:
							MoveTo(stream, backupState, drawData);

							LineTo(stream, sourceRow[0], sourceRow[1]);

							break;
					}

					portalUrl = false;
				}

				CurveTo(stream, sourceRow[2], sourceRow[3], sourceRow[4], sourceRow[5], sourceRow[6], sourceRow[7]);
			}

			// Mode 1 closes from the arc end back to the centre. Mode 2 closes straight back to
			// the arc start.
			if (arcKind == 1 || arcKind == 2)
			{
				ClosePath(stream);
			}
		}

		/// <summary>
		/// One cubic curve from (x1, y1), written as its own subpath.
		/// </summary>
		internal static void DrawBezier(System.IO.Stream stream, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
		{
			MoveTo(stream, x1, y1);

			CurveTo(stream, x2, y2, x3, y3, x4, y4);
		}

		/// <summary>
		/// Closed path of curves from a flat array: a start pair, then groups of six values. The
		/// length must be 2 + 6k.
		/// </summary>
		internal static void DrawClosedCurve(System.IO.Stream stream, double[] points)
		{
			MoveTo(stream, points[0], points[1]);

			for (int i = 2; i < points.Length; i = i + 6)
			{
				CurveTo(stream, points[i], points[i + 1], points[i + 2], points[i + 3], points[i + 4], points[i + 5]);
			}

			ClosePath(stream);
		}

		/// <summary>
		/// Draws the XObject name inside a box at (x, y) of size
		/// width x height, turned angle degrees. flipY and
		/// flipX multiply the scale, so -1 mirrors the image along that axis. The image is
		/// wrapped in q/Q so the matrices do not leak to later content.
		/// </summary>
		internal static void DrawXObject(System.IO.Stream stream, string name, double x, double y, double width, double height, double angle, double scaleX, double scaleY, int flipY, int flipX)
		{
			// The angle is negated because the page y axis points down, so a positive caller angle
			// turns the same way as RotatePoint.
			angle = -angle;

			double sin = System.Math.Sin(System.Math.PI * angle / 180);

			double cos = System.Math.Cos(System.Math.PI * angle / 180);

			// Default origin is the box's lower edge (y + height on the page), rotated about the
			// top-left corner. The image unit square is placed from there using the negative y
			// scale below.
			double originX = x - height * sin;

			double originY = y + height * cos;

			// When the image is mirrored, the origin moves to the opposite corner so that the
			// mirrored image still covers the same box. RotatePoint turns that corner by the
			// original angle.
			if (flipY == -1 && flipX == -1)
			{
				RotatePoint(x, y, x + width, y, -angle, out originX, out originY);
			}
			else if (flipY == -1)
			{
				originX = x;

				originY = y;
			}
			else if (flipX == -1)
			{
				RotatePoint(x, y, x + width, y + height, -angle, out originX, out originY);
			}

			PdfTokenWriter.Write(stream, "q\n");

			PdfTokenWriter.WriteNumbers(stream, new double[] { cos, sin, -sin, cos, originX, originY });

			PdfTokenWriter.Write(stream, "cm\n");

			// Scales the unit square to width and height, applying the mirror signs. The height is
			// negated so the image is not upside down in the y-down system.
			PdfTokenWriter.WriteNumbers(stream, new double[] { scaleX * flipX, 0, 0, -scaleY * flipY, 0, 0 });

			PdfTokenWriter.Write(stream, "cm\n");

			PdfTokenWriter.Write(stream, name + " Do\nQ\n");
		}

		/// <summary>
		/// Complete text run: BT and the text matrix, then font and size, then the glyph array,
		/// then ET. Tf must come before TJ.
		/// </summary>
		internal static void WriteTextRun(System.IO.Stream stream, byte[] encodedText, string fontName, double fontSize, int renderMode, double characterSpacing, double x, double y, double angle)
		{
			BeginTextObject(stream, renderMode, characterSpacing, x, y, angle);

			SetFont(stream, fontName, fontSize);

			ShowGlyphArray(stream, encodedText);

			EndText(stream);
		}

		/// <summary>
		/// Opens a text object and sets the text matrix: a rotation with its y part negated so
		/// glyphs stay upright in the flipped system. It also sets render mode and character
		/// spacing. The text object stays open until EndText writes ET.
		/// </summary>
		internal static void BeginTextObject(System.IO.Stream stream, int renderMode, double characterSpacing, double x, double y, double angle)
		{
			angle = -angle;

			double sin = System.Math.Sin(System.Math.PI * angle / 180);

			double cos = System.Math.Cos(System.Math.PI * angle / 180);

			PdfTokenWriter.Write(stream, "BT\n");

			PdfTokenWriter.WriteNumbers(stream, new double[] { cos, sin, sin, -cos, x, y });

			PdfTokenWriter.Write(stream, "Tm\n");

			PdfTokenWriter.Write(stream, renderMode.ToString() + " Tr\n");

			SetCharacterSpacing(stream, characterSpacing);
		}

		/// <summary>
		/// Render mode only, written as an integer.
		/// </summary>
		internal static void SetTextRenderMode(System.IO.Stream stream, int renderMode)
		{
			PdfTokenWriter.WriteIntegers(stream, new long[] { renderMode });

			PdfTokenWriter.Write(stream, "Tr\n");
		}

		/// <summary>
		/// Writes '[' and then the bytes as they are. encodedText must already hold encoded TJ
		/// array contents.
		/// </summary>
		internal static void ShowGlyphArray(System.IO.Stream stream, byte[] encodedText)
		{
			stream.WriteByte((byte)(91));

			stream.Write(encodedText, 0, encodedText.Length);

			PdfTokenWriter.Write(stream, "] TJ\n");
		}

		internal static void SetWordSpacing(System.IO.Stream stream, double wordSpacing)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { wordSpacing });

			PdfTokenWriter.Write(stream, "Tw\n");
		}

		internal static void MoveTextPosition(System.IO.Stream stream, double tx, double ty)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { tx, ty });

			PdfTokenWriter.Write(stream, "Td\n");
		}

		internal static void SetFont(System.IO.Stream stream, string fontName, double fontSize)
		{
			PdfTokenWriter.Write(stream, fontName + " ");

			PdfTokenWriter.WriteNumbers(stream, new double[] { fontSize });

			PdfTokenWriter.Write(stream, "Tf\n");
		}

		internal static void EndText(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "ET\n");
		}

		/// <summary>
		/// Character spacing, Tc.
		/// </summary>
		internal static void SetCharacterSpacing(System.IO.Stream stream, double characterSpacing)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { characterSpacing });

			PdfTokenWriter.Write(stream, "Tc\n");
		}

		/// <summary>
		/// Horizontal scaling, Tz, as a percentage.
		/// </summary>
		internal static void SetHorizontalScaling(System.IO.Stream stream, double scale)
		{
			PdfTokenWriter.WriteNumbers(stream, new double[] { scale });

			PdfTokenWriter.Write(stream, "Tz\n");
		}

		/// <summary>
		/// Begins a marked-content sequence with BMC. It must be closed by EndMarkedContent.
		/// </summary>
		internal static void BeginMarkedContent(System.IO.Stream stream, string tag)
		{
			string name = PdfSyntaxHelper.EscapeName(tag, tag.StartsWith("/"));

			PdfTokenWriter.Write(stream, name + " BMC\n");
		}

		/// <summary>
		/// Same as above with a properties dictionary written inline before BDC, so the dictionary
		/// is serialized straight into this stream.
		/// </summary>
		internal static void BeginMarkedContent(System.IO.Stream stream, string tag, Core.Cos.PdfCosDictionary properties)
		{
			string name = PdfSyntaxHelper.EscapeName(tag, tag.StartsWith("/"));

			PdfTokenWriter.Write(stream, name + " ");

			PdfSaveContext saveContext = new PdfSaveContext(0, stream, new PdfNullSecurityHandler(), false);

			properties.Save(saveContext, 0);

			PdfTokenWriter.Write(stream, " BDC\n");
		}

		/// <summary>
		/// Optional content marked by a properties resource name. It must be closed with EMC.
		/// </summary>
		internal static void BeginOptionalContent(System.IO.Stream stream, string propertiesName)
		{
			PdfTokenWriter.Write(stream, "/OC " + propertiesName + " BDC\n");
		}

		internal static void EndMarkedContent(System.IO.Stream stream)
		{
			PdfTokenWriter.Write(stream, "EMC\n");
		}
	}
}
