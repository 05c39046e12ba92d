using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// Programm Version
	/// </summary>
	[DataContract]
	public class dtoProductversion
	{
		/// <summary>
		/// Die Hauptversion
		/// </summary>
		[DataMember(Order = 1)]
		public int Major { get; set; }

		/// <summary>
		/// Die Zusatzversion
		/// </summary>
		[DataMember(Order = 2)]
		public int Minor { get; set; }

		/// <summary>
		/// Der Build
		/// </summary>
		[DataMember(Order = 3)]
		public int Build { get; set; }

		/// <summary>
		/// Die Überarbeitung
		/// </summary>
		[DataMember(Order = 4)]
		public int Revision { get; set; }
	}
}
