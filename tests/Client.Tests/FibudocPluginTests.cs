using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Plugins.ClientPlugin;
using dratelor.fibudoc.ClientPlugin;
using Microsoft.Win32;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// The fibu-doc client plug-in (002) as the desktop client runs it: Run("dvImport") opens its
    /// window, which reads the bookings of a month from the fibu-doc Access database and uploads
    /// them as a .dvImport file to the server extension's "dvImport" route.
    /// </summary>
    public class FibudocPluginTests : IDisposable
    {
        private const string SettingsKey = "Software\\cyravik\\FibuDocProfiler";
        /// <summary>
        /// The registry value as it was before the test overwrites it, or null when none existed.
        /// </summary>
        private readonly object _savedSettings;

        public FibudocPluginTests()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                _savedSettings = key.GetValue("settings");
        }

        public void Dispose()
        {
            // Run leaves the plug-in window open. OpenForms is copied first because disposing a
            // form removes it from that collection during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                // With no earlier value the test's value is removed; false keeps DeleteValue from
                // throwing if it is already gone.
                if (_savedSettings == null) key.DeleteValue("settings", false);
                else key.SetValue("settings", _savedSettings);
            }
        }

        [Fact]
        public void DvImport_ReadsMonthFromMdbAndUploadsBookingsWithBarcode()
        {
            // The .mdb is expected next to the test binaries under data.
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "fibudoc.mdb");
            // the settings the plug-in window keeps (one client, its database and booking year)
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                // Mandant index 0 is selected, so the window works on this database and booking
                // year 2023, which comes back as obj.BookingYear.
                key.SetValue("settings",
                    "<?xml version=\"1.0\" encoding=\"utf-16\"?><clsSettings><FibuDocMandanten><FibuDocMandant>" +
                    "<FibuDocMandantName>Praxis Example</FibuDocMandantName><FibuDocMdb>" + mdb + "</FibuDocMdb>" +
                    "<FibuDocBookingYear>2023</FibuDocBookingYear></FibuDocMandant></FibuDocMandanten>" +
                    "<SelectedItemMandant>0</SelectedItemMandant></clsSettings>");
            }
            FakeHost host = new FakeHost();
            FibudocClientPlugin plugin = new FibudocClientPlugin { ClientPluginHost = host };
            plugin.InitPlugin();

            plugin.Run(new List<dtoObjectsBase>(), "dvImport");
            // Single fails if Run opened no window of that name or several.
            Form window = Application.OpenForms.Cast<Form>().Single(f => f.Name == "frmMain");
            // Lets the window's load handling run before its controls are used.
            Pump();
            ((TabControl)Find(window, "tabMain")).SelectedIndex = 0; // bookings
            ((ComboBox)Find(window, "cboBookingMonth")).SelectedIndex = 2; // March
            ((Button)Find(window, "btnRead")).PerformClick();
            // The grid shows three March bookings, but only two of them are uploaded.
            Assert.Equal(3, ((DataGridView)Find(window, "dgvMain")).Rows.Count);
            ((Button)Find(window, "btnStart")).PerformClick();

            // Of the two routes the host offers, the plug-in must pick "dvImport", not "Barcode".
            Assert.Equal("dvImport", host.UploadedRoute.UploadRoute);
            Assert.EndsWith(".dvImport", host.UploadedFile);
            XDocument dvImport = XDocument.Parse(host.UploadedContent);
            List<XElement> objects = dvImport.Root.Element("data").Elements("object").ToList();
            // booking 3 has no voucher barcode, April and bookings without credit account are not read
            Assert.Equal(new[] { "12345X000001", "12345X000002" }, objects.Select(o => (string)o.Attribute("obj.Barcode")));
            XElement first = objects[0];
            Assert.Equal("Buchhaltung-Dokument", (string)first.Attribute("type"));
            Assert.Equal("Eingangsrechnung", (string)first.Attribute("obj.DocType"));
            // The quotes in the posting text and the ampersand in the account name must survive
            // the XML round trip.
            Assert.Equal("Druckerpapier \"A4\"", (string)first.Attribute("obj.PostingText"));
            Assert.Equal("Bueromaterial & Porto", (string)first.Attribute("obj.DebitAccount"));
            Assert.Equal("Bank", (string)first.Attribute("obj.CreditAccount"));
            Assert.Equal("2023", (string)first.Attribute("obj.BookingYear"));
            Assert.Equal("03", (string)first.Attribute("obj.BookingMonth"));
            Assert.Equal("Gutschrift", (string)objects[1].Attribute("obj.DocType"));
            Assert.Equal("USt19", (string)objects[1].Attribute("obj.CreditVATType"));
            Assert.Contains("Praxis Example", host.UploadedContent);
        }

        private static void Pump()
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 200) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        private static Control Find(Control root, string name)
        {
            // Single throws when the name is missing or used twice.
            return root.Controls.Find(name, true).Single();
        }

        /// <summary>The desktop client's side of the plug-in interface, recording the upload.</summary>
        private class FakeHost : IClientPluginHost
        {
            public dtoServiceextensionuploadroute UploadedRoute;
            public string UploadedFile;
            public string UploadedContent;

            public IClientPluginLogger Log { get; } = new NullLogger();

            public List<dtoServiceextensionuploadroute> ServiceExtensionUploadRoutes { get; } = new List<dtoServiceextensionuploadroute>
            {
                new dtoServiceextensionuploadroute { ServiceExtensionName = "dratelor.fibudoc.ServiceExtension", UploadRoute = "Barcode" },
                new dtoServiceextensionuploadroute { ServiceExtensionName = "dratelor.fibudoc.ServiceExtension", UploadRoute = "dvImport" }
            };

            /// <summary>
            /// A loopback address on port 1. The upload is captured by UploadServiceExtensionFile
            /// rather than sent over HTTP.
            /// </summary>
            public string ServiceUrl { get { return "http://127.0.0.1:1/"; } }
            public dtoUsersessions ActiveUserSession { get { return null; } }
            public event EventHandler<ServiceExtensionFileUploadFinishedEventArgs> ServiceExtensionFileUploadFinshed;

            public void UploadServiceExtensionFile(dtoServiceextensionuploadroute uploadRoute, string filename)
            {
                UploadedRoute = uploadRoute;
                UploadedFile = filename;
                // The content is read before the file is deleted, so the assertions work on the
                // captured text.
                UploadedContent = File.ReadAllText(filename);
                File.Delete(filename);
            }

            public void CreateMainTab(string name) { }
            /// <summary>
            /// Any API call throws and fails the test.
            /// </summary>
            public object RunApiMethod<T>(object request) { throw new NotSupportedException(); }
            public void ShowScanWindow(string mode = null, dtoObjectsBase dvObject = null, dtoServiceextensionuploadroute uploadRoute = null) { }
            public void GetDocument(GetDocument request, string localDestinationFilename) { }
            public void ImportLocalFileWithUploadGuid(string fileName, string docUploadGuid) { }
            public void CompleteWaitingTask(bool success, List<dvObjectProperty> values) { }
            public void OpenUrl(string url, string target) { }
        }

        private class NullLogger : IClientPluginLogger
        {
            public void Info(string message) { }
            public void InfoFormat(string message, params object[] args) { }
            public void Error(string message) { }
            public void ErrorFormat(string message, params object[] args) { }
            public void Warn(string message) { }
            public void WarnFormat(string message, params object[] args) { }
            public void Debug(string message) { }
            public void DebugFormat(string message, params object[] args) { }
        }
    }
}
