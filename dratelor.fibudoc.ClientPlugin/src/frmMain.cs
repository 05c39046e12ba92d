/*
 * Lets the user keep a list of named client entries, each with an Access database path and a
 * booking year, reads the chosen month's bookings and hands them on for transfer. On load, the
 * saved XML in a per-user registry value is deserialized into _settings, and SettingsToUI fills
 * cboMandant from it. Edits in the text boxes are written straight into the entry objects held by
 * the combo. UIToSettings copies those entries and the selection back into _settings before
 * validating, reading or saving. ReadBookings binds the grid, and RunProcess passes the grid's
 * list and the cached accounts to TransferProcess. The form then stays disabled until
 * UploadFinished is called.
 */
using Dapper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using dratelor.fibudoc.ClientPlugin.Model;

namespace dratelor.fibudoc.ClientPlugin
{
    public partial class frmMain : Form
    {

        /// <summary>
        /// Registry value name under _configRegKey that holds the XML-serialized clsSettings;
        /// frmMain_Load reads it and SaveSettings writes it.
        /// </summary>
        private const string SETTINGS_KEY = "settings";
        /// <summary>
        /// CreateSubKey opens the key, or creates it under HKEY_CURRENT_USER if it is missing,
        /// while the form's fields are being initialized.
        /// </summary>
        private Microsoft.Win32.RegistryKey _configRegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\cyravik\\FibuDocProfiler");
        private Microsoft.Win32.RegistryKey _dvClientRegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\cyravik\\compact");
        private clsSettings _settings = null;
        /// <summary>
        /// Set by SettingsTextChanged and cleared by SettingsToUI and SaveSettings;
        /// frmMain_FormClosing checks it to offer saving.
        /// </summary>
        private bool _settingsDirty = false;
        /// <summary>
        /// Created by the first ReadBookings or ReadAccounts call with the current _settings
        /// object, configured once with ConfigureMdb, then reused for every later read, together
        /// with its cached Accounts.
        /// </summary>
        private FibuDocReader _fbr = null;
        /// <summary>
        /// Passed through unchanged to TransferBookings; it is null when the form is built with the
        /// default argument.
        /// </summary>
        private FibudocClientPlugin _plugin = null;

        public frmMain(FibudocClientPlugin plugin = null)
        {
            InitializeComponent();
            _plugin = plugin;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// btnStart is the form's AcceptButton, so Enter also lands here; the selected tab decides
        /// between saving and transferring, matching the caption set in
        /// tabMain_SelectedIndexChanged.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            if (tabMain.SelectedTab == tabSettings) SaveSettings();
            else RunProcess();
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            ReadBookings();
        }

        private void btnSaveSettings_Click(object sender, EventArgs e)
        {
            SaveSettings();
        }

        /// <summary>
        /// Also called directly by frmMain_Load and ReadBookings to refresh the button states, not
        /// only on real tab changes.
        /// </summary>
        private void tabMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabMain.SelectedTab == tabBookings)
            {
                btnStart.Text = "Ausführen";
                // Rows in the grid mean bookings for the shown month are loaded, so a transfer is
                // offered and reading again is blocked until the month changes.
                if (dgvMain.Rows.Count > 0)
                {
                    btnStart.Enabled = true;
                    btnRead.Enabled = false;
                }
                else
                {
                    btnStart.Enabled = false;
                    btnRead.Enabled = true;
                }
                // Pulls the settings tab's unsaved edits into _settings, so ValidateSettings and a
                // newly created reader see them without a save.
                UIToSettings();

            }
            else if (tabMain.SelectedTab == tabSettings)
            {
                btnStart.Text = "Speichern";
                btnStart.Enabled = true;
                btnRead.Enabled = false;
            }
            else btnStart.Enabled = false;
        }

        private void cboBookingMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Dropping the bound list ensures a transfer only ever runs on bookings read for the
            // month currently shown.
            dgvMain.DataSource = null;
            btnRead.Enabled = true;
            btnStart.Enabled = false;

        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // A missing or empty value yields default settings; a value that fails to deserialize
            // is reported and also replaced by defaults, so loading continues.
            string xml = _configRegKey.GetValue(SETTINGS_KEY, null) as string;
            if (string.IsNullOrEmpty(xml))
            {
                _settings = new clsSettings();
            }
            else
            {
                XmlSerializer serializer = new XmlSerializer(typeof(clsSettings));
                try
                {
                    using (System.IO.StringReader stream = new StringReader(xml))
                    {
                        _settings = (clsSettings)serializer.Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Fehler beim Auslesen der gespeicherten Konfiguration." + Environment.NewLine + "Details: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _settings = new clsSettings();
                }
            }

            // Selecting an entry here rewrites the text boxes, which raises _settingsDirty through
            // SettingsTextChanged; SettingsToUI resets the flag at its end, so a fresh start does
            // not prompt to save.
            SettingsToUI();

            cboBookingMonth.Items.Add(new BookingMonth(1, "Januar"));
            cboBookingMonth.Items.Add(new BookingMonth(2, "Februar"));
            cboBookingMonth.Items.Add(new BookingMonth(3, "März"));
            cboBookingMonth.Items.Add(new BookingMonth(4, "April"));
            cboBookingMonth.Items.Add(new BookingMonth(5, "Mai"));
            cboBookingMonth.Items.Add(new BookingMonth(6, "Juni"));
            cboBookingMonth.Items.Add(new BookingMonth(7, "Juli"));
            cboBookingMonth.Items.Add(new BookingMonth(8, "August"));
            cboBookingMonth.Items.Add(new BookingMonth(9, "September"));
            cboBookingMonth.Items.Add(new BookingMonth(10, "Oktober"));
            cboBookingMonth.Items.Add(new BookingMonth(11, "November"));
            cboBookingMonth.Items.Add(new BookingMonth(12, "Dezember"));
            // The whole-year entry sits last at index 12 and passes month 0, so the default below
            // always picks a real month, e.g. March gives index 2.
            cboBookingMonth.Items.Add(new BookingMonth(0, "Gesamtes Jahr"));
            int month = DateTime.Today.Month;
            cboBookingMonth.SelectedIndex = month - 1;

            tabMain_SelectedIndexChanged(this, new EventArgs());
        }

        private void txtBookingYear_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Empty or non-numeric text makes Convert.ToInt32 throw; e.Cancel keeps the focus in
            // the box until the input is fixed.
            int year = 0;
            try
            {
                year = Convert.ToInt32(txtBookingYear.Text);
            }
            catch
            {
                errMain.SetError(txtBookingYear, "Bitte geben Sie einen numerischen Wert an!");
                e.Cancel = true;
                return;
            }

            // The accepted range is 1990 to 2100 inclusive: "2024" passes and clears every error
            // shown by errMain, while "1989" is rejected.
            if (year < 1990 || year > 2100)
            {
                errMain.SetError(txtBookingYear, "Bitte geben Sie eine gültige Jahresangabe an!");
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
                errMain.Clear();
            }
        }

        /// <summary>
        /// Shared TextChanged handler for txtBookingYear and txtMdb that stores the edit in the
        /// selected entry; a non-numeric year is ignored and keeps the previous value.
        /// </summary>
        private void SettingsTextChanged(object sender, EventArgs e)
        {
            clsSettings.FibuDocMandant mandant = cboMandant.SelectedItem as clsSettings.FibuDocMandant;
            if (mandant != null)
            {
                if (sender == txtBookingYear)
                {
                    try
                    {
                        mandant.FibuDocBookingYear = Convert.ToInt32(txtBookingYear.Text);
                    }
                    catch { }
                }
                if (sender == txtMdb) mandant.FibuDocMdb = txtMdb.Text;
            }
            else
            {
                // With nothing selected, any edit creates an entry named "fibu-doc Mandant" and
                // selects it, which in turn fires cboMandant_SelectedIndexChanged and reloads the
                // text boxes from that entry.
                mandant = new clsSettings.FibuDocMandant();
                mandant.FibuDocMandantName = "fibu-doc Mandant";
                try
                {
                    mandant.FibuDocBookingYear = Convert.ToInt32(txtBookingYear.Text);
                }
                catch { }

                mandant.FibuDocMdb = txtMdb.Text;
                cboMandant.Items.Add(mandant);
                cboMandant.SelectedIndex = cboMandant.Items.Count - 1;
            }

            _settingsDirty = true;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel keeps the form open, No closes without saving, and Yes saves before closing.
            if (_settingsDirty)
            {
                DialogResult dr = MessageBox.Show("Die Einstellungen wurden noch nicht gespeichert. Möchten Sie dies jetzt tun?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Cancel) { e.Cancel = true; }
                else if (dr == DialogResult.Yes)
                {
                    SaveSettings();
                }

            }
        }

        private void SettingsToUI()
        {
            // The combo is only refilled when a stored list exists, and the stored index is
            // restored only if it is in range: index 2 with two entries selects nothing.
            if (_settings.FibuDocMandanten != null)
            {
                cboMandant.Items.Clear();
                foreach (clsSettings.FibuDocMandant mandant in _settings.FibuDocMandanten)
                {
                    cboMandant.Items.Add(mandant);
                }
            }

            if (_settings.SelectedItemMandant >= 0 && 
                _settings.SelectedItemMandant < cboMandant.Items.Count && 
                cboMandant.Items.Count > 0)
            {
                cboMandant.SelectedIndex = _settings.SelectedItemMandant;
                _settings.SelectedItemMandant = cboMandant.SelectedIndex;

            }

            _settingsDirty = false;
        }

        private void UIToSettings()
        {
            // Rebuilds the list from the combo items on every call; no selection (-1) is stored as
            // 0, so the first entry counts as chosen.
            _settings.FibuDocMandanten = new List<clsSettings.FibuDocMandant>();
            foreach (clsSettings.FibuDocMandant mandant in cboMandant.Items)
            {
                _settings.FibuDocMandanten.Add(mandant);
            }
            _settings.SelectedItemMandant = cboMandant.SelectedIndex;
            if (_settings.SelectedItemMandant < 0) _settings.SelectedItemMandant = 0;
        }

        /// <summary>
        /// Overwrites the whole registry value with the current state, including entries that have
        /// been deleted or added since the last save.
        /// </summary>
        private void SaveSettings()
        {
            UIToSettings();

            StringBuilder xml = new StringBuilder();
            XmlSerializer serializer = new XmlSerializer(typeof(clsSettings));

            using (StringWriter sw = new StringWriter(xml))
            {
                serializer.Serialize(sw, _settings);
            }
            _configRegKey.SetValue(SETTINGS_KEY, xml.ToString());

            _settingsDirty = false;
        }

        /// <summary>
        /// Picks the entry at SelectedItemMandant and collects every problem into one message; a
        /// booking year of 0 is the default left when no valid number was ever stored. Returns true
        /// only if no error was found.
        /// </summary>
        private bool ValidateSettings()
        {
            string error = string.Empty;

            clsSettings.FibuDocMandant mandant = null;
            if (_settings.SelectedItemMandant >= 0 && _settings.SelectedItemMandant < _settings.FibuDocMandanten.Count)
            {
                mandant = _settings.FibuDocMandanten[_settings.SelectedItemMandant];
            }

            if (mandant != null)
            {
                if (string.IsNullOrEmpty(mandant.FibuDocMdb) || !File.Exists(mandant.FibuDocMdb))
                {
                    error += "Die fibu-doc Datenbank konnte nicht gefunden werden" + System.Environment.NewLine;
                }
                if (mandant.FibuDocBookingYear == 0)
                {
                    error += "Ungültiges Buchungsjahr" + System.Environment.NewLine;
                }

            }
            else { error += "Kein fibu-doc-Mandant gewählt."; }
         
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show("Der vorgang konnte nicht gestartet werden. Bei der Prüfung der Einstellungen ist folgender Fehler aufgetreten:" + Environment.NewLine + Environment.NewLine + error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;

            }
            else return true;
        }

        private void btnSearchMdb_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofdMdb = new OpenFileDialog();
            ofdMdb.Filter = "fibu-doc Datenbankdatei (Microsoft Access/*.mdb)|*.mdb";
            ofdMdb.CheckFileExists = true;
            ofdMdb.CheckPathExists = true;
            ofdMdb.Multiselect = false;
            ofdMdb.Title = "Bitte wählen Sie die aktuelle fibu-doc Datenbankdatei aus";
            if (ofdMdb.ShowDialog(this) == DialogResult.OK)
            {
                // Setting the text fires SettingsTextChanged, which stores the path in the
                // selected entry and marks the settings dirty.
                txtMdb.Text = ofdMdb.FileName;
            }
        }

        private void ReadBookings()
        {
            if (!ValidateSettings()) return;

            btnRead.Enabled = false;
            // Month number 1 to 12, or 0 for the whole-year entry.
            int month = (cboBookingMonth.SelectedItem as BookingMonth).Month;

            if (_fbr == null)
            {
                _fbr = new FibuDocReader(_settings);
                _fbr.ConfigureMdb();

            }            
                        
            // Turning off column generation keeps only the designer's columns, bound to the
            // Booking properties through their DataPropertyName.
            dgvMain.AutoGenerateColumns = false;
            dgvMain.DataSource = _fbr.GetBookingsForMonth(month);

            // Refreshes the buttons: rows enable the transfer, and an empty result re-enables
            // reading.
            tabMain_SelectedIndexChanged(this, new EventArgs());
        }

        private void ReadAccounts()
        {
            if (!ValidateSettings()) return;

            btnRead.Enabled = false;

            if (_fbr == null)
            {
                _fbr = new FibuDocReader(_settings);
                _fbr.ConfigureMdb();

            }

            // Accounts are fetched once per reader; later calls reuse the cached list.
            if (_fbr.Accounts == null) _fbr.GetAccounts();

        }

        private void RunProcess()
        {
            if (!ValidateSettings()) return;
            // Ensures the reader exists and its accounts are loaded before the transfer needs
            // _fbr.Accounts.
            ReadAccounts();

            TransferProcess trp = new TransferProcess(_settings);
            // Transfers exactly the list last bound to the grid; the cast via "as" gives null if
            // the data source is not a List of Booking.
            trp.TransferBookings(dgvMain.DataSource as List<Booking>, _fbr.Accounts, _plugin);

            // Everything except btnClose, which sits outside tabMain, stays disabled until
            // UploadFinished re-enables it on failure.
            DisableUI();

        }

        private void DisableUI()
        {
            tabMain.Enabled = false;
            tabBookings.Enabled = false;
            tabSettings.Enabled = false;
            btnStart.Enabled = false;


        }

        private void EnableUI()
        {

            tabMain.Enabled = true;
            tabBookings.Enabled = true;
            tabSettings.Enabled = true;
            btnStart.Enabled = true;

        }

        /// <summary>
        /// Wird nach Abschluss der Übertragung aufgerufen und meldet das Ergebnis.
        /// Bei Erfolg wird das Formular geschlossen, sonst wird die Oberfläche wieder freigegeben.
        /// </summary>
        /// <param name="success"></param>
        public void UploadFinished(bool success)
        {
            Thread.Sleep(500);

            if (success)
            {
                // Close raises frmMain_FormClosing, which still asks about saving if settings are
                // dirty.
                DialogResult dr = MessageBox.Show(this, "Die Übertragung der fibu-doc Verschlagwortung an den Server war erfolgreich! Sie können die erfolgreiche Verarbeitung im Importbereich des Programs überprüfen.",
                                                  "fibu-doc Übertragung erfolgreich",
                                                  MessageBoxButtons.OK, MessageBoxIcon.Information);



                this.BringToFront();
                this.Close();
            }
            else
            {
                DialogResult dr = MessageBox.Show(this, "Die fibu-doc Verschlagwortung konnte nicht an den Server übertragen werden! Bitte wiederholen Sie den Vorgang. Starten Sie gegebenenfalls dratelor neu. Sollte der Fehler wiederholt auftreten, wenden Sie sich bitte an Ihren Software-Betreuer.", "Fehler bei fibu-doc Übertragung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                EnableUI();
                this.BringToFront();
            }
        }

        /// <summary>
        /// Setting the text boxes fires SettingsTextChanged when their text differs, which writes
        /// the same values back and marks the settings dirty. The labels on the bookings tab follow
        /// the selection, and the year label only changes for years above 0.
        /// </summary>
        private void cboMandant_SelectedIndexChanged(object sender, EventArgs e)
        {
            clsSettings.FibuDocMandant mandant = cboMandant.SelectedItem as clsSettings.FibuDocMandant;
            if (mandant != null)
            {
                txtBookingYear.Text = mandant.FibuDocBookingYear.ToString();
                txtMdb.Text = mandant.FibuDocMdb;
                _settings.SelectedItemMandant = cboMandant.Items.IndexOf(mandant);

                if (mandant.FibuDocBookingYear > 0) lblInfoBookingYear.Text = "Buchungsjahr: " + mandant.FibuDocBookingYear.ToString();
                lblBookings_SelectedMandant.Text = mandant.FibuDocMandantName;
            }
            else
            {
                txtBookingYear.Text = "";
                txtMdb.Text = "";
            }
        }

        private void btnDelMandant_Click(object sender, EventArgs e)
        {
            clsSettings.FibuDocMandant mandant = cboMandant.SelectedItem as clsSettings.FibuDocMandant;
            // Removal affects only the combo; _settings sees it on the next UIToSettings call.
            if (mandant != null) cboMandant.Items.Remove(mandant);

            if (cboMandant.Items.Count > 0) cboMandant.SelectedIndex = 0;
            else
            {
                txtBookingYear.Text = "";
                txtMdb.Text = "";
            }
        }

        /// <summary>
        /// Runs when focus leaves the combo and turns a typed, unknown name into a new entry that
        /// takes over the current path and year from the text boxes.
        /// </summary>
        private void cboMandant_Leave(object sender, EventArgs e)
        {
            // Benutzerdefinierten Mandanten-Namen anlegen ... 

            string mandantName = cboMandant.Text;
            if (string.IsNullOrEmpty(mandantName)) return;

            bool exists = false;
            foreach (clsSettings.FibuDocMandant mandant in cboMandant.Items)
            {
                // Matching is case-insensitive via ToUpper, so typing "FIRMA a" when "Firma A"
                // exists adds nothing.
                if (mandant.FibuDocMandantName.ToUpper() == mandantName.ToUpper()) exists = true;
            }

            if (!exists)
            {
                clsSettings.FibuDocMandant mandant = new clsSettings.FibuDocMandant();
                mandant.FibuDocMandantName = cboMandant.Text;
                mandant.FibuDocMdb = txtMdb.Text;
                try
                {
                    mandant.FibuDocBookingYear = Convert.ToInt32(txtBookingYear.Text);
                }
                catch { }

                cboMandant.Items.Add(mandant);
                cboMandant.SelectedIndex = cboMandant.Items.IndexOf(mandant);
            }
        }
    }
}
