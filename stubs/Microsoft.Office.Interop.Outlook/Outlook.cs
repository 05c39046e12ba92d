// Stand-in for Microsoft.Office.Interop.Outlook: a plain in-memory Outlook (application, explorer,
// selection, folders, mail items, attachments) with the members the add-in 010 calls, so that its code
// runs without Outlook. A mail item saved as .msg is written with MsgKit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlSaveAsType { olTXT = 0, olRTF = 1, olTemplate = 2, olMSG = 3, olDoc = 4, olHTML = 5, olVCard = 6, olVCal = 7, olICal = 8, olMSGUnicode = 9 }
    public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16 }
    public enum OlItemType { olMailItem = 0 }

    public delegate void ApplicationEvents_11_ItemLoadEventHandler(object Item);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface _Application
    {
        Explorer ActiveExplorer();
        NameSpace GetNamespace(string Type);
    }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;
    }

    /// <summary>The Outlook application: one MAPI store with the default folders and one explorer on the inbox.</summary>
    public class ApplicationClass : _Application, ApplicationEvents_11_Event
    {
        private readonly NameSpace _session;
        private readonly Explorer _explorer = new Explorer();

        public ApplicationClass()
        {
            _session = new NameSpace(this);
        }

        public event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;

        public Explorer ActiveExplorer() { return _explorer; }

        public NameSpace GetNamespace(string Type) { return _session; }

        public object CreateItem(OlItemType ItemType) { return new MailItem(this); }

        internal void OnItemLoad(object item)
        {
            ItemLoad?.Invoke(item);
        }
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> _folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        internal NameSpace(ApplicationClass application)
        {
            Application = application;
            _folders[OlDefaultFolders.olFolderInbox] = new MAPIFolder("Inbox");
            _folders[OlDefaultFolders.olFolderSentMail] = new MAPIFolder("Sent Items");
            _folders[OlDefaultFolders.olFolderDrafts] = new MAPIFolder("Drafts");
            _folders[OlDefaultFolders.olFolderOutbox] = new MAPIFolder("Outbox");
            _folders[OlDefaultFolders.olFolderDeletedItems] = new MAPIFolder("Deleted Items");
        }

        public ApplicationClass Application { get; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return _folders[FolderType]; }
    }

    public class MAPIFolder
    {
        internal MAPIFolder(string name)
        {
            Name = name;
            Items = new Items(this);
        }

        public string Name { get; }
        public string FolderPath { get { return @"\\Outlook\" + Name; } }
        public Items Items { get; }
    }

    public class Items : IEnumerable
    {
        private readonly List<object> _items = new List<object>();
        private readonly MAPIFolder _folder;

        internal Items(MAPIFolder folder) { _folder = folder; }

        /// <summary>Raised for each item put into the folder. As in Outlook, a failing event sink does not fail the move.</summary>
        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count { get { return _items.Count; } }
        public object this[object Index] { get { return _items[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }

        internal void Add(object item)
        {
            _items.Add(item);
            if (ItemAdd == null) return;
            foreach (ItemsEvents_ItemAddEventHandler sink in ItemAdd.GetInvocationList())
            {
                try { sink(item); }
                catch (System.Exception ex) { Console.Error.WriteLine("Outlook stand-in: an ItemAdd event sink threw (ignored, as by Outlook): " + ex.Message); }
            }
        }

        internal void Remove(object item) { _items.Remove(item); }
    }

    public class Explorer
    {
        public Selection Selection { get; } = new Selection();

        public void AddToSelection(object Item) { Selection.List.Add(Item); }
        public void ClearSelection() { Selection.List.Clear(); }
    }

    public class Selection : IEnumerable
    {
        internal readonly List<object> List = new List<object>();
        public int Count { get { return List.Count; } }
        /// <summary>1-based, as all Outlook collections.</summary>
        public object this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
    }

    /// <summary>The attachments selected in the reading pane; the context of the attachment context menus.</summary>
    public class AttachmentSelection : IEnumerable
    {
        private readonly List<Attachment> _list;
        public AttachmentSelection(params Attachment[] attachments) { _list = new List<Attachment>(attachments); }
        public int Count { get { return _list.Count; } }
        public Attachment this[object Index] { get { return _list[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }

    /// <summary>The window an item is opened in; the context of the compose and read ribbons.</summary>
    public class Inspector
    {
        public Inspector(object item) { CurrentItem = item; }
        public object CurrentItem { get; }
    }

    public class MailItem
    {
        private readonly ApplicationClass _application;
        private MAPIFolder _parent;

        internal MailItem(ApplicationClass application)
        {
            _application = application;
            Attachments = new Attachments();
            UserProperties = new UserProperties();
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public Attachments Attachments { get; }
        public UserProperties UserProperties { get; }

        /// <summary>Opens the item in an inspector; Outlook loads it first and raises ItemLoad.</summary>
        public void Display(object Modal = null)
        {
            _application.OnItemLoad(this);
        }

        /// <summary>Sends the mail: it is filed in Sent Items.</summary>
        public void Send()
        {
            Move(_application.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
        }

        public object Move(MAPIFolder DestFldr)
        {
            _parent?.Items.Remove(this);
            _parent = DestFldr;
            DestFldr.Items.Add(this);
            return this;
        }

        public void SaveAs(string Path, object Type = null)
        {
            var type = Type == null ? OlSaveAsType.olMSG : (OlSaveAsType)Convert.ToInt32(Type);
            if (type != OlSaveAsType.olMSG && type != OlSaveAsType.olMSGUnicode)
                throw new NotSupportedException("Outlook stand-in saves .msg only: " + type);

            using (var email = new MsgKit.Email(new MsgKit.Sender(SenderEmailAddress ?? string.Empty, SenderName ?? string.Empty), Subject ?? string.Empty))
            {
                if (!string.IsNullOrEmpty(To)) email.Recipients.AddTo(To);
                email.BodyText = Body ?? string.Empty;
                foreach (Attachment a in Attachments)
                    email.Attachments.Add(new MemoryStream(a.Data), a.FileName);
                email.Save(Path);
            }
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> _list = new List<Attachment>();
        public int Count { get { return _list.Count; } }
        public Attachment this[object Index] { get { return _list[Convert.ToInt32(Index) - 1]; } }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }

        /// <summary>Attaches a copy of the file at Source.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            var path = (string)Source;
            var a = new Attachment(System.IO.Path.GetFileName(path), File.ReadAllBytes(path));
            _list.Add(a);
            return a;
        }
    }

    public class Attachment
    {
        internal Attachment(string fileName, byte[] data)
        {
            FileName = fileName;
            Data = data;
        }

        public string FileName { get; }
        internal byte[] Data { get; }

        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, Data); }
    }

    public class UserProperties : IEnumerable
    {
        private readonly List<UserProperty> _list = new List<UserProperty>();
        public int Count { get { return _list.Count; } }
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var p = new UserProperty(Name, Type);
            _list.Add(p);
            return p;
        }
    }

    public class UserProperty
    {
        internal UserProperty(string name, OlUserPropertyType type) { Name = name; Type = type; }
        public string Name { get; }
        public OlUserPropertyType Type { get; }
        public object Value { get; set; }
    }
}
