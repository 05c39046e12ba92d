using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;
using cyravik.Contract.Configuration.AutoProfiler;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace AutoProfiler.Tests
{
    /// <summary>
    /// Runs the barcode, PDF and ZUGFeRD content parsers on generated files through an
    /// AutoProfilerHost and checks the import it writes.
    /// </summary>
    public class BarcodePdfJobTests
    {
        /// <summary>Writes one grey page per entry: a barcode made by ZXing ("QR:" before the value for a QR code), or a plain page for null.</summary>
        internal static void WriteTiff(string file, params string[] barcodes)
        {
            var writer = new ZXing.BarcodeWriter { Options = { Width = 500, Height = 150 } };
            using (Tiff tif = Tiff.Open(file, "w"))
            {
                foreach (string code in barcodes)
                {
                    // The prefix only picks the format and is stripped before encoding.
                    writer.Format = code != null && code.StartsWith("QR:") ? ZXing.BarcodeFormat.QR_CODE : ZXing.BarcodeFormat.CODE_39;
                    writer.Options.Margin = writer.Format == ZXing.BarcodeFormat.QR_CODE ? 2 : 40; // modules for QR, pixels for Code 39
                    using (Bitmap bmp = code == null ? new Bitmap(500, 150) : writer.Write(code.Replace("QR:", "")))
                    {
                        tif.SetField(TiffTag.IMAGEWIDTH, bmp.Width);
                        tif.SetField(TiffTag.IMAGELENGTH, bmp.Height);
                        tif.SetField(TiffTag.BITSPERSAMPLE, 8);
                        tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                        tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                        tif.SetField(TiffTag.COMPRESSION, Compression.LZW);
                        // One strip holds the whole page.
                        tif.SetField(TiffTag.ROWSPERSTRIP, bmp.Height);
                        var row = new byte[bmp.Width];
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            for (int x = 0; x < bmp.Width; x++)
                                row[x] = code == null ? (byte)255 : bmp.GetPixel(x, y).G;
                            tif.WriteScanline(row, y);
                        }
                        // Ends this page, so the next entry begins a new directory, that is, a new
                        // page.
                        tif.WriteDirectory();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a parser enabled for one field, with setting name and field name the same,
        /// scanning left to right.
        /// </summary>
        internal static SingleBarcodeParserSettings Parser(string field, SingleBarcodeParserSettings.BarcodeType type)
        {
            return new SingleBarcodeParserSettings
            {
                Name = field, Enabled = true, BarcodeFieldName = field, RecognitionBarcodeType = type,
                BarcodeScanDirection = SingleBarcodeParserSettings.ScanDirection.LeftToRight
            };
        }

        [Fact]
        public void BarcodeProfileSplitsMultiPageTiffAtSeparatorBarcodes()
        {
            using (var host = new AutoProfilerHost())
            {
                // Page 2 carries no barcode, so it stays with the first document: DOC-1001 gets
                // pages 1 and 2, DOC-1002 gets page 3.
                WriteTiff(Path.Combine(host.Folder("in"), "scan.tif"), "DOC-1001", null, "DOC-1002");
                // The template's @@NAME@@ placeholders take the values found for the fields of
                // that name.
                var ap = host.Profile("barcode", "*.tif", "<object type=\"Scan\" DocNo=\"@@DOCNO@@\" doc.filename=\"@@Filename@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser;
                ap.DocContentParserSettings = new BarcodeParserSettings { BarcodeParserList = new List<SingleBarcodeParserSettings> { Parser("DOCNO", SingleBarcodeParserSettings.BarcodeType.Code39) } };
                // Each page with a DOCNO barcode starts a new document.
                ap.NewDocIndicator = "DOCNO";

                host.RunCycle(ap);

                var docs = XDocument.Parse(host.DvImport()).Root.Element("data").Elements("object").ToList();
                Assert.Equal(new[] { "DOC-1001", "DOC-1002" }, docs.Select(d => (string)d.Attribute("DocNo")));
                // Each output TIFF is disposed once its pages (its directories) are counted.
                var pages = docs.Select(d => Tiff.Open(Path.Combine(host.Root, "out", (string)d.Attribute("doc.filename")), "r"))
                    .Select(t => { using (t) return t.NumberOfDirectories(); });
                Assert.Equal(new short[] { 2, 1 }, pages);
            }
        }

        /// <summary>Without the 2D barcode licence the engine leaves parsers for 2D types (and Code 128) out of the scan.</summary>
        [Fact]
        public void QrParserIsLeftOutWithoutThe2dBarcodeLicence()
        {
            using (var host = new AutoProfilerHost())
            {
                // The only page carries a QR code.
                WriteTiff(Path.Combine(host.Folder("in"), "scan.tif"), "QR:BOX-9");
                var ap = host.Profile("barcode", "*.tif", "<object type=\"Scan\" Box=\"@@BOX@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser;
                ap.DocContentParserSettings = new BarcodeParserSettings { BarcodeParserList = new List<SingleBarcodeParserSettings> { Parser("BOX", SingleBarcodeParserSettings.BarcodeType.QR) } };

                host.RunCycle(ap);

                // The attribute stays empty because the QR parser never scanned.
                Assert.Equal("", (string)XDocument.Parse(host.DvImport()).Root.Element("data").Element("object").Attribute("Box"));
            }
        }

        /// <summary>PDF input: the page is rendered (Mivoza.Pdf.Render) and the barcode read from the image; the target stays a PDF.</summary>
        [Fact]
        public void BarcodeProfileReadsBarcodeOfRenderedPdfPage()
        {
            using (var host = new AutoProfilerHost())
            {
                string tif = Path.Combine(host.Root, "page.tif");
                WriteTiff(tif, "PDF-42");
                var png = new MemoryStream();
                // The TIFF page is turned into PNG because it is added to the PDF as a
                // PdfPngImage.
                using (var image = Image.FromFile(tif)) image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                // Rewound so the PDF image reads the PNG from its start.
                png.Position = 0;
                var pdf = new PdfFixedDocument();
                // The image is placed at half the bitmap's size, 250 by 75 points for 500 by 150
                // pixels, keeping its proportions.
                pdf.Pages.Add().Graphics.DrawImage(new PdfPngImage(png), 50, 50, 250, 75);
                using (var file = File.Create(Path.Combine(host.Folder("in"), "scan.pdf")))
                    pdf.Save(file);
                var ap = host.Profile("barcode", "*.pdf", "<object type=\"Scan\" DocNo=\"@@DOCNO@@\" doc.filename=\"@@Filename@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser;
                // RenderPdfPages makes the parser render each page to an image before looking for
                // barcodes.
                ap.DocContentParserSettings = new BarcodeParserSettings { RenderPdfPages = true, BarcodeParserList = new List<SingleBarcodeParserSettings> { Parser("DOCNO", SingleBarcodeParserSettings.BarcodeType.Code39) } };

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("PDF-42", (string)obj.Attribute("DocNo"));
                // The target keeps the .PDF extension (upper case, as produced), so the output was
                // not converted to TIFF.
                Assert.Equal("scan.PDF", (string)obj.Attribute("doc.filename"));
            }
        }

        /// <summary>A PDF that is only a scanned page: with RunOcr the PDF parser has the tool caller (laid out as by 025's build) make it searchable first.</summary>
        [Fact]
        public void PdfProfileWithOcrReadsTextOfScannedPage()
        {
            using (var host = new AutoProfilerHost())
            {
                var png = new MemoryStream();
                // 1654 by 2339 pixels at 200 dpi is 8.27 by 11.7 inches, an A4 page.
                using (var bmp = new Bitmap(1654, 2339))
                {
                    bmp.SetResolution(200, 200);
                    using (var g = Graphics.FromImage(bmp))
                    using (var font = new Font(FontFamily.GenericSansSerif, 28))
                    {
                        g.Clear(Color.White);
                        g.DrawString("Lieferschein 4711", font, Brushes.Black, 150, 300);
                    }
                    bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                }
                png.Position = 0;
                var pdf = new PdfFixedDocument();
                PdfPage page = pdf.Pages.Add();
                // The image fills the page and the PDF has no text of its own, so the number can
                // only come from OCR.
                page.Graphics.DrawImage(new PdfPngImage(png), 0, 0, page.Width, page.Height);
                using (var file = File.Create(Path.Combine(host.Folder("in"), "scan.pdf")))
                    pdf.Save(file);
                var ap = host.Profile("ocr", "*.pdf", "<object type=\"Scan\" No=\"@@NO@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.PdfContentParser;
                ap.DocContentParserSettings = new PdfParserSettings { RunOcr = true };
                // The named group NO fills @@NO@@ in the template.
                ap.FieldPattern = @"Lieferschein\s+(?<NO>\d+)";

                host.RunCycle(ap);

                Assert.Equal("4711", (string)XDocument.Parse(host.DvImport()).Root.Element("data").Element("object").Attribute("No"));
            }
        }

        [Fact]
        public void PdfProfileReadsPageTextAndZugferdAttachment()
        {
            using (var host = new AutoProfilerHost())
            {
                var pdf = new PdfFixedDocument();
                pdf.Pages.Add().Graphics.DrawString("Order reference: PO-778", new PdfStandardFont(PdfStandardFontFace.Helvetica, 12), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 72);
                // The attached invoice XML supplies the Z_ fields: its ID feeds Z_INVOICENO, and
                // the seller's name feeds Z_SELLER_NAME.
                pdf.FileAttachments.Add(new PdfDocumentFileAttachment(Encoding.UTF8.GetBytes(
                    "<rsm:CrossIndustryInvoice xmlns:rsm=\"urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100\" xmlns:ram=\"urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100\">"
                    + "<rsm:ExchangedDocument><ram:ID>RE-2024-815</ram:ID><ram:TypeCode>380</ram:TypeCode></rsm:ExchangedDocument>"
                    + "<rsm:SupplyChainTradeTransaction><ram:ApplicableHeaderTradeAgreement><ram:SellerTradeParty><ram:Name>Lieferant GmbH</ram:Name></ram:SellerTradeParty>"
                    + "</ram:ApplicableHeaderTradeAgreement></rsm:SupplyChainTradeTransaction></rsm:CrossIndustryInvoice>"), "factur-x.xml"));
                using (var file = File.Create(Path.Combine(host.Folder("in"), "invoice.pdf")))
                    pdf.Save(file);
                var ap = host.Profile("pdf", "*.pdf", "<object type=\"Invoice\" Order=\"@@ORDER@@\" No=\"@@Z_INVOICENO@@\" Seller=\"@@Z_SELLER_NAME@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.ZUGFeRDContentParser;
                ap.DocContentParserSettings = new PdfParserSettings();
                // The page text gives ORDER through this pattern, alongside the attachment fields.
                ap.FieldPattern = @"Order\sreference:\s(?<ORDER>\S+)";

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("PO-778", (string)obj.Attribute("Order"));
                Assert.Equal("RE-2024-815", (string)obj.Attribute("No"));
                Assert.Equal("Lieferant GmbH", (string)obj.Attribute("Seller"));
            }
        }

        /// <summary>A PDF in one cycle makes PDF output; a TIFF in the next cycle, with the same settings and TIFF output configured, stays a TIFF.</summary>
        [Fact]
        public void TiffAfterPdfKeepsTheConfiguredTiffOutput()
        {
            using (var host = new AutoProfilerHost())
            {
                string pdfFile = Path.Combine(host.Folder("in"), "scan.pdf"), tifFile = Path.Combine(host.Folder("in"), "scan.tif");
                var pdf = new PdfFixedDocument();
                pdf.Pages.Add();
                using (var file = File.Create(pdfFile))
                    pdf.Save(file);
                WriteTiff(tifFile, "DOC-1001");
                // ConvertToPdf is false, so a TIFF source is to stay a TIFF.
                var ap = new AutoProfilerSettings { DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser, DocContentParserSettings = new BarcodeParserSettings { ConvertToPdf = false } };

                // A full run of one parser on the PDF, from Init to UnInit.
                var first = new cyravik.AutoProfiler.Logic.DocContent.Barcode.BarcodeContentParser();
                first.Init(ap);
                first.LoadSourceFile(pdfFile);
                first.UnloadSourceFile();
                first.UnInit();
                // A new parser shares the same settings object, so nothing the PDF run left behind
                // may change the TIFF's output.
                var second = new cyravik.AutoProfiler.Logic.DocContent.Barcode.BarcodeContentParser();
                second.Init(ap);
                second.LoadSourceFile(tifFile);
                string target = Path.Combine(host.Folder("out"), "scan.tif");
                // The target path is passed by reference, so the parser could change its
                // extension, and it has to stay .tif.
                second.StartNewTargetDocument(ref target);

                Assert.EndsWith("scan.tif", target);
            }
        }
    }
}
