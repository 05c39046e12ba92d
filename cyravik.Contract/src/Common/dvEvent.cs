/*
 * Event kinds, numbered implicitly from Nothing = 0 up to
 * BatchObjectAutomatedDuplicateRemovalProvidingRecord = 46. The numbers follow declaration order,
 * so inserting a member anywhere but the end shifts every later value. Any numeric value stored or
 * sent elsewhere would then name a different event.
 */
namespace cyravik.Contract.Common
{
	public enum dvEvent
	{
		Nothing,
		ShowObjectEntry,
		ShowObjectDetails,
		ShowDocument,
		CheckOutDocument,
		CheckInDocument,
		CreateNewVersion,
		SetDeleteFlag,
		RemoveDeleteFlag,
		UnlockObject,
		UserLogin,
		EditObjectEntry,
		EditObjectDetails,
		CreateNewObject,
		CreateNewDocument,
		ShowVersion,
		ChangePassword,
		ResetPassword,
		SetVersionDeleteFlag,
		RemoveVersionDeleteFlag,
		ProvideForDigitalSignature,
		DigitalSignature,
		WorkflowStarted,
		WorkflowSuccessfulFinish,
		WorkflowNonSuccessfulFinish,
		FollowupCreated,
		FollowupCompleted,
		FollowupCancelled,
		MetadataExported,
		DocumentExported,
		DocumentPrinted,
		DocumentMailed,
		SaveLocalDocument,
		ChangeType,
		Approved,
		CreateExternalDownload,
		DownloadedExternalDownload,
		DeletedExternalDownload,
		WorkflowCancelledByUser,
		SetRelations,
		RemoveRelations,
		SetWorkflowRole,
		RemoveWorkflowRole,
		ShowSecuredContent,
		EditSecuredContent,
		BatchObjectAutomatedDuplicateRemoval,
		BatchObjectAutomatedDuplicateRemovalProvidingRecord
	}
}
