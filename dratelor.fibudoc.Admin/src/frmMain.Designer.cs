namespace dratelor.fibudoc.Admin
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
            this.lblServerUrl = new System.Windows.Forms.Label();
            this.txtServerUrl = new System.Windows.Forms.TextBox();
            this.lblSystemSettings = new System.Windows.Forms.Label();
            this.dgvSystemSettings = new System.Windows.Forms.DataGridView();
            this.btnAddSystem = new System.Windows.Forms.Button();
            this.btnRemoveSystem = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSystemSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // lblServerUrl
            // 
            this.lblServerUrl.Location = new System.Drawing.Point(12, 15);
            this.lblServerUrl.Name = "lblServerUrl";
            this.lblServerUrl.Size = new System.Drawing.Size(150, 20);
            this.lblServerUrl.TabIndex = 0;
            this.lblServerUrl.Text = "Server-URL";
            // 
            // txtServerUrl
            // 
            this.txtServerUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.txtServerUrl.Location = new System.Drawing.Point(168, 12);
            this.txtServerUrl.Name = "txtServerUrl";
            this.txtServerUrl.Size = new System.Drawing.Size(520, 20);
            this.txtServerUrl.TabIndex = 1;
            // 
            // lblSystemSettings
            // 
            this.lblSystemSettings.Location = new System.Drawing.Point(12, 45);
            this.lblSystemSettings.Name = "lblSystemSettings";
            this.lblSystemSettings.Size = new System.Drawing.Size(440, 20);
            this.lblSystemSettings.TabIndex = 2;
            this.lblSystemSettings.Text = "Mandanten (dratelor Mandanten-ID, Name, Transferordner)";
            // 
            // dgvSystemSettings
            // 
            this.dgvSystemSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.dgvSystemSettings.Location = new System.Drawing.Point(12, 68);
            this.dgvSystemSettings.AllowUserToAddRows = false;
            this.dgvSystemSettings.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvSystemSettings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSystemSettings.Name = "dgvSystemSettings";
            this.dgvSystemSettings.Size = new System.Drawing.Size(676, 300);
            this.dgvSystemSettings.TabIndex = 3;
            // 
            // btnAddSystem
            // 
            this.btnAddSystem.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnAddSystem.Location = new System.Drawing.Point(458, 40);
            this.btnAddSystem.UseVisualStyleBackColor = true;
            this.btnAddSystem.Name = "btnAddSystem";
            this.btnAddSystem.Size = new System.Drawing.Size(112, 24);
            this.btnAddSystem.TabIndex = 4;
            this.btnAddSystem.Text = "Hinzufügen";
            this.btnAddSystem.Click += new System.EventHandler(this.btnAddSystem_Click);
            // 
            // btnRemoveSystem
            // 
            this.btnRemoveSystem.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.btnRemoveSystem.Location = new System.Drawing.Point(576, 40);
            this.btnRemoveSystem.UseVisualStyleBackColor = true;
            this.btnRemoveSystem.Name = "btnRemoveSystem";
            this.btnRemoveSystem.Size = new System.Drawing.Size(112, 24);
            this.btnRemoveSystem.TabIndex = 5;
            this.btnRemoveSystem.Text = "Entfernen";
            this.btnRemoveSystem.Click += new System.EventHandler(this.btnRemoveSystem_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
            this.lblStatus.Location = new System.Drawing.Point(12, 383);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(440, 20);
            this.lblStatus.TabIndex = 6;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.btnSave.Location = new System.Drawing.Point(458, 378);
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(112, 25);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "Speichern";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.btnClose.Location = new System.Drawing.Point(576, 378);
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(112, 25);
            this.btnClose.TabIndex = 8;
            this.btnClose.Text = "Schließen";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 415);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "dratelor fibu-doc Schnittstellenadministration";
            this.Controls.Add(this.lblServerUrl);
            this.Controls.Add(this.txtServerUrl);
            this.Controls.Add(this.lblSystemSettings);
            this.Controls.Add(this.dgvSystemSettings);
            this.Controls.Add(this.btnAddSystem);
            this.Controls.Add(this.btnRemoveSystem);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.Name = "frmMain";
            this.Load += new System.EventHandler(this.frmMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSystemSettings)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblServerUrl;
        private System.Windows.Forms.TextBox txtServerUrl;
        private System.Windows.Forms.Label lblSystemSettings;
        private System.Windows.Forms.DataGridView dgvSystemSettings;
        private System.Windows.Forms.Button btnAddSystem;
        private System.Windows.Forms.Button btnRemoveSystem;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
    }
}
