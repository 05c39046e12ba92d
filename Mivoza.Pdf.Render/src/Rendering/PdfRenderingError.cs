/*
 * Carries one problem reported while a page was rendered: the page number, the error type and a
 * message. Only code in the same assembly can create one. Every value is fixed at construction,
 * because the properties have getters only.
 */
namespace Mivoza.Pdf.Rendering
{
    /// <summary>Represents an rendering error.</summary>
    public class PdfRenderingError
    {
        private int pageNumber;
        private PdfRenderingErrorType errorType;
        private string message;

        internal PdfRenderingError(int pageNumber, PdfRenderingErrorType errorType, string message)
        {
            this.pageNumber = pageNumber;
            this.errorType = errorType;
            this.message = message;
        }

        /// <summary>Gets page number.</summary>
        public int PageNumber
        {
            get { return this.pageNumber; }
        }

        /// <summary>Gets error type.</summary>
        public PdfRenderingErrorType ErrorType
        {
            get { return this.errorType; }
        }

        /// <summary>Gets error message.</summary>
        public string Message
        {
            get { return this.message; }
        }
    }
}
