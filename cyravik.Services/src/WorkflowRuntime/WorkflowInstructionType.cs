/*
 * Kinds of instruction the workflow runtime handles, from Start to Error.
 */
namespace cyravik.Services.WorkflowRuntime
{
    public enum WorkflowInstructionType
    {
        Start,
        Stop,
        Advance,
        AfterCompleteTask,
        Remind,
        Timeout,
        Error
    }
}
