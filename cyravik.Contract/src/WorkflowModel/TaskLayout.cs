/*
 * Serializable Top and Left integer position held by TaskTemplate.TaskLayout; both default to 0.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    public class TaskLayout {
        [DataMember(Order = 10)]
        public int Top { get; set; }
        [DataMember(Order = 11)]
        public int Left { get; set; }
    }
}
