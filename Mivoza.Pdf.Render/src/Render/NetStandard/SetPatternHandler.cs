/*
 * Callback type taking a pattern dictionary, the graphics state and a flag that selects stroking
 * or filling.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void SetPatternHandler(PdfCosDictionary cosPattern, PdfRenderingGraphicsState gs, bool isStroke);
}
