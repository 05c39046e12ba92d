/*
 * Reasons recorded for a deletion; Other is 0 and therefore the default value.
 */
namespace cyravik.Contract.Common
{
	public enum dvDeleteReason
	{
		Other,
		Invalid,
		Duplicate,
		Test,
		Expired,
		DataPrivacyProtection
	}
}
