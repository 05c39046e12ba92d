/*
 * Registration flags; WorkflowExecution = 3 equals Start | Monitor, so HasFlag(Start) and
 * HasFlag(Monitor) are both true for it.
 */
using System;

namespace cyravik.Contract.Common
{
	[Flags]
	public enum dvWorkflowRegistrationType
	{
		None = 0,
		Start = 1,
		Monitor = 2,
		MaintenanceExecution = 4,
		WorkflowExecution = 3
	}
}
