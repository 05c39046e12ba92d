/*
 * Callback type that receives a shading object and the current graphics state.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void PaintShadingHandler(GraphicShading sh, PdfRenderingGraphicsState gs);
}
