using System.ComponentModel;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// The drawing step a PdfRenderNode stands for; None marks a node that draws nothing.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum PdfRenderCommand
	{
		None,
		SaveGraphicsState,
		RestoreGraphicsState,
		SetBlendMode,
		StrokePath,
		FillPath,
		ClipPath,
		ClipStrokePath,
		EndClip,
		FillShading,
		FillImage,
		ClipImageMask,
		FillImageWithMask,
		FillImageMask,
		BeginPatternTile,
		EndPatternTile,
		RenderPattern,
		BeginSoftMask,
		EndSoftMask,
		SetSoftMask,
		BeginTransparencyGroup,
		EndTransparencyGroup,
		BeginGroup,
		EndGroup,
		BeginType3Glyph,
		EndType3Glyph,
		RenderType3Text
	}
}
