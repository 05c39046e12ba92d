/*
 * Represents a drawn or clipping path as its segments plus the pen, brush and fill mode, all
 * filled in through internal setters. VisualBounds gathers the segment points, and ToString and
 * GetContentStreamString join each segment's readable text or operator text, one CRLF-terminated
 * line per segment.
 */
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfPathVisualObject : PdfVisualObject
	{
		#region Private fields.

		PdfPathItemCollection _PathItems;
		PdfFillMode _FillMode;
		PdfPen _Pen;
		PdfBrush _Brush;
		bool _IsClippingPath;

		#endregion Private fields.

		#region Constructor.

		internal PdfPathVisualObject(PdfContentStreamContainer owner)
			: base(owner)
		{
		}

		#endregion Constructor.

		#region Public methods and properties.

		public PdfPathItemCollection PathItems
		{
			get
			{
				return _PathItems;
			}
			internal set
			{
				_PathItems = value;
			}
		}

		public PdfFillMode FillMode
		{
			get
			{
				return _FillMode;
			}
			internal set
			{
				_FillMode = value;
			}
		}

		public PdfPen Pen
		{
			get
			{
				return _Pen;
			}
			internal set
			{
				_Pen = value;
			}
		}

		public PdfBrush Brush
		{
			get
			{
				return _Brush;
			}
			internal set
			{
				_Brush = value;
			}
		}

		public bool IsClippingPath
		{
			get
			{
				return _IsClippingPath;
			}
			internal set
			{
				_IsClippingPath = value;
			}
		}

		public override PdfVisualRectangle VisualBounds
		{
			get
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;

				// An empty path, or a lone segment with no points such as a close-subpath, yields
				// a zero-size rectangle at the origin instead of the sentinel extremes.
				if (_PathItems.Count == 0 || (_PathItems.Count == 1 && _PathItems[0].Points == null))
				{
					minX = minY = maxX = maxY = 0;
				}
				else
				{
					// Curve control points are included, so the box can be larger than the drawn
					// curve. Segments without points are skipped.
					for (int pathItemIndex = 0; pathItemIndex < _PathItems.Count; pathItemIndex++)
					{
						PdfPoint[] points = _PathItems[pathItemIndex].Points;
						if (points != null)
						{
							for (int pointIndex = 0; pointIndex < points.Length; pointIndex++)
							{
								if (minX > points[pointIndex].X)
								{
									minX = points[pointIndex].X;
								}

								if (minY > points[pointIndex].Y)
								{
									minY = points[pointIndex].Y;
								}

								if (maxX < points[pointIndex].X)
								{
									maxX = points[pointIndex].X;
								}

								if (maxY < points[pointIndex].Y)
								{
									maxY = points[pointIndex].Y;
								}
							}
						}
					}
				}

				// Widens each side by half the pen width, because a stroke straddles the path.
				// Points spanning 0 to 100 with a pen of width 2 give -1 to 101, a width of 102.
				if (_Pen != null)
				{
					minX -= _Pen.Width / 2;
					minY -= _Pen.Width / 2;
					maxX += _Pen.Width / 2;
					maxY += _Pen.Width / 2;
				}

				return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}

		#endregion Public methods and properties.

		public override string ToString()
		{
			StringBuilder resultBuilder = new StringBuilder();

			for (int i = 0; i < _PathItems.Count; i++)
			{
				resultBuilder.Append(_PathItems[i].ToString() + "\r\n");
			}

			return resultBuilder.ToString();
		}

		internal string GetContentStreamString()
		{
			StringBuilder resultBuilder = new StringBuilder();

			// Each segment's operator text ends with CRLF, including the last, so consecutive
			// outputs can be concatenated without extra separators.
			for (int i = 0; i < _PathItems.Count; i++)
			{
				resultBuilder.Append(_PathItems[i].GetContentStreamString() + "\r\n");
			}

			return resultBuilder.ToString();
		}
	}
}
