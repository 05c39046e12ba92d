using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Callback receiving the current graphics state.
	/// </summary>
	internal delegate void ToolboxStack(PdfRenderingGraphicsState gs);
}
