/*
 * Data contract for a lookup plugin's class, name and description, serialized in member order 10
 * to 12.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoLookupplugin
	{
		[DataMember(Order = 10)]
		public string LookupPluginClass { get; set; }

		[DataMember(Order = 11)]
		public string LookupPluginName { get; set; }

		[DataMember(Order = 12)]
		public string LookupPluginDescription { get; set; }
	}
}
