/*
 * Kinds of secured collection: None = 0, Personal = 1 and Collection = 2.
 */
namespace cyravik.Contract.Common
{
	public enum dvSecuredContentCollectionType
	{
		None,
		Personal,
		Collection
	}
}
