/*
 * Checks what PdfContentExtractor, PdfContentRedactor, the Bates number helpers and the CMYK and
 * gray page transforms make of pages. The pages are either drawn by the library or produced by the
 * Ghostscript helpers in DocumentTests. Several tests append raw content streams to a loaded
 * page's /Contents to reach operators the drawing API does not write. Many tests save to a
 * MemoryStream and reload its bytes, so they check the written file rather than the in-memory
 * objects. LoadedPageWithContent, LastPath, PredictedStream, InlineImagesPage and ImagesAfterSave
 * build these inputs and read back the results.
 */
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;
using Xunit;
using Mivoza.Pdf.Transforms;

namespace Pdf.Tests
{
    /// <summary>
    /// Text extraction: PdfContentExtractor reads back the text of a page the library
    /// draws and of a page Ghostscript writes (014's PDF parser, 017's OCR split and overlay).
    /// </summary>
    public class ContentTests
    {
        [Fact]
        public void ExtractsTextOfDrawnPage()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 18);
            PdfBrush brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
            page.Graphics.DrawString("Invoice 4711", font, brush, 72, 72);
            // The red line between the two strings adds no text, so the result must be exactly the
            // two strings.
            page.Graphics.DrawLine(new PdfPen(new PdfRgbColor(255, 0, 0), 2), 72, 100, 300, 100);
            page.Graphics.DrawString("Total 12.50", font, brush, 72, 140);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            // Extraction reads the reloaded bytes, and the lines come back in drawing order joined
            // by \r\n with no trailing break.
            string text = new PdfContentExtractor(saved.Pages[0]).ExtractText(new PdfContentExtractionContext());
            Assert.Equal("Invoice 4711\r\nTotal 12.50", text);
        }

        [Fact]
        public void ExtractsTextOfGhostscriptPage()
        {
            PdfFile file = new PdfFile(new MemoryStream(DocumentTests.GhostscriptPdf(2)));
            // Page indices are zero-based, so index 1 of the two-page file is expected to read
            // "Page 2".
            Assert.Equal("Page 2", new PdfContentExtractor(file.ExtractPage(1)).ExtractText());
        }

        [Fact]
        public void OverlaysPageAsFormXObjectWithRotation()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfFile ocrFile = new PdfFile(new MemoryStream(DocumentTests.GhostscriptPdf(1)));
            PdfPageInfo pageInfo = ocrFile.ExtractPageInfo(0);
            PdfPageContent pageContent = ocrFile.ExtractPageContent(0, false, false);

            PdfPage target = document.Pages[0];
            // Turns the page a quarter turn back and wraps into 0..359: a new page at 0 gives -90,
            // then 270, which the reloaded page must still show.
            int rotation = target.Rotation - 90;
            if (rotation < 0) rotation += 360;
            target.Rotation = rotation;
            // The Ghostscript page is drawn as a form XObject stretched over the whole target
            // page, and its text is readable before any save.
            target.Graphics.DrawFormXObject(pageContent, 0.0, 0.0, target.Width, target.Height);
            Assert.Equal("Page 1", new PdfContentExtractor(document.Pages[0]).ExtractText().Trim());

            MemoryStream output = new MemoryStream();
            document.Save(output, true);
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(270, saved.Pages[0].Rotation);
            Assert.NotNull(pageInfo);
            // Ghostscript, rendering the saved bytes, must also find the overlaid text, not only
            // the library's own extractor.
            Assert.Equal("Page 1", DocumentTests.GhostscriptText(output.ToArray()));
        }

        [Fact]
        public void ExtractsTextOfFormXObjectInLoadedFile()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfFile overlay = new PdfFile(new MemoryStream(DocumentTests.GhostscriptPdf(1)));
            document.Pages[0].Graphics.DrawFormXObject(overlay.ExtractPageContent(0, false, false), 0, 0, 612, 792);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            // The form's text must be found through two separate read paths over the same bytes: a
            // reloaded PdfFixedDocument and PdfFile.ExtractPage.
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal("Page 1", new PdfContentExtractor(saved.Pages[0]).ExtractText().Trim());
            PdfFile file = new PdfFile(new MemoryStream(output.ToArray()));
            Assert.Equal("Page 1", new PdfContentExtractor(file.ExtractPage(0)).ExtractText().Trim());
        }

        [Fact]
        public void ExtractsInlineImageOfGhostscriptPage()
        {
            // Ghostscript writes a small image inline (BI /CS/RGB /W 4 /H 4 /BPC 8 /F/Fl /DP ... ID ... EI).
            byte[] pdf = DocumentTests.GhostscriptPdfProgram("100 100 translate 50 50 scale 4 4 8 [4 0 0 -4 0 4] {<" + string.Concat(System.Linq.Enumerable.Repeat("ff000000ff000000ffffffff", 4)) + ">} false 3 colorimage showpage");
            PdfFile file = new PdfFile(new MemoryStream(pdf));
            PdfVisualImageCollection images = new PdfContentExtractor(file.ExtractPage(0)).ExtractImages(true);
            Assert.Equal(4, images[0].Width);
            // The image stream holds decoded samples: they equal the source pixels even though the
            // inline data is Flate-compressed.
            Assert.Equal(new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255 }, System.Linq.Enumerable.Take(images[0].ImageStream.ToArray(), 9));
        }

        [Fact]
        public void ExtractsImageOfScannedPageAsPng()
        {
            string pdf = Path.Combine(Path.GetTempPath(), "mivoza-scan-" + System.Guid.NewGuid().ToString("N") + ".pdf");
            string png = Path.ChangeExtension(pdf, ".png");
            File.WriteAllBytes(pdf, DocumentTests.GhostscriptPdf(1));
            // Renders the one-page Ghostscript file to a gray PNG at 30 dpi, giving a raster page
            // to embed as a scan.
            DocumentTests.RunGhostscript("-sDEVICE=pnggray -r30 -o \"" + png + "\" \"" + pdf + "\"");
            PdfImage scan = PdfImage.Load(new MemoryStream(File.ReadAllBytes(png)));
            // The temporary files are deleted once the PNG bytes are in memory, and the image is
            // then stretched over a whole new page.
            File.Delete(pdf);
            File.Delete(png);
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawImage(scan, 0, 0, page.Width, page.Height);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            PdfVisualImageCollection images = new PdfContentExtractor(saved.Pages[0]).ExtractImages(true);
            MemoryStream image = new MemoryStream();
            // The extracted image, saved as PNG and loaded again, must be a PdfPngImage with the
            // rendered scan's pixel size.
            images[0].Save(image, PdfVisualImageSaveFormat.Png);
            PdfImage extracted = PdfImage.Load(new MemoryStream(image.ToArray()));
            Assert.IsType<PdfPngImage>(extracted);
            Assert.Equal(scan.Width, extracted.Width);
            Assert.Equal(scan.Height, extracted.Height);
        }
    
        [Fact]
        public void RedactedTextIsRemovedFromPage()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 18);
            PdfBrush brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
            page.Graphics.DrawString("Secret 4711", font, brush, 72, 72);
            page.Graphics.DrawString("Public text", font, brush, 72, 200);
            page.Graphics.CompressAndClose();

            PdfContentRedactor redactor = new PdfContentRedactor(page);
            redactor.BeginRedaction();
            // The area spans y 60 to 100, so it covers the first string drawn at y 72 but not the
            // second at y 200.
            redactor.RedactArea(new PdfVisualRectangle(60, 60, 300, 40));
            redactor.ApplyRedaction();
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal("Public text", new PdfContentExtractor(saved.Pages[0]).ExtractText().Trim());
        }

        [Fact]
        public void RedactedNextLineTextKeepsFollowingLinePlace()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString("Title", new PdfStandardFont(PdfStandardFontFace.Helvetica, 18), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 400);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            // The first line, shown with ", falls in the area; the second, shown with ', does not.
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            PdfPage page = saved.Pages[0];
            // Reads the key of the page's first font resource so the appended text can select that
            // font with Tf.
            string font = ((page.CosDictionary[PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary)[PdfNames.Font] as Mivoza.Pdf.Core.Cos.PdfCosDictionary).Keys[0];
            Mivoza.Pdf.Core.Cos.PdfCosStream text = new Mivoza.Pdf.Core.Cos.PdfCosStream();
            // The text object sets leading 40 and starts at 72 700. The " operator sets word
            // spacing 7 and character spacing 0, moves down one leading to 660 and shows Hidden.
            // The ' operator then moves down to 620 and shows Next one.
            text.InternalStream = new PdfBlockStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("BT " + font + " 18 Tf 40 TL 72 700 Td 7 0 (Hidden) \" (Next one) ' ET\n")));
            (page.CosDictionary[PdfNames.Contents] as Mivoza.Pdf.Core.Cos.PdfCosArray).Add(text);
            // Fragment 2 is Next one, after Title and Hidden, and its bounds are taken before
            // redaction to compare with afterwards.
            PdfVisualRectangle before = new PdfContentExtractor(page).ExtractTextFragments()[2].VisualBounds;

            PdfContentRedactor redactor = new PdfContentRedactor(page);
            redactor.BeginRedaction();
            // The area takes in Hidden but not Next one, so the redactor must drop the " show
            // while keeping its line move and spacing.
            redactor.RedactArea(new PdfVisualRectangle(60, 100, 300, 40));
            redactor.ApplyRedaction();
            PdfTextFragmentCollection after = new PdfContentExtractor(page).ExtractTextFragments();
            Assert.Equal("Next one", after[after.Count - 1].Text);
            Assert.Equal(before.Top, after[after.Count - 1].VisualBounds.Top, 3);
            // Next one contains a space, so its width includes the word spacing of 7 set by ". An
            // equal top and width show that both the line step and the spacing outlived the
            // removed operator.
            Assert.Equal(before.Width, after[after.Count - 1].VisualBounds.Width, 3);
        }

        /// <summary>
        /// A Bates number written on a loaded page, after its unpartitioned content streams, is
        /// removed again.
        /// </summary>
        [Fact]
        public void BatesNumberIsRemovedFromLoadedPage()
        {
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(DocumentTests.GhostscriptPdf(1)));
            // With a default provider and appearance, the first page gets the number 000001.
            PdfBatesNumber.WriteBatesNumber(document, new PdfBatesNumberProvider(), new PdfBatesNumberAppearance());
            Assert.Equal("000001", PdfBatesNumber.ReadBatesNumber(document.Pages[0]));

            PdfBatesNumber.RemoveBatesNumber(document.Pages[0]);
            // After removal the page reads as having no Bates number. Ghostscript still renders
            // the page's own text from the saved file, so the loaded content was left in place.
            Assert.Equal("", PdfBatesNumber.ReadBatesNumber(document.Pages[0]));
            MemoryStream output = new MemoryStream();
            document.Save(output);
            Assert.Equal("Page 1", DocumentTests.GhostscriptText(output.ToArray()));
        }

        [Fact]
        public void ExtractsTextNextToDamagedInlineImage()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            page.Graphics.DrawString("Invoice 4711", new PdfStandardFont(PdfStandardFontFace.Helvetica, 18), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 72);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            // An inline image whose dictionary holds a stray number: readers skip the image.
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Mivoza.Pdf.Core.Cos.PdfCosStream image = new Mivoza.Pdf.Core.Cos.PdfCosStream();
            // The stray 2 after /H 1 breaks the key and value pairs of the inline image
            // dictionary.
            image.InternalStream = new PdfBlockStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("BI /W 1 /H 1 2 /BPC 8 /CS /G ID x EI\n")));
            (saved.Pages[0].CosDictionary[PdfNames.Contents] as Mivoza.Pdf.Core.Cos.PdfCosArray).Add(image);
            // The text drawn before the damaged image must still be extracted, and exactly one
            // image is reported for the page.
            Assert.Equal("Invoice 4711", new PdfContentExtractor(saved.Pages[0]).ExtractText().Trim());
            Assert.Single(new PdfContentExtractor(saved.Pages[0]).ExtractImages(false));
        }

        [Fact]
        public void RedactsTextDrawnOnLoadedPage()
        {
            // The loaded page's own content and the text drawn on it sit in different streams of /Contents
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(DocumentTests.GhostscriptPdf(1)));
            PdfPage page = document.Pages[0];
            page.Graphics.DrawString("Stamp", new PdfStandardFont(PdfStandardFontFace.Helvetica, 18), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 300);

            PdfContentRedactor redactor = new PdfContentRedactor(page);
            redactor.BeginRedaction();
            // The area is the whole page, so the Ghostscript text and the Stamp must both go,
            // whichever stream each sits in.
            redactor.RedactArea(new PdfVisualRectangle(0, 0, page.Width, page.Height));
            redactor.ApplyRedaction();
            Assert.Equal("", new PdfContentExtractor(page).ExtractText().Trim());
        }

        [Fact]
        public void ConvertsInlineImagesToCmyk()
        {
            PdfFixedDocument document = InlineImagesPage();
            // The transform rewrites the inline images of the page in place, and ImagesAfterSave
            // reads them back from the saved bytes.
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToCmykTransform());

            byte[][] images = ImagesAfterSave(document);
            // Red, green, blue and white become CMYK 0,255,255,0; 255,0,255,0; 255,255,0,0 and
            // 0,0,0,0.
            Assert.Equal(new byte[] { 0, 255, 255, 0, 255, 0, 255, 0, 255, 255, 0, 0, 0, 0, 0, 0 }, System.Linq.Enumerable.Take(images[0], 16));
            // The 4-bit image comes back with one byte per component: red twice, then white as
            // 0,0,0,0 and black as pure K, 0,0,0,255.
            Assert.Equal(new byte[] { 0, 255, 255, 0, 0, 255, 255, 0, 0, 0, 0, 0, 0, 0, 0, 255 }, System.Linq.Enumerable.Take(images[1], 16));
        }

        /// <summary>
        /// A page with two inline RGB images as Ghostscript writes them: red, green, blue, white at
        /// 8 bits (Flate-compressed) and red, red, white, black at 4 bits per component.
        /// </summary>
        private static PdfFixedDocument InlineImagesPage()
        {
            // Both images use the matrix [4 0 0 -4 0 4], so sample row 0 is the top row. The
            // second image is moved 2 units in the 50-fold scaled space, which is 100 user units,
            // so the two images do not overlap.
            return new PdfFixedDocument(new MemoryStream(DocumentTests.GhostscriptPdfProgram(
                "100 100 translate 50 50 scale 4 4 8 [4 0 0 -4 0 4] {<" + string.Concat(System.Linq.Enumerable.Repeat("ff000000ff000000ffffffff", 4)) + ">} false 3 colorimage " +
                "0 2 translate 4 4 4 [4 0 0 -4 0 4] {<" + string.Concat(System.Linq.Enumerable.Repeat("f00f00fff000", 4)) + ">} false 3 colorimage showpage")));
        }

        private static byte[][] ImagesAfterSave(PdfFixedDocument document)
        {
            MemoryStream output = new MemoryStream();
            document.Save(output);
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            // Returns each image's decoded bytes in extraction order: index 0 is the 8-bit image
            // and index 1 the 4-bit one.
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(new PdfContentExtractor(saved.Pages[0]).ExtractImages(true), i => i.ImageStream.ToArray()));
        }

        [Fact]
        public void ConvertsInlineImagesToGray()
        {
            PdfFixedDocument document = InlineImagesPage();
            new PdfPageTransformer(document.Pages[0]).ApplyTransform(new PdfConvertToGrayTransform());

            byte[][] images = ImagesAfterSave(document);
            // Red, green, blue and white map to 0x36, 0xB8, 0x12 and 0xFF, so green is the
            // lightest of the primaries and blue the darkest.
            Assert.Equal(new byte[] { 0x36, 0xB8, 0x12, 0xFF }, System.Linq.Enumerable.Take(images[0], 4));
            // The 4-bit image gives red, red, white and black as 0x36, 0x36, 0xFF and 0x00, the
            // same red level as the 8-bit image.
            Assert.Equal(new byte[] { 0x36, 0x36, 0xFF, 0x00 }, System.Linq.Enumerable.Take(images[1], 4));
        }

        /// <summary>
        /// A loaded page with the given content appended and the given form as /Fm9 in its resources.
        /// </summary>
        private static PdfPage LoadedPageWithContent(string content, Mivoza.Pdf.Core.Cos.PdfCosStream form)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawString("Title", new PdfStandardFont(PdfStandardFontFace.Helvetica, 18), new PdfBrush(new PdfRgbColor(0, 0, 0)), 72, 400);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            // The test works on a page parsed back from saved bytes, whose /Contents the code
            // takes as an array to append the extra stream to.
            PdfPage page = new PdfFixedDocument(new MemoryStream(output.ToArray())).Pages[0];
            Mivoza.Pdf.Core.Cos.PdfCosStream stream = new Mivoza.Pdf.Core.Cos.PdfCosStream();
            stream.InternalStream = new PdfBlockStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(content)));
            (page.CosDictionary[PdfNames.Contents] as Mivoza.Pdf.Core.Cos.PdfCosArray).Add(stream);
            if (form != null)
            {
                // Makes the stream a form XObject with a 612 by 792 bounding box and registers it
                // as /Fm9, replacing any XObject dictionary the page had.
                form[PdfNames.Subtype] = PdfNames.Form;
                form[PdfNames.BBox] = new Mivoza.Pdf.Core.Cos.PdfCosArray(0, 0, 612, 792);
                Mivoza.Pdf.Core.Cos.PdfCosDictionary xObjects = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
                xObjects["/Fm9"] = form;
                (page.CosDictionary[PdfNames.Resources] as Mivoza.Pdf.Core.Cos.PdfCosDictionary)[PdfNames.XObject] = xObjects;
            }
            return page;
        }

        private static PdfPathVisualObject LastPath(PdfPage page)
        {
            PdfVisualObjectCollection objects = new PdfContentExtractor(page).ExtractVisualObjects(false);
            // Visual objects come back in content order, so the last path is the one drawn by the
            // appended stream or form.
            return System.Linq.Enumerable.Last(System.Linq.Enumerable.OfType<PdfPathVisualObject>(objects));
        }

        [Fact]
        public void CloseFillStrokeEvenOddFillsEvenOdd()
        {
            // b* closes the triangle, fills it with the even-odd rule and strokes it, so the
            // extractor must report EvenOdd rather than nonzero.
            PdfPage page = LoadedPageWithContent("100 100 m 200 100 l 200 200 l b*\n", null);
            Assert.Equal(PdfFillMode.EvenOdd, LastPath(page).FillMode);
        }

        [Fact]
        public void FormKeepsInheritedMarkedContentIdAfterItsOwnSection()
        {
            Mivoza.Pdf.Core.Cos.PdfCosStream form = new Mivoza.Pdf.Core.Cos.PdfCosStream();
            form.InternalStream = new PdfBlockStream(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("/Span BMC EMC 0 0 10 10 re f\n")));
            // The page opens a section with MCID 3 around /Fm9 Do. Inside the form, /Span BMC EMC
            // opens and closes a section of its own before the rectangle is filled, so the
            // rectangle must still carry MCID 3.
            PdfPage page = LoadedPageWithContent("/P <</MCID 3>> BDC /Fm9 Do EMC\n", form);
            Assert.Equal(3, LastPath(page).ResourceKey);
        }

        /// <summary>
        /// Page content and a form whose Flate data carry a PNG predictor are written back as plain
        /// Flate data that decodes to their content.
        /// </summary>
        [Fact]
        public void RedactedStreamsWithPredictorDecode()
        {
            Mivoza.Pdf.Core.Cos.PdfCosStream form = PredictedStream("0 0 m 10 10 l S\n");
            PdfPage page = LoadedPageWithContent("", form);
            Mivoza.Pdf.Core.Cos.PdfCosStream content = PredictedStream("  q /Fm9 Do Q  \n");
            // Replaces the whole /Contents with the one predicted stream, so the page draws
            // nothing but the form.
            page.CosDictionary[PdfNames.Contents] = content;

            PdfContentRedactor redactor = new PdfContentRedactor(page);
            redactor.BeginRedaction();
            // The area lies far from the form's short line from 0,0 to 10,10, so nothing is
            // removed; the checks read the decoded streams to show that their operators outlive
            // the rewrite.
            redactor.RedactArea(new PdfVisualRectangle(500, 100, 50, 50));
            redactor.ApplyRedaction();
            Assert.Contains("0 0 m 10 10 l S", System.Text.Encoding.ASCII.GetString(form.Stream));
            Assert.Contains("/Fm9 Do", System.Text.Encoding.ASCII.GetString(content.Stream));
        }

        /// <summary>
        /// A Flate stream of one 16-byte row with PNG filter type 0 (None) and its predictor parameters.
        /// </summary>
        private static Mivoza.Pdf.Core.Cos.PdfCosStream PredictedStream(string row)
        {
            // The leading zero byte is the row's PNG filter type. With Predictor 12 and Columns
            // 16, at the default of one 8-bit component, each row holds 16 data bytes, and both
            // rows used here are exactly 16 characters.
            byte[] filtered = System.Text.Encoding.ASCII.GetBytes("\0" + row);
            MemoryStream deflated = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable after the DeflateStream is disposed, which
            // is when the compressed data is flushed into it.
            using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(deflated, System.IO.Compression.CompressionMode.Compress, true))
            {
                deflate.Write(filtered, 0, filtered.Length);
            }
            Mivoza.Pdf.Core.Cos.PdfCosDictionary parms = new Mivoza.Pdf.Core.Cos.PdfCosDictionary();
            parms[PdfNames.Predictor] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(12);
            parms[PdfNames.Columns] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(16);
            Mivoza.Pdf.Core.Cos.PdfCosStream stream = new Mivoza.Pdf.Core.Cos.PdfCosStream();
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            stream[PdfNames.DecodeParms] = parms;
            stream.InternalStream = new PdfBlockStream(new MemoryStream(deflated.ToArray()));
            // Confirms the library strips the filter byte when it decodes, before the stream is
            // used in a test.
            Assert.Equal(row, System.Text.Encoding.ASCII.GetString(stream.Stream));
            return stream;
        }

        [Fact]
        public void ExtractedImageCornersFollowPlacement()
        {
            byte[] gif = System.Convert.FromBase64String("R0lGODlhBgAEAPABAAAAAP///yH5BAAAAAAALAAAAAAGAAQAAAIHhIMGyO1RAAA7");
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // The image is placed at x 100, y 200 with width 60 and height 40.
            page.Graphics.DrawImage(PdfImage.Load(new MemoryStream(gif)), 100, 200, 60, 40);
            MemoryStream output = new MemoryStream();
            document.Save(output, true);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            PdfPoint[] corners = new PdfContentExtractor(saved.Pages[0]).ExtractImages(false)[0].ImageCorners;
            // Corner 0 lies at x 100, y 200 + 40 = 240, and corner 2, opposite it, at x 100 + 60 =
            // 160, y 200, so the corners follow the placement rectangle.
            Assert.Equal(100, corners[0].X, 3);
            Assert.Equal(240, corners[0].Y, 3);
            Assert.Equal(160, corners[2].X, 3);
            Assert.Equal(200, corners[2].Y, 3);
        }
    }
}
