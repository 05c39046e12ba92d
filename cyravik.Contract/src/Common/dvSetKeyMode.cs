/*
 * Key operation modes, numbered from None = 0 to CreateUser = 8 in declaration order.
 */
namespace cyravik.Contract.Common
{
	public enum dvSetKeyMode
	{
		None,
		SetRuntimeKey,
		SetPersonalCollection,
		RemovePersonalCollection,
		SetCollection,
		RemoveCollection,
		AddUserToCollection,
		RemoveUserFromCollection,
		CreateUser
	}
}
