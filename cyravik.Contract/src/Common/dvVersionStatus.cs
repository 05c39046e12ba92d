/*
 * Version approval states; Preliminary is -1, below Default = 0, which is the unset value.
 */
namespace cyravik.Contract.Common
{
	public enum dvVersionStatus
	{
		Default = 0,
		ApprovalInProgress = 1,
		Approved = 2,
		PreviouslyApproved = 3,
		Preliminary = -1
	}
}
