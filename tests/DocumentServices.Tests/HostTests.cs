using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using cyravik.AdminContract.Common;
using cyravik.Data.Dal;
using cyravik.DocumentServices;
using DocumentFormat.OpenXml.Packaging;
using NHibernate;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

/// <summary>
/// The host behind its licence check: what StartServer does once the check has passed (load the
/// extractors from Extractors/, work the queue), against the server's schema in PostgreSQL.
/// </summary>
public class HostTests : IClassFixture<DatabaseFixture>, IDisposable
{
    private readonly DatabaseFixture _db;
    /// <summary>
    /// The file store is per instance, and so per test. The database is shared through the fixture.
    /// </summary>
    private readonly string _store = Path.Combine(Path.GetTempPath(), "ds_store_" + Guid.NewGuid().ToString("N"));

    public HostTests(DatabaseFixture db)
    {
        _db = db;
        Directory.CreateDirectory(Path.Combine(_store, "docs"));
        // What Main leaves before the licence check: the program settings from the product
        // configuration (here naming the test database). The test runner has no entry assembly,
        // beside which clsSettings would look for that configuration, so they are set directly.
        var settings = (clsSettings)FormatterServices.GetUninitializedObject(typeof(clsSettings));
        SetSetting(settings, "SelectedDatabaseEngine", dvDatabaseEngine.PostgreSQL);
        SetSetting(settings, "ConnectionString", db.ConnectionString);
        // The settings live in a static field of Program. Every test instance sets them again,
        // pointing them at the fixture's database.
        typeof(DocumentServicesHost).Assembly.GetType("cyravik.DocumentServices.Program")
            .GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, settings);
    }

    private static void SetSetting(clsSettings settings, string name, object value)
    {
        typeof(clsSettings).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, value);
    }

    public void Dispose()
    {
        Directory.Delete(_store, true);
    }

    [Fact]
    public void TheHostWritesTheFullTextOfAQueuedDocxBack()
    {
        using (var doc = WordprocessingDocument.Create(Path.Combine(_store, "docs", "upload.docx"), DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Delivery note Quasar 815")))));

        int versionId = QueueVersion("upload.docx");

        var host = new DocumentServicesHost();
        host.LoadExtractors();
        // ProcessQueue returns how many queued versions it handled in this run.
        Assert.Equal(1, host.ProcessQueue());

        using (ISession s = _db.SessionFactory.OpenSession())
        {
            Versions v = s.Get<Versions>(versionId);
            // After a successful extraction the version moves on to the property-writer state and
            // so leaves the queue.
            Assert.Equal(DocumentServicesHost.NeedsIndexingPropertyWriter, v.Needsindexing);
            // The full text is named after the version id and written into the version's folder:
            // version 12 gives "12_ft.txt".
            Assert.Equal(versionId + "_ft.txt", v.Fulltextfilename);
            Assert.Contains("Delivery note Quasar 815", File.ReadAllText(Path.Combine(_store, "docs", v.Fulltextfilename)));
            Assert.Equal(32, v.Fulltextfilehash.Length);
        }
        // The queue is empty afterwards.
        Assert.Equal(0, host.ProcessQueue());
    }

    [Fact]
    public void TheHostOcrsAQueuedScannedPdfAndWritesThumbnailAndPreviewBack()
    {
        ToolCallerTests.ScannedPdf(Path.Combine(_store, "docs", "scan.pdf"), "Delivery note Quasar 815");
        int versionId = QueueVersion("scan.pdf");

        var host = new DocumentServicesHost();
        host.LoadExtractors();
        Assert.Equal(1, host.ProcessQueue());

        using (ISession s = _db.SessionFactory.OpenSession())
        {
            Versions v = s.Get<Versions>(versionId);
            Assert.Contains("Quasar", File.ReadAllText(Path.Combine(_store, "docs", v.Fulltextfilename)));
            Assert.True(File.Exists(Path.Combine(_store, "docs", v.Previewfilename)));
            // The thumbnail is stored per object, keyed by the version's object id, and must begin
            // with the PNG signature.
            byte[] thumbnail = s.Get<ObjectsThumbnail>(v.Object).Thumbnailpreview;
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, thumbnail.Take(4));
        }
    }

    [Fact]
    public void AVersionWhoseFileIsGoneIsMarkedAsErrorAndLeavesTheQueue()
    {
        // No file is written, so the version points at a path that does not exist.
        int versionId = QueueVersion("gone.docx");

        var host = new DocumentServicesHost();
        host.LoadExtractors();
        // The failed version still counts as handled.
        Assert.Equal(1, host.ProcessQueue());

        using (ISession s = _db.SessionFactory.OpenSession())
            Assert.Equal(DocumentServicesHost.NeedsIndexingError, s.Get<Versions>(versionId).Needsindexing);
        Assert.Equal(0, host.ProcessQueue());
    }

    /// <summary>
    /// An uploaded document of the file store, its version queued for the document services.
    /// </summary>
    private int QueueVersion(string fileName)
    {
        using (ISession s = _db.SessionFactory.OpenSession())
        using (ITransaction tx = s.BeginTransaction())
        {
            var type = new Objecttypes { Name = "Document", Typeidentifier = "D" };
            s.Save(type);
            var o = new Objects { Name = fileName, Objecttype = type.Objecttypeid, Systemreference = 1, Datecreated = DateTime.Now, Usercreated = 1, Createdusername = "tester" };
            s.Save(o);
            // Storedindb false makes the host read the file from Server/Path/Filename, here
            // _store/docs/fileName. NeedsIndexingImmediate puts the version on the queue.
            var v = new Versions { Object = o.Objectid, Storedindb = false, Server = _store, Path = "docs", Filename = fileName, Fileextension = Path.GetExtension(fileName).TrimStart('.'), Datecreated = DateTime.Now, Usercreated = 1, Needsindexing = DocumentServicesHost.NeedsIndexingImmediate };
            s.Save(v);
            tx.Commit();
            return v.Versionid;
        }
    }

    [Fact]
    public void MainStopsAtTheLicenceCheckWithItsMessage()
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cyravik.DocumentServices.exe");
        var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" /I")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardInput = true
        };
        using (var p = System.Diagnostics.Process.Start(psi))
        {
            // Output is read to the end before WaitForExit, so a full output pipe cannot block the
            // child while the test waits on it.
            string output = p.StandardOutput.ReadToEnd();
            // 60 seconds bounds a process that never exits.
            Assert.True(p.WaitForExit(60000));
            Assert.Contains("Invalid product license. Details: License folder", output);
            Assert.DoesNotContain("Server started", output);
        }
    }

    /// <summary>
    /// A text PDF of two pages, each page with its own line.
    /// </summary>
    private void TextPdf(string fileName, string page1, string page2)
    {
        var doc = new Mivoza.Pdf.PdfFixedDocument();
        var font = new Mivoza.Pdf.Graphics.PdfStandardFont(Mivoza.Pdf.Graphics.PdfStandardFontFace.Helvetica, 18);
        var brush = new Mivoza.Pdf.Graphics.PdfBrush(new Mivoza.Pdf.Graphics.PdfRgbColor(0, 0, 0));
        // Each line is drawn on its own page, 72 points in from the left and top.
        doc.Pages.Add().Graphics.DrawString(page1, font, brush, 72, 72);
        doc.Pages.Add().Graphics.DrawString(page2, font, brush, 72, 72);
        using (var fs = File.Create(Path.Combine(_store, "docs", fileName)))
            doc.Save(fs);
    }

    [Fact]
    public void TheHostWritesTheTextOfEveryPageOfAQueuedTextPdf()
    {
        TextPdf("text.pdf", "Delivery note Quasar 815", "Invoice Zephyr 4711");
        int versionId = QueueVersion("text.pdf");

        var host = new DocumentServicesHost();
        host.LoadExtractors();
        Assert.Equal(1, host.ProcessQueue());

        using (ISession s = _db.SessionFactory.OpenSession())
        {
            string fullText = File.ReadAllText(Path.Combine(_store, "docs", s.Get<Versions>(versionId).Fulltextfilename));
            Assert.Contains("Quasar 815", fullText);
            // Text from the second page must be present too, not only the first page's.
            Assert.Contains("Zephyr 4711", fullText);
        }
    }

    [Fact]
    public void ANewHostStillReadsPdfsAfterAnEarlierOneWasStopped()
    {
        TextPdf("before.pdf", "Delivery note Quasar 815", "Page two");
        QueueVersion("before.pdf");
        var stopped = new DocumentServicesHost();
        stopped.LoadExtractors();
        Assert.Equal(1, stopped.ProcessQueue());
        // The first host is stopped only after it has processed a PDF. The next host must still be
        // able to read PDFs.
        stopped.StopServer();

        TextPdf("after.pdf", "Invoice Zephyr 4711", "Page two");
        int versionId = QueueVersion("after.pdf");
        var host = new DocumentServicesHost();
        host.LoadExtractors();
        var run = System.Threading.Tasks.Task.Run(() => host.ProcessQueue());
        // A text PDF takes seconds; the bound only ends a run that would otherwise never return.
        Assert.True(run.Wait(TimeSpan.FromMinutes(5)), "the OCR run of the new host never returned");
        Assert.Equal(1, run.Result);

        using (ISession s = _db.SessionFactory.OpenSession())
            Assert.Contains("Zephyr 4711", File.ReadAllText(Path.Combine(_store, "docs", s.Get<Versions>(versionId).Fulltextfilename)));
    }
}
