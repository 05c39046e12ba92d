/*
 * Workflow field codes, explicit from 100 to 109, with Empty = 0 as the unset value; the Workflow_
 * fields in dvTaskField use the same codes.
 */
namespace cyravik.Contract.Common
{
	public enum dvWorkflowField
	{
		Empty = 0,
		Workflowid = 100,
		Workflowmodel = 101,
		Workflowname = 102,
		Workflowdisplayname = 103,
		IsRunning = 104,
		Currenttask = 105,
		Datecreated = 106,
		Datelastactivity = 107,
		Createdusername = 108,
		Lastactivityusername = 109
	}
}
