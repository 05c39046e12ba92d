using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Node of an extended rule or lookup filter: AND and OR nodes hold SubItems, an Expression
	/// compares Field with Values through Operator.
	/// </summary>
	[DataContract]
	public class dvExtendedRuleElement
	{
		[DataMember(Order = 10)]
		public dvExtendedRuleElementType RuleElementType { get; set; }

		[DataMember(Order = 11)]
		public List<dvExtendedRuleElement> SubItems { get; set; }

		[DataMember(Order = 12)]
		public string Field { get; set; }

		[DataMember(Order = 13)]
		public string Operator { get; set; }

		[DataMember(Order = 14)]
		public List<string> Values { get; set; }
	}
}
