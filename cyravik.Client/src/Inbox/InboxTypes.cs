using System.Collections.Generic;
using cyravik.Contract.Dto;

namespace cyravik.Client.Inbox
{
    /// <summary>Status of a file offered for import (dtoObjectsBase.Status).</summary>
    public enum enFileStatus
    {
        CheckIn = 0,
        Locked = 1
    }

    /// <summary>Object types of local file system entries, as the web client's import knows them.</summary>
    public enum FileSystemObjectType
    {
        File = 3,
        Folder = 4
    }

    /// <summary>A node of the inbox tree sent to the web client: a folder or file with its children.</summary>
    public class InboxObject : dtoObjectsBase
    {
        public bool expanded { get; set; }
        public List<InboxObject> children { get; set; } = new List<InboxObject>();
    }

    /// <summary>One inbox as stored in the registry and sent by the web client.</summary>
    public class InboxConfigurationEntry
    {
        public string Folder { get; set; }
        public string DisplayName { get; set; }
        public bool SendTo { get; set; }
        public bool AllowSubFolder { get; set; }
        public string SystemAlias { get; set; }
    }
}
