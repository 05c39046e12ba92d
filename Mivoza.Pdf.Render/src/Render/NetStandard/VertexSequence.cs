/*
 * Builds a vertex list and drops vertices that coincide with a neighbour, using
 * DistanceVertex.DisposeSymbol with its squashed threshold. DisconnectSelection appends a vertex,
 * and BatchBuildMenu overwrites the last one. ConnectRegistry tidies the tail and, when replace is
 * true, also trims trailing vertices that coincide with the first.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// VertexSequence.cs
	/// </summary>
	/// <exclude />
	internal class VertexSequence
	{
		#region Constructors

		internal VertexSequence()
		{
			rlist = new List<DistanceVertex>();
		}

		#endregion

		#region Instance Methods

		internal void DisconnectSelection(DistanceVertex v)
		{
			int n = rlist.Count;
			// Only the previous pair is tested, not v, so a v that lands on the last vertex stays
			// until the next append; the test also sets rlist[n - 2].distance.
			if (n > 1)
			{
				// v0 = rlist [n-2]
				// v1 = rlist [n-1]
				// v  = v2
				// add v2
				if (!rlist[n - 2].DisposeSymbol(rlist[n - 1]))
				{
					//v1 is redundant. delete
					rlist.RemoveAt(n - 1);
				}
			}

			rlist.Add(v);
		}

		internal void BatchBuildMenu(DistanceVertex v)
		{
			if (rlist.Count > 0)
				rlist[rlist.Count - 1] = v;
			else
				rlist.Add(v);
		}

		internal void ConnectRegistry(bool replace)
		{
			var n = rlist.Count;
			// With A, B, B' where B' coincides with B, B' is removed and written over B, leaving
			// A, B'; the later vertex of a coinciding pair is kept.
			while (n > 1)
			{
				if (rlist[n - 2].DisposeSymbol(rlist[n - 1]))
				{
					break;
				}

				var v = rlist[n - 1];
				rlist.RemoveAt(n - 1);
				n = rlist.Count;
				rlist[n - 1] = v;
			}

			if (replace)
			{
				// This treats the list as closed and drops end vertices lying on the first until
				// the last one is separated from it.
				while (n > 1)
				{
					if (rlist[n - 1].DisposeSymbol(rlist[0]))
					{
						break;
					}

					rlist.RemoveAt(n - 1);
					n = rlist.Count;
				}
			}
		}

		#endregion

		#region Instance Data

		internal List<DistanceVertex> rlist;

		#endregion
	}
}
