using System;

namespace cyravik.Contract.WorkflowModel
{
	/// <summary>
	/// Active working days of WorkDaySettings; None means every day counts.
	/// </summary>
	[Flags]
	public enum WorkflowWorkDays
	{
		None = 0,
		Monday = 1,
		Tuesday = 2,
		Wednesday = 4,
		Thruesday = 8,
		Friday = 16,
		Saturday = 32,
		Sunday = 64
	}
}
