using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Folders of the external signing process of a registered system, stored as JSON: originals
	/// go to SignInputFolder, signed files come back in SignOutputFolder with SignedDocSuffix,
	/// failed ones are moved to SignBadFolder.
	/// </summary>
	[DataContract]
	public class dvDigitalSignatureConfiguration
	{
		[DataMember(Order = 10)]
		public string SignInputFolder { get; set; }

		[DataMember(Order = 11)]
		public string SignOutputFolder { get; set; }

		[DataMember(Order = 12)]
		public string SignBadFolder { get; set; }

		[DataMember(Order = 13)]
		public string SignedDocSuffix { get; set; }
	}
}
