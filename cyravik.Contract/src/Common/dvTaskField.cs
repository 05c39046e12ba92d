/*
 * Task field identifiers with explicit, gapped codes. The Workflow_ members reuse the codes of the
 * same-named dvWorkflowField members except 104 and 105. For example, casting
 * (dvWorkflowField)(int)Workflow_Datecreated gives Datecreated, 106.
 */
namespace cyravik.Contract.Common
{
	public enum dvTaskField
	{
		Empty = 0,
		Taskid = 10,
		Tasktemplate = 12,
		Tasksystemstate = 13,
		Taskcomment = 14,
		Taskdisplayname = 15,
		Taskdescription = 16,
		Datecreated = 17,
		Datelastactivity = 18,
		Lastactivityusername = 23,
		Taskresult = 24,
		Datestarted = 51,
		Duedate = 52,
		Reminddate = 53,
		Timeoutdate = 54,
		Datesentreminder = 55,
		Datecompleted = 56,
		Workflow_Workflowid = 100,
		Workflow_Workflowmodel = 101,
		Workflow_Workflowname = 102,
		Workflow_Workflowdisplayname = 103,
		Workflow_Datecreated = 106,
		Workflow_Datelastactivity = 107,
		Workflow_Createdusername = 108,
		Workflow_Lastactivityusername = 109
	}
}
