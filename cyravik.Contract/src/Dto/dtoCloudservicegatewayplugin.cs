/*
 * Data contract naming one cloud service gateway plugin by class, name and description, three
 * strings serialized in Order 10 to 12 with no validation.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContractAttribute()]
	public class dtoCloudservicegatewayplugin 
	{
		#region properties

		[DataMember(Order = 10)]
		public string CloudServiceGatewayPluginClass { get; set; }

		[DataMember(Order = 11)]
		public string CloudServiceGatewayPluginName { get; set; }

		[DataMember(Order = 12)]
		public string CloudServiceGatewayPluginDescription { get; set; }

		#endregion
	}
}
