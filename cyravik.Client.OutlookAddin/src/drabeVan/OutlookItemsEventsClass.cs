/*
 * Watches the items of the folder AddinModule connects it to (Sent Mail at startup). When the
 * compose checkbox is pressed, each mail added to Sent Mail is saved to the import folder through
 * AddinModule.SaveMailItemToCyravik. Errors are shown in a message box, and the looked-up COM
 * objects are released afterwards.
 */
using System;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using cyravik.Client.OutlookAddin;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace drabeVan
{
    public class OutlookItemsEventsClass : ADXOutlookItemsEvents
    {
        public OutlookItemsEventsClass(ADXAddinModule module) : base(module) { }
        /// <summary>
        /// A non-mail item makes newMail null, and SaveMailItemToCyravik then returns null without
        /// saving.
        /// </summary>
        public override void ItemAdd(object item, object sourceFolder)
        {
            //Es ist eingestellt, Mails automatisch in die Inbox speichern zu lassen.
            if (AddinModule.CurrentInstance.cyravikRibbonCheckBoxSaveToInbox.Pressed == true)
            {
                NameSpace outlookNamespace = null;
                MAPIFolder targetFolder = null;
                Items explorerItems = null;
                MailItem newMail = item as MailItem;

                try
                {
                    outlookNamespace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                    targetFolder = outlookNamespace.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                    MAPIFolder inFolder = sourceFolder as MAPIFolder;
                    // The source folder is compared with the default Sent Mail folder by
                    // FolderPath.
                    if (inFolder.FolderPath == targetFolder.FolderPath)
                    {
                        //sent mails should be saved
                        AddinModule.CurrentInstance.SaveMailItemToCyravik(newMail);
                    }
                                            
                }
                catch (System.Exception exc)
                {
                    // An error shows only its message and is not rethrown, so Outlook keeps adding
                    // items.
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    //Cleanup
                    if (targetFolder != null) Marshal.ReleaseComObject(targetFolder);
                    if (explorerItems != null) Marshal.ReleaseComObject(explorerItems);
                    if (outlookNamespace != null) Marshal.ReleaseComObject(outlookNamespace);
                }
            }
        }
        /// <summary>
        /// The remaining folder events are overridden with empty bodies and trigger no action.
        /// </summary>
        public override void ProcessItemAdd(object item) { }
        public override void ItemChange(object item, object sourceFolder) { }
        public override void ItemRemove(object sourceFolder) { }

        public override void BeforeFolderMove(object moveTo, object sourceFolder, ADXCancelEventArgs e) { }
        public override void BeforeItemMove(object item, object moveTo, object sourceFolder, ADXCancelEventArgs e) { }
    }
}
