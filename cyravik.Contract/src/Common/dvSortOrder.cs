/*
 * Sort direction; NoOrder is 0, so an unset value is NoOrder.
 */
namespace cyravik.Contract.Common
{
	public enum dvSortOrder
	{
		NoOrder,
		Asc,
		Desc
	}
}
