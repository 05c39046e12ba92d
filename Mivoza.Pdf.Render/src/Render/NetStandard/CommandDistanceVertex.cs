/*
 * A DistanceVertex that also stores the integer ah given to its constructor, and inherits the
 * position and distance logic unchanged.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// CommandDistanceVertex.cs
	/// </summary>
	/// <exclude />
	internal class CommandDistanceVertex : DistanceVertex
	{
		#region Constructors

		internal CommandDistanceVertex(double x, double y, int ah) : base(x, y)
		{
			this.ah = ah;
		}

		#endregion

		#region Instance Data

		internal int ah;

		#endregion
	}
}
