/*
 * A serializable pair of name and type strings that describes one field of a rights grid.
 */
using System.Runtime.Serialization;

using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;


namespace cyravik.Contract.Common
{
	[DataContract]
	public class RightsGridFieldDefinition
	{
		[DataMember(Order = 10)]
		public string name { get; set;}

		[DataMember(Order = 11)]
		public string type { get; set;}
	}
}
