/*
 * Enums for workflow and task templates, task states, log entries, action start conditions,
 * operation results and form types. In dvTaskState, the first nine members take 0 through 8, and
 * the ActionsInProgress members are pinned to 11 and 13 through 18. NotStarted then continues at
 * 19 and Undefined ends at 32. Inserting or reordering members changes the integers of every
 * member after them.
 */
namespace cyravik.Contract.WorkflowModel
{
    public enum dvWorkflowModelType { UserDefinedWorkflow, SystemDefinedWorkflow}
    public enum dvTaskTemplateTypes { End, Start, Auto, SingleUser, MultiUser}    
    public enum dvTaskLogEntryType { Debug, Info, Warn, Error, TaskTransition, TaskCompleted, TaskCommented, TaskStarted, WorkflowStopped }

    public enum dvTaskState
    {
        Stopped,
        Init,
        Wait,
        Post,
        Error,
        Reminder,
        Timeout,
        NotAssigned,
        AfterCompleteTask,
        /// <summary>
        /// The values 9, 10 and 12 are not used by any member.
        /// </summary>
        InitActionsInProgress = 11,
        PostActionsInProgress = 13,
        ErrorActionsInProgress = 14,
        ReminderActionsInProgress = 15,
        TimeoutActionsInProgress = 16,
        NotAssignedActionsInProgress = 17,
        AfterCompleteTaskActionsInProgress = 18,
        /// <summary>
        /// With no explicit value, this member follows 18 and becomes 19.
        /// </summary>
        NotStarted,
        BeforeCompleteTask,
        RunTaskBeforeCompleteActions,
        Current,
        CurrentlyActive,
        Active,
        Retry,
        Running,
        Deleted,
        Failed,
        Withdrawn,
        NEW,
        Unknown,
        Undefined
    }

    public enum dvActionStartConditionType
    {
        NoCondition,
        StartOnTaskResult,
        StartOnExpression
    }

    public enum WorkflowOperationResult
    {
        Unknown,
        Success,
        Skipped,
        Error
    }

    public enum dvTaskFormTypes { PropertyGrid, HtmlForm}
}
