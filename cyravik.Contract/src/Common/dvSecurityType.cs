/*
 * Sources of a security entry, numbered from User = 0 to NewObjectTemporary = 4.
 */
namespace cyravik.Contract.Common
{
	public enum dvSecurityType
	{
		User,
		AccessRule,
		WorkflowTemporary,
		WorkflowPermanent,
		NewObjectTemporary
	}
}
