using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Rendering;

namespace cyravik.Client.ScanModule.Helpers
{
    public partial class PdfHelper
    {
        /// <summary>
        /// Renders the page at 150 dpi as PNG beside the source ("&lt;source&gt;.png") and sets it as the page's large
        /// image.
        /// </summary>
        public void GenerateLargeImage()
        {
            string largeImageFile = Path.ChangeExtension(_page.SourceFile, ".png");
            using (FileStream pdfStream = new FileStream(_page.SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream pngStream = new FileStream(largeImageFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                PdfFixedDocument document = new PdfFixedDocument(pdfStream);
                PdfPageRenderer renderer = new PdfPageRenderer(document.Pages[0]);
                renderer.ConvertPageToImage(150, pngStream, PdfPageImageFormat.Png);
            }
            _page.LargeImageFile = largeImageFile;
        }
    }
}
