/*
 * Internal enumeration with four values, numbered 0 to 3 in declaration order.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal enum CMapMappingKind
	{
		x,
		y,
		r,
		g
	}
}
