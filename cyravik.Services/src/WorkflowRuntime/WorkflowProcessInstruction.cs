using cyravik.Contract.WorkflowModel;

namespace cyravik.Services.WorkflowRuntime
{
    /// <summary>
    /// what shall the workflow engine do in this step
    /// </summary>
    public class WorkflowProcessInstruction
    {
        /// <summary>
        /// Decides how the engine continues; Metadata and Tasksystemstate are read according to
        /// this value.
        /// </summary>
        public WorkflowInstructionType InstructionType { get; set; }

        /// <summary>
        /// depending on the instruction type, there can give us additional information
        /// </summary>
        public string Metadata { get; set; }
        public int Workflowid { get; set; }
        public int Currenttask { get; set; }
        public int Currenttaskassignment { get; set; }
        /// <summary>
        /// results of validation, especially if no success -> return to previous task
        /// </summary>
        public TaskFormValidationResult CurrentValidationResult { get; set; }
        /// <summary>
        /// new task step, mainly for running back
        /// </summary>
        public int Tasksystemstate { get; set; }
    }

}
