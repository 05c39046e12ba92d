/*
 * Loads the interface settings through SettingsHelper, shows them in the form, and writes them
 * back to disk when the user saves or closes. Settings shared by every config (database instance,
 * database name, institution password, server URL, two flags) sit in text boxes and check boxes
 * and are copied into _settings. The per-config fields are data-bound to whichever
 * CKSystemSettings is selected in cboConfigs, and the grid edits that config's default or custom
 * import mappings through a BindingList. A save copies the UI into _settings, validates it
 * (creating transfer folders on request), sorts the configs, stores the file and calls
 * CfgGenerator. The _settingsDirty flag links the edit handlers to the prompt shown on closing.
 */
using dratelor.zenralia.Common.Helper;
using dratelor.zenralia.Common.Settings;
using System;
using Telerik.WinControls.UI.Localization;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace dratelor.zenralia.Admin
{

    public partial class frmMain : Form
    {

        #region members
        /// <summary>
        /// Reads and writes the settings file named in the constructor; it also checks default
        /// mappings in LoadMappingData.
        /// </summary>
        SettingsHelper _settingsHelper = null;
        /// <summary>
        /// Settings being edited: replaced on load, changed in place by the handlers, and passed
        /// whole to the save and to CfgGenerator.
        /// </summary>
        dratelor.zenralia.Common.Settings.CKSettings _settings = null;
        /// <summary>
        /// Set by every edit path and cleared only after a successful save; when it is true,
        /// closing asks whether to save first.
        /// </summary>
        bool _settingsDirty = false;
        /// <summary>
        /// Starts true so that text assigned while loading or while rebinding a config is not
        /// copied back by SettingsTextChanged; frmMain_Load and cboConfigs_SelectedIndexChanged
        /// clear it when they finish.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Values offered in the DocType combo column of the grid.
        /// </summary>
        List<string> _docTypesList = null;
        /// <summary>
        /// Wraps _settings.SystemSettings, so adding or removing through this list changes the
        /// stored list directly; it must be rebuilt whenever that list is replaced.
        /// </summary>
        private BindingList<CKSystemSettings> _ckInterfaceSystemsList = null;
        /// <summary>
        /// Records which mapping list the grid shows, so the context menu can tell editable custom
        /// rows from default rows.
        /// </summary>
        private enum ListOrigin { 
            DefaultMappings,
            CustomMappings
        }
        private ListOrigin _currentListOrigin = ListOrigin.DefaultMappings;
        /// <summary>
        /// Wraps the mapping list of the current config that the grid is bound to; row edits, added
        /// rows and copied rows land in that config's list.
        /// </summary>
        private BindingList<CKImportMapping> _currentImportMappings = null;
        /// <summary>
        /// Config selected in cboConfigs, or null when none is selected; the toolbar menu commands
        /// and the transfer path lookup act on it.
        /// </summary>
        private CKSystemSettings _currentSystemSettings = null;
        #endregion

        /// <summary>
        /// The settings file is looked up in the folder of the executing assembly, not the current
        /// working directory.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();

            string startUpPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            string settingsFileName = Path.Combine(startUpPath, "dratelor.zenralia.settings.xml");

            _settingsHelper = new SettingsHelper(settingsFileName);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closing runs frmMain_FormClosing, which handles any unsaved changes.
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // OK does not save by itself: it closes the form through the cancel button, and the
            // closing handler offers to save when there are unsaved changes.
            btnCancel.PerformClick();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Unlike OK, this saves and keeps the form open.
            SaveSettings();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // KeyPreview lets the form see keys before the focused control, including the Alt+G
            // shortcut handled in ProcessCmdKey.
            this.KeyPreview = true;

            // Puts a formatted, read-only hint into txtInfoCk with sample values for the database
            // instance and name, including how to address a remote server.
            this.txtInfoCk.Rtf = @"{\rtf1\ansi\ansicpg1252\deff0\nouicompat\deflang1031{\fonttbl{\f0\fnil\fcharset0 MS Sans Serif;}{\f1\fnil\fcharset0 Courier New;}{\f2\fnil\fcharset0 Microsoft Sans Serif;}{\f3\fnil\fcharset0 Calibri;}}
{\*\generator Riched20 10.0.10586}\viewkind4\uc1 
\pard\sl240\slmult1\f0\fs18\lang7 Hinweis zu den Standardwerten f\'fcr die CK-Schnittstelle:\par
Datenbankinstanz: \tab\f1 .\\CKTWHEALTH\f0\par
Datenbankname: \tab\f1 DentalDB\par
\par
\f0 F\'fcr Remotezugriff verwenden Sie bitte als Datenbankinstanz:\f2  \f1 REMOTESERVER\\CKTWHEALTH,6433\par
\f0 Statt REMOTESERVER setzen Sie den tats\'e4chlichen Servernamen ein.\f3\fs22\par

\pard\sa200\sl276\slmult1\par
}";

            // Sets a static provider, so every Telerik grid in the process shows German texts from
            // now on, not only dgvMain.
            Telerik.WinControls.Localization.LocalizationProvider<Telerik.WinControls.UI.Localization.RadGridLocalizationProvider>.CurrentProvider = new RadGridLocalizationGerman();


            // The grid's DocType column is bound to this list, so a row can only pick one of these
            // two values.
            _docTypesList = new List<string>();
            _docTypesList.Add("PATIENT");
            _docTypesList.Add("INSTITUT");

            (this.dgvMain.Columns["DocType"] as GridViewComboBoxColumn).DataSource = _docTypesList;

            // A missing settings file is treated as a first start and handled quietly; any other
            // read error also shows a message box. In both cases the form goes on with default
            // settings.
            bool bLoadingError = false;
            try
            {
                _settings = _settingsHelper.ReadSettings();
            }
            catch (SettingsFileNotFoundException)
            {
                bLoadingError = true;
            }
            catch (Exception)
            {
                bLoadingError = true;
                MessageBox.Show("Beim Lesen der Konfigurationseinstellungen ist ein Fehler aufgetreten.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // If reading failed, _settings is still null here, so a new empty settings object is
            // created.
            if (_settings == null) _settings = new CKSettings();

            // SettingsToUI also binds cboConfigs to the config list, which can change the
            // selection while _isLoading is still true.
            SettingsToUI();
            // Whatever SettingsToUI triggered, the loaded state counts as unchanged unless
            // defaults had to be used.
            _settingsDirty = false;
            if (bLoadingError)
            {
                // mark the settings as dirty as we use some defaults and allow them to be saved to disk
                _settingsDirty = true;
            }

            // The first selected config is bound explicitly here, after _isLoading is cleared.
            // When a config exists, this call also sets _settingsDirty to true.
            _isLoading = false;
            cboConfigs_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Handles TextChanged of the instance, database name and server URL boxes. It copies the
        /// whole shared block, both check boxes included, into _settings, so a change in any one of
        /// these boxes also takes the current check box states along.
        /// </summary>
        private void SettingsTextChanged(object sender, EventArgs e)
        {
            // Skips values assigned from code while settings are being loaded or a config is being
            // rebound.
            if (_isLoading) return;

            _settings.CKDbInstance = txtCkDbInstance.Text;
            _settings.CKDbName = txtCkDbName.Text;
            _settings.CKDbInstitutionPassword = txtCkDbInstitutionPassword.Text;
            _settings.CKDeactivatePostbuch = chkCKDeactivatePostbuch.Checked;

            _settings.GlobalBarcodeImport = chkGlobalBarcodeImport.Checked;

            _settings.ServerUrl = txtServer.Text;

            _settingsDirty = true;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Yes saves and closes only if the save worked, No closes without saving, and Cancel
            // keeps the form open.
            if (_settingsDirty)
            {
                DialogResult result = MessageBox.Show("Die Einstellungen wurden noch nicht gespeichert. Möchten Sie dies jetzt tun?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                
                if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (result == DialogResult.Yes)
                {
                    SaveSettings();
                    // SaveSettings clears the flag only after validation passed and the file was
                    // written, so a flag still set here means the save failed and the form must
                    // stay open.
                    if(_settingsDirty)
                    {
                        e.Cancel = true;
                    }
                }
            }
            else
            {
                // With nothing to save, validation still runs on close so the user sees the
                // problems and missing transfer folders can be created; its result does not stop
                // the form from closing.
                ValidateSettings();
            }
        }

        /// <summary>
        /// Copies the shared settings into the controls and binds the config combo. An empty stored
        /// value leaves its text box unchanged, while both check boxes are always set.
        /// </summary>
        private void SettingsToUI()
        {
            if (!String.IsNullOrEmpty(_settings.CKDbInstance))
            {
                this.txtCkDbInstance.Text = _settings.CKDbInstance;
            }
            if (!String.IsNullOrEmpty(_settings.CKDbName))
            {
                this.txtCkDbName.Text = _settings.CKDbName;
            }
            if (!String.IsNullOrEmpty(_settings.CKDbInstitutionPassword))
            {
                this.txtCkDbInstitutionPassword.Text = _settings.CKDbInstitutionPassword;
            }

            this.chkCKDeactivatePostbuch.Checked = _settings.CKDeactivatePostbuch;
            this.chkGlobalBarcodeImport.Checked = _settings.GlobalBarcodeImport;
            if (!String.IsNullOrEmpty(_settings.ServerUrl))
            {
                this.txtServer.Text = _settings.ServerUrl;
            }

            // check if systemSettings are already setup
            if (_settings.SystemSettings == null) _settings.SystemSettings = new List<CKSystemSettings>();

            //bindingList of systemSettings
            _ckInterfaceSystemsList = new BindingList<CKSystemSettings>(_settings.SystemSettings);

            // Binding the combo to the wrapper list means configs added or removed through
            // _ckInterfaceSystemsList show up in the drop-down list.
            cboConfigs.ComboBox.DataSource = _ckInterfaceSystemsList;            
        }

        /// <summary>
        /// Copies the shared settings from the controls into _settings, so the password box and the
        /// check boxes also reach the save; no TextChanged handler is attached to them.
        /// </summary>
        private void UIToSettings()
        {
            _settings.CKDbInstance = this.txtCkDbInstance.Text;
            _settings.CKDbName = this.txtCkDbName.Text;
            _settings.CKDbInstitutionPassword = this.txtCkDbInstitutionPassword.Text;
            _settings.CKDeactivatePostbuch = this.chkCKDeactivatePostbuch.Checked;
            _settings.GlobalBarcodeImport = this.chkGlobalBarcodeImport.Checked;
            _settings.ServerUrl = this.txtServer.Text;
        }

        /// <summary>
        /// The steps run in this order: take over the UI values, validate, sort and rebind the
        /// configs, write the file, generate the config output, and only then clear the dirty flag.
        /// </summary>
        private void SaveSettings()
        {
            UIToSettings();

            // Validation can show dialogs and create folders on disk; when it fails, nothing is
            // written and the dirty flag stays set.
            if (ValidateSettings())
            {
                try
                {
                    if (_settings.SystemSettings != null)
                    {
                        // Configs are written in ascending DratelorSystemId order. OrderBy builds a
                        // new list that replaces the stored one.
                        _settings.SystemSettings = _settings.SystemSettings.OrderBy(x => x.DratelorSystemId).ToList();
                        // The sorted list is a new object, so the wrapper and the combo's data
                        // source are rebuilt to point at it; otherwise later adds and removes
                        // would change the old, discarded list.
                        _ckInterfaceSystemsList = new BindingList<CKSystemSettings>(_settings.SystemSettings);
                        // The selection is saved before rebinding, because a new data source
                        // resets the combo's selection, and it is set again afterwards.
                        CKSystemSettings selectedSystemSettings = _currentSystemSettings;
                        cboConfigs.ComboBox.DataSource = _ckInterfaceSystemsList;
                        cboConfigs.SelectedItem = selectedSystemSettings;
                    }
                    // CfgGenerator runs only after the settings file was written; if either step
                    // throws, the error is shown and the flag stays dirty.
                    _settingsHelper.SaveSettings(_settings);                    
                    CfgGenerator.GenerateCfg(_settings);
                    // Selection changes during the rebinding above can set the flag again, so it
                    // is cleared only at the very end.
                    _settingsDirty = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Fehler beim Speichern der Einstellungen. Details: " + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }               
            }
        }

        /// <summary>
        /// Collects every problem into one text and shows it in a single message box; returns true
        /// only when that text stays empty. Checking folders has side effects, because it creates
        /// missing folders.
        /// </summary>
        private bool ValidateSettings()
        {
            // Each check adds its own line, so several problems are reported together.
            string errorMessage = String.Empty;

            // validate zenralia settings
            if (String.IsNullOrEmpty(_settings.CKDbInstance))
            {
                errorMessage += "Keine CK-Datenbankinstanz angegeben." + Environment.NewLine;
            }
            if (String.IsNullOrEmpty(_settings.CKDbName))
            {
                errorMessage += "Kein CK-Datenbankname angegeben." + Environment.NewLine;
            }

            // validate dratelor and customer settings
            if (_settings.SystemSettings == null || _settings.SystemSettings.Count == 0)
            {
                // With no configs at all, the per-config folder checks are skipped.
                errorMessage += "Keine Mandantenkonfiguration angelegt. Es muss mindestens eine Konfiguration angelegt werden." + Environment.NewLine;
            }
            else
            {
                // Holds the IDs of the configs checked so far. For IDs 1, 2, 1, the third config
                // is reported as a duplicate because 1 is already in the list when its turn comes.
                List<int> drateLorSystemIds = new List<int>();

                foreach (CKSystemSettings ckSystemSettings in _settings.SystemSettings)
                {
                    // check values for each config
                    if (String.IsNullOrEmpty(ckSystemSettings.SystemName)
                        || String.IsNullOrEmpty(ckSystemSettings.TransferPath)
                        || drateLorSystemIds.Contains(ckSystemSettings.DratelorSystemId))
                    {
                        // Missing name, missing transfer path and duplicate ID all add the same
                        // message, once for each config that has any of them.
                        errorMessage += "Mandantenkonfiguration unvollständig. Bitte geben Sie mindestens eine gültige/eindeutige dratelor Mandanten-ID, einen Namen und einen Transferordner an." + Environment.NewLine;
                    }

                    // check if TransferPath exists, try to create if not
                    if (!Directory.Exists(ckSystemSettings.TransferPath))
                    {
                        // Asks once for each config whose transfer folder is missing; OK creates
                        // it with its subfolders, Cancel reports the folder as not found.
                        DialogResult result = MessageBox.Show(string.Format("Der angebene Transferordner {0} existiert nicht und wird nun angelegt. Möchten Sie fortfahren?", ckSystemSettings.TransferPath), Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (result == DialogResult.OK)
                        {
                            // try to create dirs
                            try
                            {                               
                                // CreateDirectory also creates missing parent folders, and the six
                                // subfolders are created inside the transfer folder.
                                Directory.CreateDirectory(ckSystemSettings.TransferPath);
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "Patient"));
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "Barcode"));
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "dvImport"));
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "backup"));
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "target"));
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "log"));
                            }
                            catch (Exception ex)
                            {
                                // A failure to create the folders is reported, and checking goes
                                // on with the next config.
                                errorMessage += string.Format("Transferordner {0} konnte nicht angelegt werden.{1}Details:{2}{3}", ckSystemSettings.TransferPath, Environment.NewLine, ex.Message, Environment.NewLine);
                            }                          
                        }
                        else
                        {
                            // Declining folder creation makes validation fail for this config.
                            errorMessage += string.Format("Transferordner {0} nicht gefunden.", ckSystemSettings.TransferPath) + Environment.NewLine;
                        }
                    }
                    else
                    {
                        // For an existing transfer folder, only the missing subfolders are
                        // created, without asking.
                        try
                        {
                            // Each subfolder is checked separately, so a folder left incomplete
                            // earlier gets only the parts it lacks.
                            if (!Directory.Exists(Path.Combine(ckSystemSettings.TransferPath, "Patient")))
                            {
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "Patient"));
                            }
                            if (!Directory.Exists(Path.Combine(ckSystemSettings.TransferPath, "Barcode")))
                            {
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "Barcode"));
                            }
                            if (!Directory.Exists(Path.Combine(ckSystemSettings.TransferPath, "backup")))
                            {
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "backup"));
                            }
                            if (!Directory.Exists(Path.Combine(ckSystemSettings.TransferPath, "target")))
                            {
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "target"));
                            }
                            if (!Directory.Exists(Path.Combine(ckSystemSettings.TransferPath, "dvImport")))
                            {
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "dvImport"));
                            }
                            if (!Directory.Exists(Path.Combine(ckSystemSettings.TransferPath, "log")))
                            {
                                Directory.CreateDirectory(Path.Combine(ckSystemSettings.TransferPath, "log"));
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure here is reported without stopping the checks of the other
                            // configs.
                            errorMessage += string.Format("Importordner konnten nicht im Transferordner {0} angelegt werden.{1}Details:{2}{3}", ckSystemSettings.TransferPath, Environment.NewLine, ex.Message, Environment.NewLine);
                        }

                        
                    }

                    // The ID is recorded after all checks on this config, so the duplicate test
                    // only compares it with earlier configs.
                    drateLorSystemIds.Add(ckSystemSettings.DratelorSystemId);
                }
            }

            // The message box is shown only when at least one check failed.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                MessageBox.Show("Bei der Prüfung der Einstellungen ist folgender Fehler aufgetreten:" + Environment.NewLine + Environment.NewLine + errorMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
            return true;
        }

        /// <summary>
        /// loads the mapping data for selected systemId and shows it in DataGrid
        /// </summary>
        private void LoadMappingData()
        {
           // With no config selected, the grid keeps its current data source;
           // cboConfigs_SelectedIndexChanged clears it for that case.
           if (_currentSystemSettings != null)
            {
                // The radio buttons choose which of the config's two mapping lists the grid edits.
                if (this.radDefaultMappings.Checked)
                {           
                    var defaultMappings = _currentSystemSettings.DefaultMappings;
                    // The default list is run through SettingsHelper.ValidateDefaultMappings and
                    // the result is stored back on the config before the grid is bound to it.
                    _currentSystemSettings.DefaultMappings = _settingsHelper.ValidateDefaultMappings(defaultMappings);
                    _currentImportMappings = new BindingList<CKImportMapping>(_currentSystemSettings.DefaultMappings);
                    dgvMain.DataSource = _currentImportMappings;

                    // Default rows get no context menu.
                    _currentListOrigin = ListOrigin.DefaultMappings;

                    // disable editing for each column
                    foreach (Telerik.WinControls.UI.GridViewDataColumn column in this.dgvMain.Columns)
                    {
                        (column as GridViewColumn).ReadOnly = true;
                    }
                    (this.dgvMain.Columns["Activated"] as GridViewColumn).ReadOnly = false;
                    // In default mode, rows can only be switched on or off: every column except
                    // Activated is read-only, and rows can be neither deleted nor added.
                    this.dgvMain.AllowDeleteRow = false;
                    this.btnAddRow.Enabled = false;
                }
                else
                {
                    // The grid edits the config's custom list through this wrapper, so changes in
                    // the grid change that list.
                    _currentImportMappings = new BindingList<CKImportMapping>(_currentSystemSettings.CustomMappings);
                    dgvMain.DataSource = _currentImportMappings;

                    // Custom rows get the copy and delete context menu.
                    _currentListOrigin = ListOrigin.CustomMappings;

                    // enable editing for each column
                    foreach (Telerik.WinControls.UI.GridViewDataColumn column in this.dgvMain.Columns)
                    {
                        (column as GridViewColumn).ReadOnly = false;
                    }

                    // In custom mode, every column can be edited, including TemplateId, which
                    // dgvMain_RowValidating then checks.
                    btnAddRow.Enabled = true; 

                    this.dgvMain.AllowDeleteRow = true;
                }
            }            
        }

        /// <summary>
        /// Both radio buttons raise CheckedChanged when the choice changes, so the grid is reloaded
        /// once for each.
        /// </summary>
        private void radDefaultMappings_CheckedChanged(object sender, EventArgs e)
        {
            LoadMappingData();
        }

        private void radCustomMappings_CheckedChanged(object sender, EventArgs e)
        {
            LoadMappingData();
        }

        /// <summary>
        /// Lets the user pick the transfer folder of the selected config.
        /// </summary>
        private void btnLookupTransferPath_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true;
                dialog.Description = "CK-Übergabeordner (Transferpfad) wählen";
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                // The chosen path is written to the config object, not to txtTransferPath; with no
                // config selected, the choice is dropped.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Guards against a missing config.
                    if(_currentSystemSettings != null)
                    {
                        _currentSystemSettings.TransferPath = dialog.SelectedPath;
                    }
                }
            }
        }

        /// <summary>
        /// Switches every row of the list the grid shows, whether default or custom.
        /// </summary>
        private void btnActivateAll_Click(object sender, EventArgs e)
        {
            _settingsDirty = true;
            SetActivationState(true);
        }

        /// <summary>
        /// Switches off every row of the list the grid shows.
        /// </summary>
        private void btnDeactivateAll_Click(object sender, EventArgs e)
        {
            _settingsDirty = true;
            SetActivationState(false);
        }

        /// <summary>
        /// Activates only rows with a first folder level and no second or third. For example,
        /// Level1 set with Level2 and Level3 empty becomes active, while a row with Level1 and
        /// Level2 set becomes inactive.
        /// </summary>
        private void btnActivateFirstLevel_Click(object sender, EventArgs e)
        {
            // The flag is set even when no list is loaded.
            _settingsDirty = true;
            if (_currentImportMappings != null)
            {
                foreach (CKImportMapping mapping in _currentImportMappings)
                {
                    // The check looks at emptiness only; a row whose Level1 is empty is
                    // deactivated as well.
                    if (!String.IsNullOrEmpty(mapping.FolderLevel1) && String.IsNullOrEmpty(mapping.FolderLevel2) && String.IsNullOrEmpty(mapping.FolderLevel3))
                    {
                        mapping.Activated = true;
                    }
                    else
                    {
                        mapping.Activated = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets every row to the same Activated value; with no list loaded, it does nothing.
        /// </summary>
        private void SetActivationState(bool state)
        {
            if (_currentImportMappings != null)
            {
                foreach (CKImportMapping mapping in _currentImportMappings)
                {
                    mapping.Activated = state;
                }
            }
        }

        /// <summary>
        /// Runs before the grid commits a row; a failed check shows a message and cancels, so the
        /// user stays on the row until it is corrected.
        /// </summary>
        private void dgvMain_RowValidating(object sender, Telerik.WinControls.UI.RowValidatingEventArgs e)
        {
            // Rows not bound to a mapping are not checked.
            if (e.Row == null) return;

            CKImportMapping mapping = e.Row.DataBoundItem as CKImportMapping;

            if (mapping == null) return;

            // Template IDs below 10000 are refused only in custom mode, so default rows keep their
            // low IDs. For example, 9999 is refused and 10000 is accepted.
            if(mapping.TemplateId < 10000 && radCustomMappings.Checked)
            {
                MessageBox.Show($"TemplateID {mapping.TemplateId} ist ungültig. Nur eindeutige Werte ab 10000 dürfen verwendet werden!");
                e.Cancel = true;
                return;
            }

            // The row being checked is part of the current list, so a unique ID gives a count of
            // exactly 1, and one other row with the same ID gives 2.
            var mappingsList = _currentImportMappings.Where(m => m.TemplateId == mapping.TemplateId);

            if (mappingsList.Count() != 1)
            {
                MessageBox.Show("Angegebene TemplateID ist doppelt. Bitte verwenden Sie eine eindeutige TemplateID.");
                e.Cancel = true;
                return;
            }

            // A row must have a type chosen from the DocType combo.
            if (String.IsNullOrEmpty(mapping.DocType))
            {
                MessageBox.Show("Typ muß ausgewählt werden!");
                e.Cancel = true;
                return;
            }

            // Folder levels must be filled in order: a second level needs a first, and a third
            // needs a second.
            if (String.IsNullOrEmpty(mapping.FolderLevel1) && !String.IsNullOrEmpty(mapping.FolderLevel2))
            {
                MessageBox.Show("Es ist eine zweite Ordnerebene konfiguriert, allerdings fehlt ein Wert für die erste Ordnerebene. Bitte korrigieren Sie Ihre Eingaben.");
                e.Cancel = true;
                return;
            }

            if (String.IsNullOrEmpty(mapping.FolderLevel2) && !String.IsNullOrEmpty(mapping.FolderLevel3))
            {
                MessageBox.Show("Es ist eine dritte Ordnerebene konfiguriert, allerdings fehlt ein Wert für die zweite Ordnerebene. Bitte korrigieren Sie Ihre Eingaben.");
                e.Cancel = true;
                return;
            }

            // Only a row that passes every check marks the settings as changed.
            _settingsDirty = true;
        }

        /// <summary>
        /// The new row gets the next free template ID; the grid is then rebound through the
        /// selection handler, which rebuilds the grid's list wrapper.
        /// </summary>
        private void btnAddRow_Click(object sender, EventArgs e)
        {
            CKImportMapping mapping = new CKImportMapping();
            // This must run before the Add, because GetNextTemplateId reads the list as it is.
            mapping.TemplateId = GetNextTemplateId();
            _currentImportMappings.Add(mapping);
            cboConfigs_SelectedIndexChanged(sender, e);
            _settingsDirty = true;
        }

        /// <summary>
        /// Returns 10000 for an empty list or when the highest ID is 0, and otherwise the highest
        /// ID plus one. For example, IDs 10000 and 10004 give 10005, because gaps are not reused.
        /// </summary>
        private int GetNextTemplateId()
        {
            if (_currentImportMappings.Count == 0) return 10000;

            int highestTemplateId = _currentImportMappings.Max(m => m.TemplateId);

            if (highestTemplateId == 0) return 10000;

            return ++highestTemplateId;
        }

        /// <summary>
        /// Alt+G shows the FolderType and DocumentType columns, which start hidden; nothing in this
        /// form hides them again. Every key then goes on to the normal handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (keyData.Equals(Keys.G | Keys.Alt))
            {
                this.dgvMain.Columns["DocumentType"].IsVisible = this.dgvMain.Columns["FolderType"].IsVisible = true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        private void dgvMain_ContextMenuOpening(object sender, ContextMenuOpeningEventArgs e)
        {
            // Default mappings get no context menu; for custom mappings, the default items are
            // replaced by Copy and Delete.
            if (_currentListOrigin == ListOrigin.DefaultMappings) e.Cancel = true;

            e.ContextMenu.Items.Clear();
            RadMenuItem copyCommand = new RadMenuItem("Kopieren");
            copyCommand.Click += new EventHandler(copyCommand_Click);
            e.ContextMenu.Items.Add(copyCommand);

            RadMenuItem deleteCommand = new RadMenuItem("Löschen");
            deleteCommand.Click += new EventHandler(deleteCommand_Click);
            e.ContextMenu.Items.Add(deleteCommand);
        }

        /// <summary>
        /// Copies the first selected row into a new row at the end of the current list, with a
        /// fresh template ID and all other fields taken over.
        /// </summary>
        private void copyCommand_Click(object sender, EventArgs e)
        {
            if (dgvMain.SelectedRows.Count > 0)
            {
                // create a copy of the selected row as a new row
                CKImportMapping sourceMapping = dgvMain.SelectedRows[0].DataBoundItem as CKImportMapping;     
                // Every field except TemplateId is copied, so the copy keeps the folder levels and
                // activation of its source row.
                CKImportMapping newMapping = new CKImportMapping();
                newMapping.TemplateId = GetNextTemplateId();
                newMapping.DocType = sourceMapping.DocType;
                newMapping.Activated = sourceMapping.Activated;
                newMapping.Description = sourceMapping.Description;
                newMapping.DocumentType = sourceMapping.DocumentType;
                newMapping.FolderLevel1 = sourceMapping.FolderLevel1;
                newMapping.FolderLevel2 = sourceMapping.FolderLevel2;
                newMapping.FolderLevel3 = sourceMapping.FolderLevel3;
                newMapping.FolderType = sourceMapping.FolderType;
                _currentImportMappings.Add(newMapping);
                _settingsDirty = true;
            }
        }

        /// <summary>
        /// Deletes the grid's current row, which removes its mapping from the bound list.
        /// </summary>
        private void deleteCommand_Click(object sender, EventArgs e)
        {
            _settingsDirty = true;
            dgvMain.CurrentRow.Delete();
        }

        /// <summary>
        /// After the user confirms, writes the marker file that requests a transfer of all patients
        /// without folder structures.
        /// </summary>
        private void btnAllePatientenOhneStruktur_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Hinweis: Die Patientenübernahme benötigt je nach Geschwindigkeit des Systems und Anzahl der Patienten lange und kann zu verringerter Arbeitsgeschwindigkeit der übrigen Programme führen. Pro Patient kann im Mittel von 5 Sek. Verarbeitungszeit ausgegangen werden! Empfehlung: Starten Sie die Übernahme der Patienten vor dem Wochenende. Die Übernahme kann nach dem Start nicht mehr abgebrochen werden! Jetzt starten?", "Patienten-Übernahme ohne Unterstrukturen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                // Answering No leaves the transfer folder untouched.
                return;
            }

            WritePatientFile(false);
        }

        /// <summary>
        /// Same as the command above, but the marker file asks for folder structures to be
        /// included; the warning mentions a restart because of changed document paths.
        /// </summary>
        private void btnAllePatientenMitStruktur_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Achtung: Falls Sie Änderungen an den Dokumentpfaden vorgenommen haben, stellen Sie bitte sicher, dass Sie den dratelor Server vor Ausführung dieser Funktion neu gestartet haben!" + Environment.NewLine + Environment.NewLine + Environment.NewLine + "Hinweis: Die Patientenübernahme benötigt je nach Geschwindigkeit des Systems und Anzahl der Patienten/Ordner lange und kann zu verringerter Arbeitsgeschwindigkeit der übrigen Programme führen. Pro Patient kann im Mittel von 30 Sek. Verarbeitungszeit ausgegangen werden! Empfehlung: Starten Sie die Übernahme der Patienten vor dem Wochenende. Die Übernahme kann nach dem Start nicht mehr abgebrochen werden! Jetzt starten?", "Patienten-Übernahme mit Unterstrukturen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            WritePatientFile(true);
        }


        /// <summary>
        /// Writes Patient/ALL.XML into the transfer folder shown in txtTransferPath, which is the
        /// path of the selected config.
        /// </summary>
        private void WritePatientFile(bool includeFolderStructure)
        {
            // Without an existing transfer folder, only an error is shown; no folder is created.
            if (!Directory.Exists(txtTransferPath.Text))
            {
                MessageBox.Show("Transferverzeichnis nicht gefunden. Bitte tragen Sie ein gültiges Transferverzeichnis ein und versuchen Sie es erneut!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                string dirPatients = Path.Combine(txtTransferPath.Text, "Patient");
                if (!Directory.Exists(dirPatients))
                    Directory.CreateDirectory(dirPatients);

                // FileMode.Create replaces an existing ALL.XML, so starting either command again
                // overwrites the earlier request.
                string filePath = Path.Combine(dirPatients, "ALL.XML");
                using (FileStream fs = new FileStream(filePath, FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                {
                    // The file is written with Encoding.Default as its text encoding.
                    using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(fs, System.Text.Encoding.Default))
                    {
                        writer.WriteStartDocument();

                        // Writes import/data/object with Patientennummer set to -1 and
                        // includeFolderStructure set to true or false.
                        writer.WriteStartElement("import");
                        writer.WriteStartElement("data");
                        writer.WriteStartElement("object");
                        writer.WriteAttributeString("Patientennummer", "-1");

                        if (includeFolderStructure)
                            writer.WriteAttributeString("includeFolderStructure", "true");
                        else
                            writer.WriteAttributeString("includeFolderStructure", "false");

                        // Endelement object
                        writer.WriteEndElement();
                        // Endelement data
                        writer.WriteEndElement();
                        // Endelement import
                        writer.WriteEndElement();

                        writer.WriteEndDocument();
                    }
                    fs.Close(); 
                }     
                MessageBox.Show("Es wurde eine Importdatei zur Verarbeitung aller Patienten aus computer konkret erstellt. " + Environment.NewLine + "Sobald Sie die dratelor-Dienste starten, wird die Datei verarbeitet und dadurch sämtliche Patientenakten in dratelor eingelesen.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Allows only the digits 1 to 9; with MaxLength 1, the ID is a single digit. Backspace and
        /// other control keys are not digits, so they are blocked as well.
        /// </summary>
        private void txtDratelorSystemId_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) || e.KeyChar == '0')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Allows any single digit, 0 included; non-digit keys are blocked.
        /// </summary>
        private void txtZenraliaSystemId_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebinds the per-config fields and the grid to the selected config, or clears and
        /// disables them when nothing is selected. Other handlers call it directly to refresh the
        /// form after the config list changes.
        /// </summary>
        private void cboConfigs_SelectedIndexChanged(object sender, EventArgs e)
        {
            CKSystemSettings selectedCkInterfaceSystemSettings = (this.cboConfigs.SelectedItem as CKSystemSettings);
            
            // Old bindings are removed first, because adding a second binding for the same
            // property of a control throws.
            this.txtDrateLorSystemId.DataBindings.Clear();
            this.txtZenraliaSystemId.DataBindings.Clear();
            this.txtSystemName.DataBindings.Clear();
            this.txtTransferPath.DataBindings.Clear();
            this.chkGlobalImportUser.DataBindings.Clear();
            
            if (selectedCkInterfaceSystemSettings != null)
            {
                // Suppresses SettingsTextChanged while bound values are pushed into the text
                // boxes.
                _isLoading = true;

                _currentSystemSettings = selectedCkInterfaceSystemSettings;
                this.tsRemoveConfig.Enabled = true;
                this.tsToolCommands.Enabled = true; 
                
                // These bindings write the text box contents back into the selected config object,
                // so the ID, name and transfer path fields edit that config directly.
                this.txtDrateLorSystemId.DataBindings.Add("Text", _currentSystemSettings, "DratelorSystemId");
                this.txtZenraliaSystemId.DataBindings.Add("Text", _currentSystemSettings, "ZenraliaSystemId");
                this.txtSystemName.DataBindings.Add("Text", _currentSystemSettings, "SystemName");
                this.txtTransferPath.DataBindings.Add("Text", _currentSystemSettings, "TransferPath");
                this.chkGlobalImportUser.DataBindings.Add("Checked", _currentSystemSettings, "GlobalImport");

                // Loads default or custom mappings, depending on the radio button.
                LoadMappingData();

                //enable doc path controls
                foreach (Control control in this.tabDocPaths.Controls)
                {
                    // The toolbar is one of these controls, so it is switched on again here
                    // together with the rest of the tab.
                    control.Enabled = true;
                }

                _isLoading = false;
                // Selecting or rebinding a config counts as a change.
                _settingsDirty = true;
            }
            else
            {
                _currentSystemSettings = null;

                // With no config, the fields are cleared and the check box is set, showing the
                // values a first config starts with.
                this.txtZenraliaSystemId.Text = "";
                this.txtDrateLorSystemId.Text = "";
                this.txtSystemName.Text = "";
                this.txtTransferPath.Text = "";
                this.chkGlobalImportUser.Checked = true;

                //deactivate doc path tab
                foreach (Control control in this.tabDocPaths.Controls)
                {
                    control.Enabled = false;
                }

                // Unbinding the grid keeps it from showing the mappings of a config that was
                // removed.
                dgvMain.DataSource = null;
                this.tsRemoveConfig.Enabled = false;
                this.tsToolCommands.Enabled = false;
                // The loop above also disabled the toolbar, so the toolbar, the add button and the
                // combo are switched back on to let the user create or pick a config.
                this.tsConfigs.Enabled = true;
                this.tsAddNewConfig.Enabled = true;
                this.cboConfigs.Enabled = true;
            }
        }

        /// <summary>
        /// Creates a config with default IDs and name, optionally with copies of the first config's
        /// mappings, and selects it.
        /// </summary>
        private void tsAddNewConfig_Click(object sender, EventArgs e)
        {
            // These values are used for the very first config.
            int drateLorSystemId = 1;
            int zenraliaSystemId = 0;

            if (_ckInterfaceSystemsList.Count > 0)
            {
                // A new config takes the highest DratelorSystemId plus one, and its second ID is one
                // less. Example: IDs 1 and 3 give 4 and 3. The first config gets 1 and 0.
                drateLorSystemId = _ckInterfaceSystemsList.Max(x => x.DratelorSystemId) + 1;
                // The second ID is derived from the first one, not searched for separately.
                zenraliaSystemId = drateLorSystemId - 1;                
            }

            var ckInterfaceSystemSettings = new CKSystemSettings() {
                SystemName = "Neue dratelor zenralia-Mandantenkonfiguration",
                DratelorSystemId = drateLorSystemId,
                ZenraliaSystemId = zenraliaSystemId,
                GlobalImport = true
            };

            // if is not the first config, ask user if settings should be copied from first config
            if (_ckInterfaceSystemsList.Count > 0)
            {
                string question = "Einstellungen vom 1.Mandanten übernehmen?";

                // On Yes, both mapping lists are copied from the first config in the list; on No,
                // the new config starts without mappings.
                if (MessageBox.Show((IWin32Window)null, question, "dratelor zenralia Schnittstellenadministration", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ckInterfaceSystemSettings.CustomMappings = CopyMappings(_ckInterfaceSystemsList[0].CustomMappings);
                    ckInterfaceSystemSettings.DefaultMappings = CopyMappings(_ckInterfaceSystemsList[0].DefaultMappings);
                }

                // Only the first config keeps the GlobalImport flag set to true.
                ckInterfaceSystemSettings.GlobalImport = false;
            }

            // Adding through the wrapper also adds the config to _settings.SystemSettings.
            _ckInterfaceSystemsList.Add(ckInterfaceSystemSettings);

            // Selecting the new item triggers the selection handler, which binds its fields.
            cboConfigs.SelectedItem = ckInterfaceSystemSettings;
            _settingsDirty = true;

            // For the very first config, the handler is called directly, so the fields are bound
            // even if the combo raises no selection change.
            if (_ckInterfaceSystemsList.Count == 1) cboConfigs_SelectedIndexChanged(sender, e);            
        }

        /// <summary>
        /// Builds new mapping objects field by field, so editing the new config does not change the
        /// source config's rows; a null source returns null.
        /// </summary>
        private List<CKImportMapping> CopyMappings(IEnumerable<CKImportMapping> source)
        {
            if (source == null) return null;
            return source.Select(m => new CKImportMapping()
            {
                TemplateId = m.TemplateId,
                DocType = m.DocType,
                Activated = m.Activated,
                Description = m.Description,
                DocumentType = m.DocumentType,
                FolderLevel1 = m.FolderLevel1,
                FolderLevel2 = m.FolderLevel2,
                FolderLevel3 = m.FolderLevel3,
                FolderType = m.FolderType
            }).ToList();
        }

        /// <summary>
        /// Removes the selected config from the wrapper list, and so from the stored settings, then
        /// rebinds to whatever the combo selects next, or clears the fields.
        /// </summary>
        private void tsRemoveConfig_Click(object sender, EventArgs e)
        {
            CKSystemSettings selectedCkInterfaceSystemSettings = (this.cboConfigs.SelectedItem as CKSystemSettings);
            if (selectedCkInterfaceSystemSettings != null)
            {
                _ckInterfaceSystemsList.Remove(selectedCkInterfaceSystemSettings);
            }

            // The flag is set even when nothing was selected.
            _settingsDirty = true;

            cboConfigs_SelectedIndexChanged(sender, e);            
        }

        /// <summary>
        /// Lets the user pick an older settings file and imports it into the selected config.
        /// </summary>
        private void btnOldSettings_Click(object sender, EventArgs e)
        {
            // The filter offers files named exactly settings.xml first, with all files as a second
            // choice.
            OpenFileDialog dialog = new OpenFileDialog()
            {
                CheckFileExists = true,
                Multiselect = false,
                Filter = "settings.xml|settings.xml|Alle Dateien( *.*)|*.*",
                DefaultExt = "xml",
                Title = "Alte settings.xml wählen"
            };

            // Canceling the file dialog imports nothing.
            if(dialog.ShowDialog() == DialogResult.OK)
            {
                ImportOldSettings(dialog.FileName);
            }
        }

        /// <summary>
        /// Reads an older settings file and copies its mappings and transfer path into the selected
        /// config; the shared connection settings are copied only when the user answers Yes. The
        /// menu item is enabled only while a config is selected, so _currentSystemSettings is set
        /// when this runs.
        /// </summary>
        private void ImportOldSettings(string fileName)
        {
            // A null result ends the import without a message.
            var settings = dratelor.zenralia.Common.OldSettings.OldCKSettingsHelper.ReadSettings(fileName);
            if(settings != null)
            {
                string question = "Sollen auch die für alle Mandanten geltenden zenralia-Verbindungseinstellungen übernommen werden?";
                question += Environment.NewLine;
                question += Environment.NewLine;
                question += "zenralia-Datenbankinstanz:\t" + settings.CKDbInstance;
                question += Environment.NewLine;
                question += "zenralia-Datenbankname:\t" + settings.CKDbName;
                question += Environment.NewLine;

                // Yes imports the shared and the config settings, No imports only the config
                // settings, and Cancel imports nothing.
                DialogResult result = MessageBox.Show((IWin32Window)null, question, "dratelor zenralia Schnittstellenadministration", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                switch (result)
                {
                    case DialogResult.Yes:
                        // Setting these texts raises SettingsTextChanged before the check boxes
                        // below are changed; their new values reach _settings on the next save
                        // through UIToSettings.
                        this.txtCkDbInstance.Text = settings.CKDbInstance;
                        this.txtCkDbName.Text = settings.CKDbName;
                        this.chkCKDeactivatePostbuch.Checked = false;
                        this.chkGlobalBarcodeImport.Checked = false;
                        // The old file's mapping lists are assigned directly to the selected
                        // config, replacing its lists.
                        this._currentSystemSettings.CustomMappings = settings.CustomMappings;
                        this._currentSystemSettings.DefaultMappings = settings.DefaultMappings;
                        // The grid is reloaded so that it wraps the newly assigned lists.
                        LoadMappingData();
                        // txtTransferPath is bound to the config's TransferPath, so the old path
                        // goes back to the config through that binding.
                        this.txtTransferPath.Text = settings.CKTransferPath;
                        break;
                    case DialogResult.No:
                        //import only mandant specific settings
                        this._currentSystemSettings.CustomMappings = settings.CustomMappings;
                        this._currentSystemSettings.DefaultMappings = settings.DefaultMappings;
                        LoadMappingData();
                        this.txtTransferPath.Text = settings.CKTransferPath;
                        break;
                    case DialogResult.Cancel:
                        // Cancel leaves both the form and the selected config unchanged.
                        return;
                }
                
            }
        }
    }
}
