using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a rectangle.
	/// </summary>
	public class PdfVisualRectangle
	{
		private double left; 
		private double top; 
		private double width; 
		private double height;

		/// <summary>
		/// Creates new PdfVisualRectangle object.
		/// </summary>
		public PdfVisualRectangle()
		{
		}

		/// <summary>
		/// Creates new PdfVisualRectangle object.
		/// </summary>
		/// <param name="left">A value indicating left coordinate of the new rectangle.</param>
		/// <param name="top">A value indicating top coordinate of the new rectangle.</param>
		/// <param name="width">A value indicating width of the new rectangle.</param>
		/// <param name="height">A value indicating height of the new rectangle.</param>
		public PdfVisualRectangle(double left, double top, double width, double height)
		{
			// Left and top are stored directly and may be any value, including negative.
			this.left = left;
			this.top = top;
			// Width and height go through the property setters so negative sizes are rejected here
			// as well.
			this.Width = width;
			this.Height = height;
		}

		/// <summary>
		/// Creates new PdfVisualRectangle object.
		/// </summary>
		/// <param name="source">Copies left, top, width and height values from the source rectangle.</param>
		public PdfVisualRectangle(PdfVisualRectangle source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source"); 
			}

			// Fields are copied directly, so the copy keeps the source's values without re-running
			// the setter checks.
			this.left = source.left;
			this.top = source.top;
			this.width = source.width;
			this.height = source.height;
		}

		/// <summary>
		/// Gets or sets a value indicating left coordinate of this PdfVisualRectangle.
		/// </summary>
		public double Left
		{
			get
			{
				return this.left;
			}

			set
			{
				this.left = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating top coordinate of this PdfVisualRectangle.
		/// </summary>
		public double Top
		{
			get
			{
				return this.top;
			}

			set
			{
				this.top = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating width of this PdfVisualRectangle.
		/// </summary>
		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				// A zero width is allowed; only negative values are rejected.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
				}
				this.width = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating height of this PdfVisualRectangle.
		/// </summary>
		public double Height
		{
			get
			{
				return this.height;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
				}
				this.height = value;
			}
		}

		/// <summary>
		/// Returns a value indicating whether this PdfVisualRectangle intersects another PdfVisualRectangle.
		/// </summary>
		/// <param name="visualRectangle">The PdfVisualRectangle to be checked for intersection.</param>
		/// <returns>True if this PdfVisualRectangle intersects visualRectangle, else false.</returns>
		public bool IntersectsWith(PdfVisualRectangle visualRectangle)
		{
			bool ans = false;

			if (visualRectangle != null)
			{
				// Edges count as overlap, so rectangles that only touch share a boundary and
				// return true. For example, a rectangle at left 0 with width 10 and one at left 10
				// intersect. A null argument returns false instead of throwing.
				ans = (visualRectangle.Left <= this.Left + this.Width) && (visualRectangle.Left + visualRectangle.Width >= this.Left) && (visualRectangle.Top <= this.Top + this.Height) && (visualRectangle.Top + visualRectangle.Height >= this.Top);
			}

			return ans;
		}

		/// <summary>
		/// Returns a value indicating whether specified PdfPoint is within this PdfVisualRectangle.
		/// </summary>
		/// <param name="point">The PdfPoint to be checked for inclusion in this PdfVisualRectangle.</param>
		/// <returns>True if the point is inside rectangle, else false.</returns>
		public bool IsPointInRectangle(PdfPoint point)
		{
			if (point == null)
			{
				throw new ArgumentNullException("point"); 
			}

			return this.IsPointInRectangle(point.X, point.Y); 
		}

		/// <summary>
		/// Returns a value indicating whether specified point is within this PdfVisualRectangle
		/// </summary>
		/// <param name="x">x-coordinate of point.</param>
		/// <param name="y">y-coordinate of point.</param>
		/// <returns>True if the point is inside rectangle, else false.</returns>
		public bool IsPointInRectangle(double x, double y)
		{
			// Bounds are inclusive on all four sides, so a point on the edge counts as inside;
			// with a zero size only the corner point matches.
			return (x >= this.left) && (x <= (this.left + this.width)) && (y >= this.top) && (y <= (this.top + this.height));
		}

		/// <summary>
		/// Returns a string that represents this PdfVisualRectangle.
		/// </summary>
		/// <returns>A string that represents this PdfVisualRectangle.</returns>
		public override string ToString()
		{
			// Invariant culture keeps the decimal separator independent of the current locale, and
			// up to six fractional digits are kept, so 1.5 prints as 1.5 and 2 prints as 2.
			return String.Format(CultureInfo.InvariantCulture, "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", new object[] { this.left, this.top, this.width, this.height });
		}
	}
}
