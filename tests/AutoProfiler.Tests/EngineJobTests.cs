/*
 * Each test runs one real engine cycle through AutoProfilerHost and checks what the cycle wrote.
 * The steps are: create a host, which sets the static base settings and loads the dispatcher
 * plug-ins; write the source file or files into "in"; build a profile from a file pattern and an
 * import template; set its mode, parser, scripts or templates; call RunCycle; then parse the
 * single .dvImport and read attributes of its data/object elements. Template placeholders of the
 * form @@NAME@@ are filled from the fields the profile's parser produces. Because the host changes
 * static settings, the assembly-wide DisableTestParallelization in the host's file keeps these
 * tests from overlapping.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace AutoProfiler.Tests
{
    public class EngineJobTests
    {
        [Fact]
        public void FileNameProfileTurnsPdfIntoDvImportWithFields()
        {
            // The host makes a fresh temporary root for each test, and Dispose deletes it together
            // with the in, out, error and log folders.
            using (var host = new AutoProfilerHost())
            {
                // Only the file name matters in ParseFilename mode, so any content will do as long
                // as the file exists in the source folder.
                File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                // The named groups become fields, so INV_4711_2024.pdf gives INVOICENO=4711 and
                // YEAR=2024. @@Filename@@ is filled with the source file's name.
                var ap = host.Profile("invoices", @"^INV_(?<INVOICENO>\d+)_(?<YEAR>\d{4})\.pdf$",
                    "<object type=\"Invoice\" InvoiceNo=\"@@INVOICENO@@\" Year=\"@@YEAR@@\" doc.filename=\"@@Filename@@\" />");
                // Profile leaves the mode, parser and scripts unset, so each test sets them after
                // the call.
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;

                // RunCycle writes the profile to test.cfg and reads it back, so the profile passes
                // through the same serialisation and ##KEY## replacement that a real configuration
                // file does.
                host.RunCycle(ap);

                // DvImport also asserts that the target folder holds exactly one .dvImport file.
                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("4711", (string)obj.Attribute("InvoiceNo"));
                Assert.Equal("2024", (string)obj.Attribute("Year"));
                Assert.Equal("INV_4711_2024.pdf", (string)obj.Attribute("doc.filename"));
                // Besides the import, the document file itself has to end up in the target folder
                // and be gone from the source folder.
                Assert.True(File.Exists(Path.Combine(host.Root, "out", "INV_4711_2024.pdf")));
                Assert.False(File.Exists(Path.Combine(host.Root, "in", "INV_4711_2024.pdf")));
            }
        }

        [Fact]
        public void CsvProfileMakesOneDocumentPerRow()
        {
            using (var host = new AutoProfilerHost())
            {
                // The second data row quotes a value that contains the delimiter, which checks
                // that quoted fields are not split at the semicolon inside them.
                File.WriteAllText(Path.Combine(host.Folder("in"), "orders.csv"), "NO;CUSTOMER\n17;Acme\n18;\"Smith; Jones\"\n");
                // FilePattern takes a wildcard here, where the file-name profiles use a regular
                // expression.
                var ap = host.Profile("csv", "*.csv", "<object type=\"Order\" No=\"@@NO@@\" Customer=\"@@CUSTOMER@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.CsvContentParser;
                // With FirstLineContainsHeaders set, NO and CUSTOMER become the field names and
                // the header row yields no document.
                ap.DocContentParserSettings = new CsvParserSettings { DelimiterChar = ";", FirstLineContainsHeaders = true, FileEncoding = CsvFileEncoding.UTF8 };

                host.RunCycle(ap);

                var rows = XDocument.Parse(host.DvImport()).Root.Element("data").Elements("object").ToList();
                // Two data rows give two objects, in file order.
                Assert.Equal(new[] { "17", "18" }, rows.Select(r => (string)r.Attribute("No")));
                // The surrounding quotes are removed, while the semicolon inside them is kept.
                Assert.Equal("Smith; Jones", (string)rows[1].Attribute("Customer"));
            }
        }

        [Fact]
        public void XmlProfilePreparesTheFileWithXslt()
        {
            using (var host = new AutoProfilerHost())
            {
                // The &amp; entity is decoded when the file is read, so the field holds "Acme &
                // Co".
                File.WriteAllText(Path.Combine(host.Folder("in"), "order.xml"), "<order><head><no>A-17</no><customer>Acme &amp; Co</customer></head></order>");
                // The stylesheet writes lower-case elements (orderno, customer, source), and the
                // template reads them as ORDERNO, CUSTOMER and SOURCE, so the fields are reached
                // under upper-case names.
                var ap = host.Profile("xml", "*.xml", "<object type=\"Order\" No=\"@@ORDERNO@@\" Customer=\"@@CUSTOMER@@\" File=\"@@SOURCE@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.XmlContentParser;
                // The stylesheet declares a doc.Filename parameter, and the engine supplies it.
                // The File assertion expects "order.xml", which shows the parameter holds the
                // source file's name.
                ap.DocContentParserSettings = new XmlParserSettings
                {
                    XsltPreparation = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
                        + "<xsl:param name=\"doc.Filename\" /><xsl:template match=\"/order/head\"><fields>"
                        + "<orderno><xsl:value-of select=\"no\" /></orderno><customer><xsl:value-of select=\"customer\" /></customer>"
                        + "<source><xsl:value-of select=\"$doc.Filename\" /></source></fields></xsl:template></xsl:stylesheet>"
                };

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("A-17", (string)obj.Attribute("No"));
                Assert.Equal("Acme & Co", (string)obj.Attribute("Customer"));
                Assert.Equal("order.xml", (string)obj.Attribute("File"));
            }
        }

        [Fact]
        public void XRechnungProfileReadsTheInvoiceFields()
        {
            using (var host = new AutoProfilerHost())
            {
                // The invoice is plain CII XML with no stylesheet; the XRechnung parser finds the
                // fields by itself.
                File.WriteAllText(Path.Combine(host.Folder("in"), "invoice.xml"),
                    "<rsm:CrossIndustryInvoice xmlns:rsm=\"urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100\" xmlns:ram=\"urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100\" xmlns:udt=\"urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100\">"
                    + "<rsm:ExchangedDocument><ram:ID>RE-2024-815</ram:ID><ram:TypeCode>380</ram:TypeCode><ram:IssueDateTime><udt:DateTimeString format=\"102\">20241203</udt:DateTimeString></ram:IssueDateTime></rsm:ExchangedDocument>"
                    + "<rsm:SupplyChainTradeTransaction><ram:ApplicableHeaderTradeAgreement><ram:BuyerReference>04011000-12345-34</ram:BuyerReference>"
                    + "<ram:SellerTradeParty><ram:Name>Lieferant GmbH</ram:Name><ram:PostalTradeAddress><ram:CityName>Berlin</ram:CityName><ram:CountryID>DE</ram:CountryID></ram:PostalTradeAddress></ram:SellerTradeParty>"
                    + "<ram:BuyerTradeParty><ram:Name>Kunde AG</ram:Name></ram:BuyerTradeParty></ram:ApplicableHeaderTradeAgreement>"
                    + "<ram:ApplicableHeaderTradeSettlement><ram:InvoiceCurrencyCode>EUR</ram:InvoiceCurrencyCode></ram:ApplicableHeaderTradeSettlement></rsm:SupplyChainTradeTransaction></rsm:CrossIndustryInvoice>");
                // The XRechnung parser's fields carry a Z_ prefix, such as Z_INVOICENO and
                // Z_SELLER_NAME for the seller's name.
                var ap = host.Profile("xrechnung", "*.xml", "<object type=\"Invoice\" No=\"@@Z_INVOICENO@@\" Seller=\"@@Z_SELLER_NAME@@\" City=\"@@Z_SELLER_CITY@@\" Buyer=\"@@Z_BUYER_NAME@@\" Type=\"@@Z_TYPE@@\" Currency=\"@@Z_CURRENCY@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.XRechnungContentParser;
                // Default settings are enough for the parser to read every field the template
                // uses.
                ap.DocContentParserSettings = new XRechnungParserSettings();

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("RE-2024-815", (string)obj.Attribute("No"));
                Assert.Equal("Lieferant GmbH", (string)obj.Attribute("Seller"));
                Assert.Equal("Berlin", (string)obj.Attribute("City"));
                Assert.Equal("Kunde AG", (string)obj.Attribute("Buyer"));
                // Type holds the text the parser gives for the document's type code, not the code
                // itself.
                Assert.Equal("Invoice", (string)obj.Attribute("Type"));
                Assert.Equal("EUR", (string)obj.Attribute("Currency"));
            }
        }

        [Fact]
        public void MailProfileReadsEmlFilesFromTheFolder()
        {
            using (var host = new AutoProfilerHost())
            {
                // A single-part message: the headers give the subject, sender and send date, and
                // the body is plain text.
                File.WriteAllText(Path.Combine(host.Folder("in"), "mail.eml"),
                    "From: Anna Sender <anna@partner.example>\r\nTo: office@cyravik.example\r\nSubject: Order 17\r\n"
                    + "Date: Tue, 03 Dec 2024 10:15:00 +0000\r\nMessage-ID: <m17@partner.example>\r\nContent-Type: text/plain\r\n\r\nPlease see the order.\r\n");
                var ap = host.Profile("mail", "*.eml", "<object type=\"Mail\" Subject=\"@@MAILSUBJECT@@\" From=\"@@MAILFROM@@\" Type=\"@@MAILTYPE@@\" Year=\"@@MAILSENDDATE_YEAR@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent;
                ap.DocContentParser = AutoProfilerSettings.DocContentParsers.MailContentParser;
                // With FetchMode None, the parser reads the .eml files matched in the source
                // folder and opens no mail server connection. The recipient is in the listed local
                // domain.
                ap.DocContentParserSettings = new MailParserSettings { FetchMode = MailParserSettings.MailFetchMode.None, LocalMailDomains = "cyravik.example" };

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("Order 17", (string)obj.Attribute("Subject"));
                // Contains rather than Equal is used, since the field may also carry the display
                // name.
                Assert.Contains("anna@partner.example", (string)obj.Attribute("From"));
                // MAILSENDDATE_YEAR is taken from the Date header, 03 Dec 2024, which gives 2024.
                Assert.Equal("2024", (string)obj.Attribute("Year"));
                // The mail type's exact value is not pinned here; the test only requires the
                // parser to set one.
                Assert.False(string.IsNullOrEmpty((string)obj.Attribute("Type")));
            }
        }

        [Fact]
        public void PythonScriptChangesAFieldBeforeTheTemplate()
        {
            using (var host = new AutoProfilerHost())
            {
                File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                var ap = host.Profile("script", @"^INV_(?<INVOICENO>\d+)_(?<YEAR>\d{4})\.pdf$", "<object type=\"Invoice\" InvoiceNo=\"@@INVOICENO@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
                // A PerDocument script runs after the file name is parsed and before the template
                // is filled, and it can overwrite fieldValues. Here 'R-' + '4711' + '/' + '2024'
                // gives R-4711/2024.
                ap.Scripts = new List<ScriptSettings>
                {
                    new ScriptSettings
                    {
                        Name = "prefix", Enabled = true, ScriptType = ScriptSettings.AutoProfilerScriptType.PerDocument,
                        ScriptCode = "fieldValues['INVOICENO'] = 'R-' + fieldValues['INVOICENO'] + '/' + fieldValues['YEAR']"
                    }
                };

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                Assert.Equal("R-4711/2024", (string)obj.Attribute("InvoiceNo"));
            }
        }

        [Fact]
        public void PythonScriptSetsAnotherExistingDocumentFile()
        {
            using (var host = new AutoProfilerHost())
            {
                File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                // signed.pdf does not match the regex, so it becomes no document of its own and
                // DvImport still finds a single import.
                File.WriteAllText(Path.Combine(host.Folder("in"), "signed.pdf"), "%PDF-1.4 signed");
                var ap = host.Profile("script", @"^INV_(?<INVOICENO>\d+)_(?<YEAR>\d{4})\.pdf$", "<object type=\"Invoice\" doc.filename=\"@@Filename@@\" />");
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
                // The script changes docFilename, and the object's doc.filename then names the
                // other file that already exists in the source folder.
                ap.Scripts = new List<ScriptSettings>
                {
                    new ScriptSettings { Name = "rename", Enabled = true, ScriptType = ScriptSettings.AutoProfilerScriptType.PerDocument, ScriptCode = "docFilename = docFilename.replace('INV_4711_2024.pdf', 'signed.pdf')" }
                };

                host.RunCycle(ap);

                Assert.Equal("signed.pdf", (string)XDocument.Parse(host.DvImport()).Root.Element("data").Element("object").Attribute("doc.filename"));
            }
        }

        // The .dvsettings names of the three condition engines (034's dvConditionEvaluator).
        [Theory]
        [InlineData("DynamicExpressoEvaluator")]
        [InlineData("SpringNet")]
        [InlineData("InternalEvaluator")]
        public void FirstTemplateWhoseConditionHoldsIsUsed(string evaluator)
        {
            // The evaluator name goes into SelectedExpressionEvaluator in the .dvsettings file, so
            // each case runs the same profile under a different condition engine.
            using (var host = new AutoProfilerHost(evaluator))
            {
                File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                // The null template is replaced below by two templates with conditions.
                var ap = host.Profile("conditions", @"^(?<KIND>[A-Z]+)_(?<NO>\d+)_(?<YEAR>\d{4})\.pdf$", null);
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
                // KIND is INV for this file, so the "orders" condition fails and the "invoices"
                // template is the one used. Its object then carries NO=4711.
                ap.Templates = new List<ImportTemplateSettings>
                {
                    new ImportTemplateSettings { Name = "orders", Enabled = true, Condition = "@@KIND@@ == 'ORD'", XmlContent = "<object type=\"Order\" />" },
                    new ImportTemplateSettings { Name = "invoices", Enabled = true, Condition = "@@KIND@@ == 'INV'", XmlContent = "<object type=\"Invoice\" No=\"@@NO@@\" />" }
                };

                host.RunCycle(ap);

                XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                // The object's type attribute is lower-case "type", unlike the attributes the
                // templates add.
                Assert.Equal("Invoice", (string)obj.Attribute("type"));
                Assert.Equal("4711", (string)obj.Attribute("No"));
            }
        }

        /// <summary>Spring conditions reach fields whose names are not upper case, such as one a script sets.</summary>
        [Fact]
        public void SpringConditionReadsAMixedCaseField()
        {
            using (var host = new AutoProfilerHost("SpringNet"))
            {
                File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                var ap = host.Profile("script", @"^INV_(?<NO>\d+)_(?<YEAR>\d{4})\.pdf$", null);
                ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
                // The script adds a field named "Kind" in mixed case, which the file-name regex
                // does not produce.
                ap.Scripts = new List<ScriptSettings>
                {
                    new ScriptSettings { Name = "kind", Enabled = true, ScriptType = ScriptSettings.AutoProfilerScriptType.PerDocument, ScriptCode = "fieldValues['Kind'] = 'INV'" }
                };
                // The condition refers to the field by the same mixed-case name the script used.
                ap.Templates = new List<ImportTemplateSettings>
                {
                    new ImportTemplateSettings { Name = "invoices", Enabled = true, Condition = "@@Kind@@ == 'INV'", XmlContent = "<object type=\"Invoice\" />" }
                };

                host.RunCycle(ap);

                // An Invoice object shows that the condition held, so the Spring engine found the
                // field set by the script.
                Assert.Equal("Invoice", (string)XDocument.Parse(host.DvImport()).Root.Element("data").Element("object").Attribute("type"));
            }
        }
    }
}
