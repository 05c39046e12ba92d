/*
 * Field lookup kinds, numbered from None = 0 to Password = 14 in declaration order, so a member
 * added in the middle renumbers all those after it.
 */
namespace cyravik.Contract.Common
{
	public enum dvFieldLookupType
	{
		None,
		UserList,
		AuthenticationConfigurationList,
		UserListForWorkflowRole,
		UserListForCurrentWorkflow,
		LookupPlugin,
		SubmitButton,
		EmbeddedContent,
		SecuredContent,
		ObjecttypeList,
		ClassificationSet,
		CustomStaticRedirect,
		EncodedTextField,
		UserAndGroup,
		Password
	}
}
