/*
 * Maps destination pixels to source positions in 8.8 fixed point, where 256 is one source pixel.
 * BeginSpan transforms the span's start and the point ih pixels to its right through xform. It
 * scales both by 256 with rounding and sets up one BresenhamStepper per axis to walk between them
 * in ih steps. GetPosition reads the current pair, and Next advances both steppers. The transform
 * is therefore only evaluated at span ends and interpolated linearly between them. The steppers
 * are set only by BeginSpan and ContinueSpan.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// SpanInterpolator
	/// </summary>
	/// <exclude />
	internal class SpanInterpolator
	{
		#region Constructors

		internal SpanInterpolator(PdfMatrix xform)
		{
			this.xform = xform;
		}

		private SpanInterpolator(PdfMatrix xform, double dstx, double dsty, int ih) : this(xform)
		{
			BeginSpan(dstx, dsty, ih);
		}

		#endregion

		#region Instance Methods

		internal void BeginSpan(double dstx, double dsty, int ih)
		{
			var ex = dstx;
			var ey = dsty;
			xform.TransformPoint(ref ex, ref ey);
			// For example, ex = 2.3 becomes (int)(589.3) = 589.
			var x0 = (int) (ex * maxval + (double) 0.5);
			var y0 = (int) (ey * maxval + (double) 0.5);
			ex = dstx + ih;
			ey = dsty;
			xform.TransformPoint(ref ex, ref ey);
			var x1 = (int) (ex * maxval + (double) 0.5);
			var y1 = (int) (ey * maxval + (double) 0.5);

			xmap = new BresenhamStepper(x0, x1, ih);
			ymap = new BresenhamStepper(y0, y1, ih);
		}

		/// <summary>
		/// This restarts both steppers from their current values toward a newly transformed end
		/// point over ih steps, so the path continues without a jump.
		/// </summary>
		internal void ContinueSpan(double dstx, double dsty, int ih)
		{
			var x = dstx;
			var y = dsty;
			xform.TransformPoint(ref x, ref y);
			xmap = new BresenhamStepper(xmap.Value, (int) (x * maxval + (double) 0.5), ih);
			ymap = new BresenhamStepper(ymap.Value, (int) (y * maxval + (double) 0.5), ih);
		}

		internal void GetPosition(ref int x, ref int y)
		{
			x = xmap.Value;
			y = ymap.Value;
		}

		#endregion

		#region Instance Properties

		internal PdfMatrix Matrix
		{
			get { return xform; }
		}

		#endregion

		#region Static Method

		// reference will be modified in this method
		public static SpanInterpolator Next(SpanInterpolator e)
		{
			e.xmap = BresenhamStepper.Next(e.xmap);
			e.ymap = BresenhamStepper.Next(e.ymap);
			return e;
		}

		#endregion

		#region Instance Data

		private const int I = 8;
		private const int maxval = 1 << I;
		private PdfMatrix xform;
		private BresenhamStepper xmap;
		private BresenhamStepper ymap;

		#endregion
	}
}
