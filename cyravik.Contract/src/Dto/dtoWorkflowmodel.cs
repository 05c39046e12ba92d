/*
 * Describes one workflow model as a data contract: its database id and GUID, owning system
 * reference, version, enabled flag, names and category, creation and edit audit data, and a type
 * code. As in the workflow log entries, each member carries a Description attribute readable
 * through reflection; for several members that description is an empty string, so code reading
 * them can get no text.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using cyravik.Contract.Configuration;
using System.ComponentModel;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Model for a workflow that declares input objects, output objects and specifies a specific set of tasks that can run on a workflow instance that has this model.
    /// </summary>
    [DataContract]
    public class dtoWorkflowmodel
    {
        [DataMember(Order = 10)]
        [Description("ID of this workflow model in the database. This is the unique identifier to retrieve the workflow model inside the system.")]
        public int Workflowmodelid { get; set; }

        [DataMember(Order = 11)]
        [Description("")]
        public Guid Workflowmodelguid { get; set; }

        [DataMember(Order = 12)]
        [Description("")]
        public int Systemreference { get; set; }

        [DataMember(Order = 13)]
        [Description("")]
        public int Workflowmodelversion { get; set; }

        /// <summary>
        /// Enabled is a bool with no initializer, so it defaults to false; the
        /// DataContractSerializer does not run constructors, so a model received without this
        /// member arrives disabled.
        /// </summary>
        [DataMember(Order = 14)]
        [Description("Flag to specify if workflow model is generally enabled or not. In case it is disabled, no further workflows of this model can be started, even if registrations to user/group/role and object type are present. However disabling the workflow model does not affect workflows of this model that are currently running.")]
        public bool Enabled { get; set; }

        [DataMember(Order = 15)]
        [Description("")]
        public string Name { get; set; }

        [DataMember(Order = 16)]
        [Description("")]
        public string Displayname { get; set; }

        [DataMember(Order = 17)]
        [Description("")]
        public string Description { get; set; }

        [DataMember(Order = 18)]
        [Description("")]
        public string Category { get; set; }

        [DataMember(Order = 19)]
        [Description("Date of creation of this workflow model. Mandatory property")]
        public DateTime Datecreated { get; set; }

        /// <summary>
        /// Dateedited and Useredited are nullable while the creation fields are not, so null here
        /// marks a model with no recorded edit, whereas an unset Datecreated reads as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 20)]
        [Description("Date of last manipulation of this workflow model. Optional property")]
        public DateTime? Dateedited { get; set; }

        [DataMember(Order = 21)]
        [Description("id of the user (=object id) who created the workflow model. Mandatory property")]
        public int Usercreated { get; set; }

        [DataMember(Order = 22)]
        [Description("id of the user who performed the last manipulation of the workflow model. Optional property")]
        public int? Useredited { get; set; }

        [DataMember(Order = 23)]
        [Description("Name of the user who created the workflow model (non-normalized for display performance, see Usercreated)")]
        public string Createdusername { get; set; }

        [DataMember(Order = 24)]
        [Description("Name of the user who performed the last manipulation of the workflow model (non-normalized for display performance, see Useredited)")]
        public string Editedusername { get; set; }

        /// <summary>
        /// Held as a raw int, so values other than those named in the description are not rejected
        /// by the contract.
        /// </summary>
        [DataMember(Order = 25)]
        [Description("Type of workflow model. Supported values are: 0: default (user) workflow 1: system workflow (cannot be added/modified/deleted manually)")]
        public int Workflowmodeltype { get; set; }
    }
}
