using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// Carries out the render list's commands on a rendering surface; the tile renderer calls one
	/// member per PdfRenderCommand.
	/// </summary>
	public interface IGraphicRenderer
	{
		Dictionary<string, string> Capabilities { get; }

		/// <summary>
		/// Takes the box as two corner coordinates plus a rotation, the same argument shape as the
		/// page box that Init receives.
		/// </summary>
		PdfMatrix GetRenderingMatrix(double llx, double lly, double urx, double ury, int rotation);

		/// <summary>
		/// The surface wraps an Int32 pixel buffer, with a position and size inside it.
		/// </summary>
		PdfRenderingSurface CreatePreferredSurface(Int32[] surface, Int32 x, Int32 y, Int32 width, Int32 height);

		/// <summary>
		/// Release is the counterpart of Init; call it once the render list has been played.
		/// </summary>
		void Init(PdfRenderingSurface renderingSurface, PdfMatrix renderingMatrix, BoundingBox pageImageBox, PdfStandardRectangle pageBox, Int32 rotation, double sx, double sy, Boolean snapRectanglesToGrid);

		void Release();

		void SaveGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix);

		void RestoreGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix);

		void SetBlendMode(PdfRenderNode node);

		void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

		void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

		void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix);

		void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix);

		void ApplyClipPath();

		void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix);

		/// <summary>
		/// Each Scale* member returns the GraphicImage that the matching Render* member takes as
		/// its image or mask argument.
		/// </summary>
		GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		void PrepareImage(GraphicImage img);

		void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix);

		GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

		void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix);

		void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache);

		void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache);

		void BeginSoftMask(PdfRenderNode node, double sx, double sy);

		void EndSoftMask(PdfRenderNode node);

		void SetSoftMask(PdfRenderNode node);

		void BeginGroup(PdfRenderNode node, double sx, double sy);

		void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode);

		void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy);

		void EndTransparencyGroup(PdfRenderNode node);

		void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix);

		int BeginType3Glyph(PdfRenderNode node, double sx, double sy);

		void EndType3Glyph(PdfRenderNode node);
	}
}
