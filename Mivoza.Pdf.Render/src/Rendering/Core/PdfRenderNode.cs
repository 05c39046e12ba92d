/*
 * Defines one node of a singly linked list chained through Next. Each node holds a command, the
 * drawing values stored with it, flag bits and a bounding box. A node is either created from a
 * command with default values or copied field by field from another node.
 */
using System.ComponentModel;
using System.Diagnostics;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.Rendering.Core
{
	/// <summary>
	/// The debugger shows a node by its Command value.
	/// </summary>
	[DebuggerDisplay("{Command}")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfRenderNode
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderCommand Command;

		// Fields
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DisplayItem;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix RenderingMatrix;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfMatrix CTM;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfColorSpace ColorSpace;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] Color;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double Alpha;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPattern Pattern;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public StrokeContext StrokeCtx;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfBlendMode BlendMode;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicSoftMask SoftMask;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public uint Flags;

		/// <summary>
		/// Bounding box corners. A new node starts at plus or minus 999999, so its box is very
		/// large rather than empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public double LLX;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double LLY;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double URX;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double URY;

		/// <summary>
		/// Link to the following node. The copy constructor does not copy it, so a copy starts with
		/// Next null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderNode Next;

		// Methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public  PdfRenderNode(PdfRenderCommand command)
		{
			this.Command = command;
			// Flags start with no bits set.
			Flags = 0u;
			LLX = -999999.0;
			LLY = -999999.0;
			URX = 999999.0;
			URY = 999999.0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderNode(PdfRenderNode source)
		{
			Command = source.Command;
			DisplayItem = source.DisplayItem;
			RenderingMatrix = source.RenderingMatrix;
			CTM = source.CTM;
			ColorSpace = source.ColorSpace;
			// Color is an array, so the copy and the source share the same array, and a change to
			// an element through one shows through the other.
			Color = source.Color;
			Alpha = source.Alpha;
			Pattern = source.Pattern;
			StrokeCtx = source.StrokeCtx;
			BlendMode = source.BlendMode;
			SoftMask = source.SoftMask;
			Flags = source.Flags;
			LLX = source.LLX;
			LLY = source.LLY;
			URX = source.URX;
			URY = source.URY;
		}
	}
}
