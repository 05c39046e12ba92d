/*
 * Public choice of output image format: three TIFF variants, PNG or raw data.
 */
namespace Mivoza.Pdf.Rendering
{
	public enum PdfPageImageFormat
	{
		Tiff,
		TiffZipCompressed,
		TiffLzwCompressed,
		Png,
		Raw
	}
}
