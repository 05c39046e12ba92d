using System.IO;
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OfficeHostExample;
using Xunit;
using AddinModule = cyravik.Client.OutlookAddin.AddinModule;

namespace AddIns.Tests
{
    /// <summary>The Outlook add-in (010) loaded into the stand-in Outlook as the example does.</summary>
    [Collection("Office host")]
    public class OutlookAddinTests
    {
        private readonly HostFixture _host;
        private readonly string _inbox;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own Outlook and
        /// module.
        /// </summary>
        private readonly ApplicationClass _outlook = new ApplicationClass();
        private readonly AddinModule _module;

        public OutlookAddinTests(HostFixture host)
        {
            _host = host;
            _inbox = host.EmptyInbox();
            _module = new AddinModule();
            _module.OnConnection(_outlook);
            _module.OnStartupComplete();
        }

        private MailItem Mail(string subject)
        {
            var mail = (MailItem)_outlook.CreateItem(OlItemType.olMailItem);
            mail.Subject = subject;
            mail.SenderEmailAddress = "sender@example.org";
            mail.To = "office@example.org";
            return mail;
        }

        private ADXRibbonControl Explorer(string caption) => OfficeHost.Ribbon(_module, ADXRibbons.msrOutlookExplorer).First(c => c.Caption == caption);
        /// <summary>
        /// The mail compose ribbon is taken to hold the save-copy checkbox as its first checkbox.
        /// </summary>
        private ADXRibbonControl SaveCopy => OfficeHost.Ribbon(_module, ADXRibbons.msrOutlookMailCompose).OfType<ADXRibbonCheckBox>().First();
        private string[] InboxFiles => Directory.GetFiles(_inbox).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void SaveWritesEachSelectedMailAsMsgUnderAFreeNameFromItsSubject()
        {
            _outlook.ActiveExplorer().AddToSelection(Mail("Re: Offer 12/3?"));
            _outlook.ActiveExplorer().AddToSelection(Mail("Re: Offer 12/3?"));

            OfficeHost.Click(_module, Explorer("Save"), _outlook.ActiveExplorer());

            // ':', '/' and '?' are dropped from the subject: "Re: Offer 12/3?" becomes "Re Offer
            // 123". The second mail with that subject gets "(1)" before the extension instead of
            // overwriting the first.
            Assert.Equal(new[] { "Re Offer 123(1).msg", "Re Offer 123.msg" }, InboxFiles);
        }

        [Fact]
        public void SaveOnTheAttachmentMenuWritesTheSelectedAttachmentOnly()
        {
            var mail = Mail("Offer");
            // The hyphen in the attachment's name is kept in the written file.
            var attachment = mail.Attachments.Add(_host.TempFile("Offer 12-3.pdf", "%PDF-1.4 offer"));
            _outlook.ActiveExplorer().AddToSelection(mail);

            // The context is an attachment selection, not the explorer, so only the attachment is
            // written and not its mail.
            OfficeHost.Click(_module, OfficeHost.ContextMenu(_module, "Outlook.Explorer.ContextMenuAttachments").First(c => c.Caption == "Save"),
                new AttachmentSelection(attachment));

            Assert.Equal(new[] { "Offer 12-3.pdf" }, InboxFiles);
            Assert.Equal("%PDF-1.4 offer", File.ReadAllText(Path.Combine(_inbox, "Offer 12-3.pdf")));
        }

        [Fact]
        public void SaveWithNothingSelectedTellsTheUserAndWritesNothing()
        {
            using (var user = new User())
            {
                OfficeHost.Click(_module, Explorer("Save"), _outlook.ActiveExplorer());
                Assert.Single(user.MessageBoxes);
            }
            Assert.Empty(InboxFiles);
        }

        [Fact]
        public void TickingSaveCopyAndSendingWritesACopyOfTheSentMail()
        {
            var mail = Mail("Order confirmation");
            mail.Display();

            // Ticking arms saving for this mail and stores the setting as 1 in the registry.
            OfficeHost.Click(_module, SaveCopy, mail, pressed: true);
            mail.Send();

            Assert.Equal(new[] { "Order confirmation.msg" }, InboxFiles);
            Assert.Equal(1, Registry.GetValue(HostFixture.SettingKey, HostFixture.SettingName, null));
        }

        [Fact]
        public void UntickingSaveCopyLeavesTheSentMailUnsaved()
        {
            var mail = Mail("Private note");
            mail.Display();

            OfficeHost.Click(_module, SaveCopy, mail, pressed: true);
            // Unticking after ticking stores 0, and the sent mail is not written.
            OfficeHost.Click(_module, SaveCopy, mail, pressed: false);
            mail.Send();

            Assert.Empty(InboxFiles);
            Assert.Equal(0, Registry.GetValue(HostFixture.SettingKey, HostFixture.SettingName, null));
        }

        [Fact]
        public void ASentItemIsSavedWhenTheStoredSettingIsOn()
        {
            // What an earlier session's tick left: the setting stored as on.
            Registry.SetValue(HostFixture.SettingKey, HostFixture.SettingName, 1);
            // No click here: the stored value alone makes the send write a copy.
            var mail = Mail("Weekly report");

            mail.Display();
            mail.Send();

            Assert.Equal(new[] { "Weekly report.msg" }, InboxFiles);
        }
    }
}
