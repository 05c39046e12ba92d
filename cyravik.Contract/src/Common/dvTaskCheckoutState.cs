/*
 * Task checkout choices, all marked EnumMember so DataContractSerializer writes them by name.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public enum dvTaskCheckoutState
	{
		[EnumMember] Nothing,
		[EnumMember] TakeOverTask,
		[EnumMember] CloseTask
	}
}
