/*
 * Edits the Azure mailbox retrieval part of the mail parser settings. On Load, if the control sits
 * directly in a ctlMailParser, every text box and the delete checkbox report their changes to that
 * parent's TextChanged handler, and the checkbox is hidden in connection test mode.
 * PopulateSettings fills the fields from a MailParserSettings. GetAzureSettings and
 * GetDeleteMailCheckedState read them back separately, because the delete flag belongs to
 * MailParserSettings and not to AzureMailSettings.
 */
using System;
using System.Windows.Forms;

using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlAzureMailFetcher : UserControl
    {
        public ctlAzureMailFetcher()
        {
            InitializeComponent();
        }

        private void ctlAzureMailFetcher_Load(object sender, EventArgs e)
        {
            // Only the immediate Parent is checked. If the control is nested in another container,
            // no change notifications are wired and the checkbox stays visible.
            if (Parent is ctlMailParser)
            {
                ctlMailParser mailParser = Parent as ctlMailParser;
                txtAzureAppClientId.TextChanged += new System.EventHandler(mailParser.TextChanged);
                txtAzureTenantId.TextChanged += new System.EventHandler(mailParser.TextChanged);
                txtAzureAppRegClientSecret.TextChanged += new System.EventHandler(mailParser.TextChanged);
                txtAzureMailboxFolderName.TextChanged += new System.EventHandler(mailParser.TextChanged);
                txtAzureUserId.TextChanged += new System.EventHandler(mailParser.TextChanged);
                chkAzureDeleteMails.CheckedChanged += new System.EventHandler(mailParser.TextChanged);
                // Hiding the checkbox does not change its Checked value, and
                // GetDeleteMailCheckedState still returns it.
                if (mailParser.IsInConnectionTestMode)
                    chkAzureDeleteMails.Hide();
            }
        }

        internal void PopulateSettings(MailParserSettings mailParserSettings)
        {
            AzureMailSettings azureSettings = mailParserSettings.AzureMailRetrieval;
            // When there are no Azure settings, the text boxes keep whatever they already contain.
            if (azureSettings != null)
            {
                txtAzureAppClientId.Text = azureSettings.AzureApplicationClientId;
                txtAzureTenantId.Text = azureSettings.AzureTenantId;
                txtAzureAppRegClientSecret.Text = azureSettings.AzureClientSecret;
                txtAzureMailboxFolderName.Text = azureSettings.AzureMailboxFolderName;
                txtAzureUserId.Text = azureSettings.AzureMailboxUserId;
            }
            // Set outside the null check because DeleteMail belongs to MailParserSettings, so it
            // is applied even when AzureMailRetrieval is null.
            chkAzureDeleteMails.Checked = mailParserSettings.DeleteMail;
        }

        internal AzureMailSettings GetAzureSettings()
        {
            AzureMailSettings azureSettings = new AzureMailSettings
            {
                AzureApplicationClientId = txtAzureAppClientId.Text,
                AzureTenantId = txtAzureTenantId.Text,
                AzureClientSecret = txtAzureAppRegClientSecret.Text,
                AzureMailboxFolderName = txtAzureMailboxFolderName.Text,
                AzureMailboxUserId = txtAzureUserId.Text
            };
            // An empty folder name is stored as "Inbox". The text box itself stays empty.
            if (string.IsNullOrEmpty(azureSettings.AzureMailboxFolderName))
            {
                azureSettings.AzureMailboxFolderName = "Inbox";
            }
            return azureSettings;
        }

        internal bool GetDeleteMailCheckedState()
        {
            return chkAzureDeleteMails.Checked;
        }
    }
}
