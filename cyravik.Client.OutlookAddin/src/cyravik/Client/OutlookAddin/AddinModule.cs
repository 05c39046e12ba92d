/*
 * Saves Outlook mails and attachments as files in an import folder and can then start an external
 * file-import process. The explorer ribbon, the read ribbon and the right-click menu all route to
 * two handlers: one saves the selection, the other saves one mail, or the selected attachments,
 * and then starts the import. In the compose window, a checkbox stores its state as a value under
 * HKCU in the registry. The Outlook ItemLoad event copies that value back into the checkbox's
 * Pressed property. The Sent Mail watcher created at startup reads Pressed to decide whether to
 * save each sent mail.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;
using System.IO;
using System.Runtime.InteropServices;

namespace cyravik.Client.OutlookAddin {
    [ProgId("cyravik.Client.OutlookAddin.AddinModule")]
    [Guid("CB0A4F22-6F60-4459-910B-1D814310CB4D")]
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// The Sent Mail items wrapper; it stays null until AddinStartupComplete runs, and shutdown
        /// disconnects and disposes it only when it was created.
        /// </summary>
        private drabeVan.OutlookItemsEventsClass itemsEvents = null;

        /// <summary>
        /// Calls EnableVisualStyles before InitializeComponent, then replaces the designer's fixed
        /// captions with the branded product name.
        /// </summary>
        public AddinModule() {
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeComponent();
            // The product name is passed as the format argument of the localized resource string.
            this.cyravikRibbonCheckBoxSaveToInbox.Caption = string.Format(Properties.resStrings.Inspector_SaveCopyInCyravik, Branding.BrandManager.CurrentProfile.ProductName);

            this.cyravikRibbonTab.Caption = Branding.BrandManager.CurrentProfile.ProductName;
            this.cyravikRibbonTabSaveToCyravikMailSend.Caption = Branding.BrandManager.CurrentProfile.ProductName;

            this.adxRibbonMenuRightclickOnMail.Caption = Branding.BrandManager.CurrentProfile.ProductName;

            // Image indexes refer to cyravikImageList: 4 is logo_cyravik_16.png and 6 is
            // LOGO_16.png.
            if (Branding.BrandManager.CurrentProfile.ProductName == "cyravik")
            {
                this.adxRibbonMenuRightclickOnMail.Image = 4;
            }
            else
            {
                this.adxRibbonMenuRightclickOnMail.Image = 6;
            }
            
        }

        /// <summary>
        /// Creates the container on first request when none exists, so callers never get null;
        /// InitializeComponent assigns the same field.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer() {
            if (this.components == null)
                this.components = new Container();
            return this.components;
        }

        /// <summary>
        /// The COM registration hooks only delegate to the Add-in Express base; InitializeComponent
        /// sets RegisterForAllUsers to true.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t) {
            ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t) {
            ADXUnregister(t);
        }

        public override void UninstallControls() {
            base.UninstallControls();
        }

        /// <summary>
        /// Returns null if the running module is not this type; OutlookItemsEventsClass reaches the
        /// checkbox and SaveMailItemToCyravik through this property.
        /// </summary>
        public static AddinModule CurrentInstance {
            get {
                return ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        /// <summary>
        /// The as-cast yields null when the host object is not an Outlook _Application.
        /// </summary>
        public _Application OutlookApp {
            get {
                return HostApplication as _Application;
            }
        }

        /// <summary>
        /// Connects the wrapper to the default Sent Mail folder, so its ItemAdd override runs for
        /// items arriving there.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e) {
            itemsEvents = new drabeVan.OutlookItemsEventsClass(this);
            itemsEvents.ConnectTo(ADXOlDefaultFolders.olFolderSentMail, true);
            
        }

        /// <summary>
        /// Disconnects from the folder before disposing the wrapper.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e) {
            // release our wrapper
            if (itemsEvents != null) {
                itemsEvents.RemoveConnection();
                itemsEvents.Dispose();
            }
        }

        #region Ribbon-Events

        #region Save to Inbox

        /// <summary>
        /// Attachment context menus pass an AttachmentSelection as control.Context, and each
        /// selected attachment is saved. Otherwise, every MailItem in the explorer selection is
        /// saved and other item types are skipped. The right-click menu button reuses this handler.
        /// </summary>
        private void cyravikRibbonButtonSaveToInbox_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                // With no explorer window the click does nothing; the attachment branch is also
                // reached only when the explorer selection is non-empty.
                if (OutlookApp.ActiveExplorer() == null) return;
                if (OutlookApp.ActiveExplorer().Selection != null && OutlookApp.ActiveExplorer().Selection.Count > 0)
                {
                    MailItem mi = null;
                    AttachmentSelection s = sender as AttachmentSelection;
                    AttachmentSelection a = control.Context as AttachmentSelection;
                    if (a != null)
                    {
                        if (a.Count >= 0)
                        {
                            foreach (Attachment att in a)
                            {
                                SaveAttachmentItemToCyravik(att);
                            }
                        }
                    }
                    else
                    {
                        // Outlook collections are 1-based, so three selected items are read at
                        // indexes 1, 2 and 3.
                        for (int i = 1; i <= OutlookApp.ActiveExplorer().Selection.Count; i++)
                        {
                            mi = OutlookApp.ActiveExplorer().Selection[i] as MailItem;
                            if (mi != null)
                            {
                                SaveMailItemToCyravik(mi);
                            }
                        }
                    }
                }
                else if(OutlookApp.ActiveExplorer().Selection == null || OutlookApp.ActiveExplorer().Selection.Count ==0)
                {
                    MessageBox.Show(Properties.resStrings.ErrorNoMailsSelected, Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            
            }
            catch (System.Exception ex)
            {
                // {1} is a newline, so the text reads: two newlines, "Details:", two newlines,
                // then the message. An exception stops the loop, and files already saved remain.
                var detail = string.Format("{1}{1}Details:{1}{1}{0}", ex.Message, Environment.NewLine);
                MessageBox.Show("An error occurred in OnAction: " + detail,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
        }
        #endregion Save to Inbox

        #region Save to Inbox and Import

        /// <summary>
        /// For attachments, every selected file is saved but only the last returned path is
        /// imported; for example, three attachments give three files and one import of the third.
        /// For mails, exactly one selected item is allowed.
        /// </summary>
        private void cyravikRibbonButtonSaveToInboxAndImport_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                string fileName = null;
                if (OutlookApp.ActiveExplorer() == null) return;
                AttachmentSelection s = sender as AttachmentSelection;
                AttachmentSelection a = control.Context as AttachmentSelection;
                Attachment fILEtoIMPORT = null;
                if (a != null)
                {
                    if (a.Count >= 0)
                    {
                        foreach (Attachment att in a)
                        {
                            // fileName is overwritten on each pass; with no attachments it stays
                            // null and the import command gets an empty quoted name.
                            fileName = SaveAttachmentItemToCyravik(att);
                            fILEtoIMPORT = att;
                        }
                        RunDvRunQueryFileImport(fileName);

                    }
                }
                else
                {
                    // If the single selected item is not a MailItem, sFileName stays null and the
                    // import still starts.
                    if (OutlookApp.ActiveExplorer().Selection != null && OutlookApp.ActiveExplorer().Selection.Count == 1)
                    {
                        MailItem mi = null;
                        string sFileName = null;
                        for (int i = 1; i <= OutlookApp.ActiveExplorer().Selection.Count; i++)
                        {
                            mi = OutlookApp.ActiveExplorer().Selection[i] as MailItem;
                            if (mi != null)
                            {
                                sFileName = SaveMailItemToCyravik(mi);
                            }
                        }
                        RunDvRunQueryFileImport(sFileName);
                    }
                    else if(OutlookApp.ActiveExplorer().Selection == null || OutlookApp.ActiveExplorer().Selection.Count == 0)
                    {
                        MessageBox.Show(Properties.resStrings.ErrorNoMailsSelected, Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (OutlookApp.ActiveExplorer().Selection == null || OutlookApp.ActiveExplorer().Selection.Count >1)
                    {
                        // Reached when more than one item is selected.
                        MessageBox.Show(Properties.resStrings.ErrorOnlyOneMailAllowed, Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch (System.Exception ex)
            {
                var detail = string.Format("{1}{1}Details:{1}{1}{0}", ex.Message, Environment.NewLine);
                MessageBox.Show("An error occurred in OnAction: " + detail,
                    Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
        }

        #endregion

        #region Runtime Functions
        //Store Mail Item in CYRAVIK SOLRIFEN Mail inba
        public string SaveMailItemToCyravik(MailItem mi)
        {
            // A null mail returns null without touching the file system.
            if (mi == null) return null;

            // The subject is cleaned by the helper, then made unique inside the import folder with
            // a .msg extension; the full path is returned for the import step.
            var mailName_Outlook = clsHelper.GetDownloadFileNameWithoutExtension(mi.Subject);
            var mailName_Complete = clsHelper.GetUniqueFileName(clsHelper.GetDVIMPORTFolder(), mailName_Outlook, ".msg");

            mi.SaveAs(mailName_Complete, OlSaveAsType.olMSG);
            return mailName_Complete;
        }
        //Store the attachment file in dovuvita SOLRIFEN
        private string SaveAttachmentItemToCyravik(Attachment a)
        {
            // A null attachment shows a message and returns null instead of throwing.
            if (a == null)
            {
                MessageBox.Show(Properties.resStrings.NoValidAttachmentFound, Branding.BrandManager.CurrentProfile.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return null;
            }

            // The name and extension are split, and only the name is cleaned: "report.pdf" gives a
            // cleaned "report" plus ".pdf", made unique in the same import folder as mails.
            var attachmentName_Outlook = clsHelper.GetDownloadFileNameWithoutExtension(Path.GetFileNameWithoutExtension(a.FileName));
            var attachmentName_Complete = clsHelper.GetUniqueFileName(clsHelper.GetDVIMPORTFolder(), attachmentName_Outlook, (Path.GetExtension(a.FileName)));
            a.SaveAsFile(attachmentName_Complete);

            return attachmentName_Complete;
        }

        //Start the cyravik runqueryServiceClient in fileimport mode to analyse, store and import the cyravik SOLRIFEN MailItem later on
        private void RunDvRunQueryFileImport(string fileName)
        {
            // The quotes keep a path containing spaces as one argument, for example: fileimport
            // /doc.Filename="C:\Import\a b.msg".
            clsHelper.StartDvRunQueryProcess(string.Format("fileimport /doc.Filename=\"{0}\"", fileName));
        }
        private void RunDvRunQueryStartClient()
        {
            // Starts the same process with the startclient mode argument instead of a file.
            clsHelper.StartDvRunQueryProcess("/mode:startclient");
        }

        #endregion

        #endregion Save to Inbox and Import

        #region Save Mail Item on Send

        /// <summary>
        /// Stamps the number property SaveToCyravikSOLRIFEN onto the mail with the stored setting (0 or
        /// 1). This only happens when the checkbox is enabled and the inspector of its ribbon holds a MailItem.
        /// </summary>
        private void cyravikRibbonCheckBoxSaveToInbox_PropertyChanging(object sender, AddinExpress.MSO.ADXRibbonPropertyChangingEventArgs e)
        {
            if (cyravikRibbonCheckBoxSaveToInbox.Enabled)
            {
                //Get the MailItem and add the custom value 
                Inspector insp = e.Context as Inspector;
                MailItem mail = insp != null ? insp.CurrentItem as MailItem : null;
                if (mail != null)
                {
                    // The stored value is read from the registry, which OnClick writes, rather
                    // than from the event arguments.
                    UserProperty prop = mail.UserProperties.Add("SaveToCyravikSOLRIFEN", OlUserPropertyType.olNumber, Type.Missing, Type.Missing);
                    prop.Value = GetSaveItemOnSendSettingFromRegistry();
                }
            }
        }

        /// <summary>
        /// The state is stored as 1 or 0 under HKCU, so it outlasts restarts and is reloaded into
        /// the checkbox on every ItemLoad.
        /// </summary>
        private void cyravikRibbonCheckBoxSaveToInbox_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            if (pressed) SetSaveItemOnSendSettingToRegistry(1);
            else SetSaveItemOnSendSettingToRegistry(0);
        }

        /// <summary>
        /// Any non-zero stored value counts as pressed.
        /// </summary>
        public bool chkInspector_Save_GetPressed()
        {
            int enabled = GetSaveItemOnSendSettingFromRegistry();
            if (enabled == 0)
                return false;
            else
                return true;
        }

        private int GetSaveItemOnSendSettingFromRegistry()
        {
            // Registry.GetValue returns null for a missing key and the default 0 for a missing
            // value; Convert.ToInt32(null) is 0, so both cases mean off.
            return Convert.ToInt32(Registry.GetValue(@"HKEY_CURRENT_USER\Software\cyravik\cyravik.Client", "OutlookIntegrationSaveItemOnSend", 0));
        }

        private void SetSaveItemOnSendSettingToRegistry(int newSetting)
        {
            // Registry.SetValue creates the key if needed and stores an int as a DWORD.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\cyravik\cyravik.Client", "OutlookIntegrationSaveItemOnSend", newSetting);
        }
        #endregion Save Mail Contex Menu Item's

        #region RightClick On Mail

        /// <summary>
        /// The context-menu buttons forward to the ribbon handlers; the control's Context decides
        /// whether the attachment branch or the mail branch runs.
        /// </summary>
        private void adxRibbonButtonSaveToInbox_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            cyravikRibbonButtonSaveToInbox_OnClick(sender,control,pressed);
        }

        private void adxRibbonButtonSaveToInboxAndImport_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            cyravikRibbonButtonSaveToInboxAndImport_OnClick(sender, control, pressed);
        }
        
        #endregion

        #region Inspector Events

        /// <summary>
        /// Wired to ItemLoad, this sets the shared checkbox from the registry each time an item
        /// loads; ItemAdd then relies on that Pressed value.
        /// </summary>
        private void chkInspector_Save_GetPressed(object sender, object item)
        {
            this.cyravikRibbonCheckBoxSaveToInbox.Pressed = chkInspector_Save_GetPressed();

        }

        #endregion Inspector Events
    }
}
