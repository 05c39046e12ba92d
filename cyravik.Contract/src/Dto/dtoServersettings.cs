using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// A key/text pair. Values travel as strings and are not typed, so callers convert them
	/// themselves.
	/// </summary>
	[DataContract]
	public class dtoServersettings
	{
		/// <summary>
		/// Gets or sets the value for SETTINGKEY.
		/// </summary>
		[DataMember(Order = 1)]
		public string Settingkey { get; set; }

		/// <summary>
		/// Gets or sets the value for SETTINGTEXT.
		/// </summary>
		[DataMember(Order = 2)]
		public string Settingtext { get; set; }
	}
}
