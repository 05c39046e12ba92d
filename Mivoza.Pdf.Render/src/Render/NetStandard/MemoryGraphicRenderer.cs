/*
 * Rasterizes PDF render nodes into in-memory pixel surfaces, tracking one current target surface
 * and one clip rectangle in device pixels. Paths become coverage through a shared Rasterizer and
 * are painted by ScanlineFiller, while images, shadings, patterns and Type 3 glyphs go through
 * their own drawers and compositors. Each scope (clip, soft mask, blend or transparency group,
 * pattern tile, Type 3 glyph) pushes a DrawingState holding the previous surface and clip, then
 * redirects drawing to a fresh surface. Its end call pops that entry and composites or stores the
 * result. Every scope shares one stack, so begin and end calls must nest strictly.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Every drawing call reads and may replace currentSurface and clipBounds; the saved pairs on
	/// stateStack are the only way back to an outer surface.
	/// </summary>
	class MemoryGraphicRenderer : Mivoza.Pdf.Rendering.Core.IGraphicRenderer
	{
		/// <summary>
		/// Current clip in device pixels. Painting operations intersect their bounds with it,
		/// scopes replace it, and their end calls restore it from the popped DrawingState.
		/// </summary>
		private BoundingBox clipBounds;
		/// <summary>
		/// One rasterizer serves every path. Each use runs BeginPath, adds geometry, then EndPath,
		/// and PixelBounds and IsRectangle describe only the most recent path, so they must be read
		/// before the next path starts.
		/// </summary>
		private Rasterizer rasterizer;
		/// <summary>
		/// Surface that drawing currently targets; while a scope is open this is the scope's
		/// temporary surface rather than the outer one.
		/// </summary>
		private PdfRenderingSurface currentSurface;
		/// <summary>
		/// LIFO of saved states shared by clips, groups, soft masks, pattern tiles and Type 3
		/// glyphs. End calls pop the top entry without checking which kind of scope pushed it.
		/// </summary>
		private Stack<DrawingState> stateStack;
		/// <summary>
		/// Scratch colour for fills and compositors. After conversion bytes 0 to 2 hold RGB and
		/// byte 3 holds alpha; for gray targets byte 0 is rewritten to gray and byte 1 to alpha.
		/// </summary>
		private byte[] colorBuffer;
		/// <summary>
		/// Set by Init; lets FillPath ask ScanlineFiller to invalidate edges when the filled path
		/// is reported as a rectangle.
		/// </summary>
		private bool snapRectanglesToGrid;
		private Dictionary<string, string> capabilities;

		/// <summary>
		/// The bounds are copied into a new BoundingBox, so this renderer's clip is a separate
		/// instance from the caller's box.
		/// </summary>
		internal MemoryGraphicRenderer(PdfRenderingSurface renderingSurface, BoundingBox bounds)
		{
			this.rasterizer = new Rasterizer();
			this.currentSurface = renderingSurface;
			this.clipBounds = new BoundingBox(bounds.X1, bounds.Y1, bounds.X2, bounds.Y2);
			this.stateStack = new Stack<DrawingState>();
			this.colorBuffer = new byte[65536];
			this.capabilities = new Dictionary<string, string>();
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public Dictionary<string, string> Capabilities => capabilities;

		/// <summary>
		/// Ignores all its arguments and returns a newly constructed matrix.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public Mivoza.Pdf.Graphics.PdfMatrix GetRenderingMatrix(double llx, double lly, double urx, double ury, int rotation)
		{
			return new Mivoza.Pdf.Graphics.PdfMatrix();
		}

		/// <summary>
		/// Allocates one int per pixel, e.g. 5000 for a 100 by 50 request, and hands the array to
		/// the overload below.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfRenderingSurface CreatePreferredSurface(Int32 x, Int32 y, Int32 width, Int32 height)
		{
			int[] surface = new int[width * height];
			return CreatePreferredSurface(surface, x, y, width, height);
		}

		/// <summary>
		/// Builds an ARGB integer surface over the given array, with its origin at x, y.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfRenderingSurface CreatePreferredSurface(Int32[] surface, Int32 x, Int32 y, Int32 width, Int32 height)
		{
			return new PdfArgbIntRenderingSurface(surface, x, y, width, height);
		}

		/// <summary>
		/// Only the rectangle-snapping switch is kept; the surface, matrices, boxes, rotation and
		/// scales passed here are not stored.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Init(PdfRenderingSurface renderingSurface, PdfMatrix renderingMatrix, BoundingBox pageImageBox, PdfStandardRectangle pageBox, Int32 rotation, double sx, double sy, Boolean snapRectanglesToGrid)
		{
			this.snapRectanglesToGrid = snapRectanglesToGrid;
		}

		/// <summary>
		/// Has no body; nothing is released here.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Release()
		{
		}

		/// <summary>
		/// Has no body; clip and group state is kept on stateStack by the clip and group methods
		/// instead.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SaveGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
		}

		/// <summary>
		/// Has no body; restoring happens when ApplyClipPath or an end call pops stateStack.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RestoreGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
		}

		/// <summary>
		/// Has no body; blend modes take effect through BeginGroup and EndGroup.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetBlendMode(PdfRenderNode node)
		{
		}

		/// <summary>
		/// Rasterizes the path without painting it and returns the pixel bounds of its coverage as
		/// an array.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, Boolean isStroke)
		{
			// A flatness of 0.3 divided by the matrix scale keeps the curve tolerance at 0.3
			// device pixels; at scale 2 it is 0.15 user units.
			double ctmScale = MatrixHelper.GetScale(renderingMatrix);
			double flatness = 0.300000 / ctmScale;
			this.rasterizer.BeginPath(this.clipBounds);
			if (isStroke)
			{
				double lineWidth = gs.LineWidth;
				// Strokes thinner than 0.3 device pixels are widened to one device pixel: at scale
				// 4 a width of 0.05 gives 0.2 pixels, so the width becomes 0.25 user units.
				if (lineWidth * ctmScale < 0.300000)
					lineWidth = 1.000000 / ctmScale;
				// A non-empty dash array selects the dashed stroker; a null or empty array draws a
				// solid stroke.
				if (gs.DashPattern != null && gs.DashPattern.Length > 0)
					this.rasterizer.AddDashedStroke(path.Start, gs, renderingMatrix, flatness, lineWidth);
				else
					this.rasterizer.AddStroke(path.Start, gs, renderingMatrix, flatness, lineWidth);
			}
			else
				this.rasterizer.AddFill(path.Start, renderingMatrix, flatness);
			this.rasterizer.EndPath();
			// Read right after EndPath, before anything else reuses the rasterizer.
			return this.rasterizer.PixelBounds.ToArray();
		}

		/// <summary>
		/// Paints a stroked path: the outline is rasterized, wrapped in a soft mask or blend group
		/// sized to its pixel bounds, and filled with the node colour.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			double ctmScale = MatrixHelper.GetScale(renderingMatrix);
			double flatness = 0.300000 / ctmScale;
			double lineWidth = node.StrokeCtx.LineWidth;
			if (lineWidth * ctmScale < 0.300000)
				lineWidth = 1.000000 / ctmScale;
			// The flatness and rendering matrix are written onto the node's own stroke context,
			// which is then copied into a new StrokeContext for the rasterizer.
			node.StrokeCtx.Flatness = flatness;
			this.rasterizer.BeginPath(this.clipBounds);
			node.StrokeCtx.Ctm = renderingMatrix;
			StrokeContext strokeCtx = new StrokeContext(node.StrokeCtx);
			if (node.StrokeCtx.DashPattern != null && node.StrokeCtx.DashPattern.Length > 0)
				this.rasterizer.AddContextDashedStroke((node.DisplayItem as GraphicPath).Start, strokeCtx, renderingMatrix, flatness, lineWidth);
			else
				this.rasterizer.AddContextStroke((node.DisplayItem as GraphicPath).Start, strokeCtx, renderingMatrix, flatness, lineWidth);
			this.rasterizer.EndPath();
			BoundingBox clipBbox = this.rasterizer.PixelBounds;
			// The group opens before the empty test below, and EndGroup runs on every path out, so
			// the stack stays balanced even when nothing is drawn.
			BeginGroup(clipBbox.ToArray(), node.SoftMask, node.BlendMode);
			BoundingBox bbox = BoundingBox.Intersect(clipBbox, this.clipBounds);
			// Only the horizontal extent is tested; a box whose X1 is not below X2 draws nothing.
			if (bbox.X1 < bbox.X2)
			{
				node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);

				// Alpha is truncated to a byte: 0.5 gives 127.
				colorBuffer[3] = (byte)(node.Alpha * 255);
				// Gray8 surfaces, and surfaces whose BuildControl is 2, take gray in byte 0 and
				// alpha in byte 1 instead of RGB and alpha.
				if (this.currentSurface.Type == PdfRenderingSurfaceType.Gray8 || this.currentSurface.BuildControl == 2)
				{
					colorBuffer[0] = ColorSpaceConverter.RgbToGray(colorBuffer, 0);
					colorBuffer[1] = (byte)(node.Alpha * 255);
				}

				// Stroke outlines are filled with nonzero winding so places where the outline
				// overlaps itself stay painted; edge invalidation is off for strokes.
				ScanlineFiller.Fill(this.rasterizer, PdfFillMode.NonZeroWinding, bbox, this.currentSurface, colorBuffer, false);
			}
			EndGroup(node.SoftMask, node.BlendMode);
		}

		/// <summary>
		/// Turns a stroke outline into a clip: its coverage goes into a one-channel mask, and
		/// drawing is redirected to a new surface until ApplyClipPath composites it back through
		/// that mask.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			double ctmScale = MatrixHelper.GetScale(renderingMatrix);
			double flatness = 0.3000000 / ctmScale;
			double lineWidth = node.StrokeCtx.LineWidth;
			if (lineWidth * ctmScale < 0.300000)
				lineWidth = 1.000000 / ctmScale;
			node.StrokeCtx.Flatness = flatness;
			this.rasterizer.BeginPath(this.clipBounds);
			node.StrokeCtx.Ctm = renderingMatrix;
			StrokeContext strokeCtx = new StrokeContext(node.StrokeCtx);
			if (node.StrokeCtx.DashPattern != null && node.StrokeCtx.DashPattern.Length > 0)
				this.rasterizer.AddContextDashedStroke((node.DisplayItem as GraphicPath).Start, strokeCtx, renderingMatrix, flatness, lineWidth);
			else
				this.rasterizer.AddContextStroke((node.DisplayItem as GraphicPath).Start, strokeCtx, renderingMatrix, flatness, lineWidth);
			this.rasterizer.EndPath();
			// Pushed before the mask is built; ApplyClipPath later pops this entry.
			DrawingState savedState = new DrawingState();
			this.stateStack.Push(savedState);
			BoundingBox strokeBBox = this.rasterizer.PixelBounds;
			strokeBBox = BoundingBox.Intersect(strokeBBox, this.clipBounds);
			// The mask and the redirected surface both cover the outline's pixel bounds cut to the
			// current clip.
			savedState.ClipMask = new SingleChannelRenderingSurface(strokeBBox.X1, strokeBBox.Y1, strokeBBox.X2 - strokeBBox.X1, strokeBBox.Y2 - strokeBBox.Y1);
			PdfRenderingSurface devCtx = this.currentSurface.CreateCompatibleSurface(strokeBBox.X1, strokeBBox.Y1, strokeBBox.X2 - strokeBBox.X1, strokeBBox.Y2 - strokeBBox.Y1);
			// A null colour fills coverage only into the mask.
			ScanlineFiller.Fill(this.rasterizer, PdfFillMode.NonZeroWinding, strokeBBox, savedState.ClipMask, null, false);
			// ClipBounds must be set, or ApplyClipPath would skip restoring this entry.
			savedState.ClipBounds = this.clipBounds;
			savedState.PreviousSurface = this.currentSurface;
			this.clipBounds = strokeBBox;
			this.currentSurface = devCtx;
		}

		/// <summary>
		/// Fills a path with the node colour inside a soft mask or blend group sized to the path's
		/// pixel bounds.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			double ctmScale = MatrixHelper.GetScale(renderingMatrix);
			double flatness = 0.300000 / ctmScale;
			this.rasterizer.BeginPath(this.clipBounds);
			this.rasterizer.AddFill((node.DisplayItem as GraphicPath).Start, renderingMatrix, flatness);
			this.rasterizer.EndPath();
			BoundingBox clipBbox = this.rasterizer.PixelBounds;
			BeginGroup(clipBbox.ToArray(), node.SoftMask, node.BlendMode);
			BoundingBox bbox = BoundingBox.Intersect(clipBbox, this.clipBounds);
			if (bbox.X1 < bbox.X2)
			{
				// Bit 0x01 of the flags marks the node as a stroke; edge invalidation needs the
				// rasterizer to report a rectangle, snapping turned on in Init, and no 0x01 bit.
				bool isStroke = (node.Flags & 0x01) == 0x01;
				bool invalidateEdges = this.rasterizer.IsRectangle && this.snapRectanglesToGrid && !isStroke;
				node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);

				colorBuffer[3] = (byte)(node.Alpha * 255);
				if (currentSurface.Type == PdfRenderingSurfaceType.Gray8 || currentSurface.BuildControl == 2)
				{
					colorBuffer[0] = ColorSpaceConverter.RgbToGray(colorBuffer, 0);
					colorBuffer[1] = (byte)(node.Alpha * 255);
				}

				// Bit 0x02 selects the even-odd rule (RenderListBuilder sets it); otherwise nonzero winding is used.
				PdfFillMode fillMode = ((node.Flags & 0x02) == 0x02) ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;
				ScanlineFiller.Fill(this.rasterizer, fillMode, bbox, this.currentSurface, colorBuffer, invalidateEdges);
			}

			EndGroup(node.SoftMask, node.BlendMode);
		}

		/// <summary>
		/// Builds a clip from a filled path. Flag bit 0x01 marks a clip that joins others as a
		/// union, bits 24 to 31 carry its nest level, and bit 0x02 picks even-odd.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			double ctmScale = MatrixHelper.GetScale(renderingMatrix);
			double flatness = 0.300000 / ctmScale;
			// Union clips are rasterized against a box reaching 65536 pixels each way, so their
			// bounds are not cut to the current clip, which a later union may widen.
			bool isInitClip = (node.Flags & 0x01) == 0x01;
			if (isInitClip)
				this.rasterizer.BeginPath(new BoundingBox(-65536, -65536, 65536, 65536));
			else
				this.rasterizer.BeginPath(this.clipBounds);
			this.rasterizer.AddFill((node.DisplayItem as GraphicPath).Start, renderingMatrix, flatness);
			this.rasterizer.EndPath();
			BoundingBox clipBbox = this.rasterizer.PixelBounds;
			DrawingState savedState = null;
			if (isInitClip)
			{
				// Only the top entry of the stack is examined as a candidate to join.
				if (this.stateStack.Count > 0)
				{
					savedState = this.stateStack.Peek();
					// ClipNestLevel is 0 for intersecting clips, so such an entry on top of the stack
					// cannot receive a union.
					if (savedState.ClipNestLevel == 0)
						savedState = null;
				}
			}
			// For example, flags 0x02000001 give nest level 2, which is stored on entries as 3.
			int nestLevel = (int)((node.Flags >> 24) & 0xFF);
			// New intersecting clips, and the first union clip of a run, come here. Example: the
			// first union clip at nest level 2 finds no level-3 entry on top, so it pushes one
			// with level 3, cut to the current clip.
			if (!isInitClip || savedState == null)
			{
				savedState = new DrawingState();
				this.stateStack.Push(savedState);
				savedState.ClipNestLevel = isInitClip ? (nestLevel + 1) : 0;
				savedState.ClipBounds = this.clipBounds;
				clipBbox = BoundingBox.Intersect(clipBbox, this.clipBounds);
				this.clipBounds = clipBbox;
				// An empty clip, or the case the rasterizer reports through IsRectangle, leaves
				// the entry pushed with no mask or saved surface. ApplyClipPath then only restores
				// the bounds, and later drawing is clipped by the narrowed clipBounds alone.
				if (clipBbox.X1 == clipBbox.X2 || this.rasterizer.IsRectangle)
				{
					// A union clip never leaves here early, so its mask and redirected surface
					// exist for later members of the run to grow.
					if (!isInitClip)
						return;
				}

				// The redirected surface and the mask cover the clip box; ApplyClipPath later
				// composites the first onto PreviousSurface through the mask.
				savedState.PreviousSurface = this.currentSurface;
				savedState.ClipMask = new SingleChannelRenderingSurface(clipBbox.X1, clipBbox.Y1, clipBbox.X2 - clipBbox.X1, clipBbox.Y2 - clipBbox.Y1);
				this.currentSurface = this.currentSurface.CreateCompatibleSurface(clipBbox.X1, clipBbox.Y1, clipBbox.X2 - clipBbox.X1, clipBbox.Y2 - clipBbox.Y1, true);
			}
			else
			{
				// A top entry with a different level starts a new union run, with its own entry
				// saving the current surface and clip.
				if (savedState == null || savedState.ClipNestLevel != (nestLevel + 1))
				{
					savedState = new DrawingState();
					this.stateStack.Push(savedState);
					savedState.ClipNestLevel = nestLevel + 1;
					savedState.PreviousSurface = this.currentSurface;
					savedState.ClipBounds = this.clipBounds;
				}

				// The next level-2 clip of the run reuses the level-3 entry: the clip box becomes
				// the union of the run so far and this path's uncut bounds.
				clipBbox = BoundingBox.Union(clipBbox, this.clipBounds);
				this.clipBounds = clipBbox;
				// The first member of a new run creates the mask here; later members grow both the
				// mask and the redirected surface to the widened box.
				if (savedState.ClipMask == null)
				{
					savedState.ClipMask = new SingleChannelRenderingSurface(clipBbox.X1, clipBbox.Y1, clipBbox.X2 - clipBbox.X1, clipBbox.Y2 - clipBbox.Y1);
					this.currentSurface = this.currentSurface.CreateCompatibleSurface(clipBbox.X1, clipBbox.Y1, clipBbox.X2 - clipBbox.X1, clipBbox.Y2 - clipBbox.Y1, true);
				}
				else
				{
					savedState.ClipMask.GrowTo(clipBbox);
					this.currentSurface.GrowTo(clipBbox);
				}

				// The area filled is this path's bounds cut to the clip saved before the run
				// started, so the union never marks mask pixels outside the outer clip.
				clipBbox = BoundingBox.Intersect(this.rasterizer.PixelBounds, savedState.ClipBounds);
			}

			PdfFillMode fillMode = ((node.Flags & 0x02) == 0x02) ? PdfFillMode.EvenOdd : PdfFillMode.NonZeroWinding;
			// Fills coverage only into the mask; the redirected surface is left untouched.
			ScanlineFiller.Fill(this.rasterizer, fillMode, clipBbox, savedState.ClipMask, null, false);
		}

		/// <summary>
		/// Closes the top scope on the stack. It restores the saved clip and, when the entry holds
		/// both a mask and a previous surface, composites the current surface onto that previous
		/// one through the mask and draws on it again.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void ApplyClipPath()
		{
			// With an empty stack nothing happens.
			if (this.stateStack.Count > 0)
			{
				DrawingState savedState = this.stateStack.Pop();
				// Entries without saved clip bounds are popped and dropped with no change to the
				// clip or surface.
				if (savedState.ClipBounds != null)
				{
					this.clipBounds = savedState.ClipBounds;
					PdfRenderingSurface clipMask = savedState.ClipMask;
					PdfRenderingSurface devClip = savedState.PreviousSurface;
					// Entries pushed with no mask (empty or rectangular clips, or a null image
					// mask) only restore the bounds, since drawing went straight to the outer
					// surface.
					if (clipMask != null && devClip != null)
					{
						PdfRenderingSurface targetSurface = this.currentSurface;
						SurfaceCompositor.CompositeMasked(devClip, targetSurface, clipMask);
						this.currentSurface = devClip;
					}
				}
			}
		}

		/// <summary>
		/// Paints a shading node into the clip region, going through a separate surface when the
		/// node is translucent.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			GraphicShading shading = node.DisplayItem as GraphicShading;
			BoundingBox shadingBBox = BoundingBox.Intersect(shading.GetBounds(renderingMatrix), this.clipBounds);
			// A shading whose bounds have no width inside the clip paints nothing.
			if (shadingBBox.X1 == shadingBBox.X2)
				return;
			// Only nodes with flag bit 0x04 get the soft mask and blend group; others paint
			// without it.
			bool isGroupFallBack = (node.Flags & 0x04) == 0x04;
			if (isGroupFallBack)
				BeginGroup(shadingBBox.ToArray(), node.SoftMask, node.BlendMode);
			PdfRenderingSurface shadingSurface = this.currentSurface;
			// A translucent shading is painted on its own surface covering the shading box and
			// composited afterwards with alpha as a byte.
			if (node.Alpha < 1)
				shadingSurface = this.currentSurface.CreateCompatibleSurface(shadingBBox.X1, shadingBBox.Y1, shadingBBox.X2 - shadingBBox.X1, shadingBBox.Y2 - shadingBBox.Y1);

			// When the shading has a background colour, that colour is first written to every
			// pixel of the clip region, offset by the clip's origin, and the shading is painted
			// over it.
			if (shading.UseBackground == true)
			{
				shading.ColorSpace.ConvertToRgb(shading.Background, 0, colorBuffer, 0);
				// The colour is converted to RGB, so alpha is written at slot 3 whatever the
				// source colour space.
				colorBuffer[3] = 255;
				// Gray targets take gray in byte 0 and full alpha in byte 1.
				if (shadingSurface.Type == PdfRenderingSurfaceType.Gray8 || shadingSurface.BuildControl == 2)
				{
					colorBuffer[0] = ColorSpaceConverter.RgbToGray(colorBuffer, 0);
					colorBuffer[1] = 255;
				}
				for (int y = this.clipBounds.Y1; y < this.clipBounds.Y2; y++)
				{
					for (int x = this.clipBounds.X1; x < this.clipBounds.X2; x++)
					{
						shadingSurface.SetPixel(x - this.clipBounds.X1, y - this.clipBounds.Y1, colorBuffer, 0);
					}
				}
			}

			MeshShadingPainter.Paint(shading, renderingMatrix, shadingSurface, shadingBBox);
			if (node.Alpha < 1)
				SurfaceCompositor.Composite(this.currentSurface, shadingSurface, (int)(node.Alpha * 255), colorBuffer);

			// EndGroup runs only when BeginGroup did, keeping the stack balanced.
			if (isGroupFallBack)
				EndGroup(node.SoftMask, node.BlendMode);
		}

		/// <summary>
		/// Prepares an image for RenderImage. It rejects empty images and works on a new
		/// GraphicImage built from a Copy of the surface. The colour space is converted to the
		/// target's, and the image is downsampled to its device size when it would be drawn smaller
		/// than its source.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			GraphicImage image = node.DisplayItem as GraphicImage;
			// Zero-sized images give null.
			if (image.Image.width == 0 || image.Image.height == 0)
				return null;
			image = new GraphicImage((image.Image as ImageRenderingSurface).Copy());
			PdfMatrix transform = imageMatrix;
			PdfColorSpace targetColorSpace = image.Image.ColorSpace;
			bool isImageMask = false;
			// Image masks keep their own colour space during the first conversion.
			if (targetColorSpace.Type == PdfColorSpaceType.ImageMask)
				isImageMask = true;

			if (this.currentSurface.ColorSpace.Type != targetColorSpace.Type && !isImageMask)
			{
				image.ConvertToColorSpace(this.currentSurface.ColorSpace);
				targetColorSpace = image.Image.ColorSpace;
			}

			// Device size is the length of each matrix row: M11 300 and M12 0 give width 300; M21
			// 0 and M22 150 give height 150.
			int width = (int)Math.Sqrt(transform.M11 * transform.M11 + transform.M12 * transform.M12);
			int height = (int)Math.Sqrt(transform.M21 * transform.M21 + transform.M22 * transform.M22);
			// Resampling happens only when both device sizes are smaller. A 1000 by 800 image
			// drawn at 300 by 150 is resampled; one drawn at 300 by 900 is not. Sizes below one
			// pixel are raised to one.
			if ((width < image.Image.width) && (height < image.Image.height))
			{
				if (width < 1)
					width = 1;
				if (height < 1)
					height = 1;
				BoundingBox renderingBBox = this.currentSurface.Bounds;
				image = image.TransformImage(transform, renderingBBox.X1, renderingBBox.Y1, width, height);
			}

			// A second conversion runs if the types still differ, except that an image mask drawn
			// onto a Gray surface keeps its mask colour space.
			if (targetColorSpace.Type != this.currentSurface.ColorSpace.Type)
			{
				if (targetColorSpace.Type != PdfColorSpaceType.ImageMask || this.currentSurface.ColorSpace.Type != PdfColorSpaceType.Gray)
					image.ConvertToColorSpace(this.currentSurface.ColorSpace);
			}

			return image;
		}

		/// <summary>
		/// Has no body.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void PrepareImage(GraphicImage img)
		{
		}

		/// <summary>
		/// Draws an already prepared image inside a soft mask or blend group sized to the device
		/// box of the unit square under renderingMatrix.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			double[] imageBBox = renderingMatrix.TransformRectangle(0, 0, 1, 1);

			BeginGroup(imageBBox, node.SoftMask, node.BlendMode);
			// Opacity is passed as a truncated byte, so 0.8 gives 204, and the image is cut to
			// clipBounds.
			ImageDrawer.Draw(img, this.currentSurface, clipBounds, imageMatrix, null, 0, (int)(node.Alpha * 255.0));
			EndGroup(node.SoftMask, node.BlendMode);
		}

		/// <summary>
		/// Same empty check and downsampling as ScaleImage but with no colour conversion; a null
		/// result makes RenderClipImageMask clip out everything.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			GraphicImage imgMask = node.DisplayItem as GraphicImage;
			if (imgMask.Image.width == 0 || imgMask.Image.height == 0)
				return null;
			imgMask = new GraphicImage((imgMask.Image as ImageRenderingSurface).Copy());
			PdfMatrix transform = imageMatrix;

			int width = (int)Math.Sqrt(transform.M11 * transform.M11 + transform.M12 * transform.M12);
			int height = (int)Math.Sqrt(transform.M21 * transform.M21 + transform.M22 * transform.M22);
			if ((width < imgMask.Image.width) && (height < imgMask.Image.height))
			{
				BoundingBox renderingBBox = this.currentSurface.Bounds;
				if (width < 1)
					width = 1;
				if (height < 1)
					height = 1;
				imgMask = imgMask.TransformImage(transform, renderingBBox.X1, renderingBBox.Y1, width, height);
			}

			return imgMask;
		}

		/// <summary>
		/// Turns an image mask into a clip. The entry is pushed before any other step, so
		/// ApplyClipPath has one to pop on both paths.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			DrawingState savedState = new DrawingState();
			this.stateStack.Push(savedState);
			// With no mask image the clip becomes an empty box, hiding all drawing until
			// ApplyClipPath restores the saved bounds.
			if (imgMask == null)
			{
				savedState.ClipBounds = this.clipBounds;
				savedState.ClipMask = null;
				savedState.PreviousSurface = null;
				this.clipBounds = new BoundingBox(0, 0, 0, 0);
				return;
			}

			// The mask's device box is the unit square under imageMatrix, cut to the current clip.
			double[] bbox = imageMatrix.TransformRectangle(0, 0, 1, 1);
			BoundingBox clipBBox = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);
			clipBBox = BoundingBox.Intersect(clipBBox, this.clipBounds);
			savedState.ClipMask = new SingleChannelRenderingSurface(clipBBox.X1, clipBBox.Y1, clipBBox.X2 - clipBBox.X1, clipBBox.Y2 - clipBBox.Y1);
			PdfRenderingSurface devCtx = this.currentSurface.CreateCompatibleSurface(clipBBox.X1, clipBBox.Y1, clipBBox.X2 - clipBBox.X1, clipBBox.Y2 - clipBBox.Y1);
			// The mask image is drawn with no colour and full opacity, so the mask holds the
			// image's own values.
			ImageDrawer.Draw(imgMask, savedState.ClipMask, savedState.ClipMask.Bounds, imageMatrix, null, 0, 0xff);

			savedState.ClipBounds = this.clipBounds;
			savedState.PreviousSurface = this.currentSurface;
			this.clipBounds = clipBBox;
			this.currentSurface = devCtx;
		}

		/// <summary>
		/// Draws an image through a second image used as its mask: opens the node's group, clips
		/// with the mask, draws the image into the redirected surface, then closes in reverse
		/// order.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix)
		{
			double[] imageBBox = renderingMatrix.TransformRectangle(0, 0, 1, 1);

			BeginGroup(imageBBox, node.SoftMask, node.BlendMode);
			// A copy of the node, carrying the ClipImageMask command and the mask as its display
			// item, is passed so the original node is left unchanged.
			PdfRenderNode renderNode = new PdfRenderNode(node);
			renderNode.Command = PdfRenderCommand.ClipImageMask;
			renderNode.DisplayItem = mask;
			RenderClipImageMask(renderNode, mask, renderingMatrix, maskMatrix);

			RenderImage(node, image, renderingMatrix, imageMatrix);
			// Must run before EndGroup, because the clip entry sits above the group's entries on
			// the stack.
			ApplyClipPath();
			EndGroup(node.SoftMask, node.BlendMode);
		}

		/// <summary>
		/// Same as ScaleClipImageMask: null for an empty mask, otherwise a new GraphicImage from a
		/// Copy, downsampled only when both device sizes are smaller.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			GraphicImage image = node.DisplayItem as GraphicImage;
			if (image.Image.width == 0 || image.Image.height == 0)
				return null;
			image = new GraphicImage((image.Image as ImageRenderingSurface).Copy());
			PdfMatrix transform = imageMatrix;

			int width = (int)Math.Sqrt(transform.M11 * transform.M11 + transform.M12 * transform.M12);
			int height = (int)Math.Sqrt(transform.M21 * transform.M21 + transform.M22 * transform.M22);
			if ((width < image.Image.width) && (height < image.Image.height))
			{
				BoundingBox renderingBBox = this.currentSurface.Bounds;
				if (width < 1)
					width = 1;
				if (height < 1)
					height = 1;
				image = image.TransformImage(transform, renderingBBox.X1, renderingBBox.Y1, width, height);
			}

			return image;
		}

		/// <summary>
		/// Paints an image mask in the node colour inside a soft mask or blend group.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix)
		{
			// A null image returns before BeginGroup, so nothing is pushed.
			if (img == null)
				return;
			double[] imageBBox = imageMatrix.TransformRectangle(0, 0, 1, 1);

			BeginGroup(imageBBox, node.SoftMask, node.BlendMode);
			node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);

			this.colorBuffer[3] = (byte)(node.Alpha * 255);
			// Gray8 surfaces, and surfaces whose colour space is an image mask, take gray in byte
			// 0 and alpha in byte 1.
			if (this.currentSurface.Type == PdfRenderingSurfaceType.Gray8 || this.currentSurface.ColorSpace.Type == PdfColorSpaceType.ImageMask)
			{
				this.colorBuffer[0] = ColorSpaceConverter.RgbToGray(this.colorBuffer, 0);
				this.colorBuffer[1] = (byte)(node.Alpha * 255);
			}

			// The draw is bounded by the whole current surface rather than by clipBounds.
			ImageDrawer.Draw(img, this.currentSurface, currentSurface.Bounds, imageMatrix, this.colorBuffer, 0, (int)(node.Alpha * 255.0));
			EndGroup(node.SoftMask, node.BlendMode);
		}

		/// <summary>
		/// Paints an inline image mask in the node colour, using renderingMatrix as the image
		/// matrix.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RenderInlineImageMask(PdfRenderNode renderNode, PdfMatrix renderingMatrix)
		{
			GraphicImage inlineImage = renderNode.DisplayItem as GraphicImage;
			// An empty image returns before BeginGroup, so nothing is pushed.
			if (inlineImage.Image.width == 0 || inlineImage.Image.height == 0)
				return;

			// The matrix is copied before use.
			PdfMatrix transform = new PdfMatrix(renderingMatrix);
			double[] bbox = transform.TransformRectangle(0, 0, 1, 1);
			BeginGroup(bbox, renderNode.SoftMask, renderNode.BlendMode);
			int width = (int)Math.Sqrt(transform.M11 * transform.M11 + transform.M12 * transform.M12);
			int height = (int)Math.Sqrt(transform.M21 * transform.M21 + transform.M22 * transform.M22);
			// Downsampled only when both device sizes are smaller, with each size at least one
			// pixel.
			if (width < inlineImage.Image.width && height < inlineImage.Image.height)
			{
				BoundingBox renderingBBox = this.currentSurface.Bounds;
				if (width < 1)
					width = 1;
				if (height < 1)
					height = 1;
				inlineImage = inlineImage.TransformImage(transform, renderingBBox.X1, renderingBBox.Y1, width, height);
			}
			renderNode.ColorSpace.ConvertToRgb(renderNode.Color, 0, this.colorBuffer, 0);

			this.colorBuffer[3] = (byte)(renderNode.Alpha * 255);
			if (this.currentSurface.Type == PdfRenderingSurfaceType.Gray8 || this.currentSurface.ColorSpace.Type == PdfColorSpaceType.ImageMask)
			{
				this.colorBuffer[0] = ColorSpaceConverter.RgbToGray(this.colorBuffer, 0);
				this.colorBuffer[1] = (byte)(renderNode.Alpha * 255);
			}

			ImageDrawer.Draw(inlineImage, this.currentSurface, this.currentSurface.Bounds, transform, this.colorBuffer, 0, (int)(renderNode.Alpha * 255.0));
			EndGroup(renderNode.SoftMask, renderNode.BlendMode);
		}

		/// <summary>
		/// Starts rendering one pattern cell: the pattern box is mapped to device space, and
		/// drawing is redirected to a surface of that size until EndPatternTile.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			double[] bbox = (node.DisplayItem as GraphicPattern).Bbox;
			bbox = renderingMatrix.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);

			DrawingState savedState = new DrawingState();
			this.stateStack.Push(savedState);

			BoundingBox renderingBBox = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);
			PdfRenderingSurface devCtx = this.currentSurface.CreateCompatibleSurface(renderingBBox.X1, renderingBBox.Y1, renderingBBox.X2 - renderingBBox.X1, renderingBBox.Y2 - renderingBBox.Y1);
			savedState.ClipBounds = this.clipBounds;
			savedState.PreviousSurface = this.currentSurface;
			// The clip becomes the whole tile box, not cut to the outer clip, so the tile is
			// rendered in full.
			this.clipBounds = renderingBBox;
			this.currentSurface = devCtx;
		}

		/// <summary>
		/// Ends a pattern cell: the surface drawn into becomes the pattern's tile and is cached
		/// with the pattern as key.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache)
		{
			GraphicPattern pattern = node.DisplayItem as GraphicPattern;
			PdfRenderingSurface tile = null;
			// With an empty stack the tile stays null, and null is stored on the pattern and in
			// the cache.
			if (this.stateStack.Count > 0)
			{
				DrawingState savedState = this.stateStack.Pop();
				this.clipBounds = savedState.ClipBounds;
				tile = this.currentSurface;
				// The outer surface comes back only when the entry saved one.
				if (savedState.PreviousSurface != null)
					this.currentSurface = savedState.PreviousSurface;
			}
			pattern.Tile = tile;
			renderingCache[pattern] = tile;
		}

		/// <summary>
		/// Repeats a pattern tile over a path. The DisplayItem holds the path, then the pattern,
		/// and each tile copy that can reach the clip is composited onto the current surface.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache)
		{
			object[] data = node.DisplayItem as object[];
			GraphicPath path = data[0] as GraphicPath;
			GraphicPattern pattern = data[1] as GraphicPattern;

			// Nothing is drawn without a rendered tile, or when either step is zero, since the
			// index computations below divide by the steps.
			if (pattern == null || pattern.Tile == null)
				return;
			if (pattern.XStep == 0 || pattern.YStep == 0)
				return;
			PdfRenderingSurface tile = pattern.Tile;

			bool strokeAdjust = (node.Flags & 0x08) == 0x08;
			// The path box in device space includes stroke width and miter limit, and flag bit
			// 0x08 turns on stroke adjustment. The box is then mapped back into pattern space
			// through the inverse pattern matrix.
			double[] bbox = PathBounds.GetBounds(path.Start, node.CTM, node.StrokeCtx.LineWidth, node.StrokeCtx.MiterLimit, strokeAdjust, true);
			PdfMatrix mInv = new PdfMatrix(pattern.Matrix);
			mInv.Invert();
			bbox = mInv.TransformRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);

			// These are tile index ranges: tileRow0 to tileCol0 run along x and tileRow1 to
			// tileCol1 along y, with the ends exclusive. A box from 0 to 250 with XStep 100 gives
			// 0 to 3, so tiles 0, 1 and 2.
			int tileRow0 = (int)Math.Floor(bbox[0] / pattern.XStep);
			int tileRow1 = (int)Math.Floor(bbox[1] / pattern.YStep);
			int tileCol0 = (int)Math.Ceiling(bbox[2] / pattern.XStep);
			int tileCol1 = (int)Math.Ceiling(bbox[3] / pattern.YStep);

			PdfMatrix transform = new PdfMatrix(renderingMatrix);
			transform.Multiply(pattern.Matrix);
			// The combined matrix keeps the pattern's scale and skew, but its translation is
			// replaced by the tile surface's device origin.
			transform.TX = tile.X;
			transform.TY = tile.Y;

			PdfMatrix originTransform = PdfMatrix.TranslatedMatrix(0, 0);
			originTransform.Multiply(transform, true);
			PdfMatrix xStepTransform = PdfMatrix.TranslatedMatrix(pattern.XStep, 0);
			xStepTransform.Multiply(transform, true);
			PdfMatrix yStepTransform = PdfMatrix.TranslatedMatrix(0, pattern.YStep);
			yStepTransform.Multiply(transform, true);
			// ax, ay is the device offset of one XStep and bx, by that of one YStep. A zero or
			// non-finite determinant means the steps do not span the plane, so nothing is drawn.
			double ax = xStepTransform.TX - originTransform.TX;
			double ay = xStepTransform.TY - originTransform.TY;
			double bx = yStepTransform.TX - originTransform.TX;
			double by = yStepTransform.TY - originTransform.TY;
			double det = ax * by - bx * ay;
			if (det == 0 || double.IsNaN(det) || double.IsInfinity(det))
				return;
			BoundingBox tileBounds = tile.Bounds;
			// These are the clip corners relative to the tile origin, widened by one tile size on
			// the low side and one pixel on each side, so tiles that start left of or below the
			// clip but reach into it are kept.
			double[] px = new double[] { this.clipBounds.X1 - (tileBounds.X2 - tileBounds.X1) - originTransform.TX - 1, this.clipBounds.X2 - originTransform.TX + 1 };
			double[] py = new double[] { this.clipBounds.Y1 - (tileBounds.Y2 - tileBounds.Y1) - originTransform.TY - 1, this.clipBounds.Y2 - originTransform.TY + 1 };
			double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
			for (int i = 0; i < 2; ++i)
			{
				for (int j = 0; j < 2; ++j)
				{
					// Solves the 2 by 2 system to turn each device corner into tile coordinates.
					// With ax 100, ay 0, bx 0 and by 50 the determinant is 5000, and a px of 250
					// gives cx 2.5.
					double cx = (by * px[i] - bx * py[j]) / det;
					double cy = (ax * py[j] - ay * px[i]) / det;
					minX = Math.Min(minX, cx);
					maxX = Math.Max(maxX, cx);
					minY = Math.Min(minY, cy);
					maxY = Math.Max(maxY, cy);
				}
			}
			if (double.IsNaN(minX) || double.IsNaN(maxX) || double.IsNaN(minY) || double.IsNaN(maxY))
				return;
			// Each range is narrowed to the tiles the clip can reach, padded by one, while its
			// start is kept no greater than its end.
			tileRow0 = (int)Math.Max(tileRow0, Math.Min(tileCol0, Math.Floor(minX) - 1));
			tileCol0 = (int)Math.Min(tileCol0, Math.Max(tileRow0, Math.Ceiling(maxX) + 1));
			tileRow1 = (int)Math.Max(tileRow1, Math.Min(tileCol1, Math.Floor(minY) - 1));
			tileCol1 = (int)Math.Min(tileCol1, Math.Max(tileRow1, Math.Ceiling(maxY) + 1));

			BoundingBox surfaceBBox = new BoundingBox(this.clipBounds);
			// One shallow clone is moved to each tile position in turn instead of cloning per
			// tile.
			PdfRenderingSurface im = tile.ShallowClone();
			for (int y = tileRow1; y < tileCol1; ++y)
			{
				for (int x = tileRow0; x < tileCol0; ++x)
				{
					// The box is reloaded from clipBounds before each composite, so every tile
					// gets the full clip box.
					surfaceBBox.X1 = this.clipBounds.X1;
					surfaceBBox.Y1 = this.clipBounds.Y1;
					surfaceBBox.X2 = this.clipBounds.X2;
					surfaceBBox.Y2 = this.clipBounds.Y2;
					PdfMatrix tileTransform = PdfMatrix.TranslatedMatrix(x * pattern.XStep, y * pattern.YStep);
					tileTransform.Multiply(transform, true);
					// The tile is placed at the truncated device translation of its lattice
					// offset.
					im.SetLocation((int)tileTransform.TX, (int)tileTransform.TY);
					// Tiles whose box does not touch the clip box, edges included, are skipped.
					if (im.Bounds.Y2 >= surfaceBBox.Y1 && im.Bounds.Y1 <= surfaceBBox.Y2 && im.Bounds.X2 >= surfaceBBox.X1 && im.Bounds.X1 <= surfaceBBox.X2)
					{
						// Alpha is rounded to a byte: 0.5 gives 128.
						SurfaceCompositor.CompositeClipped(this.currentSurface, im, (int)(node.Alpha * 255.0 + 0.5), surfaceBBox, colorBuffer);
					}
				}
			}
		}

		/// <summary>
		/// Starts drawing a soft mask's content. The DisplayItem holds the mask and its box, which
		/// is scaled by sx and sy, cut to the clip, and given a two-channel surface that becomes
		/// the drawing target.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void BeginSoftMask(PdfRenderNode node, double sx, double sy)
		{
			object[] data = node.DisplayItem as object[];
			GraphicSoftMask softMask = data[0] as GraphicSoftMask;
			double[] bbox = data[1] as double[];
			bbox = new double[] { bbox[0] * sx, bbox[1] * sy, bbox[2] * sx, bbox[3] * sy };
			BoundingBox surfaceBBox = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);
			surfaceBBox = BoundingBox.Intersect(surfaceBBox, this.clipBounds);
			PdfRenderingSurface maskSurface = new NChannelRenderingSurface(surfaceBBox.X1, surfaceBBox.Y1, surfaceBBox.X2 - surfaceBBox.X1, surfaceBBox.Y2 - surfaceBBox.Y1, 2);

			// A luminosity mask starts filled with its backdrop colour, converted to one gray
			// value from the group's colour space (or from gray when the group has none); a gray
			// of 0.5 becomes 128.
			if (softMask.Luminosity)
			{
				PdfColorSpace renderingColorSpace = (softMask.Mask.TransparencyGroup as PdfTransparencyGroup).ColorSpace;
				if (renderingColorSpace == null)
					renderingColorSpace = new PdfGrayColorSpace();
				double[] backdropColor = new double[1];
				ColorSpaceConverter.ConvertColor(renderingColorSpace, softMask.BackdropColor, 0, new PdfGrayColorSpace(), backdropColor, 0);
				maskSurface.Clear((int)(backdropColor[0] * 255.0 + 0.5));
			}

			DrawingState savedState = new DrawingState();
			this.stateStack.Push(savedState);

			savedState.ClipBounds = this.clipBounds;
			savedState.PreviousSurface = this.currentSurface;
			this.clipBounds = surfaceBBox;
			this.currentSurface = maskSurface;
		}

		/// <summary>
		/// Ends a soft mask. It pulls one channel out of the two-channel surface into a one-channel
		/// mask, maps it through the transfer function if there is one, and stores it on the mask
		/// for BeginGroup to use.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void EndSoftMask(PdfRenderNode node)
		{
			GraphicSoftMask graphicSoftMask = node.DisplayItem as GraphicSoftMask;
			NChannelRenderingSurface maskSurface = null;
			if (this.stateStack.Count > 0)
			{
				DrawingState savedState = this.stateStack.Pop();
				maskSurface = this.currentSurface as NChannelRenderingSurface;

				SingleChannelRenderingSurface tempSurface = new SingleChannelRenderingSurface(maskSurface.X, maskSurface.Y, maskSurface.Width, maskSurface.Height);
				// Each pixel spans two bytes; luminosity masks keep byte 0 and alpha masks keep
				// byte 1, so pixel 3 reads byte 6 or 7.
				int channelOffset = graphicSoftMask.Luminosity ? 0 : 1;
				for (int i = 0; i < tempSurface.Bitmap.Length; ++i)
				{
					tempSurface.Bitmap[i] = maskSurface.Bitmap[2 * i + channelOffset];
				}
				if (graphicSoftMask.TransferFunction != null)
				{
					// Results are cached per byte value, so the function runs at most 256 times
					// whatever the surface size.
					Dictionary<byte, byte> cache = new Dictionary<byte, byte>();
					byte oldColor = 0;
					PdfFunctions.PdfFunction transferFunction = graphicSoftMask.TransferFunction;
					double[] input = new double[1];
					for (int i = 0; i < tempSurface.Bitmap.Length; ++i)
					{
						if (cache.ContainsKey(tempSurface.Bitmap[i]) == true)
							tempSurface.Bitmap[i] = cache[tempSurface.Bitmap[i]];
						else
						{
							// The input value is kept in oldColor because the bitmap entry is
							// overwritten before the cache is filled.
							oldColor = tempSurface.Bitmap[i];
							input[0] = tempSurface.Bitmap[i] / 255.0;
							double[] output = transferFunction.Calculate(input);
							// Output is scaled to 0 to 255 and rounded, so 0.5 gives 128.
							tempSurface.Bitmap[i] = (byte)(output[0] * 255.0 + 0.5);
							cache[oldColor] = tempSurface.Bitmap[i];
						}
					}
				}
				graphicSoftMask.SoftMaskSurface = tempSurface;

				this.clipBounds = savedState.ClipBounds;
				this.currentSurface = savedState.PreviousSurface;
			}
		}

		/// <summary>
		/// Has no body; soft masks take effect when BeginGroup receives one.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void SetSoftMask(PdfRenderNode node)
		{
		}

		/// <summary>
		/// Reads the group box from the node's DisplayItem and forwards it with the node's soft
		/// mask and blend mode.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void BeginGroup(PdfRenderNode node, double sx, double sy)
		{
			double[] bbox = node.DisplayItem as double[];

			BeginGroup(bbox, node.SoftMask, node.BlendMode, sx, sy);
		}

		/// <summary>
		/// Same as the overload below with unit scale.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode)
		{
			BeginGroup(bbox, softMask, blendMode, 1, 1);
		}

		/// <summary>
		/// Opens up to two scopes: a soft mask entry first, then a blend entry when the blend mode
		/// is neither Normal nor None. EndGroup closes them in reverse order.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, double sx, double sy)
		{
			// The soft mask's surface becomes this entry's ClipMask, so ApplyClipPath later
			// composites the redirected surface through it. The clip becomes the mask's bounds,
			// not cut to the old clip.
			if (softMask != null)
			{
				DrawingState savedState = new DrawingState();
				this.stateStack.Push(savedState);
				savedState.ClipBounds = this.clipBounds;
				savedState.ClipMask = softMask.SoftMaskSurface;
				savedState.PreviousSurface = this.currentSurface;

				BoundingBox maskBBox = softMask.SoftMaskSurface.Bounds;
				PdfRenderingSurface devCtx = this.currentSurface.CreateCompatibleSurface(maskBBox.X1, maskBBox.Y1, maskBBox.X2 - maskBBox.X1, maskBBox.Y2 - maskBBox.Y1);
				this.clipBounds = maskBBox;
				this.currentSurface = devCtx;
			}
			if (blendMode != PdfBlendMode.Normal && blendMode != PdfBlendMode.None)
			{
				// sx and sy scale the box only here for blending; the soft mask branch uses the
				// mask's own bounds.
				bbox = new double[] { bbox[0] * sx, bbox[1] * sy, bbox[2] * sx, bbox[3] * sy };

				BoundingBox blendGroupBBox = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);

				DrawingState savedState = new DrawingState();
				this.stateStack.Push(savedState);

				blendGroupBBox = BoundingBox.Intersect(blendGroupBBox, this.clipBounds);
				PdfRenderingSurface devCtx = this.currentSurface.CreateCompatibleSurface(blendGroupBBox.X1, blendGroupBBox.Y1, blendGroupBBox.X2 - blendGroupBBox.X1, blendGroupBBox.Y2 - blendGroupBBox.Y1);
				// An alpha of 1 makes EndGroup composite the blend surface at 255.
				devCtx.Alpha = 1;
				savedState.ClipBounds = this.clipBounds;
				savedState.PreviousSurface = this.currentSurface;
				this.clipBounds = blendGroupBBox;
				this.currentSurface = devCtx;
			}
		}

		/// <summary>
		/// Closes what BeginGroup opened for the same soft mask and blend mode; passing different
		/// values would pop the wrong entries.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode)
		{
			// Normal and None pushed no blend entry, so nothing is popped for them.
			if (blendMode != PdfBlendMode.Normal)
			{
				if (blendMode != PdfBlendMode.None)
				{
					PdfRenderingSurface targetSurface = null;
					if (this.stateStack.Count > 0)
					{
						DrawingState savedState = this.stateStack.Pop();
						targetSurface = this.currentSurface;
						// An entry without a saved surface is dropped with no blending.
						if (savedState.PreviousSurface != null)
						{
							this.clipBounds = savedState.ClipBounds;
							this.currentSurface = savedState.PreviousSurface;

							// The blend surface is combined onto the restored surface with its
							// alpha rounded to a byte.
							SurfaceCompositor.CompositeBlended(this.currentSurface, targetSurface, (int)(targetSurface.Alpha * 255.0 + 0.5), colorBuffer, blendMode);
						}
					}
				}
			}
			// The soft mask entry sits under the blend entry and is closed last.
			if (softMask != null)
				this.ApplyClipPath();
		}

		/// <summary>
		/// Opens a transparency group. The DisplayItem holds the group and its box, which is scaled
		/// by sx and sy and cut to the clip, and drawing goes to a new surface carrying the group's
		/// isolation, knockout and opacity.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy)
		{
			object[] data = node.DisplayItem as object[];
			PdfTransparencyGroup tGroup = data[0] as PdfTransparencyGroup;
			double[] bbox = data[1] as double[];
			bbox = new double[] { bbox[0] * sx, bbox[1] * sy, bbox[2] * sx, bbox[3] * sy };

			// The entry is pushed before the empty check, so EndTransparencyGroup always has one
			// to pop.
			DrawingState savedState = new DrawingState();
			this.stateStack.Push(savedState);

			BoundingBox groupBBox = new BoundingBox(bbox[0], bbox[1], bbox[2], bbox[3]);
			groupBBox = BoundingBox.Intersect(groupBBox, this.clipBounds);

			// An empty group leaves the entry without a saved surface; drawing stays on the
			// current surface and clip, and the end call drops the entry.
			if (groupBBox.X1 == groupBBox.X2)
				return;

			PdfRenderingSurface devCtx = this.currentSurface.CreateCompatibleSurface(groupBBox.X1, groupBBox.Y1, groupBBox.X2 - groupBBox.X1, groupBBox.Y2 - groupBBox.Y1, !tGroup.Isolated);
			devCtx.IsIsolated = tGroup.Isolated;
			devCtx.IsKnockout = tGroup.Knockout;
			// Group opacity is kept on the surface and applied when EndTransparencyGroup
			// composites it.
			devCtx.Alpha = node.Alpha;

			savedState.ClipBounds = this.clipBounds;
			savedState.PreviousSurface = this.currentSurface;
			this.clipBounds = groupBBox;
			this.currentSurface = devCtx;
		}

		/// <summary>
		/// Closes the top scope and composites its surface onto the restored one with the group's
		/// alpha rounded to a byte, so 0.25 gives 64.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void EndTransparencyGroup(PdfRenderNode node)
		{
			PdfRenderingSurface targetSurface = null;
			if (this.stateStack.Count > 0)
			{
				DrawingState savedState = this.stateStack.Pop();
				targetSurface = this.currentSurface;
				if (savedState.PreviousSurface != null)
				{
					this.clipBounds = savedState.ClipBounds;
					this.currentSurface = savedState.PreviousSurface;

					SurfaceCompositor.Composite(this.currentSurface, targetSurface, (int)(targetSurface.Alpha * 255.0 + 0.5), colorBuffer);
				}
			}
		}

		/// <summary>
		/// Draws Type 3 text from glyph bitmaps made earlier by EndType3Glyph; the DisplayItem
		/// holds the glyph list at index 1 and the glyph matrix at index 2.
		/// </summary>
		public void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix)
		{
			object[] data = node.DisplayItem as object[];
			List<GlyphDisplayContext> glyphs = data[1] as List<GlyphDisplayContext>;
			PdfMatrix glyphMatrix = data[2] as PdfMatrix;

			// With no colour space nothing is drawn.
			if (node.ColorSpace != null)
			{

				node.ColorSpace.ConvertToRgb(node.Color, 0, this.colorBuffer, 0);

				this.colorBuffer[3] = (byte)(node.Alpha * 255);
				// Here only Gray8 targets switch the colour to gray and alpha in bytes 0 and 1.
				if (this.currentSurface.Type == PdfRenderingSurfaceType.Gray8)
				{
					this.colorBuffer[0] = ColorSpaceConverter.RgbToGray(this.colorBuffer, 0);
					this.colorBuffer[1] = (byte)(node.Alpha * 255);
				}

				PdfMatrix transform;
				int x, y;
				for (int i = 0; i < glyphs.Count; ++i)
				{
					// The glyph matrix is copied with its translation set to the glyph position,
					// then combined with renderingMatrix. The device offset is floored, so 12.7
					// gives 12 and -0.2 gives -1.
					transform = new PdfMatrix(new PdfMatrix(glyphMatrix) { TX = glyphs[i].X, TY = glyphs[i].Y });
					transform.Multiply(renderingMatrix, true);
					x = (int)Math.Floor(transform.TX);
					y = (int)Math.Floor(transform.TY);

					// Glyphs without a bitmap are skipped.
					if (glyphs[i].BitmapGlyph != null)
						SurfaceCompositor.CompositeAtOffset(this.currentSurface, glyphs[i].BitmapGlyph, x, y, this.colorBuffer);
				}
			}
		}

		/// <summary>
		/// Starts rendering one Type 3 glyph. It finds the glyph's device box from its content,
		/// redirects drawing to a two-channel surface of that box, and returns the box's height in
		/// pixels.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public int BeginType3Glyph(PdfRenderNode node, double sx, double sy)
		{
			object[] nodeData = node.DisplayItem as object[];
			PdfStream contentStream = nodeData[0] as PdfStream;
			PdfCosDictionaryContainer resourcse = nodeData[1] as PdfCosDictionaryContainer;
			PdfMatrix rMatrix = nodeData[2] as PdfMatrix;

			PdfContentStreamContainer container = new PdfContentStreamContainer(resourcse);

			// The stream is rewound before cloning, so the bounds pass parses from the start.
			contentStream.Position = 0;
			BoundingBox glyphBBox = ComputeGlyphBounds(container, contentStream.Clone(), rMatrix);
			// An all-zero box from the bounds pass falls back to a box of 22 units each way around
			// the origin, mapped by the node's rendering matrix and scaled.
			if ((glyphBBox.X1 == 0 && glyphBBox.Y1 == 0) && (glyphBBox.X2 == 0 && glyphBBox.Y2 == 0))
			{

				PdfPoint[] corners = new PdfPoint[] { new PdfPoint(-22, -22), new PdfPoint(22, 22) };
				node.RenderingMatrix.TransformVectors(corners);
				corners[0].X *= sx;
				corners[0].Y *= sy;

				corners[1].X *= sx;
				corners[1].Y *= sy;

				glyphBBox.X1 = (int)Math.Min(corners[0].X, corners[1].X);
				glyphBBox.Y1 = (int)Math.Min(corners[0].Y, corners[1].Y);

				glyphBBox.X2 = (int)Math.Max(corners[0].X, corners[1].X);
				glyphBBox.Y2 = (int)Math.Max(corners[0].Y, corners[1].Y);
			}
			else
			{
				// Found bounds are scaled and pushed half a pixel outward before truncation: X1 10
				// and X2 20 at sx 2 give 19 and 40.
				glyphBBox.X1 = (int)(glyphBBox.X1 * sx - 0.5);
				glyphBBox.Y1 = (int)(glyphBBox.Y1 * sy - 0.5);

				glyphBBox.X2 = (int)(glyphBBox.X2 * sx + 0.5);
				glyphBBox.Y2 = (int)(glyphBBox.Y2 * sy + 0.5);
			}
			// One more pixel is added on each side, so the example becomes 18 to 41.
			glyphBBox.X1--;
			glyphBBox.Y1--;
			glyphBBox.X2++;
			glyphBBox.Y2++;

			DrawingState savedState = new DrawingState();
			stateStack.Push(savedState);
			PdfRenderingSurface glyphSurface = new NChannelRenderingSurface(glyphBBox.X1, glyphBBox.Y1, glyphBBox.X2 - glyphBBox.X1, glyphBBox.Y2 - glyphBBox.Y1, 2);

			savedState.ClipBounds = clipBounds;
			savedState.PreviousSurface = currentSurface;
			clipBounds = glyphBBox;
			currentSurface = glyphSurface;

			// For example, Y1 5 and Y2 30 after growth give 25.
			return glyphBBox.Y2 - glyphBBox.Y1;
		}

		/// <summary>
		/// Ends a Type 3 glyph: copies byte 1 of each two-byte pixel into a one-channel bitmap and
		/// stores it on the GlyphDisplayContext for RenderType3Text.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void EndType3Glyph(PdfRenderNode node)
		{
			NChannelRenderingSurface glyphSurface = null;

			// With an empty stack no bitmap is made.
			if (this.stateStack.Count > 0)
			{
				DrawingState savedState = this.stateStack.Pop();
				clipBounds = savedState.ClipBounds;
				glyphSurface = currentSurface as NChannelRenderingSurface;
				if (savedState.PreviousSurface != null)
					currentSurface = savedState.PreviousSurface;

				SingleChannelRenderingSurface image = new SingleChannelRenderingSurface(glyphSurface.X, glyphSurface.Y, glyphSurface.Width, glyphSurface.Height);
				for (int i = 0; i < image.Bitmap.Length; ++i)
				{
					image.Bitmap[i] = glyphSurface.Bitmap[2 * i + 1];
				}
				(node.DisplayItem as GlyphDisplayContext).BitmapGlyph = image;
			}
		}

		/// <summary>
		/// Runs the glyph content through a parser whose drawing events feed a
		/// PaintedBoundsCollector, and returns the box it collected; nothing is painted.
		/// </summary>
		private BoundingBox ComputeGlyphBounds(PdfContentStreamContainer container, PdfStream contentStream, PdfMatrix matrix)
		{

			PaintedBoundsCollector boundsCollector = new PaintedBoundsCollector(matrix);
			RenderingContentParser contentParser = new RenderingContentParser(new Dictionary<long, object>(), -1, (List<PdfRenderingError>)null)
			{
				Context = container
			};
			contentParser.renderStroke += boundsCollector.RenderStrokeEvent;
			contentParser.paintPath += boundsCollector.PaintPathEvent;
			contentParser.fillAndStrokePath += boundsCollector.FillAndStrokePathEvent;
			contentParser.clipPath += boundsCollector.ClipPathEvent;
			contentParser.endPath += boundsCollector.EndPathEvent;
			contentParser.paintShading += boundsCollector.PaintShadingEvent;
			contentParser.renderImage += boundsCollector.RenderImageEvent;
			contentParser.renderImageMask += boundsCollector.RenderImageMaskEvent;
			contentParser.renderInlineImage += boundsCollector.RenderInlineImageEvent;
			contentParser.executeXObject += boundsCollector.ExecuteXObjectOperator;
			contentParser.setPattern += boundsCollector.SetPatternEvent;
			contentParser.processText += boundsCollector.ProcessTextEvent;
			contentParser.renderClipping += boundsCollector.RenderClippingEvent;
			contentParser.renderFillAndStroke += boundsCollector.RenderFillAndStrokeEvent;
			// Parsing raises the events wired above, and the collector's box is read once parsing
			// returns.
			contentParser.ParseContent(contentStream, true, true);
			contentParser.renderStroke -= boundsCollector.RenderStrokeEvent;
			contentParser.paintPath -= boundsCollector.PaintPathEvent;
			contentParser.fillAndStrokePath -= boundsCollector.FillAndStrokePathEvent;
			contentParser.clipPath -= boundsCollector.ClipPathEvent;
			contentParser.endPath -= boundsCollector.EndPathEvent;
			contentParser.paintShading -= boundsCollector.PaintShadingEvent;
			contentParser.renderImage -= boundsCollector.RenderImageEvent;
			contentParser.renderImageMask -= boundsCollector.RenderImageMaskEvent;
			contentParser.renderInlineImage -= boundsCollector.RenderInlineImageEvent;
			contentParser.executeXObject -= boundsCollector.ExecuteXObjectOperator;
			contentParser.setPattern -= boundsCollector.SetPatternEvent;
			contentParser.processText -= boundsCollector.ProcessTextEvent;

			return boundsCollector.BoundaryBox;
		}
	}
}
