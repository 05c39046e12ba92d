using System.IO;
using System.Linq;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace AutoProfiler.Tests
{
    public class DiscoveryAndErrorTests
    {
        [Fact]
        public void WildcardListPicksMatchingFilesAndSkipsEmptyAndHiddenOnes()
        {
            using (var host = new AutoProfilerHost())
            {
                string inFolder = host.Folder("in");
                File.WriteAllText(Path.Combine(inFolder, "a.pdf"), "a");
                File.WriteAllText(Path.Combine(inFolder, "b.tif"), "b");
                File.WriteAllText(Path.Combine(inFolder, "c.txt"), "c");
                // A zero-byte file matches *.pdf but must be left in place.
                File.WriteAllText(Path.Combine(inFolder, "empty.pdf"), "");
                File.WriteAllText(Path.Combine(inFolder, ".hidden.pdf"), "h");
                // The file carries both the leading dot and the Hidden attribute; either way it
                // must not be picked up.
                File.SetAttributes(Path.Combine(inFolder, ".hidden.pdf"), FileAttributes.Hidden);
                // The pattern field takes a semicolon-separated wildcard list, and the space after
                // the semicolon is tolerated.
                var ap = host.Profile("wildcards", "*.pdf; *.tif", "<object type=\"Scan\" doc.filename=\"@@Filename@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;

                host.RunCycle(ap);

                // Each import is named after its source's base name: a.pdf gives a.dvImport. c.txt
                // matches neither wildcard.
                var imported = Directory.GetFiles(Path.Combine(host.Root, "out"), "*.dvImport").Select(Path.GetFileName).OrderBy(n => n);
                Assert.Equal(new[] { "a.dvImport", "b.dvImport" }, imported);
                Assert.True(File.Exists(Path.Combine(inFolder, "c.txt")));
                Assert.True(File.Exists(Path.Combine(inFolder, "empty.pdf")));
                Assert.True(File.Exists(Path.Combine(inFolder, ".hidden.pdf")));
            }
        }

        [Fact]
        public void FileThatCannotBeParsedGoesToTheErrorFolder()
        {
            using (var host = new AutoProfilerHost())
            {
                // The <no> element is never closed, so the XML parser must fail.
                File.WriteAllText(Path.Combine(host.Folder("in"), "broken.xml"), "<order><no>1</order>");
                var ap = host.Profile("xml", "*.xml", "<object type=\"Order\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.XmlContentParser;
                ap.DocContentParserSettings = new XmlParserSettings();

                host.RunCycle(ap);

                // The file is moved, not copied: it is in error and no longer in in.
                Assert.True(File.Exists(Path.Combine(host.Root, "error", "broken.xml")));
                Assert.False(File.Exists(Path.Combine(host.Root, "in", "broken.xml")));
                Assert.Empty(Directory.GetFiles(Path.Combine(host.Root, "out"), "*.dvImport"));
            }
        }

        [Fact]
        public void DocumentWithoutMatchingTemplateIsBackedUp()
        {
            using (var host = new AutoProfilerHost())
            {
                File.WriteAllText(Path.Combine(host.Folder("in"), "ORD_17_2024.pdf"), "%PDF-1.4 test");
                var ap = host.Profile("conditions", @"^(?<KIND>[A-Z]+)_(?<NO>\d+)_(?<YEAR>\d{4})\.pdf$", "<object type=\"Invoice\" />");
                // The file name yields KIND = ORD, so the only template's condition fails. With no
                // template, the file goes to the error folder and no import is written.
                ap.Templates[0].Condition = "@@KIND@@ == 'INV'";
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;

                host.RunCycle(ap);

                Assert.True(File.Exists(Path.Combine(host.Root, "error", "ORD_17_2024.pdf")));
                Assert.Empty(Directory.GetFiles(Path.Combine(host.Root, "out"), "*.dvImport"));
            }
        }
    }
}
