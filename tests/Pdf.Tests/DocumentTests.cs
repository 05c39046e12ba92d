/*
 * Tests the document-level jobs end to end: each test builds a PDF either through the library
 * (LibraryPdf) or by running Ghostscript on a PostScript program (GhostscriptPdf,
 * GhostscriptPdfProgram), opens it with PdfFile or PdfFixedDocument, changes or extracts
 * something, then saves to memory and loads the bytes again to check the result. Ghostscript is
 * also used as a second, independent reader: GhostscriptText turns saved bytes into page text
 * joined by '|', so a test can check the text a viewer would show. Every Ghostscript call goes
 * through RunGhostscript, which starts the gs executable found on the path, so these tests need it
 * installed. Temporary files get GUID-based names and are deleted once read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Xunit;
using Mivoza.Pdf.Portfolios;
using Mivoza.Pdf.Spatial;

namespace Pdf.Tests
{
    /// <summary>
    /// The document jobs: open, inspect, split, merge, attachments, refusal of
    /// damaged data and compressed saving, on PDFs the library makes and on one Ghostscript makes.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>
        /// Makes a PDF of the given number of empty pages through the library, with an Info
        /// dictionary that holds both a title and a custom /dvLicenseGuid string, and returns the
        /// saved bytes.
        /// </summary>
        internal static byte[] LibraryPdf(int pages)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            for (int i = 0; i < pages; i++)
            {
                document.Pages.Add();
            }
            // The title and the custom key go into the same information object, so one read of the
            // saved file can check both the typed Title property and the raw dictionary entry.
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "Mivoza test";
            document.DocumentInformation.CosDictionary["/dvLicenseGuid"] = new PdfCosString("0f8fad5b-d9cb-469f-a165-70867728950e");
            MemoryStream output = new MemoryStream();
            document.Save(output);
            return output.ToArray();
        }

        /// <summary>
        /// Builds one PostScript page program per page, each printing "Page n" (counting from 1) in
        /// 24-point Helvetica at (72, 700); for two pages GhostscriptText of the result gives "Page
        /// 1|Page 2".
        /// </summary>
        internal static byte[] GhostscriptPdf(int pages)
        {
            string program = "";
            for (int i = 0; i < pages; i++)
            {
                // The trailing space keeps consecutive page programs apart inside the single -c
                // argument.
                program += "/Helvetica findfont 24 scalefont setfont 72 700 moveto (Page " + (i + 1) + ") show showpage ";
            }
            return GhostscriptPdfProgram(program);
        }

        /// <summary>
        /// Runs Ghostscript's pdfwrite device on the program and returns the written PDF; the
        /// program is wrapped in double quotes on the command line, so it must not contain a double
        /// quote itself.
        /// </summary>
        internal static byte[] GhostscriptPdfProgram(string program)
        {
            // A GUID in the name keeps calls apart, including those from tests that run at the
            // same time.
            string file = Path.Combine(Path.GetTempPath(), "mivoza-gs-doc-" + Guid.NewGuid().ToString("N") + ".pdf");
            RunGhostscript("-sDEVICE=pdfwrite -o \"" + file + "\" -c \"" + program + "\"");
            // The file is read completely before it is deleted.
            byte[] data = File.ReadAllBytes(file);
            File.Delete(file);
            return data;
        }

        /// <summary>
        /// The text Ghostscript reads from a PDF, one line per text run.
        /// </summary>
        internal static string GhostscriptText(byte[] pdf)
        {
            // Ghostscript reads the PDF from a temporary file; "-o -" sends the txtwrite output to
            // standard output, which RunGhostscript captures.
            string file = Path.Combine(Path.GetTempPath(), "mivoza-gs-read-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(file, pdf);
            string text = RunGhostscript("-sDEVICE=txtwrite -o - \"" + file + "\"");
            File.Delete(file);
            // Splitting on both '\n' and '\r' with empty entries removed means CRLF output gives
            // no blank pieces; each line is trimmed of outer spaces and the lines are joined with
            // '|', so pages reading "Page 1" and "Page 2" give "Page 1|Page 2".
            return string.Join("|", text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()));
        }

        /// <summary>
        /// Puts the quiet, no-pause and batch options ahead of the given arguments so gs exits
        /// after the job without prompting, and returns all it wrote to standard output.
        /// </summary>
        internal static string RunGhostscript(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH " + arguments);
            // Standard output can only be redirected when the shell is not used to start the
            // process.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process gs = Process.Start(start))
            {
                // The output is read to the end before waiting: if gs filled the pipe while this
                // process waited for it to exit, both would block.
                string output = gs.StandardOutput.ReadToEnd();
                gs.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// The decoded content of a page (one stream or an array of streams).
        /// </summary>
        private static string Contents(PdfPage page)
        {
            // /Contents may be a single stream or an array of streams; the loop below handles
            // both.
            PdfCosObject contents = page.CosDictionary["/Contents"];
            PdfCosArray parts = contents as PdfCosArray;
            string result = "";
            // With an array the loop visits each element; with a single stream it runs once and
            // uses the object itself.
            for (int i = 0; i < (parts != null ? parts.Length : 1); i++)
            {
                PdfCosStream stream = (parts != null ? parts[i] : contents) as PdfCosStream;
                // Latin-1 maps each byte to one character, so the decoded bytes compare one to
                // one; the parts are joined with no separator.
                result += Encoding.GetEncoding(28591).GetString(stream.Stream);
            }
            return result;
        }

        /// <summary>
        /// Passes the compressed flag through to Document.Save;
        /// SavesCompressedAndReadsBackIdenticalObjects shows that true writes object streams.
        /// </summary>
        private static byte[] Save(PdfFixedDocument document, bool compressed)
        {
            MemoryStream output = new MemoryStream();
            document.Save(output, compressed);
            return output.ToArray();
        }

        [Fact]
        public void OpensPdfAndReadsPageCountAndInformation()
        {
            // PdfFile reports only the page count here, while PdfFixedDocument loads pages and the
            // Info dictionary, whose custom entry is a COS string whose ToString gives its text.
            PdfFile file = new PdfFile(new MemoryStream(LibraryPdf(3)));
            Assert.Equal(3, file.PageCount);

            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(LibraryPdf(2)));
            Assert.Equal(2, document.Pages.Count);
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", document.DocumentInformation.CosDictionary["/dvLicenseGuid"].ToString());
            Assert.Equal("Mivoza test", document.DocumentInformation.Title);

            // The Ghostscript file covers a PDF that the library did not write.
            Assert.Equal(2, new PdfFile(new MemoryStream(GhostscriptPdf(2))).PageCount);
        }
    
        [Fact]
        public void ExtractsPageAndRangeIntoNewDocument()
        {
            // Both a library-made and a Ghostscript-made four-page file go through the same
            // extraction steps.
            foreach (byte[] source in new[] { LibraryPdf(4), GhostscriptPdf(4) })
            {
                PdfFile file = new PdfFile(new MemoryStream(source));
                PdfFixedDocument single = new PdfFixedDocument();
                // The single page is saved uncompressed and the range below is saved compressed,
                // so extracted pages pass through both save paths.
                single.Pages.Add(file.ExtractPage(1));
                Assert.Equal(1, new PdfFile(new MemoryStream(Save(single, false))).PageCount);

                PdfFixedDocument range = new PdfFixedDocument();
                foreach (PdfPage page in file.ExtractPages(1, 3))
                {
                    range.Pages.Add(page);
                }
                // Three pages are expected from ExtractPages(1, 3) on a four-page source.
                Assert.Equal(3, new PdfFile(new MemoryStream(Save(range, true))).PageCount);
            }

            // Page numbers count from 0: page 1 is the second page.
            PdfFile gsFile = new PdfFile(new MemoryStream(GhostscriptPdf(4)));
            PdfFixedDocument second = new PdfFixedDocument();
            second.Pages.Add(gsFile.ExtractPage(1));
            // Ghostscript's text of the saved page shows both which page was taken and that its
            // content stream came along with it.
            Assert.Equal("Page 2", GhostscriptText(Save(second, false)));
        }

        [Fact]
        public void AppendsFiles()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            // Files are appended in order, 2 + 1 + 1 = 4 pages; the library page is blank, so it
            // adds a page but no text, which is why only three text lines are expected.
            document.AppendFile(new MemoryStream(GhostscriptPdf(2)));
            document.AppendFile(new MemoryStream(LibraryPdf(1)));
            document.AppendFile(new MemoryStream(GhostscriptPdf(1)));
            byte[] merged = Save(document, false);

            Assert.Equal(4, new PdfFile(new MemoryStream(merged)).PageCount);
            Assert.Equal("Page 1|Page 2|Page 1", GhostscriptText(merged));
        }

        [Fact]
        public void ReadsEmbeddedFileAttachments()
        {
            // The pdfmark program defines a stream object {ef}, marks it as /EmbeddedFile, puts
            // the text into it, and embeds it under the name a.txt through a file specification
            // whose /EF /F points at that stream; showpage gives the file one page.
            byte[] gsPdf = GhostscriptPdfProgram("[/_objdef {ef} /type /stream /OBJ pdfmark [{ef} <</Type /EmbeddedFile>> /PUT pdfmark [{ef} (Hello attachment) /PUT pdfmark " +
                "[/Name (a.txt) /FS <</Type /Filespec /F (a.txt) /EF <</F {ef}>> >> /EMBED pdfmark showpage");
            PdfDocumentFileAttachmentCollection fromGs = new PdfFile(new MemoryStream(gsPdf)).ExtractFileAttachments();
            Assert.Single(fromGs);
            Assert.Equal("a.txt", fromGs[0].FileName);
            Assert.Equal("Hello attachment", Encoding.ASCII.GetString(fromGs[0].Payload));

            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            // This attachment is written by the library and read back through PdfFile, so the
            // writing side is checked as well as the reading side.
            document.FileAttachments.Add(new PdfDocumentFileAttachment(Encoding.UTF8.GetBytes("<Invoice/>"), "factur-x.xml"));
            PdfDocumentFileAttachmentCollection fromLibrary = new PdfFile(new MemoryStream(Save(document, false))).ExtractFileAttachments();
            Assert.Single(fromLibrary);
            Assert.Equal("factur-x.xml", fromLibrary[0].FileName);
            Assert.Equal("<Invoice/>", Encoding.UTF8.GetString(fromLibrary[0].Payload));
        }

        [Fact]
        public void RefusesDamagedOrNonPdfData()
        {
            byte[] damaged = GhostscriptPdf(2);
            // Every byte from offset 200 up to 200 before the end becomes 'x', keeping the file
            // header and the tail with startxref but destroying the objects in between.
            for (int i = 200; i < damaged.Length - 200; i++)
            {
                damaged[i] = (byte)'x';
            }

            // ThrowsAny passes for PdfException or any type derived from it, so either input must
            // fail with a library exception rather than load.
            Assert.ThrowsAny<PdfException>(() => new PdfFile(new MemoryStream(Encoding.ASCII.GetBytes("This is not a PDF document."))));
            Assert.ThrowsAny<PdfException>(() => new PdfFile(new MemoryStream(damaged)));
        }

        [Fact]
        public void SavesCompressedAndReadsBackIdenticalObjects()
        {
            // A custom Info key is added to the loaded Ghostscript document to check that Info
            // entries survive object streams.
            PdfFixedDocument source = new PdfFixedDocument(new MemoryStream(GhostscriptPdf(3)));
            source.DocumentInformation.CosDictionary["/dvLicenseKey"] = new PdfCosString("KEY-1");
            byte[] plain = Save(source, false);
            // The same loaded document is saved twice, plain and compressed, and the two results
            // are compared after loading.
            byte[] packed = Save(source, true);

            // The compressed save packs objects into object streams, which carry the /ObjStm type.
            Assert.Contains("/ObjStm", Encoding.GetEncoding(28591).GetString(packed));
            PdfFixedDocument a = new PdfFixedDocument(new MemoryStream(plain));
            PdfFixedDocument b = new PdfFixedDocument(new MemoryStream(packed));
            Assert.Equal(a.Pages.Count, b.Pages.Count);
            Assert.Equal("KEY-1", b.DocumentInformation.CosDictionary["/dvLicenseKey"].ToString());
            // Page by page, the media box and the fully decoded content must match between the two
            // saves.
            for (int i = 0; i < a.Pages.Count; i++)
            {
                Assert.Equal(a.Pages[i].MediaBox.ToString(), b.Pages[i].MediaBox.ToString());
                Assert.Equal(Contents(a.Pages[i]), Contents(b.Pages[i]));
            }
            // Ghostscript reading the packed file shows that another reader accepts the object
            // streams.
            Assert.Equal("Page 1|Page 2|Page 3", GhostscriptText(packed));
        }

        /// <summary>
        /// A streamed incremental save of a file with a cross-reference stream gives its own
        /// cross-reference stream a number of its own.
        /// </summary>
        [Fact]
        public void StreamedIncrementalSaveNumbersEachObjectOnce()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "first";
            // Saving compressed gives the original file a cross-reference stream, which is the
            // case under test.
            byte[] original = Save(document, true);

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(original), new PdfDocumentFeatures());
            loaded.DocumentInformation.Title = "second";
            loaded.Pages.Add();
            MemoryStream output = new MemoryStream();
            // The original bytes are copied first because BeginSave and EndSave append an update
            // to the stream; the update is then everything after original.Length.
            output.Write(original, 0, original.Length);
            // BeginSave and EndSave are called in this order; the next test writes page content
            // between them.
            loaded.BeginSave(output);
            loaded.EndSave();

            string update = Encoding.GetEncoding(28591).GetString(output.ToArray(), original.Length, (int)output.Length - original.Length);
            // Captures the number of each "N 0 obj" header at a line start; if two objects shared
            // number 12, the list would have two entries but only one distinct value, and the next
            // check fails.
            string[] numbers = System.Text.RegularExpressions.Regex.Matches(update, @"(?m)^(\d+) 0 obj").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Contains("/XRef", update);
            Assert.Equal(numbers.Length, numbers.Distinct().Count());
            // Loading the whole output lets the update's title and added page override the
            // original.
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(2, saved.Pages.Count);
            Assert.Equal("second", saved.DocumentInformation.Title);
        }

        /// <summary>
        /// A page whose content is one stream, loaded without page graphics, has its content
        /// written ahead by SaveGraphics in a streamed save.
        /// </summary>
        [Fact]
        public void StreamedSaveWritesGraphicsOfSingleStreamPage()
        {
            byte[] original = GhostscriptPdf(1);
            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(original), new PdfDocumentFeatures());
            // The page content must be one stream rather than an array, since that is the case
            // SaveGraphics has to handle here.
            Assert.IsNotType<PdfCosArray>(loaded.Pages[0].CosDictionary["/Contents"]);
            MemoryStream output = new MemoryStream();
            output.Write(original, 0, original.Length);
            loaded.BeginSave(output);
            // SaveGraphics is called between BeginSave and EndSave so the page content is written
            // before the rest of the update.
            loaded.Pages[0].SaveGraphics();
            loaded.EndSave();

            Assert.Equal("Page 1", GhostscriptText(output.ToArray()));
        }

        /// <summary>
        /// Named destinations are saved in ordinal name order, and a collection read with fast
        /// lookup no longer finds a destination once it is removed.
        /// </summary>
        [Fact]
        public void NamedDestinationsAreSortedOrdinallyAndLookedUpAfterRemoval()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            // Ordinal order puts "B" (0x42) before "a" (0x61), while a case-insensitive order
            // would put "a" first, so the order read back shows which comparison the save used.
            foreach (string name in new[] { "a", "B" })
            {
                Mivoza.Pdf.Destinations.PdfPageDirectDestination target = new Mivoza.Pdf.Destinations.PdfPageDirectDestination();
                target.Page = page;
                Mivoza.Pdf.Destinations.PdfNamedDestination destination = new Mivoza.Pdf.Destinations.PdfNamedDestination(name);
                destination.Destination = target;
                document.NamedDestinations.Add(destination);
            }

            // After reading back with the true flag, removing index 0 must drop "B" from lookup by
            // name as well as from the list, and "a" must then be found by name as the same object
            // now at index 0.
            Mivoza.Pdf.Destinations.PdfNamedDestinationCollection loaded = new PdfFile(new MemoryStream(Save(document, false))).ExtractNamedDestinations(true);
            Assert.Equal("B", loaded[0].Name);
            Assert.Equal("a", loaded[1].Name);
            loaded.RemoveAt(0);
            Assert.Null(loaded["B"]);
            Assert.Same(loaded[0], loaded["a"]);
        }

        /// <summary>
        /// A short script set after a long one reads back, and a block added without a name is
        /// saved and found under the name the collection gave it.
        /// </summary>
        [Fact]
        public void JavaScriptBlocksKeepScriptAndGivenName()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            // The first script is 54 characters long; the 13-character one set next must read back
            // with no tail left from it.
            PdfJavaScriptBlock block = new PdfJavaScriptBlock("app.alert('" + new string('x', 40) + "');");
            block.Name = "main";
            block.SourceCode = "app.alert(1);";
            Assert.Equal("app.alert(1);", block.SourceCode);
            document.JavaScriptBlocks.Add(block);
            // A block added from bare source gets a name from the collection; it must not be
            // empty, and after reloading it must find the same script.
            document.JavaScriptBlocks.Add("var total = 0;");
            string given = document.JavaScriptBlocks[1].Name;
            Assert.NotEqual("", given);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(Save(document, false)));
            Assert.Equal("app.alert(1);", saved.JavaScriptBlocks["main"].SourceCode);
            Assert.Equal("var total = 0;", saved.JavaScriptBlocks[given].SourceCode);
        }

        /// <summary>
        /// A page replaced in a page tree with an intermediate node takes the old page's place
        /// in that node.
        /// </summary>
        [Fact]
        public void ReplacesPageUnderIntermediateNode()
        {
            // A hand-made tree: catalog 1, root node 2 with the single intermediate node 3 as its
            // kid, and node 3 holding the pages 4 (100 wide) and 5 (200 wide).
            string[] objects =
            {
                "<</Type /Catalog /Pages 2 0 R>>",
                "<</Type /Pages /Kids [3 0 R] /Count 2>>",
                "<</Type /Pages /Parent 2 0 R /Kids [4 0 R 5 0 R] /Count 2>>",
                "<</Type /Page /Parent 3 0 R /MediaBox [0 0 100 100]>>",
                "<</Type /Page /Parent 3 0 R /MediaBox [0 0 200 200]>>",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // Subsection "0 6" covers the free entry for object 0 plus the five objects.
            StringBuilder xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // The offset is recorded before the object is appended; since ASCII is one byte
                // per character, the builder length equals the byte offset, and each entry is 10
                // digits, a 5-digit generation, 'n' and space-newline.
                xref.AppendFormat("{0:D10} 00000 n \n", pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            // The offset of the "xref" keyword, which startxref has to point at.
            int start = pdf.Length;
            pdf.Append(xref).Append("trailer\n<</Size 6 /Root 1 0 R>>\nstartxref\n").Append(start).Append("\n%%EOF\n");
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(Encoding.ASCII.GetBytes(pdf.ToString())));

            PdfPage page = new PdfPage();
            page.Width = 300;
            // Index 1 is the 200-wide page under the intermediate node; the new page must take its
            // place there.
            document.Pages[1] = page;

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(Save(document, false)));
            Assert.Equal(2, saved.Pages.Count);
            // The first page keeps its width of 100 from its MediaBox, and the second is now the
            // 300-wide replacement.
            Assert.Equal(100, saved.Pages[0].Width);
            Assert.Equal(300, saved.Pages[1].Width);
        }

        [Fact]
        public void KeepsDatesOfEmbeddedFilesInLoadedPortfolio()
        {
            PdfPortfolio portfolio = new PdfPortfolio();
            PdfPortfolioItem item = new PdfPortfolioItem();
            item.FileName = "invoice.txt";
            item.Payload = Encoding.ASCII.GetBytes("4711");
            item.CreationDate = new DateTime(2020, 1, 2, 3, 4, 5);
            item.ModifyDate = new DateTime(2021, 6, 7, 8, 9, 10);
            portfolio.Items.Add(item);
            MemoryStream output = new MemoryStream();
            // Creation and modification dates must come back exactly, to the second, after a save
            // and load.
            portfolio.Save(output);

            PdfPortfolio loaded = new PdfPortfolio(new MemoryStream(output.ToArray()));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.Items[0].CreationDate);
            Assert.Equal(new DateTime(2021, 6, 7, 8, 9, 10), loaded.Items[0].ModifyDate);
        }

        [Fact]
        public void PortfolioWithoutFoldersListsNoFolders()
        {
            MemoryStream output = new MemoryStream();
            new PdfPortfolio().Save(output);
            // Assert.Empty also fails on null, so a portfolio without folders has to give an empty
            // Folders collection.
            Assert.Empty(new PdfPortfolio(new MemoryStream(output.ToArray())).Folders);
        }

        [Fact]
        public void LoadsViewportsAfterOtherEntryAndSavesReplacedViewport()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfCosArray viewports = new PdfCosArray();
            // A number goes first so the viewport dictionary is not the first array entry; Single
            // below then shows that loading skipped the number and still found the viewport.
            viewports.Add(new PdfCosNumber(0));
            viewports.Add(new PdfViewport { Name = "Plan" }.ViewportDictionary);
            document.Pages.Add().CosDictionary[PdfNames.VP] = viewports;
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal("Plan", loaded.Pages[0].Viewports.Single().Name);
            // Replacing a viewport by index on a loaded page must reach the saved /VP array.
            loaded.Pages[0].Viewports[0] = new PdfViewport { Name = "Map" };
            output = new MemoryStream();
            loaded.Save(output);
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal("Map", saved.Pages[0].Viewports.Single().Name);
        }

        [Fact]
        public void LoadedRectilinearMeasureKeepsItsNumberFormats()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            // X, Distance and Area are set but Y is not; after loading, the set formats must exist
            // and Y must stay null.
            PdfRectilinearMeasure measure = new PdfRectilinearMeasure { X = new PdfNumberFormatCollection(), Distance = new PdfNumberFormatCollection(), Area = new PdfNumberFormatCollection() };
            PdfCosArray viewports = new PdfCosArray();
            viewports.Add(new PdfViewport { Name = "Plan", Measure = measure }.ViewportDictionary);
            document.Pages.Add().CosDictionary[PdfNames.VP] = viewports;
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfRectilinearMeasure loaded = (PdfRectilinearMeasure)new PdfFixedDocument(new MemoryStream(output.ToArray())).Pages[0].Viewports.Single().Measure;
            Assert.NotNull(loaded.X);
            Assert.NotNull(loaded.Distance);
            Assert.Null(loaded.Y);
        }

        [Fact]
        public void WritesAttachmentMimeTypeEscapedOnce()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            PdfDocumentFileAttachment attachment = new PdfDocumentFileAttachment(Encoding.UTF8.GetBytes("<Invoice/>"), "factur-x.xml");
            attachment.MimeType = "text/xml";
            document.FileAttachments.Add(attachment);
            byte[] saved = Save(document, false);

            // The '/' in the name is written as #2F; escaping the '#' of that once more would give
            // #232F, which this check excludes, and reading back must decode it to "text/xml".
            Assert.Contains("/Subtype /text#2Fxml", Encoding.GetEncoding(28591).GetString(saved));
            Assert.Equal("text/xml", new PdfFile(new MemoryStream(saved)).ExtractFileAttachments()[0].MimeType);
        }

        /// <summary>
        /// A rich media configuration and an instance inserted at the front and the item after
        /// them removed: the saved annotation keeps the inserted ones.
        /// </summary>
        [Fact]
        public void RichMediaInsertAtFrontThenRemoveKeepsInsertedItems()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfRichMediaAnnotation annotation = new PdfRichMediaAnnotation();
            document.Pages.Add().Annotations.Add(annotation);
            PdfRichMediaConfigurationCollection configurations = annotation.RichMediaContent.Configurations;
            // After Add, Insert(0, video) and RemoveAt(1), only the video configuration is left,
            // since the default one added first has moved to index 1; the instances below go
            // through the same steps.
            configurations.Add(new PdfRichMediaConfiguration());
            configurations.Insert(0, new PdfRichMediaConfiguration { MediaType = PdfRichMediaType.Video });
            configurations.RemoveAt(1);
            configurations[0].Instances.Add(new PdfRichMediaInstance());
            configurations[0].Instances.Insert(0, new PdfRichMediaInstance { MediaType = PdfRichMediaType.Sound });
            configurations[0].Instances.RemoveAt(1);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(Save(document, false)));
            PdfRichMediaConfiguration configuration = ((PdfRichMediaAnnotation)saved.Pages[0].Annotations[0]).RichMediaContent.Configurations.Single();
            Assert.Equal(PdfRichMediaType.Video, configuration.MediaType);
            Assert.Equal(PdfRichMediaType.Sound, configuration.Instances.Single().MediaType);
        }

        /// <summary>
        /// A saved rich media activation that names a configuration reads it back when loaded.
        /// </summary>
        [Fact]
        public void LoadedRichMediaActivationReadsItsConfiguration()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfRichMediaAnnotation annotation = new PdfRichMediaAnnotation();
            document.Pages.Add().Annotations.Add(annotation);
            PdfRichMediaConfiguration video = new PdfRichMediaConfiguration { MediaType = PdfRichMediaType.Video };
            annotation.RichMediaContent.Configurations.Add(video);
            // The activation refers to the configuration object; after loading, that reference
            // must resolve to the configuration with the video media type.
            annotation.Settings.MediaActivation.Configuration = video;

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(Save(document, false)));
            PdfRichMediaAnnotation loaded = (PdfRichMediaAnnotation)saved.Pages[0].Annotations[0];
            Assert.Equal(PdfRichMediaType.Video, loaded.Settings.MediaActivation.Configuration.MediaType);
        }

        /// <summary>
        /// A page number destination made in code is shifted the way an inserted file shifts one.
        /// </summary>
        [Fact]
        public void NewPageNumberDestinationShiftsFromFirstPage()
        {
            Mivoza.Pdf.Destinations.PdfPageNumberDestination destination = new Mivoza.Pdf.Destinations.PdfPageNumberDestination();
            // A new destination starts at page number 0, so adding 2 gives 2.
            destination.PageNumber += 2;
            Assert.Equal(2, destination.PageNumber);
        }
    }
}
