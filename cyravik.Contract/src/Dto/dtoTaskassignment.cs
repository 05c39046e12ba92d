using ServiceStack;
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization;
namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Assignment for a task that assigns the task to a specific role and also resolves that assignment if the assigned role (user is a member of) marks the task assignment as resolved.
    /// Dynamically checks all assignments if all the task item has to be deemed completed and the timoutdate must be removed.
    /// A task can have more than one task assignment and hence also multiple roles.
    /// </summary>
    [DataContract]
    public class dtoTaskassignment
    {
        [DataMember(Order = 10)]
        public int Taskassignmentid { get; set; }

        [DataMember(Order = 11)]
        public int Task { get; set; }

        [DataMember(Order = 12)]
        public string Assignedtorole { get; set; }

        /// <summary>
        /// Assignedtogrouporuser is nullable, so an assignment can name only a role in
        /// Assignedtorole.
        /// </summary>
        [DataMember(Order = 13)]
        public int? Assignedtogrouporuser { get; set; }

        /// <summary>
        /// Resolveddate stays null until the assignment is resolved. The task counts as done only
        /// when all of its assignments are checked, so one resolved assignment does not complete a
        /// task that has several.
        /// </summary>
        [DataMember(Order = 50)]
        public DateTime? Resolveddate { get; set; }

        [DataMember(Order = 51)]
        public int? Resolvedbyuser { get; set; }

        [DataMember(Order = 52)]
        public string Resolvedbyusername { get; set; }

        [DataMember(Order = 53)]
        public string Resolvedtext { get; set; }

        [DataMember(Order = 54)]
        public string Resolvedcomment { get; set;}
    }
}
