/*
 * Edits AutoProfiler configuration files and tries out the values their profiles use. The folder's
 * .cfg files fill a list. Picking one reads it through ConfigurationHelper into _currentAPConfig,
 * whose profile list is wrapped in a BindingList shown in lstAutoProfilers. Adding, removing,
 * editing or redescribing profiles sets a dirty flag that adds an asterisk to the title, and
 * AskSaveChanges is consulted before switching folder or file and before closing. The regex,
 * expression, ODBC and mail testers work from their own inputs; the expression tester also writes
 * the chosen evaluator into the process-wide base settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using cyravik.AdminContract.Common;
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.AutoProfiler.Logic.DocContent.Mail;
using cyravik.AutoProfiler.Logic.Helper.ConditionHelper;
using cyravik.AutoProfiler.Logic.Settings;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    /// <summary>
    /// Main window of the configurator: the .cfg files of the config folder and their profiles
    /// (read and written through ConfigurationHelper, a profile is edited in frmAutoProfiler), and
    /// the testers the profile dialog hands values to: regex, expression, ODBC and mail.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Used for both reading and writing .cfg files.
        /// </summary>
        private readonly ConfigurationHelper _configurationHelper = new ConfigurationHelper();
        /// <summary>
        /// Stays null until a file is opened or created; SaveConfigFile does nothing while it is
        /// null.
        /// </summary>
        private AutoProfilerConfiguration _currentAPConfig = null;
        /// <summary>
        /// Wraps the opened configuration's profile list; the add button does nothing while it is
        /// null.
        /// </summary>
        private BindingList<AutoProfilerSettings> _autoProfilerList = null;
        /// <summary>
        /// Set by SetDirty only, so the flag and the title's asterisk stay in step.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// Created on first use by LoadMailTestConfiguration and reused afterwards.
        /// </summary>
        private ctlMailParser _mailTestControl = null;

        public frmMain(string configFolder)
        {
            InitializeComponent();

            // The configurator sits beside the AutoProfiler, whose profiles are read from its
            // config folder.
            ConfigFolder = string.IsNullOrEmpty(configFolder)
                ? Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "config")
                : configFolder;

            // Gives the expression combo lookup and the evaluator assignment a settings object to
            // read and write.
            if (StaticConfiguration.CurrentBaseSettings == null)
                StaticConfiguration.CurrentBaseSettings = new AppBaseSettings();
        }

        public string ConfigFolder { get; private set; }

        /// <summary>
        /// Full path of the .cfg file whose profiles are shown; empty when none is open.
        /// </summary>
        public string SelectedAutoProfilerConfigFile { get; private set; } = string.Empty;

        private void frmMain_Load(object sender, EventArgs e)
        {
            txtConfigFolder.Text = ConfigFolder;
            LoadConfigFileList();

            // One combo item for each dvConditionEvaluator member, so any defined evaluator in the
            // base settings finds its item below.
            foreach (dvConditionEvaluator evaluator in Enum.GetValues(typeof(dvConditionEvaluator)))
                cboExpressionEngine.Items.Add(new ExpressionEngineComboItem() { Value = evaluator, DisplayName = evaluator.ToString() });
            cboExpressionEngine.DisplayMember = "DisplayName";
            cboExpressionEngine.SelectedItem = cboExpressionEngine.Items.Cast<ExpressionEngineComboItem>()
                .FirstOrDefault(x => x.Value == StaticConfiguration.CurrentBaseSettings.SelectedExpressionEvaluator);

            // The FullName strings ("System.Boolean", "System.String", "System.Object") are what
            // the switch in btnEvaluateExpression_Click matches on. The display names can change,
            // but these values must not.
            cboExpressionReturnType.Items.Add(new ExpressionTesterReturnType() { ExpressionReturnType = typeof(bool).FullName, DisplayName = "Boolean" });
            cboExpressionReturnType.Items.Add(new ExpressionTesterReturnType() { ExpressionReturnType = typeof(string).FullName, DisplayName = "String" });
            cboExpressionReturnType.Items.Add(new ExpressionTesterReturnType() { ExpressionReturnType = typeof(object).FullName, DisplayName = "Object" });
            cboExpressionReturnType.DisplayMember = "DisplayName";
            cboExpressionReturnType.SelectedIndex = 0;

            // Templates only prefill the connection string box; their empty fields are left for
            // the user to fill.
            cboOdbcTemplates.Items.Add(new OdbcConnectionStringTemplate("PostgreSQL", "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=;Uid=;Pwd=;"));
            cboOdbcTemplates.Items.Add(new OdbcConnectionStringTemplate("Microsoft SQL Server", "Driver={ODBC Driver 17 for SQL Server};Server=;Database=;Uid=;Pwd=;"));
            cboOdbcTemplates.Items.Add(new OdbcConnectionStringTemplate("MariaDB / MySQL", "Driver={MariaDB Unicode};Server=localhost;Database=;User=;Password=;"));
            cboOdbcTemplates.Items.Add(new OdbcConnectionStringTemplate("DSN", "DSN=;Uid=;Pwd=;"));
        }

        #region Config files and profiles

        /// <summary>
        /// A missing folder leaves the list empty without an error. Only file names are listed, and
        /// the selection handler joins them back onto ConfigFolder.
        /// </summary>
        private void LoadConfigFileList()
        {
            lstConfigFiles.Items.Clear();
            if (Directory.Exists(ConfigFolder))
            {
                foreach (var file in Directory.GetFiles(ConfigFolder, "*.cfg").OrderBy(x => x))
                    lstConfigFiles.Items.Add(Path.GetFileName(file));
            }
        }

        private void btnLookupConfigFolder_Click(object sender, EventArgs e)
        {
            using (var fDialog = new FolderBrowserDialog() { SelectedPath = ConfigFolder })
            {
                // The folder dialog comes first; cancelling either that dialog or the save
                // question keeps the current folder.
                if (fDialog.ShowDialog() == DialogResult.OK && AskSaveChanges())
                {
                    // The chained assignment keeps the property and the text box equal.
                    ConfigFolder = txtConfigFolder.Text = fDialog.SelectedPath;
                    LoadConfigFileList();
                }
            }
        }

        private void lstConfigFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null after LoadConfigFileList clears the list.
            if (lstConfigFiles.SelectedItem == null)
                return;

            var file = Path.Combine(ConfigFolder, lstConfigFiles.SelectedItem.ToString());
            // Reselecting the open file does nothing, and a cancelled save question keeps the
            // current file loaded.
            if (file == SelectedAutoProfilerConfigFile || !AskSaveChanges())
                return;

            try
            {
                OpenConfigFile(file);
            }
            catch (Exception ex)
            {
                // On a read error the previously opened configuration stays in place.
                MessageBox.Show(string.Format("The configuration {0} could not be read. Details: {1}", file, ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal void OpenConfigFile(string file)
        {
            _currentAPConfig = _configurationHelper.ReadAutoProfilerConfigurationFromFile(file);
            // A file without profiles gets an empty list, so the BindingList below has a list to
            // wrap.
            if (_currentAPConfig.AutoProfilers == null)
                _currentAPConfig.AutoProfilers = new List<AutoProfilerSettings>();

            // The path is set before SetDirty so that the title shows the new file name.
            SelectedAutoProfilerConfigFile = file;
            _autoProfilerList = new BindingList<AutoProfilerSettings>(_currentAPConfig.AutoProfilers);
            lstAutoProfilers.DisplayMember = "Name";
            lstAutoProfilers.DataSource = _autoProfilerList;
            txtConfigDescription.Text = _currentAPConfig.ConfigurationFileDescription;
            // Reset last, because filling txtConfigDescription fires TextChanged. A null
            // description becomes an empty text box, which differs from null and marks the form
            // dirty; this call clears that again.
            SetDirty(false);
        }

        private void btnNewConfigFile_Click(object sender, EventArgs e)
        {
            using (var sf = new SaveFileDialog() { InitialDirectory = ConfigFolder, Filter = "*.cfg|*.cfg", DefaultExt = "cfg" })
            {
                // As with the folder, the file dialog is shown before the save question.
                if (sf.ShowDialog() != DialogResult.OK || !AskSaveChanges())
                    return;

                // The description is taken from the file name, so "Invoices.cfg" gets "Invoices".
                var config = new AutoProfilerConfiguration()
                {
                    Activated = true,
                    Editable = true,
                    ConfigurationFileDescription = Path.GetFileNameWithoutExtension(sf.FileName),
                    AutoProfilers = new List<AutoProfilerSettings>()
                };
                _currentAPConfig = config;
                SelectedAutoProfilerConfigFile = sf.FileName;
                // Written at once so the file exists for the list and for OpenConfigFile. A file
                // saved outside ConfigFolder opens but does not appear in the list.
                SaveConfigFile();
                LoadConfigFileList();
                OpenConfigFile(sf.FileName);
            }
        }

        private void btnAddAutoProfiler_Click(object sender, EventArgs e)
        {
            // Nothing happens until a file is open.
            if (_autoProfilerList == null)
                return;

            // The name counts from the list size: with three profiles the new one is "AutoProfiler
            // 4". After removals, names can repeat. New profiles start disabled.
            var apSettings = new AutoProfilerSettings()
            {
                Name = string.Format("AutoProfiler {0}", _autoProfilerList.Count + 1),
                Enabled = false,
                ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseContent,
                FilePattern = "*.PDF"
            };
            _autoProfilerList.Add(apSettings);
            lstAutoProfilers.SelectedItem = apSettings;
            SetDirty(true);
        }

        private void btnRemoveAutoProfiler_Click(object sender, EventArgs e)
        {
            var apSettings = lstAutoProfilers.SelectedItem as AutoProfilerSettings;
            if (apSettings != null)
            {
                // Removed at once without confirmation; the change reaches disk only with a save.
                _autoProfilerList.Remove(apSettings);
                SetDirty(true);
            }
        }

        private void btnEditAutoProfiler_Click(object sender, EventArgs e)
        {
            var apSettings = lstAutoProfilers.SelectedItem as AutoProfilerSettings;
            if (apSettings == null)
                return;

            // The dialog edits a copy; it replaces the profile only when OK was pressed after a
            // change, so Cancel leaves the profile as it was.
            var editCopy = clsHelper.CloneWithServiceStackText(apSettings);
            // The flag is set on the copy only, never on the listed profile.
            editCopy.IsCurrentlyEdited = true;
            using (var frm = new frmAutoProfiler(this, editCopy, _currentAPConfig))
            {
                // OK without any change keeps the original object.
                if (frm.ShowDialog(this) == DialogResult.OK && frm.IsDirty)
                {
                    // Replacing at the original's index keeps the profile order and makes the
                    // BindingList refresh the list box.
                    _autoProfilerList[_autoProfilerList.IndexOf(apSettings)] = editCopy;
                    lstAutoProfilers.SelectedItem = editCopy;
                    SetDirty(true);
                }
            }
        }

        private void btnSaveConfigFile_Click(object sender, EventArgs e)
        {
            try
            {
                SaveConfigFile();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("The configuration could not be saved. Details: {0}", ex.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        internal void SaveConfigFile()
        {
            // Returns silently when no file is open.
            if (_currentAPConfig == null || string.IsNullOrEmpty(SelectedAutoProfilerConfigFile))
                return;

            // Stamps the description, local time, Windows user name and the configurator's product
            // version before writing.
            _currentAPConfig.ConfigurationFileDescription = txtConfigDescription.Text;
            _currentAPConfig.LastEditedAt = DateTime.Now;
            _currentAPConfig.LastEditedBy = Environment.UserName;
            _currentAPConfig.ConfigurationFileVersion = Application.ProductVersion;
            // Copies the edited BindingList contents back into the configuration that is written.
            if (_autoProfilerList != null)
                _currentAPConfig.AutoProfilers = _autoProfilerList.ToList();
            // If the write throws, SetDirty(false) is skipped, so the unsaved state is kept.
            _configurationHelper.WriteAutoProfilerConfiguration(SelectedAutoProfilerConfigFile, _currentAPConfig);
            SetDirty(false);
        }

        private void txtConfigDescription_TextChanged(object sender, EventArgs e)
        {
            // Only ever sets the flag; typing the original description back does not clear it.
            if (_currentAPConfig != null && txtConfigDescription.Text != _currentAPConfig.ConfigurationFileDescription)
                SetDirty(true);
        }

        private void SetDirty(bool dirty)
        {
            _isDirty = dirty;
            // For example, "AutoProfiler Configurator - Invoices.cfg*" while changes are unsaved.
            this.Text = string.Format("AutoProfiler Configurator - {0}{1}", Path.GetFileName(SelectedAutoProfilerConfigFile), dirty ? "*" : "");
        }

        /// <summary>
        /// Offers to save unsaved changes; false means the user cancelled.
        /// </summary>
        private bool AskSaveChanges()
        {
            if (!_isDirty)
                return true;

            var result = MessageBox.Show(string.Format("Save the changes to {0}?", SelectedAutoProfilerConfigFile), Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Yes saves first; both Yes and No let the caller go on, and only Cancel stops it.
            if (result == DialogResult.Yes)
                SaveConfigFile();
            return result != DialogResult.Cancel;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering Cancel keeps the window open.
            if (!AskSaveChanges())
                e.Cancel = true;
        }

        #endregion

        #region Regex tester

        private void btnTestRegex_Click(object sender, EventArgs e)
        {
            var sb = new StringBuilder();
            try
            {
                // An invalid pattern throws ArgumentException, whose message becomes the result
                // text.
                var regex = new Regex(txtRegex.Text);
                var matches = regex.Matches(txtRegexTestValue.Text);
                sb.AppendLine(string.Format("{0} match(es)", matches.Count));
                foreach (Match m in matches)
                {
                    sb.AppendLine(string.Format("Match \"{0}\" at {1}", m.Value, m.Index));
                    // Unnamed groups carry numeric names and are skipped, so (?<nr>\d+)-(\d+)
                    // lists only nr for each match.
                    foreach (var groupName in regex.GetGroupNames().Where(x => !int.TryParse(x, out _)))
                        sb.AppendLine(string.Format("    {0} = \"{1}\"", groupName, m.Groups[groupName].Value));
                }
            }
            catch (ArgumentException ex)
            {
                sb.AppendLine(ex.Message);
            }
            txtRegexResult.Text = sb.ToString();
        }

        #endregion

        #region Expression tester

        private void btnEvaluateExpression_Click(object sender, EventArgs e)
        {
            var engine = cboExpressionEngine.SelectedItem as ExpressionEngineComboItem;
            // This changes the evaluator for the whole process, not just for this test.
            if (engine != null)
                StaticConfiguration.CurrentBaseSettings.SelectedExpressionEvaluator = engine.Value;

            // One "FIELD=value" per line gives the field values the expression can use.
            var values = new Dictionary<string, object>();
            // "AMOUNT = 12.50" gives key "AMOUNT" and value " 12.50": the key is trimmed but the
            // value is not. Values stay strings, lines without "=" are ignored, and a repeated key
            // keeps its last value.
            foreach (var line in txtExpressionValues.Lines.Where(x => x.Contains("=")))
                values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1);

            try
            {
                object result;
                switch ((cboExpressionReturnType.SelectedItem as ExpressionTesterReturnType).ExpressionReturnType)
                {
                    case "System.Boolean":
                        result = ConditionEvaluator.Eval<bool>(null, txtExpressionEvaluation.Text, values);
                        break;
                    case "System.String":
                        result = ConditionEvaluator.Eval<string>(null, txtExpressionEvaluation.Text, values);
                        break;
                    default:
                        result = ConditionEvaluator.Eval<object>(null, txtExpressionEvaluation.Text, values);
                        break;
                }
                // A null result is shown as "(null)" so it cannot be mistaken for an empty string.
                txtExpressionResult.Text = result == null ? "(null)" : result.ToString();
            }
            catch (Exception ex)
            {
                // Evaluation errors of any kind are shown in place of the result.
                txtExpressionResult.Text = ex.Message;
            }
        }

        #endregion

        #region ODBC tester

        private void cboOdbcTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            var template = cboOdbcTemplates.SelectedItem as OdbcConnectionStringTemplate;
            if (template != null)
                txtOdbcConnectionString.Text = template.ConnectionStringValue;
        }

        private void btnOdbcRunSelect_Click(object sender, EventArgs e)
        {
            try
            {
                using (var connection = new OdbcConnection(txtOdbcConnectionString.Text))
                using (var adapter = new OdbcDataAdapter(txtDataFetchStatement.Text, connection))
                {
                    var table = new DataTable();
                    // Fill opens and closes the closed connection itself, so no Open call is
                    // needed here.
                    adapter.Fill(table);
                    dgvOdbcResult.DataSource = table;
                    txtOdbcResult.Text = string.Format("{0} row(s)", table.Rows.Count);
                }
            }
            catch (Exception ex)
            {
                // Clears the grid so that a stale result is not shown beside the error.
                dgvOdbcResult.DataSource = null;
                txtOdbcResult.Text = ex.Message;
            }
        }

        private void btnOdbcRunUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                using (var connection = new OdbcConnection(txtOdbcConnectionString.Text))
                using (var command = new OdbcCommand(txtDataUpdateStatement.Text, connection))
                {
                    // ExecuteNonQuery needs an open connection. For statements other than UPDATE,
                    // INSERT and DELETE it reports -1.
                    connection.Open();
                    txtOdbcResult.Text = string.Format("{0} row(s) changed", command.ExecuteNonQuery());
                }
            }
            catch (Exception ex)
            {
                txtOdbcResult.Text = ex.Message;
            }
        }

        #endregion

        #region Mail tester

        /// <summary>
        /// Called from the mail parser settings of a profile: shows them in the mail tester, where
        /// the connection can be tried without changing the profile.
        /// </summary>
        internal void LoadMailTestConfiguration(MailParserSettings settings)
        {
            if (_mailTestControl == null)
            {
                // Created once and then reused, so later calls only reload its settings.
                _mailTestControl = new ctlMailParser() { Dock = DockStyle.Fill };
                pnlMailTest.Controls.Add(_mailTestControl);
            }
            _mailTestControl.LoadMailParserConfiguration(settings);
            // Called from a profile dialog, so the tester tab is selected and this form brought
            // forward.
            tabMain.SelectedTab = tabMailTest;
            BringToFront();
        }

        private void btnRunMailTest_Click(object sender, EventArgs e)
        {
            if (_mailTestControl == null)
                LoadMailTestConfiguration(null);

            var settings = _mailTestControl.GetSettings();
            var downloadFolder = Path.Combine(Path.GetTempPath(), "cyravik.AutoProfiler.Configurator.MailTest");
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(downloadFolder);
            try
            {
                switch (settings.FetchMode)
                {
                    case MailParserSettings.MailFetchMode.IMAP:
                        var imapFetcher = new IMAPMailFetcher(settings, downloadFolder, MailContentParser.MailRetrievalMode.RetrieveMailCountForTest, true);
                        // Disconnect runs in finally, even when Connect or retrieval fails.
                        try { imapFetcher.Connect(); imapFetcher.RetrieveMails(); }
                        finally { imapFetcher.Disconnect(); }
                        break;
                    case MailParserSettings.MailFetchMode.POP3:
                        var pop3Fetcher = new POP3MailFetcher(settings, downloadFolder, MailContentParser.MailRetrievalMode.RetrieveMailCountForTest, true);
                        try { pop3Fetcher.Connect(); pop3Fetcher.RetrieveMails(); }
                        finally { pop3Fetcher.Disconnect(); }
                        break;
                    case MailParserSettings.MailFetchMode.MicrosoftAzure:
                        var azureFetcher = new AzureMailFetcher(settings, downloadFolder, MailContentParser.MailRetrievalMode.RetrieveMailCountForTest);
                        // Task.Run keeps the awaits off the UI thread's synchronization context,
                        // so blocking on GetResult here does not deadlock the form.
                        System.Threading.Tasks.Task.Run(async () => { await azureFetcher.Connect(); await azureFetcher.RetrieveMails(); }).GetAwaiter().GetResult();
                        break;
                    default:
                        txtMailTestResult.Text = "No mail server to test for this fetch mode.";
                        // Returns early so that the success message is not written.
                        return;
                }
                // Reached only if the fetch ran without an exception.
                txtMailTestResult.Text = "Connection and mailbox access succeeded.";
            }
            catch (Exception ex)
            {
                txtMailTestResult.Text = ex.Message;
            }
        }

        #endregion
    }
}
