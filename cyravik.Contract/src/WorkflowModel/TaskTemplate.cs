/*
 * DataContract for one workflow task: names and type, form type and definition, assignment
 * strings, transitions and actions, timing values, access rights, layout and images.
 * WorkflowTemplate holds a list of these. Member Order runs from 10 to 33 and then jumps to 51 and
 * 60; DataContractSerializer uses it only to order members, so the gaps change nothing else.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Documentation;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.WorkflowModel {
    [DataContract]
    public class TaskTemplate {
        [DataMember(Order = 10)]
        public string TaskTemplateName { get; set; }

        [DataMember(Order = 11)]
        public string TaskTemplateDisplayName { get; set; }

        [DataMember(Order = 12)]
        public string TaskTemplateDescription { get; set; }

        [DataMember(Order = 13)]
        public dvTaskTemplateTypes TaskTemplateType { get; set; }

        [DataMember(Order = 14)]
        public dvTaskFormTypes TaskFormType { get; set; }

        [DataMember(Order = 15)]
        public string TaskFormDefinition { get; set; }

        /// <summary>
        /// Roles, and users and groups, are each held as one string, not as a list.
        /// </summary>
        [DataMember(Order = 16)]
        public string TaskAssignedToRoles { get; set; }

        [DataMember(Order = 17)]
        public string TaskAssignedToUsersAndGroups { get; set; }

        /// <summary>
        /// Null unless set, because the class initializes none of its lists.
        /// </summary>
        [DataMember(Order = 18)]
        public List<TaskTransitionTemplate> TaskTransitions { get; set; }

        [DataMember(Order = 19)]
        public List<TaskActionTemplate> TaskActions { get; set; }

        /// <summary>
        /// TaskDelay, TaskDue, TaskReminder and TaskTimeout are longs that default to 0. Each has a
        /// matching WorkDaySettings member from Order 60 on.
        /// </summary>
        [DataMember(Order = 20)]
        public long TaskDelay { get; set; }

        [DataMember(Order = 21)]
        public long TaskDue { get; set; }

        [DataMember(Order = 22)]
        public long TaskReminder { get; set; }

        [DataMember(Order = 23)]
        public long TaskTimeout { get; set; }

        [DataMember(Order = 24)]
        public TaskDisplayOptions DisplayOptions { get; set; }

        /// <summary>
        /// Temporary and permanent access rights are plain ints that default to 0.
        /// </summary>
        [DataMember(Order = 25)]
        public int TemporaryAccessRights { get; set; }

        /// <summary>
        /// The validation script is stored as a string; this class never runs it.
        /// </summary>
        [DataMember(Order = 26)]
        public string TaskFormValidationScript { get; set; }

        [DataMember(Order = 27)]
        public int PermanentAccessRights { get; set; }

        [DataMember(Order = 28)]
        public TaskLayout TaskLayout { get; set; }

        [DataMember(Order = 29)]
        public bool LogTaskAssignmentToRoles { get; set; }

        [DataMember(Order = 30)]
        public bool LogTaskAssignmentToUsersAndGroups { get; set; }

        [DataMember(Order = 31)]
        public string TaskFormHtml { get; set; }

        [DataMember(Order = 32)]
        public List<string> MultiUserTaskAbortResults { get; set; }

        [DataMember(Order = 33)]
        public bool IsAutoTaskWaitForCompleteTask { get; set; }

        /// <summary>
        /// Three image sizes as raw byte arrays, null when not set.
        /// </summary>
        [DataMember(Order = 51)]
        public byte[] ImageSmall { get; set; }

        [DataMember(Order = 52)]
        public byte[] ImageMedium { get; set; }

        [DataMember(Order = 53)]
        public byte[] ImageLarge { get; set; }

        [DataMember(Order = 60)]
        public WorkDaySettings TaskDelayWorkDaySettings { get; set; }

        [DataMember(Order = 61)]
        public WorkDaySettings TaskDueWorkDaySettings { get; set; }

        [DataMember(Order = 62)]
        public WorkDaySettings TaskReminderWorkDaySettings { get; set; }

        [DataMember(Order = 63)]
        public WorkDaySettings TaskTimeoutWorkDaySettings { get; set; }

    }
}
