/*
 * Builds a vector path by writing PDF path operators into a block stream. It tracks the current
 * point, the start of the current subpath, and a reflected control point for smooth curves. The
 * public methods take absolute coordinates; the internal relative variants add their offsets to
 * the current point and call the absolute ones. Coordinates passed to the drawing methods,
 * including Bézier control points and shape corners, widen a min/max box that AllocateCommand
 * returns as a rectangle. AddRectangle, AddEllipse, AddArc and AddRoundRectangle only widen that
 * box and leave the current point unchanged.
 */
namespace Mivoza.Pdf.Graphics
{
	using System;

	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.NetStandard;

	public class PdfPath
	{
		#region Constructors

		public PdfPath()
		{
			this.pathStream = new PdfBlockStream();
			this.currentPoint = new PdfPoint();
			this.subpathStart = new PdfPoint();
			this.reflectedControlPoint = null;

			// Starting the minimums at MaxValue and the maximums at MinValue lets the first
			// UpdateBounds call set all four edges from that single point.
			this.minX = this.minY = double.MaxValue;
			this.maxX = this.maxY = double.MinValue;
		}

		#endregion



		#region Properties

		private double minX;
		private double minY;
		private double maxX;
		private double maxY;
		private PdfBlockStream pathStream;
		private PdfPoint subpathStart;
		private PdfPoint currentPoint;
		/// <summary>
		/// Mirror of the last curve's final control point about its end point, or null after a
		/// move, line or polyline. The smooth-curve methods use it as their first control point.
		/// </summary>
		private PdfPoint reflectedControlPoint;

		internal PdfBlockStream NavigateMemory
		{
			get
			{
				return this.pathStream;
			}
		}

		internal PdfPoint CurrentPoint
		{
			get
			{
				return this.currentPoint;
			}
		}

		internal PdfVisualRectangle AllocateCommand
		{
			get
			{
				// Built from the tracked extremes: points (1,5) and (4,2) give a rectangle at
				// (1,2) with width 3 and height 3.
				return new PdfVisualRectangle(this.minX, this.minY, this.maxX - this.minX, this.maxY - this.minY);
			}
		}

		#endregion



		#region Methods

		private void UpdateBounds(double x, double y)
		{
			if (x < this.minX)
			{
				this.minX = x;
			}
			if (y < this.minY)
			{
				this.minY = y;
			}
			if (x > this.maxX)
			{
				this.maxX = x;
			}
			if (y > this.maxY)
			{
				this.maxY = y;
			}
		}

        public void AddPath(PdfPath path)
        {
            // Only the other path's operator bytes are appended; this path's bounds, current point
            // and subpath start stay as they were.
            path.NavigateMemory.WriteTo(this.pathStream);
        }

		public void StartSubpath(double x, double y)
		{
			this.currentPoint.X = x;
			this.currentPoint.Y = y;
			this.subpathStart.X = x;
			this.subpathStart.Y = y;

			ContentStreamWriter.MoveTo(this.pathStream, x, y);
			// A move ends any curve chain, so the next smooth curve falls back to the current
			// point for its first control point.
			this.reflectedControlPoint = null;

			this.UpdateBounds(x, y);
		}
		

		internal void HideOptions(double dx, double dy)
		{
			// Relative move: the offsets are added to the current point, which also becomes the
			// new subpath start.
			this.currentPoint.X = this.currentPoint.X + dx;
			this.currentPoint.Y = this.currentPoint.Y + dy;
			this.subpathStart.X = this.currentPoint.X;
			this.subpathStart.Y = this.currentPoint.Y;

			ContentStreamWriter.MoveTo(this.pathStream, this.currentPoint.X, this.currentPoint.Y);
			this.reflectedControlPoint = null;

			this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
		}

		public void AddLineTo(double x, double y)
		{
			this.currentPoint.X = x;
			this.currentPoint.Y = y;

			ContentStreamWriter.LineTo(this.pathStream, x, y);
			this.reflectedControlPoint = null;

			this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
		}

		internal void RemoveConfig(double dx, double dy)
		{
			// Relative line: the offsets are added to the current point before the line operator
			// is written.
			this.currentPoint.X = this.currentPoint.X + dx;
			this.currentPoint.Y = this.currentPoint.Y + dy;

			ContentStreamWriter.LineTo(this.pathStream, this.currentPoint.X, this.currentPoint.Y);
			this.reflectedControlPoint = null;

			this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
		}

		public void AddPolyLineTo(PdfPoint[] points)
		{
            if (points == null)
            {
                throw new ArgumentNullException("points", "points cannot be null.");
            }

            for (int i = 0; i < points.Length; i++)
			{
				ContentStreamWriter.LineTo(this.pathStream, points[i].X, points[i].Y);
				this.UpdateBounds(points[i].X, points[i].Y);
			}

			// Only the last point becomes the current point; subpathStart is left alone because no
			// move operator is written.
			this.currentPoint.X = points[points.Length - 1].X;
			this.currentPoint.Y = points[points.Length - 1].Y;
			this.reflectedControlPoint = null;
		}

		public void AddPolygon(PdfPoint[] points)
		{
			if (points == null || points.Length == 0)
			{
				throw new ArgumentNullException("points", "points cannot be null or empty.");
			}

			// The first vertex starts the subpath and is added to the bounds.
			ContentStreamWriter.MoveTo(this.pathStream, points[0].X, points[0].Y);
			this.subpathStart.X = points[0].X;
			this.subpathStart.Y = points[0].Y;
			this.UpdateBounds(points[0].X, points[0].Y);
			
			for (int i = 1; i < points.Length; i++)
			{
				ContentStreamWriter.LineTo(this.pathStream, points[i].X, points[i].Y);
				this.UpdateBounds(points[i].X, points[i].Y);
			}

			ContentStreamWriter.ClosePath(this.pathStream);
			this.currentPoint.X = points[points.Length - 1].X;
			this.currentPoint.Y = points[points.Length - 1].Y;
			this.reflectedControlPoint = null;
		}

		public void AddArc(double left, double top, double width, double height, double startAngle, double sweepAngle)
		{
			ContentStreamWriter.DrawArc(this.pathStream, left, top, width, height, startAngle, sweepAngle, 0, 0);
			// Only the two opposite corners of the enclosing rectangle widen the bounds; the
			// current point does not move.
			this.UpdateBounds(left, top);
			this.UpdateBounds(left + width, top + height);
		}

		public void AddRectangle(double left, double top, double width, double height)
		{
			ContentStreamWriter.DrawRectangle(this.pathStream, left, top, width, height, 0);
			this.UpdateBounds(left, top);
			this.UpdateBounds(left + width, top + height);
		}

		public void AddRoundRectangle(double left, double top, double width, double height, double ellipseWidth, double ellipseHeight)
		{
			ContentStreamWriter.DrawRoundedRectangleWithYCurves(this.pathStream, left, top, width, height, ellipseWidth, ellipseHeight, 0);
			this.UpdateBounds(left, top);
			this.UpdateBounds(left + width, top + height);
		}

		public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			ContentStreamWriter.CurveTo(this.pathStream, x1, y1, x2, y2, x3, y3);
			
			this.currentPoint.X = x3;
			this.currentPoint.Y = y3;
			// Mirrors the second control point about the end point: with (x2,y2) = (4,6) and end
			// (5,8), the stored point is (6,10).
			this.reflectedControlPoint = new PdfPoint((x3 + (x3 - x2)), (y3 + (y3 - y2)));
			
			this.UpdateBounds(x1, y1);
			this.UpdateBounds(x2, y2);
			this.UpdateBounds(x3, y3);
		}

		internal void ResolveMemory(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
		{
			// All three offsets are measured from the current point at the time of the call, not
			// from each other.
			this.AddBezierTo(this.currentPoint.X + dx1, this.currentPoint.Y + dy1, this.currentPoint.X + dx2, this.currentPoint.Y + dy2, this.currentPoint.X + dx3, this.currentPoint.Y + dy3);
		}

		/// <summary>
		/// Smooth cubic: the first control point is the stored reflection when one exists,
		/// otherwise the current point itself. The bounds include whichever point was chosen.
		/// </summary>
		internal void SortTextFile(double x2, double y2, double x3, double y3)
		{
			if (this.reflectedControlPoint != null)
			{
				ContentStreamWriter.CurveTo(this.pathStream, this.reflectedControlPoint.X, this.reflectedControlPoint.Y, x2, y2, x3, y3);
				this.UpdateBounds(this.reflectedControlPoint.X, this.reflectedControlPoint.Y);
			}
			else
			{
				ContentStreamWriter.CurveTo(this.pathStream, this.currentPoint.X, this.currentPoint.Y, x2, y2, x3, y3);
				this.UpdateBounds(this.currentPoint.X, this.currentPoint.Y);
			}

			this.UpdateBounds(x2, y2);
			this.UpdateBounds(x3, y3);
			
			this.currentPoint.X = x3;
			this.currentPoint.Y = y3;
			this.reflectedControlPoint = new PdfPoint((x3 + (x3 - x2)), (y3 + (y3 - y2)));
		}

		internal void FreePlugin(double dx2, double dy2, double dx3, double dy3)
		{
			this.SortTextFile((this.currentPoint.X + dx2), (this.currentPoint.Y + dy2), (this.currentPoint.X + dx3), (this.currentPoint.Y + dy3));
		}

		internal void QuadraticCurveTo(double controlX, double controlY, double x, double y)
		{
			// Raises the quadratic to a cubic by placing each cubic control two thirds of the way
			// from an end point toward the quadratic control. From (0,0) with control (3,3) to
			// (6,0), the controls are (2,2) and (4,2).
			double firstControlX = ((controlX * 2) + this.currentPoint.X) / 3;
			double firstControlY = ((controlY * 2) + this.currentPoint.Y) / 3;
			double secondControlX = ((controlX * 2) + x) / 3;
			double secondControlY = ((controlY * 2) + y) / 3;

			ContentStreamWriter.CurveTo(this.pathStream, firstControlX, firstControlY, secondControlX, secondControlY, x, y);
			
			this.currentPoint.X = x;
			this.currentPoint.Y = y;
			
			this.UpdateBounds(firstControlX, firstControlY);
			this.UpdateBounds(secondControlX, secondControlY);
			this.UpdateBounds(x, y);
			
			// The reflection uses the quadratic control, not the cubic ones; in the example above
			// it is (9,-3).
			this.reflectedControlPoint = new PdfPoint((x + (x - controlX)), (y + (y - controlY)));
		}

		internal void Uncheck(double dControlX, double dControlY, double dx, double dy)
		{
			this.QuadraticCurveTo((this.currentPoint.X + dControlX), (this.currentPoint.Y + dControlY), (this.currentPoint.X + dx), (this.currentPoint.Y + dy));
		}

		/// <summary>
		/// Smooth quadratic: the control is the stored reflection, or the current point when none
		/// is stored. A control on the start point draws a straight segment to (x, y).
		/// </summary>
		internal void ListDevice(double x, double y)
		{
			if (this.reflectedControlPoint != null)
			{
				this.QuadraticCurveTo(this.reflectedControlPoint.X, this.reflectedControlPoint.Y, x, y);
			}
			else
			{
				this.QuadraticCurveTo(this.currentPoint.X, this.currentPoint.Y, x, y);
			}
		}

		internal void AttachStub(double dx, double dy)
		{
			this.ListDevice(this.currentPoint.X + dx, this.currentPoint.Y + dy);
		}

		public void AddPolyBezierTo(PdfPoint[] points)
		{
			if (points == null)
			{
				throw new ArgumentNullException("points", "points cannot be null.");
			}
			
			if (points.Length < 3)
			{
				throw new ArgumentException("points array must have at least 3 elements.", "points");
			}

			// Points are consumed three at a time as two controls and an end point. Each triple
			// goes through AddBezierTo, so the current point and reflection follow the last curve.
			for (int i = 0; i < points.Length; i += 3)
			{
				this.AddBezierTo(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y, points[i + 2].X, points[i + 2].Y);
			}
		}

		public void AddEllipse(double left, double top, double width, double height)
		{
			ContentStreamWriter.DrawEllipse(this.pathStream, left, top, width, height, 0);
			
			this.UpdateBounds(left, top);
			this.UpdateBounds(left + width, top + height);
		}

		public void CloseSubpath()
		{
			// The current point returns to the subpath start recorded by the last StartSubpath,
			// relative move or AddPolygon.
			this.currentPoint.X = this.subpathStart.X;
			this.currentPoint.Y = this.subpathStart.Y;

			ContentStreamWriter.ClosePath(this.pathStream);
		}

		#endregion
	}
}
