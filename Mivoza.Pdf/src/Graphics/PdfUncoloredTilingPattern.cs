/*
 * Tiling pattern with PaintType 2, so its content carries shapes only and the color is supplied
 * where the pattern is used.
 */
namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	public class PdfUncoloredTilingPattern : PdfTilingPattern
	{
		#region Constructors

		public PdfUncoloredTilingPattern(double width, double height)
			: base(width, height)
		{
			this.PatternContainer.ContentStreamContainer[PdfNames.PaintType] = (PdfCosObject)new PdfCosNumber(2);
		}

		#endregion
	}
}
