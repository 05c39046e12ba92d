using System.Collections.Generic;

namespace cyravik.Tools.GraphHelper.Models
{
    /// <summary>
    /// App registration (client credentials) used to reach a Microsoft 365 mailbox through Graph.
    /// </summary>
    public class GraphApplicationConnectionInfo
    {
        public string ApplicationClientId { get; set; }
        public string AzureTenantId { get; set; }
        public string ClientSecret { get; set; }
    }

    /// <summary>
    /// One batch of a mail folder: the folder's total item count and the messages fetched.
    /// </summary>
    public class GraphMailFolderResultSet
    {
        public int TotalItemCount { get; set; }
        public List<GraphMailElement> Elements { get; set; } = new List<GraphMailElement>();
    }

    public class GraphMailElement
    {
        public string Id { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>
    /// An attachment saved to disk. A signed message's MIME content is saved as .eml and flagged,
    /// so the caller can take the real attachments out of it.
    /// </summary>
    public class GraphMailAttachmentElement
    {
        public string Name { get; set; }
        public string FullDownloadFileName { get; set; }
        public bool IsContentAttachmentFromSignedMessage { get; set; }
    }
}
