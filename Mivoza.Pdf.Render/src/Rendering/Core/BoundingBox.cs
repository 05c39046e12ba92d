using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// BoundingBox.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BoundingBox
	{
		/// <summary>
		/// X1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int X1;
		/// <summary>
		/// Y1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Y1;
		/// <summary>
		/// X2.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int X2;
		/// <summary>
		/// Y2.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Y2;

		#region Constructors

		///
		/// Default constructor.
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BoundingBox()
		{
		} // constructor

		///
		/// Constructor with init values.
		///
		/// <param name="x1"> x1.</param>
		/// <param name="y1"> y1.</param>
		/// <param name="x2"> x2.</param>
		/// <param name="y2"> y2.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BoundingBox(int x1, int y1, int x2, int y2)
		{
			X1 = x1; X2 = x2; Y1 = y1; Y2 = y2;
		} // constructor

		///
		/// Copy constructor.
		///
		/// <param name="src"> src.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BoundingBox(BoundingBox src)
		{
			X1 = src.X1; Y1 = src.Y1; X2 = src.X2; Y2 = src.Y2;
		} // constructor

		/// <summary>
		/// BoundingBox works with integer values so doubles must be converted to integers.
		/// This constructor ensures that Bounding box is in range new bounding box is bigger to
		/// contain all requested pixels.
		/// </summary>
		/// <param name="x1"> x1.</param>
		/// <param name="y1"> y1.</param>
		/// <param name="x2"> x2.</param>
		/// <param name="y2"> y2.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public BoundingBox(double x1, double y1, double x2, double y2)
		{
			// Corners may arrive in either order; they are swapped so that X1 <= X2 and Y1 <= Y2
			// before rounding.
			if (x1 > x2) // normalize
			{
				double temp = x2; x2 = x1; x1 = temp;
			}
			if (y1 > y2) // normalize
			{
				double temp = y2; y2 = y1; y1 = temp;
			}
			// The small epsilon stops coordinates that are integers up to rounding noise, such as
			// 9.9999 or 10.0001, from widening the box by a whole pixel.
			const double epsillon = 0.001;
			X1 = (int)Math.Floor(x1 + epsillon);
			Y1 = (int)Math.Floor(y1 + epsillon);
			// Ceiling on the far edge together with floor on the near edge keeps every covered
			// pixel, so 1.2..3.4 becomes 1..4.
			X2 = (int)Math.Ceiling(x2 - epsillon);
			Y2 = (int)Math.Ceiling(y2 - epsillon);
		}

		#endregion

		
		/// <summary>
		/// Width.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Width
		{
			get { return X2 - X1; }
		} 

		/// <summary>
		/// Height.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Height
		{
			get { return (Y2 - Y1); }
		}

		#region Methods

		///
		/// Normalize.
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Normalize()
		{
			if (X1 > X2)
			{
				int t = X2; X2 = X1; X1 = t;
			}
			if (Y1 > Y2)
			{
				int t = Y2; Y2 = Y1; Y1 = t;
			}
		}// normalize

		///
		/// ToArray.
		///
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] ToArray()
		{
			return new double[] {X1, Y1, X2, Y2};
		}

		#endregion
		
		///
		/// Intersect.
		///
		/// <param name="a"> a.</param>
		/// <param name="b"> b.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static BoundingBox Intersect(BoundingBox a, BoundingBox b)
		{
			// A box with X1 > X2 is treated as unset, so the other box is returned as is, shared
			// rather than copied.
			if (a.X1 > a.X2)
				return b;

			if (b.X1 > b.X2)
				return a;

			BoundingBox c = new BoundingBox(0, 0, 0, 0);

			// A zero-width box on either side yields an all-zero box.
			if (a.X1 == a.X2 || b.X1 == b.X2)
				return c;

			c.X1 = a.X1 < b.X1 ? b.X1 : a.X1;
			c.Y1 = a.Y1 < b.Y1 ? b.Y1 : a.Y1;
			c.X2 = a.X2 > b.X2 ? b.X2 : a.X2;
			c.Y2 = a.Y2 > b.Y2 ? b.Y2 : a.Y2;
			// Boxes that do not overlap collapse to all zeros instead of keeping inverted corners.
			if (c.X2 < c.X1 || c.Y2 < c.Y1)
			{
				c.X1 = c.Y1 = c.X2 = c.Y2 = 0;
			}
			return c;
		}// intersect

		///
		/// Intersect.
		///
		/// <param name="a"> a.</param>
		/// <param name="b"> b.</param>
		/// <param name="r"> r.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Intersect(BoundingBox a, BoundingBox b, ref BoundingBox r)
		{
			if (a.X1 > a.X2)
			{
				// The ref target is replaced with the other box itself, so later writes through r
				// change that box.
				r = b; return;
			}
			if (b.X1 > b.X2)
			{
				r = a; return;
			}
			if (a.X1 == a.X2 || b.X1 == b.X2)
			{
				r.X1 = r.Y1 = r.X2 = r.Y2 = 0; return;
			}
			r.X1 = a.X1 < b.X1 ? b.X1 : a.X1;
			r.Y1 = a.Y1 < b.Y1 ? b.Y1 : a.Y1;
			r.X2 = a.X2 > b.X2 ? b.X2 : a.X2;
			r.Y2 = a.Y2 > b.Y2 ? b.Y2 : a.Y2;
			if (r.X2 < r.X1 || r.Y2 < r.Y1)
			{
				r.X1 = r.Y1 = r.X2 = r.Y2 = 0;
				return;
			}
		}// intersect

		///
		/// Union.
		///
		/// <param name="a"> a.</param>
		/// <param name="b"> b.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static BoundingBox Union(BoundingBox a, BoundingBox b)
		{
			// An unset box on either side is returned as is; a zero-width box gives way to the
			// other, so a default-constructed box works as an empty start.
			BoundingBox c = new BoundingBox(0, 0, 0, 0);
			if (a.X1 > a.X2)
			{
				return a;
			}
			if (b.X1 > b.X2)
			{
				return b;
			}
			if (a.X1 == a.X2)
			{
				return b;
			}
			if (b.X1 == b.X2)
			{
				return a;
			}
			c.X1 = a.X1 < b.X1 ? a.X1 : b.X1;
			c.Y1 = a.Y1 < b.Y1 ? a.Y1 : b.Y1;
			c.X2 = a.X2 > b.X2 ? a.X2 : b.X2;
			c.Y2 = a.Y2 > b.Y2 ? a.Y2 : b.Y2;
			return c;
		} // Union

		///
		/// AreEqual.
		///
		/// <param name="a"> a.</param>
		/// <param name="b"> b.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool AreEqual(BoundingBox a, BoundingBox b)
		{
			return
				a.X1 == b.X1 &&
					a.Y1 == b.Y1 &&
					a.X2 == b.X2 &&
					a.Y2 == b.Y2
					;
		}// AreEqual    

		///
		/// ToString.
		///
		public override string ToString()
		{
			return string.Format("[{0} {1} {2} {3}]", X1, Y1, X2, Y2);
		}
	}// BoundingBox
}// namespace Core
