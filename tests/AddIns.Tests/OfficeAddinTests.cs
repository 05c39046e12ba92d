using System.IO;
using System.Linq;
using System.Text;
using AddinExpress.MSO;
using OfficeHostExample;
using Xunit;
using AddinModule = cyravik.Client.OfficeAddin.AddinModule;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace AddIns.Tests
{
    /// <summary>The Office add-in (047) loaded into the stand-in Word and Excel as the example does.</summary>
    [Collection("Office host")]
    public class OfficeAddinTests
    {
        private readonly HostFixture _host;
        private readonly string _inbox;

        public OfficeAddinTests(HostFixture host)
        {
            _host = host;
            // Each test starts from an empty inbox, so the InboxFiles assertions see only what
            // that test wrote.
            _inbox = host.EmptyInbox();
        }

        /// <summary>
        /// Connection comes before startup completion, the order an Office host follows; the ribbon
        /// is read from the module afterwards.
        /// </summary>
        private static AddinModule Load(object application)
        {
            var module = new AddinModule();
            module.OnConnection(application);
            module.OnStartupComplete();
            return module;
        }

        /// <summary>
        /// First throws when no control on that ribbon carries the caption, so a renamed button
        /// fails the test here.
        /// </summary>
        private static void Click(AddinModule module, ADXRibbons ribbon, string caption, object context)
        {
            OfficeHost.Click(module, OfficeHost.Ribbon(module, ribbon).First(c => c.Caption == caption), context);
        }

        /// <summary>
        /// Sorted by name so array comparisons do not depend on the order the file system lists
        /// files.
        /// </summary>
        private string[] InboxFiles => Directory.GetFiles(_inbox).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void SaveAsksANameForANeverSavedWordDocumentAndWritesItIntoTheInbox()
        {
            var word = new Word.ApplicationClass();
            word.Documents.Add().Content = Encoding.UTF8.GetBytes("minutes");
            var module = Load(word);

            using (var user = new User())
            {
                Click(module, ADXRibbons.adxrWord2007, "Save", word);
                // A never-saved document proposes its name without an extension; the extension
                // appears only on the written file.
                Assert.Equal(new[] { "Document1" }, user.ProposedNames);
            }

            Assert.Equal(new[] { "Document1.docx" }, InboxFiles);
            Assert.Equal("minutes", File.ReadAllText(Path.Combine(_inbox, "Document1.docx")));
            // After saving, the open document carries the inbox path instead of its default name.
            Assert.Equal(Path.Combine(_inbox, "Document1.docx"), word.ActiveDocument.FullName);
        }

        [Fact]
        public void SaveAsWritesTheExcelWorkbookIntoTheInboxUnderItsName()
        {
            var excel = new Excel.ApplicationClass();
            excel.Workbooks.Open(_host.TempFile("Budget.xlsx", "figures"));
            var module = Load(excel);

            using (var user = new User())
            {
                Click(module, ADXRibbons.adxrExcel2007, "Save as", excel);
                Assert.Equal(new[] { "Budget" }, user.ProposedNames);
            }

            Assert.Equal(new[] { "Budget.xlsx" }, InboxFiles);
            Assert.Equal("figures", File.ReadAllText(Path.Combine(_inbox, "Budget.xlsx")));
        }

        [Fact]
        public void SaveAsKeepsTheLegacyExcelFormat()
        {
            var excel = new Excel.ApplicationClass();
            excel.Workbooks.Open(_host.TempFile("Old figures.xls", "biff"));
            var module = Load(excel);

            using (new User())
                Click(module, ADXRibbons.adxrExcel2007, "Save as", excel);

            Assert.Equal(new[] { "Old figures.xls" }, InboxFiles);
            // The workbook keeps the xlExcel8 format rather than being converted, matching the
            // .xls name kept on disk.
            Assert.Equal(Excel.XlFileFormat.xlExcel8, excel.ActiveWorkbook.FileFormat);
        }

        [Fact]
        public void SaveOfADocumentInTheInboxSavesItInPlace()
        {
            var path = Path.Combine(_inbox, "Letter.docx");
            File.WriteAllText(path, "draft");
            var word = new Word.ApplicationClass();
            word.Documents.Open(path).Content = Encoding.UTF8.GetBytes("final");
            var module = Load(word);

            using (var user = new User())
            {
                Click(module, ADXRibbons.adxrWord2007, "Save", word);
                // No name is asked for because the document already lives in the inbox.
                Assert.Empty(user.ProposedNames);
            }

            Assert.Equal(new[] { "Letter.docx" }, InboxFiles);
            Assert.Equal("final", File.ReadAllText(path));
        }

        [Fact]
        public void SaveOfAWriteLockedDocumentInTheInboxIsRefused()
        {
            var path = Path.Combine(_inbox, "Contract.docx");
            File.WriteAllText(path, "signed");
            File.SetAttributes(path, FileAttributes.ReadOnly);
            var word = new Word.ApplicationClass();
            word.Documents.Open(path).Content = Encoding.UTF8.GetBytes("changed");
            var module = Load(word);

            using (var user = new User())
            {
                Click(module, ADXRibbons.adxrWord2007, "Save", word);
                // The refusal shows exactly one message box, recorded as the current branding
                // profile's product name.
                Assert.Equal(new[] { cyravik.Branding.BrandManager.CurrentProfile.ProductName }, user.MessageBoxes);
                Assert.Empty(user.ProposedNames);
            }

            Assert.Equal(new[] { "Contract.docx" }, InboxFiles);
            // The read-only file keeps its original content.
            Assert.Equal("signed", File.ReadAllText(path));
        }

        [Fact]
        public void CancellingTheNameDialogSavesNothing()
        {
            var word = new Word.ApplicationClass();
            word.Documents.Add();
            var module = Load(word);

            using (new User(accept: false))
                Click(module, ADXRibbons.adxrWord2007, "Save", word);

            Assert.Empty(InboxFiles);
            // A cancelled dialog leaves the document unsaved under its default name.
            Assert.Equal("Document1", word.ActiveDocument.FullName);
        }
    }
}
