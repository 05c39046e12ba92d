/*
 * Data contract for a two-factor authentication plugin's class, name and description, serialized
 * in member order 10 to 12.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoTwofactorauthenticationplugin
	{
		[DataMember(Order = 10)]
		public string TwoFactorAuthenticationPluginClass { get; set; }

		[DataMember(Order = 11)]
		public string TwoFactorAuthenticationPluginName { get; set; }

		[DataMember(Order = 12)]
		public string TwoFactorAuthenticationPluginDescription { get; set; }
	}
}
