using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// Represents a columnar query result set for the REGISTEREDSYSTEMS table plus additional Information.
	/// </summary>
	[DataContract]
	public class dtoRegisteredsystemsInformation : dtoRegisteredsystems
	{		
		/// <summary>
		/// Die Anzahl der Dokumente
		/// </summary>
		[DataMember(Order = 200)]
		public int DocumentCount { get; set; }

		/// <summary>
		/// Die Anzahl der Objekte
		/// </summary>
		[DataMember(Order = 201)]
		public int ObjectCount { get; set; }

		/// <summary>
		/// Die Position des Dokumentenspeichers
		/// </summary>
		[DataMember(Order = 202)]
		public string DocumentSpace { get; set; }

		/// <summary>
		/// Der Import-Pfad
		/// </summary>
		[DataMember(Order = 203)]
		public string ImportSpace { get; set; }
	}
}
