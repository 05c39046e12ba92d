/*
 * Result of task form validation: a status of Success, Failure or AbortTask, plus a message.
 */
namespace cyravik.Contract.WorkflowModel {
    public class TaskFormValidationResult {
        public enum TaskFormValidationStatus {
            Success,
            Failure,
            AbortTask
        }
        public TaskFormValidationStatus ValidationStatus { get; set; }
        public string ValidationMessage { get; set; }
    }
}
