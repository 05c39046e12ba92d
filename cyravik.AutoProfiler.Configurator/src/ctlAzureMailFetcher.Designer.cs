namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlAzureMailFetcher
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


        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlAzureMailFetcher));
            this.grpFetchMailFromAzure = new System.Windows.Forms.GroupBox();
            this.lblAzureMailboxData = new System.Windows.Forms.Label();
            this.lblAzureApplicationRegistrationHeader = new System.Windows.Forms.Label();
            this.lblAzureAppRegClientSecret = new System.Windows.Forms.Label();
            this.txtAzureAppRegClientSecret = new System.Windows.Forms.TextBox();
            this.chkAzureDeleteMails = new System.Windows.Forms.CheckBox();
            this.lblAzureMailboxFolderName = new System.Windows.Forms.Label();
            this.txtAzureMailboxFolderName = new System.Windows.Forms.TextBox();
            this.lblAzureUserId = new System.Windows.Forms.Label();
            this.txtAzureUserId = new System.Windows.Forms.TextBox();
            this.lblAzureAppClientId = new System.Windows.Forms.Label();
            this.txtAzureAppClientId = new System.Windows.Forms.TextBox();
            this.lblAzureTenantId = new System.Windows.Forms.Label();
            this.txtAzureTenantId = new System.Windows.Forms.TextBox();
            this.grpFetchMailFromAzure.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpFetchMailFromAzure
            // 
            resources.ApplyResources(this.grpFetchMailFromAzure, "grpFetchMailFromAzure");
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureMailboxData);
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureApplicationRegistrationHeader);
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureAppRegClientSecret);
            this.grpFetchMailFromAzure.Controls.Add(this.txtAzureAppRegClientSecret);
            this.grpFetchMailFromAzure.Controls.Add(this.chkAzureDeleteMails);
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureMailboxFolderName);
            this.grpFetchMailFromAzure.Controls.Add(this.txtAzureMailboxFolderName);
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureUserId);
            this.grpFetchMailFromAzure.Controls.Add(this.txtAzureUserId);
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureAppClientId);
            this.grpFetchMailFromAzure.Controls.Add(this.txtAzureAppClientId);
            this.grpFetchMailFromAzure.Controls.Add(this.lblAzureTenantId);
            this.grpFetchMailFromAzure.Controls.Add(this.txtAzureTenantId);
            this.grpFetchMailFromAzure.Name = "grpFetchMailFromAzure";
            this.grpFetchMailFromAzure.TabStop = false;
            // 
            // lblAzureMailboxData
            // 
            resources.ApplyResources(this.lblAzureMailboxData, "lblAzureMailboxData");
            this.lblAzureMailboxData.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureMailboxData.Name = "lblAzureMailboxData";
            // 
            // lblAzureApplicationRegistrationHeader
            // 
            resources.ApplyResources(this.lblAzureApplicationRegistrationHeader, "lblAzureApplicationRegistrationHeader");
            this.lblAzureApplicationRegistrationHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureApplicationRegistrationHeader.Name = "lblAzureApplicationRegistrationHeader";
            // 
            // lblAzureAppRegClientSecret
            // 
            resources.ApplyResources(this.lblAzureAppRegClientSecret, "lblAzureAppRegClientSecret");
            this.lblAzureAppRegClientSecret.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureAppRegClientSecret.Name = "lblAzureAppRegClientSecret";
            // 
            // txtAzureAppRegClientSecret
            // 
            resources.ApplyResources(this.txtAzureAppRegClientSecret, "txtAzureAppRegClientSecret");
            this.txtAzureAppRegClientSecret.Name = "txtAzureAppRegClientSecret";
            this.txtAzureAppRegClientSecret.UseSystemPasswordChar = true;
            // 
            // chkAzureDeleteMails
            // 
            resources.ApplyResources(this.chkAzureDeleteMails, "chkAzureDeleteMails");
            this.chkAzureDeleteMails.Name = "chkAzureDeleteMails";
            this.chkAzureDeleteMails.UseVisualStyleBackColor = true;
            // 
            // lblAzureMailboxFolderName
            // 
            resources.ApplyResources(this.lblAzureMailboxFolderName, "lblAzureMailboxFolderName");
            this.lblAzureMailboxFolderName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureMailboxFolderName.Name = "lblAzureMailboxFolderName";
            // 
            // txtAzureMailboxFolderName
            // 
            resources.ApplyResources(this.txtAzureMailboxFolderName, "txtAzureMailboxFolderName");
            this.txtAzureMailboxFolderName.Name = "txtAzureMailboxFolderName";
            // 
            // lblAzureUserId
            // 
            resources.ApplyResources(this.lblAzureUserId, "lblAzureUserId");
            this.lblAzureUserId.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureUserId.Name = "lblAzureUserId";
            // 
            // txtAzureUserId
            // 
            resources.ApplyResources(this.txtAzureUserId, "txtAzureUserId");
            this.txtAzureUserId.Name = "txtAzureUserId";
            // 
            // lblAzureAppClientId
            // 
            resources.ApplyResources(this.lblAzureAppClientId, "lblAzureAppClientId");
            this.lblAzureAppClientId.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureAppClientId.Name = "lblAzureAppClientId";
            // 
            // txtAzureAppClientId
            // 
            resources.ApplyResources(this.txtAzureAppClientId, "txtAzureAppClientId");
            this.txtAzureAppClientId.Name = "txtAzureAppClientId";
            // 
            // lblAzureTenantId
            // 
            resources.ApplyResources(this.lblAzureTenantId, "lblAzureTenantId");
            this.lblAzureTenantId.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAzureTenantId.Name = "lblAzureTenantId";
            // 
            // txtAzureTenantId
            // 
            resources.ApplyResources(this.txtAzureTenantId, "txtAzureTenantId");
            this.txtAzureTenantId.Name = "txtAzureTenantId";
            // 
            // ctlAzureMailFetcher
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpFetchMailFromAzure);
            this.Name = "ctlAzureMailFetcher";
            this.Load += new System.EventHandler(this.ctlAzureMailFetcher_Load);
            this.grpFetchMailFromAzure.ResumeLayout(false);
            this.grpFetchMailFromAzure.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grpFetchMailFromAzure;
        private System.Windows.Forms.Label lblAzureAppRegClientSecret;
        public System.Windows.Forms.TextBox txtAzureAppRegClientSecret;
        public System.Windows.Forms.CheckBox chkAzureDeleteMails;
        private System.Windows.Forms.Label lblAzureMailboxFolderName;
        public System.Windows.Forms.TextBox txtAzureMailboxFolderName;
        private System.Windows.Forms.Label lblAzureUserId;
        public System.Windows.Forms.TextBox txtAzureUserId;
        private System.Windows.Forms.Label lblAzureAppClientId;
        public System.Windows.Forms.TextBox txtAzureAppClientId;
        private System.Windows.Forms.Label lblAzureTenantId;
        public System.Windows.Forms.TextBox txtAzureTenantId;
        private System.Windows.Forms.Label lblAzureApplicationRegistrationHeader;
        private System.Windows.Forms.Label lblAzureMailboxData;
    }
}
