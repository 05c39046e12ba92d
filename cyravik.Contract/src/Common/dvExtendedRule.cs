using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// An extended access rule ("E" constraint) with the rights one user or group holds through it
	/// for each object type.
	/// </summary>
	[DataContract]
	public class dvExtendedRule
	{
		[DataMember(Order = 10)]
		public dtoConstr RuleElement { get; set; }

		[DataMember(Order = 11)]
		public int UserOrGroup { get; set; }

		[DataMember(Order = 12)]
		public List<dvExtendedRuleObjectTypeAccessRight> ObjectTypeAccessRightList { get; set; }
	}
}
