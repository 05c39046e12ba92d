/*
 * Callback type that takes only the graphics state and returns nothing.
 */
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void ProcessTextHandler(PdfRenderingGraphicsState gs);
}
