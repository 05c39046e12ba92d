/*
 * DataContract identifying an object version by ObjectId and VersionId.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    public class WorkflowObject {
        [DataMember(Order = 10)]
        public int ObjectId { get; set; }

        [DataMember(Order = 20)]
        public int VersionId { get; set; }
    }
}
