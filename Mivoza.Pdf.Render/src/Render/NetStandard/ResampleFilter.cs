/*
 * Supplies the kernels used for resampling: each ResampleFilter pairs a support radius with a
 * FilterCurve that maps a non-negative distance to a weight. The six shared instances are built
 * lazily on first read and then reused. ResampleWeights reads Support to size and place its source
 * window, and calls Curve once per source sample.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ResampleFilter
	{
		
		// Fields
		private int support;
		/// <summary>
		/// Curve is evaluated at a non-negative distance and returns the raw weight, before any
		/// scaling.
		/// </summary>
		private FilterCurve filter;
		/// <summary>
		/// Cache fields for the shared instances. Each stays null until its property is first read;
		/// from then on that one object is returned on every read.
		/// </summary>
		private static ResampleFilter triangle;
		private static ResampleFilter box;
		private static ResampleFilter hermite;
		private static ResampleFilter lanczos2;
		private static ResampleFilter lanczos3;
		private static ResampleFilter mitchell;

		// Properties
		internal int Support
		{
			get
			{
				return support;
			}
			set
			{
				support = value;
			}
		}

		internal FilterCurve Curve
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}

		internal static ResampleFilter TriangleFilter
		{
			get
			{
				if (triangle == null)
				{
					triangle = new ResampleFilter(1, new FilterCurve(Triangle));
				}
				return triangle;
			}
		}

		internal static ResampleFilter BoxFilter
		{
			get
			{
				if (box == null)
				{
					// Support is 1 even though Box drops to zero from 0.5, so the window spans
					// more samples than carry weight. The extra samples get weight 0, and
					// ResolveMemory skips them.
					box = new ResampleFilter(1, new FilterCurve(Box));
				}
				return box;
			}
		}

		internal static ResampleFilter HermiteFilter
		{
			get
			{
				if (hermite == null)
				{
					hermite = new ResampleFilter(1, new FilterCurve(Hermite));
				}
				return hermite;
			}
		}

		internal static ResampleFilter Lanczos2Filter
		{
			get
			{
				if (lanczos2 == null)
				{
					// Support matches where the curve is cut off: Lanczos2 returns 0 from 2 on,
					// and Lanczos3 from 3 on.
					lanczos2 = new ResampleFilter(2, new FilterCurve(Lanczos2));
				}
				return lanczos2;
			}
		}

		internal static ResampleFilter Lanczos3Filter
		{
			get
			{
				if (lanczos3 == null)
				{
					lanczos3 = new ResampleFilter(3, new FilterCurve(Lanczos3));
				}
				return lanczos3;
			}
		}

		internal static ResampleFilter MitchellFilter
		{
			get
			{
				if (mitchell == null)
				{
					mitchell = new ResampleFilter(2, new FilterCurve(Mitchell));
				}
				return mitchell;
			}
		}

		
		// Methods
		internal  ResampleFilter(int support, FilterCurve filter)
		{
			this.support = support;
			this.filter = filter;
		}

		/// <summary>
		/// Curves assume x &gt;= 0, since ResolveMemory passes an absolute distance. A negative x
		/// would make Triangle return values above 1.
		/// </summary>
		private static double Triangle(double x)
		{
			if (x >= 1.0)
			{
				return 0.0;
			}
			return 1.0 - x;
		}

		private static double Box(double x)
		{
			if (x >= 0.5)
			{
				return 0.0;
			}
			return 1.0;
		}

		private static double Hermite(double x)
		{
			if (x >= 1.0)
			{
				return 0.0;
			}
			// The smooth step 2x^3 - 3x^2 + 1 gives 1 at 0, 0.5 at 0.5 and 0 at 1, with zero slope
			// at both ends.
			return 1.0 + (2.0 * x - 3.0) * x * x;
		}

		private static double Lanczos2(double x)
		{
			if (x >= 2.0)
			{
				return 0.0;
			}
			// The formula below is 0/0 at x = 0. Its limit there is 1, so that value is returned
			// directly.
			if (x == 0.0)
			{
				return 1.0;
			}
			// This computes sinc(x)*sinc(x/2), with sinc(t) = sin(pi t)/(pi t). At x = 1 it is
			// nearly 0 because sin(pi) is nearly 0.
			return Math.Sin(3.141592653589793 * x) * Math.Sin(3.141592653589793 * x / 2.0) / (3.141592653589793 * x) / (3.141592653589793 * x / 2.0);
		}

		private static double Lanczos3(double x)
		{
			if (x >= 3.0)
			{
				return 0.0;
			}
			if (x == 0.0)
			{
				return 1.0;
			}
			return Math.Sin(3.141592653589793 * x) * Math.Sin(3.141592653589793 * x / 3.0) / (3.141592653589793 * x) / (3.141592653589793 * x / 3.0);
		}

		private static double Mitchell(double x)
		{
			if (x >= 2.0)
			{
				return 0.0;
			}
			if (x >= 1.0)
			{
				// Outer piece for 1 <= x < 2. At x = 1 it gives 1/18, matching the inner piece,
				// and at x = 2 it reaches exactly 0.
				return (32.0 + x * (-60.0 + x * (36.0 - 7.0 * x))) / 18.0;
			}
			// Inner piece for x < 1, which gives 16/18 (about 0.889) at x = 0.
			return (16.0 + x * x * (-36.0 + 21.0 * x)) / 18.0;
		}
	}
}
