namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Floyd-Steinberg error diffusion: 7/16 of the error to the right neighbour, 3/16, 5/16 and
	/// 1/16 to the pixels below-left, below and below-right.
	/// </summary>
	public class PdfFloydSteinbergDitheringFilter : PdfErrorDiffusionDitheringFilter
	{
		public PdfFloydSteinbergDitheringFilter() : base(new[]{ new []{7}, new []{3,5,1} })
		{
		}
	}
}
