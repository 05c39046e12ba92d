/*
 * Public options that choose whether rendering errors throw or are ignored, and for which kinds of
 * error.
 */
namespace Mivoza.Pdf.Rendering
{
	public enum PdfRenderingErrorHandling
	{
		ThrowException,
		ThrowExceptionForAnyErrors,
		IgnorePageContentErrors,
		IgnoreAllErrors,
		IgnorePageContentErrorsAndContinue,
		IgnoreAllErrorsAndContinue
	}
}
