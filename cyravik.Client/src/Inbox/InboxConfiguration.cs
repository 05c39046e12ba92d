using System.IO;
using System.Linq;

namespace cyravik.Client.Inbox
{
    /// <summary>
    /// One watched inbox folder and its tree root. GetTree brings the root's children in line with
    /// the folder's content (subfolders only where AllowSubFolder).
    /// </summary>
    public class InboxConfiguration
    {
        public InboxConfiguration(string folder, string displayName, bool sendTo, bool allowSubFolder)
        {
            Folder = Directory.Exists(folder) ? new DirectoryInfo(folder).FullName : null;
            DisplayName = displayName;
            SendTo = sendTo;
            AllowSubFolder = allowSubFolder;
            Root = new InboxObject
            {
                Name = displayName,
                Extmetadata = Folder,
                Objecttype = (int)FileSystemObjectType.Folder,
                Transactiontype = "INBOX"
            };
        }

        public string Folder { get; private set; }
        public string DisplayName { get; private set; }
        public bool SendTo { get; private set; }
        public bool AllowSubFolder { get; private set; }
        public string SystemAlias { get; set; }
        public InboxObject Root { get; private set; }

        /// <summary>Refreshes the children of node from its folder; true when anything changed.</summary>
        public bool GetTree(InboxObject node)
        {
            bool changed = false;
            DirectoryInfo dir = new DirectoryInfo(node.Extmetadata);
            FileSystemInfo[] entries = AllowSubFolder
                ? dir.GetFileSystemInfos()
                : dir.GetFiles();
            changed |= node.children.RemoveAll(c => !entries.Any(e => e.FullName == c.Extmetadata)) > 0;
            foreach (FileSystemInfo entry in entries)
            {
                InboxObject child = node.children.FirstOrDefault(c => c.Extmetadata == entry.FullName);
                FileInfo file = entry as FileInfo;
                if (child == null)
                {
                    child = new InboxObject
                    {
                        Name = entry.Name,
                        Description = entry.Name,
                        Extmetadata = entry.FullName,
                        Status = (int)enFileStatus.CheckIn,
                        Fileextension = file != null ? file.Extension.Trim('.') : null,
                        Filesize = file != null ? (int)file.Length : 0,
                        Transactiontype = "INBOX",
                        Objecttype = (int)(file != null ? FileSystemObjectType.File : FileSystemObjectType.Folder)
                    };
                    node.children.Add(child);
                    changed = true;
                }
                else if (file != null && child.Filesize != (int)file.Length)
                {
                    child.Filesize = (int)file.Length;
                    changed = true;
                }
                if (file == null && child.expanded)
                    changed |= GetTree(child);
            }
            return changed;
        }
    }
}
