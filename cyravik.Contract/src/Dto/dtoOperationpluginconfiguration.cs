/*
 * Holds one configuration of an operation plugin, tied to a system by reference, alias and name,
 * along with the plugin's class, name and description, its configuration text, active state,
 * position and display name.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoOperationpluginconfiguration
	{
		[DataMember(Order = 10)]
		public int Configurationid { get; set; }

		[DataMember(Order = 11)]
		public int Systemreference { get; set; }

		[DataMember(Order = 12)]
		public string Systemalias { get; set; }

		[DataMember(Order = 13)]
		public string Systemname { get; set; }

		[DataMember(Order = 14)]
		public string Operationpluginclass { get; set; }

		[DataMember(Order = 15)]
		public string Operationpluginname { get; set; }

		[DataMember(Order = 16)]
		public string Operationplugindescription { get; set; }

		[DataMember(Order = 17)]
		public string Configuration { get; set; }

		/// <summary>
		/// The active state travels as an int rather than a bool.
		/// </summary>
		[DataMember(Order = 18)]
		public int Isactive { get; set; }

		[DataMember(Order = 19)]
		public int Position { get; set; }

		[DataMember(Order = 20)]
		public string Displayname { get; set; }
	}
}
