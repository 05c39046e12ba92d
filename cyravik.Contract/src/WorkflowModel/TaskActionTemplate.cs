/*
 * DataContract for one action on a workflow task. It holds a task state, an enabled flag, the
 * action class name with its dvObjectProperty configuration, a start condition type with a
 * condition string, and a description.
 */
using cyravik.Contract.Common;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    public class TaskActionTemplate {
        [DataMember(Order = 10)]
        public dvTaskState TaskState { get; set; }

        [DataMember(Order = 11)]
        public bool Enabled { get; set; }

        [DataMember(Order = 12)]
        public string ActionClass { get; set; }

        [DataMember(Order = 13)]
        public IList<dvObjectProperty> ActionConfig { get; set; }

        [DataMember(Order = 14)]
        public dvActionStartConditionType StartConditionType { get; set; }

        [DataMember(Order = 15)]
        public string StartCondition { get; set; }

        [DataMember(Order = 16)]
        public string ActionDescription { get; set; }
    }
}
