using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// The built-in graphic renderer the tile renderer uses when the caller sets none. It supplies
	/// the page transform (top-left origin, Y down, page rotation) and draws through a
	/// MemoryGraphicRenderer created for the surface handed to Init.
	/// </summary>
	internal class DefaultGraphicRenderer : IGraphicRenderer
	{
		private Dictionary<object, object> resources;

		private Dictionary<string, string> capabilities;

		private MemoryGraphicRenderer queue;

		/// <summary>
		/// resources: objects shared by the draws of this renderer (kept for its lifetime).
		/// </summary>
		internal DefaultGraphicRenderer(Dictionary<object, object> resources)
		{
			this.resources = resources;
			this.capabilities = new Dictionary<string, string>();
		}

		/// <summary>
		/// This returns the same dictionary on every call, so entries a caller adds stay with this
		/// renderer.
		/// </summary>
		public Dictionary<string, string> Capabilities
		{
			get { return this.capabilities; }
		}

		/// <summary>
		/// Maps the page box to unscaled device space: Y grows downward, the page rotation is
		/// applied and the turned box is moved so that its top-left corner is the origin of the
		/// page image; the tile renderer adds the DPI scale.
		/// </summary>
		public PdfMatrix GetRenderingMatrix(double llx, double lly, double urx, double ury, int rotation)
		{
			// Steps run in a fixed order: move the top-left corner to the origin, flip Y, rotate,
			// and then shift again.
			PdfMatrix matrix = new PdfMatrix();
			matrix.Translate(-llx, -ury);
			matrix.Multiply(PdfMatrix.ScaledMatrix(1, -1), true);
			matrix.Multiply(PdfMatrix.RotatedMatrix(rotation), true);
			// Rotation can swap which corner is smaller, so the shift below takes the minimum on
			// each axis. With rotation 0 that shift is zero.
			double[] box = matrix.TransformRectangle(llx, lly, urx, ury);
			matrix.Multiply(PdfMatrix.TranslatedMatrix(-Math.Min(box[0], box[2]), -Math.Min(box[1], box[3])), true);
			return matrix;
		}

		public PdfRenderingSurface CreatePreferredSurface(Int32[] surface, Int32 x, Int32 y, Int32 width, Int32 height)
		{
			// The surface draws into the caller's int array over the given region.
			return new PdfArgbIntRenderingSurface(surface, x, y, width, height);
		}

		public void Init(PdfRenderingSurface renderingSurface, PdfMatrix renderingMatrix, BoundingBox pageImageBox, PdfStandardRectangle pageBox, Int32 rotation, double sx, double sy, Boolean snapRectanglesToGrid)
		{
			// Each Init builds a MemoryGraphicRenderer covering the whole surface bounds, and
			// every drawing call below goes to it.
			this.queue = new MemoryGraphicRenderer(renderingSurface, renderingSurface.Bounds);
			this.queue.Init(renderingSurface, renderingMatrix, pageImageBox, pageBox, rotation, sx, sy, snapRectanglesToGrid);
		}

		public void Release()
		{
			// Release does nothing if Init has not run.
			if (this.queue != null)
			{
				this.queue.Release();
			}
		}

		/// <summary>
		/// This and every call after it dereferences the renderer built by Init. Calling any of
		/// them before Init throws a NullReferenceException.
		/// </summary>
		public void SaveGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.SaveGraphicsState(node, renderingMatrix);
		}

		public void RestoreGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.RestoreGraphicsState(node, renderingMatrix);
		}

		public void SetBlendMode(PdfRenderNode node)
		{
			this.queue.SetBlendMode(node);
		}

		public void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.StrokePath(node, renderingMatrix);
		}

		public void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.ClipStrokePath(node, renderingMatrix);
		}

		public void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.FillPath(node, renderingMatrix);
		}

		public void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.ClipPath(node, renderingMatrix);
		}

		public void ApplyClipPath()
		{
			this.queue.ApplyClipPath();
		}

		public void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.FillShading(node, renderingMatrix);
		}

		public GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			return this.queue.ScaleImage(node, renderingMatrix, imageMatrix);
		}

		public void PrepareImage(GraphicImage img)
		{
			this.queue.PrepareImage(img);
		}

		public void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			this.queue.RenderImage(node, img, renderingMatrix, imageMatrix);
		}

		public GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			return this.queue.ScaleClipImageMask(node, renderingMatrix, imageMatrix);
		}

		public void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			this.queue.RenderClipImageMask(node, imgMask, renderingMatrix, imageMatrix);
		}

		public void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix)
		{
			this.queue.RenderImageWithMask(node, image, mask, renderingMatrix, imageMatrix, maskMatrix);
		}

		public GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			return this.queue.ScaleImageMask(node, renderingMatrix, imageMatrix);
		}

		public void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			this.queue.RenderImageMask(node, img, renderingMatrix, imageMatrix);
		}

		public void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.BeginPatternTile(node, renderingMatrix);
		}

		/// <summary>
		/// The rendering cache passes through unchanged; this class keeps no cache of its own.
		/// </summary>
		public void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache)
		{
			this.queue.EndPatternTile(node, renderingCache);
		}

		public void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache)
		{
			this.queue.RenderPattern(node, renderingMatrix, renderingCache);
		}

		public void BeginSoftMask(PdfRenderNode node, double sx, double sy)
		{
			this.queue.BeginSoftMask(node, sx, sy);
		}

		public void EndSoftMask(PdfRenderNode node)
		{
			this.queue.EndSoftMask(node);
		}

		public void SetSoftMask(PdfRenderNode node)
		{
			this.queue.SetSoftMask(node);
		}

		public void BeginGroup(PdfRenderNode node, double sx, double sy)
		{
			this.queue.BeginGroup(node, sx, sy);
		}

		public void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode)
		{
			this.queue.EndGroup(softMask, blendMode);
		}

		public void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy)
		{
			this.queue.BeginTransparencyGroup(node, sx, sy);
		}

		public void EndTransparencyGroup(PdfRenderNode node)
		{
			this.queue.EndTransparencyGroup(node);
		}

		public void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			this.queue.RenderType3Text(node, renderingMatrix);
		}

		/// <summary>
		/// The value comes straight from the memory renderer, with no change.
		/// </summary>
		public int BeginType3Glyph(PdfRenderNode node, double sx, double sy)
		{
			return this.queue.BeginType3Glyph(node, sx, sy);
		}

		public void EndType3Glyph(PdfRenderNode node)
		{
			this.queue.EndType3Glyph(node);
		}
	}
}
