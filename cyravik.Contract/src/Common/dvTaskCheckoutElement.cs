/*
 * Data contract recording that a user retrieved a task, with the ids of both and the retrieval
 * time.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class dvTaskCheckoutElement
	{
		[DataMember(Order = 10)]
		public int TaskId { get; set; }

		[DataMember(Order = 11)]
		public int UserId { get; set; }

		[DataMember(Order = 12)]
		public DateTime DateRetrieved { get; set; }
	}
}
