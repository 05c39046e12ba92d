/*
 * A serializable node of a rights grid tree, carrying display text, an icon class, a leaf flag and
 * system, group and user numbers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;


namespace cyravik.Contract.Common
{
	[DataContract]
	public class RightsGridValue
	{
		[DataMember(Order = 18)]
		public string id { get; set;}

		[DataMember(Order = 11)]
		public string text { get; set;}

		[DataMember(Order = 12)]
		public int systemId { get; set;}

		[DataMember(Order = 13)]
		public int groupId { get; set;}

		[DataMember(Order = 14)]
		public int userId { get; set;}

		[DataMember(Order = 15)]
		public string name { get; set;}

		[DataMember(Order = 16)]
		public bool leaf { get; set;}

		[DataMember(Order = 17)]
		public string iconCls { get; set;}

		/// <summary>
		/// Holds nodes of this same type, so one value can carry a nested tree of any depth.
		/// </summary>
		[DataMember(Order = 18)]
		public List<RightsGridValue> children { get; set;}

		[DataMember(Order = 19)]
		public List<dtoGroupsandrules> values { get; set;}
	}
}
