/*
 * Records one entry of a workflow's log as a data contract: the workflow, an entry type code, the
 * task and its result at that moment, the acting user by name and id, a timestamp, a message and
 * JSON metadata. Every member also carries a Description attribute, which can be read at run time
 * through reflection or TypeDescriptor.
 */
using ServiceStack;
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using cyravik.Contract.Configuration;
using System.ComponentModel;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Workflow task log entry that records the changes in a workflow's status.
    /// </summary>
    [DataContract]
    public class dtoWorkflowlog
    {
        [DataMember(Order = 10)]
        [Description("Unique auto-incrementing ID for this log record")]
        public int Workflowlogid { get; set; }

        [DataMember(Order = 11)]
        [Description("Workflow instance this log entry belongs to")]
        public int Workflow { get; set; }

        [DataMember(Order = 12)]
        [Description("Defines the type of entry of this record. (See dvTaskLogEntryType)")]
        public int Logentrytype { get; set; }

        [DataMember(Order = 13)]
        [Description("Current task of the workflow at the time of logging")]
        public string Currenttask { get; set; }

        [DataMember(Order = 14)]
        [Description("Current task of the workflow at the time of logging")]
        public string Currenttaskdisplayname { get; set; }

        [DataMember(Order = 15)]
        [Description("Task result of task in Currenttask at the time of logging")]
        public string Taskresult { get; set; }

        [DataMember(Order = 16)]
        [Description("User name of acting user (or SYSTEM)")]
        public string Logusername { get; set; }

        [DataMember(Order = 17)]
        [Description("")]
        public DateTime Logtimestamp { get; set; }

        [DataMember(Order = 18)]
        [Description("Actual log message")]
        public string Logmessage { get; set; }

        /// <summary>
        /// Metadata is an opaque string in the contract; its JSON is not parsed or validated here,
        /// so a malformed value passes through unchanged.
        /// </summary>
        [DataMember(Order = 19)]
        [Description("json string with property list (for user's answer of task)")]
        public string Metadata { get; set; }
        
        /// <summary>
        /// Loguserid has the highest Order, so it is serialized after Metadata even though
        /// Logusername, the other user field, comes much earlier.
        /// </summary>
        [DataMember(Order = 20)]
        [Description("User Id of acting user")]
        public int Loguserid { get; set; }

    }
}
