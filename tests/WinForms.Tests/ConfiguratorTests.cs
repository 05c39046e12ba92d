using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using cyravik.AutoProfiler.Configurator;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace WinForms.Tests
{
    public class ConfiguratorTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder under the temp path, because xUnit creates a new class
        /// instance for every test, so tests never see each other's config files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cfgtest_" + Guid.NewGuid().ToString("N"));
        private readonly string _configFolder;

        public ConfiguratorTests()
        {
            _configFolder = Path.Combine(_folder, "config");
            Directory.CreateDirectory(_configFolder);
        }

        public void Dispose()
        {
            // The delete is recursive, so it removes the config folder and everything the test
            // saved.
            Directory.Delete(_folder, true);
        }

        private string WriteConfig()
        {
            // The main window is expected to list only this file name, not the full path.
            var file = Path.Combine(_configFolder, "invoices.cfg");
            new ConfigurationHelper().WriteAutoProfilerConfiguration(file, new AutoProfilerConfiguration()
            {
                Activated = true,
                Editable = true,
                ConfigurationFileDescription = "Invoices",
                AutoProfilers = new List<AutoProfilerSettings>
                {
                    new AutoProfilerSettings() { Name = "Invoice import", Enabled = true, SourceFolder = Path.Combine(_folder, "in"),
                        FilePattern = "*.PDF", ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent }
                }
            });
            return file;
        }

        [Fact]
        public void EditsAProfileAndSavesTheConfigFile()
        {
            var file = WriteConfig();
            var newSource = Path.Combine(_folder, "scans");

            Ui.Run(() =>
            {
                using (var main = new frmMain(_configFolder))
                {
                    main.Show();
                    var files = Ui.Get<ListBox>(main, "lstConfigFiles");
                    Assert.Equal(new[] { "invoices.cfg" }, files.Items.Cast<string>());

                    files.SelectedIndex = 0;
                    Assert.Equal(file, main.SelectedAutoProfilerConfigFile);
                    var profiles = Ui.Get<ListBox>(main, "lstAutoProfilers");
                    Assert.Equal("Invoice import", ((AutoProfilerSettings)profiles.Items[0]).Name);
                    profiles.SelectedIndex = 0;

                    // The profile dialog is modal: a timer drives it once it is open.
                    var timer = new Timer() { Interval = 200 };
                    // The tick polls every 200 ms until the dialog is open. It stops the timer
                    // before driving the dialog, so the dialog is only filled in and confirmed
                    // once.
                    timer.Tick += (s, e) =>
                    {
                        var dialog = Application.OpenForms.OfType<frmAutoProfiler>().FirstOrDefault();
                        if (dialog == null) return;
                        timer.Stop();
                        Ui.Get<TextBox>(dialog, "txtAutoProfilerSourceFolder").Text = newSource;
                        Ui.Get<ComboBox>(dialog, "cboDocContentParser").SelectedItem = AutoProfilerSettings.DocContentParsers.PdfContentParser;
                        Ui.Click(dialog, "btnOK_Click");
                    };
                    timer.Start();
                    // The dialog is modal, so this click returns only after the timer has pressed
                    // OK.
                    Ui.Click(main, "btnEditAutoProfiler_Click");

                    // The save happens after the dialog has closed, so the file on disk holds the
                    // edited profile.
                    Ui.Call(main, "SaveConfigFile");
                    main.Hide();
                }
            });

            // Single fails if editing added a profile instead of changing the existing one.
            var saved = new ConfigurationHelper().ReadAutoProfilerConfigurationFromFile(file).AutoProfilers.Single();
            Assert.Equal(newSource, saved.SourceFolder);
            Assert.Equal(AutoProfilerSettings.DocContentParsers.PdfContentParser, saved.DocContentParser);
            // Choosing the PDF parser must also replace the parser settings with a
            // PdfParserSettings instance.
            Assert.IsType<PdfParserSettings>(saved.DocContentParserSettings);
        }

        [Fact]
        public void RegexTesterMatchesAFileName()
        {
            Ui.Run(() =>
            {
                using (var main = new frmMain(_configFolder))
                {
                    main.Show();
                    // The named group "number" should show up in the result text with its captured
                    // value.
                    Ui.Get<TextBox>(main, "txtRegex").Text = @"^INV_(?<number>\d+)\.pdf$";
                    Ui.Get<TextBox>(main, "txtRegexTestValue").Text = "INV_4711.pdf";
                    Ui.Click(main, "btnTestRegex_Click");

                    var result = Ui.Get<TextBox>(main, "txtRegexResult").Text;
                    Assert.StartsWith("1 match", result);
                    Assert.Contains("number = \"4711\"", result);
                    main.Hide();
                }
            });
        }

        [Fact]
        public void ExpressionTesterEvaluatesACondition()
        {
            Ui.Run(() =>
            {
                using (var main = new frmMain(_configFolder))
                {
                    main.Show();
                    Ui.Get<TextBox>(main, "txtExpressionEvaluation").Text = "1+1==2";
                    Ui.Click(main, "btnEvaluateExpression_Click");
                    Assert.Equal("True", Ui.Get<TextBox>(main, "txtExpressionResult").Text);
                    main.Hide();
                }
            });
        }

        [Fact]
        public void ProfilerModeWithoutContentParsingLocksTheParserChoice()
        {
            WithProfilerDialog(new AutoProfilerSettings() { Name = "x", ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename }, dialog =>
            {
                Assert.False(Ui.Get<ComboBox>(dialog, "cboDocContentParser").Enabled);
                // Switching to a mode that parses content enables the parser choice again.
                Ui.Get<ComboBox>(dialog, "cboAutoProfilerMode").Text = "ParseAll";
                Assert.True(Ui.Get<ComboBox>(dialog, "cboDocContentParser").Enabled);
            });
        }

        /// <summary>The profile dialog for the given settings, opened from the main window on the first config file.</summary>
        private void WithProfilerDialog(AutoProfilerSettings settings, Action<frmAutoProfiler> act)
        {
            WriteConfig();
            Ui.Run(() =>
            {
                using (var main = new frmMain(_configFolder))
                {
                    main.Show();
                    // The config file written above is selected before the dialog is built on top
                    // of the main window.
                    Ui.Get<ListBox>(main, "lstConfigFiles").SelectedIndex = 0;
                    // The dialog is shown non-modally with an empty configuration, so the callback
                    // can inspect it directly and no timer is needed.
                    using (var dialog = new frmAutoProfiler(main, settings, new AutoProfilerConfiguration()))
                    {
                        dialog.Show();
                        act(dialog);
                        dialog.Hide();
                    }
                    main.Hide();
                }
            });
        }
    

        [Fact]
        public void OdbcTesterRunsASelectAgainstPostgreSql()
        {
            Ui.Run(() =>
            {
                using (var main = new frmMain(_configFolder))
                {
                    main.Show();
                    Ui.Get<TextBox>(main, "txtOdbcConnectionString").Text = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=postgres;Uid=cyravik;Pwd=cyravik;";
                    Ui.Get<Control>(main, "txtDataFetchStatement").Text = "SELECT 1 AS one UNION SELECT 2";
                    Ui.Click(main, "btnOdbcRunSelect_Click");
                    // UNION removes duplicate rows, but 1 and 2 are distinct, so two rows come
                    // back.
                    Assert.Equal("2 row(s)", Ui.Get<TextBox>(main, "txtOdbcResult").Text);
                    main.Hide();
                }
            });
        }

        /// <summary>A cleared data-start-row box does not stop the CSV settings from being saved.</summary>
        [Fact]
        public void AClearedCsvDataStartRowKeepsItsValueOnOk()
        {
            var settings = new AutoProfilerSettings() { Name = "x", ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent,
                DocContentParser = AutoProfilerSettings.DocContentParsers.CsvContentParser,
                DocContentParserSettings = new CsvParserSettings() { DataStartsAtRow = 3, DelimiterChar = ";", QuoteChar = "\"" } };
            WithProfilerDialog(settings, dialog =>
            {
                Ui.Get<TabControl>(dialog, "tabAutoProfilerSettings").SelectedTab = Ui.Get<TabPage>(dialog, "tabDocContentParser");
                var csv = Ui.Get<ctlCsvParser>(dialog, "_currentDocContentParserControl");
                Ui.Get<TextBox>(csv, "txtDataStartsAtRow").Text = "";
                Ui.Click(dialog, "btnOK_Click");
                // The empty box must leave the earlier value of 3 in the settings rather than
                // block OK or clear the value.
                Assert.Equal(3, ((CsvParserSettings)settings.DocContentParserSettings).DataStartsAtRow);
            });
        }

        /// <summary>A data lookup added and nothing else edited is kept when OK is pressed.</summary>
        [Fact]
        public void ANewDataLookupIsSavedOnOk()
        {
            var settings = new AutoProfilerSettings() { Name = "x", ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename };
            WithProfilerDialog(settings, dialog =>
            {
                Ui.Click(dialog, "tsAddNewDataLookup_Click");
                Ui.Click(dialog, "btnOK_Click");
                // Adding a lookup alone is enough to mark the dialog dirty.
                Assert.True(dialog.IsDirty);
                Assert.Single(settings.DataLookups);
            });
        }

        /// <summary>Zooming the barcode preview before any barcode is selected leaves it empty.</summary>
        [Fact]
        public void BarcodePreviewZoomsWithoutAnImage()
        {
            Ui.Run(() =>
            {
                using (var results = new frmBarcodeTestResults())
                {
                    results.Show();
                    // No barcode has been selected yet, so the zoom has no image to scale.
                    Ui.Click(results, "tsbBCZoomIn_Click");
                    Assert.Null(Ui.Get<PictureBox>(results, "pbBarcode").Image);
                    results.Hide();
                }
            });
        }
    }
}
