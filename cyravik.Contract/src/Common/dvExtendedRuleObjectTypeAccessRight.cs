/*
 * Data contract pairing an object type number with the access right value assigned to it.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class dvExtendedRuleObjectTypeAccessRight
	{
		[DataMember(Order = 20)]
		public int AssignedAccessRight { get; set; }

		[DataMember(Order = 21)]
		public int ObjectType { get; set; }
	}
}
