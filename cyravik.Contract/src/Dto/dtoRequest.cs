/*
 * Carries three members, Reqobject and Requser (both int) and Reqdate, serialized in that order as
 * a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	[DataContract]
	public class dtoRequest {
		[DataMember(Order = 1)]
		public int Reqobject { get; set; }
		[DataMember(Order = 2)]
		public int Requser { get; set; }
		[DataMember(Order = 3)]
		public DateTime Reqdate { get; set; }
	}
}
