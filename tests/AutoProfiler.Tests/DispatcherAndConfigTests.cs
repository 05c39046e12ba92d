using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.AutoProfiler.Logic.Dispatcher;
using cyravik.Contract.Configuration.AutoProfiler;
using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;
using Xunit;

namespace AutoProfiler.Tests
{
    public class DispatcherAndConfigTests
    {
        /// <summary>
        /// Flattens each Patient-CK object into one &lt;fields&gt; element: patientid from
        /// Patientennummer, plus one child per attribute of the nested Patient-Dokument, named
        /// after that attribute (doc.filename, TEMPLATE, TITEL).
        /// </summary>
        private const string DocumentFieldsXslt =
            "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
            + "<xsl:template match=\"import/data\"><fields><xsl:for-each select=\"object[@type='Patient-CK']\">"
            + "<patientid><xsl:value-of select=\"@Patientennummer\" /></patientid>"
            + "<xsl:for-each select=\"object[@type='Patient-Dokument']/@*\"><xsl:element name=\"{name()}\"><xsl:value-of select=\".\" /></xsl:element></xsl:for-each>"
            + "</xsl:for-each></fields></xsl:template></xsl:stylesheet>";

        [Fact]
        public void ZenraliaDispatcherTurnsADvImportOrderIntoTheImport()
        {
            // Mapping BRIEF with FolderLevel1 gives the nesting BRIEF-Akte, then a Briefe folder,
            // then a BRIEF-Dokument.
            XElement folder = RunZenraliaDispatcher(new CKImportMapping { TemplateId = 12, DocType = "BRIEF", FolderLevel1 = "Briefe", Activated = true });
            Assert.Equal("BRIEF-Akte", (string)folder.Attribute("type"));
            XElement subFolder = folder.Element("object");
            Assert.Equal("Briefe", (string)subFolder.Attribute("obj.Name"));
            XElement document = subFolder.Element("object");
            Assert.Equal("BRIEF-Dokument", (string)document.Attribute("type"));
            // The document name comes from the order's TITEL attribute.
            Assert.Equal("Arztbrief", (string)document.Attribute("obj.Name"));
        }

        [Fact]
        public void ConfigFileIsStoredEncryptedAndReadBackWithParserSettings()
        {
            using (var host = new AutoProfilerHost())
            {
                var ap = host.Profile("csv", "*.csv", "<object type=\"Row\" />");
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.CsvContentParser;
                ap.DocContentParserSettings = new CsvParserSettings { DelimiterChar = ",", FirstLineContainsHeaders = true, FileEncoding = CsvFileEncoding.Win1252 };
                var cfg = new AutoProfilerConfiguration
                {
                    Activated = true,
                    UserName = "importer",
                    ConfigurationValues = new List<AutoProfilerConfigurationValue> { new AutoProfilerConfigurationValue { CfgKey = "BASE", CfgValue = host.Root } },
                    AutoProfilers = new List<AutoProfilerSettings> { ap }
                };
                var helper = new ConfigurationHelper();

                helper.WriteAutoProfilerConfiguration(host.ConfigFile, cfg);
                // The second write finds an existing file, which is what produces the backup
                // checked below. That backup must still hold the first user name.
                cfg.UserName = "changed";
                helper.WriteAutoProfilerConfiguration(host.ConfigFile, cfg);

                string stored = File.ReadAllText(host.ConfigFile);
                // Neither the user name nor the parser-settings type name appears in the stored
                // text, so the file is not plain serialized data.
                Assert.DoesNotContain("importer", stored);
                Assert.DoesNotContain("CsvParserSettings", stored);

                AutoProfilerConfiguration read = helper.ReadAutoProfilerConfigurationFromFile(host.ConfigFile);
                Assert.Equal("changed", read.UserName);
                Assert.Equal(AutoProfilerSettings.DocContentParsers.CsvContentParser, read.AutoProfilers[0].DocContentParser);
                // The concrete parser-settings type survives the round trip even though its name
                // is not readable in the file.
                var csv = Assert.IsType<CsvParserSettings>(read.AutoProfilers[0].DocContentParserSettings);
                Assert.Equal(",", csv.DelimiterChar);
                Assert.Equal(CsvFileEncoding.Win1252, csv.FileEncoding);

                // The earlier version was kept in config/bak/<timestamp>/.
                string backup = Directory.GetFiles(Path.Combine(host.Root, "config", "bak"), "test.cfg", SearchOption.AllDirectories).Single();
                Assert.Equal("importer", helper.ReadAutoProfilerConfigurationFromFile(backup).UserName);
            }
        }

        /// <summary>A standard document whose mapping sets no folder level is written into the doc-type folder itself.</summary>
        [Fact]
        public void ZenraliaDispatcherWritesADocumentWithoutFolderLevels()
        {
            XElement folder = RunZenraliaDispatcher(new CKImportMapping { TemplateId = 12, DocType = "BRIEF", Activated = true });
            Assert.Equal("BRIEF-Akte", (string)folder.Attribute("type"));
            // Single proves no folder-level object sits between the doc-type folder and the
            // document.
            XElement document = Assert.Single(folder.Elements("object"));
            Assert.Equal("BRIEF-Dokument", (string)document.Attribute("type"));
            Assert.Equal("Arztbrief", (string)document.Attribute("obj.Name"));
        }

        /// <summary>
        /// One auto-profiler cycle of a dvImport order (a letter of template 12) through the zenralia
        /// dispatcher with the given mapping; returns the written import's top folder.
        /// </summary>
        private static XElement RunZenraliaDispatcher(CKImportMapping mapping)
        {
            using (var host = new AutoProfilerHost())
            {
                // The plug-in reads its settings beside its DLL in Dispatchers/; the transfer path is
                // the parent of the profile's target folder.
                var plugin = Dispatchers.DispatcherPlugins.Single(d => d.GetType().Assembly.GetName().Name == "dratelor.zenralia.AutoProfilerDispatcher");
                string settingsFile = Path.Combine(Path.GetDirectoryName(plugin.GetType().Assembly.Location), "dratelor.zenralia.settings.xml");
                // The transfer path is host.Root, the parent of the target folder, so the import
                // lands where host.DvImport() reads it.
                var system = new CKSystemSettings { DratelorSystemId = 1, TransferPath = host.Root, DefaultMappings = new List<CKImportMapping> { mapping } };
                // Each call overwrites the plug-in's settings file, so the run uses only the
                // mapping passed in here.
                new SettingsHelper(settingsFile).SaveSettings(new CKSettings { SystemSettings = new List<CKSystemSettings> { system } });

                string inFolder = host.Folder("in");
                File.WriteAllText(Path.Combine(inFolder, "letter.pdf"), "%PDF-1.4 letter");
                // TEMPLATE="12" must equal the mapping's TemplateId; otherwise no mapping applies.
                File.WriteAllText(Path.Combine(inFolder, "order.dvImport"),
                    "<import><data><object type=\"Patient-CK\" Patientennummer=\"0\">"
                    + "<object type=\"Patient-Dokument\" doc.filename=\"letter.pdf\" TEMPLATE=\"12\" TITEL=\"Arztbrief\" /></object></data></import>");

                // The template only names the dispatcher. The plug-in, not template XML, builds
                // the import.
                var ap = host.Profile("zenralia dvImport", "*.dvImport", "<dispatcher name=\"dratelor.zenralia.AutoProfilerDispatcher\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.XmlContentParser;
                ap.DocContentParserSettings = new XmlParserSettings { XsltPreparation = DocumentFieldsXslt };

                host.RunCycle(ap);

                // The order file has to be consumed by the cycle.
                Assert.False(File.Exists(Path.Combine(inFolder, "order.dvImport")));
                return XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
            }
        }
    }
}
