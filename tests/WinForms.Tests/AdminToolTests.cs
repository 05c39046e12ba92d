using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>
    /// The admin tools write into the parent of their own folder (the AutoProfiler's folder): the
    /// product settings and config\*.cfg. Here that is the parent of the tests' output folder.
    /// </summary>
    public class AdminToolTests : IDisposable
    {
        private readonly string _exeFolder = Path.GetDirectoryName(typeof(dratelor.fibudoc.Admin.CfgGenerator).Assembly.Location);
        private readonly string _configFolder;
        private readonly string _transferPath = Path.Combine(Path.GetTempPath(), "transfer_" + Guid.NewGuid().ToString("N"));

        public AdminToolTests()
        {
            _configFolder = Path.Combine(Directory.GetParent(_exeFolder).FullName, "config");
            Directory.CreateDirectory(_configFolder);
            Directory.CreateDirectory(_transferPath);
        }

        public void Dispose()
        {
            Directory.Delete(_configFolder, true);
            Directory.Delete(_transferPath, true);
            File.Delete(Path.Combine(Directory.GetParent(_exeFolder).FullName, "cyravik.AutoProfiler.exe.dvsettings"));
            File.Delete(Path.Combine(_exeFolder, "dratelor.fibudoc.settings.xml"));
            File.Delete(Path.Combine(_exeFolder, "dratelor.zenralia.settings.xml"));
        }

        [Fact]
        public void FibudocAdminWritesTheProfilesOfATenant()
        {
            File.Delete(Path.Combine(_exeFolder, "dratelor.fibudoc.settings.xml"));
            Ui.Run(() =>
            {
                using (var main = new dratelor.fibudoc.Admin.frmMain())
                {
                    main.Show();
                    Ui.Get<TextBox>(main, "txtServerUrl").Text = "https://127.0.0.1/server/services";
                    Ui.Click(main, "btnAddSystem_Click");
                    var row = Ui.Get<DataGridView>(main, "dgvSystemSettings").Rows[0];
                    row.Cells["DratelorSystemId"].Value = 7;
                    row.Cells["SystemName"].Value = "Kanzlei";
                    row.Cells["TransferPath"].Value = _transferPath;
                    Ui.Click(main, "btnSave_Click");
                    main.Hide();
                }
            });

            var cfg = new ConfigurationHelper().ReadAutoProfilerConfigurationFromFile(Path.Combine(_configFolder, "dratelor.fibudoc-7.cfg"));
            Assert.Equal(7, cfg.SystemReference);
            Assert.Equal(new[] { "Barcode_in", "dvImport_in" }, cfg.AutoProfilers.Select(x => new DirectoryInfo(x.SourceFolder).Name));
            Assert.Equal(AutoProfilerSettings.DocContentParsers.BarcodeContentParser, cfg.AutoProfilers[0].DocContentParser);
            Assert.True(File.Exists(Path.Combine(Directory.GetParent(_exeFolder).FullName, "cyravik.AutoProfiler.exe.dvsettings")));
        }

        [Fact]
        public void ZenraliaAdminWritesTheProfilesOfATenant()
        {
            File.Delete(Path.Combine(_exeFolder, "dratelor.zenralia.settings.xml"));
            Ui.Run(() =>
            {
                using (var main = new dratelor.zenralia.Admin.frmMain())
                {
                    main.Show();
                    Ui.Get<TextBox>(main, "txtServer").Text = "https://127.0.0.1/server/services";
                    Ui.Click(main, "tsAddNewConfig_Click");
                    // What the transfer-path lookup button does with the chosen folder.
                    Ui.Get<dratelor.zenralia.Common.Settings.CKSystemSettings>(main, "_currentSystemSettings").TransferPath = _transferPath;
                    Ui.Click(main, "btnSave_Click");
                    Assert.False(Ui.Get<bool>(main, "_settingsDirty"));
                    main.Hide();
                }
            });

            var cfg = new ConfigurationHelper().ReadAutoProfilerConfigurationFromFile(Path.Combine(_configFolder, "dratelor.zenralia-1.cfg"));
            Assert.Equal(1, cfg.SystemReference);
            Assert.Equal(6, cfg.AutoProfilers.Count);
            Assert.Equal(Path.Combine(_transferPath, "Patient"), cfg.AutoProfilers[0].SourceFolder);
            Assert.True(Directory.Exists(Path.Combine(_transferPath, "Barcode")));
        }
    }
}
