/*
 * Restriction kinds, numbered implicitly from Client = 0 to AllowedEnumValueName = 11 in
 * declaration order.
 */
namespace cyravik.Contract.Common
{
	public enum dvRestrictionType
	{
		Client,
		Server,
		Operation,
		ApiOperation,
		OnlyGlobalAdminOperation,
		Always,
		Never,
		Hidden,
		Disabled,
		InactiveButAvailable,
		InactiveOrUnavailable,
		AllowedEnumValueName
	}
}
