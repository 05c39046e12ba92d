using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using log4net;

namespace cyravik.Client.Mail
{
    /// <summary>
    /// Hands downloaded documents to the user's mail program: a new mail with the files attached,
    /// or (Outlook only) the files added to the mail being written. Auto picks Outlook when it is
    /// installed and Simple MAPI otherwise. The calls run on the UI thread (COM and MAPI need an
    /// STA thread and a window to show their dialogs over).
    /// </summary>
    public class MailClient
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Client.Mail");
        private readonly Dispatcher _dispatcher;
        private readonly dvMailClientType _type;

        public MailClient(dvMailClientType mailClientType, Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _type = mailClientType;
            if (_type == dvMailClientType.Auto)
            {
                _type = Type.GetTypeFromProgID("Outlook.Application") != null ? dvMailClientType.Outlook : dvMailClientType.MAPI;
            }
        }

        /// <summary>Adding files to the mail being written needs Outlook.</summary>
        public bool AddAttachmentSupported
        {
            get { return _type == dvMailClientType.Outlook; }
        }

        public string GetInfo()
        {
            return string.Format("Mail client: {0}, adding attachments {1}supported", _type, AddAttachmentSupported ? "" : "not ");
        }

        /// <summary>Opens a new mail with the files attached; true when the mail program took them.</summary>
        public bool SendMail(List<string> files, string subject)
        {
            bool result = false;
            _dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    if (_type == dvMailClientType.Outlook)
                    {
                        Outlook._MailItem mail = (Outlook._MailItem)GetOutlook().CreateItem(Outlook.OlItemType.olMailItem);
                        foreach (string file in files)
                            mail.Attachments.Add(file, Type.Missing, Type.Missing, Type.Missing);
                        mail.Subject = subject;
                        mail.Display(false);
                        result = true;
                    }
                    else
                    {
                        result = SendMapiMail(files, subject);
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Could not create mail.", ex);
                }
            }));
            return result;
        }

        /// <summary>Adds the files to the mail open in Outlook's active window.</summary>
        public bool AddAttachments(List<string> files)
        {
            bool result = false;
            _dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    dynamic inspector = GetOutlook().ActiveWindow();
                    Outlook._MailItem mail = inspector?.CurrentItem as Outlook._MailItem;
                    if (mail != null)
                    {
                        foreach (string file in files)
                            mail.Attachments.Add(file, Type.Missing, Type.Missing, Type.Missing);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Could not add attachments to the active mail.", ex);
                }
            }));
            return result;
        }

        private static Outlook._Application GetOutlook()
        {
            return (Outlook._Application)Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
        }

        #region Simple MAPI
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        private static bool SendMapiMail(List<string> files, string subject)
        {
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr fileDescs = Marshal.AllocHGlobal(size * files.Count);
            try
            {
                for (int i = 0; i < files.Count; i++)
                {
                    MapiFileDesc desc = new MapiFileDesc { position = -1, path = files[i], name = Path.GetFileName(files[i]) };
                    Marshal.StructureToPtr(desc, fileDescs + i * size, false);
                }
                MapiMessage message = new MapiMessage { subject = subject, fileCount = files.Count, files = fileDescs };
                int error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // 0 is success, 1 the user's cancel
                if (error > 1)
                    _log.ErrorFormat("MAPISendMail failed with error {0}.", error);
                return error == 0;
            }
            finally
            {
                for (int i = 0; i < files.Count; i++)
                    Marshal.DestroyStructure(fileDescs + i * size, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(fileDescs);
            }
        }
        #endregion
    }
}
