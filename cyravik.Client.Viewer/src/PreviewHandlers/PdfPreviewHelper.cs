/*
 * Preview helper that claims only the "pdf" extension, written without a dot, and previews again
 * on resize.
 */
using System.Collections.Generic;

namespace PreviewHandlers
{
    public class PdfPreviewHelper : AppPreviewHelperBase
    {
        public PdfPreviewHelper()
        {
            this.Extensions = new List<string>() { "pdf" };
            this.DoPreviewOnResize = true;
        }
    }
}
