using System.Collections.Generic;
using System.IO;

namespace cyravik.Services.Helper.GraphModels
{
    /// <summary>
    /// A mail to be sent through Microsoft Graph: sender mailbox, recipients, subject, body and attachments.
    /// </summary>
    public class GraphMailElement
    {
        public string From { get; set; }
        public List<string> To { get; set; }
        public List<string> Cc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsHtml { get; set; }
        public List<FileInfo> Attachments { get; set; }
    }
}
