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
	/// tileRenderer.NavigateMemory, then reset tail to head.
	/// </summary>
	internal class TileRenderListBuilder : RenderListBuilder
	{
		// Fields
		private PdfRendererSettings settings;

		/// <summary>
		/// Set once in the constructor and passed, together with settings, on every hand-off.
		/// </summary>
		private PdfTileRenderer tileRenderer;

		// Methods
		internal TileRenderListBuilder(PdfTileRenderer tileRenderer, PdfRendererSettings settings)
		{
			this.tileRenderer = tileRenderer;
			this.settings = settings;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void DisposeSymbol(PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.DisposeSymbol(state, matrix);
			// The hand-off comes after the base call so it sees whatever the base step left in
			// tail. Moving it earlier would pass on the value as it stood before this step.
			tileRenderer.NavigateMemory(this.tail, settings);
			// Resetting after each hand-off means a later hand-off passes the same object again
			// only if a base step puts it back.
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SaveToolbar(PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.SaveToolbar(state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void JoinProcess(PdfRenderingGraphicsState state)
		{
			base.JoinProcess(state);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void NavigateMemory(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, bool flag)
		{
			base.NavigateMemory(path, state, matrix, flag);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void InsertGroup(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode, bool flag)
		{
			base.InsertGroup(path, state, matrix, fillMode, flag);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void DetachDatabase(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode, bool flag)
		{
			base.DetachDatabase(path, state, matrix, fillMode, flag);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void HideOptions(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.HideOptions(path, state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void RemoveConfig()
		{
			base.RemoveConfig();
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ResolveMemory(GraphicShading shading, PdfRenderingGraphicsState state, PdfMatrix matrix, bool flag, bool otherFlag)
		{
			base.ResolveMemory(shading, state, matrix, flag, otherFlag);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SortTextFile(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.SortTextFile(image, state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FreePlugin(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.FreePlugin(image, state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void PublishDevice(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.PublishDevice(image, state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void Uncheck(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.Uncheck(image, state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ListDevice(GraphicPattern pattern, PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.ListDevice(pattern, state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void AttachStub(GraphicPattern pattern)
		{
			base.AttachStub(pattern);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void HideServer(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, bool flag)
		{
			base.HideServer(path, state, matrix, flag);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ViewAssistant(double[] values, PdfRenderingGraphicsState state)
		{
			// With no UnregisterActivity on the state, neither the base step nor the hand-off
			// runs, and tail is left as it was.
			if (state.UnregisterActivity != null)
			{
				base.ViewAssistant(values, state);
				tileRenderer.NavigateMemory(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void BuildControl(PdfRenderingGraphicsState state)
		{
			// Same guard as ViewAssistant.
			if (state.UnregisterActivity != null)
			{
				base.BuildControl(state);
				tileRenderer.NavigateMemory(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void RebuildTreeNode(PdfRenderingGraphicsState state)
		{
			base.RebuildTreeNode(state);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SearchView(double[] values, PdfRenderingGraphicsState state)
		{
			base.SearchView(values, state);
			// Unlike most overrides, the hand-off here is skipped while tail is still the
			// reset value. The casts to object make this a plain reference comparison that no
			// overloaded operator can change.
			if ((object)this.tail != (object)this.head)
			{
				tileRenderer.NavigateMemory(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void ClearGroup(PdfRenderingGraphicsState state)
		{
			base.ClearGroup(state);
			// Same reference check as SearchView.
			if ((object)this.tail != (object)this.head)
			{
				tileRenderer.NavigateMemory(this.tail, settings);
				this.tail = this.head;
			}
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void SearchSymbol(double[] values, double[] otherValues, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfTransparencyGroup group)
		{
			base.SearchSymbol(values, otherValues, state, matrix, group);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void FormatBookmark(PdfRenderingGraphicsState state, PdfTransparencyGroup group)
		{
			base.FormatBookmark(state, group);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		internal override void FormatEditor(PdfRenderingGraphicsState state, PdfMatrix matrix)
		{
			base.FormatEditor(state, matrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override int OpenDialog(PdfStream stream, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfMatrix otherMatrix)
		{
			// The base result is kept so the hand-off and reset still run before it is returned.
			int num = base.OpenDialog(stream, state, matrix, otherMatrix);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
			return num;
		}

		[EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		internal override void DisconnectNetwork(GlyphDisplayContext context)
		{
			base.DisconnectNetwork(context);
			tileRenderer.NavigateMemory(this.tail, settings);
			this.tail = this.head;
		}
	}
}
