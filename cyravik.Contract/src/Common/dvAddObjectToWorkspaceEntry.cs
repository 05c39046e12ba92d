using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// A positive Objectid names a stored object; a negative one names an external object given
	/// by Objecttype and Objectextmetadata.
	/// </summary>
	[DataContract]
	public class dvAddObjectToWorkspaceEntry
	{
		[DataMember(Order = 10)]
		public int Objectid { get; set; }

		[DataMember(Order = 11)]
		public int Objecttype { get; set; }

		[DataMember(Order = 12)]
		public string Objectextmetadata { get; set; }
	}
}
