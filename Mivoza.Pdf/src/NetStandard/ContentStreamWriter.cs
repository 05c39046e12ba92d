using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class ContentStreamWriter
	{
		/// <summary>
		/// Rotates the point (userDataLength, propStoreMap) about the centre (variableToken,
		/// rootSession) by generatorAvailable degrees and returns the result through the out
		/// parameters. The y axis points down, so the angle is measured with y negated. For
		/// example, centre (0,0), point (10,0) and 90 degrees give (0,-10).
		/// </summary>
		internal static void RotatePoint(double variableToken, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, out double captionHandle, out double urlHandle)
		{
			// The out values are assigned first because C# requires every out parameter to be set
			// before the method returns.
			captionHandle = userDataLength;

			urlHandle = propStoreMap;

			// Distance from the centre. It stays the same under rotation, so only the angle
			// changes.
			double dllHandler = System.Math.Sqrt((userDataLength - variableToken) * (userDataLength - variableToken) + (propStoreMap - rootSession) * (propStoreMap - rootSession));

			// Atan2 takes (centreY - pointY) so that the angle is counted upward on a page whose y
			// grows downward. The angle is converted to degrees so the caller's angle can be added
			// to it directly.
			double variableServer = System.Math.Atan2(rootSession - propStoreMap, userDataLength - variableToken) * 180d / System.Math.PI;

			variableServer += generatorAvailable;

			captionHandle = variableToken + dllHandler * System.Math.Cos(variableServer * System.Math.PI / 180d);

			// The sine term is subtracted to map the y-up angle back into y-down coordinates.
			urlHandle = rootSession - dllHandler * System.Math.Sin(variableServer * System.Math.PI / 180d);
		}

		internal static double MatrixExpansion(double[] variableToken)
		{
			PdfMatrix objDesigner = new PdfMatrix(variableToken);

			return objDesigner.Expansion;
		}

		/// <summary>
		/// Builds a six-value matrix for a rotation of 0, 90, 180 or 270 degrees, using elements 0
		/// to 3 of variableToken as translation terms. Any other angle leaves the result null, so
		/// callers must handle a null return.
		/// </summary>
		internal static double[] PageRotationMatrix(double[] variableToken, int rootSession)
		{
			double[] dbWorkspace = null;

			switch (rootSession)
			{
				case 0:
					dbWorkspace = new double[] { 1, 0, 0, 1, - variableToken[0], - variableToken[1] };
					break;

				case 90:
					dbWorkspace = new double[] { 0, 1, -1, 0, variableToken[3], - variableToken[0] };
					break;

				case 180:
					dbWorkspace = new double[] { -1, 0, 0, -1, variableToken[2], variableToken[3] };
					break;

				case 270:
					dbWorkspace = new double[] { 0, -1, 1, 0, - variableToken[1], variableToken[2] };
					break;
			}

			return dbWorkspace;
		}

		/// <summary>
		/// True only if every point lies inside the rectangle. An empty point array gives true.
		/// </summary>
		internal static bool ContainsAllPoints(PdfStandardRectangle variableToken, PdfPoint[] rootSession)
		{
			bool result = true;

			for (int i = 0; i < rootSession.Length; i++)
			{
				result = result && variableToken.IsPointInRectangle(rootSession[i]);
			}

			return result;
		}

		internal static bool IntersectsPolygon(PdfStandardRectangle variableToken, PdfPoint[] rootSession)
		{
			return ClipPolygonToRectangle(new PdfPoint[] { variableToken.LL, variableToken.UR }, rootSession).Length > 0;
		}

		/// <summary>
		/// Clips the polygon rootSession to the rectangle whose opposite corners are
		/// variableToken[0] (lower bound) and variableToken[1] (upper bound). It clips against one
		/// edge at a time, and each pass feeds its output to the next. variableToken needs at least
		/// two points. A polygon entirely outside the rectangle comes back empty.
		/// </summary>
		internal static PdfPoint[] ClipPolygonToRectangle(PdfPoint[] variableToken, PdfPoint[] rootSession)
		{
			//Split using horizontal rectangle line
			List<PdfPoint> dictMetric = ClipToMaxY(variableToken[1].Y, new List<PdfPoint>(rootSession));

			//Split using vertical rectangle line
			dictMetric = ClipToMaxX(variableToken[1].X, dictMetric);

			//Split using horizontal rectangle line
			dictMetric = ClipToMinY(variableToken[0].Y, dictMetric);

			//Split using vertical rectangle line
			dictMetric = ClipToMinX(variableToken[0].X, dictMetric);

			return dictMetric.ToArray();
		}

		/// <summary>
		/// Keeps the part of the polygon with Y &lt;= the line. Consecutive points are edges, and
		/// the last point wraps to the first to close the polygon.
		/// </summary>
		private static List<PdfPoint> ClipToMaxY(double variableToken, List<PdfPoint> rootSession)
		{
			//Clip polygon over horizontal line
			List<PdfPoint> pathQueue = new List<PdfPoint>();

			for (int i = 0; i < rootSession.Count; i++)
			{
				PdfPoint navForm = rootSession[i];
				PdfPoint mailMessage = i == rootSession.Count - 1 ? rootSession[0] : rootSession[i + 1];

				// A vertex lying exactly on the line counts as inside and is kept.
				if (navForm.Y <= variableToken)
				{
					pathQueue.Add(navForm);
				}

				// The crossing test is strict on both sides, so an edge that only touches the line
				// adds no extra intersection point.
				if (navForm.Y < variableToken && mailMessage.Y > variableToken || navForm.Y > variableToken && mailMessage.Y < variableToken)
				{
					// A vertical edge has no finite slope. Its crossing point is taken directly so
					// that IntersectHorizontal is never asked to divide by an infinite slope.
					if (navForm.X == mailMessage.X)
					{
						pathQueue.Add(new PdfPoint(navForm.X, variableToken));
					}
					else
					{
						PdfPoint pdfData = IntersectHorizontal(variableToken, navForm, mailMessage);

						pathQueue.Add(pdfData);
					}
				}
			}

			return pathQueue;
		}

		/// <summary>
		/// Keeps the part of the polygon with X &lt;= the line. This is the vertical counterpart of
		/// ClipToMaxY.
		/// </summary>
		private static List<PdfPoint> ClipToMaxX(double variableToken, List<PdfPoint> rootSession)
		{
			//Clip polygon over vertical line
			List<PdfPoint> pathQueue = new List<PdfPoint>();

			for (int i = 0; i < rootSession.Count; i++)
			{
				PdfPoint navForm = rootSession[i];
				PdfPoint mailMessage = i == rootSession.Count - 1 ? rootSession[0] : rootSession[i + 1];

				if (navForm.X <= variableToken)
				{
					pathQueue.Add(navForm);
				}

				if ((navForm.X < variableToken && mailMessage.X > variableToken) || (navForm.X > variableToken && mailMessage.X < variableToken))
				{
					// A horizontal edge crosses at its own Y, so the slope calculation is skipped
					// for it.
					if (navForm.Y == mailMessage.Y)
					{
						pathQueue.Add(new PdfPoint(variableToken, navForm.Y));
					}
					else
					{
						PdfPoint pdfData = IntersectVertical(variableToken, navForm, mailMessage);

						pathQueue.Add(pdfData);
					}
				}
			}

			return pathQueue;
		}

		/// <summary>
		/// Keeps the part of the polygon with Y &gt;= the line, for the opposite rectangle edge.
		/// </summary>
		private static List<PdfPoint> ClipToMinY(double variableToken, List<PdfPoint> rootSession)
		{
			//Clip polygon over horizontal line
			List<PdfPoint> pathQueue = new List<PdfPoint>();

			for (int i = 0; i < rootSession.Count; i++)
			{
				PdfPoint navForm = rootSession[i];
				PdfPoint mailMessage = i == rootSession.Count - 1 ? rootSession[0] : rootSession[i + 1];

				if (navForm.Y >= variableToken)
				{
					pathQueue.Add(navForm);
				}

				if (navForm.Y > variableToken && mailMessage.Y < variableToken || navForm.Y < variableToken && mailMessage.Y > variableToken)
				{
					if (navForm.X == mailMessage.X)
					{
						pathQueue.Add(new PdfPoint(navForm.X, variableToken));
					}
					else
					{

						PdfPoint pdfData = IntersectHorizontal(variableToken, navForm, mailMessage);

						pathQueue.Add(pdfData);
					}
				}
			}

			return pathQueue;
		}

		/// <summary>
		/// Keeps the part of the polygon with X &gt;= the line.
		/// </summary>
		private static List<PdfPoint> ClipToMinX(double variableToken, List<PdfPoint> rootSession)
		{
			//Clip polygon over vertical line
			List<PdfPoint> pathQueue = new List<PdfPoint>();

			for (int i = 0; i < rootSession.Count; i++)
			{
				PdfPoint navForm = rootSession[i];
				PdfPoint mailMessage = i == rootSession.Count - 1 ? rootSession[0] : rootSession[i + 1];

				if (navForm.X >= variableToken)
				{
					pathQueue.Add(navForm);
				}

				if ((navForm.X < variableToken && mailMessage.X > variableToken) || (navForm.X > variableToken && mailMessage.X < variableToken))
				{
					if (navForm.Y == mailMessage.Y)
					{
						pathQueue.Add(new PdfPoint(variableToken, navForm.Y));
					}
					else
					{
						PdfPoint pdfData = IntersectVertical(variableToken, navForm, mailMessage);

						pathQueue.Add(pdfData);
					}
				}
			}

			return pathQueue;
		}

		/// <summary>
		/// Point where the edge through rootSession and userDataLength meets the vertical line x =
		/// variableToken. The callers only reach this when the edge's X values differ, so the slope
		/// is finite.
		/// </summary>
		private static PdfPoint IntersectVertical(double variableToken, PdfPoint rootSession, PdfPoint userDataLength)
		{
			double queueListener, overrideHash;

			SlopeIntercept(rootSession, userDataLength, out queueListener, out overrideHash);

			return new PdfPoint { X = variableToken, Y = queueListener * variableToken + overrideHash };
		}

		/// <summary>
		/// Point where the edge meets the horizontal line y = variableToken, found by solving y =
		/// m*x + b for x. A crossing edge is never horizontal, so m is not zero.
		/// </summary>
		private static PdfPoint IntersectHorizontal(double variableToken, PdfPoint rootSession, PdfPoint userDataLength)
		{
			double queueListener, overrideHash;

			SlopeIntercept(rootSession, userDataLength, out queueListener, out overrideHash);

			return new PdfPoint { X = (variableToken - overrideHash) / queueListener, Y = variableToken };
		}

		/// <summary>
		/// Slope and intercept of the line through two points. For example, (0,0) and (2,4) give
		/// slope 2 and intercept 0. The two X values must differ.
		/// </summary>
		private static void SlopeIntercept(PdfPoint variableToken, PdfPoint rootSession, out double userDataLength, out double propStoreMap)
		{
			userDataLength = (rootSession.Y - variableToken.Y) / (rootSession.X - variableToken.X);

			propStoreMap = (variableToken.Y * rootSession.X - rootSession.Y * variableToken.X) / (rootSession.X - variableToken.X);
		}

		/// <summary>
		/// Approximates an elliptical arc with cubic Bezier segments. The ellipse fills the box at
		/// (variableToken, rootSession) with size userDataLength x propStoreMap. The arc starts at
		/// generatorAvailable degrees and sweeps captionHandle degrees. Each segment adds 8 values:
		/// start point, two control points and end point.
		/// </summary>
		internal static double[] EllipticalArcToBeziers(double variableToken, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle)
		{
			double maxCount;

			int cacheManager;

			// Sweeps over 90 degrees are split into equal parts of at most 90 degrees, because one
			// cubic segment fits a longer arc poorly. For example, 200 degrees gives
			// ceiling(200/90) = 3 segments of about 66.67 degrees.
			if (System.Math.Abs(captionHandle) <= 90)
			{
				maxCount = captionHandle;

				cacheManager = 1;
			}
			else
			{
				cacheManager = (int)System.Math.Ceiling(System.Math.Abs(captionHandle) / 90);

				maxCount = captionHandle / cacheManager;
			}

			double[] producerQueue = new double[cacheManager * 8];

			double objDesigner = userDataLength / 2;

			double pointerValidator = propStoreMap / 2;

			// Half the segment angle, in radians.
			double tmwParaMix = (double)(maxCount * System.Math.PI / 360);

			// Control-point distance for one segment, equal to 4/3*tan(angle/4) in another form. A
			// 90-degree segment gives about 0.5523. Abs makes it unsigned, so the sign branch
			// below decides which way the control points lean.
			double objBuilder = tmwParaMix == 0 ? 0 : (double)System.Math.Abs((4 * (1 - System.Math.Cos(tmwParaMix))) / (3 * System.Math.Sin(tmwParaMix)));

			for (int i = 0; i < cacheManager; i++)
			{
				double totalRead = variableToken + userDataLength / 2;

				double mouseData = rootSession + propStoreMap / 2;

				double nptCount = (double)((generatorAvailable + i * maxCount) * System.Math.PI / 180);

				double appInstance = (double)((generatorAvailable + (i + 1) * maxCount) * System.Math.PI / 180);

				double mathBuilder = (double)System.Math.Cos(nptCount);

				double ssdXml = (double)System.Math.Cos(appInstance);

				double poSymbol = (double)System.Math.Sin(nptCount);

				double errorSearch = (double)System.Math.Sin(appInstance);

				// For a negative sweep the arc runs the other way, so the tangent terms change
				// sign. Start and end points use the same formula in both branches.
				if (maxCount > 0)
				{
					producerQueue[8 * i] = totalRead + objDesigner * mathBuilder;

					// The sine term is subtracted so that angles increase counterclockwise on a
					// y-down page.
					producerQueue[8 * i + 1] = mouseData - pointerValidator * poSymbol;

					producerQueue[8 * i + 2] = totalRead + objDesigner * (mathBuilder - objBuilder * poSymbol);

					producerQueue[8 * i + 3] = mouseData - pointerValidator * (poSymbol + objBuilder * mathBuilder);

					producerQueue[8 * i + 4] = totalRead + objDesigner * (ssdXml + objBuilder * errorSearch);

					producerQueue[8 * i + 5] = mouseData - pointerValidator * (errorSearch - objBuilder * ssdXml);

					producerQueue[8 * i + 6] = totalRead + objDesigner * ssdXml;

					producerQueue[8 * i + 7] = mouseData - pointerValidator * errorSearch;
				}
				else
				{
					producerQueue[8 * i] = totalRead + objDesigner * mathBuilder;

					producerQueue[8 * i + 1] = mouseData - pointerValidator * poSymbol;

					producerQueue[8 * i + 2] = totalRead + objDesigner * (mathBuilder + objBuilder * poSymbol);

					producerQueue[8 * i + 3] = mouseData - pointerValidator * (poSymbol - objBuilder * mathBuilder);

					producerQueue[8 * i + 4] = totalRead + objDesigner * (ssdXml - objBuilder * errorSearch);

					producerQueue[8 * i + 5] = mouseData - pointerValidator * (errorSearch + objBuilder * ssdXml);

					producerQueue[8 * i + 6] = totalRead + objDesigner * ssdXml;

					producerQueue[8 * i + 7] = mouseData - pointerValidator * errorSearch;
				}
			}

			return producerQueue;
		}

		/// <summary>
		/// Writes cm operators that set up a top-left, y-down system for a page turned by
		/// captionHandle degrees. The translation is written first because each cm applies before
		/// what is already set. Angles other than 0, 90, 180, 270 and -90 write nothing.
		/// </summary>
		internal static void WritePageTransform(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, int captionHandle)
		{
			//Coordinate system coincides with PDF (top-left)
			if (captionHandle == 0)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { rootSession, generatorAvailable });

				PdfTokenWriter.Write(stream, "cm\n");

				PdfTokenWriter.Write(stream, "1 0 0 -1 0 0 cm\n");
			}

			//Coordinate system rotated clockwise by 90 degree
			if (captionHandle == 90)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { rootSession, userDataLength });

				PdfTokenWriter.Write(stream, "cm\n");

				PdfTokenWriter.Write(stream, "0 1 -1 0 0 0 cm\n");

				PdfTokenWriter.Write(stream, "1 0 0 -1 0 0 cm\n");
			}

			//Coordinate system rotated clockwise by 180 degree
			if (captionHandle == 180)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { propStoreMap, userDataLength });

				PdfTokenWriter.Write(stream, "cm\n");

				// -1 0 0 1 equals a 180-degree turn followed by the y flip, so this case needs no
				// separate flip line.
				PdfTokenWriter.Write(stream, "-1 0 0 1 0 0 cm\n");
			}

			//Coordinate system rotated clockwise by 270 degree
			if (captionHandle == 270 || captionHandle == -90)
			{
				PdfTokenWriter.Write(stream, "1 0 0 1 ");

				PdfTokenWriter.WriteNumbers(stream, new double[] { propStoreMap, generatorAvailable });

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
		/// Closed rectangle at (rootSession, userDataLength) with width propStoreMap and height
		/// generatorAvailable, turned captionHandle degrees about its top-left corner. The top-left
		/// corner needs no rotation, so it is written directly.
		/// </summary>
		internal static void DrawRectangle(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle)
		{
			double nonStyleX, nonStyleY;

			double deferredComparer, viewAssistant;

			double railsConfig, screenHeader;

			RotatePoint(rootSession, userDataLength, rootSession + propStoreMap, userDataLength, captionHandle, out nonStyleX, out nonStyleY);

			RotatePoint(rootSession, userDataLength, rootSession + propStoreMap, userDataLength + generatorAvailable, captionHandle, out deferredComparer, out viewAssistant);

			RotatePoint(rootSession, userDataLength, rootSession, userDataLength + generatorAvailable, captionHandle, out railsConfig, out screenHeader);

			MoveTo(stream, rootSession, userDataLength);

			LineTo(stream, nonStyleX, nonStyleY);

			LineTo(stream, deferredComparer, viewAssistant);

			LineTo(stream, railsConfig, screenHeader);

			ClosePath(stream);
		}

		/// <summary>
		/// Rounded rectangle with horizontal corner radius captionHandle/2 and vertical radius
		/// urlHandle/2, turned propStoreInstance degrees about the top-left corner. Each corner is
		/// one y curve whose control point is the box corner itself. All points are computed
		/// unrotated first and then rotated in place.
		/// </summary>
		internal static void DrawRoundedRectangleWithYCurves(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle, double urlHandle, double propStoreInstance)
		{
			double cawxLocator = rootSession;

			double nonStyleX = userDataLength;

			double dataAvailable = rootSession + propStoreMap;

			double nonStyleY = userDataLength;

			double deferredComparer = rootSession + propStoreMap;

			double viewAssistant = userDataLength + generatorAvailable;

			double captionSession = rootSession;

			double screenHeader = userDataLength + generatorAvailable;

			double userHost = cawxLocator + captionHandle / 2;

			double railsConfig = nonStyleX;

			double clientData = dataAvailable - captionHandle / 2;

			double sqlCaption = nonStyleY;

			double jsonStringify = dataAvailable;

			double monitorPassword = nonStyleY + urlHandle / 2;

			double parseTree = deferredComparer;

			double nuunitAttribute = viewAssistant - urlHandle / 2;

			double qsqlResult = deferredComparer - captionHandle / 2;

			double errorPackets = viewAssistant;

			double clsCompound = captionSession + captionHandle / 2;

			double plotType = screenHeader;

			double captionService = captionSession;

			double formatError = screenHeader - urlHandle / 2;

			double smqAttribute = cawxLocator;

			double keyboardRow = nonStyleX + urlHandle / 2;

			RotatePoint(rootSession, userDataLength, dataAvailable, nonStyleY, propStoreInstance, out dataAvailable, out nonStyleY);

			RotatePoint(rootSession, userDataLength, deferredComparer, viewAssistant, propStoreInstance, out deferredComparer, out viewAssistant);

			RotatePoint(rootSession, userDataLength, captionSession, screenHeader, propStoreInstance, out captionSession, out screenHeader);

			RotatePoint(rootSession, userDataLength, userHost, railsConfig, propStoreInstance, out userHost, out railsConfig);

			RotatePoint(rootSession, userDataLength, clientData, sqlCaption, propStoreInstance, out clientData, out sqlCaption);

			RotatePoint(rootSession, userDataLength, jsonStringify, monitorPassword, propStoreInstance, out jsonStringify, out monitorPassword);

			RotatePoint(rootSession, userDataLength, parseTree, nuunitAttribute, propStoreInstance, out parseTree, out nuunitAttribute);

			RotatePoint(rootSession, userDataLength, qsqlResult, errorPackets, propStoreInstance, out qsqlResult, out errorPackets);

			RotatePoint(rootSession, userDataLength, clsCompound, plotType, propStoreInstance, out clsCompound, out plotType);

			RotatePoint(rootSession, userDataLength, captionService, formatError, propStoreInstance, out captionService, out formatError);

			RotatePoint(rootSession, userDataLength, smqAttribute, keyboardRow, propStoreInstance, out smqAttribute, out keyboardRow);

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

			CurveToY(stream, rootSession, userDataLength, userHost, railsConfig);
		}

		/// <summary>
		/// Rounded rectangle with c curves. 0.55 is close to the 0.5523 quarter-circle constant, so
		/// each corner comes out close to an elliptical quarter.
		/// </summary>
		internal static void DrawRoundedRectangle(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle, double urlHandle, double propStoreInstance)
		{
			double objWrapper = 0.55;

			double clientService = captionHandle / 2;

			double sidClient = urlHandle / 2;

			double plotLimits = rootSession + clientService;

			double plotModule = userDataLength;

			double xlsWorkbook = rootSession + propStoreMap - clientService;

			double xlsFormat = userDataLength;

			double xlsxStyle = xlsWorkbook + objWrapper * clientService;

			double pstStyle = userDataLength;

			double tinySlider = rootSession + propStoreMap;

			double gridConstant = userDataLength + sidClient - objWrapper * sidClient;

			double mtxMatrix = rootSession + propStoreMap;

			double cachConnected = userDataLength + sidClient;

			double zoomFactor = rootSession + propStoreMap;

			double menuPage = userDataLength + generatorAvailable - sidClient;

			double myspreadModule = rootSession + propStoreMap;

			double freebsdDirective = menuPage + objWrapper * sidClient;

			double credentialsParameters = rootSession + propStoreMap - clientService + objWrapper * clientService;

			double msqMemory = userDataLength + generatorAvailable;

			double vttClient = rootSession + propStoreMap - clientService;

			double dgramBase = userDataLength + generatorAvailable;

			double formatCaption = rootSession + clientService;

			double openDocument = userDataLength + generatorAvailable;

			double myfilesEngine = formatCaption - objWrapper * clientService;

			double unixClient = userDataLength + generatorAvailable;

			double environmentCmd = rootSession;

			double tablesName = userDataLength + generatorAvailable - sidClient + objWrapper * sidClient;

			double sqliteToken = rootSession;

			double sqlserverFilter = userDataLength + generatorAvailable - sidClient;

			double pgroupsGlue = rootSession;

			double oracleParser = userDataLength + sidClient;

			double sskNumber = rootSession;

			double tcpClient = userDataLength + sidClient - objWrapper * sidClient;

			double sshPacket = rootSession + clientService - objWrapper * clientService;

			double userEvent = userDataLength;

			double rtfContent = formatCaption;

			double propStoreCore = userDataLength;

			RotatePoint(rootSession, userDataLength, plotLimits, plotModule, propStoreInstance, out plotLimits, out plotModule);

			RotatePoint(rootSession, userDataLength, xlsWorkbook, xlsFormat, propStoreInstance, out xlsWorkbook, out xlsFormat);

			RotatePoint(rootSession, userDataLength, xlsxStyle, pstStyle, propStoreInstance, out xlsxStyle, out pstStyle);

			RotatePoint(rootSession, userDataLength, tinySlider, gridConstant, propStoreInstance, out tinySlider, out gridConstant);

			RotatePoint(rootSession, userDataLength, mtxMatrix, cachConnected, propStoreInstance, out mtxMatrix, out cachConnected);

			RotatePoint(rootSession, userDataLength, zoomFactor, menuPage, propStoreInstance, out zoomFactor, out menuPage);

			RotatePoint(rootSession, userDataLength, myspreadModule, freebsdDirective, propStoreInstance, out myspreadModule, out freebsdDirective);

			RotatePoint(rootSession, userDataLength, credentialsParameters, msqMemory, propStoreInstance, out credentialsParameters, out msqMemory);

			RotatePoint(rootSession, userDataLength, vttClient, dgramBase, propStoreInstance, out vttClient, out dgramBase);

			RotatePoint(rootSession, userDataLength, formatCaption, openDocument, propStoreInstance, out formatCaption, out openDocument);

			RotatePoint(rootSession, userDataLength, myfilesEngine, unixClient, propStoreInstance, out myfilesEngine, out unixClient);

			RotatePoint(rootSession, userDataLength, environmentCmd, tablesName, propStoreInstance, out environmentCmd, out tablesName);

			RotatePoint(rootSession, userDataLength, sqliteToken, sqlserverFilter, propStoreInstance, out sqliteToken, out sqlserverFilter);

			RotatePoint(rootSession, userDataLength, pgroupsGlue, oracleParser, propStoreInstance, out pgroupsGlue, out oracleParser);

			RotatePoint(rootSession, userDataLength, sskNumber, tcpClient, propStoreInstance, out sskNumber, out tcpClient);

			RotatePoint(rootSession, userDataLength, sshPacket, userEvent, propStoreInstance, out sshPacket, out userEvent);

			RotatePoint(rootSession, userDataLength, rtfContent, propStoreCore, propStoreInstance, out rtfContent, out propStoreCore);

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
		internal static void DrawPolygon(System.IO.Stream stream, double[] rootSession)
		{
			MoveTo(stream, rootSession[0], rootSession[1]);

			for (int i = 2; i < rootSession.Length; i = i + 2)
			{
				LineTo(stream, rootSession[i], rootSession[i + 1]);
			}

			ClosePath(stream);
		}

		/// <summary>
		/// One closed subpath per polygon. With the even-odd fill these can form holes.
		/// </summary>
		internal static void DrawPolygons(System.IO.Stream stream, double[][] rootSession)
		{
			for (int i = 0; i < rootSession.Length; i++)
			{
				DrawPolygon(stream, rootSession[i]);
			}
		}

		/// <summary>
		/// Ellipse in the box (rootSession, userDataLength, propStoreMap, generatorAvailable) drawn
		/// as four c curves. It starts at the right middle point and is turned captionHandle
		/// degrees about the box's top-left corner. No h is written, but the last curve ends at the
		/// start point.
		/// </summary>
		internal static void DrawEllipse(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle)
		{
			double matcherResult = 0.55;

			double searchWord = propStoreMap / 2;

			double searchForm = generatorAvailable / 2;

			double convCoords = rootSession + propStoreMap;

			double convServer = userDataLength + searchForm;

			double viewRobot = rootSession + propStoreMap;

			double faxDocument = userDataLength + searchForm + matcherResult * searchForm;

			double socketFilter = rootSession + searchWord + matcherResult * searchWord;

			double identifierSession = userDataLength + generatorAvailable;

			double brandManager = rootSession + searchWord;

			double sendcharHelper = userDataLength + generatorAvailable;

			double indexMax = rootSession + searchWord - matcherResult * searchWord;

			double billCount = userDataLength + generatorAvailable;

			double engineOn = rootSession;

			double quitParent = userDataLength + searchForm + matcherResult * searchForm;

			double escapeParsed = rootSession;

			double extractColor = userDataLength + searchForm;

			double escapeChild = rootSession;

			double extractArray = userDataLength + searchForm - matcherResult * searchForm;

			double appAccess = rootSession + searchWord - matcherResult * searchWord;

			double userPassword = userDataLength;

			double responseData = rootSession + searchWord;

			double responseCur = userDataLength;

			double calloutCurrent = rootSession + searchWord + matcherResult * searchWord;

			double anchorArgument = userDataLength;

			double shmSegment = rootSession + propStoreMap;

			double factoryImage = userDataLength + searchForm - matcherResult * searchForm;

			double carouselToolbar = rootSession + propStoreMap;

			double netlistName = userDataLength + searchForm;

			RotatePoint(rootSession, userDataLength, convCoords, convServer, captionHandle, out convCoords, out convServer);

			RotatePoint(rootSession, userDataLength, viewRobot, faxDocument, captionHandle, out viewRobot, out faxDocument);

			RotatePoint(rootSession, userDataLength, socketFilter, identifierSession, captionHandle, out socketFilter, out identifierSession);

			RotatePoint(rootSession, userDataLength, brandManager, sendcharHelper, captionHandle, out brandManager, out sendcharHelper);

			RotatePoint(rootSession, userDataLength, indexMax, billCount, captionHandle, out indexMax, out billCount);

			RotatePoint(rootSession, userDataLength, engineOn, quitParent, captionHandle, out engineOn, out quitParent);

			RotatePoint(rootSession, userDataLength, escapeParsed, extractColor, captionHandle, out escapeParsed, out extractColor);

			RotatePoint(rootSession, userDataLength, escapeChild, extractArray, captionHandle, out escapeChild, out extractArray);

			RotatePoint(rootSession, userDataLength, appAccess, userPassword, captionHandle, out appAccess, out userPassword);

			RotatePoint(rootSession, userDataLength, responseData, responseCur, captionHandle, out responseData, out responseCur);

			RotatePoint(rootSession, userDataLength, calloutCurrent, anchorArgument, captionHandle, out calloutCurrent, out anchorArgument);

			RotatePoint(rootSession, userDataLength, shmSegment, factoryImage, captionHandle, out shmSegment, out factoryImage);

			RotatePoint(rootSession, userDataLength, carouselToolbar, netlistName, captionHandle, out carouselToolbar, out netlistName);

			MoveTo(stream, convCoords, convServer);

			CurveTo(stream, viewRobot, faxDocument, socketFilter, identifierSession, brandManager, sendcharHelper);

			CurveTo(stream, indexMax, billCount, engineOn, quitParent, escapeParsed, extractColor);

			CurveTo(stream, escapeChild, extractArray, appAccess, userPassword, responseData, responseCur);

			CurveTo(stream, calloutCurrent, anchorArgument, shmSegment, factoryImage, carouselToolbar, netlistName);
		}

		/// <summary>
		/// Elliptical arc turned propStoreInstance degrees about (rootSession, userDataLength).
		/// activeHandler 0 draws an open arc, 1 a pie slice from the centre, and 2 a chord closed
		/// by h. Segments are split as in EllipticalArcToBeziers.
		/// </summary>
		internal static void DrawArc(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle, double urlHandle, double propStoreInstance, int activeHandler)
		{
			double maxCount;

			int cacheManager;

			if (System.Math.Abs(urlHandle) <= 90)
			{
				maxCount = urlHandle;

				cacheManager = 1;
			}
			else
			{
				cacheManager = (int)System.Math.Ceiling(System.Math.Abs(urlHandle) / 90);

				maxCount = urlHandle / cacheManager;
			}

			double singleParse = propStoreMap / 2;

			double themeBuilder = generatorAvailable / 2;

			double tmwParaMix = (double)(maxCount * System.Math.PI / 360);

			double objBuilder = tmwParaMix == 0 ? 0 : (double)System.Math.Abs((4 * (1 - System.Math.Cos(tmwParaMix))) / (3 * System.Math.Sin(tmwParaMix)));

			bool portalUrl = true;

			for (int i = 0; i < cacheManager; i++)
			{
				double backupState = rootSession + propStoreMap / 2;

				double drawData = userDataLength + generatorAvailable / 2;

				double fileManual = (double)((captionHandle + i * maxCount) * System.Math.PI / 180);

				double sourceTable = (double)((captionHandle + (i + 1) * maxCount) * System.Math.PI / 180);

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
				RotatePoint(rootSession, userDataLength, backupState, drawData, propStoreInstance, out backupState, out drawData);

				RotatePoint(rootSession, userDataLength, sourceRow[0], sourceRow[1], propStoreInstance, out sourceRow[0], out sourceRow[1]);

				RotatePoint(rootSession, userDataLength, sourceRow[2], sourceRow[3], propStoreInstance, out sourceRow[2], out sourceRow[3]);

				RotatePoint(rootSession, userDataLength, sourceRow[4], sourceRow[5], propStoreInstance, out sourceRow[4], out sourceRow[5]);

				RotatePoint(rootSession, userDataLength, sourceRow[6], sourceRow[7], propStoreInstance, out sourceRow[6], out sourceRow[7]);

				// Only the first segment begins a subpath. Later segments continue from the
				// previous end point, which equals their start.
				if (portalUrl)
				{
					switch (activeHandler)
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
			if (activeHandler == 1 || activeHandler == 2)
			{
				ClosePath(stream);
			}
		}

		/// <summary>
		/// One cubic curve from (rootSession, userDataLength), written as its own subpath.
		/// </summary>
		internal static void DrawBezier(System.IO.Stream stream, double rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle, double urlHandle, double propStoreInstance, double activeHandler)
		{
			MoveTo(stream, rootSession, userDataLength);

			CurveTo(stream, propStoreMap, generatorAvailable, captionHandle, urlHandle, propStoreInstance, activeHandler);
		}

		/// <summary>
		/// Closed path of curves from a flat array: a start pair, then groups of six values. The
		/// length must be 2 + 6k.
		/// </summary>
		internal static void DrawClosedCurve(System.IO.Stream stream, double[] rootSession)
		{
			MoveTo(stream, rootSession[0], rootSession[1]);

			for (int i = 2; i < rootSession.Length; i = i + 6)
			{
				CurveTo(stream, rootSession[i], rootSession[i + 1], rootSession[i + 2], rootSession[i + 3], rootSession[i + 4], rootSession[i + 5]);
			}

			ClosePath(stream);
		}

		/// <summary>
		/// Draws the XObject rootSession inside a box at (userDataLength, propStoreMap) of size
		/// generatorAvailable x captionHandle, turned urlHandle degrees. parentQuery and
		/// dataAvailable multiply the scale, so -1 mirrors the image along that axis. The image is
		/// wrapped in q/Q so the matrices do not leak to later content.
		/// </summary>
		internal static void DrawXObject(System.IO.Stream stream, string rootSession, double userDataLength, double propStoreMap, double generatorAvailable, double captionHandle, double urlHandle, double propStoreInstance, double activeHandler, int parentQuery, int dataAvailable)
		{
			// The angle is negated because the page y axis points down, so a positive caller angle
			// turns the same way as RotatePoint.
			urlHandle = -urlHandle;

			double yahooValidator = System.Math.Sin(System.Math.PI * urlHandle / 180);

			double browserElement = System.Math.Cos(System.Math.PI * urlHandle / 180);

			// Default origin is the box's lower edge (y + height on the page), rotated about the
			// top-left corner. The image unit square is placed from there using the negative y
			// scale below.
			double builderOf = userDataLength - captionHandle * yahooValidator;

			double sessionFormat = propStoreMap + captionHandle * browserElement;

			// When the image is mirrored, the origin moves to the opposite corner so that the
			// mirrored image still covers the same box. RotatePoint turns that corner by the
			// original angle.
			if (parentQuery == -1 && dataAvailable == -1)
			{
				RotatePoint(userDataLength, propStoreMap, userDataLength + generatorAvailable, propStoreMap, -urlHandle, out builderOf, out sessionFormat);
			}
			else if (parentQuery == -1)
			{
				builderOf = userDataLength;

				sessionFormat = propStoreMap;
			}
			else if (dataAvailable == -1)
			{
				RotatePoint(userDataLength, propStoreMap, userDataLength + generatorAvailable, propStoreMap + captionHandle, -urlHandle, out builderOf, out sessionFormat);
			}

			PdfTokenWriter.Write(stream, "q\n");

			PdfTokenWriter.WriteNumbers(stream, new double[] { browserElement, yahooValidator, -yahooValidator, browserElement, builderOf, sessionFormat });

			PdfTokenWriter.Write(stream, "cm\n");

			// Scales the unit square to width and height, applying the mirror signs. The height is
			// negated so the image is not upside down in the y-down system.
			PdfTokenWriter.WriteNumbers(stream, new double[] { propStoreInstance * dataAvailable, 0, 0, -activeHandler * parentQuery, 0, 0 });

			PdfTokenWriter.Write(stream, "cm\n");

			PdfTokenWriter.Write(stream, rootSession + " Do\nQ\n");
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
