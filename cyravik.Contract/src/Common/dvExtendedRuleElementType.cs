/*
 * Element kinds in an extended rule: OR, AND or Expression, with OR as 0 and the default.
 */
namespace cyravik.Contract.Common
{
	public enum dvExtendedRuleElementType
	{
		OR,
		AND,
		Expression
	}
}
