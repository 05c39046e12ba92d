/*
 * DataContract pairing a WorkflowWorkDays value for active work days with a flag for shifting from
 * a weekend to the next workday. TaskTemplate and WorkflowTemplate each hold instances.
 */
using cyravik.Contract.Documentation;
using System.Runtime.Serialization;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    public class WorkDaySettings {
        [DataMember(Order = 10)]
        [Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
        public WorkflowWorkDays ActiveWorkDays { get; set; }

        [DataMember(Order = 20)]
        [Documentation(ContentType = DocumentationContentType.Table, ValueType = DocumentationValueType.Text, Font = DocumentationFont.Helvetica)]
        public bool ShiftToNextWorkdayFromWeekend { get; set; }
    }
}
