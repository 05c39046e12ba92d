/*
 * Describes a batch import user for the service contract: identity, login settings, email, type
 * and network lists. Every property carries a DataMember Order, which fixes its serialized
 * position. Each also has a Documentation attribute that uses table layout, text values and
 * Helvetica. Orders jump from 7 to 30, which the serializer accepts because only the relative
 * order counts. NewPassword is the only member that sets CensorValue on its Documentation
 * attribute.
 */
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using ServiceStack;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// DataContract makes serialization opt-in, so a property added here without DataMember is not
    /// sent.
    /// </summary>
    [DataContract]
    public class dtoBatchimportusers
    {
        /// <remarks/>
        [DataMember(Order = 1)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Batchimportuserid { get; set; }

        [DataMember(Order = 2)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Systemreference { get; set; }

        /// <remarks/>
        [DataMember(Order = 3)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Username { get; set; }

        /// <remarks/>
        [DataMember(Order = 4)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            CensorValue = true,
            Font = DocumentationFont.Helvetica)]
        public string NewPassword { get; set; }

        /// <remarks/>
        [DataMember(Order = 5)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public bool Allowlogin { get; set; }

        /// <summary>
        /// A plain string; no format check is made on it here.
        /// </summary>
        [DataMember(Order = 6)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Batchimportuseremail { get; set; }

        [DataMember(Order = 7)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Batchimportusertype { get; set; }

        /// <summary>
        /// Orders 30 and 31 place the two network lists after all other members. Both are single
        /// strings, so any list format inside them is left to the code that reads them.
        /// </summary>
        [DataMember(Order = 30)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Allowednetworks { get; set; }

        [DataMember(Order = 31)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Blockednetworks { get; set; }
    }
}
