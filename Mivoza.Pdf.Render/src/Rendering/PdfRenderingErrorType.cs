/*
 * Public error categories with explicit codes: 0 to 2 for objects, 101 to 103 for page content,
 * 201 and 202 for image data.
 */
namespace Mivoza.Pdf.Rendering
{
	public enum PdfRenderingErrorType
	{
		GenericError = 0,
		MissingObject = 1,
		InvalidObjectType = 2,
		InvalidPageContentToken = 101,
		InvalidPageContentOperator = 102,
		TooManyGraphicsStateRestores = 103,
		MissingImageData = 201,
		InsufficientImageData = 202
	}
}
