/*
 * Root DataContract of a workflow definition. It holds the TaskTemplate list, workflow-level
 * dvObjectProperty values with their validation script, default work-day settings, and global
 * actions as TaskActionTemplate instances.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    [DocumentationRegion(CreateIndex = true, ID = 1, Title = "Objecttype")]
    [DocumentationRegion(CreateIndex = true, ID = 2, Title = "Objecttypedefinition")]
    public class WorkflowTemplate {
        /// <summary>
        /// No list here is initialized, so consumers see null until one is set.
        /// </summary>
        [DataMember(Order = 10)]
        public List<TaskTemplate> TaskTemplates { get; set; }

        [DataMember(Order = 11)]
        public IList<dvObjectProperty> WorkflowValueList { get; set; }

        [DataMember(Order = 12)]
        public string WorkflowValueFormValidationScript { get; set; }

        [DataMember(Order = 13)]
        public WorkDaySettings WorkflowWorkDaySettings { get; set; }

        [DataMember(Order = 14)]
        public List<TaskActionTemplate> GlobalWorkflowActions { get; set; }
    }
}
