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
            // config is created up front and deleted in Dispose together with the settings files,
            // so each test starts without output from earlier tests.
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
            // Without a saved settings file the form starts with no systems, so the one added next
            // is row 0 of the grid.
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

            // The file name carries the system id entered in the grid, 7 here, so "-7.cfg".
            var cfg = new ConfigurationHelper().ReadAutoProfilerConfigurationFromFile(Path.Combine(_configFolder, "dratelor.fibudoc-7.cfg"));
            Assert.Equal(7, cfg.SystemReference);
            // Two profiles, in this order, each watching its own subfolder of the transfer path.
            Assert.Equal(new[] { "Barcode_in", "dvImport_in" }, cfg.AutoProfilers.Select(x => new DirectoryInfo(x.SourceFolder).Name));
            Assert.Equal(AutoProfilerSettings.DocContentParsers.BarcodeContentParser, cfg.AutoProfilers[0].DocContentParser);
            Assert.Equal(dratelor.fibudoc.Common.Helper.SettingsHelper.FIBUDOC_USERPASSWORD, cfg.UserPassword);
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
                    // A successful save clears the dirty flag.
                    Assert.False(Ui.Get<bool>(main, "_settingsDirty"));
                    main.Hide();
                }
            });

            // A new configuration gets system id 1, hence "-1.cfg".
            var cfg = new ConfigurationHelper().ReadAutoProfilerConfigurationFromFile(Path.Combine(_configFolder, "dratelor.zenralia-1.cfg"));
            Assert.Equal(1, cfg.SystemReference);
            Assert.Equal(6, cfg.AutoProfilers.Count);
            // The first of the six profiles watches the Patient subfolder of the transfer path.
            // Saving also creates the Barcode subfolder.
            Assert.Equal(Path.Combine(_transferPath, "Patient"), cfg.AutoProfilers[0].SourceFolder);
            Assert.True(Directory.Exists(Path.Combine(_transferPath, "Barcode")));
        }

        /// <summary>A custom mapping row with a TemplateId below 10000 is kept current and not marked for saving; once mended it is left and saved on closing.</summary>
        [Fact]
        public void ZenraliaAdminRefusesABadMappingRow()
        {
            var file = Path.Combine(_exeFolder, "dratelor.zenralia.settings.xml");
            File.Delete(file);
            int boxes = 0;
            Ui.Run(() =>
            {
                using (var main = new dratelor.zenralia.Admin.frmMain())
                {
                    ShowCustomMappings(main);
                    Ui.Click(main, "btnAddRow_Click");
                    Ui.Click(main, "btnAddRow_Click");
                    // Two rows are added and saved, so the grid has rows 0 and 1 and starts out
                    // clean.
                    Ui.Click(main, "btnSave_Click");
                    var grid = Ui.Get<DataGridView>(main, "dgvMain");
                    // Puts text into the editing control without committing it; the value is
                    // committed when the current cell moves.
                    Action<string, string> edit = (column, text) =>
                    {
                        grid.CurrentCell = grid.Rows[0].Cells[column];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = text;
                    };
                    // The handler's message boxes (and the closing's question) are answered with Yes.
                    var timer = new Timer { Interval = 100 };
                    // The timer ticks on the UI thread while a dialog is modal, answers every
                    // modal form with Yes and counts each one in boxes.
                    timer.Tick += (s, e) => { foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { boxes++; box.DialogResult = DialogResult.Yes; } };
                    timer.Start();

                    edit("DocType", "PATIENT");
                    edit("TemplateId", "5");
                    // Leaving the row commits TemplateId 5, which is below 10000. The row is
                    // refused: the current cell stays in row 0, one message box appears and
                    // nothing is marked dirty.
                    grid.CurrentCell = grid.Rows[1].Cells["TemplateId"];
                    Assert.Equal(0, grid.CurrentCell.RowIndex);
                    Assert.Equal(1, boxes);
                    Assert.False(Ui.Get<bool>(main, "_settingsDirty"));

                    edit("TemplateId", "10005");
                    // 10005 is accepted, so this move to row 1 succeeds.
                    grid.CurrentCell = grid.Rows[1].Cells["TemplateId"];
                    Assert.Equal(1, grid.CurrentCell.RowIndex);
                    // The second row (no type yet) is deleted unasked.
                    Ui.Click(main, "deleteCommand_Click");
                    // Closing asks whether to save, which is the second box. Answering Yes writes
                    // the file read below.
                    main.Close();
                    timer.Stop();
                }
            });

            Assert.Equal(2, boxes);
            var saved = new dratelor.zenralia.Common.Helper.SettingsHelper(file).ReadSettings().SystemSettings[0].CustomMappings.Single();
            Assert.Equal(10005, saved.TemplateId);
            Assert.Equal("PATIENT", saved.DocType);
        }

        /// <summary>Shows the window with a new configuration on its custom mappings.</summary>
        private void ShowCustomMappings(dratelor.zenralia.Admin.frmMain main)
        {
            main.Show();
            Ui.Click(main, "tsAddNewConfig_Click");
            Ui.Get<dratelor.zenralia.Common.Settings.CKSystemSettings>(main, "_currentSystemSettings").TransferPath = _transferPath;
            Ui.Get<RadioButton>(main, "radCustomMappings").Checked = true;
        }

        /// <summary>"Löschen" on the current row while one of its cells is in edit: its pending text goes with it, not into the row that moves up.</summary>
        [Fact]
        public void ZenraliaAdminDeletesARowInEdit()
        {
            var file = Path.Combine(_exeFolder, "dratelor.zenralia.settings.xml");
            File.Delete(file);
            Ui.Run(() =>
            {
                using (var main = new dratelor.zenralia.Admin.frmMain())
                {
                    ShowCustomMappings(main);
                    var grid = Ui.Get<DataGridView>(main, "dgvMain");
                    foreach (var name in new[] { "Patienten", "Rechnungen", "Roentgen" })
                    {
                        Ui.Click(main, "btnAddRow_Click");
                        // The TemplateIds are not set here; the grid assigns them from 10000
                        // upwards, as the expected "10000" and "10002" show.
                        grid.Rows[grid.Rows.Count - 1].Cells["DocType"].Value = "PATIENT";
                        grid.Rows[grid.Rows.Count - 1].Cells["FolderLevel1"].Value = name;
                    }
                    grid.CurrentCell = grid.Rows[1].Cells["FolderLevel1"];
                    grid.BeginEdit(true);
                    // "Befunde" is left uncommitted in row 1's editor when the delete runs.
                    grid.EditingControl.Text = "Befunde";
                    Ui.Click(main, "deleteCommand_Click");
                    // Moving the current cell commits any pending edit. If "Befunde" were still
                    // pending, it would land in the row that moved up.
                    grid.CurrentCell = grid.Rows[0].Cells["FolderLevel1"];
                    Ui.Click(main, "btnSave_Click");
                    main.Hide();
                }
            });

            var saved = new dratelor.zenralia.Common.Helper.SettingsHelper(file).ReadSettings().SystemSettings[0].CustomMappings;
            // Row 1 goes together with its pending text. Roentgen keeps 10002, so the ids are not
            // renumbered after a delete.
            Assert.Equal(new[] { "10000 Patienten", "10002 Roentgen" }, saved.Select(x => x.TemplateId + " " + x.FolderLevel1));
        }

        /// <summary>A configuration added after a save is in the next save's settings file too.</summary>
        [Fact]
        public void ZenraliaAdminSavesAConfigAddedAfterASave()
        {
            var file = Path.Combine(_exeFolder, "dratelor.zenralia.settings.xml");
            File.Delete(file);
            Ui.Run(() =>
            {
                using (var main = new dratelor.zenralia.Admin.frmMain())
                {
                    main.Show();
                    Ui.Click(main, "tsAddNewConfig_Click");
                    Ui.Get<dratelor.zenralia.Common.Settings.CKSystemSettings>(main, "_currentSystemSettings").TransferPath = _transferPath;
                    Ui.Click(main, "btnSave_Click");
                    // No: the second configuration starts without the first one's mappings.
                    AddSecondConfig(main, DialogResult.No);
                    Ui.Click(main, "btnSave_Click");
                    main.Hide();
                }
            });

            var saved = new dratelor.zenralia.Common.Helper.SettingsHelper(file).ReadSettings().SystemSettings;
            Assert.Equal(new[] { 1, 2 }, saved.Select(x => x.DratelorSystemId));
        }

        /// <summary>A configuration that takes over the first one's mappings gets copies: editing them leaves the first one's alone.</summary>
        [Fact]
        public void ZenraliaAdminCopiesTheFirstConfigsMappings()
        {
            var file = Path.Combine(_exeFolder, "dratelor.zenralia.settings.xml");
            File.Delete(file);
            Ui.Run(() =>
            {
                using (var main = new dratelor.zenralia.Admin.frmMain())
                {
                    ShowCustomMappings(main);
                    var grid = Ui.Get<DataGridView>(main, "dgvMain");
                    Ui.Click(main, "btnAddRow_Click");
                    grid.Rows[0].Cells["DocType"].Value = "PATIENT";
                    grid.Rows[0].Cells["FolderLevel1"].Value = "Patienten";
                    AddSecondConfig(main, DialogResult.Yes);
                    // After the takeover the grid shows the second configuration's rows, so this
                    // edit changes only its copy.
                    grid.Rows[0].Cells["FolderLevel1"].Value = "Befunde";
                    Ui.Click(main, "btnSave_Click");
                    main.Hide();
                }
            });

            var saved = new dratelor.zenralia.Common.Helper.SettingsHelper(file).ReadSettings().SystemSettings;
            Assert.Equal(new[] { "Patienten", "Befunde" }, saved.Select(x => x.CustomMappings.Single().FolderLevel1));
        }

        /// <summary>Adds a configuration beside the first, answering the question whether to take over its mappings.</summary>
        private void AddSecondConfig(dratelor.zenralia.Admin.frmMain main, DialogResult takeOver)
        {
            // tsAddNewConfig shows its question as a modal dialog that blocks the Click. The timer
            // answers it and is disposed right after, so it answers no later dialogs.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) box.DialogResult = takeOver; };
            timer.Start();
            Ui.Click(main, "tsAddNewConfig_Click");
            timer.Dispose();
            Ui.Get<dratelor.zenralia.Common.Settings.CKSystemSettings>(main, "_currentSystemSettings").TransferPath = _transferPath;
        }
    }
}
