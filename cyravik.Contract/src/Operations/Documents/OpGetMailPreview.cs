/*
 * Describes looking up an archived e-mail's details by version id. The response echoes the object
 * and version ids. It returns the sender, recipients, subject, send date, body, attachment names,
 * message id and file format as plain serialized values.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Retrieves details for an archived e-mail document (EML or MSG file format)")]
    [Route("/getmailpreview", Verbs = "GET,POST")]
    [DataContract]
    public class GetMailPreview : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public Int32 VersionId { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetMailPreviewResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public Int32 ObjectId { get; set; }
        [DataMember(Order = 11)]
        public Int32 VersionId { get; set; }
        [DataMember(Order = 12)]
        public string MailFrom { get; set; }
        [DataMember(Order = 13)]
        public string MailTo { get; set; }
        [DataMember(Order = 14)]
        public string MailCc { get; set; }
        [DataMember(Order = 15)]
        public string MailBcc { get; set; }
        [DataMember(Order = 16)]
        public string MailSubject { get; set; }
        /// <summary>
        /// DateTime is a value type and is never null, so an unset date arrives as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 17)]
        public System.DateTime MailSendDate { get; set; }
        [DataMember(Order = 18)]
        public string MailBody { get; set; }
        /// <summary>
        /// A bool paired with MailBody; it reads false when no value is set.
        /// </summary>
        [DataMember(Order = 19)]
        public bool MailBodyIsHtml { get; set; }
        /// <summary>
        /// Holds strings only; no attachment data travels in this response.
        /// </summary>
        [DataMember(Order = 20)]
        public List<string> MailAttachments { get; set; }
        [DataMember(Order = 21)]
        public string MailMessageId { get; set; }
        [DataMember(Order = 22)]
        public string FileFormat { get; set; }

        /// <summary>
        /// Order 1 puts the status ahead of the mail fields, which start at 10.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
