/*
 * Queue states for an index worker: None is 0, then Waiting is 1 and InProgress is 2.
 */
namespace cyravik.Contract.Common
{
	public enum dvIndexWorkerQueueStatus
	{
		None,
		Waiting,
		InProgress
	}
}
