/*
 * Hands the render list builder's output to tile rendering one step at a time. Each overridden
 * drawing or state step first lets RenderListBuilder do its work, then passes tail and the
 * renderer settings to PdfTileRenderer.RenderNodes and moves tail back to head. Nothing is held
 * between steps, so the tile renderer receives the output in the same order the steps are called.
 * The soft-mask begin and end steps act only when the state carries a soft mask. The plain group
 * steps skip the hand-off while tail still equals head.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;


namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Drawing pass that passes each finished drawing step on to the tile renderer. Every override
	/// keeps the same order: run the base step, hand tail and the stored settings to
	/// tileRenderer.RenderNodes, then reset tail to head.
	/// </summary>
	internal class TileRenderListBuilder : RenderListBuilder
	{
		// Fields
		private PdfRendererSettings settings;

		/// <summary>
		/// Receives every hand-off. If it is null, the first overridden step to hand off throws
		/// NullReferenceException.
		/// </summary>
		private PdfTileRenderer tileRenderer;

		// Methods
		internal TileRenderListBuilder(PdfTileRenderer tileRenderer, PdfRendererSettings settings)
		{
			// Both references are stored as given, and the same settings object goes with every
			// RenderNodes call.
			this.tileRenderer = tileRenderer;
			this.settings = settings;
		}

		/// <summary>
		/// EditorBrowsable(Never) only hides these members from editor completion; it does not
		/// change how they run.
		/// </summary>
		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SaveGraphicsState(PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.SaveGraphicsState(state, matrix);
			// The hand-off comes after the base call so it sees whatever the base step left in
			// tail. Moving it earlier would pass on the value as it stood before this step.
			tileRenderer.RenderNodes(this.tail, settings);
			// Resetting to head after the hand-off makes the next step start fresh. Without it,
			// the next step would pass the same tail again.
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void RestoreGraphicsState(PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.RestoreGraphicsState(state, matrix);
			// Restores are handed off just like saves, so both reach RenderNodes in the order they
			// are called.
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SetBlendMode(PdfRenderingGraphicsState state)
		{
			base.SetBlendMode(state);
			// This step takes only a state and no geometry, yet it still hands off whatever the
			// base step left in tail.
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void StrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, bool flag)
		{
			// flag goes to the base step unchanged; this class does not read it.
			base.StrokePath(path, state, matrix, flag);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FillPath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode, bool flag)
		{
			base.FillPath(path, state, matrix, fillMode, flag);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ClipPath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode, bool flag)
		{
			base.ClipPath(path, state, matrix, fillMode, flag);
			// Clipping steps hand off in the same order as fills, so a clip reaches the tile
			// renderer at its place in the sequence among the drawing steps.
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ClipStrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.ClipStrokePath(path, state, matrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void EndClip()
		{
			// EndClip takes no arguments but still hands off whatever the base step left in tail.
			base.EndClip();
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FillShading(GraphicShading shading, PdfRenderingGraphicsState state, PdfMatrix matrix, bool flag, bool otherFlag)
		{
			// Both flags go to the base step unchanged.
			base.FillShading(shading, state, matrix, flag, otherFlag);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FillImage(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			// The four image steps (FillImage, ClipImageMask, FillImageWithMask, FillImageMask)
			// differ only in which base method they call.
			base.FillImage(image, state, matrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ClipImageMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.ClipImageMask(image, state, matrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FillImageWithMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.FillImageWithMask(image, state, matrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FillImageMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.FillImageMask(image, state, matrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void BeginPatternTile(GraphicPattern pattern, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.BeginPatternTile(pattern, state, matrix);
			// The start and the end of a pattern tile each get their own hand-off, separate from
			// those of the steps drawn between them.
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void EndPatternTile(GraphicPattern pattern)
		{
			base.EndPatternTile(pattern);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void RenderPattern(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, bool flag)
		{
			base.RenderPattern(path, state, matrix, flag);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void BeginSoftMask(double[] values, PdfRenderingGraphicsState state)
		{
			// With no SoftMask on the state, neither the base step nor the hand-off
			// runs, and tail is left as it was.
			if (state.SoftMask != null)
			{
				base.BeginSoftMask(values, state);
				tileRenderer.RenderNodes(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void EndSoftMask(PdfRenderingGraphicsState state)
		{
			// Same guard as BeginSoftMask.
			if (state.SoftMask != null)
			{
				base.EndSoftMask(state);
				tileRenderer.RenderNodes(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SetSoftMask(PdfRenderingGraphicsState state)
		{
			// Unlike BeginSoftMask and EndSoftMask, this step has no SoftMask check and always
			// hands off.
			base.SetSoftMask(state);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void BeginGroup(double[] values, PdfRenderingGraphicsState state)
		{
			base.BeginGroup(values, state);
			// Unlike most overrides, the hand-off here is skipped while tail is still the
			// reset value. The casts to object make this a plain reference comparison that no
			// overloaded operator can change.
			if ((object)this.tail != (object)this.head)
			{
				tileRenderer.RenderNodes(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void EndGroup(PdfRenderingGraphicsState state)
		{
			base.EndGroup(state);
			// Same reference check as BeginGroup.
			if ((object)this.tail != (object)this.head)
			{
				tileRenderer.RenderNodes(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void BeginTransparencyGroup(double[] values, double[] otherValues, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfTransparencyGroup group)
		{
			base.BeginTransparencyGroup(values, otherValues, state, matrix, group);
			// Transparency groups hand off unconditionally, without the tail-versus-head check
			// used by BeginGroup and EndGroup.
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void EndTransparencyGroup(PdfRenderingGraphicsState state, PdfTransparencyGroup group)
		{
			base.EndTransparencyGroup(state, group);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		internal override void RenderType3Text(PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			// This override lacks the EditorBrowsable attribute but otherwise follows the same
			// order as the others.
			base.RenderType3Text(state, matrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override int BeginType3Glyph(PdfStream stream, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfMatrix otherMatrix)
		{
			// The base result is saved first and returned unchanged after the hand-off, so the
			// hand-off cannot alter it.
			int num = base.BeginType3Glyph(stream, state, matrix, otherMatrix);
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
			return num;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void EndType3Glyph(GlyphDisplayContext context)
		{
			base.EndType3Glyph(context);
			// Ends the glyph begun in BeginType3Glyph with a hand-off of its own.
			tileRenderer.RenderNodes(this.tail, settings);
			this.tail = this.head;
		}
	}
}
