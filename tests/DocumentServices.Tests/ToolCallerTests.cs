using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using cyravik.DocumentServices.ToolCaller;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Xunit;

/// <summary>
/// The OCR tool caller as 014 starts it: a child process with /task:ocr, read by its exit code.
/// </summary>
public class ToolCallerTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "ds_ocr_" + Guid.NewGuid().ToString("N"));

    public ToolCallerTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    private static int RunToolCaller(string arguments)
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cyravik.DocumentServices.ToolCaller.exe");
        var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, CreateNoWindow = true };
        using (var p = Process.Start(psi))
        {
            Assert.True(p.WaitForExit(300000));
            return p.ExitCode;
        }
    }

    /// <summary>
    /// A scanned page: black text on white at 200 dpi.
    /// </summary>
    private static Bitmap ScannedPage(string text)
    {
        var bmp = new Bitmap(1654, 2339);
        bmp.SetResolution(200, 200);
        using (var g = Graphics.FromImage(bmp))
        using (var font = new Font(FontFamily.GenericSansSerif, 28))
        {
            g.Clear(Color.White);
            g.DrawString(text, font, Brushes.Black, 150, 300);
        }
        return bmp;
    }

    /// <summary>
    /// A scanned PDF: one page that is only the image of a scanned page.
    /// </summary>
    internal static void ScannedPdf(string file, string text)
    {
        using (var bmp = ScannedPage(text))
        using (var png = new MemoryStream())
        {
            bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            var doc = new PdfFixedDocument();
            PdfPage page = doc.Pages.Add();
            page.Graphics.DrawImage(PdfImage.Load(png), 0, 0, page.Width, page.Height);
            using (var fs = File.Create(file))
                doc.Save(fs);
        }
    }

    /// <summary>
    /// The text of the first page, runs of white space as one blank (tesseract's text layer sets
    /// each word on its own).
    /// </summary>
    private static string PdfText(string file)
    {
        using (var fs = File.OpenRead(file))
        {
            var doc = new PdfFixedDocument(fs);
            return System.Text.RegularExpressions.Regex.Replace(new PdfContentExtractor(doc.Pages[0]).ExtractText(), @"\s+", " ");
        }
    }

    [Fact]
    public void OcrsATiffIntoASearchablePreview()
    {
        string tif = Path.Combine(_dir, "scan.tif");
        using (var bmp = ScannedPage("Invoice number 4711 from Zephyr Logistics"))
            bmp.Save(tif, System.Drawing.Imaging.ImageFormat.Tiff);

        string tifPreview = Path.Combine(_dir, "tif_preview.pdf");
        Assert.Equal((int)ExitCode.Success, RunToolCaller($"/task:ocr /sourcefile:\"{tif}\" /outputpreviewfile:\"{tifPreview}\" /language:eng"));
        Assert.Contains("Zephyr Logistics", PdfText(tifPreview));
    }

    /// <summary>
    /// The scanned PDF keeps its page and gets tesseract's text layer laid over it as a form XObject.
    /// </summary>
    [Fact]
    public void OcrsAScannedPdfIntoASearchablePreview()
    {
        string pdf = Path.Combine(_dir, "scan.pdf");
        ScannedPdf(pdf, "Delivery note for Quasar Industries");

        string pdfPreview = Path.Combine(_dir, "pdf_preview.pdf");
        Assert.Equal((int)ExitCode.Success, RunToolCaller($"/task:ocr /sourcefile:\"{pdf}\" /outputpreviewfile:\"{pdfPreview}\" /language:eng"));
        Assert.Contains("Quasar Industries", PdfText(pdfPreview));
    }

    [Fact]
    public void AMissingSourceFileGivesItsExitCode()
    {
        Assert.Equal((int)ExitCode.MissingSourceFile, RunToolCaller($"/task:ocr /outputpreviewfile:\"{Path.Combine(_dir, "out.pdf")}\""));
    }

    /// <summary>
    /// No tesseract data is installed for French: the engine cannot start, and the run ends with
    /// an error instead of waiting for the page for ever.
    /// </summary>
    [Fact]
    public void ALanguageWithoutDataGivesAGeneralError()
    {
        string tif = Path.Combine(_dir, "scan.tif");
        using (var bmp = ScannedPage("Facture 4711"))
            bmp.Save(tif, System.Drawing.Imaging.ImageFormat.Tiff);

        Assert.Equal((int)ExitCode.GeneralError, RunToolCaller($"/task:ocr /sourcefile:\"{tif}\" /outputpreviewfile:\"{Path.Combine(_dir, "out.pdf")}\" /language:fra"));
    }
}
