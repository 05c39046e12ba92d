/*
 * Callback type receiving a form XObject stream, the graphics state and a flag marking Type 3
 * glyph use.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal delegate void XObjectHandler(PdfCosStream formXObject, PdfRenderingGraphicsState gs, bool isType3Glyph);
}
