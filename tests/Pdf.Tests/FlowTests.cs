using System;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Xunit;

namespace Pdf.Tests
{
    /// <summary>
    /// A flow document as 036's documentation and 046's workflow log build it: header and footer,
    /// a table with a header row, a spanning cell and borders, headings with a contents page and
    /// an image; Ghostscript reads the saved pages back.
    /// </summary>
    public class FlowTests
    {
        [Fact]
        public void SavesFlowDocumentWithTableHeadingsAndContents()
        {
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            PdfFlowDocument document = new PdfFlowDocument(new PdfFlowDocumentDefaults());
            PdfFlowDocumentHeader header = new PdfFlowDocumentHeader();
            header.Content.Add(new PdfFlowTextContent(new PdfFormattedContent("Workflow log")));
            document.HeadersFooters.MainHeader = header;
            PdfFlowDocumentFooter footer = new PdfFlowDocumentFooter();
            footer.Content.Add(new PdfFlowTextContent(new PdfFormattedContent("Confidential")));
            document.HeadersFooters.MainFooter = footer;

            PdfFlowHeadingContent heading = new PdfFlowHeadingContent(new PdfFormattedContent("Approvals"));
            heading.AutoNumber = true;
            document.AddContent(heading);

            PdfFlowTableContent table = new PdfFlowTableContent(2);
            table.Border = new PdfPen(new PdfRgbColor(0, 0, 0), 1);
            PdfFlowTableStringCell category = new PdfFlowTableStringCell("Invoice 4711");
            category.Font = font;
            category.Borders = new PdfFlowContentBorders(new PdfPen(new PdfRgbColor(0, 0, 0), 0.5));
            category.ColSpan = 2;
            table.HeaderRows.AddRowWithCells(category);
            for (int i = 1; i <= 3; i++)
            {
                table.Rows.AddRowWithCells("Step " + i, "approved");
            }
            document.AddContent(table);

            byte[] gif = Convert.FromBase64String("R0lGODlhBgAEAPABAAAAAP///yH5BAAAAAAALAAAAAAGAAQAAAIHhIMGyO1RAAA7");
            document.AddContent(new PdfFlowImageContent(PdfImage.Load(new MemoryStream(gif)), 60, 40));

            PdfFlowDocumentTOCSettings contents = new PdfFlowDocumentTOCSettings();
            contents.GenerateContentsPage = true;
            contents.ContentsTextFont = font;
            contents.ContentsEntryFiller = '.';
            document.GenerateTableOfContents(contents);
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFile saved = new PdfFile(new MemoryStream(output.ToArray()));
            Assert.Equal(2, saved.PageCount);
            string text = DocumentTests.GhostscriptText(output.ToArray());
            Assert.Contains("Workflow log", text);
            Assert.Contains("Confidential", text);
            Assert.Matches(@"1\. Approvals\.+2\|", text);
            Assert.Contains("Invoice 4711", text);
            Assert.Contains("Step 3", text);
        }

        /// <summary>
        /// A box lower than the first line takes no part of the content, which stays for the next box.
        /// </summary>
        [Fact]
        public void SplitByBoxLowerThanLineGivesNull()
        {
            PdfFormattedContent content = new PdfFormattedContent("Workflow log");
            Assert.Null(content.SplitByBox(300, 1));
            Assert.NotNull(content.SplitByBox(300, 100));
        }

        /// <summary>
        /// The part that SplitByBox returns reports the heights of the paragraphs its lines come from.
        /// </summary>
        [Fact]
        public void SplitPartGivesParagraphHeights()
        {
            PdfFormattedContent content = new PdfFormattedContent("Workflow log");
            PdfFormattedContent part = content.SplitByBox(300, 100);
            Assert.Equal(new[] { part.Height }, part.ParagraphHeights);
        }

        /// <summary>
        /// Joining the rest of a split paragraph keeps a word made of two styled blocks whole.
        /// </summary>
        [Fact]
        public void SplitWithParagraphUpdateKeepsStyledWordWhole()
        {
            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(new PdfFormattedParagraph(new PdfFormattedTextBlock("Workflow log wo"), new PdfFormattedTextBlock("rd", new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10))));
            content.SplitByBox(60, 12, true);
            Assert.Equal("log word ", content.Paragraphs[0].ToString());
        }

        /// <summary>
        /// An annotation taller than a page, in a table cell, is moved on once and then placed.
        /// </summary>
        [Fact]
        public void PlacesAnnotationTallerThanPageInTableCell()
        {
            PdfFlowDocument document = new PdfFlowDocument(new PdfFlowDocumentDefaults());
            PdfFlowTableContent table = new PdfFlowTableContent(1);
            PdfFlowTableCompositeCell cell = new PdfFlowTableCompositeCell();
            cell.Content.Add(new PdfFlowAnnotationContent(new Mivoza.Pdf.Annotations.PdfSquareAnnotation(), 100, 2000));
            table.Rows.Add().Cells.Add(cell);
            document.AddContent(table);
            MemoryStream output = new MemoryStream();
            document.Save(output);

            Assert.True(new PdfFile(new MemoryStream(output.ToArray())).PageCount >= 2);
        }

        /// <summary>
        /// A table with a column that shares the remaining width reports the whole width as its bounds.
        /// </summary>
        [Fact]
        public void TableBoundsIncludeColumnsSharingTheWidth()
        {
            PdfFlowDocumentDefaults defaults = new PdfFlowDocumentDefaults();
            PdfFlowDocument document = new PdfFlowDocument(defaults);
            PdfFlowTableContent table = new PdfFlowTableContent(new[] { new PdfFlowTableColumn(100), new PdfFlowTableColumn() });
            table.Rows.AddRowWithCells("Step 1", "approved");
            double width = 0;
            document.AfterContentDraw += (sender, e) => width = e.ContentBounds.Width;
            document.AddContent(table);

            PdfFlowPageDefaults page = defaults.PageDefaults;
            Assert.Equal(page.Width - page.Margins.Left - page.Margins.Right, width, 3);
        }
    }
}
