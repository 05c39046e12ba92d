/*
 * Edits one AutoProfilerSettings entry in a tabbed dialog. Load copies the entry's values into the
 * controls, change handlers mark the form dirty and keep the title in step, and btnOK_Click writes
 * everything back through SaveCurrentSettingsTo before closing with DialogResult.OK. Data lookups,
 * scripts and templates are each held in a BindingList bound to a toolbar combo. For each list, a
 * SelectedIndexChanged handler fills the detail controls from the chosen item, and a
 * SettingChanged handler writes control edits back into that item. _isLoading and the three
 * per-list loading flags stop the write-back handlers while code itself fills the controls, and
 * several buttons exchange text with the owning frmMain so regexes, conditions and ODBC statements
 * can be tried there.
 */
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Logic.Configuration;
using cyravik.Contract.Configuration.AutoProfiler;
using ICSharpCode.TextEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class frmAutoProfiler : Form
    {
        /// <summary>
        /// The entry being edited. Load reads from it, the parser combo handler writes the parser
        /// choice into it at once, and SaveCurrentSettingsTo fills it on OK.
        /// </summary>
        private AutoProfilerSettings _selectedAPSettings = null;
        /// <summary>
        /// Only its ConfigurationValues are used: folder text passes through them before the
        /// open-folder buttons check the path.
        /// </summary>
        private AutoProfilerConfiguration _currentAPConfig = null;
        /// <summary>
        /// Owning main form. SetTitle reads its SelectedAutoProfilerConfigFile, and several buttons
        /// read or write its test controls and switch its tabs.
        /// </summary>
        internal frmMain _mainForm = null;
        /// <summary>
        /// Set for the whole of Load. While it is set, the general, data lookup, script, template
        /// and parser-change handlers return at once, so filling the controls neither marks the
        /// form dirty nor writes anything back.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Set by the first real edit. It is shown as "*" in the title, and btnOK_Click checks it
        /// to decide whether anything is saved.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// The parser detail control now placed in pnlDocContentParserDetailSettings, or null when
        /// no parser is chosen. SaveCurrentSettingsTo calls GetSettings on it.
        /// </summary>
        private Control _currentDocContentParserControl = null;

        /// <summary>
        /// Only stores the three references; no control is filled until the Load event runs.
        /// </summary>
        public frmAutoProfiler(frmMain mainForm, AutoProfilerSettings selectedAPSettings, AutoProfilerConfiguration currentAPConfig)
        {
            InitializeComponent();

            _currentAPConfig = currentAPConfig;
            _mainForm = mainForm;
            _selectedAPSettings = selectedAPSettings;
        }

        #region General

        /// <summary>
        /// Fills every tab from _selectedAPSettings while _isLoading is set, so the TextChanged and
        /// CheckedChanged handlers fired by these assignments do nothing. It then clears _isDirty
        /// and sets the title without a "*".
        /// </summary>
        private void frmAutoProfiler_Load(object sender, EventArgs e)
        {
            _isLoading = true;

            // ICSharpCode.TextEditor picks a built-in syntax mode by name: SQL for the two lookup
            // statements here, and XML for the template body and Boo for the script code further
            // down.
            txtDataLookupUpdateStatement.SetHighlighting("SQL");
            txtDataLookupSelectStatement.SetHighlighting("SQL");

            txtAutoProfilerName.Text = _selectedAPSettings.Name;
            txtAutoProfilerDescription.Text = _selectedAPSettings.Description;
            chkAutoProfilerEnabled.Checked = _selectedAPSettings.Enabled;
            chkSimulation.Checked = _selectedAPSettings.Simulation;

            txtAutoProfilerSourceFolder.Text = _selectedAPSettings.SourceFolder;
            chkRecursive.Checked = _selectedAPSettings.Recursive;
            chkAllowEmptyFiles.Checked = _selectedAPSettings.AllowEmptyFiles;
            // MinAgeOfFile is shown as its plain integer text, and SaveCurrentSettingsTo parses it
            // back.
            txtMinAgeOfFile.Text = _selectedAPSettings.MinAgeOfFile.ToString();
            chkIgnoreDocReferences.Checked = _selectedAPSettings.IgnoreDocReferences;
            chkRetryFailedUploads.Checked = _selectedAPSettings.RetryFailedUploads;
            txtAutoProfilerTargetFolder.Text = _selectedAPSettings.TargetFolder;
            txtAutoProfilerTargetFilename.Text = _selectedAPSettings.TargetFilename;
            txtAutoProfilerErrorBackupFolder.Text = _selectedAPSettings.ErrorBackupFolder;
            chkKeepErrorBackupLocal.Checked = _selectedAPSettings.KeepErrorBackupLocal;
            txtAutoProfilerLogFolder.Text = _selectedAPSettings.LogFolder;

            txtAutoProfilerFieldPattern.Text = _selectedAPSettings.FieldPattern;
            txtAutoProfilerFilePattern.Text = _selectedAPSettings.FilePattern;
            // Setting the text selects the matching mode item and raises
            // cboAutoProfilerMode_SelectedIndexChanged, which enables or disables the pattern
            // controls for that mode.
            cboAutoProfilerMode.Text = _selectedAPSettings.ProfilerMode.ToString();
            txtNewDocIndicator.Text = _selectedAPSettings.NewDocIndicator;
            chkSplitAllPages.Checked = _selectedAPSettings.SplitAllPages;
            chkStartNewDocWhenSameFieldValueAppears.Checked = _selectedAPSettings.StartNewDocWhenSameFieldValueAppears;

            // Anchoring on all four sides lets the panel grow and shrink with the tab control
            // after this initial placement.
            pnlDocContentParserDetailSettings.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);
            // Placing the panel 10 pixels in from the top and left, and making it 20 smaller than
            // the tab control's client size, leaves a 10-pixel margin all round. A client width of
            // 800 gives a panel 780 wide.
            pnlDocContentParserDetailSettings.Left = pnlDocContentParserDetailSettings.Top = 10;
            pnlDocContentParserDetailSettings.Width = tabAutoProfilerSettings.ClientRectangle.Width - 20;
            pnlDocContentParserDetailSettings.Height = tabAutoProfilerSettings.ClientRectangle.Height - 20;

            // The combo lists every value of the DocContentParsers enum. Its SelectedIndexChanged
            // handler returns here because _isLoading is set, so the stored parser settings are
            // not replaced by defaults; ShowDocContentParserDetails is called directly instead.
            cboDocContentParser.DataSource = Enum.GetValues(typeof(AutoProfilerSettings.DocContentParsers));
            cboDocContentParser.SelectedItem = _selectedAPSettings.DocContentParser;
            ShowDocContentParserDetails();

            // A null list in the settings becomes an empty BindingList, so neither the combo
            // binding nor the new List built in SaveCurrentSettingsTo ever sees null.
            if (_selectedAPSettings.DataLookups == null)
                _dataLookupList = new BindingList<DataLookupSettings>();
            else
            {
                // The bound list is built from what clsHelper.CloneWithServiceStackText returns
                // for the stored lookups. Edits land in these items and reach
                // _selectedAPSettings.DataLookups only when SaveCurrentSettingsTo assigns a new
                // list on OK.
                _dataLookupList = new BindingList<DataLookupSettings>(clsHelper.CloneWithServiceStackText<List<DataLookupSettings>>(_selectedAPSettings.DataLookups));
            }

            // alle angelegten DataLookups reinladen
            // comboListe füllen
            this.cboDataLookups.ComboBox.DataSource = _dataLookupList;
            // Called directly so the detail controls show the first lookup, or are cleared and
            // disabled when the list is empty, whether or not the binding raised the event.
            cboDataLookups_SelectedIndexChanged(sender, e);

            // Scripting
            if (_selectedAPSettings.Scripts == null)
                _scriptList = new BindingList<ScriptSettings>();
            else
            {
                // Scripts follow the same pattern as data lookups: null becomes an empty list, and
                // otherwise the bound list is built from the helper's result.
                _scriptList = new BindingList<ScriptSettings>(clsHelper.CloneWithServiceStackText<List<ScriptSettings>>(_selectedAPSettings.Scripts));
            }

            // alle angelegten Scripts reinladen
            // comboListe füllen
            this.cboScripts.ComboBox.DataSource = _scriptList;
            // Fills the script tab for the first script, or disables it, as for data lookups
            // above.
            cboScripts_SelectedIndexChanged(sender, e);

            // Templates
            if (_selectedAPSettings.Templates == null)
                _templateList = new BindingList<ImportTemplateSettings>();
            else
            {
                // Templates are loaded the same way as lookups and scripts.
                _templateList = new BindingList<ImportTemplateSettings>(clsHelper.CloneWithServiceStackText<List<ImportTemplateSettings>>(_selectedAPSettings.Templates));
            }

            // alle angelegten Templates reinladen
            // comboListe füllen
            this.cboTemplates.ComboBox.DataSource = _templateList;
            // Fills the template tab for the first template, or disables it when there is none.
            cboTemplates_SelectedIndexChanged(sender, e);
            
            txtTemplateXmlContent.SetHighlighting("XML");

            txtScriptCode.SetHighlighting("Boo");

            // Both flags are cleared last, so no handler that ran during the assignments above
            // leaves a dirty mark behind.
            _isLoading = false;
            _isDirty = false;

            SetTitle(_selectedAPSettings.Name);
        }

        /// <summary>
        /// Builds the window title from the resource format Msg_frmAutoProfiler_Title with three
        /// values: the file name of the main form's selected configuration file, the given entry
        /// name, and "*" when _isDirty is set or an empty string otherwise.
        /// </summary>
        private void SetTitle(string autoProfilerName)
        {
            // FileInfo.Name drops the folder part, so a configuration at base\ap.config shows as
            // ap.config.
            var apConfigFile = new FileInfo(_mainForm.SelectedAutoProfilerConfigFile);
            this.Text = string.Format(Properties.Resources.Msg_frmAutoProfiler_Title, apConfigFile.Name, autoProfilerName, _isDirty ? "*" : "");
        }

        /// <summary>
        /// Runs when the user changes the parser. Each case stores the parser and a fresh settings
        /// object with fixed defaults, replacing any settings the entry held for its earlier
        /// parser. It then shows or hides the page-splitting controls.
        /// </summary>
        private void cboDocContentParser_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isLoading) return;

            // Any value not listed, None included, falls to the default case, which stores None
            // and null settings.
            switch ((AutoProfilerSettings.DocContentParsers)cboDocContentParser.SelectedItem)
            {
                // PDF, ZUGFeRD and barcode keep the split-all-pages, same-field-value and
                // new-doc-indicator controls visible; CSV, XRechnung, mail, Word, XML and None
                // hide them.
                case AutoProfilerSettings.DocContentParsers.PdfContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.PdfContentParser;
                    _selectedAPSettings.DocContentParserSettings = new PdfParserSettings();
                    chkStartNewDocWhenSameFieldValueAppears.Visible = true;
                    chkSplitAllPages.Visible = true;
                    lblNewDocIndicator.Visible = true;
                    txtNewDocIndicator.Visible = true;
                    break;
                case AutoProfilerSettings.DocContentParsers.ZUGFeRDContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.ZUGFeRDContentParser;
                    // ZUGFeRD is given a PdfParserSettings object, which matches the shared
                    // ctlPdfParser that ShowDocContentParserDetails uses for it.
                    _selectedAPSettings.DocContentParserSettings = new PdfParserSettings();
                    chkStartNewDocWhenSameFieldValueAppears.Visible = true;
                    chkSplitAllPages.Visible = true;
                    lblNewDocIndicator.Visible = true;
                    txtNewDocIndicator.Visible = true;
                    break;
                case AutoProfilerSettings.DocContentParsers.BarcodeContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser;
                    // Barcode defaults: automatic recognition on, one expected barcode, no PDF
                    // page rendering, conversion to PDF on, and a scan interval of 1.
                    _selectedAPSettings.DocContentParserSettings = new BarcodeParserSettings() { AutomaticRecognition = true, ExpectedBarcodes = 1, RenderPdfPages = false, ConvertToPdf = true, ScanInterval = 1 };
                    chkStartNewDocWhenSameFieldValueAppears.Visible = true;
                    chkSplitAllPages.Visible = true;
                    lblNewDocIndicator.Visible = true;
                    txtNewDocIndicator.Visible = true;
                    break;
                case AutoProfilerSettings.DocContentParsers.CsvContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.CsvContentParser;
                    // CSV defaults: data from row 1, comma delimiter, double-quote quoting, and no
                    // header line.
                    _selectedAPSettings.DocContentParserSettings = new CsvParserSettings() { DataStartsAtRow = 1, DelimiterChar = ",", FirstLineContainsHeaders = false, QuoteChar = "\"" };
                    chkStartNewDocWhenSameFieldValueAppears.Visible = false;
                    chkSplitAllPages.Visible = false;
                    lblNewDocIndicator.Visible = false;
                    txtNewDocIndicator.Visible = false;
                    break;
                case AutoProfilerSettings.DocContentParsers.XRechnungContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.XRechnungContentParser;
                    _selectedAPSettings.DocContentParserSettings = new XRechnungParserSettings();
                    chkStartNewDocWhenSameFieldValueAppears.Visible = false;
                    chkSplitAllPages.Visible = false;
                    lblNewDocIndicator.Visible = false;
                    txtNewDocIndicator.Visible = false;
                    break;
                case AutoProfilerSettings.DocContentParsers.MailContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.MailContentParser;
                    // Mail defaults: whole mails rather than only attachments, mail deletion on,
                    // no fetch mode, invalid certificates not ignored, EML extension, automatic
                    // security mode, and attachment names left as they are.
                    _selectedAPSettings.DocContentParserSettings = new MailParserSettings() { AttachmentsOnly = false, DeleteMail = true, FetchMode = MailParserSettings.MailFetchMode.None, IgnoreInvalidCertificate = false, MailFileExtension = "EML", SecureMode = MailParserSettings.dvMailSecurity.Auto, UnifyAttachmentNames = false };
                    chkStartNewDocWhenSameFieldValueAppears.Visible = false;
                    chkSplitAllPages.Visible = false;
                    lblNewDocIndicator.Visible = false;
                    txtNewDocIndicator.Visible = false;
                    break;
                case AutoProfilerSettings.DocContentParsers.WordContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.WordContentParser;
                    // Word defaults extract both the full text and the metadata.
                    _selectedAPSettings.DocContentParserSettings = new WordParserSettings(){ExtractFulltext = true, ExtractMetadata = true};
                    chkStartNewDocWhenSameFieldValueAppears.Visible = false;
                    chkSplitAllPages.Visible = false;
                    lblNewDocIndicator.Visible = false;
                    txtNewDocIndicator.Visible = false;
                    break;
                case AutoProfilerSettings.DocContentParsers.XmlContentParser:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.XmlContentParser;
                    _selectedAPSettings.DocContentParserSettings = new XmlParserSettings();
                    chkStartNewDocWhenSameFieldValueAppears.Visible = false;
                    chkSplitAllPages.Visible = false;
                    lblNewDocIndicator.Visible = false;
                    txtNewDocIndicator.Visible = false;
                    break;
                default:
                    _selectedAPSettings.DocContentParser = AutoProfilerSettings.DocContentParsers.None;
                    _selectedAPSettings.DocContentParserSettings = null;
                    chkStartNewDocWhenSameFieldValueAppears.Visible = false;
                    chkSplitAllPages.Visible = false;
                    lblNewDocIndicator.Visible = false;
                    txtNewDocIndicator.Visible = false;
                    break;
            }

            // Rebuilds the detail tab from the settings just stored, then marks the form dirty.
            // DoEvents lets pending window messages, such as the repaint of the new control, be
            // processed before the handler returns.
            ShowDocContentParserDetails();
            AutoProfiler_SettingChanged(sender, e);
            Application.DoEvents();
        }

        /// <summary>
        /// This rebuilds the detail panel from _selectedAPSettings and records the control in
        /// _currentDocContentParserControl, which SaveCurrentSettingsTo reads on OK.
        /// ZUGFeRDContentParser reuses ctlPdfParser. The mail control receives its settings through
        /// LoadMailParserConfiguration rather than its constructor.
        /// </summary>
        private void ShowDocContentParserDetails()
        {
            pnlDocContentParserDetailSettings.Controls.Clear();
            // The placeholder label goes to the back so that a docked control added next covers
            // it; the final else branch brings it to the front again.
            lblDocContentParserNoSettings.SendToBack();
            
            if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.BarcodeContentParser)
            {
                // If the stored settings object is of another type, the as cast yields null, and
                // the control receives that null.
                var barcodeSettingControl = new ctlBarcodeParser(this, _selectedAPSettings.DocContentParserSettings as BarcodeParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(barcodeSettingControl);
                barcodeSettingControl.Dock = DockStyle.Fill;
                barcodeSettingControl.BringToFront();
                _currentDocContentParserControl = barcodeSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.MailContentParser)
            {
                var mailSettingControl = new ctlMailParser(this);
                mailSettingControl.LoadMailParserConfiguration(_selectedAPSettings.DocContentParserSettings as MailParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(mailSettingControl);
                mailSettingControl.Dock = DockStyle.Fill;
                mailSettingControl.BringToFront();
                _currentDocContentParserControl = mailSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.PdfContentParser)
            {
                var pdfSettingControl = new ctlPdfParser(this, _selectedAPSettings.DocContentParserSettings as PdfParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(pdfSettingControl);
                pdfSettingControl.Dock = DockStyle.Fill;
                pdfSettingControl.BringToFront();
                _currentDocContentParserControl = pdfSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.ZUGFeRDContentParser)
            {
                var extendedPdfSettingControl = new ctlPdfParser(this, _selectedAPSettings.DocContentParserSettings as PdfParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(extendedPdfSettingControl);
                extendedPdfSettingControl.Dock = DockStyle.Fill;
                extendedPdfSettingControl.BringToFront();
                _currentDocContentParserControl = extendedPdfSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.WordContentParser)
            {
                var wordSettingControl = new ctlWordParser(this, _selectedAPSettings.DocContentParserSettings as WordParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(wordSettingControl);
                wordSettingControl.Dock = DockStyle.Fill;
                wordSettingControl.BringToFront();
                _currentDocContentParserControl = wordSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.XmlContentParser)
            {
                var xmlSettingControl = new ctlXmlParser(this, _selectedAPSettings.DocContentParserSettings as XmlParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(xmlSettingControl);
                xmlSettingControl.Dock = DockStyle.Fill;
                xmlSettingControl.BringToFront();
                _currentDocContentParserControl = xmlSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.XRechnungContentParser)
            {
                var xmlSettingControl = new ctlXRechnungParser(this, _selectedAPSettings.DocContentParserSettings as XRechnungParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(xmlSettingControl);
                xmlSettingControl.Dock = DockStyle.Fill;
                xmlSettingControl.BringToFront();
                _currentDocContentParserControl = xmlSettingControl;
            }
            else if (_selectedAPSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.CsvContentParser)
            {
                var csvSettingControl = new ctlCsvParser(this, _selectedAPSettings.DocContentParserSettings as CsvParserSettings);
                pnlDocContentParserDetailSettings.Controls.Add(csvSettingControl);
                csvSettingControl.Dock = DockStyle.Fill;
                csvSettingControl.BringToFront();
                _currentDocContentParserControl = csvSettingControl;
            }
            else
            {
                // With no parser, the panel goes to the back and the "no settings" label to the
                // front. The null control then means SaveCurrentSettingsTo reads nothing from a
                // control.
                pnlDocContentParserDetailSettings.Controls.Clear();
                pnlDocContentParserDetailSettings.SendToBack();
                lblDocContentParserNoSettings.BringToFront();
                _currentDocContentParserControl = null;
            }
        }
        
        

        #endregion

        #region Events

        #region FolderLookup

        /// <summary>
        /// Shared by the five folder lookup buttons; the sender decides which text box gets the
        /// chosen path. Cancelling the dialog leaves selectedFolder empty, and the method returns
        /// without touching any box.
        /// </summary>
        private void btnLookupFolder_Click(object sender, EventArgs e)
        {
            string selectedFolder = "";

            using (var fDialog = new FolderBrowserDialog())
            {
                // Lets the user create a new folder from inside the dialog.
                fDialog.ShowNewFolderButton = true;

                if (fDialog.ShowDialog() == DialogResult.OK)
                {
                    selectedFolder = fDialog.SelectedPath;
                }
            }

            if (string.IsNullOrEmpty(selectedFolder))
                return;

            // Setting a folder box raises its TextChanged, which marks the form dirty. The
            // base-folder box has no such handler, so choosing a base folder alone does not.
            if (sender == btnLookupAutoProfilerErrorBackup)
                txtAutoProfilerErrorBackupFolder.Text = selectedFolder;
            else if (sender == btnLookupAutoProfilerLogFolder)
                txtAutoProfilerLogFolder.Text = selectedFolder;
            else if (sender == btnLookupAutoProfilerSourceFolder)
                txtAutoProfilerSourceFolder.Text = selectedFolder;
            else if (sender == btnLookupAutoProfilerTargetFolder)
                txtAutoProfilerTargetFolder.Text = selectedFolder;
            else if (sender == btnLookupAutoProfilerBaseFolder)
                txtFastFolderConfiguration_BaseFolder.Text = selectedFolder;
        }

        /// <summary>
        /// Makes sure the base folder exists, asking first if it is missing, then creates the
        /// subfolders in, target, log and error and writes their paths into the source, target, log
        /// and error backup boxes.
        /// </summary>
        private void btnFastFolderConfiguration_Click(object sender, EventArgs e)
        {
            string baseFolder = txtFastFolderConfiguration_BaseFolder.Text;

            // Only Yes continues; No and Cancel both return with every box unchanged.
            if (!Directory.Exists(baseFolder))
            {
                // Ordner zuerst anlegen
                DialogResult createFolderResult = MessageBox.Show(Properties.Resources.Msg_frmAutoProfiler_CreateFolder,
                    Application.ProductName,
                     MessageBoxButtons.YesNoCancel,  MessageBoxIcon.Question);

                if (createFolderResult == DialogResult.Yes)
                {
                    try
                    {
                        Directory.CreateDirectory(baseFolder);
                    }
                    catch 
                    {
                        // The message names the base folder that could not be created; the
                        // exception text itself is not shown.
                        string msg = string.Format(Properties.Resources.Msg_frmAutoProfiler_ErrorCreatingFolder,baseFolder);
                        MessageBox.Show(msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                    return;
            }

            // wir gehen jetzt davon aus, dass der Basis-Ordner existiert, also legen wir die beiden Ordner
            //    "in" und "target" - wenn noch nicht vorhanden - an undangeln uns dann auch noch den "log"-Ordner    
            
            string dir = string.Empty;

            // dir holds the folder being handled, so the error message names the one that failed.
            // With base folder base, the boxes become base\in, base\target, base\log and
            // base\error. Folders created before a failure stay, and boxes filled before it keep
            // their new text.
            try
            {
                dir = Path.Combine(baseFolder, "in");
                // A subfolder that already exists is reused as it is.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                txtAutoProfilerSourceFolder.Text = dir;

                dir = Path.Combine(baseFolder, "target");
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                txtAutoProfilerTargetFolder.Text = dir;

                dir = Path.Combine(baseFolder, "log");
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                txtAutoProfilerLogFolder.Text = dir;

                dir = Path.Combine(baseFolder, "error");
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                txtAutoProfilerErrorBackupFolder.Text = dir;
            }
            catch 
            {
                string msg = string.Format(Properties.Resources.Msg_frmAutoProfiler_ErrorCreatingFolder, dir);
                MessageBox.Show(msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        #endregion

        #region General Changed Handlers

        /// <summary>
        /// Marks the form dirty and refreshes the title. After the first change the title already
        /// carries "*", so later changes skip SetTitle unless the sender is the name box, whose
        /// text the title shows. Typing two characters into the description calls SetTitle once,
        /// while the name box calls it on every keystroke.
        /// </summary>
        internal void AutoProfiler_SettingChanged(object sender, EventArgs e)
        {
            if (_isLoading) return;

            if(!_isDirty || sender == txtAutoProfilerName)
            {
                _isDirty = true;
                SetTitle(txtAutoProfilerName.Text);
            }
        }



        #endregion

        #region FieldButtons
        private void tsBtnStandardFieldPatternInserter_Click(object sender, EventArgs e)
        {
            // Sets a regex whose named groups field and value each take a run of characters other
            // than ~ between ~~ markers. For example, "~~Invoice~~4711~~" yields field Invoice and
            // value 4711.
            txtAutoProfilerFieldPattern.Text = @"~~(?<field>[^~~]+)~~(?<value>[^~~]+)~~";
        }

        private void tsBtnExtendedFieldButtonInserter_Click(object sender, EventArgs e)
        {
            // The lazy groups, each ending with a (?<!~~) lookbehind, allow a single ~ inside a
            // name or value and stop at the next ~~. For example, "~~A~B~~1~~" yields field A~B
            // and value 1.
            txtAutoProfilerFieldPattern.Text = @"~~(?<field>.+?(?<!~~))~~(?<value>.+?(?<!~~))~~";
        }

        /// <summary>
        /// Shared by two menu items: the sender decides whether the main form's current regex text
        /// goes into the file pattern box or the field pattern box.
        /// </summary>
        private void tsBtnCurrentTestRegexInserter_Click(object sender, EventArgs e)
        {
            if (sender == tsBtnCurrentRegexInserterFilePattern)
            {
                txtAutoProfilerFilePattern.Text = _mainForm.txtRegex.Text;
            }
            else if (sender == tsBtnCurrentTestRegexInserter)
            {
                txtAutoProfilerFieldPattern.Text = _mainForm.txtRegex.Text;
            }
        }

        private void tsFilePatternStandardPdfAndTif_Click(object sender, EventArgs e)
        {
            // Two wildcard masks, separated by a comma.
            txtAutoProfilerFilePattern.Text = @"*.PDF,*.TIF";
        }

        private void tsFilePatternInsertStandardInvoiceNumber_Click(object sender, EventArgs e)
        {
            // The invoice-number file pattern is taken from resource text.
            txtAutoProfilerFilePattern.Text = Properties.Resources.Msg_frmAutoProfiler_StandardInvoiceFileRegex;
        }
        #endregion

        /// <summary>
        /// The source folder text passes through StringValueReplacer.ReplaceSingleString, built
        /// from the configuration's values, and the result is what openFolder checks.
        /// </summary>
        private void btnGotoAutoProfilerSourceFolder_Click(object sender, EventArgs e)
        {
            var stringReplacer = new StringValueReplacer(this._currentAPConfig.ConfigurationValues);
            openFolder(stringReplacer.ReplaceSingleString(txtAutoProfilerSourceFolder.Text));
        }

        /// <summary>
        /// An existing directory is handed to Process.Start, which opens it through the shell. A
        /// missing one, including an empty string, only produces an error message naming it.
        /// </summary>
        private void openFolder(string folder)
        {
            if (Directory.Exists(folder))
            {
                Process.Start(folder);
            }
            else
            {
                string msgText = string.Format(Properties.Resources.Msg_frmAutoProfiler_ErrorOpeningFolder, folder);
                MessageBox.Show(msgText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The target folder text is resolved the same way as the source folder before it is
        /// opened.
        /// </summary>
        private void btnOpenAutoProfilerTargetFolder_Click(object sender, EventArgs e)
        {
            var stringReplacer = new StringValueReplacer(this._currentAPConfig.ConfigurationValues);
            openFolder(stringReplacer.ReplaceSingleString(txtAutoProfilerTargetFolder.Text));
        }

        /// <summary>
        /// The log folder text is resolved the same way before it is opened.
        /// </summary>
        private void btnOpenAutoProfilerLogFolder_Click(object sender, EventArgs e)
        {
            var stringReplacer = new StringValueReplacer(this._currentAPConfig.ConfigurationValues);
            openFolder(stringReplacer.ReplaceSingleString(txtAutoProfilerLogFolder.Text));
        }

        private void btnOpenAutoProfilerErrorBackupFolder_Click(object sender, EventArgs e)
        {
            // The error backup folder text goes to openFolder as typed, without the replacer step.
            openFolder(txtAutoProfilerErrorBackupFolder.Text);            
        }

        #region DataLookup


        /// <summary>
        /// Adds a lookup named from a resource format with today's date and time, enabled and set
        /// to log a warning when no result comes back, then selects it and marks the form dirty.
        /// </summary>
        private void tsAddNewDataLookup_Click(object sender, EventArgs e)
        {
            // Holding _isLoadingDataLookup keeps DataLookup_SettingChanged from copying the
            // still-shown fields of the previous lookup into the new item while the selection
            // changes.
            _isLoadingDataLookup = true;
                
            var dl = new DataLookupSettings() { Name = string.Format(Properties.Resources.Msg_frmAutoProfiler_NewDataLookupTitle, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString()), Enabled = true, LogWarningForNoResults = true };
            _dataLookupList.Add(dl);

            cboDataLookups.SelectedItem = dl;
            AutoProfiler_SettingChanged(sender, e);

            // For the first item, the handler is called directly so the detail controls, which
            // were disabled while the list was empty, are filled and enabled.
            if(_dataLookupList.Count == 1)
                cboDataLookups_SelectedIndexChanged(sender, e);

            _isLoadingDataLookup = false;
        }

        /// <summary>
        /// Removes the selected lookup, if any, and marks the form dirty even when nothing was
        /// selected.
        /// </summary>
        private void tsRemoveDataLookup_Click(object sender, EventArgs e)
        {
            _isLoadingDataLookup = true;

            var dl = cboDataLookups.SelectedItem as DataLookupSettings;
            if (dl != null)
            {
                _dataLookupList.Remove(dl);
            }

            AutoProfiler_SettingChanged(sender, e);

            _isLoadingDataLookup = false;
        }

        /// <summary>
        /// The lookup whose values the detail controls show. The selection handler reloads the
        /// controls only when the combo's item differs from it.
        /// </summary>
        private DataLookupSettings _selectedDataLookup = null;
        /// <summary>
        /// Set while code fills the lookup controls, so DataLookup_SettingChanged does not write
        /// them back into the item.
        /// </summary>
        private bool _isLoadingDataLookup = false;
        /// <summary>
        /// Bound to cboDataLookups. Its order is the order saved into DataLookups.
        /// </summary>
        private BindingList<DataLookupSettings> _dataLookupList = null;

        /// <summary>
        /// Shows the selected lookup in the detail controls and enables them; selecting the same
        /// item again changes nothing. With no selection, every control on the tab is cleared and
        /// disabled, then the toolbar, its add button and the combo are enabled again so a lookup
        /// can still be added or picked.
        /// </summary>
        private void cboDataLookups_SelectedIndexChanged(object sender, EventArgs e)
        {
            var dl = cboDataLookups.SelectedItem as DataLookupSettings;
            if (dl != null)
            {
                if (_selectedDataLookup != dl)
                {
                    _selectedDataLookup = dl;

                    _isLoadingDataLookup = true;

                    txtDataLookupName.Text = dl.Name;
                    cboDataLookupType.Text = dl.DataLookupType.ToString();
                    txtDataLookupDescription.Text = dl.Description;
                    chkDataLookupEnabled.Checked = dl.Enabled;
                    txtDataLookupCondition.Text = dl.Condition;
                    chkDataLookup_LogWarningForNoResult.Checked = dl.LogWarningForNoResults;
                    txtDataLookupConnectionString.Text = dl.ConnectionString;
                    // The statement editors are filled through Document.TextContent, and the
                    // Refresh calls at the end redraw them.
                    txtDataLookupSelectStatement.Document.TextContent = dl.DataFetchStatement;
                    txtDataLookupUpdateStatement.Document.TextContent = dl.DataUpdateStatement;

                    foreach (Control ctl in tabDataLookupOptions.Controls)
                        ctl.Enabled = true;

                    _isLoadingDataLookup = false;
                }
        }
            else
            {
                chkDataLookupEnabled.Checked = false;
                txtDataLookupName.Text = "";
                cboDataLookupType.Text = "";
                txtDataLookupDescription.Text = "";
                txtDataLookupCondition.Text = "";
                txtDataLookupConnectionString.Text = "";
                txtDataLookupSelectStatement.Text = "";
                txtDataLookupUpdateStatement.Text = "";

                foreach (Control ctl in tabDataLookupOptions.Controls)
                    ctl.Enabled = false;

                this.tsAutoProfilerDataLookup.Enabled = true;
                this.tsAddNewDataLookup.Enabled = true;
                this.cboDataLookups.Enabled = true;
            }
            
            txtDataLookupSelectStatement.Refresh();
            txtDataLookupUpdateStatement.Refresh();
        }

        /// <summary>
        /// Copies the data lookup condition text into the main form's expression box, switches the
        /// main form to its expression-check tab, and brings it to the front.
        /// </summary>
        private void btnTestCondition_Click(object sender, EventArgs e)
        {
            _mainForm.txtExpressionEvaluation.Text = txtDataLookupCondition.Text;
            _mainForm.tabMain.SelectedTab = _mainForm.tabExpressionCheck;

            _mainForm.BringToFront();
        }

        /// <summary>
        /// Pulls the connection string and both statements from the main form's ODBC tester. The
        /// connection string box's TextChanged then runs DataLookup_SettingChanged, which stores
        /// every lookup field, statements included, in the selected lookup.
        /// </summary>
        private void btnDataLookupFromOdbcTester_Click(object sender, EventArgs e)
        {
            txtDataLookupConnectionString.Text = _mainForm.txtOdbcConnectionString.Text;
            txtDataLookupSelectStatement.Text = _mainForm.txtDataFetchStatement.Text;
            txtDataLookupUpdateStatement.Text = _mainForm.txtDataUpdateStatement.Text;
        }

        /// <summary>
        /// The reverse direction: pushes the three values into the ODBC tester and switches the
        /// main form to that tab so they can be run there.
        /// </summary>
        private void btnTestDataLookup_Click(object sender, EventArgs e)
        {
            _mainForm.txtOdbcConnectionString.Text = txtDataLookupConnectionString.Text;
            _mainForm.txtDataFetchStatement.Text = txtDataLookupSelectStatement.Text;
            _mainForm.txtDataUpdateStatement.Text = txtDataLookupUpdateStatement.Text;
                
            _mainForm.tabMain.SelectedTab = _mainForm.tabOdbcTester;
            _mainForm.BringToFront();
        }

        /// <summary>
        /// On each change, writes every lookup control back into the selected item, not only the
        /// one that changed, then marks the form dirty. It is skipped while the form or the lookup
        /// fields are being filled.
        /// </summary>
        private void DataLookup_SettingChanged(object sender, EventArgs e)
        {
            if (_isLoading || _isLoadingDataLookup) return;

            var dl = cboDataLookups.ComboBox.SelectedItem as DataLookupSettings;
            if (dl != null)
            {

                dl.Enabled = chkDataLookupEnabled.Checked;
                dl.Name = txtDataLookupName.Text;
                // Enum.Parse needs the combo text to equal a member name of
                // AutoProfilerDataLookupType.
                dl.DataLookupType = (DataLookupSettings.AutoProfilerDataLookupType)Enum.Parse(typeof(DataLookupSettings.AutoProfilerDataLookupType), cboDataLookupType.Text);
                dl.Description = txtDataLookupDescription.Text;
                dl.ConnectionString = txtDataLookupConnectionString.Text;
                dl.DataFetchStatement = txtDataLookupSelectStatement.Text;
                dl.DataUpdateStatement = txtDataLookupUpdateStatement.Text;
                dl.Condition = txtDataLookupCondition.Text;
                dl.LogWarningForNoResults = chkDataLookup_LogWarningForNoResult.Checked;

                AutoProfiler_SettingChanged(sender, e);
            }
        }


        /// <summary>
        /// Moves the selected lookup one place up, and the first item stays where it is. For idx 2,
        /// RemoveAt(2) followed by Insert(1) puts it at index 1, and selecting it again keeps the
        /// combo on the moved item.
        /// </summary>
        private void btnDataLookupMoveUp_Click(object sender, EventArgs e)
        {
            var dl = cboDataLookups.ComboBox.SelectedItem as DataLookupSettings;
            if (dl != null)
            {
                var idx = _dataLookupList.IndexOf(dl);
                if (idx > 0)
                {
                    _dataLookupList.RemoveAt(idx--);
                    _dataLookupList.Insert(idx, dl);
                    cboDataLookups.SelectedItem = dl;

                    AutoProfiler_SettingChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// The idx != Count - 1 test leaves the last item in place. In a list of four, idx 1 gives
        /// RemoveAt(1) and then Insert(2), moving the item one place down.
        /// </summary>
        private void btnDataLookupMoveDown_Click(object sender, EventArgs e)
        {
            var dl = cboDataLookups.ComboBox.SelectedItem as DataLookupSettings;
            if (dl != null)
            {
                var idx = _dataLookupList.IndexOf(dl);
                if (idx < _dataLookupList.Count && idx != _dataLookupList.Count - 1)
                {
                    _dataLookupList.RemoveAt(idx++);
                    _dataLookupList.Insert(idx, dl);
                    cboDataLookups.SelectedItem = dl;

                    AutoProfiler_SettingChanged(sender, e);
                }
            }
        }



        #endregion

        #region Scripting

        /// <summary>
        /// Follows the same sequence as adding a data lookup: a new enabled script named from
        /// resource text with the date and time is added, selected, and the form is marked dirty.
        /// </summary>
        private void tsAddNewAutoProfilerScript_Click(object sender, EventArgs e)
        {
            _isLoadingScript = true;

            var dl = new ScriptSettings() { Name = string.Format(Properties.Resources.Msg_frmAutoProfiler_NewScript,DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString()), Enabled = true };
            _scriptList.Add(dl);

            cboScripts.SelectedItem = dl;
            AutoProfiler_SettingChanged(sender, e);


            // The first script fills the detail controls through a direct call, because they were
            // disabled for the empty list.
            if (_scriptList.Count == 1)
                cboScripts_SelectedIndexChanged(sender, e);

            _isLoadingScript = false;
        }

        /// <summary>
        /// Removes the selected script, if any, and marks the form dirty even when nothing was
        /// selected.
        /// </summary>
        private void tsRemoveAutoProfilerScript_Click(object sender, EventArgs e)
        {
            _isLoadingScript = true;

            var curScript = cboScripts.SelectedItem as ScriptSettings;
            if (curScript != null)
            {
                _scriptList.Remove(curScript);
            }

            AutoProfiler_SettingChanged(sender, e);

            _isLoadingScript = false;
        }

        /// <summary>
        /// The script the detail controls show; the selection handler reloads only for a different
        /// one.
        /// </summary>
        private ScriptSettings _selectedScript = null;
        /// <summary>
        /// Blocks Script_SettingChanged while code fills the script controls.
        /// </summary>
        private bool _isLoadingScript = false;
        /// <summary>
        /// Bound to cboScripts. Its order becomes the saved Scripts order.
        /// </summary>
        private BindingList<ScriptSettings> _scriptList = null;

        /// <summary>
        /// Fills the script controls from the selected script and enables the whole tab. When
        /// nothing is selected, it clears and disables the tab but keeps the toolbar, its add
        /// button and the combo usable.
        /// </summary>
        private void cboScripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            var curScript = cboScripts.SelectedItem as ScriptSettings;
            if (curScript != null)
            {
                if (_selectedScript != curScript)
                {
                    _selectedScript = curScript;

                    _isLoadingScript = true;

                    txtScriptName.Text = curScript.Name;
                    cboScriptType.Text = curScript.ScriptType.ToString();
                    txtScriptDescription.Text = curScript.Description;
                    txtScriptCondition.Text = curScript.Condition;
                    chkScriptEnabled.Checked = curScript.Enabled;
                    txtAutoProfilerScriptFile.Text = curScript.ScriptFile;

                    txtScriptCode.Text = "";
                    txtScriptCode.Text = curScript.ScriptCode;
                    txtScriptCode.Refresh();

                    foreach (Control ctl in tabAutoProfilerScripts.Controls)
                        ctl.Enabled = true;

                    _isLoadingScript = false;
                }
        }
            else
            {
                txtScriptName.Text = "";
                cboScriptType.Text = "";
                txtScriptDescription.Text = "";
                chkScriptEnabled.Checked = false;
                txtAutoProfilerScriptFile.Text = "";
                

                txtScriptCode.Text = "";
                txtScriptCode.Refresh();

                foreach (Control ctl in tabAutoProfilerScripts.Controls)
                    ctl.Enabled = false;

                this.tsAutoProfilerScripts.Enabled = true;
                this.tsAddAutoProfilerScript.Enabled = true;
                this.cboScripts.Enabled = true;
            }
        }

        /// <summary>
        /// On any change, copies all script controls into the selected script and marks the form
        /// dirty. It is skipped while the form or a script is being loaded.
        /// </summary>
        private void Script_SettingChanged(object sender, EventArgs e)
        {
            if (_isLoading || _isLoadingScript) return;

            var curScript = cboScripts.ComboBox.SelectedItem as ScriptSettings;
            if (curScript != null)
            {

                curScript.Enabled = chkScriptEnabled.Checked;
                curScript.Name = txtScriptName.Text;
                // cboScriptType.Text must equal an AutoProfilerScriptType member name for
                // Enum.Parse to succeed.
                curScript.ScriptType = (ScriptSettings.AutoProfilerScriptType)Enum.Parse(typeof(ScriptSettings.AutoProfilerScriptType), cboScriptType.Text);
                curScript.Description = txtScriptDescription.Text;
                curScript.Condition = txtScriptCondition.Text;
                curScript.ScriptCode = txtScriptCode.Text;
                curScript.ScriptFile = txtAutoProfilerScriptFile.Text;
                
                AutoProfiler_SettingChanged(sender, e);
            }
        }

        /// <summary>
        /// Moves the selected script one place up, as the data lookup version does; index 0 stays
        /// where it is.
        /// </summary>
        private void btnScriptMoveUp_Click(object sender, EventArgs e)
        {
            var curScript = cboScripts.ComboBox.SelectedItem as ScriptSettings;
            if (curScript != null)
            {
                var idx = _scriptList.IndexOf(curScript);
                if (idx > 0)
                {
                    _scriptList.RemoveAt(idx--);
                    _scriptList.Insert(idx, curScript);
                    cboScripts.SelectedItem = curScript;

                    AutoProfiler_SettingChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Moves the selected script one place down; the last one stays where it is.
        /// </summary>
        private void btnScriptMoveDown_Click(object sender, EventArgs e)
        {
            var curScript = cboScripts.ComboBox.SelectedItem as ScriptSettings;
            if (curScript != null)
            {
                var idx = _scriptList.IndexOf(curScript);
                if (idx < _scriptList.Count && idx != _scriptList.Count - 1)
                {
                    _scriptList.RemoveAt(idx++);
                    _scriptList.Insert(idx, curScript);
                    cboScripts.SelectedItem = curScript;

                    AutoProfiler_SettingChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Picks a single existing file using the resource filter. Its path goes into the script
        /// file box, whose TextChanged stores it in the selected script.
        /// </summary>
        private void btnAutoProfilerSelectScript_Click(object sender, EventArgs e)
        {
            var oFile = new OpenFileDialog();
            oFile.Filter = Properties.Resources.Msg_frmAutoProfiler_OpenPythonScriptFilter;
            oFile.CheckFileExists = true;
            oFile.CheckPathExists = true;
            oFile.Multiselect = false;

            if (oFile.ShowDialog() == DialogResult.OK)
            {
                txtAutoProfilerScriptFile.Text = oFile.FileName;
            }
        }

        /// <summary>
        /// Loads a .PY file as UTF-8 into the code editor. Any failure is shown with its exception
        /// message.
        /// </summary>
        private void btnScriptingOpenFile_Click(object sender, EventArgs e)
        {
            try
            {
                using (var sf = new OpenFileDialog())
                {
                    sf.Filter = "*.PY|*.PY";
                    sf.Title = Properties.Resources.Msg_frmAutoProfiler_OpenPythonScriptFilter;
                    sf.Multiselect = false;
                    sf.CheckFileExists = true;

                    if (sf.ShowDialog() == DialogResult.OK)
                    {
                        txtScriptCode.Text = File.ReadAllText(sf.FileName, Encoding.UTF8);
                    }
                }
            }
            catch (Exception ex)
            { 
                MessageBox.Show(string.Format(Properties.Resources.Msg_frmAutoProfiler_ErrorOpeningScriptFile,  ex.Message));
            }
        }

        /// <summary>
        /// Writes the editor text to a .PY file as UTF-8; the dialog asks before overwriting an
        /// existing file. Failures are shown with the exception message.
        /// </summary>
        private void btnScriptingSaveFile_Click(object sender, EventArgs e)
        {
            try
            {
                using (var sf = new SaveFileDialog())
                {
                    sf.Filter = "*.PY|*.PY";
                    sf.Title = Properties.Resources.Msg_frmAutoProfiler_SavePythonScriptTitle;
                    sf.CheckPathExists = true;
                    sf.OverwritePrompt = true;
                    sf.ValidateNames = true;

                    if (sf.ShowDialog() == DialogResult.OK)
                    {
                        File.WriteAllText(sf.FileName, txtScriptCode.Text, Encoding.UTF8);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Properties.Resources.Msg_frmAutoProfiler_ErrorSavingScriptFile, ex.Message));
            }

        }


        #endregion

        #region Templates

        /// <summary>
        /// Adds an enabled template named from resource text with the current date and time and
        /// selects it. _isLoadingTemplate is held so the previous template's fields are not copied
        /// into the new one.
        /// </summary>
        private void tsAddTemplate_Click(object sender, EventArgs e)
        {
            _isLoadingTemplate = true;

            var dl = new ImportTemplateSettings() { Name = string.Format(Properties.Resources.Msg_frmAutoProfiler_NewImportTemplate,DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString()), Enabled = true };
            _templateList.Add(dl);

            cboTemplates.SelectedItem = dl;
            AutoProfiler_SettingChanged(sender, e);


            // The first template is shown through a direct call, because the tab was disabled for
            // the empty list.
            if (_templateList.Count == 1)
                cboTemplates_SelectedIndexChanged(sender, e);

            _isLoadingTemplate = false;
        }

        /// <summary>
        /// Removes the selected template, if any, and marks the form dirty.
        /// </summary>
        private void tsRemoveTemplate_Click(object sender, EventArgs e)
        {
            _isLoadingTemplate = true;

            var curScript = cboTemplates.SelectedItem as ImportTemplateSettings;
            if (curScript != null)
            {
                _templateList.Remove(curScript);
            }

            AutoProfiler_SettingChanged(sender, e);

            _isLoadingTemplate = false;
        }

        /// <summary>
        /// The template whose values the detail controls show; it is reloaded only when a different
        /// one is selected.
        /// </summary>
        private ImportTemplateSettings _selectedTemplate = null;
        /// <summary>
        /// Blocks Template_SettingChanged while code fills the template controls.
        /// </summary>
        private bool _isLoadingTemplate = false;
        /// <summary>
        /// Bound to cboTemplates and saved as Templates in this order.
        /// </summary>
        private BindingList<ImportTemplateSettings> _templateList = null;

        /// <summary>
        /// Fills the name, description, condition, enabled flag and XML body from the selected
        /// template and enables the tab. When none is selected, it clears and disables the tab,
        /// leaving the toolbar, add button and combo enabled.
        /// </summary>
        private void cboTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            var curTemplate = cboTemplates.SelectedItem as ImportTemplateSettings;
            if (curTemplate != null)
            {
                if (_selectedTemplate != curTemplate)
                {
                    _selectedTemplate = curTemplate;

                    _isLoadingTemplate = true;

                    txtTemplateName.Text = curTemplate.Name;
                    txtTemplateDescription.Text = curTemplate.Description;
                    txtTemplateCondition.Text = curTemplate.Condition;
                    chkTemplateEnabled.Checked = curTemplate.Enabled;
                    txtTemplateXmlContent.Text = curTemplate.XmlContent;

                    foreach (Control ctl in tabAutoProfilerTemplates.Controls)
                        ctl.Enabled = true;

                    _isLoadingTemplate = false;
                }
            }
            else
            {
                txtTemplateName.Text = "";
                txtTemplateDescription.Text = "";
                chkTemplateEnabled.Checked = false;

                txtTemplateXmlContent.Text = "";

                foreach (Control ctl in tabAutoProfilerTemplates.Controls)
                    ctl.Enabled = false;

                this.tsAutoProfilerTemplates.Enabled = true;
                this.tsAddTemplate.Enabled = true;
                this.cboTemplates.Enabled = true;
            }

            txtTemplateXmlContent.Refresh();
        }

        /// <summary>
        /// Writes all template controls back into the selected template and marks the form dirty.
        /// It is skipped while the form or a template is being loaded.
        /// </summary>
        private void Template_SettingChanged(object sender, EventArgs e)
        {
            if (_isLoading || _isLoadingTemplate) return;

            var curTemplate = cboTemplates.ComboBox.SelectedItem as ImportTemplateSettings;
            if (curTemplate != null)
            {

                curTemplate.Enabled = chkTemplateEnabled.Checked;
                curTemplate.Name = txtTemplateName.Text;
                curTemplate.Description = txtTemplateDescription.Text;
                curTemplate.Condition = txtTemplateCondition.Text;
                curTemplate.XmlContent = txtTemplateXmlContent.Text;

                AutoProfiler_SettingChanged(sender, e);
            }
        }

        /// <summary>
        /// Moves the selected template one place up; index 0 stays where it is.
        /// </summary>
        private void btnTemplateMoveUp_Click(object sender, EventArgs e)
        {
            var curTemplate = cboTemplates.ComboBox.SelectedItem as ImportTemplateSettings;
            if (curTemplate != null)
            {
                var idx = _templateList.IndexOf(curTemplate);
                if (idx > 0)
                {
                    _templateList.RemoveAt(idx--);
                    _templateList.Insert(idx, curTemplate);
                    cboTemplates.SelectedItem = curTemplate;

                    AutoProfiler_SettingChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Moves the selected template one place down; the last one stays where it is.
        /// </summary>
        private void btnTemplateMoveDown_Click(object sender, EventArgs e)
        {
            var curTemplate = cboTemplates.ComboBox.SelectedItem as ImportTemplateSettings;
            if (curTemplate != null)
            {
                var idx = _templateList.IndexOf(curTemplate);
                if (idx < _templateList.Count && idx != _templateList.Count - 1)
                {
                    _templateList.RemoveAt(idx++);
                    _templateList.Insert(idx, curTemplate);
                    cboTemplates.SelectedItem = curTemplate;

                    AutoProfiler_SettingChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Replaces the XML body with the result of clsHelper.BeautifyXml. Any exception leaves the
        /// text unchanged and shows the XML conformity message.
        /// </summary>
        private void btnFormatXmlTemplate_Click(object sender, EventArgs e)
        {
            try
            {
                txtTemplateXmlContent.Text = clsHelper.BeautifyXml(txtTemplateXmlContent.Text);
            }
            catch (Exception)
            {
                MessageBox.Show(Properties.Resources.Msg_frmAutoProfiler_XmlConformityError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

        }

        #endregion

        #endregion

        #region Commit/Cancel Dialog

        /// <summary>
        /// Closes with DialogResult.Cancel without calling SaveCurrentSettingsTo. A parser choice
        /// already written into _selectedAPSettings by the parser combo handler stays there.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Runs on every way of closing the form, whether OK, Cancel or the window's close box, and
        /// clears IsCurrentlyEdited on the edited entry.
        /// </summary>
        private void frmAutoProfiler_FormClosed(object sender, FormClosedEventArgs e)
        {
            this._selectedAPSettings.IsCurrentlyEdited = false;
        }

        /// <summary>
        /// Saves only when something changed. Without changes the entry is left as it was, and the
        /// dialog still closes with OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (_isDirty)
            {
                // Es wurden Einstellungen geändert, der Container wird im frmMain entsorgt, daher
                //   die aktuellen Einstellungen jetzt noch in die AutoProfilerSettings-Uebergabe-Instance speichern
                //   und diese an den frmMain zurückgeben (per DialogResult.OK)
                SaveCurrentSettingsTo(_selectedAPSettings);
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Read-only view of the dirty flag for callers.
        /// </summary>
        public bool IsDirty { get {return _isDirty;} }

        #endregion

        /// <summary>
        /// Copies every control on the general, folder and pattern tabs into apSettings and takes
        /// the parser settings from the current detail control. It then replaces the three lists,
        /// so apSettings holds the current lookups, scripts and templates in their combo order.
        /// </summary>
        private void SaveCurrentSettingsTo(AutoProfilerSettings apSettings)
        {
            apSettings.Name = txtAutoProfilerName.Text;
            apSettings.Description = txtAutoProfilerDescription.Text;
            apSettings.Enabled = chkAutoProfilerEnabled.Checked;
            apSettings.Simulation = chkSimulation.Checked;

            apSettings.SourceFolder = txtAutoProfilerSourceFolder.Text; 
            apSettings.Recursive = chkRecursive.Checked;
            apSettings.AllowEmptyFiles = chkAllowEmptyFiles.Checked;
            apSettings.IgnoreDocReferences = chkIgnoreDocReferences.Checked;
            // An empty box gives 0. KeyPress filtering does not stop pasted text, so a non-digit
            // text or a value above Int32.MaxValue keeps the current value.
            int minAgeOfFile;
            apSettings.MinAgeOfFile = (txtMinAgeOfFile.Text.Length > 0) ? (int.TryParse(txtMinAgeOfFile.Text, out minAgeOfFile) ? minAgeOfFile : apSettings.MinAgeOfFile) : 0;
            apSettings.RetryFailedUploads = chkRetryFailedUploads.Checked;
            apSettings.TargetFilename = txtAutoProfilerTargetFilename.Text;
            apSettings.TargetFolder = txtAutoProfilerTargetFolder.Text;
            apSettings.LogFolder = txtAutoProfilerLogFolder.Text;
            apSettings.ErrorBackupFolder = txtAutoProfilerErrorBackupFolder.Text;
            apSettings.KeepErrorBackupLocal = chkKeepErrorBackupLocal.Checked;

            // Enum.Parse needs cboAutoProfilerMode.Text to equal a ProfilerOperationMode member
            // name.
            apSettings.ProfilerMode = (AutoProfilerSettings.ProfilerOperationMode)Enum.Parse(typeof(AutoProfilerSettings.ProfilerOperationMode), cboAutoProfilerMode.Text);
            apSettings.FilePattern = txtAutoProfilerFilePattern.Text;
            apSettings.FieldPattern = txtAutoProfilerFieldPattern.Text;
            apSettings.NewDocIndicator = txtNewDocIndicator.Text;
            apSettings.SplitAllPages = chkSplitAllPages.Checked;
            apSettings.StartNewDocWhenSameFieldValueAppears = chkStartNewDocWhenSameFieldValueAppears.Checked;

            // Settings are read from the detail control only when its type matches the selected
            // parser. Otherwise DocContentParserSettings keeps its current value. PdfParser and
            // ZUGFeRDContentParser share ctlPdfParser.
            apSettings.DocContentParser = (AutoProfilerSettings.DocContentParsers)cboDocContentParser.SelectedItem;
                        
            if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.None)
            {
                _selectedAPSettings.DocContentParserSettings = null;
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.BarcodeContentParser && _currentDocContentParserControl is ctlBarcodeParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlBarcodeParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.MailContentParser && _currentDocContentParserControl is ctlMailParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlMailParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.PdfContentParser && _currentDocContentParserControl is ctlPdfParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlPdfParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.ZUGFeRDContentParser && _currentDocContentParserControl is ctlPdfParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlPdfParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.WordContentParser && _currentDocContentParserControl is ctlWordParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlWordParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.XmlContentParser && _currentDocContentParserControl is ctlXmlParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlXmlParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.XRechnungContentParser && _currentDocContentParserControl is ctlXRechnungParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlXRechnungParser).GetSettings();
            }
            else if (apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.CsvContentParser && _currentDocContentParserControl is ctlCsvParser)
            {
                apSettings.DocContentParserSettings = (_currentDocContentParserControl as ctlCsvParser).GetSettings();
            }

            // Each new List is filled from its BindingList at this moment. Adding, removing or
            // reordering items in a BindingList afterwards does not change which items these lists
            // hold.
            apSettings.DataLookups = new List<DataLookupSettings>(_dataLookupList);
            apSettings.Scripts = new List<ScriptSettings>(_scriptList);
            apSettings.Templates = new List<ImportTemplateSettings>(_templateList);
        }

        /// <summary>
        /// Every pattern and parser control is disabled first. Only ParseContent and ParseAll
        /// turn them back on, so ParseFilename, ParseNothing and any other mode leave them off. This handler has no
        /// _isLoading guard and also runs when Load sets the mode text. The dirty call at its end
        /// then returns early.
        /// </summary>
        private void cboAutoProfilerMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtAutoProfilerFieldPattern.Enabled = false;
            tsBtnAutoProfilerFieldPatternInserter.Enabled = false;
            txtNewDocIndicator.Enabled = false;
            cboDocContentParser.Enabled = false;
            chkSplitAllPages.Enabled = false;
            chkStartNewDocWhenSameFieldValueAppears.Enabled = false;

            // Enum.Parse throws if the combo text matches no ProfilerOperationMode member name.
            AutoProfilerSettings.ProfilerOperationMode op = (AutoProfilerSettings.ProfilerOperationMode)Enum.Parse(typeof(AutoProfilerSettings.ProfilerOperationMode), cboAutoProfilerMode.Text);            
        
            switch(op)
            {
                case AutoProfilerSettings.ProfilerOperationMode.ParseContent:
                case AutoProfilerSettings.ProfilerOperationMode.ParseAll:
                    txtAutoProfilerFieldPattern.Enabled = true;
                    tsBtnAutoProfilerFieldPatternInserter.Enabled = true;
                    txtNewDocIndicator.Enabled = true;
                    cboDocContentParser.Enabled = true;
                    chkSplitAllPages.Enabled = true;
                    chkStartNewDocWhenSameFieldValueAppears.Enabled = true;                    
                    break;
                case AutoProfilerSettings.ProfilerOperationMode.ParseNothing:
                    break;
            }

            AutoProfiler_SettingChanged(sender, e);
        }

        /// <summary>
        /// Lets through only keys for which char.IsDigit is true, which covers any Unicode decimal
        /// digit and not only 0 to 9, and character code 8, backspace in ASCII. Every other key
        /// press is marked handled and dropped.
        /// </summary>
        private void txtNumericOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            //A numerictextbox containing only number
            if ((char.IsDigit(e.KeyChar) || e.KeyChar == 8))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
