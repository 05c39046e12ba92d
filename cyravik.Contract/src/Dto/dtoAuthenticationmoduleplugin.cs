/*
 * Data contract holding an authentication module plugin's class, name and description, serialized
 * in member order 10, 11 and 12.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoAuthenticationmoduleplugin
	{
		[DataMember(Order = 10)]
		public string AuthenticationModuleClass { get; set; }

		[DataMember(Order = 11)]
		public string AuthenticationModuleName { get; set; }

		[DataMember(Order = 12)]
		public string AuthenticationModuleDescription { get; set; }
	}
}
