/*
 * Carries a note as a data contract: its text, an optional Importance, a Notestate code, and
 * creation and edit stamps with user ids and names, serialized in Order 1 to 11, which matches
 * declaration order.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto {
	[DataContract]
	public class dtoNotes {
		
		[DataMember(Order = 1)]
		public int Noteid { get; set; }
		
		[DataMember(Order = 2)]
		public int Object { get; set; }
		
		[DataMember(Order = 3)]
		public string Notetext { get; set; }
		
		[DataMember(Order = 4)]
		public int? Importance { get; set; }
		
		/// <summary>
		/// Datecreated and Usercreated are not nullable, so an unset value serializes as
		/// DateTime.MinValue or 0, while Dateedited and Useredited can be null.
		/// </summary>
		[DataMember(Order = 5)]
		public DateTime Datecreated { get; set; }
		
		[DataMember(Order = 6)]
		public DateTime? Dateedited { get; set; }
		
		[DataMember(Order = 7)]
		public int Usercreated { get; set; }
		
		[DataMember(Order = 8)]
		public string Createdusername { get; set; }
		
		[DataMember(Order = 9)]
		public int? Useredited { get; set; }
		
		[DataMember(Order = 10)]
		public string Editedusername { get; set; }
		
		[DataMember(Order = 11)]
		public int Notestate { get; set; }
	}
}
