/*
 * Drives two add-in modules the way Office would. Each module is created, given a host Application
 * object through OnConnection and OnStartupComplete, and then has ribbon controls found by caption
 * through OfficeHost and clicked, with a window, selection or item as context. Main lists the
 * import folder first, so that after the Outlook run and the Word and Excel run it prints only the
 * files the clicks added, with their sizes. Dialogs that the Word and Excel buttons open are
 * answered by a User object, which polls the open modal forms on a timer while the click runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHostExample
{
    /// <summary>
    /// Loads the Outlook add-in (010) into a stand-in Outlook and the Office add-in (047) into a stand-in Word
    /// and Excel, uses their ribbon buttons on mails and documents made here, and lists what landed in the
    /// client's inbox folder.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms dialogs and the Office COM objects used here expect a single-threaded
        /// apartment on this thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The listing is taken before either run; Except later keeps only names that were
            // absent then, so a file the add-ins overwrite under an existing name is not printed.
            var inbox = cyravik.Client.OutlookAddin.clsHelper.GetDVIMPORTFolder();
            var before = Directory.GetFiles(inbox);

            Outlook();
            WordAndExcel();

            Console.WriteLine("New in the inbox folder " + inbox + ":");
            // All files come from one folder, so ordering by full path orders them by file name.
            foreach (var file in Directory.GetFiles(inbox).Except(before).OrderBy(f => f))
                Console.WriteLine("  " + Path.GetFileName(file) + " (" + new FileInfo(file).Length + " bytes)");
        }

        private static void Outlook()
        {
            var outlook = new ApplicationClass();
            var module = new cyravik.Client.OutlookAddin.AddinModule();
            // OnConnection has to come before any click: it stores the object as HostApplication
            // and connects the module's Outlook event components to it.
            module.OnConnection(outlook);
            module.OnStartupComplete();
            foreach (var c in OfficeHost.Ribbon(module, ADXRibbons.msrOutlookExplorer)) Console.WriteLine("Outlook explorer ribbon: " + c.Caption);

            // Two received mails, one with an attachment, both selected in the explorer.
            var received = outlook.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            // The attachment file is written to the temp folder first, because Attachments.Add
            // takes a path.
            var offer = Mail(outlook, "Re: Offer 12/3?", "Please find our offer attached.");
            var pdf = Path.Combine(Path.GetTempPath(), "Offer 12-3.pdf");
            File.WriteAllText(pdf, "%PDF-1.4 offer");
            offer.Attachments.Add(pdf);
            var invoice = Mail(outlook, "Invoice 4711", "Our invoice.");
            // Both mails are moved into the default inbox so the explorer selection holds received
            // mails.
            offer.Move(received);
            invoice.Move(received);
            var explorer = outlook.ActiveExplorer();
            explorer.AddToSelection(offer);
            explorer.AddToSelection(invoice);

            Console.WriteLine("Outlook: Save on two selected mails");
            // First throws if no explorer control has the caption "Save", so a renamed button
            // stops the run here.
            OfficeHost.Click(module, OfficeHost.Ribbon(module, ADXRibbons.msrOutlookExplorer).First(c => c.Caption == "Save"), explorer);

            Console.WriteLine("Outlook: Save on the selected attachment");
            // Outlook collections are 1-based, so Attachments[1] is the PDF added above.
            OfficeHost.Click(module, OfficeHost.ContextMenu(module, "Outlook.Explorer.ContextMenuAttachments").First(c => c.Caption == "Save"),
                new AttachmentSelection(offer.Attachments[1]));

            Console.WriteLine("Outlook: Save and import on one mail (dvRunQuery.exe is started only where the client is installed)");
            // The selection is cleared so that "Save and import" sees only the invoice.
            explorer.ClearSelection();
            explorer.AddToSelection(invoice);
            OfficeHost.Click(module, OfficeHost.Ribbon(module, ADXRibbons.msrOutlookExplorer).First(c => c.Caption == "Save and import"), explorer);

            // A new mail: the compose window opens, the user ticks "Save copy in ..." and sends it.
            var reply = Mail(outlook, "Order confirmation", "We confirm your order.");
            reply.Display();
            // The first check box on the compose ribbon is taken; the code assumes it is the "Save
            // copy in ..." box.
            var saveCopy = OfficeHost.Ribbon(module, ADXRibbons.msrOutlookMailCompose).OfType<ADXRibbonCheckBox>().First();
            // The state is asked with an Inspector around the reply, as when the compose window
            // shows, before the click; the returned value is not used.
            OfficeHost.GetPressed(module, saveCopy, new Inspector(reply));
            Console.WriteLine("Outlook: compose, tick \"" + saveCopy.Caption + "\" and send");
            // The click's context is the mail itself, not its inspector, and pressed: true sets
            // the check box's new state before its click handler runs.
            OfficeHost.Click(module, saveCopy, reply, pressed: true);
            reply.Send();

            // Raises AddinBeginShutdown, so the module can release what it set up at start-up.
            module.OnBeginShutdown();
        }

        private static void WordAndExcel()
        {
            // Word with a new, never saved document: "Save" asks for a name, the user types "Minutes".
            var word = new Word.ApplicationClass();
            word.Documents.Add().Content = Encoding.UTF8.GetBytes("Minutes of the meeting");
            // Each host gets its own module instance; the ADXAddinModule constructor points
            // CurrentInstance at the newest one, so from the Excel module on it no longer refers
            // to this one.
            var wordModule = new cyravik.Client.OfficeAddin.AddinModule();
            wordModule.OnConnection(word);
            wordModule.OnStartupComplete();
            Console.WriteLine("Word: Save on the new document " + word.ActiveDocument.Name);
            // The User types "Minutes" into the name dialog and presses OK; disposing it after the
            // click stops its timer.
            using (var user = new User("Minutes"))
                OfficeHost.Click(wordModule, OfficeHost.Ribbon(wordModule, ADXRibbons.adxrWord2007).First(c => c.Caption == "Save"), word);

            // Excel with a workbook opened from elsewhere: "Save as" proposes its name, the user accepts.
            var budget = Path.Combine(Path.GetTempPath(), "Budget.xlsx");
            File.WriteAllText(budget, "budget figures");
            var excel = new Excel.ApplicationClass();
            excel.Workbooks.Open(budget);
            var excelModule = new cyravik.Client.OfficeAddin.AddinModule();
            excelModule.OnConnection(excel);
            excelModule.OnStartupComplete();
            Console.WriteLine("Excel: Save as on " + excel.ActiveWorkbook.FullName);
            // Without a name the User leaves the proposed name in place and accepts it.
            using (var user = new User())
                OfficeHost.Click(excelModule, OfficeHost.Ribbon(excelModule, ADXRibbons.adxrExcel2007).First(c => c.Caption == "Save as"), excel);
        }

        /// <summary>
        /// The mail is only created and filled in; callers move, display or send it.
        /// </summary>
        private static MailItem Mail(ApplicationClass outlook, string subject, string body)
        {
            var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = subject;
            mail.Body = body;
            mail.SenderName = "Example Sender";
            mail.SenderEmailAddress = "sender@example.org";
            mail.To = "office@example.org";
            return mail;
        }
    }
}
