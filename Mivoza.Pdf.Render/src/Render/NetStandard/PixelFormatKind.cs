/*
 * Internal enumeration with three values, numbered 0 to 2 in declaration order.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal enum PixelFormatKind
	{
		rad,
		cx1,
		cy1
	}
}
