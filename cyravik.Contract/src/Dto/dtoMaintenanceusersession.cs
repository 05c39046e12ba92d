/*
 * Data contract for a maintenance session: its GUID, UI culture, and start and last-access
 * timestamps, serialized in order 10 to 13.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoMaintenanceusersession
	{
		[DataMember(Order = 10)]
		public Guid SessionGuid { get; set; }

		[DataMember(Order = 11)]
		public string UiCulture { get; set; }

		[DataMember(Order = 12)]
		public DateTime StartedAt { get; set; }

		[DataMember(Order = 13)]
		public DateTime LastAccessAt { get; set; }
	}
}
