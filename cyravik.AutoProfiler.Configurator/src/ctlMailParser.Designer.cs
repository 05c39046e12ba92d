namespace cyravik.AutoProfiler.Configurator
{
    partial class ctlMailParser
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlMailParser));
            this.cboMailFetchType = new System.Windows.Forms.ComboBox();
            this.lblMailFetchType = new System.Windows.Forms.Label();
            this.grpFetchMail = new System.Windows.Forms.GroupBox();
            this.cboMailSecurity = new System.Windows.Forms.ComboBox();
            this.lblConnectionSecurity = new System.Windows.Forms.Label();
            this.chkDeleteMails = new System.Windows.Forms.CheckBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblServerPort = new System.Windows.Forms.Label();
            this.txtServerPort = new System.Windows.Forms.TextBox();
            this.lblServerName = new System.Windows.Forms.Label();
            this.txtServerName = new System.Windows.Forms.TextBox();
            this.chkIgnoreInvalidCertificate = new System.Windows.Forms.CheckBox();
            this.chkUnifyAttachmentNames = new System.Windows.Forms.CheckBox();
            this.chkAttachmentsOnly = new System.Windows.Forms.CheckBox();
            this.lblImapBoxName = new System.Windows.Forms.Label();
            this.txtImapBoxName = new System.Windows.Forms.TextBox();
            this.lblFromPattern = new System.Windows.Forms.Label();
            this.txtFromPattern = new System.Windows.Forms.TextBox();
            this.lblSubjectPattern = new System.Windows.Forms.Label();
            this.txtSubjectPattern = new System.Windows.Forms.TextBox();
            this.txtLocalMailDomains = new System.Windows.Forms.TextBox();
            this.lblLocalMailDomains = new System.Windows.Forms.Label();
            this.grpImapSpecialSettings = new System.Windows.Forms.GroupBox();
            this.grpMailProcessSettings = new System.Windows.Forms.GroupBox();
            this.lbMailFileExtension = new System.Windows.Forms.Label();
            this.txtMailFileExtension = new System.Windows.Forms.TextBox();
            this.btnTestMailConfiguration = new System.Windows.Forms.Button();
            this.azureMailFetcher = new ctlAzureMailFetcher();
            this.grpFetchMail.SuspendLayout();
            this.grpImapSpecialSettings.SuspendLayout();
            this.grpMailProcessSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // cboMailFetchType
            // 
            resources.ApplyResources(this.cboMailFetchType, "cboMailFetchType");
            this.cboMailFetchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMailFetchType.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboMailFetchType.FormattingEnabled = true;
            this.cboMailFetchType.Items.AddRange(new object[] {
            resources.GetString("cboMailFetchType.Items"),
            resources.GetString("cboMailFetchType.Items1"),
            resources.GetString("cboMailFetchType.Items2"),
            resources.GetString("cboMailFetchType.Items3")});
            this.cboMailFetchType.Name = "cboMailFetchType";
            this.cboMailFetchType.SelectedIndexChanged += new System.EventHandler(this.cboMailFetchType_SelectedIndexChanged);
            // 
            // lblMailFetchType
            // 
            resources.ApplyResources(this.lblMailFetchType, "lblMailFetchType");
            this.lblMailFetchType.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMailFetchType.Name = "lblMailFetchType";
            // 
            // grpFetchMail
            // 
            resources.ApplyResources(this.grpFetchMail, "grpFetchMail");
            this.grpFetchMail.Controls.Add(this.cboMailSecurity);
            this.grpFetchMail.Controls.Add(this.lblConnectionSecurity);
            this.grpFetchMail.Controls.Add(this.chkDeleteMails);
            this.grpFetchMail.Controls.Add(this.lblPassword);
            this.grpFetchMail.Controls.Add(this.txtPassword);
            this.grpFetchMail.Controls.Add(this.lblUserName);
            this.grpFetchMail.Controls.Add(this.txtUserName);
            this.grpFetchMail.Controls.Add(this.lblServerPort);
            this.grpFetchMail.Controls.Add(this.txtServerPort);
            this.grpFetchMail.Controls.Add(this.lblServerName);
            this.grpFetchMail.Controls.Add(this.txtServerName);
            this.grpFetchMail.Controls.Add(this.chkIgnoreInvalidCertificate);
            this.grpFetchMail.Name = "grpFetchMail";
            this.grpFetchMail.TabStop = false;
            // 
            // cboMailSecurity
            // 
            resources.ApplyResources(this.cboMailSecurity, "cboMailSecurity");
            this.cboMailSecurity.DisplayMember = "MailSecurityDescription";
            this.cboMailSecurity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMailSecurity.FormattingEnabled = true;
            this.cboMailSecurity.Name = "cboMailSecurity";
            this.cboMailSecurity.ValueMember = "MailSecurityValue";
            this.cboMailSecurity.SelectedIndexChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblConnectionSecurity
            // 
            resources.ApplyResources(this.lblConnectionSecurity, "lblConnectionSecurity");
            this.lblConnectionSecurity.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConnectionSecurity.Name = "lblConnectionSecurity";
            // 
            // chkDeleteMails
            // 
            resources.ApplyResources(this.chkDeleteMails, "chkDeleteMails");
            this.chkDeleteMails.Name = "chkDeleteMails";
            this.chkDeleteMails.UseVisualStyleBackColor = true;
            this.chkDeleteMails.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblUserName
            // 
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.lblUserName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblUserName.Name = "lblUserName";
            // 
            // txtUserName
            // 
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblServerPort
            // 
            resources.ApplyResources(this.lblServerPort, "lblServerPort");
            this.lblServerPort.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblServerPort.Name = "lblServerPort";
            // 
            // txtServerPort
            // 
            resources.ApplyResources(this.txtServerPort, "txtServerPort");
            this.txtServerPort.Name = "txtServerPort";
            this.txtServerPort.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblServerName
            // 
            resources.ApplyResources(this.lblServerName, "lblServerName");
            this.lblServerName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblServerName.Name = "lblServerName";
            // 
            // txtServerName
            // 
            resources.ApplyResources(this.txtServerName, "txtServerName");
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // chkIgnoreInvalidCertificate
            // 
            resources.ApplyResources(this.chkIgnoreInvalidCertificate, "chkIgnoreInvalidCertificate");
            this.chkIgnoreInvalidCertificate.Name = "chkIgnoreInvalidCertificate";
            this.chkIgnoreInvalidCertificate.UseVisualStyleBackColor = true;
            this.chkIgnoreInvalidCertificate.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // chkUnifyAttachmentNames
            // 
            resources.ApplyResources(this.chkUnifyAttachmentNames, "chkUnifyAttachmentNames");
            this.chkUnifyAttachmentNames.Name = "chkUnifyAttachmentNames";
            this.chkUnifyAttachmentNames.UseVisualStyleBackColor = true;
            this.chkUnifyAttachmentNames.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // chkAttachmentsOnly
            // 
            resources.ApplyResources(this.chkAttachmentsOnly, "chkAttachmentsOnly");
            this.chkAttachmentsOnly.Name = "chkAttachmentsOnly";
            this.chkAttachmentsOnly.UseVisualStyleBackColor = true;
            this.chkAttachmentsOnly.CheckedChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblImapBoxName
            // 
            resources.ApplyResources(this.lblImapBoxName, "lblImapBoxName");
            this.lblImapBoxName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblImapBoxName.Name = "lblImapBoxName";
            // 
            // txtImapBoxName
            // 
            resources.ApplyResources(this.txtImapBoxName, "txtImapBoxName");
            this.txtImapBoxName.Name = "txtImapBoxName";
            this.txtImapBoxName.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblFromPattern
            // 
            resources.ApplyResources(this.lblFromPattern, "lblFromPattern");
            this.lblFromPattern.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblFromPattern.Name = "lblFromPattern";
            // 
            // txtFromPattern
            // 
            resources.ApplyResources(this.txtFromPattern, "txtFromPattern");
            this.txtFromPattern.Name = "txtFromPattern";
            this.txtFromPattern.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblSubjectPattern
            // 
            resources.ApplyResources(this.lblSubjectPattern, "lblSubjectPattern");
            this.lblSubjectPattern.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSubjectPattern.Name = "lblSubjectPattern";
            // 
            // txtSubjectPattern
            // 
            resources.ApplyResources(this.txtSubjectPattern, "txtSubjectPattern");
            this.txtSubjectPattern.Name = "txtSubjectPattern";
            this.txtSubjectPattern.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // txtLocalMailDomains
            // 
            resources.ApplyResources(this.txtLocalMailDomains, "txtLocalMailDomains");
            this.txtLocalMailDomains.Name = "txtLocalMailDomains";
            this.txtLocalMailDomains.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // lblLocalMailDomains
            // 
            resources.ApplyResources(this.lblLocalMailDomains, "lblLocalMailDomains");
            this.lblLocalMailDomains.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblLocalMailDomains.Name = "lblLocalMailDomains";
            // 
            // grpImapSpecialSettings
            // 
            resources.ApplyResources(this.grpImapSpecialSettings, "grpImapSpecialSettings");
            this.grpImapSpecialSettings.Controls.Add(this.lblImapBoxName);
            this.grpImapSpecialSettings.Controls.Add(this.txtSubjectPattern);
            this.grpImapSpecialSettings.Controls.Add(this.txtImapBoxName);
            this.grpImapSpecialSettings.Controls.Add(this.lblSubjectPattern);
            this.grpImapSpecialSettings.Controls.Add(this.lblFromPattern);
            this.grpImapSpecialSettings.Controls.Add(this.txtFromPattern);
            this.grpImapSpecialSettings.Name = "grpImapSpecialSettings";
            this.grpImapSpecialSettings.TabStop = false;
            // 
            // grpMailProcessSettings
            // 
            resources.ApplyResources(this.grpMailProcessSettings, "grpMailProcessSettings");
            this.grpMailProcessSettings.Controls.Add(this.chkUnifyAttachmentNames);
            this.grpMailProcessSettings.Controls.Add(this.chkAttachmentsOnly);
            this.grpMailProcessSettings.Name = "grpMailProcessSettings";
            this.grpMailProcessSettings.TabStop = false;
            // 
            // lbMailFileExtension
            // 
            resources.ApplyResources(this.lbMailFileExtension, "lbMailFileExtension");
            this.lbMailFileExtension.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbMailFileExtension.Name = "lbMailFileExtension";
            // 
            // txtMailFileExtension
            // 
            resources.ApplyResources(this.txtMailFileExtension, "txtMailFileExtension");
            this.txtMailFileExtension.Name = "txtMailFileExtension";
            this.txtMailFileExtension.TextChanged += new System.EventHandler(this.TextChanged);
            // 
            // btnTestMailConfiguration
            // 
            resources.ApplyResources(this.btnTestMailConfiguration, "btnTestMailConfiguration");
            this.btnTestMailConfiguration.Name = "btnTestMailConfiguration";
            this.btnTestMailConfiguration.UseVisualStyleBackColor = true;
            this.btnTestMailConfiguration.Click += new System.EventHandler(this.btnTestMailConfiguration_Click);
            // 
            // azureMailFetcher
            // 
            resources.ApplyResources(this.azureMailFetcher, "azureMailFetcher");
            this.azureMailFetcher.Name = "azureMailFetcher";
            // 
            // ctlMailParser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnTestMailConfiguration);
            this.Controls.Add(this.azureMailFetcher);
            this.Controls.Add(this.txtMailFileExtension);
            this.Controls.Add(this.lbMailFileExtension);
            this.Controls.Add(this.grpMailProcessSettings);
            this.Controls.Add(this.grpImapSpecialSettings);
            this.Controls.Add(this.lblLocalMailDomains);
            this.Controls.Add(this.txtLocalMailDomains);
            this.Controls.Add(this.grpFetchMail);
            this.Controls.Add(this.cboMailFetchType);
            this.Controls.Add(this.lblMailFetchType);
            this.Name = "ctlMailParser";
            this.Load += new System.EventHandler(this.ctlMailParser_Load);
            this.grpFetchMail.ResumeLayout(false);
            this.grpFetchMail.PerformLayout();
            this.grpImapSpecialSettings.ResumeLayout(false);
            this.grpImapSpecialSettings.PerformLayout();
            this.grpMailProcessSettings.ResumeLayout(false);
            this.grpMailProcessSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblMailFetchType;
        private System.Windows.Forms.GroupBox grpFetchMail;
        private System.Windows.Forms.Label lblLocalMailDomains;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.Label lblServerPort;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblUserName;
        public System.Windows.Forms.ComboBox cboMailFetchType;
        public System.Windows.Forms.TextBox txtLocalMailDomains;
        public System.Windows.Forms.TextBox txtServerName;
        public System.Windows.Forms.TextBox txtServerPort;
        public System.Windows.Forms.CheckBox chkAttachmentsOnly;
        public System.Windows.Forms.CheckBox chkDeleteMails;
        public System.Windows.Forms.TextBox txtPassword;
        public System.Windows.Forms.TextBox txtUserName;
        public System.Windows.Forms.CheckBox chkUnifyAttachmentNames;
        private System.Windows.Forms.CheckBox chkIgnoreInvalidCertificate;
        private System.Windows.Forms.Label lblImapBoxName;
        public System.Windows.Forms.TextBox txtImapBoxName;
        private System.Windows.Forms.Label lblFromPattern;
        public System.Windows.Forms.TextBox txtFromPattern;
        private System.Windows.Forms.Label lblSubjectPattern;
        public System.Windows.Forms.TextBox txtSubjectPattern;
        private System.Windows.Forms.GroupBox grpImapSpecialSettings;
        private System.Windows.Forms.GroupBox grpMailProcessSettings;
        private System.Windows.Forms.ComboBox cboMailSecurity;
        private System.Windows.Forms.Label lblConnectionSecurity;
        private System.Windows.Forms.Label lbMailFileExtension;
        public System.Windows.Forms.TextBox txtMailFileExtension;
        private ctlAzureMailFetcher azureMailFetcher;
        private System.Windows.Forms.Button btnTestMailConfiguration;
    }
}
