/*
 * Carries the state of one workflow across the service contract: its model, a running flag, the
 * current task, its creator, names and description, the last activity, and a first object id and
 * type. Every property has a DataMember Order, which sets its serialized position. Each also has
 * the same Documentation attribute with table layout, text values and Helvetica. Orders start at
 * 10 and skip 27 to 29; DataContractSerializer sorts by the values, so the gaps do not matter. The
 * class holds values only and checks nothing.
 */
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using ServiceStack;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Dto class for a workflow
    /// </summary>
    [DataContract]
    public class dtoWorkflow
    {
        /// <summary>
        /// If an int member is absent when deserialized, it stays 0, so 0 here can mean unset.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Workflowid { get; set; }

        [DataMember(Order = 11)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Systemreference { get; set; }

        [DataMember(Order = 12)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Workflowmodel { get; set; }

        /// <summary>
        /// Held as an int rather than a bool. This class assigns its values no meaning, so readers
        /// should not assume only 0 and 1.
        /// </summary>
        [DataMember(Order = 13)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int IsRunning { get; set; }

        [DataMember(Order = 14)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Currenttask { get; set; }

        /// <summary>
        /// Shares Order 15 with Currenttasktemplate. DataContractSerializer breaks such ties by
        /// member name, so Currenttaskdisplayname is written first, then Currenttasktemplate, and
        /// both still reach the output.
        /// </summary>
        [DataMember(Order = 15)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Currenttaskdisplayname { get; set; }

        /// <summary>
        /// Because of the shared Order value, renaming either of these two members can change which
        /// one is written first.
        /// </summary>
        [DataMember(Order = 15)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Currenttasktemplate { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value serializes as DateTime.MinValue instead of being left
        /// out.
        /// </summary>
        [DataMember(Order = 16)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public DateTime Datecreated { get; set; }

        /// <summary>
        /// User id paired with the name and email below. The three are set separately, and nothing
        /// here keeps them consistent.
        /// </summary>
        [DataMember(Order = 17)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Usercreated { get; set; }

        [DataMember(Order = 18)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Createdusername { get; set; }

        [DataMember(Order = 19)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Createduseremail { get; set; }

        /// <summary>
        /// Workflowname, Workflowdisplayname and Workflowdescription are independent strings, and
        /// any of them may be null.
        /// </summary>
        [DataMember(Order=20)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Workflowname { get; set; }

        [DataMember(Order = 21)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Workflowdisplayname { get; set; }

        [DataMember(Order = 22)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Workflowdescription { get; set; }

        /// <summary>
        /// Like Datecreated, a plain DateTime, so a workflow with no recorded activity still
        /// carries a value.
        /// </summary>
        [DataMember(Order = 23)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public DateTime Datelastactivity { get; set; }

        /// <summary>
        /// Pairs with Lastactivityusername and Lastactivityuseremail in the same unchecked way as
        /// the creator fields.
        /// </summary>
        [DataMember(Order = 24)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Userlastactivity { get; set; }

        [DataMember(Order = 25)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Lastactivityusername { get; set; }

        [DataMember(Order = 26)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public string Lastactivityuseremail { get; set; }

        /// <summary>
        /// Order jumps from 26 to 30; only relative Order counts, so these two still follow every
        /// member above.
        /// </summary>
        [DataMember(Order = 30)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Firstobjectid { get; set; }

        /// <summary>
        /// An int kept next to Firstobjectid; nothing here checks that the two belong together.
        /// </summary>
        [DataMember(Order = 31)]
        [Documentation(
            ContentType = DocumentationContentType.Table,
            ValueType = DocumentationValueType.Text,
            Font = DocumentationFont.Helvetica)]
        public int Firstobjecttypeid { get; set; }
    }
}
