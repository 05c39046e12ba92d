/*
 * Binds a workflow model id to Startbyrole, Startbyuser, Startbygroup, Objecttype and a
 * Registrationtype. Members serialize in DataMember Order 10 to 16.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;
using ServiceStack;
using cyravik.Contract.Common;
using System.ComponentModel;

namespace cyravik.Contract.Dto
{
    [DataContract]
    public class dtoWorkflowmodelregistration
    {
        [DataMember(Order = 10)]
        [Description("Unique ID of this workflow model registration")]
        public int Workflowmodelregistrationid { get; set; }

        [DataMember(Order = 11)]
        [Description("ID of the workflow model this registration is bound to")]
        public int Workflowmodel { get; set; }

        /// <summary>
        /// The Description attributes are metadata only and do not affect serialization.
        /// </summary>
        [DataMember(Order = 12)]
        [Description("")]
        public string Startbyrole { get; set; }

        /// <summary>
        /// Virtual, like the three properties after it, so a subclass may override them.
        /// </summary>
        [DataMember(Order = 13)]
        [Description("")]
        public virtual int Startbyuser { get; set; }

        [DataMember(Order = 14)]
        [Description("")]
        public virtual int Startbygroup { get; set; }

        [DataMember(Order = 15)]
        [Description("")]
        public virtual int Objecttype { get; set; }

        [DataMember(Order = 16)]
        public virtual dvWorkflowRegistrationType Registrationtype { get; set; }
    }
}
