/*
 * Single-result display choices; Standard is 0 and the default value.
 */
namespace cyravik.Contract.DvRunQuery
{
	public enum SingleResult
	{
		Standard,
		DisplayParent,
		DisplaySearch,
		DisplayObject
	}
}
