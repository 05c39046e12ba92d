/*
 * Data contract for one stamp: id, name, template and thumbnail strings, a system reference, and
 * integer Isactive and Position values, serialized in Order 1 to 7.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContract]
	public class dtoStamps
	{
		#region properties

		[DataMember(Order = 1)]
		public int Stampid { get; set; }

		[DataMember(Order = 2)]
		public string Name { get; set; }

		[DataMember(Order = 3)]
		public string Template { get; set; }

		[DataMember(Order = 4)]
		public string Thumbnail { get; set; }

		[DataMember(Order = 5)]
		public int Systemreference { get; set; }

		/// <summary>
		/// Isactive is an int, not a bool.
		/// </summary>
		[DataMember(Order = 6)]
		public int Isactive { get; set; }

		[DataMember(Order = 7)]
		public int Position { get; set; }

		#endregion
	}
}
