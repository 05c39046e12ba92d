/*
 * Tiling pattern with PaintType 1, meaning its own content supplies the colors; the rest of the
 * pattern dictionary is set up by PdfTilingPattern.
 */
namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	public class PdfColoredTilingPattern : PdfTilingPattern
	{
		#region Constructors

		public PdfColoredTilingPattern(double width, double height)
			: base(width, height)
		{
			this.PatternContainer.ContentStreamContainer[PdfNames.PaintType] = (PdfCosObject)new PdfCosNumber(1);
		}

		#endregion
	}
}
