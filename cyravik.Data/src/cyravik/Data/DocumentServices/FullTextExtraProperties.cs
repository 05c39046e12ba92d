/*
 * Carries mail header fields as a data contract. Every property is marked DataMember, so
 * DataContractSerializer serializes all eight.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Data.DocumentServices
{
    [DataContract]
    public class FullTextExtraProperties
    {
        [DataMember]
        public string Mailbcc { get; set; }
        [DataMember]
        public string Mailcc { get; set; }
        [DataMember]
        public string Mailfrom { get; set; }
        [DataMember]
        public string Mailmessageid { get; set; }
        [DataMember]
        public int Mailparentmailid { get; set; }
        [DataMember]
        public string Mailsubject { get; set; }
        [DataMember]
        public string Mailto { get; set; }
        /// <summary>
        /// Nullable, so a missing send date stays null; Mailparentmailid has no such option and
        /// defaults to 0.
        /// </summary>
        [DataMember]
        public DateTime? Mailsenddate { get; set; }
    }
}
