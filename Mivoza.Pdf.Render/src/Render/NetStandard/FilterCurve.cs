/*
 * Callback type that maps one double to another, like a one-dimensional curve.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate double FilterCurve(double d);
}
