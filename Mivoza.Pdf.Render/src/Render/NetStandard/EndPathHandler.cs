/*
 * Callback type with no parameters and no return value.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void EndPathHandler();
}
