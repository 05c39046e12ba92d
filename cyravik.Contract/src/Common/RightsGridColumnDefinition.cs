/*
 * Describes one column of a rights grid as a serializable data contract: its header text, width,
 * the dataIndex it reads and its xtype.
 */
using System.Runtime.Serialization;

using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;


namespace cyravik.Contract.Common
{
	[DataContract]
	public class RightsGridColumnDefinition
	{
		[DataMember(Order = 10)]
		public string header {get;set;}

		[DataMember(Order = 11)]
		public int width {get;set;}

		[DataMember(Order = 12)]
		public string dataIndex { get;set;}

		[DataMember(Order = 13)]
		public string xtype { get;set;}
	}
}
