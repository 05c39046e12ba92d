/*
 * Accumulates one integer box covering filled and stroked paths and images, measured through the
 * graphics state's CTM combined with the matrix given at construction. Each painting handler
 * passes the transformed extent to BoundingBox's double constructor, which orders the corners and
 * rounds outward, then unions the result into the running box. Clipping, shading, XObject,
 * pattern, text and end-path events leave the box untouched.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Graphics;
	using Mivoza.Pdf.Rendering;
	using Mivoza.Pdf.Rendering.Core;
	
	/// <summary>
	/// Collects the bounding box of the content painted on a page.
	/// </summary>
	internal class PaintedBoundsCollector
	{
		/// <summary>
		/// Starts as an all-zero box. Union treats a box whose X1 equals X2 as empty and returns
		/// the other box, so the first painted box replaces it. A box with X1 greater than X2 is
		/// returned by every Union, so later events leave such a box as it is.
		/// </summary>
		private BoundingBox boundaryBox;
		private PdfMatrix currentTransformMatrix;

		/// <summary>
		/// Initializes a new instance with the given transformation matrix.
		/// </summary>
		internal PaintedBoundsCollector(PdfMatrix transformationMatrix)
		{
			currentTransformMatrix = transformationMatrix;
			boundaryBox = new BoundingBox();
		}

		/// <summary>
		/// Gets or sets the boundaryBox.
		/// </summary>
		/// <value>The boundaryBox.</value>
		internal BoundingBox BoundaryBox
		{
			get
			{
				return boundaryBox;
			}
			set
			{
				boundaryBox = value;
			}
		}

		internal void RenderStrokeEvent(GraphicPath graphicPath, PdfGraphicsState graphicsState, bool option)
		{
			// Combines the CTM with the collector's matrix before measuring. GetBounds also
			// receives the line width and miter limit, with true as its fifth argument where the
			// fill handler passes false.
			PdfMatrix transformedStartMatrix = new PdfMatrix(graphicsState.CTM);
			transformedStartMatrix.Multiply(this.currentTransformMatrix, true);

			double[] values = PathBounds.GetBounds(graphicPath.Start, transformedStartMatrix, graphicsState.LineWidth, graphicsState.MiterLimit, true, false);

			BoundingBox strokeBox = new BoundingBox(values[0], values[1], values[2], values[3]);
			this.boundaryBox = BoundingBox.Union(this.boundaryBox, strokeBox);
		}

		internal void PaintPathEvent(GraphicPath graphicPath, PdfGraphicsState graphicsState, PdfFillMode fillMode, bool option)
		{
			PdfMatrix transformedStartMatrix = new PdfMatrix(graphicsState.CTM);
			transformedStartMatrix.Multiply(this.currentTransformMatrix, true);

			// Differs from the stroke handler only in passing false as the fifth GetBounds
			// argument.
			double[] values = PathBounds.GetBounds(graphicPath.Start, transformedStartMatrix, graphicsState.LineWidth, graphicsState.MiterLimit, false, false);

			BoundingBox strokeBox = new BoundingBox(values[0], values[1], values[2], values[3]);
			this.boundaryBox = BoundingBox.Union(this.boundaryBox, strokeBox);
		}

		internal void FillAndStrokePathEvent(GraphicPath graphicPath, PdfGraphicsState graphicsState, PdfFillMode fillMode, bool option)
		{
			// Measures fill and stroke separately, so the union covers both extents.
			PaintPathEvent(graphicPath, graphicsState, fillMode, option);
			RenderStrokeEvent(graphicPath,  graphicsState, option);
		}
		

		internal void ClipPathEvent(GraphicPath graphicPath, PdfGraphicsState graphicsState, PdfFillMode fillMode, bool option)
		{
		}

		internal void EndPathEvent()
		{
		}

		internal void PaintShadingEvent(GraphicShading shading, PdfGraphicsState graphicsState)
		{
		}

		internal void RenderImageEvent(GraphicImage pdfImage, PdfGraphicsState graphicsState)
		{
			PdfMatrix pdfRectMatrix;

			pdfRectMatrix = new PdfMatrix(graphicsState.CTM);
			pdfRectMatrix.Multiply(this.currentTransformMatrix, true);

			// Image space is the unit square, so the transformed square is the image's extent.
			// With an identity collector matrix, a CTM that scales by 100 and 50 and translates by
			// (10, 20) gives the box 10, 20, 110, 70.
			double[] values = pdfRectMatrix.TransformRectangle(0, 0, 1, 1);
			BoundingBox imageBox = new BoundingBox(values[0], values[1], values[2], values[3]);
			this.boundaryBox = BoundingBox.Union(this.boundaryBox, imageBox);
		}

		internal void RenderImageMaskEvent(GraphicImage imageMask, PdfGraphicsState graphicsState)
		{
			PdfMatrix pdfRectMatrix;

			pdfRectMatrix = new PdfMatrix(graphicsState.CTM);
			pdfRectMatrix.Multiply(this.currentTransformMatrix, true);

			// Uses the same unit-square extent as RenderImageEvent.
			double[] values = pdfRectMatrix.TransformRectangle(0, 0, 1, 1);
			BoundingBox imageBox = new BoundingBox(values[0], values[1], values[2], values[3]);
			this.boundaryBox = BoundingBox.Union(this.boundaryBox, imageBox);
		}

		internal void RenderInlineImageEvent(GraphicImage imageMask, PdfGraphicsState graphicsState)
		{
			PdfMatrix pdfRectMatrix;

			pdfRectMatrix = new PdfMatrix(graphicsState.CTM);
			pdfRectMatrix.Multiply(this.currentTransformMatrix, true);

			double[] values = pdfRectMatrix.TransformRectangle(0, 0, 1, 1);
			BoundingBox imageBox = new BoundingBox(values[0], values[1], values[2], values[3]);
			this.boundaryBox = BoundingBox.Union(this.boundaryBox, imageBox);
		}

		internal void ExecuteXObjectOperator(PdfCosStream stream, PdfGraphicsState graphicsState, bool filter)
		{
		}

		internal void SetPatternEvent(PdfCosDictionary alternateDictionary, PdfRenderingGraphicsState previousState, bool filter)
		{
		}

		internal void ProcessTextEvent(PdfRenderingGraphicsState parentState)
		{
		}

		internal void RenderClippingEvent(PdfRenderingGraphicsState sourceState)
		{
		}

		internal void RenderFillAndStrokeEvent(PdfRenderingGraphicsState objectState)
		{
		}
	}
}
