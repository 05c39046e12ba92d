/*
 * Carries a relation as a data contract: Sourceobject and Relatedobject ints, a Relationtype code,
 * creator and editor stamps with names, and a Relationcomment, serialized in Order 1 to 10.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	[DataContract]
	public class dtoObjectrelations {
		
		[DataMember(Order = 1)]
		public int Sourceobject { get; set; }
		
		[DataMember(Order = 2)]
		public int Relatedobject { get; set; }
		
		[DataMember(Order = 3)]
		public int Relationtype { get; set; }
		
		[DataMember(Order = 4)]
		public int Usercreated { get; set; }
		
		[DataMember(Order = 5)]
		public string Usercreatedname { get; set; }
		
		[DataMember(Order = 6)]
		public DateTime Datecreated { get; set; }
		
		/// <summary>
		/// The edit stamps are nullable and can stay null, while the creation id and date are plain
		/// values that default to 0 and DateTime.MinValue.
		/// </summary>
		[DataMember(Order = 7)]
		public int? Useredited { get; set; }
		
		[DataMember(Order = 8)]
		public string Usereditedname { get; set; }
		
		[DataMember(Order = 9)]
		public DateTime? Dateedited { get; set; }
		
		[DataMember(Order = 10)]
		public string Relationcomment { get; set; }
	}
}
