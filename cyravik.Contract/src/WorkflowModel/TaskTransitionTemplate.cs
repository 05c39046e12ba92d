/*
 * DataContract for one transition of a task, from a task result string to a destination task
 * string, with a flag marking the default transition. TaskTemplate.TaskTransitions holds a list of
 * these, and each member carries a Documentation attribute.
 */
using cyravik.Contract.Documentation;
using System.Runtime.Serialization;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    public class TaskTransitionTemplate {
        [DataMember(Order = 10)]
        [Documentation(ContentType = DocumentationContentType.Enumeration, ValueType = DocumentationValueType.Text, LeftAlign = 50)]
        public bool IsDefaultTransition { get; set; }

        [DataMember(Order = 11)]
        [Documentation(ContentType = DocumentationContentType.Enumeration, ValueType = DocumentationValueType.Text, LeftAlign = 50)]
        public string TaskResult { get; set; }

        [DataMember(Order = 12)]
        [Documentation(ContentType = DocumentationContentType.Enumeration, ValueType = DocumentationValueType.Text, SpaceAfter = 10, LeftAlign = 50)]
        public string DestinationTask { get; set; }
    }
}
