/*
 * Callback type taking a path, the graphics state and a text-path flag, but no fill mode.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void RenderStrokeHandler(GraphicPath path, PdfRenderingGraphicsState gs, bool isTextPath);
}
