namespace dratelor.zenralia.Admin
{
    partial class frmMain
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn1 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewComboBoxColumn gridViewComboBoxColumn1 = new Telerik.WinControls.UI.GridViewComboBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn2 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn3 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn4 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewCheckBoxColumn gridViewCheckBoxColumn1 = new Telerik.WinControls.UI.GridViewCheckBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn5 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            Telerik.WinControls.UI.GridViewTextBoxColumn gridViewTextBoxColumn6 = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabDocPaths = new System.Windows.Forms.TabPage();
            this.grpConfigPathSettings = new System.Windows.Forms.GroupBox();
            this.btnActivateFirstLevel = new System.Windows.Forms.Button();
            this.btnAddRow = new System.Windows.Forms.Button();
            this.btnDeactivateAll = new System.Windows.Forms.Button();
            this.btnActivateAll = new System.Windows.Forms.Button();
            this.radCustomMappings = new System.Windows.Forms.RadioButton();
            this.radDefaultMappings = new System.Windows.Forms.RadioButton();
            this.grpConfigBase = new System.Windows.Forms.GroupBox();
            this.chkGlobalImportUser = new System.Windows.Forms.CheckBox();
            this.txtZenraliaSystemId = new System.Windows.Forms.TextBox();
            this.lblZenraliaSystemId = new System.Windows.Forms.Label();
            this.txtDrateLorSystemId = new System.Windows.Forms.TextBox();
            this.lblDrateLorSystemId = new System.Windows.Forms.Label();
            this.txtSystemName = new System.Windows.Forms.TextBox();
            this.lblSystemName = new System.Windows.Forms.Label();
            this.btnLookupTransferPath = new System.Windows.Forms.Button();
            this.txtTransferPath = new System.Windows.Forms.TextBox();
            this.lblTransferPath = new System.Windows.Forms.Label();
            this.tsConfigs = new System.Windows.Forms.ToolStrip();
            this.tsAddNewConfig = new System.Windows.Forms.ToolStripButton();
            this.cboConfigs = new System.Windows.Forms.ToolStripComboBox();
            this.tsRemoveConfig = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsToolCommands = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnAllePatientenOhneStruktur = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAllePatientenMitStruktur = new System.Windows.Forms.ToolStripMenuItem();
            this.btnOldSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.dgvMain = new Telerik.WinControls.UI.RadGridView();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkCKDeactivatePostbuch = new System.Windows.Forms.CheckBox();
            this.txtCkDbInstitutionPassword = new System.Windows.Forms.TextBox();
            this.lblCkDbInstitutionPassword = new System.Windows.Forms.Label();
            this.txtInfoCk = new System.Windows.Forms.RichTextBox();
            this.txtCkDbName = new System.Windows.Forms.TextBox();
            this.lblCkDbName = new System.Windows.Forms.Label();
            this.txtCkDbInstance = new System.Windows.Forms.TextBox();
            this.lblCkDbInstance = new System.Windows.Forms.Label();
            this.grpSolrifenSettings = new System.Windows.Forms.GroupBox();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.lblServer = new System.Windows.Forms.Label();
            this.errMain = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.chkGlobalBarcodeImport = new System.Windows.Forms.CheckBox();
            this.tabMain.SuspendLayout();
            this.tabDocPaths.SuspendLayout();
            this.grpConfigPathSettings.SuspendLayout();
            this.grpConfigBase.SuspendLayout();
            this.tsConfigs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain.MasterTemplate)).BeginInit();
            this.tabSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.grpSolrifenSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errMain)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(510, 572);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(128, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tabDocPaths);
            this.tabMain.Controls.Add(this.tabSettings);
            this.tabMain.Location = new System.Drawing.Point(21, 12);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(760, 542);
            this.tabMain.TabIndex = 3;
            // 
            // tabDocPaths
            // 
            this.tabDocPaths.Controls.Add(this.grpConfigPathSettings);
            this.tabDocPaths.Controls.Add(this.grpConfigBase);
            this.tabDocPaths.Controls.Add(this.tsConfigs);
            this.tabDocPaths.Controls.Add(this.dgvMain);
            this.tabDocPaths.Location = new System.Drawing.Point(4, 22);
            this.tabDocPaths.Name = "tabDocPaths";
            this.tabDocPaths.Padding = new System.Windows.Forms.Padding(3);
            this.tabDocPaths.Size = new System.Drawing.Size(752, 516);
            this.tabDocPaths.TabIndex = 0;
            this.tabDocPaths.Text = "Dokumentpfade";
            this.tabDocPaths.UseVisualStyleBackColor = true;
            // 
            // grpConfigPathSettings
            // 
            this.grpConfigPathSettings.Controls.Add(this.btnActivateFirstLevel);
            this.grpConfigPathSettings.Controls.Add(this.btnAddRow);
            this.grpConfigPathSettings.Controls.Add(this.btnDeactivateAll);
            this.grpConfigPathSettings.Controls.Add(this.btnActivateAll);
            this.grpConfigPathSettings.Controls.Add(this.radCustomMappings);
            this.grpConfigPathSettings.Controls.Add(this.radDefaultMappings);
            this.grpConfigPathSettings.Location = new System.Drawing.Point(9, 105);
            this.grpConfigPathSettings.Name = "grpConfigPathSettings";
            this.grpConfigPathSettings.Size = new System.Drawing.Size(716, 40);
            this.grpConfigPathSettings.TabIndex = 10;
            this.grpConfigPathSettings.TabStop = false;
            this.grpConfigPathSettings.Text = "Pfadeinstellungen";
            // 
            // btnActivateFirstLevel
            // 
            this.btnActivateFirstLevel.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnActivateFirstLevel.Location = new System.Drawing.Point(555, 12);
            this.btnActivateFirstLevel.Name = "btnActivateFirstLevel";
            this.btnActivateFirstLevel.Size = new System.Drawing.Size(95, 23);
            this.btnActivateFirstLevel.TabIndex = 10;
            this.btnActivateFirstLevel.Text = "Nur 1. Ebene";
            this.btnActivateFirstLevel.UseVisualStyleBackColor = true;
            this.btnActivateFirstLevel.Click += new System.EventHandler(this.btnActivateFirstLevel_Click);
            // 
            // btnAddRow
            // 
            this.btnAddRow.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnAddRow.Image = ((System.Drawing.Image)(resources.GetObject("btnAddRow.Image")));
            this.btnAddRow.Location = new System.Drawing.Point(656, 12);
            this.btnAddRow.Name = "btnAddRow";
            this.btnAddRow.Size = new System.Drawing.Size(46, 23);
            this.btnAddRow.TabIndex = 11;
            this.btnAddRow.UseVisualStyleBackColor = true;
            this.btnAddRow.Click += new System.EventHandler(this.btnAddRow_Click);
            // 
            // btnDeactivateAll
            // 
            this.btnDeactivateAll.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnDeactivateAll.Location = new System.Drawing.Point(457, 12);
            this.btnDeactivateAll.Name = "btnDeactivateAll";
            this.btnDeactivateAll.Size = new System.Drawing.Size(95, 23);
            this.btnDeactivateAll.TabIndex = 9;
            this.btnDeactivateAll.Text = "Alle deaktivieren";
            this.btnDeactivateAll.UseVisualStyleBackColor = true;
            this.btnDeactivateAll.Click += new System.EventHandler(this.btnDeactivateAll_Click);
            // 
            // btnActivateAll
            // 
            this.btnActivateAll.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnActivateAll.Location = new System.Drawing.Point(358, 12);
            this.btnActivateAll.Name = "btnActivateAll";
            this.btnActivateAll.Size = new System.Drawing.Size(95, 23);
            this.btnActivateAll.TabIndex = 8;
            this.btnActivateAll.Text = "Alle aktivieren";
            this.btnActivateAll.UseVisualStyleBackColor = true;
            this.btnActivateAll.Click += new System.EventHandler(this.btnActivateAll_Click);
            // 
            // radCustomMappings
            // 
            this.radCustomMappings.AutoSize = true;
            this.radCustomMappings.Location = new System.Drawing.Point(163, 15);
            this.radCustomMappings.Name = "radCustomMappings";
            this.radCustomMappings.Size = new System.Drawing.Size(189, 17);
            this.radCustomMappings.TabIndex = 7;
            this.radCustomMappings.Text = "Benutzerdefinierte Dokumentpfade";
            this.radCustomMappings.UseVisualStyleBackColor = true;
            this.radCustomMappings.CheckedChanged += new System.EventHandler(this.radCustomMappings_CheckedChanged);
            // 
            // radDefaultMappings
            // 
            this.radDefaultMappings.AutoSize = true;
            this.radDefaultMappings.Checked = true;
            this.radDefaultMappings.Location = new System.Drawing.Point(14, 15);
            this.radDefaultMappings.Name = "radDefaultMappings";
            this.radDefaultMappings.Size = new System.Drawing.Size(147, 17);
            this.radDefaultMappings.TabIndex = 6;
            this.radDefaultMappings.TabStop = true;
            this.radDefaultMappings.Text = "Standard-Dokumentpfade";
            this.radDefaultMappings.UseVisualStyleBackColor = true;
            this.radDefaultMappings.CheckedChanged += new System.EventHandler(this.radDefaultMappings_CheckedChanged);
            // 
            // grpConfigBase
            // 
            this.grpConfigBase.Controls.Add(this.chkGlobalImportUser);
            this.grpConfigBase.Controls.Add(this.txtZenraliaSystemId);
            this.grpConfigBase.Controls.Add(this.lblZenraliaSystemId);
            this.grpConfigBase.Controls.Add(this.txtDrateLorSystemId);
            this.grpConfigBase.Controls.Add(this.lblDrateLorSystemId);
            this.grpConfigBase.Controls.Add(this.txtSystemName);
            this.grpConfigBase.Controls.Add(this.lblSystemName);
            this.grpConfigBase.Controls.Add(this.btnLookupTransferPath);
            this.grpConfigBase.Controls.Add(this.txtTransferPath);
            this.grpConfigBase.Controls.Add(this.lblTransferPath);
            this.grpConfigBase.Location = new System.Drawing.Point(9, 31);
            this.grpConfigBase.Name = "grpConfigBase";
            this.grpConfigBase.Size = new System.Drawing.Size(716, 72);
            this.grpConfigBase.TabIndex = 9;
            this.grpConfigBase.TabStop = false;
            this.grpConfigBase.Text = "Basiseinstellungen";
            // 
            // chkGlobalImportUser
            // 
            this.chkGlobalImportUser.AutoSize = true;
            this.chkGlobalImportUser.Location = new System.Drawing.Point(580, 18);
            this.chkGlobalImportUser.Name = "chkGlobalImportUser";
            this.chkGlobalImportUser.Size = new System.Drawing.Size(130, 17);
            this.chkGlobalImportUser.TabIndex = 16;
            this.chkGlobalImportUser.Text = "Technischer Mandant";
            this.chkGlobalImportUser.UseVisualStyleBackColor = true;
            // 
            // txtZenraliaSystemId
            // 
            this.txtZenraliaSystemId.Location = new System.Drawing.Point(284, 16);
            this.txtZenraliaSystemId.MaxLength = 1;
            this.txtZenraliaSystemId.Name = "txtZenraliaSystemId";
            this.txtZenraliaSystemId.Size = new System.Drawing.Size(29, 20);
            this.txtZenraliaSystemId.TabIndex = 14;
            this.txtZenraliaSystemId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtZenraliaSystemId_KeyPress);
            // 
            // lblZenraliaSystemId
            // 
            this.lblZenraliaSystemId.AutoSize = true;
            this.lblZenraliaSystemId.Location = new System.Drawing.Point(176, 19);
            this.lblZenraliaSystemId.Name = "lblZenraliaSystemId";
            this.lblZenraliaSystemId.Size = new System.Drawing.Size(102, 13);
            this.lblZenraliaSystemId.TabIndex = 15;
            this.lblZenraliaSystemId.Text = "zenralia Mandanten-ID";
            // 
            // txtDrateLorSystemId
            // 
            this.txtDrateLorSystemId.Location = new System.Drawing.Point(132, 16);
            this.txtDrateLorSystemId.MaxLength = 1;
            this.txtDrateLorSystemId.Name = "txtDrateLorSystemId";
            this.txtDrateLorSystemId.Size = new System.Drawing.Size(29, 20);
            this.txtDrateLorSystemId.TabIndex = 2;
            this.txtDrateLorSystemId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDratelorSystemId_KeyPress);
            // 
            // lblDrateLorSystemId
            // 
            this.lblDrateLorSystemId.AutoSize = true;
            this.lblDrateLorSystemId.Location = new System.Drawing.Point(11, 19);
            this.lblDrateLorSystemId.Name = "lblDrateLorSystemId";
            this.lblDrateLorSystemId.Size = new System.Drawing.Size(115, 13);
            this.lblDrateLorSystemId.TabIndex = 13;
            this.lblDrateLorSystemId.Text = "dratelor Mandanten-ID";
            // 
            // txtSystemName
            // 
            this.txtSystemName.Location = new System.Drawing.Point(358, 16);
            this.txtSystemName.Name = "txtSystemName";
            this.txtSystemName.Size = new System.Drawing.Size(209, 20);
            this.txtSystemName.TabIndex = 3;
            // 
            // lblSystemName
            // 
            this.lblSystemName.AutoSize = true;
            this.lblSystemName.Location = new System.Drawing.Point(319, 19);
            this.lblSystemName.Name = "lblSystemName";
            this.lblSystemName.Size = new System.Drawing.Size(35, 13);
            this.lblSystemName.TabIndex = 11;
            this.lblSystemName.Text = "Name";
            // 
            // btnLookupTransferPath
            // 
            this.btnLookupTransferPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLookupTransferPath.Location = new System.Drawing.Point(682, 42);
            this.btnLookupTransferPath.Name = "btnLookupTransferPath";
            this.btnLookupTransferPath.Size = new System.Drawing.Size(20, 20);
            this.btnLookupTransferPath.TabIndex = 5;
            this.btnLookupTransferPath.Text = "...";
            this.btnLookupTransferPath.UseVisualStyleBackColor = true;
            this.btnLookupTransferPath.Click += new System.EventHandler(this.btnLookupTransferPath_Click);
            // 
            // txtTransferPath
            // 
            this.txtTransferPath.Location = new System.Drawing.Point(132, 42);
            this.txtTransferPath.Name = "txtTransferPath";
            this.txtTransferPath.Size = new System.Drawing.Size(544, 20);
            this.txtTransferPath.TabIndex = 4;
            // 
            // lblTransferPath
            // 
            this.lblTransferPath.AutoSize = true;
            this.lblTransferPath.Location = new System.Drawing.Point(9, 44);
            this.lblTransferPath.Name = "lblTransferPath";
            this.lblTransferPath.Size = new System.Drawing.Size(107, 13);
            this.lblTransferPath.TabIndex = 8;
            this.lblTransferPath.Text = "Transferordner (Pfad)";
            // 
            // tsConfigs
            // 
            this.tsConfigs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsAddNewConfig,
            this.cboConfigs,
            this.tsRemoveConfig,
            this.toolStripSeparator1,
            this.tsToolCommands});
            this.tsConfigs.Location = new System.Drawing.Point(3, 3);
            this.tsConfigs.Name = "tsConfigs";
            this.tsConfigs.Size = new System.Drawing.Size(746, 25);
            this.tsConfigs.TabIndex = 8;
            // 
            // tsAddNewConfig
            // 
            this.tsAddNewConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsAddNewConfig.Image")));
            this.tsAddNewConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsAddNewConfig.Name = "tsAddNewConfig";
            this.tsAddNewConfig.Size = new System.Drawing.Size(89, 22);
            this.tsAddNewConfig.Text = "Hinzufügen";
            this.tsAddNewConfig.Click += new System.EventHandler(this.tsAddNewConfig_Click);
            // 
            // cboConfigs
            // 
            this.cboConfigs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConfigs.DropDownWidth = 500;
            this.cboConfigs.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cboConfigs.Name = "cboConfigs";
            this.cboConfigs.Size = new System.Drawing.Size(350, 25);
            this.cboConfigs.SelectedIndexChanged += new System.EventHandler(this.cboConfigs_SelectedIndexChanged);
            // 
            // tsRemoveConfig
            // 
            this.tsRemoveConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsRemoveConfig.Image")));
            this.tsRemoveConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsRemoveConfig.Name = "tsRemoveConfig";
            this.tsRemoveConfig.Size = new System.Drawing.Size(78, 22);
            this.tsRemoveConfig.Text = "Entfernen";
            this.tsRemoveConfig.ToolTipText = "Datenlookup entfernen";
            this.tsRemoveConfig.Click += new System.EventHandler(this.tsRemoveConfig_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsToolCommands
            // 
            this.tsToolCommands.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsToolCommands.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAllePatientenOhneStruktur,
            this.btnAllePatientenMitStruktur,
            this.btnOldSettings});
            this.tsToolCommands.Image = ((System.Drawing.Image)(resources.GetObject("tsToolCommands.Image")));
            this.tsToolCommands.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsToolCommands.Name = "tsToolCommands";
            this.tsToolCommands.Size = new System.Drawing.Size(29, 22);
            this.tsToolCommands.Text = "toolStripDropDownButton1";
            this.tsToolCommands.ToolTipText = "Erweiterte Optionen";
            // 
            // btnAllePatientenOhneStruktur
            // 
            this.btnAllePatientenOhneStruktur.Name = "btnAllePatientenOhneStruktur";
            this.btnAllePatientenOhneStruktur.Size = new System.Drawing.Size(505, 22);
            this.btnAllePatientenOhneStruktur.Text = "Alle Patienten übernehmen (ohne Ordnerstrukturen)";
            this.btnAllePatientenOhneStruktur.Click += new System.EventHandler(this.btnAllePatientenOhneStruktur_Click);
            // 
            // btnAllePatientenMitStruktur
            // 
            this.btnAllePatientenMitStruktur.Name = "btnAllePatientenMitStruktur";
            this.btnAllePatientenMitStruktur.Size = new System.Drawing.Size(505, 22);
            this.btnAllePatientenMitStruktur.Text = "Alle Patienten übernehmen (mit Ordnerstrukturen / Achtung: sehr lange Laufzeit!)";
            this.btnAllePatientenMitStruktur.Click += new System.EventHandler(this.btnAllePatientenMitStruktur_Click);
            // 
            // btnOldSettings
            // 
            this.btnOldSettings.Name = "btnOldSettings";
            this.btnOldSettings.Size = new System.Drawing.Size(505, 22);
            this.btnOldSettings.Text = "Alte settings.xml für diesen Mandanten übernehmen";
            this.btnOldSettings.Click += new System.EventHandler(this.btnOldSettings_Click);
            // 
            // dgvMain
            // 
            this.dgvMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvMain.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dgvMain.EnterKeyMode = Telerik.WinControls.UI.RadGridViewEnterKeyMode.EnterMovesToNextCell;
            this.dgvMain.Location = new System.Drawing.Point(10, 145);
            // 
            // 
            // 
            this.dgvMain.MasterTemplate.AddNewRowPosition = Telerik.WinControls.UI.SystemRowPosition.Bottom;
            this.dgvMain.MasterTemplate.AllowAddNewRow = false;
            this.dgvMain.MasterTemplate.AllowColumnReorder = false;
            this.dgvMain.MasterTemplate.AllowColumnResize = false;
            this.dgvMain.MasterTemplate.AllowRowResize = false;
            gridViewTextBoxColumn1.FieldName = "TemplateId";
            gridViewTextBoxColumn1.HeaderText = "ID";
            gridViewTextBoxColumn1.Name = "TemplateId";
            gridViewComboBoxColumn1.DisplayMember = null;
            gridViewComboBoxColumn1.FieldName = "DocType";
            gridViewComboBoxColumn1.HeaderText = "Typ";
            gridViewComboBoxColumn1.Name = "DocType";
            gridViewComboBoxColumn1.ValueMember = null;
            gridViewComboBoxColumn1.Width = 100;
            gridViewTextBoxColumn2.FieldName = "FolderLevel1";
            gridViewTextBoxColumn2.HeaderText = "Ordnerebene 1";
            gridViewTextBoxColumn2.Name = "FolderLevel1";
            gridViewTextBoxColumn2.Width = 140;
            gridViewTextBoxColumn3.FieldName = "FolderLevel2";
            gridViewTextBoxColumn3.HeaderText = "Ordnerebene 2";
            gridViewTextBoxColumn3.Name = "FolderLevel2";
            gridViewTextBoxColumn3.Width = 140;
            gridViewTextBoxColumn4.FieldName = "FolderLevel3";
            gridViewTextBoxColumn4.HeaderText = "Ordnerebene 3";
            gridViewTextBoxColumn4.Name = "FolderLevel3";
            gridViewTextBoxColumn4.Width = 140;
            gridViewCheckBoxColumn1.FieldName = "Activated";
            gridViewCheckBoxColumn1.HeaderText = "Aktiviert";
            gridViewCheckBoxColumn1.Name = "Activated";
            gridViewTextBoxColumn5.FieldName = "FolderType";
            gridViewTextBoxColumn5.HeaderText = "Ordner-Typ";
            gridViewTextBoxColumn5.IsVisible = false;
            gridViewTextBoxColumn5.Name = "FolderType";
            gridViewTextBoxColumn5.Width = 100;
            gridViewTextBoxColumn6.FieldName = "DocumentType";
            gridViewTextBoxColumn6.HeaderText = "Dokument-Typ";
            gridViewTextBoxColumn6.IsVisible = false;
            gridViewTextBoxColumn6.Name = "DocumentType";
            gridViewTextBoxColumn6.Width = 100;
            this.dgvMain.MasterTemplate.Columns.Add(gridViewTextBoxColumn1);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewComboBoxColumn1);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewTextBoxColumn2);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewTextBoxColumn3);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewTextBoxColumn4);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewCheckBoxColumn1);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewTextBoxColumn5);
            this.dgvMain.MasterTemplate.Columns.Add(gridViewTextBoxColumn6);
            this.dgvMain.MasterTemplate.EnableAlternatingRowColor = true;
            this.dgvMain.MasterTemplate.EnableGrouping = false;
            this.dgvMain.MasterTemplate.ShowRowHeaderColumn = false;
            this.dgvMain.Name = "dgvMain";
            // 
            // 
            // 
            this.dgvMain.RootElement.AccessibleDescription = null;
            this.dgvMain.RootElement.AccessibleName = null;
            this.dgvMain.RootElement.ControlBounds = new System.Drawing.Rectangle(10, 145, 240, 150);
            this.dgvMain.ShowGroupPanel = false;
            this.dgvMain.ShowNoDataText = false;
            this.dgvMain.Size = new System.Drawing.Size(715, 360);
            this.dgvMain.TabIndex = 7;
            this.dgvMain.Text = "dgvMain";
            this.dgvMain.RowValidating += new Telerik.WinControls.UI.RowValidatingEventHandler(this.dgvMain_RowValidating);
            this.dgvMain.ContextMenuOpening += new Telerik.WinControls.UI.ContextMenuOpeningEventHandler(this.dgvMain_ContextMenuOpening);
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.groupBox1);
            this.tabSettings.Controls.Add(this.grpSolrifenSettings);
            this.tabSettings.Location = new System.Drawing.Point(4, 22);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabSettings.Size = new System.Drawing.Size(752, 516);
            this.tabSettings.TabIndex = 1;
            this.tabSettings.Text = "Einstellungen";
            this.tabSettings.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkGlobalBarcodeImport);
            this.groupBox1.Controls.Add(this.chkCKDeactivatePostbuch);
            this.groupBox1.Controls.Add(this.txtCkDbInstitutionPassword);
            this.groupBox1.Controls.Add(this.lblCkDbInstitutionPassword);
            this.groupBox1.Controls.Add(this.txtInfoCk);
            this.groupBox1.Controls.Add(this.txtCkDbName);
            this.groupBox1.Controls.Add(this.lblCkDbName);
            this.groupBox1.Controls.Add(this.txtCkDbInstance);
            this.groupBox1.Controls.Add(this.lblCkDbInstance);
            this.groupBox1.Location = new System.Drawing.Point(6, 95);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(740, 302);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "zenralia-Verbindungseinstellungen";
            // 
            // chkCKDeactivatePostbuch
            // 
            this.chkCKDeactivatePostbuch.AutoSize = true;
            this.chkCKDeactivatePostbuch.Location = new System.Drawing.Point(23, 118);
            this.chkCKDeactivatePostbuch.Name = "chkCKDeactivatePostbuch";
            this.chkCKDeactivatePostbuch.Size = new System.Drawing.Size(569, 17);
            this.chkCKDeactivatePostbuch.TabIndex = 15;
            this.chkCKDeactivatePostbuch.Text = "zenralia-Postbucheinträge vorübergehend deaktivieren (Achtung! Nach Änderung Server" +
    " und Autoprofiler neustarten.)";
            this.chkCKDeactivatePostbuch.UseVisualStyleBackColor = true;
            // 
            // txtCkDbInstitutionPassword
            // 
            this.txtCkDbInstitutionPassword.Location = new System.Drawing.Point(160, 87);
            this.txtCkDbInstitutionPassword.Name = "txtCkDbInstitutionPassword";
            this.txtCkDbInstitutionPassword.Size = new System.Drawing.Size(272, 20);
            this.txtCkDbInstitutionPassword.TabIndex = 14;
            // 
            // lblCkDbInstitutionPassword
            // 
            this.lblCkDbInstitutionPassword.AutoSize = true;
            this.lblCkDbInstitutionPassword.Location = new System.Drawing.Point(20, 90);
            this.lblCkDbInstitutionPassword.Name = "lblCkDbInstitutionPassword";
            this.lblCkDbInstitutionPassword.Size = new System.Drawing.Size(128, 13);
            this.lblCkDbInstitutionPassword.TabIndex = 13;
            this.lblCkDbInstitutionPassword.Text = "zenralia-Institutionskennwort";
            // 
            // txtInfoCk
            // 
            this.txtInfoCk.BackColor = System.Drawing.Color.White;
            this.txtInfoCk.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtInfoCk.Location = new System.Drawing.Point(23, 167);
            this.txtInfoCk.Name = "txtInfoCk";
            this.txtInfoCk.ReadOnly = true;
            this.txtInfoCk.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.txtInfoCk.Size = new System.Drawing.Size(383, 129);
            this.txtInfoCk.TabIndex = 12;
            this.txtInfoCk.Text = "";
            // 
            // txtCkDbName
            // 
            this.txtCkDbName.Location = new System.Drawing.Point(160, 61);
            this.txtCkDbName.Name = "txtCkDbName";
            this.txtCkDbName.Size = new System.Drawing.Size(272, 20);
            this.txtCkDbName.TabIndex = 11;
            this.txtCkDbName.TextChanged += new System.EventHandler(this.SettingsTextChanged);
            // 
            // lblCkDbName
            // 
            this.lblCkDbName.AutoSize = true;
            this.lblCkDbName.Location = new System.Drawing.Point(20, 64);
            this.lblCkDbName.Name = "lblCkDbName";
            this.lblCkDbName.Size = new System.Drawing.Size(113, 13);
            this.lblCkDbName.TabIndex = 10;
            this.lblCkDbName.Text = "zenralia-Datenbankname";
            // 
            // txtCkDbInstance
            // 
            this.txtCkDbInstance.Location = new System.Drawing.Point(160, 35);
            this.txtCkDbInstance.Name = "txtCkDbInstance";
            this.txtCkDbInstance.Size = new System.Drawing.Size(272, 20);
            this.txtCkDbInstance.TabIndex = 9;
            this.txtCkDbInstance.TextChanged += new System.EventHandler(this.SettingsTextChanged);
            // 
            // lblCkDbInstance
            // 
            this.lblCkDbInstance.AutoSize = true;
            this.lblCkDbInstance.Location = new System.Drawing.Point(20, 38);
            this.lblCkDbInstance.Name = "lblCkDbInstance";
            this.lblCkDbInstance.Size = new System.Drawing.Size(120, 13);
            this.lblCkDbInstance.TabIndex = 8;
            this.lblCkDbInstance.Text = "zenralia-Datenbankinstanz";
            // 
            // grpSolrifenSettings
            // 
            this.grpSolrifenSettings.Controls.Add(this.txtServer);
            this.grpSolrifenSettings.Controls.Add(this.lblServer);
            this.grpSolrifenSettings.Location = new System.Drawing.Point(6, 12);
            this.grpSolrifenSettings.Name = "grpSolrifenSettings";
            this.grpSolrifenSettings.Size = new System.Drawing.Size(741, 64);
            this.grpSolrifenSettings.TabIndex = 10;
            this.grpSolrifenSettings.TabStop = false;
            this.grpSolrifenSettings.Text = "dratelor Einstellungen";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(160, 27);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(272, 20);
            this.txtServer.TabIndex = 9;
            this.txtServer.TextChanged += new System.EventHandler(this.SettingsTextChanged);
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(20, 30);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(63, 13);
            this.lblServer.TabIndex = 8;
            this.lblServer.Text = "Server-URL";
            // 
            // errMain
            // 
            this.errMain.ContainerControl = this;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(376, 572);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(128, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(644, 572);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(128, 23);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Übernehmen";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // chkGlobalBarcodeImport
            // 
            this.chkGlobalBarcodeImport.AutoSize = true;
            this.chkGlobalBarcodeImport.Location = new System.Drawing.Point(24, 143);
            this.chkGlobalBarcodeImport.Name = "chkGlobalBarcodeImport";
            this.chkGlobalBarcodeImport.Size = new System.Drawing.Size(418, 17);
            this.chkGlobalBarcodeImport.TabIndex = 16;
            this.chkGlobalBarcodeImport.Text = "Globaler Barcode Import (Achtung, auch der Server muss dafür konfiguriert werden" +
    ")";
            this.chkGlobalBarcodeImport.UseVisualStyleBackColor = true;
            // 
            // frmMain
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(784, 617);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.btnCancel);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(800, 527);
            this.Name = "frmMain";
            this.Text = "dratelor zenralia Schnittstellenadministration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tabMain.ResumeLayout(false);
            this.tabDocPaths.ResumeLayout(false);
            this.tabDocPaths.PerformLayout();
            this.grpConfigPathSettings.ResumeLayout(false);
            this.grpConfigPathSettings.PerformLayout();
            this.grpConfigBase.ResumeLayout(false);
            this.grpConfigBase.PerformLayout();
            this.tsConfigs.ResumeLayout(false);
            this.tsConfigs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.tabSettings.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpSolrifenSettings.ResumeLayout(false);
            this.grpSolrifenSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errMain)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.ErrorProvider errMain;
        private System.Windows.Forms.TabPage tabDocPaths;
        private System.Windows.Forms.GroupBox grpSolrifenSettings;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TextBox txtCkDbInstance;
        private System.Windows.Forms.Label lblCkDbInstance;
        private System.Windows.Forms.RichTextBox txtInfoCk;
        private System.Windows.Forms.TextBox txtCkDbName;
        private System.Windows.Forms.Label lblCkDbName;
        private Telerik.WinControls.UI.RadGridView dgvMain;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.GroupBox grpConfigPathSettings;
        private System.Windows.Forms.Button btnActivateFirstLevel;
        private System.Windows.Forms.Button btnAddRow;
        private System.Windows.Forms.Button btnDeactivateAll;
        private System.Windows.Forms.Button btnActivateAll;
        private System.Windows.Forms.RadioButton radCustomMappings;
        private System.Windows.Forms.RadioButton radDefaultMappings;
        private System.Windows.Forms.GroupBox grpConfigBase;
        private System.Windows.Forms.TextBox txtSystemName;
        private System.Windows.Forms.Label lblSystemName;
        private System.Windows.Forms.Button btnLookupTransferPath;
        private System.Windows.Forms.TextBox txtTransferPath;
        private System.Windows.Forms.Label lblTransferPath;
        private System.Windows.Forms.ToolStrip tsConfigs;
        private System.Windows.Forms.ToolStripButton tsAddNewConfig;
        private System.Windows.Forms.ToolStripComboBox cboConfigs;
        private System.Windows.Forms.ToolStripButton tsRemoveConfig;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Label lblDrateLorSystemId;
        private System.Windows.Forms.TextBox txtDrateLorSystemId;
        private System.Windows.Forms.ToolStripDropDownButton tsToolCommands;
        private System.Windows.Forms.ToolStripMenuItem btnAllePatientenOhneStruktur;
        private System.Windows.Forms.ToolStripMenuItem btnAllePatientenMitStruktur;
        private System.Windows.Forms.ToolStripMenuItem btnOldSettings;
        private System.Windows.Forms.TextBox txtCkDbInstitutionPassword;
        private System.Windows.Forms.Label lblCkDbInstitutionPassword;
        private System.Windows.Forms.TextBox txtZenraliaSystemId;
        private System.Windows.Forms.Label lblZenraliaSystemId;
        private System.Windows.Forms.CheckBox chkGlobalImportUser;
        private System.Windows.Forms.CheckBox chkCKDeactivatePostbuch;
        private System.Windows.Forms.CheckBox chkGlobalBarcodeImport;
    }
}
