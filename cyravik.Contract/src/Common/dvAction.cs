namespace cyravik.Contract.Common
{
	/// <summary>
	/// Operation and feature names used as restriction keys; the key is the member name.
	/// </summary>
	public enum dvAction
	{
		Admin_CopyImageResourceContent,
		Admin_DeleteImageResourceEntry,
		Admin_GetImageResources,
		Admin_SetImageResourceContent,
		Admin_SetImageResourceEntry,
		Admin_SetObjecttype,
		CreateNewWorkflowRules,
		DefaultUsersettings,
		GenerateUniquePassword,
		ImportAdmin_SetImportUser,
		LocalAdmin_DeleteExtendedAccessRules,
		LocalAdmin_GetExtendedAccessRules,
		LocalAdmin_SetAccessRules,
		LocalAdmin_SetExtendedAccessRule,
		ManageImportUser,
		WorkflowAdmin_DeleteWorkflowModelService,
		WorkflowAdmin_GetAvailableWorkflowActions,
		WorkflowAdmin_GetWorkflowActionConfiguration,
		WorkflowAdmin_GetWorkflowRolesGrid,
		WorkflowAdmin_GetWorkflowTemplate,
		WorkflowAdmin_SetWorkflowModel,
		WorkflowAdmin_SetWorkflowRoleAssignments
	}
}
