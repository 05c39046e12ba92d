using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// One product restriction of the brand profile, keyed by operation or feature name. The type
	/// tells how the restriction applies; the value carries feature data (ids, JSON, names).
	/// </summary>
	[DataContract]
	public class dvRestriction
	{
		[DataMember(Order = 10)]
		public dvRestrictionType RestrictionType { get; set; }

		[DataMember(Order = 11)]
		public string RestrictionValue { get; set; }
	}
}
