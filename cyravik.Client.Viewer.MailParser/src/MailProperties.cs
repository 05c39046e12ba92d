/*
 * Carries what MailFileReader extracts from one mail file: display strings and bare comma-joined
 * addresses, date, subject, body and attachment names, with the attachment count derived from
 * AttachmentList.
 */
using MsgReader.Outlook;

namespace cyravik.Client.Viewer.MailParser
{
    using System;
    using System.Collections.Generic;
    using MsgReader.Mime.Decode;

    public class MailProperties
    {
        public string From { get; set; }
        public string FromAddress { get; set; }

        public string To { get; set; }
        public string ToAddresses { get; set; }
        public string Cc { get; set; }
        public string CcAddresses { get; set; }
        public string Bcc { get; set; }
        public string BccAddresses { get; set; }

        public DateTime Date { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// A null AttachmentList counts as zero attachments, so HasAttachments is false without a
        /// null check by callers.
        /// </summary>
        public int AttachmentCounter => this.AttachmentList == null ? 0 : this.AttachmentList.Count;
        public bool HasAttachments => this.AttachmentCounter > 0;
        public List<String> AttachmentList { get; set; }
        public bool IsHTML { get; set; }
        public int Size { get; set; }
        public bool SentBySelf { get; set; }
        public string MessageId { get; set; }
    }
}
