namespace dratelor.fibudoc.ClientPlugin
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle headerStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle cellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle rowHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle bookingIdStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle netAmountStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle grossAmountStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnStart = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabBookings = new System.Windows.Forms.TabPage();
            this.btnRead = new System.Windows.Forms.Button();
            this.lblBookings_SelectedMandant = new System.Windows.Forms.Label();
            this.dgvMain = new System.Windows.Forms.DataGridView();
            this.colBarcode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBookingId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBookingDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBookingText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDebitAmountNet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDebitAmountGross = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAccount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cboBookingMonth = new System.Windows.Forms.ComboBox();
            this.lblinfoBookingMonth = new System.Windows.Forms.Label();
            this.lblInfoBookingYear = new System.Windows.Forms.Label();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.btnSaveSettings = new System.Windows.Forms.Button();
            this.grpFibuDocSettings = new System.Windows.Forms.GroupBox();
            this.btnDelMandant = new System.Windows.Forms.Button();
            this.cboMandant = new System.Windows.Forms.ComboBox();
            this.lblMandant = new System.Windows.Forms.Label();
            this.txtBookingYear = new System.Windows.Forms.TextBox();
            this.lblBookingYear = new System.Windows.Forms.Label();
            this.btnSearchMdb = new System.Windows.Forms.Button();
            this.txtMdb = new System.Windows.Forms.TextBox();
            this.lblMdb = new System.Windows.Forms.Label();
            this.errMain = new System.Windows.Forms.ErrorProvider(this.components);
            this.tabMain.SuspendLayout();
            this.tabBookings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.tabSettings.SuspendLayout();
            this.grpFibuDocSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errMain)).BeginInit();
            this.SuspendLayout();
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(515, 359);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(128, 23);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Ausführen";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(640, 444);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(128, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Schließen";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tabBookings);
            this.tabMain.Controls.Add(this.tabSettings);
            this.tabMain.Location = new System.Drawing.Point(21, 12);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(747, 414);
            this.tabMain.TabIndex = 3;
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
            // 
            // tabBookings
            // 
            this.tabBookings.Controls.Add(this.btnRead);
            this.tabBookings.Controls.Add(this.lblBookings_SelectedMandant);
            this.tabBookings.Controls.Add(this.dgvMain);
            this.tabBookings.Controls.Add(this.cboBookingMonth);
            this.tabBookings.Controls.Add(this.btnStart);
            this.tabBookings.Controls.Add(this.lblinfoBookingMonth);
            this.tabBookings.Controls.Add(this.lblInfoBookingYear);
            this.tabBookings.Location = new System.Drawing.Point(4, 22);
            this.tabBookings.Name = "tabBookings";
            this.tabBookings.Padding = new System.Windows.Forms.Padding(3);
            this.tabBookings.Size = new System.Drawing.Size(739, 388);
            this.tabBookings.TabIndex = 0;
            this.tabBookings.Text = "Buchungen";
            this.tabBookings.UseVisualStyleBackColor = true;
            // 
            // btnRead
            // 
            this.btnRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRead.Location = new System.Drawing.Point(355, 359);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(128, 23);
            this.btnRead.TabIndex = 4;
            this.btnRead.Text = "Einlesen";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // lblBookings_SelectedMandant
            // 
            this.lblBookings_SelectedMandant.AutoSize = true;
            this.lblBookings_SelectedMandant.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBookings_SelectedMandant.Location = new System.Drawing.Point(11, 13);
            this.lblBookings_SelectedMandant.Name = "lblBookings_SelectedMandant";
            this.lblBookings_SelectedMandant.Size = new System.Drawing.Size(98, 18);
            this.lblBookings_SelectedMandant.TabIndex = 4;
            this.lblBookings_SelectedMandant.Text = "Kein Mandant";
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.AllowUserToResizeRows = false;
            this.dgvMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvMain.BackgroundColor = System.Drawing.SystemColors.Window;
            headerStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = System.Drawing.SystemColors.Control;
            headerStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvMain.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colBarcode,
            this.colType,
            this.colBookingId,
            this.colBookingDate,
            this.colBookingText,
            this.colDebitAmountNet,
            this.colDebitAmountGross,
            this.colAccount});
            cellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = System.Drawing.SystemColors.Window;
            cellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            cellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            cellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            cellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvMain.DefaultCellStyle = cellStyle;
            this.dgvMain.Location = new System.Drawing.Point(10, 68);
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            rowHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            rowHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            rowHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvMain.RowHeadersDefaultCellStyle = rowHeaderStyle;
            this.dgvMain.RowHeadersVisible = false;
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMain.Size = new System.Drawing.Size(684, 285);
            this.dgvMain.TabIndex = 3;
            // 
            // colBarcode
            // 
            this.colBarcode.DataPropertyName = "Barcode";
            this.colBarcode.HeaderText = "Barcode";
            this.colBarcode.Name = "colBarcode";
            this.colBarcode.ReadOnly = true;
            // 
            // colType
            // 
            this.colType.DataPropertyName = "TextForBookingType";
            this.colType.HeaderText = "Typ";
            this.colType.Name = "colType";
            this.colType.ReadOnly = true;
            // 
            // colBookingId
            // 
            this.colBookingId.DataPropertyName = "BookingNumber";
            bookingIdStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colBookingId.DefaultCellStyle = bookingIdStyle;
            this.colBookingId.HeaderText = "Buchungsnr";
            this.colBookingId.Name = "colBookingId";
            this.colBookingId.ReadOnly = true;
            this.colBookingId.Width = 80;
            // 
            // colBookingDate
            // 
            this.colBookingDate.DataPropertyName = "BookingDateString";
            this.colBookingDate.HeaderText = "Datum";
            this.colBookingDate.Name = "colBookingDate";
            this.colBookingDate.ReadOnly = true;
            this.colBookingDate.Width = 80;
            // 
            // colBookingText
            // 
            this.colBookingText.DataPropertyName = "PostingText";
            this.colBookingText.HeaderText = "Beschreibung";
            this.colBookingText.Name = "colBookingText";
            this.colBookingText.ReadOnly = true;
            this.colBookingText.Width = 200;
            // 
            // colDebitAmountNet
            // 
            this.colDebitAmountNet.DataPropertyName = "DebitAmountNet";
            netAmountStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            netAmountStyle.Format = "c";
            netAmountStyle.NullValue = null;
            this.colDebitAmountNet.DefaultCellStyle = netAmountStyle;
            this.colDebitAmountNet.HeaderText = "Nettobetrag";
            this.colDebitAmountNet.Name = "colDebitAmountNet";
            this.colDebitAmountNet.ReadOnly = true;
            // 
            // colDebitAmountGross
            // 
            this.colDebitAmountGross.DataPropertyName = "DebitAmountGross";
            grossAmountStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            grossAmountStyle.Format = "c";
            this.colDebitAmountGross.DefaultCellStyle = grossAmountStyle;
            this.colDebitAmountGross.HeaderText = "Bruttobetrag";
            this.colDebitAmountGross.Name = "colDebitAmountGross";
            this.colDebitAmountGross.ReadOnly = true;
            // 
            // colAccount
            // 
            this.colAccount.DataPropertyName = "AccountAssignedName";
            this.colAccount.HeaderText = "Konto";
            this.colAccount.Name = "colAccount";
            this.colAccount.ReadOnly = true;
            // 
            // cboBookingMonth
            // 
            this.cboBookingMonth.DropDownHeight = 380;
            this.cboBookingMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBookingMonth.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboBookingMonth.FormattingEnabled = true;
            this.cboBookingMonth.IntegralHeight = false;
            this.cboBookingMonth.Location = new System.Drawing.Point(451, 37);
            this.cboBookingMonth.MaxDropDownItems = 12;
            this.cboBookingMonth.Name = "cboBookingMonth";
            this.cboBookingMonth.Size = new System.Drawing.Size(134, 26);
            this.cboBookingMonth.TabIndex = 2;
            this.cboBookingMonth.SelectedIndexChanged += new System.EventHandler(this.cboBookingMonth_SelectedIndexChanged);
            // 
            // lblinfoBookingMonth
            // 
            this.lblinfoBookingMonth.AutoSize = true;
            this.lblinfoBookingMonth.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblinfoBookingMonth.Location = new System.Drawing.Point(185, 40);
            this.lblinfoBookingMonth.Name = "lblinfoBookingMonth";
            this.lblinfoBookingMonth.Size = new System.Drawing.Size(260, 18);
            this.lblinfoBookingMonth.TabIndex = 1;
            this.lblinfoBookingMonth.Text = "Ausführen für Monat (Zahlungsdatum):";
            // 
            // lblInfoBookingYear
            // 
            this.lblInfoBookingYear.AutoSize = true;
            this.lblInfoBookingYear.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfoBookingYear.Location = new System.Drawing.Point(11, 40);
            this.lblInfoBookingYear.Name = "lblInfoBookingYear";
            this.lblInfoBookingYear.Size = new System.Drawing.Size(98, 18);
            this.lblInfoBookingYear.TabIndex = 0;
            this.lblInfoBookingYear.Text = "Buchungsjahr";
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.btnSaveSettings);
            this.tabSettings.Controls.Add(this.grpFibuDocSettings);
            this.tabSettings.Location = new System.Drawing.Point(4, 22);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabSettings.Size = new System.Drawing.Size(739, 388);
            this.tabSettings.TabIndex = 1;
            this.tabSettings.Text = "Einstellungen";
            this.tabSettings.UseVisualStyleBackColor = true;
            // 
            // btnSaveSettings
            // 
            this.btnSaveSettings.Location = new System.Drawing.Point(528, 12);
            this.btnSaveSettings.Name = "btnSaveSettings";
            this.btnSaveSettings.Size = new System.Drawing.Size(148, 23);
            this.btnSaveSettings.TabIndex = 9;
            this.btnSaveSettings.Text = "Einstellungen speichern";
            this.btnSaveSettings.UseVisualStyleBackColor = true;
            this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
            // 
            // grpFibuDocSettings
            // 
            this.grpFibuDocSettings.Controls.Add(this.btnDelMandant);
            this.grpFibuDocSettings.Controls.Add(this.cboMandant);
            this.grpFibuDocSettings.Controls.Add(this.lblMandant);
            this.grpFibuDocSettings.Controls.Add(this.txtBookingYear);
            this.grpFibuDocSettings.Controls.Add(this.lblBookingYear);
            this.grpFibuDocSettings.Controls.Add(this.btnSearchMdb);
            this.grpFibuDocSettings.Controls.Add(this.txtMdb);
            this.grpFibuDocSettings.Controls.Add(this.lblMdb);
            this.grpFibuDocSettings.Location = new System.Drawing.Point(6, 8);
            this.grpFibuDocSettings.Name = "grpFibuDocSettings";
            this.grpFibuDocSettings.Size = new System.Drawing.Size(516, 198);
            this.grpFibuDocSettings.TabIndex = 3;
            this.grpFibuDocSettings.TabStop = false;
            this.grpFibuDocSettings.Text = "fibu-doc Einstellungen";
            // 
            // btnDelMandant
            // 
            this.btnDelMandant.Location = new System.Drawing.Point(331, 57);
            this.btnDelMandant.Name = "btnDelMandant";
            this.btnDelMandant.Size = new System.Drawing.Size(75, 23);
            this.btnDelMandant.TabIndex = 11;
            this.btnDelMandant.Text = "Löschen";
            this.btnDelMandant.UseVisualStyleBackColor = true;
            this.btnDelMandant.Click += new System.EventHandler(this.btnDelMandant_Click);
            // 
            // cboMandant
            // 
            this.cboMandant.FormattingEnabled = true;
            this.cboMandant.Location = new System.Drawing.Point(134, 29);
            this.cboMandant.Name = "cboMandant";
            this.cboMandant.Size = new System.Drawing.Size(272, 21);
            this.cboMandant.TabIndex = 9;
            this.cboMandant.SelectedIndexChanged += new System.EventHandler(this.cboMandant_SelectedIndexChanged);
            this.cboMandant.Leave += new System.EventHandler(this.cboMandant_Leave);
            // 
            // lblMandant
            // 
            this.lblMandant.AutoSize = true;
            this.lblMandant.Location = new System.Drawing.Point(20, 32);
            this.lblMandant.Name = "lblMandant";
            this.lblMandant.Size = new System.Drawing.Size(86, 13);
            this.lblMandant.TabIndex = 8;
            this.lblMandant.Text = "Mandant (Name)";
            // 
            // txtBookingYear
            // 
            this.txtBookingYear.Location = new System.Drawing.Point(134, 148);
            this.txtBookingYear.Name = "txtBookingYear";
            this.txtBookingYear.Size = new System.Drawing.Size(89, 20);
            this.txtBookingYear.TabIndex = 7;
            this.txtBookingYear.TextChanged += new System.EventHandler(this.SettingsTextChanged);
            this.txtBookingYear.Validating += new System.ComponentModel.CancelEventHandler(this.txtBookingYear_Validating);
            // 
            // lblBookingYear
            // 
            this.lblBookingYear.AutoSize = true;
            this.lblBookingYear.Location = new System.Drawing.Point(20, 151);
            this.lblBookingYear.Name = "lblBookingYear";
            this.lblBookingYear.Size = new System.Drawing.Size(72, 13);
            this.lblBookingYear.TabIndex = 6;
            this.lblBookingYear.Text = "Geschäftsjahr";
            // 
            // btnSearchMdb
            // 
            this.btnSearchMdb.Location = new System.Drawing.Point(406, 106);
            this.btnSearchMdb.Name = "btnSearchMdb";
            this.btnSearchMdb.Size = new System.Drawing.Size(26, 23);
            this.btnSearchMdb.TabIndex = 5;
            this.btnSearchMdb.Text = "...";
            this.btnSearchMdb.UseVisualStyleBackColor = true;
            this.btnSearchMdb.Click += new System.EventHandler(this.btnSearchMdb_Click);
            // 
            // txtMdb
            // 
            this.txtMdb.Location = new System.Drawing.Point(134, 108);
            this.txtMdb.Name = "txtMdb";
            this.txtMdb.Size = new System.Drawing.Size(272, 20);
            this.txtMdb.TabIndex = 4;
            this.txtMdb.TextChanged += new System.EventHandler(this.SettingsTextChanged);
            // 
            // lblMdb
            // 
            this.lblMdb.AutoSize = true;
            this.lblMdb.Location = new System.Drawing.Point(20, 111);
            this.lblMdb.Name = "lblMdb";
            this.lblMdb.Size = new System.Drawing.Size(101, 13);
            this.lblMdb.TabIndex = 3;
            this.lblMdb.Text = "fibu-doc Datenbank";
            // 
            // errMain
            // 
            this.errMain.ContainerControl = this;
            // 
            // frmMain
            // 
            this.AcceptButton = this.btnStart;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(784, 489);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.btnClose);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "frmMain";
            this.Text = "dratelor fibu-doc Verschlagwortung";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tabMain.ResumeLayout(false);
            this.tabBookings.ResumeLayout(false);
            this.tabBookings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.tabSettings.ResumeLayout(false);
            this.grpFibuDocSettings.ResumeLayout(false);
            this.grpFibuDocSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errMain)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabBookings;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.GroupBox grpFibuDocSettings;
        private System.Windows.Forms.TextBox txtBookingYear;
        private System.Windows.Forms.Label lblBookingYear;
        private System.Windows.Forms.Button btnSearchMdb;
        private System.Windows.Forms.TextBox txtMdb;
        private System.Windows.Forms.Label lblMdb;
        private System.Windows.Forms.ErrorProvider errMain;
        private System.Windows.Forms.Label lblinfoBookingMonth;
        private System.Windows.Forms.Label lblInfoBookingYear;
        private System.Windows.Forms.ComboBox cboBookingMonth;
        private System.Windows.Forms.DataGridView dgvMain;
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Label lblMandant;
        private System.Windows.Forms.Button btnDelMandant;
        private System.Windows.Forms.ComboBox cboMandant;
        private System.Windows.Forms.Label lblBookings_SelectedMandant;
        private System.Windows.Forms.Button btnSaveSettings;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBarcode;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBookingId;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBookingDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBookingText;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDebitAmountNet;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDebitAmountGross;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAccount;
    }
}
