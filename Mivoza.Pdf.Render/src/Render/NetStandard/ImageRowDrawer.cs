using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Callback for compositing a span from a source surface into a destination surface.
	/// </summary>
	internal delegate void ImageRowDrawer(PdfRenderingSurface dst, int dstX, int dstY, PdfRenderingSurface src, int u, int v, int fa, int fb, int w, int alpha, byte[] color, int colorOffset, bool isHorizontal);
}
