/*
 * Membership role in a secured collection; both members carry EnumMember, so
 * DataContractSerializer writes them by name.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public enum dvSecuredContentCollectionMemberType
	{
		[EnumMember]
		Member,
		[EnumMember]
		Owner
	}
}
