/*
 * Carries a user-to-query entry as a data contract: a Userid, a Queryid that can be null, and
 * query type, description and simple query text, serialized in Order 10 to 15.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	[DataContract]
	public class dtoUsersandqueries {
		[DataMember(Order = 10)]
		public int Usersandqueriesid { get; set; }
		[DataMember(Order = 11)]
		public int Userid { get; set; }
		[DataMember(Order = 12)]
		public int? Queryid { get; set; }
		[DataMember(Order = 13)]
		public string Querytype { get; set; }
		[DataMember(Order = 14)]
		public string Querydescription { get; set; }
		[DataMember(Order = 15)]
		public string Simplequerytext { get; set; }
	}
}
