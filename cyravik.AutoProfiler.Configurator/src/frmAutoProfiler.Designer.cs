namespace cyravik.AutoProfiler.Configurator
{
    partial class frmAutoProfiler
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAutoProfiler));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabAutoProfilerSettings = new System.Windows.Forms.TabControl();
            this.tabBasicAutoProfilerSettings = new System.Windows.Forms.TabPage();
            this.chkSimulation = new System.Windows.Forms.CheckBox();
            this.chkAutoProfilerEnabled = new System.Windows.Forms.CheckBox();
            this.txtAutoProfilerDescription = new System.Windows.Forms.TextBox();
            this.lblAutoProfilerDescription = new System.Windows.Forms.Label();
            this.txtAutoProfilerName = new System.Windows.Forms.TextBox();
            this.lblAutoProfilerName = new System.Windows.Forms.Label();
            this.tabFolders = new System.Windows.Forms.TabPage();
            this.btnOpenAutoProfilerErrorBackupFolder = new System.Windows.Forms.Button();
            this.btnOpenAutoProfilerLogFolder = new System.Windows.Forms.Button();
            this.btnOpenAutoProfilerTargetFolder = new System.Windows.Forms.Button();
            this.btnGotoAutoProfilerSourceFolder = new System.Windows.Forms.Button();
            this.lblMinAgeOfFile_Suffix = new System.Windows.Forms.Label();
            this.txtMinAgeOfFile = new System.Windows.Forms.TextBox();
            this.lblMinAgeOfFile_Prefix = new System.Windows.Forms.Label();
            this.lblMinAgeOfFile = new System.Windows.Forms.Label();
            this.chkKeepErrorBackupLocal = new System.Windows.Forms.CheckBox();
            this.chkRetryFailedUploads = new System.Windows.Forms.CheckBox();
            this.chkIgnoreDocReferences = new System.Windows.Forms.CheckBox();
            this.chkAllowEmptyFiles = new System.Windows.Forms.CheckBox();
            this.grpFastFolderConfiguration = new System.Windows.Forms.GroupBox();
            this.lblFastFolderConfiguration_Info = new System.Windows.Forms.Label();
            this.btnLookupAutoProfilerBaseFolder = new System.Windows.Forms.Button();
            this.lblFastFolderConfig_MainFolder = new System.Windows.Forms.Label();
            this.txtFastFolderConfiguration_BaseFolder = new System.Windows.Forms.TextBox();
            this.btnFastFolderConfiguration = new System.Windows.Forms.Button();
            this.chkRecursive = new System.Windows.Forms.CheckBox();
            this.btnLookupAutoProfilerErrorBackup = new System.Windows.Forms.Button();
            this.lblAutoProfilerErrorBackupFolder = new System.Windows.Forms.Label();
            this.txtAutoProfilerErrorBackupFolder = new System.Windows.Forms.TextBox();
            this.btnLookupAutoProfilerLogFolder = new System.Windows.Forms.Button();
            this.lblAutoProfilerLogFolder = new System.Windows.Forms.Label();
            this.txtAutoProfilerLogFolder = new System.Windows.Forms.TextBox();
            this.txtAutoProfilerTargetFilename = new System.Windows.Forms.TextBox();
            this.lblTargetFilename = new System.Windows.Forms.Label();
            this.btnLookupAutoProfilerTargetFolder = new System.Windows.Forms.Button();
            this.btnLookupAutoProfilerSourceFolder = new System.Windows.Forms.Button();
            this.lblAutoProfilerTargetFolder = new System.Windows.Forms.Label();
            this.txtAutoProfilerTargetFolder = new System.Windows.Forms.TextBox();
            this.lblAutoProfilerSourceFolder = new System.Windows.Forms.Label();
            this.txtAutoProfilerSourceFolder = new System.Windows.Forms.TextBox();
            this.tabModeAndPatterns = new System.Windows.Forms.TabPage();
            this.chkStartNewDocWhenSameFieldValueAppears = new System.Windows.Forms.CheckBox();
            this.chkSplitAllPages = new System.Windows.Forms.CheckBox();
            this.tsStandardPatternInserterForFilePattern = new System.Windows.Forms.ToolStrip();
            this.tsBtnAutoProfilerFilePatternInserter = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsFieldPatternStandardPdfAndTif = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFieldPatternInsertStandardInvoiceNumber = new System.Windows.Forms.ToolStripMenuItem();
            this.tsBtnCurrentRegexInserterFilePattern = new System.Windows.Forms.ToolStripMenuItem();
            this.txtNewDocIndicator = new System.Windows.Forms.TextBox();
            this.lblNewDocIndicator = new System.Windows.Forms.Label();
            this.txtAutoProfilerFilePattern = new System.Windows.Forms.TextBox();
            this.txtAutoProfilerFieldPattern = new System.Windows.Forms.TextBox();
            this.tsFieldPatternStandardInserter = new System.Windows.Forms.ToolStrip();
            this.tsBtnAutoProfilerFieldPatternInserter = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsBtnStandardFieldPatternInserter = new System.Windows.Forms.ToolStripMenuItem();
            this.tsBtnExtendedFieldButtonInserter = new System.Windows.Forms.ToolStripMenuItem();
            this.tsBtnCurrentTestRegexInserter = new System.Windows.Forms.ToolStripMenuItem();
            this.cboDocContentParser = new System.Windows.Forms.ComboBox();
            this.lblDocContentParser = new System.Windows.Forms.Label();
            this.lblFilepattern = new System.Windows.Forms.Label();
            this.lblFieldPattern = new System.Windows.Forms.Label();
            this.cboAutoProfilerMode = new System.Windows.Forms.ComboBox();
            this.lblAutoProfilerMode = new System.Windows.Forms.Label();
            this.tabDocContentParser = new System.Windows.Forms.TabPage();
            this.pnlDocContentParserDetailSettings = new System.Windows.Forms.Panel();
            this.lblDocContentParserNoSettings = new System.Windows.Forms.Label();
            this.tabDataLookupOptions = new System.Windows.Forms.TabPage();
            this.grpDataLookupConfiguration = new System.Windows.Forms.GroupBox();
            this.txtDataLookupSelectStatement = new ICSharpCode.TextEditor.TextEditorControl();
            this.lblDataLookupSelectStatement = new System.Windows.Forms.Label();
            this.txtDataLookupUpdateStatement = new ICSharpCode.TextEditor.TextEditorControl();
            this.lblDataLookupUpdateStatement = new System.Windows.Forms.Label();
            this.btnDataLookupFromOdbcTester = new System.Windows.Forms.Button();
            this.btnTestDataLookup = new System.Windows.Forms.Button();
            this.txtDataLookupConnectionString = new System.Windows.Forms.TextBox();
            this.lblDataLookupConnectionString = new System.Windows.Forms.Label();
            this.grpDataLookupGeneral = new System.Windows.Forms.GroupBox();
            this.cboDataLookupType = new System.Windows.Forms.ComboBox();
            this.lblDataLookupType = new System.Windows.Forms.Label();
            this.pnlDataLookupDescription = new System.Windows.Forms.Panel();
            this.txtDataLookupDescription = new System.Windows.Forms.RichTextBox();
            this.chkDataLookup_LogWarningForNoResult = new System.Windows.Forms.CheckBox();
            this.btnDataLookupTestCondition = new System.Windows.Forms.Button();
            this.txtDataLookupCondition = new System.Windows.Forms.TextBox();
            this.lblDataLookupCondition = new System.Windows.Forms.Label();
            this.chkDataLookupEnabled = new System.Windows.Forms.CheckBox();
            this.lblDataLookupDescription = new System.Windows.Forms.Label();
            this.txtDataLookupName = new System.Windows.Forms.TextBox();
            this.lblDataLookupName = new System.Windows.Forms.Label();
            this.tsAutoProfilerDataLookup = new System.Windows.Forms.ToolStrip();
            this.tsAddNewDataLookup = new System.Windows.Forms.ToolStripButton();
            this.cboDataLookups = new System.Windows.Forms.ToolStripComboBox();
            this.tsRemoveDataLookup = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsDataLookupUp = new System.Windows.Forms.ToolStripButton();
            this.tsDataLookupDown = new System.Windows.Forms.ToolStripButton();
            this.tabAutoProfilerScripts = new System.Windows.Forms.TabPage();
            this.btnTestScript = new System.Windows.Forms.Button();
            this.btnScriptingSaveFile = new System.Windows.Forms.Button();
            this.btnScriptingOpenFile = new System.Windows.Forms.Button();
            this.txtScriptCode = new ICSharpCode.TextEditor.TextEditorControl();
            this.grpScriptDetails = new System.Windows.Forms.GroupBox();
            this.btnAutoProfilerSelectScript = new System.Windows.Forms.Button();
            this.lblAutoProfilerScriptFile = new System.Windows.Forms.Label();
            this.txtAutoProfilerScriptFile = new System.Windows.Forms.TextBox();
            this.grpScriptGeneral = new System.Windows.Forms.GroupBox();
            this.cboScriptType = new System.Windows.Forms.ComboBox();
            this.lblScriptType = new System.Windows.Forms.Label();
            this.pnlScriptDescription = new System.Windows.Forms.Panel();
            this.txtScriptDescription = new System.Windows.Forms.RichTextBox();
            this.btnScriptTestCondition = new System.Windows.Forms.Button();
            this.txtScriptCondition = new System.Windows.Forms.TextBox();
            this.lblScriptCondition = new System.Windows.Forms.Label();
            this.chkScriptEnabled = new System.Windows.Forms.CheckBox();
            this.lblScriptDescription = new System.Windows.Forms.Label();
            this.txtScriptName = new System.Windows.Forms.TextBox();
            this.lblScriptName = new System.Windows.Forms.Label();
            this.tsAutoProfilerScripts = new System.Windows.Forms.ToolStrip();
            this.tsAddAutoProfilerScript = new System.Windows.Forms.ToolStripButton();
            this.cboScripts = new System.Windows.Forms.ToolStripComboBox();
            this.tsRemoveAutoProfilerScript = new System.Windows.Forms.ToolStripButton();
            this.tsScriptMoveUp = new System.Windows.Forms.ToolStripButton();
            this.tsScriptMoveDown = new System.Windows.Forms.ToolStripButton();
            this.tabAutoProfilerTemplates = new System.Windows.Forms.TabPage();
            this.grpTemplateGeneral = new System.Windows.Forms.GroupBox();
            this.pnlTemplateDescription = new System.Windows.Forms.Panel();
            this.txtTemplateDescription = new System.Windows.Forms.RichTextBox();
            this.btnFormatXmlTemplate = new System.Windows.Forms.Button();
            this.btnTemplateTestCondition = new System.Windows.Forms.Button();
            this.txtTemplateCondition = new System.Windows.Forms.TextBox();
            this.lblTemplateCondition = new System.Windows.Forms.Label();
            this.chkTemplateEnabled = new System.Windows.Forms.CheckBox();
            this.lblTemplateDescription = new System.Windows.Forms.Label();
            this.txtTemplateName = new System.Windows.Forms.TextBox();
            this.lblTemplateName = new System.Windows.Forms.Label();
            this.txtTemplateXmlContent = new ICSharpCode.TextEditor.TextEditorControl();
            this.tsAutoProfilerTemplates = new System.Windows.Forms.ToolStrip();
            this.tsAddTemplate = new System.Windows.Forms.ToolStripButton();
            this.cboTemplates = new System.Windows.Forms.ToolStripComboBox();
            this.tsRemoveTemplate = new System.Windows.Forms.ToolStripButton();
            this.tsTemplateMoveUp = new System.Windows.Forms.ToolStripButton();
            this.tsTemplateMoveDown = new System.Windows.Forms.ToolStripButton();
            this.ttAutoProfiler = new System.Windows.Forms.ToolTip(this.components);
            this.tabAutoProfilerSettings.SuspendLayout();
            this.tabBasicAutoProfilerSettings.SuspendLayout();
            this.tabFolders.SuspendLayout();
            this.grpFastFolderConfiguration.SuspendLayout();
            this.tabModeAndPatterns.SuspendLayout();
            this.tsStandardPatternInserterForFilePattern.SuspendLayout();
            this.tsFieldPatternStandardInserter.SuspendLayout();
            this.tabDocContentParser.SuspendLayout();
            this.tabDataLookupOptions.SuspendLayout();
            this.grpDataLookupConfiguration.SuspendLayout();
            this.grpDataLookupGeneral.SuspendLayout();
            this.pnlDataLookupDescription.SuspendLayout();
            this.tsAutoProfilerDataLookup.SuspendLayout();
            this.tabAutoProfilerScripts.SuspendLayout();
            this.grpScriptDetails.SuspendLayout();
            this.grpScriptGeneral.SuspendLayout();
            this.pnlScriptDescription.SuspendLayout();
            this.tsAutoProfilerScripts.SuspendLayout();
            this.tabAutoProfilerTemplates.SuspendLayout();
            this.grpTemplateGeneral.SuspendLayout();
            this.pnlTemplateDescription.SuspendLayout();
            this.tsAutoProfilerTemplates.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.ttAutoProfiler.SetToolTip(this.btnOK, resources.GetString("btnOK.ToolTip"));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.ttAutoProfiler.SetToolTip(this.btnCancel, resources.GetString("btnCancel.ToolTip"));
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabAutoProfilerSettings
            // 
            resources.ApplyResources(this.tabAutoProfilerSettings, "tabAutoProfilerSettings");
            this.tabAutoProfilerSettings.Controls.Add(this.tabBasicAutoProfilerSettings);
            this.tabAutoProfilerSettings.Controls.Add(this.tabFolders);
            this.tabAutoProfilerSettings.Controls.Add(this.tabModeAndPatterns);
            this.tabAutoProfilerSettings.Controls.Add(this.tabDocContentParser);
            this.tabAutoProfilerSettings.Controls.Add(this.tabDataLookupOptions);
            this.tabAutoProfilerSettings.Controls.Add(this.tabAutoProfilerScripts);
            this.tabAutoProfilerSettings.Controls.Add(this.tabAutoProfilerTemplates);
            this.tabAutoProfilerSettings.Name = "tabAutoProfilerSettings";
            this.tabAutoProfilerSettings.SelectedIndex = 0;
            this.ttAutoProfiler.SetToolTip(this.tabAutoProfilerSettings, resources.GetString("tabAutoProfilerSettings.ToolTip"));
            // 
            // tabBasicAutoProfilerSettings
            // 
            resources.ApplyResources(this.tabBasicAutoProfilerSettings, "tabBasicAutoProfilerSettings");
            this.tabBasicAutoProfilerSettings.Controls.Add(this.chkSimulation);
            this.tabBasicAutoProfilerSettings.Controls.Add(this.chkAutoProfilerEnabled);
            this.tabBasicAutoProfilerSettings.Controls.Add(this.txtAutoProfilerDescription);
            this.tabBasicAutoProfilerSettings.Controls.Add(this.lblAutoProfilerDescription);
            this.tabBasicAutoProfilerSettings.Controls.Add(this.txtAutoProfilerName);
            this.tabBasicAutoProfilerSettings.Controls.Add(this.lblAutoProfilerName);
            this.tabBasicAutoProfilerSettings.Name = "tabBasicAutoProfilerSettings";
            this.ttAutoProfiler.SetToolTip(this.tabBasicAutoProfilerSettings, resources.GetString("tabBasicAutoProfilerSettings.ToolTip"));
            this.tabBasicAutoProfilerSettings.UseVisualStyleBackColor = true;
            // 
            // chkSimulation
            // 
            resources.ApplyResources(this.chkSimulation, "chkSimulation");
            this.chkSimulation.Name = "chkSimulation";
            this.ttAutoProfiler.SetToolTip(this.chkSimulation, resources.GetString("chkSimulation.ToolTip"));
            this.chkSimulation.UseVisualStyleBackColor = true;
            this.chkSimulation.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // chkAutoProfilerEnabled
            // 
            resources.ApplyResources(this.chkAutoProfilerEnabled, "chkAutoProfilerEnabled");
            this.chkAutoProfilerEnabled.Name = "chkAutoProfilerEnabled";
            this.ttAutoProfiler.SetToolTip(this.chkAutoProfilerEnabled, resources.GetString("chkAutoProfilerEnabled.ToolTip"));
            this.chkAutoProfilerEnabled.UseVisualStyleBackColor = true;
            this.chkAutoProfilerEnabled.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // txtAutoProfilerDescription
            // 
            this.txtAutoProfilerDescription.AcceptsReturn = true;
            resources.ApplyResources(this.txtAutoProfilerDescription, "txtAutoProfilerDescription");
            this.txtAutoProfilerDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerDescription.Name = "txtAutoProfilerDescription";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerDescription, resources.GetString("txtAutoProfilerDescription.ToolTip"));
            this.txtAutoProfilerDescription.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // lblAutoProfilerDescription
            // 
            resources.ApplyResources(this.lblAutoProfilerDescription, "lblAutoProfilerDescription");
            this.lblAutoProfilerDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerDescription.Name = "lblAutoProfilerDescription";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerDescription, resources.GetString("lblAutoProfilerDescription.ToolTip"));
            // 
            // txtAutoProfilerName
            // 
            resources.ApplyResources(this.txtAutoProfilerName, "txtAutoProfilerName");
            this.txtAutoProfilerName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerName.Name = "txtAutoProfilerName";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerName, resources.GetString("txtAutoProfilerName.ToolTip"));
            this.txtAutoProfilerName.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // lblAutoProfilerName
            // 
            resources.ApplyResources(this.lblAutoProfilerName, "lblAutoProfilerName");
            this.lblAutoProfilerName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerName.Name = "lblAutoProfilerName";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerName, resources.GetString("lblAutoProfilerName.ToolTip"));
            // 
            // tabFolders
            // 
            resources.ApplyResources(this.tabFolders, "tabFolders");
            this.tabFolders.Controls.Add(this.btnOpenAutoProfilerErrorBackupFolder);
            this.tabFolders.Controls.Add(this.btnOpenAutoProfilerLogFolder);
            this.tabFolders.Controls.Add(this.btnOpenAutoProfilerTargetFolder);
            this.tabFolders.Controls.Add(this.btnGotoAutoProfilerSourceFolder);
            this.tabFolders.Controls.Add(this.lblMinAgeOfFile_Suffix);
            this.tabFolders.Controls.Add(this.txtMinAgeOfFile);
            this.tabFolders.Controls.Add(this.lblMinAgeOfFile_Prefix);
            this.tabFolders.Controls.Add(this.lblMinAgeOfFile);
            this.tabFolders.Controls.Add(this.chkKeepErrorBackupLocal);
            this.tabFolders.Controls.Add(this.chkRetryFailedUploads);
            this.tabFolders.Controls.Add(this.chkIgnoreDocReferences);
            this.tabFolders.Controls.Add(this.chkAllowEmptyFiles);
            this.tabFolders.Controls.Add(this.grpFastFolderConfiguration);
            this.tabFolders.Controls.Add(this.chkRecursive);
            this.tabFolders.Controls.Add(this.btnLookupAutoProfilerErrorBackup);
            this.tabFolders.Controls.Add(this.lblAutoProfilerErrorBackupFolder);
            this.tabFolders.Controls.Add(this.txtAutoProfilerErrorBackupFolder);
            this.tabFolders.Controls.Add(this.btnLookupAutoProfilerLogFolder);
            this.tabFolders.Controls.Add(this.lblAutoProfilerLogFolder);
            this.tabFolders.Controls.Add(this.txtAutoProfilerLogFolder);
            this.tabFolders.Controls.Add(this.txtAutoProfilerTargetFilename);
            this.tabFolders.Controls.Add(this.lblTargetFilename);
            this.tabFolders.Controls.Add(this.btnLookupAutoProfilerTargetFolder);
            this.tabFolders.Controls.Add(this.btnLookupAutoProfilerSourceFolder);
            this.tabFolders.Controls.Add(this.lblAutoProfilerTargetFolder);
            this.tabFolders.Controls.Add(this.txtAutoProfilerTargetFolder);
            this.tabFolders.Controls.Add(this.lblAutoProfilerSourceFolder);
            this.tabFolders.Controls.Add(this.txtAutoProfilerSourceFolder);
            this.tabFolders.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tabFolders.Name = "tabFolders";
            this.ttAutoProfiler.SetToolTip(this.tabFolders, resources.GetString("tabFolders.ToolTip"));
            this.tabFolders.UseVisualStyleBackColor = true;
            // 
            // btnOpenAutoProfilerErrorBackupFolder
            // 
            resources.ApplyResources(this.btnOpenAutoProfilerErrorBackupFolder, "btnOpenAutoProfilerErrorBackupFolder");
            this.btnOpenAutoProfilerErrorBackupFolder.Name = "btnOpenAutoProfilerErrorBackupFolder";
            this.ttAutoProfiler.SetToolTip(this.btnOpenAutoProfilerErrorBackupFolder, resources.GetString("btnOpenAutoProfilerErrorBackupFolder.ToolTip"));
            this.btnOpenAutoProfilerErrorBackupFolder.UseVisualStyleBackColor = true;
            this.btnOpenAutoProfilerErrorBackupFolder.Click += new System.EventHandler(this.btnOpenAutoProfilerErrorBackupFolder_Click);
            // 
            // btnOpenAutoProfilerLogFolder
            // 
            resources.ApplyResources(this.btnOpenAutoProfilerLogFolder, "btnOpenAutoProfilerLogFolder");
            this.btnOpenAutoProfilerLogFolder.Name = "btnOpenAutoProfilerLogFolder";
            this.ttAutoProfiler.SetToolTip(this.btnOpenAutoProfilerLogFolder, resources.GetString("btnOpenAutoProfilerLogFolder.ToolTip"));
            this.btnOpenAutoProfilerLogFolder.UseVisualStyleBackColor = true;
            this.btnOpenAutoProfilerLogFolder.Click += new System.EventHandler(this.btnOpenAutoProfilerLogFolder_Click);
            // 
            // btnOpenAutoProfilerTargetFolder
            // 
            resources.ApplyResources(this.btnOpenAutoProfilerTargetFolder, "btnOpenAutoProfilerTargetFolder");
            this.btnOpenAutoProfilerTargetFolder.Name = "btnOpenAutoProfilerTargetFolder";
            this.ttAutoProfiler.SetToolTip(this.btnOpenAutoProfilerTargetFolder, resources.GetString("btnOpenAutoProfilerTargetFolder.ToolTip"));
            this.btnOpenAutoProfilerTargetFolder.UseVisualStyleBackColor = true;
            this.btnOpenAutoProfilerTargetFolder.Click += new System.EventHandler(this.btnOpenAutoProfilerTargetFolder_Click);
            // 
            // btnGotoAutoProfilerSourceFolder
            // 
            resources.ApplyResources(this.btnGotoAutoProfilerSourceFolder, "btnGotoAutoProfilerSourceFolder");
            this.btnGotoAutoProfilerSourceFolder.Name = "btnGotoAutoProfilerSourceFolder";
            this.ttAutoProfiler.SetToolTip(this.btnGotoAutoProfilerSourceFolder, resources.GetString("btnGotoAutoProfilerSourceFolder.ToolTip"));
            this.btnGotoAutoProfilerSourceFolder.UseVisualStyleBackColor = true;
            this.btnGotoAutoProfilerSourceFolder.Click += new System.EventHandler(this.btnGotoAutoProfilerSourceFolder_Click);
            // 
            // lblMinAgeOfFile_Suffix
            // 
            resources.ApplyResources(this.lblMinAgeOfFile_Suffix, "lblMinAgeOfFile_Suffix");
            this.lblMinAgeOfFile_Suffix.Name = "lblMinAgeOfFile_Suffix";
            this.ttAutoProfiler.SetToolTip(this.lblMinAgeOfFile_Suffix, resources.GetString("lblMinAgeOfFile_Suffix.ToolTip"));
            // 
            // txtMinAgeOfFile
            // 
            resources.ApplyResources(this.txtMinAgeOfFile, "txtMinAgeOfFile");
            this.txtMinAgeOfFile.Name = "txtMinAgeOfFile";
            this.ttAutoProfiler.SetToolTip(this.txtMinAgeOfFile, resources.GetString("txtMinAgeOfFile.ToolTip"));
            this.txtMinAgeOfFile.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            this.txtMinAgeOfFile.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNumericOnly_KeyPress);
            // 
            // lblMinAgeOfFile_Prefix
            // 
            resources.ApplyResources(this.lblMinAgeOfFile_Prefix, "lblMinAgeOfFile_Prefix");
            this.lblMinAgeOfFile_Prefix.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMinAgeOfFile_Prefix.Name = "lblMinAgeOfFile_Prefix";
            this.ttAutoProfiler.SetToolTip(this.lblMinAgeOfFile_Prefix, resources.GetString("lblMinAgeOfFile_Prefix.ToolTip"));
            // 
            // lblMinAgeOfFile
            // 
            resources.ApplyResources(this.lblMinAgeOfFile, "lblMinAgeOfFile");
            this.lblMinAgeOfFile.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMinAgeOfFile.Name = "lblMinAgeOfFile";
            this.ttAutoProfiler.SetToolTip(this.lblMinAgeOfFile, resources.GetString("lblMinAgeOfFile.ToolTip"));
            // 
            // chkKeepErrorBackupLocal
            // 
            resources.ApplyResources(this.chkKeepErrorBackupLocal, "chkKeepErrorBackupLocal");
            this.chkKeepErrorBackupLocal.Name = "chkKeepErrorBackupLocal";
            this.ttAutoProfiler.SetToolTip(this.chkKeepErrorBackupLocal, resources.GetString("chkKeepErrorBackupLocal.ToolTip"));
            this.chkKeepErrorBackupLocal.UseVisualStyleBackColor = true;
            this.chkKeepErrorBackupLocal.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // chkRetryFailedUploads
            // 
            resources.ApplyResources(this.chkRetryFailedUploads, "chkRetryFailedUploads");
            this.chkRetryFailedUploads.Name = "chkRetryFailedUploads";
            this.ttAutoProfiler.SetToolTip(this.chkRetryFailedUploads, resources.GetString("chkRetryFailedUploads.ToolTip"));
            this.chkRetryFailedUploads.UseVisualStyleBackColor = true;
            this.chkRetryFailedUploads.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // chkIgnoreDocReferences
            // 
            resources.ApplyResources(this.chkIgnoreDocReferences, "chkIgnoreDocReferences");
            this.chkIgnoreDocReferences.Name = "chkIgnoreDocReferences";
            this.ttAutoProfiler.SetToolTip(this.chkIgnoreDocReferences, resources.GetString("chkIgnoreDocReferences.ToolTip"));
            this.chkIgnoreDocReferences.UseVisualStyleBackColor = true;
            this.chkIgnoreDocReferences.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // chkAllowEmptyFiles
            // 
            resources.ApplyResources(this.chkAllowEmptyFiles, "chkAllowEmptyFiles");
            this.chkAllowEmptyFiles.Name = "chkAllowEmptyFiles";
            this.ttAutoProfiler.SetToolTip(this.chkAllowEmptyFiles, resources.GetString("chkAllowEmptyFiles.ToolTip"));
            this.chkAllowEmptyFiles.UseVisualStyleBackColor = true;
            this.chkAllowEmptyFiles.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // grpFastFolderConfiguration
            // 
            resources.ApplyResources(this.grpFastFolderConfiguration, "grpFastFolderConfiguration");
            this.grpFastFolderConfiguration.Controls.Add(this.lblFastFolderConfiguration_Info);
            this.grpFastFolderConfiguration.Controls.Add(this.btnLookupAutoProfilerBaseFolder);
            this.grpFastFolderConfiguration.Controls.Add(this.lblFastFolderConfig_MainFolder);
            this.grpFastFolderConfiguration.Controls.Add(this.txtFastFolderConfiguration_BaseFolder);
            this.grpFastFolderConfiguration.Controls.Add(this.btnFastFolderConfiguration);
            this.grpFastFolderConfiguration.Name = "grpFastFolderConfiguration";
            this.grpFastFolderConfiguration.TabStop = false;
            this.ttAutoProfiler.SetToolTip(this.grpFastFolderConfiguration, resources.GetString("grpFastFolderConfiguration.ToolTip"));
            // 
            // lblFastFolderConfiguration_Info
            // 
            resources.ApplyResources(this.lblFastFolderConfiguration_Info, "lblFastFolderConfiguration_Info");
            this.lblFastFolderConfiguration_Info.Name = "lblFastFolderConfiguration_Info";
            this.ttAutoProfiler.SetToolTip(this.lblFastFolderConfiguration_Info, resources.GetString("lblFastFolderConfiguration_Info.ToolTip"));
            // 
            // btnLookupAutoProfilerBaseFolder
            // 
            resources.ApplyResources(this.btnLookupAutoProfilerBaseFolder, "btnLookupAutoProfilerBaseFolder");
            this.btnLookupAutoProfilerBaseFolder.Name = "btnLookupAutoProfilerBaseFolder";
            this.ttAutoProfiler.SetToolTip(this.btnLookupAutoProfilerBaseFolder, resources.GetString("btnLookupAutoProfilerBaseFolder.ToolTip"));
            this.btnLookupAutoProfilerBaseFolder.UseVisualStyleBackColor = true;
            this.btnLookupAutoProfilerBaseFolder.Click += new System.EventHandler(this.btnLookupFolder_Click);
            // 
            // lblFastFolderConfig_MainFolder
            // 
            resources.ApplyResources(this.lblFastFolderConfig_MainFolder, "lblFastFolderConfig_MainFolder");
            this.lblFastFolderConfig_MainFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblFastFolderConfig_MainFolder.Name = "lblFastFolderConfig_MainFolder";
            this.ttAutoProfiler.SetToolTip(this.lblFastFolderConfig_MainFolder, resources.GetString("lblFastFolderConfig_MainFolder.ToolTip"));
            // 
            // txtFastFolderConfiguration_BaseFolder
            // 
            resources.ApplyResources(this.txtFastFolderConfiguration_BaseFolder, "txtFastFolderConfiguration_BaseFolder");
            this.txtFastFolderConfiguration_BaseFolder.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtFastFolderConfiguration_BaseFolder.Name = "txtFastFolderConfiguration_BaseFolder";
            this.ttAutoProfiler.SetToolTip(this.txtFastFolderConfiguration_BaseFolder, resources.GetString("txtFastFolderConfiguration_BaseFolder.ToolTip"));
            // 
            // btnFastFolderConfiguration
            // 
            resources.ApplyResources(this.btnFastFolderConfiguration, "btnFastFolderConfiguration");
            this.btnFastFolderConfiguration.Name = "btnFastFolderConfiguration";
            this.ttAutoProfiler.SetToolTip(this.btnFastFolderConfiguration, resources.GetString("btnFastFolderConfiguration.ToolTip"));
            this.btnFastFolderConfiguration.UseVisualStyleBackColor = true;
            this.btnFastFolderConfiguration.Click += new System.EventHandler(this.btnFastFolderConfiguration_Click);
            // 
            // chkRecursive
            // 
            resources.ApplyResources(this.chkRecursive, "chkRecursive");
            this.chkRecursive.Name = "chkRecursive";
            this.ttAutoProfiler.SetToolTip(this.chkRecursive, resources.GetString("chkRecursive.ToolTip"));
            this.chkRecursive.UseVisualStyleBackColor = true;
            this.chkRecursive.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // btnLookupAutoProfilerErrorBackup
            // 
            resources.ApplyResources(this.btnLookupAutoProfilerErrorBackup, "btnLookupAutoProfilerErrorBackup");
            this.btnLookupAutoProfilerErrorBackup.Name = "btnLookupAutoProfilerErrorBackup";
            this.ttAutoProfiler.SetToolTip(this.btnLookupAutoProfilerErrorBackup, resources.GetString("btnLookupAutoProfilerErrorBackup.ToolTip"));
            this.btnLookupAutoProfilerErrorBackup.UseVisualStyleBackColor = true;
            this.btnLookupAutoProfilerErrorBackup.Click += new System.EventHandler(this.btnLookupFolder_Click);
            // 
            // lblAutoProfilerErrorBackupFolder
            // 
            resources.ApplyResources(this.lblAutoProfilerErrorBackupFolder, "lblAutoProfilerErrorBackupFolder");
            this.lblAutoProfilerErrorBackupFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerErrorBackupFolder.Name = "lblAutoProfilerErrorBackupFolder";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerErrorBackupFolder, resources.GetString("lblAutoProfilerErrorBackupFolder.ToolTip"));
            // 
            // txtAutoProfilerErrorBackupFolder
            // 
            resources.ApplyResources(this.txtAutoProfilerErrorBackupFolder, "txtAutoProfilerErrorBackupFolder");
            this.txtAutoProfilerErrorBackupFolder.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerErrorBackupFolder.Name = "txtAutoProfilerErrorBackupFolder";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerErrorBackupFolder, resources.GetString("txtAutoProfilerErrorBackupFolder.ToolTip"));
            this.txtAutoProfilerErrorBackupFolder.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // btnLookupAutoProfilerLogFolder
            // 
            resources.ApplyResources(this.btnLookupAutoProfilerLogFolder, "btnLookupAutoProfilerLogFolder");
            this.btnLookupAutoProfilerLogFolder.Name = "btnLookupAutoProfilerLogFolder";
            this.ttAutoProfiler.SetToolTip(this.btnLookupAutoProfilerLogFolder, resources.GetString("btnLookupAutoProfilerLogFolder.ToolTip"));
            this.btnLookupAutoProfilerLogFolder.UseVisualStyleBackColor = true;
            this.btnLookupAutoProfilerLogFolder.Click += new System.EventHandler(this.btnLookupFolder_Click);
            // 
            // lblAutoProfilerLogFolder
            // 
            resources.ApplyResources(this.lblAutoProfilerLogFolder, "lblAutoProfilerLogFolder");
            this.lblAutoProfilerLogFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerLogFolder.Name = "lblAutoProfilerLogFolder";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerLogFolder, resources.GetString("lblAutoProfilerLogFolder.ToolTip"));
            // 
            // txtAutoProfilerLogFolder
            // 
            resources.ApplyResources(this.txtAutoProfilerLogFolder, "txtAutoProfilerLogFolder");
            this.txtAutoProfilerLogFolder.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerLogFolder.Name = "txtAutoProfilerLogFolder";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerLogFolder, resources.GetString("txtAutoProfilerLogFolder.ToolTip"));
            this.txtAutoProfilerLogFolder.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // txtAutoProfilerTargetFilename
            // 
            resources.ApplyResources(this.txtAutoProfilerTargetFilename, "txtAutoProfilerTargetFilename");
            this.txtAutoProfilerTargetFilename.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerTargetFilename.Name = "txtAutoProfilerTargetFilename";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerTargetFilename, resources.GetString("txtAutoProfilerTargetFilename.ToolTip"));
            this.txtAutoProfilerTargetFilename.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // lblTargetFilename
            // 
            resources.ApplyResources(this.lblTargetFilename, "lblTargetFilename");
            this.lblTargetFilename.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTargetFilename.Name = "lblTargetFilename";
            this.ttAutoProfiler.SetToolTip(this.lblTargetFilename, resources.GetString("lblTargetFilename.ToolTip"));
            // 
            // btnLookupAutoProfilerTargetFolder
            // 
            resources.ApplyResources(this.btnLookupAutoProfilerTargetFolder, "btnLookupAutoProfilerTargetFolder");
            this.btnLookupAutoProfilerTargetFolder.Name = "btnLookupAutoProfilerTargetFolder";
            this.ttAutoProfiler.SetToolTip(this.btnLookupAutoProfilerTargetFolder, resources.GetString("btnLookupAutoProfilerTargetFolder.ToolTip"));
            this.btnLookupAutoProfilerTargetFolder.UseVisualStyleBackColor = true;
            this.btnLookupAutoProfilerTargetFolder.Click += new System.EventHandler(this.btnLookupFolder_Click);
            // 
            // btnLookupAutoProfilerSourceFolder
            // 
            resources.ApplyResources(this.btnLookupAutoProfilerSourceFolder, "btnLookupAutoProfilerSourceFolder");
            this.btnLookupAutoProfilerSourceFolder.Image = global::cyravik.AutoProfiler.Configurator.Properties.Resources.folder_open_icon_16;
            this.btnLookupAutoProfilerSourceFolder.Name = "btnLookupAutoProfilerSourceFolder";
            this.ttAutoProfiler.SetToolTip(this.btnLookupAutoProfilerSourceFolder, resources.GetString("btnLookupAutoProfilerSourceFolder.ToolTip"));
            this.btnLookupAutoProfilerSourceFolder.UseVisualStyleBackColor = true;
            this.btnLookupAutoProfilerSourceFolder.Click += new System.EventHandler(this.btnLookupFolder_Click);
            // 
            // lblAutoProfilerTargetFolder
            // 
            resources.ApplyResources(this.lblAutoProfilerTargetFolder, "lblAutoProfilerTargetFolder");
            this.lblAutoProfilerTargetFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerTargetFolder.Name = "lblAutoProfilerTargetFolder";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerTargetFolder, resources.GetString("lblAutoProfilerTargetFolder.ToolTip"));
            // 
            // txtAutoProfilerTargetFolder
            // 
            resources.ApplyResources(this.txtAutoProfilerTargetFolder, "txtAutoProfilerTargetFolder");
            this.txtAutoProfilerTargetFolder.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerTargetFolder.Name = "txtAutoProfilerTargetFolder";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerTargetFolder, resources.GetString("txtAutoProfilerTargetFolder.ToolTip"));
            this.txtAutoProfilerTargetFolder.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // lblAutoProfilerSourceFolder
            // 
            resources.ApplyResources(this.lblAutoProfilerSourceFolder, "lblAutoProfilerSourceFolder");
            this.lblAutoProfilerSourceFolder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerSourceFolder.Name = "lblAutoProfilerSourceFolder";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerSourceFolder, resources.GetString("lblAutoProfilerSourceFolder.ToolTip"));
            // 
            // txtAutoProfilerSourceFolder
            // 
            resources.ApplyResources(this.txtAutoProfilerSourceFolder, "txtAutoProfilerSourceFolder");
            this.txtAutoProfilerSourceFolder.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerSourceFolder.Name = "txtAutoProfilerSourceFolder";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerSourceFolder, resources.GetString("txtAutoProfilerSourceFolder.ToolTip"));
            this.txtAutoProfilerSourceFolder.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // tabModeAndPatterns
            // 
            resources.ApplyResources(this.tabModeAndPatterns, "tabModeAndPatterns");
            this.tabModeAndPatterns.Controls.Add(this.chkStartNewDocWhenSameFieldValueAppears);
            this.tabModeAndPatterns.Controls.Add(this.chkSplitAllPages);
            this.tabModeAndPatterns.Controls.Add(this.tsStandardPatternInserterForFilePattern);
            this.tabModeAndPatterns.Controls.Add(this.txtNewDocIndicator);
            this.tabModeAndPatterns.Controls.Add(this.lblNewDocIndicator);
            this.tabModeAndPatterns.Controls.Add(this.txtAutoProfilerFilePattern);
            this.tabModeAndPatterns.Controls.Add(this.txtAutoProfilerFieldPattern);
            this.tabModeAndPatterns.Controls.Add(this.tsFieldPatternStandardInserter);
            this.tabModeAndPatterns.Controls.Add(this.cboDocContentParser);
            this.tabModeAndPatterns.Controls.Add(this.lblDocContentParser);
            this.tabModeAndPatterns.Controls.Add(this.lblFilepattern);
            this.tabModeAndPatterns.Controls.Add(this.lblFieldPattern);
            this.tabModeAndPatterns.Controls.Add(this.cboAutoProfilerMode);
            this.tabModeAndPatterns.Controls.Add(this.lblAutoProfilerMode);
            this.tabModeAndPatterns.Name = "tabModeAndPatterns";
            this.ttAutoProfiler.SetToolTip(this.tabModeAndPatterns, resources.GetString("tabModeAndPatterns.ToolTip"));
            this.tabModeAndPatterns.UseVisualStyleBackColor = true;
            // 
            // chkStartNewDocWhenSameFieldValueAppears
            // 
            resources.ApplyResources(this.chkStartNewDocWhenSameFieldValueAppears, "chkStartNewDocWhenSameFieldValueAppears");
            this.chkStartNewDocWhenSameFieldValueAppears.Name = "chkStartNewDocWhenSameFieldValueAppears";
            this.ttAutoProfiler.SetToolTip(this.chkStartNewDocWhenSameFieldValueAppears, resources.GetString("chkStartNewDocWhenSameFieldValueAppears.ToolTip"));
            this.chkStartNewDocWhenSameFieldValueAppears.UseVisualStyleBackColor = true;
            this.chkStartNewDocWhenSameFieldValueAppears.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // chkSplitAllPages
            // 
            resources.ApplyResources(this.chkSplitAllPages, "chkSplitAllPages");
            this.chkSplitAllPages.Name = "chkSplitAllPages";
            this.ttAutoProfiler.SetToolTip(this.chkSplitAllPages, resources.GetString("chkSplitAllPages.ToolTip"));
            this.chkSplitAllPages.UseVisualStyleBackColor = true;
            this.chkSplitAllPages.CheckedChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // tsStandardPatternInserterForFilePattern
            // 
            resources.ApplyResources(this.tsStandardPatternInserterForFilePattern, "tsStandardPatternInserterForFilePattern");
            this.tsStandardPatternInserterForFilePattern.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsStandardPatternInserterForFilePattern.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsStandardPatternInserterForFilePattern.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnAutoProfilerFilePatternInserter});
            this.tsStandardPatternInserterForFilePattern.Name = "tsStandardPatternInserterForFilePattern";
            this.tsStandardPatternInserterForFilePattern.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ttAutoProfiler.SetToolTip(this.tsStandardPatternInserterForFilePattern, resources.GetString("tsStandardPatternInserterForFilePattern.ToolTip"));
            // 
            // tsBtnAutoProfilerFilePatternInserter
            // 
            resources.ApplyResources(this.tsBtnAutoProfilerFilePatternInserter, "tsBtnAutoProfilerFilePatternInserter");
            this.tsBtnAutoProfilerFilePatternInserter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnAutoProfilerFilePatternInserter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsFieldPatternStandardPdfAndTif,
            this.tsFieldPatternInsertStandardInvoiceNumber,
            this.tsBtnCurrentRegexInserterFilePattern});
            this.tsBtnAutoProfilerFilePatternInserter.Name = "tsBtnAutoProfilerFilePatternInserter";
            // 
            // tsFieldPatternStandardPdfAndTif
            // 
            resources.ApplyResources(this.tsFieldPatternStandardPdfAndTif, "tsFieldPatternStandardPdfAndTif");
            this.tsFieldPatternStandardPdfAndTif.Name = "tsFieldPatternStandardPdfAndTif";
            this.tsFieldPatternStandardPdfAndTif.Click += new System.EventHandler(this.tsFilePatternStandardPdfAndTif_Click);
            // 
            // tsFieldPatternInsertStandardInvoiceNumber
            // 
            resources.ApplyResources(this.tsFieldPatternInsertStandardInvoiceNumber, "tsFieldPatternInsertStandardInvoiceNumber");
            this.tsFieldPatternInsertStandardInvoiceNumber.Name = "tsFieldPatternInsertStandardInvoiceNumber";
            this.tsFieldPatternInsertStandardInvoiceNumber.Click += new System.EventHandler(this.tsFilePatternInsertStandardInvoiceNumber_Click);
            // 
            // tsBtnCurrentRegexInserterFilePattern
            // 
            resources.ApplyResources(this.tsBtnCurrentRegexInserterFilePattern, "tsBtnCurrentRegexInserterFilePattern");
            this.tsBtnCurrentRegexInserterFilePattern.Name = "tsBtnCurrentRegexInserterFilePattern";
            this.tsBtnCurrentRegexInserterFilePattern.Click += new System.EventHandler(this.tsBtnCurrentTestRegexInserter_Click);
            // 
            // txtNewDocIndicator
            // 
            resources.ApplyResources(this.txtNewDocIndicator, "txtNewDocIndicator");
            this.txtNewDocIndicator.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtNewDocIndicator.Name = "txtNewDocIndicator";
            this.ttAutoProfiler.SetToolTip(this.txtNewDocIndicator, resources.GetString("txtNewDocIndicator.ToolTip"));
            this.txtNewDocIndicator.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // lblNewDocIndicator
            // 
            resources.ApplyResources(this.lblNewDocIndicator, "lblNewDocIndicator");
            this.lblNewDocIndicator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNewDocIndicator.Name = "lblNewDocIndicator";
            this.ttAutoProfiler.SetToolTip(this.lblNewDocIndicator, resources.GetString("lblNewDocIndicator.ToolTip"));
            // 
            // txtAutoProfilerFilePattern
            // 
            resources.ApplyResources(this.txtAutoProfilerFilePattern, "txtAutoProfilerFilePattern");
            this.txtAutoProfilerFilePattern.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerFilePattern.Name = "txtAutoProfilerFilePattern";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerFilePattern, resources.GetString("txtAutoProfilerFilePattern.ToolTip"));
            this.txtAutoProfilerFilePattern.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // txtAutoProfilerFieldPattern
            // 
            resources.ApplyResources(this.txtAutoProfilerFieldPattern, "txtAutoProfilerFieldPattern");
            this.txtAutoProfilerFieldPattern.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtAutoProfilerFieldPattern.Name = "txtAutoProfilerFieldPattern";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerFieldPattern, resources.GetString("txtAutoProfilerFieldPattern.ToolTip"));
            this.txtAutoProfilerFieldPattern.TextChanged += new System.EventHandler(this.AutoProfiler_SettingChanged);
            // 
            // tsFieldPatternStandardInserter
            // 
            resources.ApplyResources(this.tsFieldPatternStandardInserter, "tsFieldPatternStandardInserter");
            this.tsFieldPatternStandardInserter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsFieldPatternStandardInserter.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsFieldPatternStandardInserter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnAutoProfilerFieldPatternInserter});
            this.tsFieldPatternStandardInserter.Name = "tsFieldPatternStandardInserter";
            this.tsFieldPatternStandardInserter.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ttAutoProfiler.SetToolTip(this.tsFieldPatternStandardInserter, resources.GetString("tsFieldPatternStandardInserter.ToolTip"));
            // 
            // tsBtnAutoProfilerFieldPatternInserter
            // 
            resources.ApplyResources(this.tsBtnAutoProfilerFieldPatternInserter, "tsBtnAutoProfilerFieldPatternInserter");
            this.tsBtnAutoProfilerFieldPatternInserter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnAutoProfilerFieldPatternInserter.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnStandardFieldPatternInserter,
            this.tsBtnExtendedFieldButtonInserter,
            this.tsBtnCurrentTestRegexInserter});
            this.tsBtnAutoProfilerFieldPatternInserter.Name = "tsBtnAutoProfilerFieldPatternInserter";
            // 
            // tsBtnStandardFieldPatternInserter
            // 
            resources.ApplyResources(this.tsBtnStandardFieldPatternInserter, "tsBtnStandardFieldPatternInserter");
            this.tsBtnStandardFieldPatternInserter.Name = "tsBtnStandardFieldPatternInserter";
            this.tsBtnStandardFieldPatternInserter.Click += new System.EventHandler(this.tsBtnStandardFieldPatternInserter_Click);
            // 
            // tsBtnExtendedFieldButtonInserter
            // 
            resources.ApplyResources(this.tsBtnExtendedFieldButtonInserter, "tsBtnExtendedFieldButtonInserter");
            this.tsBtnExtendedFieldButtonInserter.Name = "tsBtnExtendedFieldButtonInserter";
            this.tsBtnExtendedFieldButtonInserter.Click += new System.EventHandler(this.tsBtnExtendedFieldButtonInserter_Click);
            // 
            // tsBtnCurrentTestRegexInserter
            // 
            resources.ApplyResources(this.tsBtnCurrentTestRegexInserter, "tsBtnCurrentTestRegexInserter");
            this.tsBtnCurrentTestRegexInserter.Name = "tsBtnCurrentTestRegexInserter";
            this.tsBtnCurrentTestRegexInserter.Click += new System.EventHandler(this.tsBtnCurrentTestRegexInserter_Click);
            // 
            // cboDocContentParser
            // 
            resources.ApplyResources(this.cboDocContentParser, "cboDocContentParser");
            this.cboDocContentParser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDocContentParser.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboDocContentParser.FormattingEnabled = true;
            this.cboDocContentParser.Name = "cboDocContentParser";
            this.cboDocContentParser.Sorted = true;
            this.ttAutoProfiler.SetToolTip(this.cboDocContentParser, resources.GetString("cboDocContentParser.ToolTip"));
            this.cboDocContentParser.SelectedIndexChanged += new System.EventHandler(this.cboDocContentParser_SelectedIndexChanged);
            // 
            // lblDocContentParser
            // 
            resources.ApplyResources(this.lblDocContentParser, "lblDocContentParser");
            this.lblDocContentParser.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDocContentParser.Name = "lblDocContentParser";
            this.ttAutoProfiler.SetToolTip(this.lblDocContentParser, resources.GetString("lblDocContentParser.ToolTip"));
            // 
            // lblFilepattern
            // 
            resources.ApplyResources(this.lblFilepattern, "lblFilepattern");
            this.lblFilepattern.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblFilepattern.Name = "lblFilepattern";
            this.ttAutoProfiler.SetToolTip(this.lblFilepattern, resources.GetString("lblFilepattern.ToolTip"));
            // 
            // lblFieldPattern
            // 
            resources.ApplyResources(this.lblFieldPattern, "lblFieldPattern");
            this.lblFieldPattern.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblFieldPattern.Name = "lblFieldPattern";
            this.ttAutoProfiler.SetToolTip(this.lblFieldPattern, resources.GetString("lblFieldPattern.ToolTip"));
            // 
            // cboAutoProfilerMode
            // 
            resources.ApplyResources(this.cboAutoProfilerMode, "cboAutoProfilerMode");
            this.cboAutoProfilerMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboAutoProfilerMode.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboAutoProfilerMode.FormattingEnabled = true;
            this.cboAutoProfilerMode.Items.AddRange(new object[] {
            resources.GetString("cboAutoProfilerMode.Items"),
            resources.GetString("cboAutoProfilerMode.Items1"),
            resources.GetString("cboAutoProfilerMode.Items2"),
            resources.GetString("cboAutoProfilerMode.Items3")});
            this.cboAutoProfilerMode.Name = "cboAutoProfilerMode";
            this.ttAutoProfiler.SetToolTip(this.cboAutoProfilerMode, resources.GetString("cboAutoProfilerMode.ToolTip"));
            this.cboAutoProfilerMode.SelectedIndexChanged += new System.EventHandler(this.cboAutoProfilerMode_SelectedIndexChanged);
            // 
            // lblAutoProfilerMode
            // 
            resources.ApplyResources(this.lblAutoProfilerMode, "lblAutoProfilerMode");
            this.lblAutoProfilerMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAutoProfilerMode.Name = "lblAutoProfilerMode";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerMode, resources.GetString("lblAutoProfilerMode.ToolTip"));
            // 
            // tabDocContentParser
            // 
            resources.ApplyResources(this.tabDocContentParser, "tabDocContentParser");
            this.tabDocContentParser.Controls.Add(this.pnlDocContentParserDetailSettings);
            this.tabDocContentParser.Controls.Add(this.lblDocContentParserNoSettings);
            this.tabDocContentParser.Name = "tabDocContentParser";
            this.ttAutoProfiler.SetToolTip(this.tabDocContentParser, resources.GetString("tabDocContentParser.ToolTip"));
            this.tabDocContentParser.UseVisualStyleBackColor = true;
            // 
            // pnlDocContentParserDetailSettings
            // 
            resources.ApplyResources(this.pnlDocContentParserDetailSettings, "pnlDocContentParserDetailSettings");
            this.pnlDocContentParserDetailSettings.Name = "pnlDocContentParserDetailSettings";
            this.ttAutoProfiler.SetToolTip(this.pnlDocContentParserDetailSettings, resources.GetString("pnlDocContentParserDetailSettings.ToolTip"));
            // 
            // lblDocContentParserNoSettings
            // 
            resources.ApplyResources(this.lblDocContentParserNoSettings, "lblDocContentParserNoSettings");
            this.lblDocContentParserNoSettings.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblDocContentParserNoSettings.Name = "lblDocContentParserNoSettings";
            this.ttAutoProfiler.SetToolTip(this.lblDocContentParserNoSettings, resources.GetString("lblDocContentParserNoSettings.ToolTip"));
            // 
            // tabDataLookupOptions
            // 
            resources.ApplyResources(this.tabDataLookupOptions, "tabDataLookupOptions");
            this.tabDataLookupOptions.Controls.Add(this.grpDataLookupConfiguration);
            this.tabDataLookupOptions.Controls.Add(this.grpDataLookupGeneral);
            this.tabDataLookupOptions.Controls.Add(this.tsAutoProfilerDataLookup);
            this.tabDataLookupOptions.Name = "tabDataLookupOptions";
            this.ttAutoProfiler.SetToolTip(this.tabDataLookupOptions, resources.GetString("tabDataLookupOptions.ToolTip"));
            this.tabDataLookupOptions.UseVisualStyleBackColor = true;
            // 
            // grpDataLookupConfiguration
            // 
            resources.ApplyResources(this.grpDataLookupConfiguration, "grpDataLookupConfiguration");
            this.grpDataLookupConfiguration.Controls.Add(this.txtDataLookupSelectStatement);
            this.grpDataLookupConfiguration.Controls.Add(this.lblDataLookupSelectStatement);
            this.grpDataLookupConfiguration.Controls.Add(this.txtDataLookupUpdateStatement);
            this.grpDataLookupConfiguration.Controls.Add(this.lblDataLookupUpdateStatement);
            this.grpDataLookupConfiguration.Controls.Add(this.btnDataLookupFromOdbcTester);
            this.grpDataLookupConfiguration.Controls.Add(this.btnTestDataLookup);
            this.grpDataLookupConfiguration.Controls.Add(this.txtDataLookupConnectionString);
            this.grpDataLookupConfiguration.Controls.Add(this.lblDataLookupConnectionString);
            this.grpDataLookupConfiguration.Name = "grpDataLookupConfiguration";
            this.grpDataLookupConfiguration.TabStop = false;
            this.ttAutoProfiler.SetToolTip(this.grpDataLookupConfiguration, resources.GetString("grpDataLookupConfiguration.ToolTip"));
            // 
            // txtDataLookupSelectStatement
            // 
            resources.ApplyResources(this.txtDataLookupSelectStatement, "txtDataLookupSelectStatement");
            this.txtDataLookupSelectStatement.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataLookupSelectStatement.ConvertTabsToSpaces = true;
            this.txtDataLookupSelectStatement.IsReadOnly = false;
            this.txtDataLookupSelectStatement.Name = "txtDataLookupSelectStatement";
            this.ttAutoProfiler.SetToolTip(this.txtDataLookupSelectStatement, resources.GetString("txtDataLookupSelectStatement.ToolTip"));
            this.txtDataLookupSelectStatement.TextChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupSelectStatement
            // 
            resources.ApplyResources(this.lblDataLookupSelectStatement, "lblDataLookupSelectStatement");
            this.lblDataLookupSelectStatement.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupSelectStatement.Name = "lblDataLookupSelectStatement";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupSelectStatement, resources.GetString("lblDataLookupSelectStatement.ToolTip"));
            // 
            // txtDataLookupUpdateStatement
            // 
            resources.ApplyResources(this.txtDataLookupUpdateStatement, "txtDataLookupUpdateStatement");
            this.txtDataLookupUpdateStatement.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDataLookupUpdateStatement.ConvertTabsToSpaces = true;
            this.txtDataLookupUpdateStatement.IsReadOnly = false;
            this.txtDataLookupUpdateStatement.Name = "txtDataLookupUpdateStatement";
            this.ttAutoProfiler.SetToolTip(this.txtDataLookupUpdateStatement, resources.GetString("txtDataLookupUpdateStatement.ToolTip"));
            this.txtDataLookupUpdateStatement.TextChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupUpdateStatement
            // 
            resources.ApplyResources(this.lblDataLookupUpdateStatement, "lblDataLookupUpdateStatement");
            this.lblDataLookupUpdateStatement.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupUpdateStatement.Name = "lblDataLookupUpdateStatement";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupUpdateStatement, resources.GetString("lblDataLookupUpdateStatement.ToolTip"));
            // 
            // btnDataLookupFromOdbcTester
            // 
            resources.ApplyResources(this.btnDataLookupFromOdbcTester, "btnDataLookupFromOdbcTester");
            this.btnDataLookupFromOdbcTester.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDataLookupFromOdbcTester.Name = "btnDataLookupFromOdbcTester";
            this.ttAutoProfiler.SetToolTip(this.btnDataLookupFromOdbcTester, resources.GetString("btnDataLookupFromOdbcTester.ToolTip"));
            this.btnDataLookupFromOdbcTester.UseVisualStyleBackColor = true;
            this.btnDataLookupFromOdbcTester.Click += new System.EventHandler(this.btnDataLookupFromOdbcTester_Click);
            // 
            // btnTestDataLookup
            // 
            resources.ApplyResources(this.btnTestDataLookup, "btnTestDataLookup");
            this.btnTestDataLookup.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnTestDataLookup.Name = "btnTestDataLookup";
            this.ttAutoProfiler.SetToolTip(this.btnTestDataLookup, resources.GetString("btnTestDataLookup.ToolTip"));
            this.btnTestDataLookup.UseVisualStyleBackColor = true;
            this.btnTestDataLookup.Click += new System.EventHandler(this.btnTestDataLookup_Click);
            // 
            // txtDataLookupConnectionString
            // 
            resources.ApplyResources(this.txtDataLookupConnectionString, "txtDataLookupConnectionString");
            this.txtDataLookupConnectionString.Name = "txtDataLookupConnectionString";
            this.ttAutoProfiler.SetToolTip(this.txtDataLookupConnectionString, resources.GetString("txtDataLookupConnectionString.ToolTip"));
            this.txtDataLookupConnectionString.TextChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupConnectionString
            // 
            resources.ApplyResources(this.lblDataLookupConnectionString, "lblDataLookupConnectionString");
            this.lblDataLookupConnectionString.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupConnectionString.Name = "lblDataLookupConnectionString";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupConnectionString, resources.GetString("lblDataLookupConnectionString.ToolTip"));
            // 
            // grpDataLookupGeneral
            // 
            resources.ApplyResources(this.grpDataLookupGeneral, "grpDataLookupGeneral");
            this.grpDataLookupGeneral.Controls.Add(this.cboDataLookupType);
            this.grpDataLookupGeneral.Controls.Add(this.lblDataLookupType);
            this.grpDataLookupGeneral.Controls.Add(this.pnlDataLookupDescription);
            this.grpDataLookupGeneral.Controls.Add(this.chkDataLookup_LogWarningForNoResult);
            this.grpDataLookupGeneral.Controls.Add(this.btnDataLookupTestCondition);
            this.grpDataLookupGeneral.Controls.Add(this.txtDataLookupCondition);
            this.grpDataLookupGeneral.Controls.Add(this.lblDataLookupCondition);
            this.grpDataLookupGeneral.Controls.Add(this.chkDataLookupEnabled);
            this.grpDataLookupGeneral.Controls.Add(this.lblDataLookupDescription);
            this.grpDataLookupGeneral.Controls.Add(this.txtDataLookupName);
            this.grpDataLookupGeneral.Controls.Add(this.lblDataLookupName);
            this.grpDataLookupGeneral.Name = "grpDataLookupGeneral";
            this.grpDataLookupGeneral.TabStop = false;
            this.ttAutoProfiler.SetToolTip(this.grpDataLookupGeneral, resources.GetString("grpDataLookupGeneral.ToolTip"));
            // 
            // cboDataLookupType
            // 
            resources.ApplyResources(this.cboDataLookupType, "cboDataLookupType");
            this.cboDataLookupType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDataLookupType.FormattingEnabled = true;
            this.cboDataLookupType.Items.AddRange(new object[] {
            resources.GetString("cboDataLookupType.Items"),
            resources.GetString("cboDataLookupType.Items1")});
            this.cboDataLookupType.Name = "cboDataLookupType";
            this.ttAutoProfiler.SetToolTip(this.cboDataLookupType, resources.GetString("cboDataLookupType.ToolTip"));
            this.cboDataLookupType.SelectedIndexChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupType
            // 
            resources.ApplyResources(this.lblDataLookupType, "lblDataLookupType");
            this.lblDataLookupType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupType.Name = "lblDataLookupType";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupType, resources.GetString("lblDataLookupType.ToolTip"));
            // 
            // pnlDataLookupDescription
            // 
            resources.ApplyResources(this.pnlDataLookupDescription, "pnlDataLookupDescription");
            this.pnlDataLookupDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlDataLookupDescription.Controls.Add(this.txtDataLookupDescription);
            this.pnlDataLookupDescription.Name = "pnlDataLookupDescription";
            this.ttAutoProfiler.SetToolTip(this.pnlDataLookupDescription, resources.GetString("pnlDataLookupDescription.ToolTip"));
            // 
            // txtDataLookupDescription
            // 
            this.txtDataLookupDescription.AcceptsTab = true;
            resources.ApplyResources(this.txtDataLookupDescription, "txtDataLookupDescription");
            this.txtDataLookupDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDataLookupDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtDataLookupDescription.Name = "txtDataLookupDescription";
            this.ttAutoProfiler.SetToolTip(this.txtDataLookupDescription, resources.GetString("txtDataLookupDescription.ToolTip"));
            this.txtDataLookupDescription.TextChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // chkDataLookup_LogWarningForNoResult
            // 
            resources.ApplyResources(this.chkDataLookup_LogWarningForNoResult, "chkDataLookup_LogWarningForNoResult");
            this.chkDataLookup_LogWarningForNoResult.Name = "chkDataLookup_LogWarningForNoResult";
            this.ttAutoProfiler.SetToolTip(this.chkDataLookup_LogWarningForNoResult, resources.GetString("chkDataLookup_LogWarningForNoResult.ToolTip"));
            this.chkDataLookup_LogWarningForNoResult.UseVisualStyleBackColor = true;
            this.chkDataLookup_LogWarningForNoResult.CheckedChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // btnDataLookupTestCondition
            // 
            resources.ApplyResources(this.btnDataLookupTestCondition, "btnDataLookupTestCondition");
            this.btnDataLookupTestCondition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDataLookupTestCondition.Name = "btnDataLookupTestCondition";
            this.ttAutoProfiler.SetToolTip(this.btnDataLookupTestCondition, resources.GetString("btnDataLookupTestCondition.ToolTip"));
            this.btnDataLookupTestCondition.UseVisualStyleBackColor = true;
            this.btnDataLookupTestCondition.Click += new System.EventHandler(this.btnTestCondition_Click);
            // 
            // txtDataLookupCondition
            // 
            resources.ApplyResources(this.txtDataLookupCondition, "txtDataLookupCondition");
            this.txtDataLookupCondition.Name = "txtDataLookupCondition";
            this.ttAutoProfiler.SetToolTip(this.txtDataLookupCondition, resources.GetString("txtDataLookupCondition.ToolTip"));
            this.txtDataLookupCondition.TextChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupCondition
            // 
            resources.ApplyResources(this.lblDataLookupCondition, "lblDataLookupCondition");
            this.lblDataLookupCondition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupCondition.Name = "lblDataLookupCondition";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupCondition, resources.GetString("lblDataLookupCondition.ToolTip"));
            // 
            // chkDataLookupEnabled
            // 
            resources.ApplyResources(this.chkDataLookupEnabled, "chkDataLookupEnabled");
            this.chkDataLookupEnabled.Name = "chkDataLookupEnabled";
            this.ttAutoProfiler.SetToolTip(this.chkDataLookupEnabled, resources.GetString("chkDataLookupEnabled.ToolTip"));
            this.chkDataLookupEnabled.UseVisualStyleBackColor = true;
            this.chkDataLookupEnabled.CheckedChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupDescription
            // 
            resources.ApplyResources(this.lblDataLookupDescription, "lblDataLookupDescription");
            this.lblDataLookupDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupDescription.Name = "lblDataLookupDescription";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupDescription, resources.GetString("lblDataLookupDescription.ToolTip"));
            // 
            // txtDataLookupName
            // 
            resources.ApplyResources(this.txtDataLookupName, "txtDataLookupName");
            this.txtDataLookupName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtDataLookupName.Name = "txtDataLookupName";
            this.ttAutoProfiler.SetToolTip(this.txtDataLookupName, resources.GetString("txtDataLookupName.ToolTip"));
            this.txtDataLookupName.TextChanged += new System.EventHandler(this.DataLookup_SettingChanged);
            // 
            // lblDataLookupName
            // 
            resources.ApplyResources(this.lblDataLookupName, "lblDataLookupName");
            this.lblDataLookupName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDataLookupName.Name = "lblDataLookupName";
            this.ttAutoProfiler.SetToolTip(this.lblDataLookupName, resources.GetString("lblDataLookupName.ToolTip"));
            // 
            // tsAutoProfilerDataLookup
            // 
            resources.ApplyResources(this.tsAutoProfilerDataLookup, "tsAutoProfilerDataLookup");
            this.tsAutoProfilerDataLookup.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsAutoProfilerDataLookup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsAddNewDataLookup,
            this.cboDataLookups,
            this.tsRemoveDataLookup,
            this.toolStripSeparator1,
            this.tsDataLookupUp,
            this.tsDataLookupDown});
            this.tsAutoProfilerDataLookup.Name = "tsAutoProfilerDataLookup";
            this.ttAutoProfiler.SetToolTip(this.tsAutoProfilerDataLookup, resources.GetString("tsAutoProfilerDataLookup.ToolTip"));
            // 
            // tsAddNewDataLookup
            // 
            resources.ApplyResources(this.tsAddNewDataLookup, "tsAddNewDataLookup");
            this.tsAddNewDataLookup.Name = "tsAddNewDataLookup";
            this.tsAddNewDataLookup.Click += new System.EventHandler(this.tsAddNewDataLookup_Click);
            // 
            // cboDataLookups
            // 
            resources.ApplyResources(this.cboDataLookups, "cboDataLookups");
            this.cboDataLookups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDataLookups.DropDownWidth = 500;
            this.cboDataLookups.Name = "cboDataLookups";
            this.cboDataLookups.SelectedIndexChanged += new System.EventHandler(this.cboDataLookups_SelectedIndexChanged);
            // 
            // tsRemoveDataLookup
            // 
            resources.ApplyResources(this.tsRemoveDataLookup, "tsRemoveDataLookup");
            this.tsRemoveDataLookup.Name = "tsRemoveDataLookup";
            this.tsRemoveDataLookup.Click += new System.EventHandler(this.tsRemoveDataLookup_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tsDataLookupUp
            // 
            resources.ApplyResources(this.tsDataLookupUp, "tsDataLookupUp");
            this.tsDataLookupUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsDataLookupUp.Name = "tsDataLookupUp";
            this.tsDataLookupUp.Click += new System.EventHandler(this.btnDataLookupMoveUp_Click);
            // 
            // tsDataLookupDown
            // 
            resources.ApplyResources(this.tsDataLookupDown, "tsDataLookupDown");
            this.tsDataLookupDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsDataLookupDown.Name = "tsDataLookupDown";
            this.tsDataLookupDown.Click += new System.EventHandler(this.btnDataLookupMoveDown_Click);
            // 
            // tabAutoProfilerScripts
            // 
            resources.ApplyResources(this.tabAutoProfilerScripts, "tabAutoProfilerScripts");
            this.tabAutoProfilerScripts.Controls.Add(this.btnTestScript);
            this.tabAutoProfilerScripts.Controls.Add(this.btnScriptingSaveFile);
            this.tabAutoProfilerScripts.Controls.Add(this.btnScriptingOpenFile);
            this.tabAutoProfilerScripts.Controls.Add(this.txtScriptCode);
            this.tabAutoProfilerScripts.Controls.Add(this.grpScriptDetails);
            this.tabAutoProfilerScripts.Controls.Add(this.grpScriptGeneral);
            this.tabAutoProfilerScripts.Controls.Add(this.tsAutoProfilerScripts);
            this.tabAutoProfilerScripts.Name = "tabAutoProfilerScripts";
            this.ttAutoProfiler.SetToolTip(this.tabAutoProfilerScripts, resources.GetString("tabAutoProfilerScripts.ToolTip"));
            this.tabAutoProfilerScripts.UseVisualStyleBackColor = true;
            // 
            // btnTestScript
            // 
            resources.ApplyResources(this.btnTestScript, "btnTestScript");
            this.btnTestScript.Name = "btnTestScript";
            this.ttAutoProfiler.SetToolTip(this.btnTestScript, resources.GetString("btnTestScript.ToolTip"));
            this.btnTestScript.UseVisualStyleBackColor = true;
            // 
            // btnScriptingSaveFile
            // 
            resources.ApplyResources(this.btnScriptingSaveFile, "btnScriptingSaveFile");
            this.btnScriptingSaveFile.Name = "btnScriptingSaveFile";
            this.ttAutoProfiler.SetToolTip(this.btnScriptingSaveFile, resources.GetString("btnScriptingSaveFile.ToolTip"));
            this.btnScriptingSaveFile.UseVisualStyleBackColor = true;
            this.btnScriptingSaveFile.Click += new System.EventHandler(this.btnScriptingSaveFile_Click);
            // 
            // btnScriptingOpenFile
            // 
            resources.ApplyResources(this.btnScriptingOpenFile, "btnScriptingOpenFile");
            this.btnScriptingOpenFile.Name = "btnScriptingOpenFile";
            this.ttAutoProfiler.SetToolTip(this.btnScriptingOpenFile, resources.GetString("btnScriptingOpenFile.ToolTip"));
            this.btnScriptingOpenFile.UseVisualStyleBackColor = true;
            this.btnScriptingOpenFile.Click += new System.EventHandler(this.btnScriptingOpenFile_Click);
            // 
            // txtScriptCode
            // 
            resources.ApplyResources(this.txtScriptCode, "txtScriptCode");
            this.txtScriptCode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtScriptCode.ConvertTabsToSpaces = true;
            this.txtScriptCode.IsReadOnly = false;
            this.txtScriptCode.Name = "txtScriptCode";
            this.ttAutoProfiler.SetToolTip(this.txtScriptCode, resources.GetString("txtScriptCode.ToolTip"));
            this.txtScriptCode.TextChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // grpScriptDetails
            // 
            resources.ApplyResources(this.grpScriptDetails, "grpScriptDetails");
            this.grpScriptDetails.Controls.Add(this.btnAutoProfilerSelectScript);
            this.grpScriptDetails.Controls.Add(this.lblAutoProfilerScriptFile);
            this.grpScriptDetails.Controls.Add(this.txtAutoProfilerScriptFile);
            this.grpScriptDetails.Name = "grpScriptDetails";
            this.grpScriptDetails.TabStop = false;
            this.ttAutoProfiler.SetToolTip(this.grpScriptDetails, resources.GetString("grpScriptDetails.ToolTip"));
            // 
            // btnAutoProfilerSelectScript
            // 
            resources.ApplyResources(this.btnAutoProfilerSelectScript, "btnAutoProfilerSelectScript");
            this.btnAutoProfilerSelectScript.Name = "btnAutoProfilerSelectScript";
            this.ttAutoProfiler.SetToolTip(this.btnAutoProfilerSelectScript, resources.GetString("btnAutoProfilerSelectScript.ToolTip"));
            this.btnAutoProfilerSelectScript.UseVisualStyleBackColor = true;
            this.btnAutoProfilerSelectScript.Click += new System.EventHandler(this.btnAutoProfilerSelectScript_Click);
            // 
            // lblAutoProfilerScriptFile
            // 
            resources.ApplyResources(this.lblAutoProfilerScriptFile, "lblAutoProfilerScriptFile");
            this.lblAutoProfilerScriptFile.Name = "lblAutoProfilerScriptFile";
            this.ttAutoProfiler.SetToolTip(this.lblAutoProfilerScriptFile, resources.GetString("lblAutoProfilerScriptFile.ToolTip"));
            // 
            // txtAutoProfilerScriptFile
            // 
            resources.ApplyResources(this.txtAutoProfilerScriptFile, "txtAutoProfilerScriptFile");
            this.txtAutoProfilerScriptFile.Name = "txtAutoProfilerScriptFile";
            this.ttAutoProfiler.SetToolTip(this.txtAutoProfilerScriptFile, resources.GetString("txtAutoProfilerScriptFile.ToolTip"));
            this.txtAutoProfilerScriptFile.TextChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // grpScriptGeneral
            // 
            resources.ApplyResources(this.grpScriptGeneral, "grpScriptGeneral");
            this.grpScriptGeneral.Controls.Add(this.cboScriptType);
            this.grpScriptGeneral.Controls.Add(this.lblScriptType);
            this.grpScriptGeneral.Controls.Add(this.pnlScriptDescription);
            this.grpScriptGeneral.Controls.Add(this.btnScriptTestCondition);
            this.grpScriptGeneral.Controls.Add(this.txtScriptCondition);
            this.grpScriptGeneral.Controls.Add(this.lblScriptCondition);
            this.grpScriptGeneral.Controls.Add(this.chkScriptEnabled);
            this.grpScriptGeneral.Controls.Add(this.lblScriptDescription);
            this.grpScriptGeneral.Controls.Add(this.txtScriptName);
            this.grpScriptGeneral.Controls.Add(this.lblScriptName);
            this.grpScriptGeneral.Name = "grpScriptGeneral";
            this.grpScriptGeneral.TabStop = false;
            this.ttAutoProfiler.SetToolTip(this.grpScriptGeneral, resources.GetString("grpScriptGeneral.ToolTip"));
            // 
            // cboScriptType
            // 
            resources.ApplyResources(this.cboScriptType, "cboScriptType");
            this.cboScriptType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboScriptType.FormattingEnabled = true;
            this.cboScriptType.Items.AddRange(new object[] {
            resources.GetString("cboScriptType.Items"),
            resources.GetString("cboScriptType.Items1")});
            this.cboScriptType.Name = "cboScriptType";
            this.ttAutoProfiler.SetToolTip(this.cboScriptType, resources.GetString("cboScriptType.ToolTip"));
            this.cboScriptType.SelectedIndexChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // lblScriptType
            // 
            resources.ApplyResources(this.lblScriptType, "lblScriptType");
            this.lblScriptType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblScriptType.Name = "lblScriptType";
            this.ttAutoProfiler.SetToolTip(this.lblScriptType, resources.GetString("lblScriptType.ToolTip"));
            // 
            // pnlScriptDescription
            // 
            resources.ApplyResources(this.pnlScriptDescription, "pnlScriptDescription");
            this.pnlScriptDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlScriptDescription.Controls.Add(this.txtScriptDescription);
            this.pnlScriptDescription.Name = "pnlScriptDescription";
            this.ttAutoProfiler.SetToolTip(this.pnlScriptDescription, resources.GetString("pnlScriptDescription.ToolTip"));
            // 
            // txtScriptDescription
            // 
            this.txtScriptDescription.AcceptsTab = true;
            resources.ApplyResources(this.txtScriptDescription, "txtScriptDescription");
            this.txtScriptDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtScriptDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtScriptDescription.Name = "txtScriptDescription";
            this.ttAutoProfiler.SetToolTip(this.txtScriptDescription, resources.GetString("txtScriptDescription.ToolTip"));
            this.txtScriptDescription.TextChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // btnScriptTestCondition
            // 
            resources.ApplyResources(this.btnScriptTestCondition, "btnScriptTestCondition");
            this.btnScriptTestCondition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnScriptTestCondition.Name = "btnScriptTestCondition";
            this.ttAutoProfiler.SetToolTip(this.btnScriptTestCondition, resources.GetString("btnScriptTestCondition.ToolTip"));
            this.btnScriptTestCondition.UseVisualStyleBackColor = true;
            this.btnScriptTestCondition.Click += new System.EventHandler(this.btnTestCondition_Click);
            // 
            // txtScriptCondition
            // 
            resources.ApplyResources(this.txtScriptCondition, "txtScriptCondition");
            this.txtScriptCondition.Name = "txtScriptCondition";
            this.ttAutoProfiler.SetToolTip(this.txtScriptCondition, resources.GetString("txtScriptCondition.ToolTip"));
            this.txtScriptCondition.TextChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // lblScriptCondition
            // 
            resources.ApplyResources(this.lblScriptCondition, "lblScriptCondition");
            this.lblScriptCondition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblScriptCondition.Name = "lblScriptCondition";
            this.ttAutoProfiler.SetToolTip(this.lblScriptCondition, resources.GetString("lblScriptCondition.ToolTip"));
            // 
            // chkScriptEnabled
            // 
            resources.ApplyResources(this.chkScriptEnabled, "chkScriptEnabled");
            this.chkScriptEnabled.Name = "chkScriptEnabled";
            this.ttAutoProfiler.SetToolTip(this.chkScriptEnabled, resources.GetString("chkScriptEnabled.ToolTip"));
            this.chkScriptEnabled.UseVisualStyleBackColor = true;
            this.chkScriptEnabled.CheckedChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // lblScriptDescription
            // 
            resources.ApplyResources(this.lblScriptDescription, "lblScriptDescription");
            this.lblScriptDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblScriptDescription.Name = "lblScriptDescription";
            this.ttAutoProfiler.SetToolTip(this.lblScriptDescription, resources.GetString("lblScriptDescription.ToolTip"));
            // 
            // txtScriptName
            // 
            resources.ApplyResources(this.txtScriptName, "txtScriptName");
            this.txtScriptName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtScriptName.Name = "txtScriptName";
            this.ttAutoProfiler.SetToolTip(this.txtScriptName, resources.GetString("txtScriptName.ToolTip"));
            this.txtScriptName.TextChanged += new System.EventHandler(this.Script_SettingChanged);
            // 
            // lblScriptName
            // 
            resources.ApplyResources(this.lblScriptName, "lblScriptName");
            this.lblScriptName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblScriptName.Name = "lblScriptName";
            this.ttAutoProfiler.SetToolTip(this.lblScriptName, resources.GetString("lblScriptName.ToolTip"));
            // 
            // tsAutoProfilerScripts
            // 
            resources.ApplyResources(this.tsAutoProfilerScripts, "tsAutoProfilerScripts");
            this.tsAutoProfilerScripts.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsAutoProfilerScripts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsAddAutoProfilerScript,
            this.cboScripts,
            this.tsRemoveAutoProfilerScript,
            this.tsScriptMoveUp,
            this.tsScriptMoveDown});
            this.tsAutoProfilerScripts.Name = "tsAutoProfilerScripts";
            this.ttAutoProfiler.SetToolTip(this.tsAutoProfilerScripts, resources.GetString("tsAutoProfilerScripts.ToolTip"));
            // 
            // tsAddAutoProfilerScript
            // 
            resources.ApplyResources(this.tsAddAutoProfilerScript, "tsAddAutoProfilerScript");
            this.tsAddAutoProfilerScript.Name = "tsAddAutoProfilerScript";
            this.tsAddAutoProfilerScript.Click += new System.EventHandler(this.tsAddNewAutoProfilerScript_Click);
            // 
            // cboScripts
            // 
            resources.ApplyResources(this.cboScripts, "cboScripts");
            this.cboScripts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboScripts.DropDownWidth = 500;
            this.cboScripts.Name = "cboScripts";
            this.cboScripts.SelectedIndexChanged += new System.EventHandler(this.cboScripts_SelectedIndexChanged);
            // 
            // tsRemoveAutoProfilerScript
            // 
            resources.ApplyResources(this.tsRemoveAutoProfilerScript, "tsRemoveAutoProfilerScript");
            this.tsRemoveAutoProfilerScript.Name = "tsRemoveAutoProfilerScript";
            this.tsRemoveAutoProfilerScript.Click += new System.EventHandler(this.tsRemoveAutoProfilerScript_Click);
            // 
            // tsScriptMoveUp
            // 
            resources.ApplyResources(this.tsScriptMoveUp, "tsScriptMoveUp");
            this.tsScriptMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsScriptMoveUp.Name = "tsScriptMoveUp";
            this.tsScriptMoveUp.Click += new System.EventHandler(this.btnScriptMoveUp_Click);
            // 
            // tsScriptMoveDown
            // 
            resources.ApplyResources(this.tsScriptMoveDown, "tsScriptMoveDown");
            this.tsScriptMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsScriptMoveDown.Name = "tsScriptMoveDown";
            this.tsScriptMoveDown.Click += new System.EventHandler(this.btnScriptMoveDown_Click);
            // 
            // tabAutoProfilerTemplates
            // 
            resources.ApplyResources(this.tabAutoProfilerTemplates, "tabAutoProfilerTemplates");
            this.tabAutoProfilerTemplates.Controls.Add(this.grpTemplateGeneral);
            this.tabAutoProfilerTemplates.Controls.Add(this.txtTemplateXmlContent);
            this.tabAutoProfilerTemplates.Controls.Add(this.tsAutoProfilerTemplates);
            this.tabAutoProfilerTemplates.Name = "tabAutoProfilerTemplates";
            this.ttAutoProfiler.SetToolTip(this.tabAutoProfilerTemplates, resources.GetString("tabAutoProfilerTemplates.ToolTip"));
            this.tabAutoProfilerTemplates.UseVisualStyleBackColor = true;
            // 
            // grpTemplateGeneral
            // 
            resources.ApplyResources(this.grpTemplateGeneral, "grpTemplateGeneral");
            this.grpTemplateGeneral.Controls.Add(this.pnlTemplateDescription);
            this.grpTemplateGeneral.Controls.Add(this.btnFormatXmlTemplate);
            this.grpTemplateGeneral.Controls.Add(this.btnTemplateTestCondition);
            this.grpTemplateGeneral.Controls.Add(this.txtTemplateCondition);
            this.grpTemplateGeneral.Controls.Add(this.lblTemplateCondition);
            this.grpTemplateGeneral.Controls.Add(this.chkTemplateEnabled);
            this.grpTemplateGeneral.Controls.Add(this.lblTemplateDescription);
            this.grpTemplateGeneral.Controls.Add(this.txtTemplateName);
            this.grpTemplateGeneral.Controls.Add(this.lblTemplateName);
            this.grpTemplateGeneral.Name = "grpTemplateGeneral";
            this.grpTemplateGeneral.TabStop = false;
            this.ttAutoProfiler.SetToolTip(this.grpTemplateGeneral, resources.GetString("grpTemplateGeneral.ToolTip"));
            // 
            // pnlTemplateDescription
            // 
            resources.ApplyResources(this.pnlTemplateDescription, "pnlTemplateDescription");
            this.pnlTemplateDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTemplateDescription.Controls.Add(this.txtTemplateDescription);
            this.pnlTemplateDescription.Name = "pnlTemplateDescription";
            this.ttAutoProfiler.SetToolTip(this.pnlTemplateDescription, resources.GetString("pnlTemplateDescription.ToolTip"));
            // 
            // txtTemplateDescription
            // 
            this.txtTemplateDescription.AcceptsTab = true;
            resources.ApplyResources(this.txtTemplateDescription, "txtTemplateDescription");
            this.txtTemplateDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtTemplateDescription.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtTemplateDescription.Name = "txtTemplateDescription";
            this.ttAutoProfiler.SetToolTip(this.txtTemplateDescription, resources.GetString("txtTemplateDescription.ToolTip"));
            this.txtTemplateDescription.TextChanged += new System.EventHandler(this.Template_SettingChanged);
            // 
            // btnFormatXmlTemplate
            // 
            resources.ApplyResources(this.btnFormatXmlTemplate, "btnFormatXmlTemplate");
            this.btnFormatXmlTemplate.Name = "btnFormatXmlTemplate";
            this.ttAutoProfiler.SetToolTip(this.btnFormatXmlTemplate, resources.GetString("btnFormatXmlTemplate.ToolTip"));
            this.btnFormatXmlTemplate.UseVisualStyleBackColor = true;
            this.btnFormatXmlTemplate.Click += new System.EventHandler(this.btnFormatXmlTemplate_Click);
            // 
            // btnTemplateTestCondition
            // 
            resources.ApplyResources(this.btnTemplateTestCondition, "btnTemplateTestCondition");
            this.btnTemplateTestCondition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnTemplateTestCondition.Name = "btnTemplateTestCondition";
            this.ttAutoProfiler.SetToolTip(this.btnTemplateTestCondition, resources.GetString("btnTemplateTestCondition.ToolTip"));
            this.btnTemplateTestCondition.UseVisualStyleBackColor = true;
            this.btnTemplateTestCondition.Click += new System.EventHandler(this.btnTestCondition_Click);
            // 
            // txtTemplateCondition
            // 
            resources.ApplyResources(this.txtTemplateCondition, "txtTemplateCondition");
            this.txtTemplateCondition.Name = "txtTemplateCondition";
            this.ttAutoProfiler.SetToolTip(this.txtTemplateCondition, resources.GetString("txtTemplateCondition.ToolTip"));
            this.txtTemplateCondition.TextChanged += new System.EventHandler(this.Template_SettingChanged);
            // 
            // lblTemplateCondition
            // 
            resources.ApplyResources(this.lblTemplateCondition, "lblTemplateCondition");
            this.lblTemplateCondition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTemplateCondition.Name = "lblTemplateCondition";
            this.ttAutoProfiler.SetToolTip(this.lblTemplateCondition, resources.GetString("lblTemplateCondition.ToolTip"));
            // 
            // chkTemplateEnabled
            // 
            resources.ApplyResources(this.chkTemplateEnabled, "chkTemplateEnabled");
            this.chkTemplateEnabled.Name = "chkTemplateEnabled";
            this.ttAutoProfiler.SetToolTip(this.chkTemplateEnabled, resources.GetString("chkTemplateEnabled.ToolTip"));
            this.chkTemplateEnabled.UseVisualStyleBackColor = true;
            this.chkTemplateEnabled.CheckedChanged += new System.EventHandler(this.Template_SettingChanged);
            // 
            // lblTemplateDescription
            // 
            resources.ApplyResources(this.lblTemplateDescription, "lblTemplateDescription");
            this.lblTemplateDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTemplateDescription.Name = "lblTemplateDescription";
            this.ttAutoProfiler.SetToolTip(this.lblTemplateDescription, resources.GetString("lblTemplateDescription.ToolTip"));
            // 
            // txtTemplateName
            // 
            resources.ApplyResources(this.txtTemplateName, "txtTemplateName");
            this.txtTemplateName.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtTemplateName.Name = "txtTemplateName";
            this.ttAutoProfiler.SetToolTip(this.txtTemplateName, resources.GetString("txtTemplateName.ToolTip"));
            this.txtTemplateName.TextChanged += new System.EventHandler(this.Template_SettingChanged);
            // 
            // lblTemplateName
            // 
            resources.ApplyResources(this.lblTemplateName, "lblTemplateName");
            this.lblTemplateName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTemplateName.Name = "lblTemplateName";
            this.ttAutoProfiler.SetToolTip(this.lblTemplateName, resources.GetString("lblTemplateName.ToolTip"));
            // 
            // txtTemplateXmlContent
            // 
            resources.ApplyResources(this.txtTemplateXmlContent, "txtTemplateXmlContent");
            this.txtTemplateXmlContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTemplateXmlContent.ConvertTabsToSpaces = true;
            this.txtTemplateXmlContent.IsReadOnly = false;
            this.txtTemplateXmlContent.Name = "txtTemplateXmlContent";
            this.ttAutoProfiler.SetToolTip(this.txtTemplateXmlContent, resources.GetString("txtTemplateXmlContent.ToolTip"));
            this.txtTemplateXmlContent.TextChanged += new System.EventHandler(this.Template_SettingChanged);
            // 
            // tsAutoProfilerTemplates
            // 
            resources.ApplyResources(this.tsAutoProfilerTemplates, "tsAutoProfilerTemplates");
            this.tsAutoProfilerTemplates.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsAutoProfilerTemplates.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsAddTemplate,
            this.cboTemplates,
            this.tsRemoveTemplate,
            this.tsTemplateMoveUp,
            this.tsTemplateMoveDown});
            this.tsAutoProfilerTemplates.Name = "tsAutoProfilerTemplates";
            this.ttAutoProfiler.SetToolTip(this.tsAutoProfilerTemplates, resources.GetString("tsAutoProfilerTemplates.ToolTip"));
            // 
            // tsAddTemplate
            // 
            resources.ApplyResources(this.tsAddTemplate, "tsAddTemplate");
            this.tsAddTemplate.Name = "tsAddTemplate";
            this.tsAddTemplate.Click += new System.EventHandler(this.tsAddTemplate_Click);
            // 
            // cboTemplates
            // 
            resources.ApplyResources(this.cboTemplates, "cboTemplates");
            this.cboTemplates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTemplates.DropDownWidth = 500;
            this.cboTemplates.Name = "cboTemplates";
            this.cboTemplates.SelectedIndexChanged += new System.EventHandler(this.cboTemplates_SelectedIndexChanged);
            // 
            // tsRemoveTemplate
            // 
            resources.ApplyResources(this.tsRemoveTemplate, "tsRemoveTemplate");
            this.tsRemoveTemplate.Name = "tsRemoveTemplate";
            this.tsRemoveTemplate.Click += new System.EventHandler(this.tsRemoveTemplate_Click);
            // 
            // tsTemplateMoveUp
            // 
            resources.ApplyResources(this.tsTemplateMoveUp, "tsTemplateMoveUp");
            this.tsTemplateMoveUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsTemplateMoveUp.Name = "tsTemplateMoveUp";
            this.tsTemplateMoveUp.Click += new System.EventHandler(this.btnTemplateMoveUp_Click);
            // 
            // tsTemplateMoveDown
            // 
            resources.ApplyResources(this.tsTemplateMoveDown, "tsTemplateMoveDown");
            this.tsTemplateMoveDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsTemplateMoveDown.Name = "tsTemplateMoveDown";
            this.tsTemplateMoveDown.Click += new System.EventHandler(this.btnTemplateMoveDown_Click);
            // 
            // frmAutoProfiler
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tabAutoProfilerSettings);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "frmAutoProfiler";
            this.ttAutoProfiler.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmAutoProfiler_FormClosed);
            this.Load += new System.EventHandler(this.frmAutoProfiler_Load);
            this.tabAutoProfilerSettings.ResumeLayout(false);
            this.tabBasicAutoProfilerSettings.ResumeLayout(false);
            this.tabBasicAutoProfilerSettings.PerformLayout();
            this.tabFolders.ResumeLayout(false);
            this.tabFolders.PerformLayout();
            this.grpFastFolderConfiguration.ResumeLayout(false);
            this.grpFastFolderConfiguration.PerformLayout();
            this.tabModeAndPatterns.ResumeLayout(false);
            this.tabModeAndPatterns.PerformLayout();
            this.tsStandardPatternInserterForFilePattern.ResumeLayout(false);
            this.tsStandardPatternInserterForFilePattern.PerformLayout();
            this.tsFieldPatternStandardInserter.ResumeLayout(false);
            this.tsFieldPatternStandardInserter.PerformLayout();
            this.tabDocContentParser.ResumeLayout(false);
            this.tabDataLookupOptions.ResumeLayout(false);
            this.tabDataLookupOptions.PerformLayout();
            this.grpDataLookupConfiguration.ResumeLayout(false);
            this.grpDataLookupConfiguration.PerformLayout();
            this.grpDataLookupGeneral.ResumeLayout(false);
            this.grpDataLookupGeneral.PerformLayout();
            this.pnlDataLookupDescription.ResumeLayout(false);
            this.tsAutoProfilerDataLookup.ResumeLayout(false);
            this.tsAutoProfilerDataLookup.PerformLayout();
            this.tabAutoProfilerScripts.ResumeLayout(false);
            this.tabAutoProfilerScripts.PerformLayout();
            this.grpScriptDetails.ResumeLayout(false);
            this.grpScriptDetails.PerformLayout();
            this.grpScriptGeneral.ResumeLayout(false);
            this.grpScriptGeneral.PerformLayout();
            this.pnlScriptDescription.ResumeLayout(false);
            this.tsAutoProfilerScripts.ResumeLayout(false);
            this.tsAutoProfilerScripts.PerformLayout();
            this.tabAutoProfilerTemplates.ResumeLayout(false);
            this.tabAutoProfilerTemplates.PerformLayout();
            this.grpTemplateGeneral.ResumeLayout(false);
            this.grpTemplateGeneral.PerformLayout();
            this.pnlTemplateDescription.ResumeLayout(false);
            this.tsAutoProfilerTemplates.ResumeLayout(false);
            this.tsAutoProfilerTemplates.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabControl tabAutoProfilerSettings;
        private System.Windows.Forms.TabPage tabBasicAutoProfilerSettings;
        private System.Windows.Forms.CheckBox chkAutoProfilerEnabled;
        private System.Windows.Forms.TextBox txtAutoProfilerDescription;
        private System.Windows.Forms.Label lblAutoProfilerDescription;
        private System.Windows.Forms.TextBox txtAutoProfilerName;
        private System.Windows.Forms.Label lblAutoProfilerName;
        private System.Windows.Forms.TabPage tabFolders;
        private System.Windows.Forms.Button btnLookupAutoProfilerErrorBackup;
        private System.Windows.Forms.Label lblAutoProfilerErrorBackupFolder;
        private System.Windows.Forms.TextBox txtAutoProfilerErrorBackupFolder;
        private System.Windows.Forms.Button btnLookupAutoProfilerLogFolder;
        private System.Windows.Forms.Label lblAutoProfilerLogFolder;
        private System.Windows.Forms.TextBox txtAutoProfilerLogFolder;
        private System.Windows.Forms.TextBox txtAutoProfilerTargetFilename;
        private System.Windows.Forms.Label lblTargetFilename;
        private System.Windows.Forms.Button btnLookupAutoProfilerTargetFolder;
        private System.Windows.Forms.Button btnLookupAutoProfilerSourceFolder;
        private System.Windows.Forms.Label lblAutoProfilerTargetFolder;
        private System.Windows.Forms.TextBox txtAutoProfilerTargetFolder;
        private System.Windows.Forms.Label lblAutoProfilerSourceFolder;
        private System.Windows.Forms.TextBox txtAutoProfilerSourceFolder;
        private System.Windows.Forms.TabPage tabModeAndPatterns;
        private System.Windows.Forms.TextBox txtAutoProfilerFilePattern;
        private System.Windows.Forms.TextBox txtAutoProfilerFieldPattern;
        private System.Windows.Forms.ToolStrip tsFieldPatternStandardInserter;
        private System.Windows.Forms.ToolStripDropDownButton tsBtnAutoProfilerFieldPatternInserter;
        private System.Windows.Forms.ToolStripMenuItem tsBtnStandardFieldPatternInserter;
        private System.Windows.Forms.ToolStripMenuItem tsBtnExtendedFieldButtonInserter;
        private System.Windows.Forms.ToolStripMenuItem tsBtnCurrentTestRegexInserter;
        private System.Windows.Forms.ComboBox cboDocContentParser;
        private System.Windows.Forms.Label lblDocContentParser;
        private System.Windows.Forms.Label lblFilepattern;
        private System.Windows.Forms.Label lblFieldPattern;
        private System.Windows.Forms.ComboBox cboAutoProfilerMode;
        private System.Windows.Forms.Label lblAutoProfilerMode;
        private System.Windows.Forms.TabPage tabDocContentParser;
        private System.Windows.Forms.Panel pnlDocContentParserDetailSettings;
        private System.Windows.Forms.Label lblDocContentParserNoSettings;
        private System.Windows.Forms.TabPage tabDataLookupOptions;
        private System.Windows.Forms.GroupBox grpDataLookupConfiguration;
        private System.Windows.Forms.Button btnDataLookupFromOdbcTester;
        private System.Windows.Forms.Button btnTestDataLookup;
        private System.Windows.Forms.TextBox txtDataLookupConnectionString;
        private System.Windows.Forms.Label lblDataLookupConnectionString;
        private System.Windows.Forms.GroupBox grpDataLookupGeneral;
        private System.Windows.Forms.Button btnDataLookupTestCondition;
        private System.Windows.Forms.TextBox txtDataLookupCondition;
        private System.Windows.Forms.Label lblDataLookupCondition;
        private System.Windows.Forms.CheckBox chkDataLookupEnabled;
        private System.Windows.Forms.Label lblDataLookupDescription;
        private System.Windows.Forms.TextBox txtDataLookupName;
        private System.Windows.Forms.Label lblDataLookupName;
        private System.Windows.Forms.ToolStrip tsAutoProfilerDataLookup;
        private System.Windows.Forms.ToolStripButton tsAddNewDataLookup;
        private System.Windows.Forms.ToolStripComboBox cboDataLookups;
        private System.Windows.Forms.ToolStripButton tsRemoveDataLookup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsDataLookupUp;
        private System.Windows.Forms.ToolStripButton tsDataLookupDown;
        private System.Windows.Forms.TabPage tabAutoProfilerScripts;
        private System.Windows.Forms.ToolStrip tsAutoProfilerScripts;
        private System.Windows.Forms.ToolStripButton tsAddAutoProfilerScript;
        private System.Windows.Forms.ToolStripComboBox cboScripts;
        private System.Windows.Forms.ToolStripButton tsRemoveAutoProfilerScript;
        private System.Windows.Forms.TabPage tabAutoProfilerTemplates;
        private ICSharpCode.TextEditor.TextEditorControl txtTemplateXmlContent;
        private System.Windows.Forms.ToolStrip tsAutoProfilerTemplates;
        private System.Windows.Forms.ToolStripButton tsAddTemplate;
        private System.Windows.Forms.ToolStripComboBox cboTemplates;
        private System.Windows.Forms.ToolStripButton tsRemoveTemplate;
        private System.Windows.Forms.GroupBox grpScriptGeneral;
        private System.Windows.Forms.Button btnScriptTestCondition;
        private System.Windows.Forms.TextBox txtScriptCondition;
        private System.Windows.Forms.Label lblScriptCondition;
        private System.Windows.Forms.CheckBox chkScriptEnabled;
        private System.Windows.Forms.Label lblScriptDescription;
        private System.Windows.Forms.TextBox txtScriptName;
        private System.Windows.Forms.Label lblScriptName;
        private System.Windows.Forms.ToolStripButton tsScriptMoveUp;
        private System.Windows.Forms.ToolStripButton tsScriptMoveDown;
        private System.Windows.Forms.ToolStripButton tsTemplateMoveUp;
        private System.Windows.Forms.ToolStripButton tsTemplateMoveDown;
        private ICSharpCode.TextEditor.TextEditorControl txtScriptCode;
        private System.Windows.Forms.GroupBox grpScriptDetails;
        private System.Windows.Forms.Button btnAutoProfilerSelectScript;
        private System.Windows.Forms.Label lblAutoProfilerScriptFile;
        private System.Windows.Forms.TextBox txtAutoProfilerScriptFile;
        private System.Windows.Forms.Button btnScriptingSaveFile;
        private System.Windows.Forms.Button btnScriptingOpenFile;
        private System.Windows.Forms.Button btnTestScript;
        private System.Windows.Forms.GroupBox grpTemplateGeneral;
        private System.Windows.Forms.Button btnTemplateTestCondition;
        private System.Windows.Forms.TextBox txtTemplateCondition;
        private System.Windows.Forms.Label lblTemplateCondition;
        private System.Windows.Forms.CheckBox chkTemplateEnabled;
        private System.Windows.Forms.Label lblTemplateDescription;
        private System.Windows.Forms.TextBox txtTemplateName;
        private System.Windows.Forms.Label lblTemplateName;
        private System.Windows.Forms.TextBox txtNewDocIndicator;
        private System.Windows.Forms.Label lblNewDocIndicator;
        private System.Windows.Forms.Button btnFormatXmlTemplate;
        private System.Windows.Forms.ToolStrip tsStandardPatternInserterForFilePattern;
        private System.Windows.Forms.ToolStripDropDownButton tsBtnAutoProfilerFilePatternInserter;
        private System.Windows.Forms.ToolStripMenuItem tsFieldPatternStandardPdfAndTif;
        private System.Windows.Forms.ToolStripMenuItem tsBtnCurrentRegexInserterFilePattern;
        private System.Windows.Forms.ToolStripMenuItem tsFieldPatternInsertStandardInvoiceNumber;
        private System.Windows.Forms.CheckBox chkSplitAllPages;
        private System.Windows.Forms.CheckBox chkSimulation;
        private System.Windows.Forms.CheckBox chkRecursive;
        private System.Windows.Forms.CheckBox chkDataLookup_LogWarningForNoResult;
        private System.Windows.Forms.GroupBox grpFastFolderConfiguration;
        private System.Windows.Forms.Label lblFastFolderConfiguration_Info;
        private System.Windows.Forms.Button btnLookupAutoProfilerBaseFolder;
        private System.Windows.Forms.Label lblFastFolderConfig_MainFolder;
        private System.Windows.Forms.TextBox txtFastFolderConfiguration_BaseFolder;
        private System.Windows.Forms.Button btnFastFolderConfiguration;
        private ICSharpCode.TextEditor.TextEditorControl txtDataLookupSelectStatement;
        private System.Windows.Forms.Label lblDataLookupSelectStatement;
        private ICSharpCode.TextEditor.TextEditorControl txtDataLookupUpdateStatement;
        private System.Windows.Forms.Label lblDataLookupUpdateStatement;
        private System.Windows.Forms.CheckBox chkAllowEmptyFiles;
        private System.Windows.Forms.CheckBox chkIgnoreDocReferences;
        private System.Windows.Forms.ToolTip ttAutoProfiler;
        private System.Windows.Forms.CheckBox chkRetryFailedUploads;
        private System.Windows.Forms.CheckBox chkStartNewDocWhenSameFieldValueAppears;
        private System.Windows.Forms.CheckBox chkKeepErrorBackupLocal;
        private System.Windows.Forms.Panel pnlDataLookupDescription;
        private System.Windows.Forms.RichTextBox txtDataLookupDescription;
        private System.Windows.Forms.Panel pnlScriptDescription;
        private System.Windows.Forms.RichTextBox txtScriptDescription;
        private System.Windows.Forms.Panel pnlTemplateDescription;
        private System.Windows.Forms.RichTextBox txtTemplateDescription;
        private System.Windows.Forms.TextBox txtMinAgeOfFile;
        private System.Windows.Forms.Label lblMinAgeOfFile_Prefix;
        private System.Windows.Forms.Label lblMinAgeOfFile;
        private System.Windows.Forms.Label lblMinAgeOfFile_Suffix;
        private System.Windows.Forms.ComboBox cboScriptType;
        private System.Windows.Forms.Label lblScriptType;
        private System.Windows.Forms.ComboBox cboDataLookupType;
        private System.Windows.Forms.Label lblDataLookupType;
        private System.Windows.Forms.Button btnGotoAutoProfilerSourceFolder;
        private System.Windows.Forms.Button btnOpenAutoProfilerErrorBackupFolder;
        private System.Windows.Forms.Button btnOpenAutoProfilerLogFolder;
        private System.Windows.Forms.Button btnOpenAutoProfilerTargetFolder;
    }
}
