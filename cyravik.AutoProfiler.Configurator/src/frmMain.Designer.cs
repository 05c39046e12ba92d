namespace cyravik.AutoProfiler.Configurator
{
    partial class frmMain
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
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabConfigurations = new System.Windows.Forms.TabPage();
            this.tabRegexTester = new System.Windows.Forms.TabPage();
            this.tabExpressionCheck = new System.Windows.Forms.TabPage();
            this.tabOdbcTester = new System.Windows.Forms.TabPage();
            this.tabMailTest = new System.Windows.Forms.TabPage();
            this.lblConfigFolder = new System.Windows.Forms.Label();
            this.txtConfigFolder = new System.Windows.Forms.TextBox();
            this.btnLookupConfigFolder = new System.Windows.Forms.Button();
            this.btnNewConfigFile = new System.Windows.Forms.Button();
            this.lblConfigFiles = new System.Windows.Forms.Label();
            this.lstConfigFiles = new System.Windows.Forms.ListBox();
            this.lblConfigDescription = new System.Windows.Forms.Label();
            this.txtConfigDescription = new System.Windows.Forms.TextBox();
            this.lblAutoProfilers = new System.Windows.Forms.Label();
            this.lstAutoProfilers = new System.Windows.Forms.ListBox();
            this.btnEditAutoProfiler = new System.Windows.Forms.Button();
            this.btnAddAutoProfiler = new System.Windows.Forms.Button();
            this.btnRemoveAutoProfiler = new System.Windows.Forms.Button();
            this.btnSaveConfigFile = new System.Windows.Forms.Button();
            this.lblRegex = new System.Windows.Forms.Label();
            this.txtRegex = new System.Windows.Forms.TextBox();
            this.lblRegexTestValue = new System.Windows.Forms.Label();
            this.txtRegexTestValue = new System.Windows.Forms.TextBox();
            this.btnTestRegex = new System.Windows.Forms.Button();
            this.txtRegexResult = new System.Windows.Forms.TextBox();
            this.lblExpressionEngine = new System.Windows.Forms.Label();
            this.cboExpressionEngine = new System.Windows.Forms.ComboBox();
            this.lblExpressionReturnType = new System.Windows.Forms.Label();
            this.cboExpressionReturnType = new System.Windows.Forms.ComboBox();
            this.lblExpressionEvaluation = new System.Windows.Forms.Label();
            this.txtExpressionEvaluation = new System.Windows.Forms.TextBox();
            this.lblExpressionValues = new System.Windows.Forms.Label();
            this.txtExpressionValues = new System.Windows.Forms.TextBox();
            this.btnEvaluateExpression = new System.Windows.Forms.Button();
            this.lblExpressionResult = new System.Windows.Forms.Label();
            this.txtExpressionResult = new System.Windows.Forms.TextBox();
            this.lblOdbcTemplates = new System.Windows.Forms.Label();
            this.cboOdbcTemplates = new System.Windows.Forms.ComboBox();
            this.lblOdbcConnectionString = new System.Windows.Forms.Label();
            this.txtOdbcConnectionString = new System.Windows.Forms.TextBox();
            this.lblDataFetchStatement = new System.Windows.Forms.Label();
            this.txtDataFetchStatement = new ICSharpCode.TextEditor.TextEditorControl();
            this.lblDataUpdateStatement = new System.Windows.Forms.Label();
            this.txtDataUpdateStatement = new ICSharpCode.TextEditor.TextEditorControl();
            this.btnOdbcRunSelect = new System.Windows.Forms.Button();
            this.btnOdbcRunUpdate = new System.Windows.Forms.Button();
            this.txtOdbcResult = new System.Windows.Forms.TextBox();
            this.dgvOdbcResult = new System.Windows.Forms.DataGridView();
            this.pnlMailTest = new System.Windows.Forms.Panel();
            this.btnRunMailTest = new System.Windows.Forms.Button();
            this.txtMailTestResult = new System.Windows.Forms.TextBox();
            this.tabMain.SuspendLayout();
            this.tabConfigurations.SuspendLayout();
            this.tabRegexTester.SuspendLayout();
            this.tabExpressionCheck.SuspendLayout();
            this.tabOdbcTester.SuspendLayout();
            this.tabMailTest.SuspendLayout();
            this.pnlMailTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOdbcResult)).BeginInit();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabConfigurations);
            this.tabMain.Controls.Add(this.tabRegexTester);
            this.tabMain.Controls.Add(this.tabExpressionCheck);
            this.tabMain.Controls.Add(this.tabOdbcTester);
            this.tabMain.Controls.Add(this.tabMailTest);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Name = "tabMain";
            this.tabMain.Size = new System.Drawing.Size(900, 600);
            this.tabMain.TabIndex = 0;
            // 
            // tabConfigurations
            // 
            this.tabConfigurations.Controls.Add(this.lblConfigFolder);
            this.tabConfigurations.Controls.Add(this.txtConfigFolder);
            this.tabConfigurations.Controls.Add(this.btnLookupConfigFolder);
            this.tabConfigurations.Controls.Add(this.btnNewConfigFile);
            this.tabConfigurations.Controls.Add(this.lblConfigFiles);
            this.tabConfigurations.Controls.Add(this.lstConfigFiles);
            this.tabConfigurations.Controls.Add(this.lblConfigDescription);
            this.tabConfigurations.Controls.Add(this.txtConfigDescription);
            this.tabConfigurations.Controls.Add(this.lblAutoProfilers);
            this.tabConfigurations.Controls.Add(this.lstAutoProfilers);
            this.tabConfigurations.Controls.Add(this.btnEditAutoProfiler);
            this.tabConfigurations.Controls.Add(this.btnAddAutoProfiler);
            this.tabConfigurations.Controls.Add(this.btnRemoveAutoProfiler);
            this.tabConfigurations.Controls.Add(this.btnSaveConfigFile);
            this.tabConfigurations.Location = new System.Drawing.Point(4, 22);
            this.tabConfigurations.Padding = new System.Windows.Forms.Padding(3);
            this.tabConfigurations.UseVisualStyleBackColor = true;
            this.tabConfigurations.Name = "tabConfigurations";
            this.tabConfigurations.Size = new System.Drawing.Size(892, 574);
            this.tabConfigurations.Text = "Configurations";
            // 
            // tabRegexTester
            // 
            this.tabRegexTester.Controls.Add(this.lblRegex);
            this.tabRegexTester.Controls.Add(this.txtRegex);
            this.tabRegexTester.Controls.Add(this.lblRegexTestValue);
            this.tabRegexTester.Controls.Add(this.txtRegexTestValue);
            this.tabRegexTester.Controls.Add(this.btnTestRegex);
            this.tabRegexTester.Controls.Add(this.txtRegexResult);
            this.tabRegexTester.Location = new System.Drawing.Point(4, 22);
            this.tabRegexTester.Padding = new System.Windows.Forms.Padding(3);
            this.tabRegexTester.UseVisualStyleBackColor = true;
            this.tabRegexTester.Name = "tabRegexTester";
            this.tabRegexTester.Size = new System.Drawing.Size(892, 574);
            this.tabRegexTester.Text = "Regex tester";
            // 
            // tabExpressionCheck
            // 
            this.tabExpressionCheck.Controls.Add(this.lblExpressionEngine);
            this.tabExpressionCheck.Controls.Add(this.cboExpressionEngine);
            this.tabExpressionCheck.Controls.Add(this.lblExpressionReturnType);
            this.tabExpressionCheck.Controls.Add(this.cboExpressionReturnType);
            this.tabExpressionCheck.Controls.Add(this.lblExpressionEvaluation);
            this.tabExpressionCheck.Controls.Add(this.txtExpressionEvaluation);
            this.tabExpressionCheck.Controls.Add(this.lblExpressionValues);
            this.tabExpressionCheck.Controls.Add(this.txtExpressionValues);
            this.tabExpressionCheck.Controls.Add(this.btnEvaluateExpression);
            this.tabExpressionCheck.Controls.Add(this.lblExpressionResult);
            this.tabExpressionCheck.Controls.Add(this.txtExpressionResult);
            this.tabExpressionCheck.Location = new System.Drawing.Point(4, 22);
            this.tabExpressionCheck.Padding = new System.Windows.Forms.Padding(3);
            this.tabExpressionCheck.UseVisualStyleBackColor = true;
            this.tabExpressionCheck.Name = "tabExpressionCheck";
            this.tabExpressionCheck.Size = new System.Drawing.Size(892, 574);
            this.tabExpressionCheck.Text = "Expression tester";
            // 
            // tabOdbcTester
            // 
            this.tabOdbcTester.Controls.Add(this.lblOdbcTemplates);
            this.tabOdbcTester.Controls.Add(this.cboOdbcTemplates);
            this.tabOdbcTester.Controls.Add(this.lblOdbcConnectionString);
            this.tabOdbcTester.Controls.Add(this.txtOdbcConnectionString);
            this.tabOdbcTester.Controls.Add(this.lblDataFetchStatement);
            this.tabOdbcTester.Controls.Add(this.txtDataFetchStatement);
            this.tabOdbcTester.Controls.Add(this.lblDataUpdateStatement);
            this.tabOdbcTester.Controls.Add(this.txtDataUpdateStatement);
            this.tabOdbcTester.Controls.Add(this.btnOdbcRunSelect);
            this.tabOdbcTester.Controls.Add(this.btnOdbcRunUpdate);
            this.tabOdbcTester.Controls.Add(this.txtOdbcResult);
            this.tabOdbcTester.Controls.Add(this.dgvOdbcResult);
            this.tabOdbcTester.Location = new System.Drawing.Point(4, 22);
            this.tabOdbcTester.Padding = new System.Windows.Forms.Padding(3);
            this.tabOdbcTester.UseVisualStyleBackColor = true;
            this.tabOdbcTester.Name = "tabOdbcTester";
            this.tabOdbcTester.Size = new System.Drawing.Size(892, 574);
            this.tabOdbcTester.Text = "ODBC tester";
            // 
            // tabMailTest
            // 
            this.tabMailTest.Controls.Add(this.pnlMailTest);
            this.tabMailTest.Controls.Add(this.btnRunMailTest);
            this.tabMailTest.Controls.Add(this.txtMailTestResult);
            this.tabMailTest.Location = new System.Drawing.Point(4, 22);
            this.tabMailTest.Padding = new System.Windows.Forms.Padding(3);
            this.tabMailTest.UseVisualStyleBackColor = true;
            this.tabMailTest.Name = "tabMailTest";
            this.tabMailTest.Size = new System.Drawing.Size(892, 574);
            this.tabMailTest.Text = "Mail tester";
            // 
            // lblConfigFolder
            // 
            this.lblConfigFolder.Location = new System.Drawing.Point(10, 13);
            this.lblConfigFolder.Name = "lblConfigFolder";
            this.lblConfigFolder.Size = new System.Drawing.Size(150, 20);
            this.lblConfigFolder.TabIndex = 0;
            this.lblConfigFolder.Text = "Config folder";
            // 
            // txtConfigFolder
            // 
            this.txtConfigFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtConfigFolder.Location = new System.Drawing.Point(166, 10);
            this.txtConfigFolder.ReadOnly = true;
            this.txtConfigFolder.Name = "txtConfigFolder";
            this.txtConfigFolder.Size = new System.Drawing.Size(548, 20);
            this.txtConfigFolder.TabIndex = 1;
            // 
            // btnLookupConfigFolder
            // 
            this.btnLookupConfigFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnLookupConfigFolder.Location = new System.Drawing.Point(720, 8);
            this.btnLookupConfigFolder.UseVisualStyleBackColor = true;
            this.btnLookupConfigFolder.Name = "btnLookupConfigFolder";
            this.btnLookupConfigFolder.Size = new System.Drawing.Size(30, 24);
            this.btnLookupConfigFolder.TabIndex = 2;
            this.btnLookupConfigFolder.Text = "...";
            this.btnLookupConfigFolder.Click += new System.EventHandler(this.btnLookupConfigFolder_Click);
            // 
            // btnNewConfigFile
            // 
            this.btnNewConfigFile.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnNewConfigFile.Location = new System.Drawing.Point(756, 8);
            this.btnNewConfigFile.UseVisualStyleBackColor = true;
            this.btnNewConfigFile.Name = "btnNewConfigFile";
            this.btnNewConfigFile.Size = new System.Drawing.Size(126, 24);
            this.btnNewConfigFile.TabIndex = 3;
            this.btnNewConfigFile.Text = "New file...";
            this.btnNewConfigFile.Click += new System.EventHandler(this.btnNewConfigFile_Click);
            // 
            // lblConfigFiles
            // 
            this.lblConfigFiles.Location = new System.Drawing.Point(10, 43);
            this.lblConfigFiles.Name = "lblConfigFiles";
            this.lblConfigFiles.Size = new System.Drawing.Size(150, 20);
            this.lblConfigFiles.TabIndex = 4;
            this.lblConfigFiles.Text = "Configuration files";
            // 
            // lstConfigFiles
            // 
            this.lstConfigFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.lstConfigFiles.Location = new System.Drawing.Point(10, 66);
            this.lstConfigFiles.FormattingEnabled = true;
            this.lstConfigFiles.IntegralHeight = false;
            this.lstConfigFiles.Name = "lstConfigFiles";
            this.lstConfigFiles.Size = new System.Drawing.Size(260, 498);
            this.lstConfigFiles.TabIndex = 5;
            this.lstConfigFiles.SelectedIndexChanged += new System.EventHandler(this.lstConfigFiles_SelectedIndexChanged);
            // 
            // lblConfigDescription
            // 
            this.lblConfigDescription.Location = new System.Drawing.Point(286, 43);
            this.lblConfigDescription.Name = "lblConfigDescription";
            this.lblConfigDescription.Size = new System.Drawing.Size(100, 20);
            this.lblConfigDescription.TabIndex = 6;
            this.lblConfigDescription.Text = "Description";
            // 
            // txtConfigDescription
            // 
            this.txtConfigDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtConfigDescription.Location = new System.Drawing.Point(392, 40);
            this.txtConfigDescription.Name = "txtConfigDescription";
            this.txtConfigDescription.Size = new System.Drawing.Size(490, 20);
            this.txtConfigDescription.TabIndex = 7;
            this.txtConfigDescription.TextChanged += new System.EventHandler(this.txtConfigDescription_TextChanged);
            // 
            // lblAutoProfilers
            // 
            this.lblAutoProfilers.Location = new System.Drawing.Point(286, 73);
            this.lblAutoProfilers.Name = "lblAutoProfilers";
            this.lblAutoProfilers.Size = new System.Drawing.Size(150, 20);
            this.lblAutoProfilers.TabIndex = 8;
            this.lblAutoProfilers.Text = "Profiles";
            // 
            // lstAutoProfilers
            // 
            this.lstAutoProfilers.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.lstAutoProfilers.Location = new System.Drawing.Point(286, 96);
            this.lstAutoProfilers.FormattingEnabled = true;
            this.lstAutoProfilers.IntegralHeight = false;
            this.lstAutoProfilers.Name = "lstAutoProfilers";
            this.lstAutoProfilers.Size = new System.Drawing.Size(440, 468);
            this.lstAutoProfilers.TabIndex = 9;
            this.lstAutoProfilers.DoubleClick += new System.EventHandler(this.btnEditAutoProfiler_Click);
            // 
            // btnEditAutoProfiler
            // 
            this.btnEditAutoProfiler.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnEditAutoProfiler.Location = new System.Drawing.Point(732, 96);
            this.btnEditAutoProfiler.UseVisualStyleBackColor = true;
            this.btnEditAutoProfiler.Name = "btnEditAutoProfiler";
            this.btnEditAutoProfiler.Size = new System.Drawing.Size(150, 24);
            this.btnEditAutoProfiler.TabIndex = 10;
            this.btnEditAutoProfiler.Text = "Edit profile...";
            this.btnEditAutoProfiler.Click += new System.EventHandler(this.btnEditAutoProfiler_Click);
            // 
            // btnAddAutoProfiler
            // 
            this.btnAddAutoProfiler.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnAddAutoProfiler.Location = new System.Drawing.Point(732, 126);
            this.btnAddAutoProfiler.UseVisualStyleBackColor = true;
            this.btnAddAutoProfiler.Name = "btnAddAutoProfiler";
            this.btnAddAutoProfiler.Size = new System.Drawing.Size(150, 24);
            this.btnAddAutoProfiler.TabIndex = 11;
            this.btnAddAutoProfiler.Text = "Add profile";
            this.btnAddAutoProfiler.Click += new System.EventHandler(this.btnAddAutoProfiler_Click);
            // 
            // btnRemoveAutoProfiler
            // 
            this.btnRemoveAutoProfiler.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnRemoveAutoProfiler.Location = new System.Drawing.Point(732, 156);
            this.btnRemoveAutoProfiler.UseVisualStyleBackColor = true;
            this.btnRemoveAutoProfiler.Name = "btnRemoveAutoProfiler";
            this.btnRemoveAutoProfiler.Size = new System.Drawing.Size(150, 24);
            this.btnRemoveAutoProfiler.TabIndex = 12;
            this.btnRemoveAutoProfiler.Text = "Remove profile";
            this.btnRemoveAutoProfiler.Click += new System.EventHandler(this.btnRemoveAutoProfiler_Click);
            // 
            // btnSaveConfigFile
            // 
            this.btnSaveConfigFile.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnSaveConfigFile.Location = new System.Drawing.Point(732, 196);
            this.btnSaveConfigFile.UseVisualStyleBackColor = true;
            this.btnSaveConfigFile.Name = "btnSaveConfigFile";
            this.btnSaveConfigFile.Size = new System.Drawing.Size(150, 24);
            this.btnSaveConfigFile.TabIndex = 13;
            this.btnSaveConfigFile.Text = "Save";
            this.btnSaveConfigFile.Click += new System.EventHandler(this.btnSaveConfigFile_Click);
            // 
            // lblRegex
            // 
            this.lblRegex.Location = new System.Drawing.Point(10, 13);
            this.lblRegex.Name = "lblRegex";
            this.lblRegex.Size = new System.Drawing.Size(150, 20);
            this.lblRegex.TabIndex = 0;
            this.lblRegex.Text = "Regular expression";
            // 
            // txtRegex
            // 
            this.txtRegex.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtRegex.Location = new System.Drawing.Point(166, 10);
            this.txtRegex.Name = "txtRegex";
            this.txtRegex.Size = new System.Drawing.Size(716, 20);
            this.txtRegex.TabIndex = 1;
            // 
            // lblRegexTestValue
            // 
            this.lblRegexTestValue.Location = new System.Drawing.Point(10, 43);
            this.lblRegexTestValue.Name = "lblRegexTestValue";
            this.lblRegexTestValue.Size = new System.Drawing.Size(150, 20);
            this.lblRegexTestValue.TabIndex = 2;
            this.lblRegexTestValue.Text = "Test value (e.g. a file name)";
            // 
            // txtRegexTestValue
            // 
            this.txtRegexTestValue.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtRegexTestValue.Location = new System.Drawing.Point(166, 40);
            this.txtRegexTestValue.Multiline = true;
            this.txtRegexTestValue.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtRegexTestValue.WordWrap = false;
            this.txtRegexTestValue.Name = "txtRegexTestValue";
            this.txtRegexTestValue.Size = new System.Drawing.Size(716, 80);
            this.txtRegexTestValue.TabIndex = 3;
            // 
            // btnTestRegex
            // 
            this.btnTestRegex.Location = new System.Drawing.Point(166, 128);
            this.btnTestRegex.UseVisualStyleBackColor = true;
            this.btnTestRegex.Name = "btnTestRegex";
            this.btnTestRegex.Size = new System.Drawing.Size(150, 24);
            this.btnTestRegex.TabIndex = 4;
            this.btnTestRegex.Text = "Test";
            this.btnTestRegex.Click += new System.EventHandler(this.btnTestRegex_Click);
            // 
            // txtRegexResult
            // 
            this.txtRegexResult.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtRegexResult.Location = new System.Drawing.Point(166, 160);
            this.txtRegexResult.ReadOnly = true;
            this.txtRegexResult.Multiline = true;
            this.txtRegexResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtRegexResult.WordWrap = false;
            this.txtRegexResult.Name = "txtRegexResult";
            this.txtRegexResult.Size = new System.Drawing.Size(716, 400);
            this.txtRegexResult.TabIndex = 5;
            // 
            // lblExpressionEngine
            // 
            this.lblExpressionEngine.Location = new System.Drawing.Point(10, 13);
            this.lblExpressionEngine.Name = "lblExpressionEngine";
            this.lblExpressionEngine.Size = new System.Drawing.Size(150, 20);
            this.lblExpressionEngine.TabIndex = 0;
            this.lblExpressionEngine.Text = "Expression evaluator";
            // 
            // cboExpressionEngine
            // 
            this.cboExpressionEngine.Location = new System.Drawing.Point(166, 10);
            this.cboExpressionEngine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboExpressionEngine.FormattingEnabled = true;
            this.cboExpressionEngine.Name = "cboExpressionEngine";
            this.cboExpressionEngine.Size = new System.Drawing.Size(250, 21);
            this.cboExpressionEngine.TabIndex = 1;
            // 
            // lblExpressionReturnType
            // 
            this.lblExpressionReturnType.Location = new System.Drawing.Point(10, 43);
            this.lblExpressionReturnType.Name = "lblExpressionReturnType";
            this.lblExpressionReturnType.Size = new System.Drawing.Size(150, 20);
            this.lblExpressionReturnType.TabIndex = 2;
            this.lblExpressionReturnType.Text = "Result type";
            // 
            // cboExpressionReturnType
            // 
            this.cboExpressionReturnType.Location = new System.Drawing.Point(166, 40);
            this.cboExpressionReturnType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboExpressionReturnType.FormattingEnabled = true;
            this.cboExpressionReturnType.Name = "cboExpressionReturnType";
            this.cboExpressionReturnType.Size = new System.Drawing.Size(250, 21);
            this.cboExpressionReturnType.TabIndex = 3;
            // 
            // lblExpressionEvaluation
            // 
            this.lblExpressionEvaluation.Location = new System.Drawing.Point(10, 73);
            this.lblExpressionEvaluation.Name = "lblExpressionEvaluation";
            this.lblExpressionEvaluation.Size = new System.Drawing.Size(150, 20);
            this.lblExpressionEvaluation.TabIndex = 4;
            this.lblExpressionEvaluation.Text = "Expression";
            // 
            // txtExpressionEvaluation
            // 
            this.txtExpressionEvaluation.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtExpressionEvaluation.Location = new System.Drawing.Point(166, 70);
            this.txtExpressionEvaluation.Multiline = true;
            this.txtExpressionEvaluation.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtExpressionEvaluation.WordWrap = false;
            this.txtExpressionEvaluation.Name = "txtExpressionEvaluation";
            this.txtExpressionEvaluation.Size = new System.Drawing.Size(716, 100);
            this.txtExpressionEvaluation.TabIndex = 5;
            // 
            // lblExpressionValues
            // 
            this.lblExpressionValues.Location = new System.Drawing.Point(10, 181);
            this.lblExpressionValues.Name = "lblExpressionValues";
            this.lblExpressionValues.Size = new System.Drawing.Size(150, 20);
            this.lblExpressionValues.TabIndex = 6;
            this.lblExpressionValues.Text = "Field values (FIELD=value)";
            // 
            // txtExpressionValues
            // 
            this.txtExpressionValues.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtExpressionValues.Location = new System.Drawing.Point(166, 178);
            this.txtExpressionValues.Multiline = true;
            this.txtExpressionValues.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtExpressionValues.WordWrap = false;
            this.txtExpressionValues.Name = "txtExpressionValues";
            this.txtExpressionValues.Size = new System.Drawing.Size(716, 150);
            this.txtExpressionValues.TabIndex = 7;
            // 
            // btnEvaluateExpression
            // 
            this.btnEvaluateExpression.Location = new System.Drawing.Point(166, 336);
            this.btnEvaluateExpression.UseVisualStyleBackColor = true;
            this.btnEvaluateExpression.Name = "btnEvaluateExpression";
            this.btnEvaluateExpression.Size = new System.Drawing.Size(150, 24);
            this.btnEvaluateExpression.TabIndex = 8;
            this.btnEvaluateExpression.Text = "Evaluate";
            this.btnEvaluateExpression.Click += new System.EventHandler(this.btnEvaluateExpression_Click);
            // 
            // lblExpressionResult
            // 
            this.lblExpressionResult.Location = new System.Drawing.Point(10, 371);
            this.lblExpressionResult.Name = "lblExpressionResult";
            this.lblExpressionResult.Size = new System.Drawing.Size(150, 20);
            this.lblExpressionResult.TabIndex = 9;
            this.lblExpressionResult.Text = "Result";
            // 
            // txtExpressionResult
            // 
            this.txtExpressionResult.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtExpressionResult.Location = new System.Drawing.Point(166, 368);
            this.txtExpressionResult.ReadOnly = true;
            this.txtExpressionResult.Multiline = true;
            this.txtExpressionResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtExpressionResult.WordWrap = false;
            this.txtExpressionResult.Name = "txtExpressionResult";
            this.txtExpressionResult.Size = new System.Drawing.Size(716, 190);
            this.txtExpressionResult.TabIndex = 10;
            // 
            // lblOdbcTemplates
            // 
            this.lblOdbcTemplates.Location = new System.Drawing.Point(10, 13);
            this.lblOdbcTemplates.Name = "lblOdbcTemplates";
            this.lblOdbcTemplates.Size = new System.Drawing.Size(150, 20);
            this.lblOdbcTemplates.TabIndex = 0;
            this.lblOdbcTemplates.Text = "Templates";
            // 
            // cboOdbcTemplates
            // 
            this.cboOdbcTemplates.Location = new System.Drawing.Point(166, 10);
            this.cboOdbcTemplates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOdbcTemplates.FormattingEnabled = true;
            this.cboOdbcTemplates.Name = "cboOdbcTemplates";
            this.cboOdbcTemplates.Size = new System.Drawing.Size(250, 21);
            this.cboOdbcTemplates.TabIndex = 1;
            this.cboOdbcTemplates.SelectedIndexChanged += new System.EventHandler(this.cboOdbcTemplates_SelectedIndexChanged);
            // 
            // lblOdbcConnectionString
            // 
            this.lblOdbcConnectionString.Location = new System.Drawing.Point(10, 43);
            this.lblOdbcConnectionString.Name = "lblOdbcConnectionString";
            this.lblOdbcConnectionString.Size = new System.Drawing.Size(150, 20);
            this.lblOdbcConnectionString.TabIndex = 2;
            this.lblOdbcConnectionString.Text = "Connection string";
            // 
            // txtOdbcConnectionString
            // 
            this.txtOdbcConnectionString.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtOdbcConnectionString.Location = new System.Drawing.Point(166, 40);
            this.txtOdbcConnectionString.Name = "txtOdbcConnectionString";
            this.txtOdbcConnectionString.Size = new System.Drawing.Size(716, 20);
            this.txtOdbcConnectionString.TabIndex = 3;
            // 
            // lblDataFetchStatement
            // 
            this.lblDataFetchStatement.Location = new System.Drawing.Point(10, 73);
            this.lblDataFetchStatement.Name = "lblDataFetchStatement";
            this.lblDataFetchStatement.Size = new System.Drawing.Size(150, 20);
            this.lblDataFetchStatement.TabIndex = 4;
            this.lblDataFetchStatement.Text = "SELECT statement";
            // 
            // txtDataFetchStatement
            // 
            this.txtDataFetchStatement.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtDataFetchStatement.Location = new System.Drawing.Point(166, 70);
            this.txtDataFetchStatement.Name = "txtDataFetchStatement";
            this.txtDataFetchStatement.Size = new System.Drawing.Size(716, 80);
            this.txtDataFetchStatement.TabIndex = 5;
            // 
            // lblDataUpdateStatement
            // 
            this.lblDataUpdateStatement.Location = new System.Drawing.Point(10, 161);
            this.lblDataUpdateStatement.Name = "lblDataUpdateStatement";
            this.lblDataUpdateStatement.Size = new System.Drawing.Size(150, 20);
            this.lblDataUpdateStatement.TabIndex = 6;
            this.lblDataUpdateStatement.Text = "UPDATE statement";
            // 
            // txtDataUpdateStatement
            // 
            this.txtDataUpdateStatement.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtDataUpdateStatement.Location = new System.Drawing.Point(166, 158);
            this.txtDataUpdateStatement.Name = "txtDataUpdateStatement";
            this.txtDataUpdateStatement.Size = new System.Drawing.Size(716, 80);
            this.txtDataUpdateStatement.TabIndex = 7;
            // 
            // btnOdbcRunSelect
            // 
            this.btnOdbcRunSelect.Location = new System.Drawing.Point(166, 246);
            this.btnOdbcRunSelect.UseVisualStyleBackColor = true;
            this.btnOdbcRunSelect.Name = "btnOdbcRunSelect";
            this.btnOdbcRunSelect.Size = new System.Drawing.Size(150, 24);
            this.btnOdbcRunSelect.TabIndex = 8;
            this.btnOdbcRunSelect.Text = "Run SELECT";
            this.btnOdbcRunSelect.Click += new System.EventHandler(this.btnOdbcRunSelect_Click);
            // 
            // btnOdbcRunUpdate
            // 
            this.btnOdbcRunUpdate.Location = new System.Drawing.Point(322, 246);
            this.btnOdbcRunUpdate.UseVisualStyleBackColor = true;
            this.btnOdbcRunUpdate.Name = "btnOdbcRunUpdate";
            this.btnOdbcRunUpdate.Size = new System.Drawing.Size(150, 24);
            this.btnOdbcRunUpdate.TabIndex = 9;
            this.btnOdbcRunUpdate.Text = "Run UPDATE";
            this.btnOdbcRunUpdate.Click += new System.EventHandler(this.btnOdbcRunUpdate_Click);
            // 
            // txtOdbcResult
            // 
            this.txtOdbcResult.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtOdbcResult.Location = new System.Drawing.Point(478, 248);
            this.txtOdbcResult.ReadOnly = true;
            this.txtOdbcResult.Name = "txtOdbcResult";
            this.txtOdbcResult.Size = new System.Drawing.Size(404, 20);
            this.txtOdbcResult.TabIndex = 10;
            // 
            // dgvOdbcResult
            // 
            this.dgvOdbcResult.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.dgvOdbcResult.Location = new System.Drawing.Point(10, 278);
            this.dgvOdbcResult.AllowUserToAddRows = false;
            this.dgvOdbcResult.ReadOnly = true;
            this.dgvOdbcResult.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvOdbcResult.Name = "dgvOdbcResult";
            this.dgvOdbcResult.Size = new System.Drawing.Size(872, 286);
            this.dgvOdbcResult.TabIndex = 11;
            // 
            // pnlMailTest
            // 
            this.pnlMailTest.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.pnlMailTest.Location = new System.Drawing.Point(10, 10);
            this.pnlMailTest.AutoScroll = true;
            this.pnlMailTest.Name = "pnlMailTest";
            this.pnlMailTest.Size = new System.Drawing.Size(872, 440);
            this.pnlMailTest.TabIndex = 0;
            // 
            // btnRunMailTest
            // 
            this.btnRunMailTest.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.btnRunMailTest.Location = new System.Drawing.Point(10, 458);
            this.btnRunMailTest.UseVisualStyleBackColor = true;
            this.btnRunMailTest.Name = "btnRunMailTest";
            this.btnRunMailTest.Size = new System.Drawing.Size(150, 24);
            this.btnRunMailTest.TabIndex = 1;
            this.btnRunMailTest.Text = "Test connection";
            this.btnRunMailTest.Click += new System.EventHandler(this.btnRunMailTest_Click);
            // 
            // txtMailTestResult
            // 
            this.txtMailTestResult.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtMailTestResult.Location = new System.Drawing.Point(10, 488);
            this.txtMailTestResult.ReadOnly = true;
            this.txtMailTestResult.Multiline = true;
            this.txtMailTestResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtMailTestResult.WordWrap = false;
            this.txtMailTestResult.Name = "txtMailTestResult";
            this.txtMailTestResult.Size = new System.Drawing.Size(872, 76);
            this.txtMailTestResult.TabIndex = 2;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AutoProfiler Configurator";
            this.Controls.Add(this.tabMain);
            this.Name = "frmMain";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dgvOdbcResult)).EndInit();
            this.tabMain.ResumeLayout(false);
            this.tabConfigurations.ResumeLayout(false);
            this.tabConfigurations.PerformLayout();
            this.tabRegexTester.ResumeLayout(false);
            this.tabRegexTester.PerformLayout();
            this.tabExpressionCheck.ResumeLayout(false);
            this.tabExpressionCheck.PerformLayout();
            this.tabOdbcTester.ResumeLayout(false);
            this.tabOdbcTester.PerformLayout();
            this.tabMailTest.ResumeLayout(false);
            this.tabMailTest.PerformLayout();
            this.pnlMailTest.ResumeLayout(false);
            this.pnlMailTest.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabConfigurations;
        private System.Windows.Forms.TabPage tabRegexTester;
        internal System.Windows.Forms.TabPage tabExpressionCheck;
        internal System.Windows.Forms.TabPage tabOdbcTester;
        private System.Windows.Forms.TabPage tabMailTest;
        private System.Windows.Forms.Label lblConfigFolder;
        private System.Windows.Forms.TextBox txtConfigFolder;
        private System.Windows.Forms.Button btnLookupConfigFolder;
        private System.Windows.Forms.Button btnNewConfigFile;
        private System.Windows.Forms.Label lblConfigFiles;
        private System.Windows.Forms.ListBox lstConfigFiles;
        private System.Windows.Forms.Label lblConfigDescription;
        private System.Windows.Forms.TextBox txtConfigDescription;
        private System.Windows.Forms.Label lblAutoProfilers;
        private System.Windows.Forms.ListBox lstAutoProfilers;
        private System.Windows.Forms.Button btnEditAutoProfiler;
        private System.Windows.Forms.Button btnAddAutoProfiler;
        private System.Windows.Forms.Button btnRemoveAutoProfiler;
        private System.Windows.Forms.Button btnSaveConfigFile;
        private System.Windows.Forms.Label lblRegex;
        internal System.Windows.Forms.TextBox txtRegex;
        private System.Windows.Forms.Label lblRegexTestValue;
        private System.Windows.Forms.TextBox txtRegexTestValue;
        private System.Windows.Forms.Button btnTestRegex;
        private System.Windows.Forms.TextBox txtRegexResult;
        private System.Windows.Forms.Label lblExpressionEngine;
        private System.Windows.Forms.ComboBox cboExpressionEngine;
        private System.Windows.Forms.Label lblExpressionReturnType;
        private System.Windows.Forms.ComboBox cboExpressionReturnType;
        private System.Windows.Forms.Label lblExpressionEvaluation;
        internal System.Windows.Forms.TextBox txtExpressionEvaluation;
        private System.Windows.Forms.Label lblExpressionValues;
        private System.Windows.Forms.TextBox txtExpressionValues;
        private System.Windows.Forms.Button btnEvaluateExpression;
        private System.Windows.Forms.Label lblExpressionResult;
        private System.Windows.Forms.TextBox txtExpressionResult;
        private System.Windows.Forms.Label lblOdbcTemplates;
        private System.Windows.Forms.ComboBox cboOdbcTemplates;
        private System.Windows.Forms.Label lblOdbcConnectionString;
        internal System.Windows.Forms.TextBox txtOdbcConnectionString;
        private System.Windows.Forms.Label lblDataFetchStatement;
        internal ICSharpCode.TextEditor.TextEditorControl txtDataFetchStatement;
        private System.Windows.Forms.Label lblDataUpdateStatement;
        internal ICSharpCode.TextEditor.TextEditorControl txtDataUpdateStatement;
        private System.Windows.Forms.Button btnOdbcRunSelect;
        private System.Windows.Forms.Button btnOdbcRunUpdate;
        private System.Windows.Forms.TextBox txtOdbcResult;
        private System.Windows.Forms.DataGridView dgvOdbcResult;
        private System.Windows.Forms.Panel pnlMailTest;
        private System.Windows.Forms.Button btnRunMailTest;
        private System.Windows.Forms.TextBox txtMailTestResult;
    }
}
