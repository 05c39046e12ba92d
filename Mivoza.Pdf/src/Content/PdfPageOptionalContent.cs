using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents operations for optional content.
    /// </summary>
    public class PdfPageOptionalContent : PdfPageContent
    {
        /// <summary>
        /// Optional content wrapper over a page content dictionary.
        /// </summary>
        internal PdfPageOptionalContent(PdfCosDictionary dict)
            : base(dict)
        {
        }
    }
}
