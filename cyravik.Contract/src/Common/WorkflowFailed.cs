/*
 * Serializable record of a failed workflow run, holding the object's id, a log message and the
 * operation result given as the reason.
 */
using cyravik.Contract.WorkflowModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class WorkflowFailed
    {
        [DataMember(Order = 10)]
        public int Objectid { get; set; }
        [DataMember(Order = 11)]
        public string LogMessage { get; set; }
        [DataMember(Order = 12)]
        public WorkflowOperationResult Reason { get; set; }
    }
}
