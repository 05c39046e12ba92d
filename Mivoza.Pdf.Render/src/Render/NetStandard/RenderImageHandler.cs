/*
 * Callback type that receives an image object and the current graphics state.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void RenderImageHandler(GraphicImage img, PdfRenderingGraphicsState gs);
}
