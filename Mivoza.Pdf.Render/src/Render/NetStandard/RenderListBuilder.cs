/*
 * Records drawing operations as a singly linked list of PdfRenderNode commands instead of drawing
 * them. Each command method builds one node, copies the parts of the graphics state it needs into
 * it (matrices, colour, alpha, blend mode, soft mask, stroke settings, flags), links it after the
 * current tail and makes it the new tail, so list order is call order. The list hangs off a
 * sentinel head node with command None, and Head and Tail expose both ends. Some methods also
 * change the state they are given: the path clip methods raise ClipDepth, and
 * BeginTransparencyGroup resets alpha, blend mode and soft mask. ComputePathBounds stands apart:
 * it measures a path's pixel bounds with a Rasterizer and leaves the list alone.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard  
{
	
	/// <summary>
	/// Appends render commands to a linked list rooted at a sentinel head. Because the command
	/// methods are virtual, a subclass can override how any single operation is recorded.
	/// </summary>
	internal class RenderListBuilder
	{ 
		/// <summary>
		/// The head is a None node created here, and tail starts as the same node. The first
		/// appended node therefore becomes Head.Next, and no append ever has to check for an empty
		/// list.
		/// </summary>
		internal RenderListBuilder()
		{
			this.head = new PdfRenderNode(PdfRenderCommand.None);
			this.head.RenderingMatrix = new PdfMatrix();
			this.tail = (this.head);
			this.userDataLength = (false);
		}
		
		/// <summary>
		/// Sentinel node of command None; the recorded commands begin at Head.Next.
		/// </summary>
		internal PdfRenderNode Head
		{
			get
			{
				return this.head;
			}
		}
		
		/// <summary>
		/// Last node appended, or Head itself while nothing has been recorded.
		/// </summary>
		internal PdfRenderNode Tail
		{
			get
			{
				return this.tail;
			}
		}
		
		/// <summary>
		/// Returns the userDataLength field, which the constructor sets to false and nothing in
		/// this class changes.
		/// </summary>
		internal bool DetachWindow
		{
			get
			{
				return this.userDataLength;
			}
		}
		
		/// <summary>
		/// Rasterizes the path once, only to read its pixel bounds. The flattening tolerance is 0.3
		/// divided by the matrix scale, so it stays near 0.3 in the matrix's output units; a scale
		/// of 2 gives 0.15. A stroke thinner than 0.3 output units is widened to 1/scale. For
		/// example, width 0.1 at scale 2 gives 0.2, which is below 0.3, so 0.5 is used. The dashed
		/// route is taken only for a non-empty dash array; null or empty strokes solid.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal double[] ComputePathBounds(GraphicPath path, PdfGraphicsState state, PdfMatrix matrix, bool isStroke)
		{
			double num = MatrixHelper.GetScale(matrix);
			double flatness = 0.3 / num;
			Rasterizer rasterizer = new Rasterizer();
			// With a clip box of ±999999, only paths that reach beyond those coordinates are cut
			// by it, so the bounds normally come from the path itself.
			rasterizer.BeginPath(new BoundingBox(-999999.0, -999999.0, 999999.0, 999999.0));
			if (isStroke)
			{
				double pixelAdjustedWidth = state.LineWidth;
				if (pixelAdjustedWidth * num < 0.3)
				{
					pixelAdjustedWidth = 1.0 / num;
				}
				
				if (state.DashPattern != null && state.DashPattern.Length != 0)
				{
					rasterizer.AddDashedStroke(path.Start, state, matrix, flatness, pixelAdjustedWidth);
				}
				else
				{
					rasterizer.AddStroke(path.Start, state, matrix, flatness, pixelAdjustedWidth);
				}
			}
			else
			{
				rasterizer.AddFill(path.Start, matrix, flatness);
			}
			// This runs after the path has been fed in and before PixelBounds is read.
			rasterizer.EndPath();
			return rasterizer.PixelBounds.ToArray();
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void SaveGraphicsState(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
		{
			// Records the stroke side of the state (colour space, colour, alpha, pattern) plus
			// blend mode and soft mask, with CurrentName as the display item. Fill settings are
			// not stored.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.SaveGraphicsState);
			pdfRenderNode.DisplayItem = state.CurrentName;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.ColorSpace = state.StrokeColorSpace;
			pdfRenderNode.Color = state.StrokeColor;
			pdfRenderNode.Alpha = state.StrokeAlpha;
			pdfRenderNode.Pattern = state.StrokePattern;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			// This is the append step shared by every command method: link after the current tail,
			// then advance the tail. Swapping the two lines would make the node point to itself
			// and drop it from the chain.
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void RestoreGraphicsState(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
		{
			// Mirrors SaveGraphicsState field for field, but reads the state as it stands when
			// restore is called.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.RestoreGraphicsState);
			pdfRenderNode.DisplayItem = state.CurrentName;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.ColorSpace = state.StrokeColorSpace;
			pdfRenderNode.Color = state.StrokeColor;
			pdfRenderNode.Alpha = state.StrokeAlpha;
			pdfRenderNode.Pattern = state.StrokePattern;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void SetBlendMode(PdfRenderingGraphicsState state)
		{
			// Carries only the CTM and the blend mode. Colour, alpha and RenderingMatrix stay as
			// the node constructor sets them.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.SetBlendMode);
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.BlendMode = state.BlendMode;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void StrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, bool clip)
		{
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.StrokePath);
			// The bounds start as the path's untransformed box, written straight into the node's
			// coordinate fields through ref.
			path.GetBounds(ref pdfRenderNode.LLX, ref pdfRenderNode.LLY, ref pdfRenderNode.URX, ref pdfRenderNode.URY);
			// Pads every side by half the line width before transforming, since the stroke reaches
			// that far from the centre line. Bounds (10,10)-(20,20) with width 4 become
			// (8,8)-(22,22).
			double num = state.LineWidth / 2.0;
			pdfRenderNode.LLX -= num;
			pdfRenderNode.LLY -= num;
			pdfRenderNode.URX += num;
			pdfRenderNode.URY += num;
			// Only the lower-left and upper-right corners pass through the CTM, and Min and Max
			// then reorder them so a mirrored axis still gives LL ≤ UR. With CTM [1 0 0 -1 0 792],
			// (0,0) maps to (0,792) and (100,50) to (100,742), giving LLY 742 and URY 792.
			PdfPoint pdfPoint = state.CTM.TransformPoint(pdfRenderNode.LLX, pdfRenderNode.LLY);
			PdfPoint pdfPoint2 = state.CTM.TransformPoint(pdfRenderNode.URX, pdfRenderNode.URY);
			pdfRenderNode.LLX = Math.Min(pdfPoint.X, pdfPoint2.X);
			pdfRenderNode.LLY = Math.Min(pdfPoint.Y, pdfPoint2.Y);
			pdfRenderNode.URX = Math.Max(pdfPoint.X, pdfPoint2.X);
			pdfRenderNode.URY = Math.Max(pdfPoint.Y, pdfPoint2.Y);
			pdfRenderNode.DisplayItem = path;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			// A clip stroke sets Flags to 1; otherwise Flags keeps whatever the node constructor
			// gave it.
			if (clip)
			{
				pdfRenderNode.Flags = 1U;
			}
			pdfRenderNode.ColorSpace = state.StrokeColorSpace;
			pdfRenderNode.Color = state.StrokeColor;
			pdfRenderNode.Alpha = state.StrokeAlpha;
			pdfRenderNode.Pattern = state.StrokePattern;
			// The stroke context takes its geometry from the state, but its matrix is
			// renderingMatrix rather than the CTM. Its Sn, Bn, IsDot, Toggle, Offset and Phase
			// start at zero or false, and ClipStrokePath builds the same context.
			pdfRenderNode.StrokeCtx = new StrokeContext();
			pdfRenderNode.StrokeCtx.Ctm = renderingMatrix;
			pdfRenderNode.StrokeCtx.LineJoin = state.LineJoin;
			pdfRenderNode.StrokeCtx.LineCap = state.LineCap;
			pdfRenderNode.StrokeCtx.LineWidth = state.LineWidth;
			pdfRenderNode.StrokeCtx.MiterLimit = state.MiterLimit;
			pdfRenderNode.StrokeCtx.Sn = 0;
			pdfRenderNode.StrokeCtx.Bn = 0;
			pdfRenderNode.StrokeCtx.IsDot = false;
			pdfRenderNode.StrokeCtx.DashPattern = state.DashPattern;
			pdfRenderNode.StrokeCtx.DashPhase = state.DashPhase;
			pdfRenderNode.StrokeCtx.Toggle = false;
			pdfRenderNode.StrokeCtx.Offset = 0;
			pdfRenderNode.StrokeCtx.Phase = 0.0;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void FillPath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool clip)
		{
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.FillPath);
			// Uses the same bounds steps as StrokePath but without the half-width padding, since a
			// fill stays inside its outline.
			path.GetBounds(ref pdfRenderNode.LLX, ref pdfRenderNode.LLY, ref pdfRenderNode.URX, ref pdfRenderNode.URY);
			PdfPoint pdfPoint = state.CTM.TransformPoint(pdfRenderNode.LLX, pdfRenderNode.LLY);
			PdfPoint pdfPoint2 = state.CTM.TransformPoint(pdfRenderNode.URX, pdfRenderNode.URY);
			pdfRenderNode.LLX = Math.Min(pdfPoint.X, pdfPoint2.X);
			pdfRenderNode.LLY = Math.Min(pdfPoint.Y, pdfPoint2.Y);
			pdfRenderNode.URX = Math.Max(pdfPoint.X, pdfPoint2.X);
			pdfRenderNode.URY = Math.Max(pdfPoint.Y, pdfPoint2.Y);
			pdfRenderNode.DisplayItem = path;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.ColorSpace = state.FillColorSpace;
			pdfRenderNode.Color = state.FillColor;
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.Pattern = state.FillPattern;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			// Flags is set to 0 before the bits are added, so the result is exactly 0 to 3
			// whatever the constructor set.
			pdfRenderNode.Flags = 0U;
			// Bit value 1 is clip and bit value 2 is even-odd winding, so nonzero
			// winding leaves bit 2 clear. Both together give 3.
			if (clip)
			{
				pdfRenderNode.Flags += 1U;
			}
			
			if (fillMode == PdfFillMode.EvenOdd)
			{
				pdfRenderNode.Flags += 2U;
			}
			
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void AllocateCommand(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix matrix, PdfFillMode fillMode, bool clip)
		{
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void ClipPath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool clip)
		{
			// Each path clip raises the state's ClipDepth by one; EndClip in this class does not
			// touch it.
			state.ClipDepth = state.ClipDepth + 1;
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.ClipPath);
			pdfRenderNode.DisplayItem = path;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			// Clip nodes carry fill colour, alpha, blend mode and soft mask, but no Pattern and no
			// bounds.
			pdfRenderNode.ColorSpace = state.FillColorSpace;
			pdfRenderNode.Color = state.FillColor;
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			// The bits match FillPath: 2 for even-odd and 1 for clip. With clip, the low eight
			// bits of state.TestNetwork go into the top byte. For example, 0x1A3 masks to 0xA3 and
			// shifts to 0xA3000000, which with even-odd gives Flags 0xA3000003. Without clip the
			// top byte stays 0.
			pdfRenderNode.Flags = 0U;
			if (fillMode == PdfFillMode.EvenOdd)
			{
				pdfRenderNode.Flags += 2U;
			}
			
			if (clip)
			{
				pdfRenderNode.Flags += 1U;
				uint num = (uint)(state.TestNetwork & 255);
				pdfRenderNode.Flags += (num << 24);
			}
			
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void ClipStrokePath(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
		{
			// Like ClipPath, this raises ClipDepth. It differs by recording the stroke colour side
			// and a full stroke context, and by leaving Flags and Pattern unset.
			state.ClipDepth = state.ClipDepth + 1;
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.ClipStrokePath);
			pdfRenderNode.DisplayItem = path;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.ColorSpace = state.StrokeColorSpace;
			pdfRenderNode.Color = state.StrokeColor;
			pdfRenderNode.Alpha = state.StrokeAlpha;
			pdfRenderNode.StrokeCtx = new StrokeContext();
			pdfRenderNode.StrokeCtx.Ctm = renderingMatrix;
			pdfRenderNode.StrokeCtx.LineJoin = state.LineJoin;
			pdfRenderNode.StrokeCtx.LineCap = state.LineCap;
			pdfRenderNode.StrokeCtx.LineWidth = state.LineWidth;
			pdfRenderNode.StrokeCtx.MiterLimit = state.MiterLimit;
			pdfRenderNode.StrokeCtx.Sn = 0;
			pdfRenderNode.StrokeCtx.Bn = 0;
			pdfRenderNode.StrokeCtx.IsDot = false;
			pdfRenderNode.StrokeCtx.DashPattern = state.DashPattern;
			pdfRenderNode.StrokeCtx.DashPhase = state.DashPhase;
			pdfRenderNode.StrokeCtx.Toggle = false;
			pdfRenderNode.StrokeCtx.Offset = 0;
			pdfRenderNode.StrokeCtx.Phase = 0.0;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void EndClip()
		{
			// Carries no state, only a fresh PdfMatrix as RenderingMatrix, and is appended
			// unconditionally, one node per call.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.EndClip);
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void FillShading(GraphicShading shading, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, bool propStoreMap, bool generatorAvailable)
		{
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.FillShading);
			pdfRenderNode.DisplayItem = shading;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			// A true generatorAvailable selects the stroke alpha; otherwise the fill alpha is
			// used.
			pdfRenderNode.Alpha = ((!generatorAvailable) ? state.FillAlpha : state.StrokeAlpha);
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			// Adds 4 to the Flags value left by the constructor; no other bit is set here.
			if (propStoreMap)
			{
				pdfRenderNode.Flags += 4U;
			}
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void FillImage(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix ctm)
		{
			// The matrix roles are swapped compared with the path methods: CTM holds the ctm
			// argument, and RenderingMatrix is built from state.CTM.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.FillImage);
			pdfRenderNode.DisplayItem = image;
			pdfRenderNode.CTM = new PdfMatrix(ctm);
			// Lists the unit square's four corners as x,y pairs. PDF places an image on that
			// square in image space, so transforming them yields the image's placed outline.
			double[] array = new double[]
			{
				0.0,
				0.0,
				1.0,
				0.0,
				1.0,
				1.0,
				0.0,
				1.0
			};
			ctm.TransformPoints(array);
			// Using all four corners makes the box cover rotated or skewed placement. A ctm that
			// scales by 200 and 100 and moves by (50,60) maps the corners to (50,60), (250,60),
			// (250,160) and (50,160), giving bounds (50,60)-(250,160).
			pdfRenderNode.LLX = Math.Min(Math.Min(array[0], array[2]), Math.Min(array[4], array[6]));
			pdfRenderNode.LLY = Math.Min(Math.Min(array[1], array[3]), Math.Min(array[5], array[7]));
			pdfRenderNode.URX = Math.Max(Math.Max(array[0], array[2]), Math.Max(array[4], array[6]));
			pdfRenderNode.URY = Math.Max(Math.Max(array[1], array[3]), Math.Max(array[5], array[7]));
			pdfRenderNode.RenderingMatrix = new PdfMatrix(state.CTM);
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			// Bit 16 is ORed in, keeping any bits the constructor already set.
			pdfRenderNode.Flags |= 16U;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void ClipImageMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix ctm)
		{
			// Records the image as a clip with fill alpha, blend mode and soft mask but no colour.
			// Unlike ClipPath and ClipStrokePath, it leaves ClipDepth unchanged.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.ClipImageMask);
			pdfRenderNode.DisplayItem = image;
			pdfRenderNode.CTM = new PdfMatrix(ctm);
			pdfRenderNode.RenderingMatrix = new PdfMatrix(state.CTM);
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void FillImageWithMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix ctm)
		{
			// image.Image must be an ImageRenderingSurface. Otherwise the as-cast yields
			// null and the next member access throws. The mask is wrapped as its own GraphicImage
			// and stored second, after the source image.
			GraphicImage displayItem = new GraphicImage(new ImageRenderingSurface((image.Image as ImageRenderingSurface).PixelProvider.Image.Mask, true));
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.FillImageWithMask);
			pdfRenderNode.DisplayItem = new object[]
			{
				image,
				displayItem
			};
			pdfRenderNode.CTM = new PdfMatrix(ctm);
			pdfRenderNode.RenderingMatrix = new PdfMatrix(state.CTM);
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void FillImageMask(GraphicImage image, PdfRenderingGraphicsState state, PdfMatrix ctm)
		{
			// Unlike FillImage and ClipImageMask, this node also carries the fill colour space,
			// colour and pattern.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.FillImageMask);
			pdfRenderNode.DisplayItem = image;
			pdfRenderNode.CTM = new PdfMatrix(ctm);
			pdfRenderNode.RenderingMatrix = new PdfMatrix(state.CTM);
			pdfRenderNode.ColorSpace = state.FillColorSpace;
			pdfRenderNode.Color = state.FillColor;
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.Pattern = state.FillPattern;
			pdfRenderNode.BlendMode = state.BlendMode;
			pdfRenderNode.SoftMask = state.SoftMask;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void BeginPatternTile(GraphicPattern pattern, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
		{
			// Opens a tile with the pattern as display item, and EndPatternTile appends the
			// matching close. Nothing here tracks nesting, so the caller must pair the two.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.BeginPatternTile);
			pdfRenderNode.DisplayItem = pattern;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void EndPatternTile(GraphicPattern pattern)
		{
			// Closes the tile opened by BeginPatternTile, using fresh matrices rather than the state's.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.EndPatternTile);
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			pdfRenderNode.DisplayItem = pattern;
			pdfRenderNode.CTM = new PdfMatrix();
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void RenderPattern(GraphicPath path, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, bool propStoreMap)
		{
			// DisplayItem is a two-slot array holding the path in slot 0 and a pattern in slot 1.
			// A true propStoreMap selects the stroke pattern, Flags 8 and stroke alpha; false
			// selects the fill pattern, Flags 0 and fill alpha.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.RenderPattern);
			object[] displayItems = new object[2];
			displayItems[0] = path;
			int num = 1;
			GraphicPattern graphicPattern;
			if (!propStoreMap)
			{
				graphicPattern = state.FillPattern;
			}
			else
			{
				graphicPattern = state.StrokePattern;
			}
			displayItems[num] = graphicPattern;
			pdfRenderNode.DisplayItem = displayItems;
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.Flags = ((!propStoreMap) ? 0U : 8U);
			// Only line width and miter limit are copied into this stroke context; join, cap and
			// dash keep the StrokeContext defaults.
			pdfRenderNode.StrokeCtx = new StrokeContext();
			pdfRenderNode.StrokeCtx.LineWidth = state.LineWidth;
			pdfRenderNode.StrokeCtx.MiterLimit = state.MiterLimit;
			pdfRenderNode.Alpha = ((!propStoreMap) ? state.FillAlpha : state.StrokeAlpha);
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void BeginSoftMask(double[] bbox, PdfRenderingGraphicsState state)
		{
			// Nothing is appended without a soft mask. EndSoftMask uses the same check, so begin
			// and end nodes pair only when both see the same mask.
			if (state.SoftMask != null)
			{
				// The display item pairs the mask with the bbox argument in that order, whereas
				// EndSoftMask stores the mask alone.
				PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.BeginSoftMask);
				pdfRenderNode.RenderingMatrix = new PdfMatrix();
				pdfRenderNode.DisplayItem = new object[]
				{
					state.SoftMask,
					bbox
				};
				pdfRenderNode.CTM = new PdfMatrix(state.CTM);
				this.tail.Next = pdfRenderNode;
				this.tail = pdfRenderNode;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void EndSoftMask(PdfRenderingGraphicsState state)
		{
			if (state.SoftMask != null)
			{
				PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.EndSoftMask);
				pdfRenderNode.RenderingMatrix = new PdfMatrix();
				pdfRenderNode.DisplayItem = state.SoftMask;
				pdfRenderNode.CTM = new PdfMatrix(state.CTM);
				this.tail.Next = pdfRenderNode;
				this.tail = pdfRenderNode;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void SetSoftMask(PdfRenderingGraphicsState state)
		{
			// Unlike BeginSoftMask and EndSoftMask, this appends even when state.SoftMask is null,
			// so the node can carry a null mask.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.SetSoftMask);
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			pdfRenderNode.DisplayItem = state.SoftMask;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void BeginGroup(double[] bbox, PdfRenderingGraphicsState state)
		{
			// The node is built first but kept only if the state has a soft mask, or a blend mode
			// that is neither Normal nor the value -1. If neither holds, the call records nothing.
			// For example, Normal with no mask appends no node, while any other blend mode with no
			// mask appends a node holding just that mode.
			bool flag = false;
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.BeginGroup);
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			pdfRenderNode.DisplayItem = bbox;
			if (state.SoftMask != null)
			{
				pdfRenderNode.SoftMask = state.SoftMask;
				flag = true;
			}
			
			if (state.BlendMode != PdfBlendMode.Normal && state.BlendMode != (PdfBlendMode)(-1))
			{
				pdfRenderNode.BlendMode = state.BlendMode;
				flag = true;
			}
			
			if (flag)
			{
				this.tail.Next = pdfRenderNode;
				this.tail = pdfRenderNode;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void EndGroup(PdfRenderingGraphicsState state)
		{
			bool flag = false;
			// As in BeginGroup, the node is built up front and dropped at the end unless a soft
			// mask or qualifying blend mode set the flag.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.EndGroup);
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			if (state.SoftMask != null)
			{
				pdfRenderNode.SoftMask = state.SoftMask;
				flag = true;
			}
			
			// Uses the same test as BeginGroup, so a Begin and End made from the same state are
			// either both appended or both skipped.
			if (state.BlendMode != PdfBlendMode.Normal)
			{
				if (state.BlendMode != (PdfBlendMode)(-1))
				{
					pdfRenderNode.BlendMode = state.BlendMode;
					flag = true;
				}
			}
			
			if (flag)
			{
				this.tail.Next = pdfRenderNode;
				this.tail = pdfRenderNode;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void BeginTransparencyGroup(double[] bbox, double[] paintingBbox, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfTransparencyGroup group)
		{
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.BeginTransparencyGroup);
			// The display item holds the group, the painting bbox and the bbox, in that order.
			pdfRenderNode.DisplayItem = new object[]
			{
				group,
				paintingBbox,
				bbox
			};
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			// The group's own alpha and blend mode are captured here, before the reset below.
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.BlendMode = state.BlendMode;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
			// After appending, the state is reset to alpha 1.0 for fill and stroke, Normal blend
			// and no soft mask. Every node recorded afterward from this state, until the caller
			// restores it, carries these neutral values rather than repeating the group's.
			state.FillAlpha = 1.0;
			state.StrokeAlpha = 1.0;
			state.BlendMode = PdfBlendMode.Normal;
			state.SoftMask = null;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void EndTransparencyGroup(PdfRenderingGraphicsState state, PdfTransparencyGroup group)
		{
			// Alpha and blend mode come from the state passed here. If that is the same object
			// BeginTransparencyGroup reset, they read 1.0 and Normal unless the caller restored them first.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.EndTransparencyGroup);
			pdfRenderNode.DisplayItem = group;
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			// Both matrices are fresh, so this node keeps none of the state's geometry, only the
			// group, the alpha and the blend mode.
			pdfRenderNode.CTM = new PdfMatrix();
			pdfRenderNode.Alpha = state.FillAlpha;
			pdfRenderNode.BlendMode = state.BlendMode;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		internal virtual void RenderType3Text(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
		{
			// DisplayItem is a three-slot array of the font's shared program, the active glyphs
			// and the format template, all read from the state at call time. Fill colour space,
			// colour and alpha are recorded alongside.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.RenderType3Text);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			object[] displayItems = new object[3];
			displayItems[0] = state.Font.SharedProgram.Program;
			displayItems[1] = state.ActiveGlyphs;
			displayItems[2] = state.FormatTemplate;
			pdfRenderNode.DisplayItem = displayItems;
			pdfRenderNode.ColorSpace = state.FillColorSpace;
			pdfRenderNode.Color = state.FillColor;
			pdfRenderNode.Alpha = state.FillAlpha;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual int BeginType3Glyph(PdfStream stream, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfMatrix matrix)
		{
			// Records a glyph start with the stream, the state's font dictionary and the matrix
			// argument in slots 0 to 2. The method returns 0 on every call.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.BeginType3Glyph);
			pdfRenderNode.RenderingMatrix = renderingMatrix;
			pdfRenderNode.CTM = new PdfMatrix(state.CTM);
			object[] displayItems = new object[3];
			displayItems[0] = stream;
			displayItems[1] = state.FontDictionary;
			displayItems[2] = matrix;
			pdfRenderNode.DisplayItem = displayItems;
			pdfRenderNode.ColorSpace = state.FillColorSpace;
			pdfRenderNode.Color = state.FillColor;
			pdfRenderNode.Alpha = state.FillAlpha;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
			return 0;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void EndType3Glyph(GlyphDisplayContext context)
		{
			// Closes a glyph with fresh matrices and the given context as display item. Nothing
			// checks it against a preceding BeginType3Glyph.
			PdfRenderNode pdfRenderNode = new PdfRenderNode(PdfRenderCommand.EndType3Glyph);
			pdfRenderNode.RenderingMatrix = new PdfMatrix();
			pdfRenderNode.CTM = new PdfMatrix();
			pdfRenderNode.DisplayItem = context;
			this.tail.Next = pdfRenderNode;
			this.tail = pdfRenderNode;
		}
		
		/// <summary>
		/// Sentinel created in the constructor and never reassigned in this class.
		/// </summary>
		protected PdfRenderNode head;

		/// <summary>
		/// Always the last node in the list; every append method updates it right after linking.
		/// </summary>
		protected PdfRenderNode tail;

		/// <summary>
		/// Backing field for DetachWindow, set to false in the constructor.
		/// </summary>
		protected bool userDataLength;
	}
}
