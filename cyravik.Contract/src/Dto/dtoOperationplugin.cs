/*
 * Data contract for an operation plugin's class, name and description, serialized in member order
 * 10 to 12.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoOperationplugin
	{
		[DataMember(Order = 10)]
		public string OperationPluginClass { get; set; }

		[DataMember(Order = 11)]
		public string OperationPluginName { get; set; }

		[DataMember(Order = 12)]
		public string OperationPluginDescription { get; set; }
	}
}
