/*
 * Status of a secured collection; Disabled is 0, so an unset value reads as Disabled.
 */
namespace cyravik.Contract.Common
{
	public enum dvSecuredContentCollectionStatus
	{
		Disabled,
		Enabled
	}
}
