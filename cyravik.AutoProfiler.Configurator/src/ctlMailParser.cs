/*
 * A WinForms user control that edits a mail-fetch settings object. LoadMailParserConfiguration
 * copies a clone of the settings into the controls, and GetSettings writes the control values back
 * into that clone and returns it. cboMailFetchType_SelectedIndexChanged shows and hides the
 * server, IMAP and processing groups, or the Azure panel, to match the chosen fetch mode. The
 * constructor that takes a form is for the configurator and passes each edit on through
 * TextChanged. The parameterless constructor puts the control in connection-test mode, which hides
 * the processing options. The _isLoading flag silences change notifications while values are
 * loaded, and _settingsLoaded gates GetSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
 
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Configurator.Properties;
using System.Drawing;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlMailParser : UserControl
    {
        /// <summary>
        /// True only while LoadMailParserConfiguration assigns control values, so that TextChanged
        /// does not report those programmatic changes as user edits.
        /// </summary>
        bool _isLoading = false;
        /// <summary>
        /// Null when the parameterless constructor is used. TextChanged checks for this, and the
        /// test button that uses the form is hidden in that mode.
        /// </summary>
        frmAutoProfiler _apForm = null;
        /// <summary>
        /// Stays false until LoadMailParserConfiguration has run. Until then GetSettings returns
        /// _settings without reading the controls.
        /// </summary>
        bool _settingsLoaded = false;
        bool _isInConnectionTestMode = false;

        /// <summary>
        /// Point.Empty means the group's layout position has not yet been recorded. The first
        /// SelectedIndexChanged stores it so IMAP mode can put the group back after POP3 or Azure
        /// mode moved it.
        /// </summary>
        Point _mailProcessSettingsOriginalLocation = Point.Empty;

        /// <summary>
        /// Item type bound to cboMailSecurity. The designer's DisplayMember and ValueMember refer
        /// to these two properties.
        /// </summary>
        public class MailServerSecurity
        {
            public string MailSecurityDescription { get; set; }

            public Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity MailSecurityValue { get; set; }
        }

        /// <summary>
        /// Sizes the Azure panel to cover the whole width, from the top of grpFetchMail down to
        /// grpMailProcessSettings. The first mode change later replaces the height with
        /// grpFetchMail.Height + 5.
        /// </summary>
        public ctlMailParser(frmAutoProfiler apForm)
        {
            InitializeComponent();

            _isInConnectionTestMode = false;

            _apForm = apForm;

            azureMailFetcher.Left = 0;
            azureMailFetcher.Top = grpFetchMail.Top;
            azureMailFetcher.Width = this.Width;
            azureMailFetcher.Height = grpMailProcessSettings.Top - azureMailFetcher.Top;
        }

        /// <summary>
        /// Connection-test mode. It creates an empty settings object so GetSettings never returns
        /// null, and it hides the options that do not affect the connection.
        /// </summary>
        public ctlMailParser()
        {
            InitializeComponent();

            _isInConnectionTestMode = true;
            _settings = new Contract.Configuration.AutoProfiler.MailParserSettings();

            txtLocalMailDomains.Visible = false;
            lblLocalMailDomains.Visible = false;
            grpMailProcessSettings.Visible = false;
            chkDeleteMails.Visible = false;
            btnTestMailConfiguration.Visible = false;

        }

        /// <summary>
        /// Returns true if the control is used by the Mail Connection Tester-Dialog.
        /// </summary>
        internal bool IsInConnectionTestMode { get => _isInConnectionTestMode; }

        /// <summary>
        /// The working copy that GetSettings fills and returns. It is null after the configurator
        /// constructor until settings are loaded.
        /// </summary>
        private Contract.Configuration.AutoProfiler.MailParserSettings _settings = null;

        private void ctlMailParser_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Populates the Controls with the given Settings
        /// </summary>
        /// <param name="settings">The Settingsobject.</param>
        internal void LoadMailParserConfiguration(Contract.Configuration.AutoProfiler.MailParserSettings settings)
        {
            // With no settings given, a default object with FetchMode None is used, so every field
            // below can be read.
            if (settings == null)
            {
                settings = new Contract.Configuration.AutoProfiler.MailParserSettings()
                {
                    FetchMode = Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.None
                };
            }

            // A clone is edited, so the caller's object does not change. Later GetSettings calls
            // return this copy instead.
            _settings = clsHelper.CloneWithServiceStackText(settings);

            _isLoading = true;

            // Binding the enum values and selecting the item can raise SelectedIndexChanged. The
            // layout then updates, but _isLoading keeps it from being reported as a change.
            cboMailFetchType.DataSource = Enum.GetValues(typeof(Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode));
            cboMailFetchType.SelectedItem = _settings.FetchMode;

            txtLocalMailDomains.Text = _settings.LocalMailDomains;

            txtMailFileExtension.Text = _settings.MailFileExtension;

            txtServerName.Text = _settings.ServerName;
            txtServerPort.Text = _settings.Port.ToString();
            chkIgnoreInvalidCertificate.Checked = _settings.IgnoreInvalidCertificate;

            // The list order must match the numeric values of dvMailSecurity, because SecureMode
            // is later used directly as the SelectedIndex.
            cboMailSecurity.DataSource = new List<MailServerSecurity>{
                    new MailServerSecurity{ MailSecurityDescription= Resources.ctlMailParser_MailSecurity_NotSelected, MailSecurityValue = Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.NotSelected },
                    new MailServerSecurity{ MailSecurityDescription= Resources.ctlMailParser_MailSecurity_None , MailSecurityValue = Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.None },
                    new MailServerSecurity{ MailSecurityDescription= Resources.ctlMailParser_MailSecurity_Auto, MailSecurityValue = Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.Auto },
                    new MailServerSecurity{ MailSecurityDescription= Resources.ctlMailParser_MailSecurity_Tls12 , MailSecurityValue = Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.Tls12 },
                    };

            // Older settings with no SecureMode are mapped from the two flags. For example,
            // Secure=false and SendStartTls=true becomes Auto, while both false becomes None.
            if (_settings.SecureMode == Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.NotSelected)
            {
                if (_settings.Secure || _settings.SendStartTls)
                    _settings.SecureMode = Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.Auto;
                else
                    _settings.SecureMode = Contract.Configuration.AutoProfiler.MailParserSettings.dvMailSecurity.None;
            }

            // Depends on the enum value equalling the item's position in the list bound above.
            cboMailSecurity.SelectedIndex = (int)_settings.SecureMode;

            txtUserName.Text = _settings.Username;
            txtPassword.Text = _settings.Password;

            chkDeleteMails.Checked = _settings.DeleteMail;
            chkAttachmentsOnly.Checked = _settings.AttachmentsOnly;
            chkUnifyAttachmentNames.Checked = _settings.UnifyAttachmentNames;

            txtSubjectPattern.Text = _settings.SubjectPattern;
            txtFromPattern.Text = _settings.FromPattern;
            txtImapBoxName.Text = _settings.ImapBoxName;

            // The Azure panel is filled only when Azure settings exist. Otherwise it keeps
            // whatever it already showed.
            if (_settings.AzureMailRetrieval != null)
            {
                azureMailFetcher.PopulateSettings(_settings);
            }

            // From here on, every control change is passed to the configurator form again.
            _isLoading = false;

            _settingsLoaded = true;
        }


        /// <summary>
        /// Event-handler for the TextChanged- and Checked/Unchecked/Indeterminate-Event of all Fields
        /// that can cause a change of the Settings.
        /// 
        /// Will ignore all the Changes while the Settings are loading.
        /// </summary>
        /// <remarks>
        /// This Method from the main configurator form is called for each change.
        /// </remarks>
        internal void TextChanged(object sender, EventArgs e)
        {
            // Ignores changes caused by LoadMailParserConfiguration itself.
            if (_isLoading == true)
                return;

            // In connection-test mode there is no form to notify.
            if(_apForm != null)
                _apForm.AutoProfiler_SettingChanged(sender, e);
        }

        /// <summary>
        /// Returns the on the controls configured settings for the mail parser
        /// </summary>
        /// <returns></returns>
        public Contract.Configuration.AutoProfiler.MailParserSettings GetSettings()
        {
            // Before any load, the controls may hold designer defaults, so they are not read.
            if (_settingsLoaded == true)
            {
                _settings.FetchMode = (Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode)cboMailFetchType.SelectedItem;
                _settings.LocalMailDomains = txtLocalMailDomains.Text;
                // Makes sure there is a leading dot. "eml" becomes ".eml", ".msg" stays as it is,
                // and an empty box becomes ".", which the next check replaces.
                if(!txtMailFileExtension.Text.StartsWith("."))
                {
                    _settings.MailFileExtension = "." + txtMailFileExtension.Text;
                }
                else
                {
                    _settings.MailFileExtension = txtMailFileExtension.Text;
                }

                // A box that was empty, or held only a dot, falls back to ".eml".
                if(_settings.MailFileExtension == ".")
                    _settings.MailFileExtension = ".eml";

                _settings.ServerName = txtServerName.Text;
                // An empty box gives port 0. Text that is not a number or exceeds Int32.MaxValue
                // keeps the current port.
                int port;
                _settings.Port = (txtServerPort.Text.Length > 0) ? (int.TryParse(txtServerPort.Text, out port) ? port : _settings.Port) : 0;
                _settings.IgnoreInvalidCertificate = chkIgnoreInvalidCertificate.Checked;
                // SelectedItem is a MailServerSecurity because LoadMailParserConfiguration, which
                // must run before this block, binds that list.
                _settings.SecureMode = (cboMailSecurity.SelectedItem as MailServerSecurity).MailSecurityValue;
                _settings.Username = txtUserName.Text;
                _settings.Password = txtPassword.Text;

                _settings.DeleteMail = chkDeleteMails.Checked;
                _settings.AttachmentsOnly = chkAttachmentsOnly.Checked;
                _settings.UnifyAttachmentNames = chkUnifyAttachmentNames.Checked;

                _settings.SubjectPattern = txtSubjectPattern.Text;
                _settings.FromPattern = txtFromPattern.Text;
                _settings.ImapBoxName = txtImapBoxName.Text;

                // In Azure mode the delete flag comes from the Azure panel, which overrides the
                // chkDeleteMails value set above.
                if (_settings.FetchMode == Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.MicrosoftAzure)
                {
                    _settings.AzureMailRetrieval = azureMailFetcher.GetAzureSettings();
                    _settings.DeleteMail = azureMailFetcher.GetDeleteMailCheckedState();
                }
                else
                {
                    // Any other mode drops the Azure settings, so they are not kept alongside a
                    // POP3 or IMAP setup.
                    _settings.AzureMailRetrieval = null;
                }
            }
            // This is the internal object, not a copy, so repeated calls return the same instance.
            return _settings;
        }

        // Nur zahlen und Backspace erlauben
        private void txtNumericOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only characters that Char.IsDigit accepts, plus backspace, get through. Every other
            // key press is marked handled and thrown away.
            if (Char.IsDigit(e.KeyChar) || e.KeyChar == (char)Keys.Back)
            {
                e.Handled = false; // Eingabe zulassen
            }
            else
            {
                e.Handled = true;  // Eingabe blockieren
            }
        }

        /// <summary>
        /// Switches the visibility and availabity of all Controls for the given
        /// Mail Parser Type. 
        /// </summary>
        /// <remarks>
        /// Calls the Method for the Configurator, because we have to change the global Settings.
        /// </remarks>
        /// <param name="sender">The ComboBox</param>
        /// <param name="e">Event Parameters</param>
        private void cboMailFetchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs once: it records the group's designer position and sets the Azure panel to the
            // server group's area.
            if(_mailProcessSettingsOriginalLocation == Point.Empty)
            {
                _mailProcessSettingsOriginalLocation = grpMailProcessSettings.Location;
                azureMailFetcher.Left = 0;
                azureMailFetcher.Top = grpFetchMail.Top;
                azureMailFetcher.Width = this.Width;
                azureMailFetcher.Height = grpFetchMail.Height + 5;
            }

            // Both groups start disabled, and each case below sets their final state.
            grpFetchMail.Enabled = grpImapSpecialSettings.Enabled = false;

            switch ((Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode)cboMailFetchType.SelectedItem)
            {

                case Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.None:
                    // No fetching means no mail settings are shown.
                    grpFetchMail.Visible = grpFetchMail.Enabled = false;
                    grpImapSpecialSettings.Visible = grpImapSpecialSettings.Enabled = false;
                    grpMailProcessSettings.Visible = grpMailProcessSettings.Enabled = false;
                    azureMailFetcher.Visible = azureMailFetcher.Enabled = false;
                    break;

                // POP3 has no IMAP options, so the processing group moves up into the IMAP group's
                // place. It stays hidden in connection-test mode.
                case Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.POP3:
                    grpFetchMail.Visible = grpFetchMail.Enabled = true;
                    grpImapSpecialSettings.Visible = grpImapSpecialSettings.Enabled = false;
                    grpMailProcessSettings.Visible = grpMailProcessSettings.Enabled = _isInConnectionTestMode==true?false:true;
                    if(grpMailProcessSettings.Visible)
                        grpMailProcessSettings.Location = grpImapSpecialSettings.Location;
                    azureMailFetcher.Visible = azureMailFetcher.Enabled = false;
                    break;

                // IMAP shows its extra group, so the processing group goes back to its recorded
                // original position.
                case Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.IMAP:
                    grpFetchMail.Visible = grpFetchMail.Enabled = true;
                    grpImapSpecialSettings.Visible = grpImapSpecialSettings.Enabled = true;
                    grpMailProcessSettings.Visible = grpMailProcessSettings.Enabled = _isInConnectionTestMode == true ? false : true;

                    if (grpMailProcessSettings.Visible)
                        grpMailProcessSettings.Location = _mailProcessSettingsOriginalLocation;
                    azureMailFetcher.Visible = azureMailFetcher.Enabled = false;
                    break;

                // The Azure panel takes the place of the server group. The processing group moves
                // up as in POP3 mode.
                case Contract.Configuration.AutoProfiler.MailParserSettings.MailFetchMode.MicrosoftAzure:
                    grpFetchMail.Visible = grpFetchMail.Enabled = false;
                    grpImapSpecialSettings.Visible = grpImapSpecialSettings.Enabled = false;
                    grpMailProcessSettings.Visible = grpMailProcessSettings.Enabled = _isInConnectionTestMode == true ? false : true;
                    if (grpMailProcessSettings.Visible)
                        grpMailProcessSettings.Location = grpImapSpecialSettings.Location;
                    azureMailFetcher.Visible = azureMailFetcher.Enabled = true;
                    break;
            }

            // A mode change counts as a setting change, but it is ignored while loading.
            TextChanged(sender, e);
        }

        private void btnTestMailConfiguration_Click(object sender, EventArgs e)
        {
            // Hands the current settings to the main form's mail test. This needs _apForm, which
            // only the configurator constructor sets.
            _apForm._mainForm.LoadMailTestConfiguration(GetSettings() as Contract.Configuration.AutoProfiler.MailParserSettings);
        }
    }
    /// <summary>
    /// A name and value pair for an ODBC connection string template.
    /// </summary>
    public class OdbcConnectionStringTemplate
    {
        public OdbcConnectionStringTemplate(string connectionStringName, string connectionStringValue)
        {
            this.ConnectionStringName = connectionStringName;
            this.ConnectionStringValue = connectionStringValue;
        }

        public string ConnectionStringName { get; set; }
        public string ConnectionStringValue { get; set; }

        /// <summary>
        /// Returns the name, so a list control that shows the object itself displays the template
        /// name.
        /// </summary>
        public override string ToString() 
        { 
            return ConnectionStringName; 
        }
    }

    /// <summary>
    /// Event data that carries one log message string.
    /// </summary>
    class LogMessageEventArgs
       : EventArgs
    {
        public string LogMessage { get; set; }
    }
}
