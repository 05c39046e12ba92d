using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Version number given with a new or existing document version. The increment style says
	/// how the number is formed; the parts are the same as on dtoVersions.
	/// </summary>
	[DataContract]
	public class dvVersionNumber
	{
		[DataMember(Order = 10)]
		public dvVersionIncrementStyle VersionIncrementStyle { get; set; }

		[DataMember(Order = 11)]
		public int Versionmajor { get; set; }

		[DataMember(Order = 12)]
		public int Versionminor { get; set; }

		[DataMember(Order = 13)]
		public int Versionrevision { get; set; }

		[DataMember(Order = 14)]
		public string Versionlabel { get; set; }
	}
}
