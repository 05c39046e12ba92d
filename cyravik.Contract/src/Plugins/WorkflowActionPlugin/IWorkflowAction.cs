/*
 * Workflow action with a settable host and a RunAction call that returns a WorkflowActionResult.
 */
namespace cyravik.Contract.Plugins.WorkflowActionPlugin
{
	public interface IWorkflowAction
	{
		IWorkflowActionHost WorkflowActionHost { get; set; }

		WorkflowActionResult RunAction();
	}
}
