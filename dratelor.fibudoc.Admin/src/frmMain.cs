using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using dratelor.fibudoc.Common.Helper;
using dratelor.fibudoc.Common.Settings;

namespace dratelor.fibudoc.Admin
{
    /// <summary>
    /// Edits the fibu-doc settings (server address and one entry per dratelor tenant) kept beside
    /// the executable, and on saving writes them and the AutoProfiler configuration generated from
    /// them (CfgGenerator).
    /// </summary>
    public partial class frmMain : Form
    {
        private readonly SettingsHelper _settingsHelper;
        private FibudocSettings _settings = null;
        private BindingList<FibudocSystemSettings> _systemSettingsList = null;

        public frmMain()
        {
            InitializeComponent();

            // The settings file sits next to the executable, in the AutoProfiler's Dispatchers
            // folder, where the fibu-doc server extension looks for it.
            string startUpPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            _settingsHelper = new SettingsHelper(Path.Combine(startUpPath, "dratelor.fibudoc.settings.xml"));
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                _settings = _settingsHelper.ReadSettings();
            }
            catch (SettingsFileNotFoundException)
            {
                // First start: the defaults are shown and written on the first save.
            }
            catch (Exception ex)
            {
                MessageBox.Show("Beim Lesen der Konfigurationseinstellungen ist ein Fehler aufgetreten. Details: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (_settings == null) _settings = new FibudocSettings();
            if (_settings.SystemSettings == null) _settings.SystemSettings = new List<FibudocSystemSettings>();

            txtServerUrl.Text = _settings.ServerUrl;
            _systemSettingsList = new BindingList<FibudocSystemSettings>(_settings.SystemSettings);
            dgvSystemSettings.DataSource = _systemSettingsList;
        }

        private void btnAddSystem_Click(object sender, EventArgs e)
        {
            // A new tenant takes the highest id plus one; the first one gets 1.
            int id = _systemSettingsList.Count > 0 ? _systemSettingsList.Max(x => x.DratelorSystemId) + 1 : 1;
            _systemSettingsList.Add(new FibudocSystemSettings() { DratelorSystemId = id, SystemName = "Neuer Mandant" });
        }

        private void btnRemoveSystem_Click(object sender, EventArgs e)
        {
            if (dgvSystemSettings.CurrentRow != null)
                _systemSettingsList.Remove(dgvSystemSettings.CurrentRow.DataBoundItem as FibudocSystemSettings);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            dgvSystemSettings.EndEdit();
            _settings.ServerUrl = txtServerUrl.Text;
            _settings.SystemSettings = _systemSettingsList.OrderBy(x => x.DratelorSystemId).ToList();

            try
            {
                _settingsHelper.SaveSettings(_settings);
                CfgGenerator.GenerateCfg(_settings);
                lblStatus.Text = string.Format("Gespeichert ({0:G}).", DateTime.Now);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim Speichern der Einstellungen. Details: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
