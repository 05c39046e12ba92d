using System.IO;
using cyravik.Client.ScanModule.Models;
using cyravik.Client.ScanModule.Workers;
using Mivoza.Pdf;

namespace cyravik.Client.ScanModule.Helpers
{
    /// <summary>PDF work on one page whose source file is a single-page PDF.</summary>
    public partial class PdfHelper
    {
        private readonly SinglePage _page;

        public PdfHelper(SinglePage page)
        {
            _page = page;
        }

        /// <summary>
        /// Turns the PDF page by 90 degrees (its /Rotate entry, kept in 0..270) and turns its rendered preview and
        /// thumbnail the same way.
        /// </summary>
        public void RotatePdf(RotatePagesWorker.RotationStyle rotationStyle)
        {
            // Read into memory first, so the file can be written again below.
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(File.ReadAllBytes(_page.SourceFile)));
            foreach (PdfPage page in document.Pages)
            {
                int turn = rotationStyle == RotatePagesWorker.RotationStyle.Rotate90DegreesRight ? 90 : 270;
                page.Rotation = (page.Rotation + turn) % 360;
            }
            document.Save(_page.SourceFile);

            foreach (var file in new[] { _page.LargeImageFile, _page.ThumbnailFile })
            {
                if (!string.IsNullOrEmpty(file))
                    ImageHelper.RotateImageFile(file, rotationStyle);
            }
            _page.NotifyOfPropertyChange(nameof(SinglePage.ThumbnailFile));
            _page.NotifyOfPropertyChange(nameof(SinglePage.LargeImageFile));
        }
    }
}
