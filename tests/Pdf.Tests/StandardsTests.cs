using System.IO;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Standards;
using Xunit;

namespace Pdf.Tests
{
    /// <summary>
    /// PDF/A-1b save with an sRGB output intent (014's PDF parser); the profile is Ghostscript's
    /// sRGB profile in place of the srgb.profile 014 ships.
    /// </summary>
    public class StandardsTests
    {
        private static PdfFixedDocument ArchiveDocument()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawLine(new PdfPen(new PdfRgbColor(255, 0, 0), 2), 72, 100, 300, 100);
            PdfIccColorSpace colorSpace = new PdfIccColorSpace();
            colorSpace.IccProfile = File.ReadAllBytes(Directory.GetFiles("/usr/share/ghostscript", "default_rgb.icc", SearchOption.AllDirectories).First());
            PdfOutputIntent intent = new PdfOutputIntent();
            intent.Type = PdfOutputIntentType.GTS_PDFA1;
            intent.Info = "sRGB IEC61966-2.1";
            intent.OutputConditionIdentifier = "Custom";
            intent.DestinationOutputProfile = colorSpace;
            document.OutputIntents = new PdfOutputIntentCollection();
            document.OutputIntents.Add(intent);
            document.DocumentInformation = new PdfDocumentInformation();
            document.XmpMetadata = new PdfXmpMetadata();
            return document;
        }

        [Fact]
        public void SavesPdfA1bWithSrgbOutputIntent()
        {
            MemoryStream output = new MemoryStream();
            PdfAFormatter.Save(ArchiveDocument(), output, PdfAFormat.PdfA1b);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(PdfOutputIntentType.GTS_PDFA1, saved.OutputIntents[0].Type);
            Assert.Single(saved.Pages);
            Assert.Contains("<pdfaid:part>1</pdfaid:part>", Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void RefusesStandardFontInPdfA1()
        {
            PdfFixedDocument document = ArchiveDocument();
            document.Pages[0].Graphics.DrawString("Archived", new PdfStandardFont(PdfStandardFontFace.Helvetica, 18), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 72);
            PdfAAggregateException error = Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(document, new MemoryStream(), PdfAFormat.PdfA1b));
            Assert.Equal(PdfAError.StandardPdfFontIsNotAllowed, error.InnerExceptions[0].ErrorCode);
        }
    }
}
