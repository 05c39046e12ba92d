using System;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using cyravik.DocumentServices.Extractors;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using S = DocumentFormat.OpenXml.Spreadsheet;
using W = DocumentFormat.OpenXml.Wordprocessing;

/// <summary>
/// xUnit builds a new instance for every test, so each test gets its own temporary folder, and
/// Dispose removes it.
/// </summary>
public class ExtractorTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "ds_extract_" + Guid.NewGuid().ToString("N"));

    public ExtractorTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The host hands a version's file to the plug-in through the IExtractor contract.
    /// </summary>
    private static string Extract(string file)
    {
        IExtractor.IExtractor extractor = new MSOfficeExtractor();
        // The extension must be listed by the extractor in upper case and without the dot, so
        // "letter.docx" must appear as "DOCX".
        Assert.Contains(Path.GetExtension(file).TrimStart('.').ToUpper(), extractor.FileExtensions);
        extractor.SourceFileName = file;
        return extractor.GetContent();
    }

    [Fact]
    public void ExtractsTheTextOfADocxXlsxAndPptx()
    {
        string docx = Path.Combine(_dir, "letter.docx");
        using (var doc = WordprocessingDocument.Create(docx, WordprocessingDocumentType.Document))
        {
            // Part of the text sits in a table cell, so that text beyond the plain paragraphs is
            // checked as well.
            doc.AddMainDocumentPart().Document = new W.Document(new W.Body(
                new W.Paragraph(new W.Run(new W.Text("Invoice 4711 from ACME"))),
                new W.Table(new W.TableRow(new W.TableCell(new W.Paragraph(new W.Run(new W.Text("Total 19.99"))))))));
        }

        string xlsx = Path.Combine(_dir, "sheet.xlsx");
        using (var doc = SpreadsheetDocument.Create(xlsx, SpreadsheetDocumentType.Workbook))
        {
            var wb = doc.AddWorkbookPart();
            wb.Workbook = new S.Workbook();
            var ws = wb.AddNewPart<WorksheetPart>();
            ws.Worksheet = new S.Worksheet(new S.SheetData(new S.Row(
                new S.Cell { CellReference = "A1", DataType = S.CellValues.InlineString, InlineString = new S.InlineString(new S.Text("Customer Zephyr")) },
                new S.Cell { CellReference = "B1", CellValue = new S.CellValue("42") })));
            // Without this Sheets entry linked to the part's id, the workbook does not reference
            // the worksheet.
            wb.Workbook.AppendChild(new S.Sheets(new S.Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "Data" }));
        }

        string pptx = Path.Combine(_dir, "slides.pptx");
        CreatePresentation(pptx, "Quarterly report Borealis");

        string docxText = Extract(docx);
        Assert.Contains("Invoice 4711 from ACME", docxText);
        Assert.Contains("Total 19.99", docxText);
        string xlsxText = Extract(xlsx);
        Assert.Contains("Customer Zephyr", xlsxText);
        Assert.Contains("42", xlsxText);
        Assert.Contains("Quarterly report Borealis", Extract(pptx));
    }

    [Fact]
    public void AMissingSourceFileIsReportedAsNotFound()
    {
        // The name keeps the .docx extension, so the check in Extract passes and the error comes
        // from reading the missing file.
        Assert.Throws<FileNotFoundException>(() => Extract(Path.Combine(_dir, "gone.docx")));
    }

    /// <summary>
    /// A presentation with one slide holding a text box (no master: the extractor reads slides only).
    /// </summary>
    private static void CreatePresentation(string file, string text)
    {
        using (var doc = PresentationDocument.Create(file, PresentationDocumentType.Presentation))
        {
            var pres = doc.AddPresentationPart();
            pres.Presentation = new P.Presentation();
            var slide = pres.AddNewPart<SlidePart>();
            // A shape tree starts with its own group properties before any shape.
            slide.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(
                new P.NonVisualGroupShapeProperties(new P.NonVisualDrawingProperties { Id = 1, Name = "" },
                    new P.NonVisualGroupShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                new P.GroupShapeProperties(),
                new P.Shape(new P.NonVisualShapeProperties(new P.NonVisualDrawingProperties { Id = 2, Name = "Title" },
                        new P.NonVisualShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                    new P.ShapeProperties(),
                    new P.TextBody(new A.BodyProperties(), new A.Paragraph(new A.Run(new A.Text(text))))))));
            // Slide ids in PresentationML start at 256. Without this list entry the slide part is
            // not part of the presentation.
            pres.Presentation.SlideIdList = new P.SlideIdList(new P.SlideId { Id = 256U, RelationshipId = pres.GetIdOfPart(slide) });
        }
    }
}
