/*
 * Plain mutable holder of integer edge fields; the class has no methods or logic of its own.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class RasterEdge
	{
		internal int x;
		internal int firstRow;
		internal int endRow;
		internal int minX;
		internal int stepFraction;
		internal int maxX;
		internal int xFraction;
		internal int step;
		internal int direction;
	}
}
