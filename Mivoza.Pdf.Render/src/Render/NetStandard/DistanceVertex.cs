/*
 * A point that caches its distance to another point: DisposeSymbol stores the Euclidean distance
 * to e and returns true only when it exceeds squashed.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// DistanceVertex.cs
	/// </summary>
	/// <exclude />
	internal class DistanceVertex
	{
		#region Constructors

		internal DistanceVertex(double x, double y)
		{
			px = x;
			py = y;
			distance = 0;
		}

		#endregion

		#region Instance Methods

		internal bool DisposeSymbol(DistanceVertex e)
		{
			var x = e.px - px;
			var y = e.py - py;
			// This field is overwritten on every call, so it holds the gap to the last point
			// compared.
			distance = Math.Sqrt(x * x + y * y);
			return distance > squashed;
		}

		#endregion

		#region Instance Data

		internal const double squashed = 9.9999998245167E-15d;
		internal double px;
		internal double py;
		internal double distance;

		#endregion
	}
}
