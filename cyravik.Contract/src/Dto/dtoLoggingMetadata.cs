/*
 * Pairs a logging entry ID with metadata text; neither member has an Order, so they serialize
 * alphabetically.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoLoggingMetadata
	{
		[DataMember]
		public int Loggingid { get; set; }

		[DataMember]
		public string Metadata { get; set; }
	}
}
