/*
 * Data contract for a secured content collection: ids, type and status numbers, a name, creation
 * and edit audit data with user ids and names, and a list of dtoSckeys members in Users.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContractAttribute()]
	public class dtoSccollections 
	{
		#region properties
		[DataMember(Order = 10)]
		public int Sccollectionid { get; set; }

		/// <summary>
		/// The node ID within the client system that refers to a secured content collection
		/// </summary>
		[DataMember(Order = 11)]
		public int Systemreference { get; set; }

		[DataMember(Order = 12)]
		public int Coltype { get; set; }

		[DataMember(Order = 13)]
		public int Colstatus { get; set; }

		[DataMember(Order = 14)]
		public string Name { get; set; }

		[DataMember(Order = 15)]
		public DateTime Datecreated { get; set; }

		[DataMember(Order = 16)]
		public int Usercreated { get; set; }
		
		[DataMember (Order = 17)]
		public string Createdusername { get; set; }

		/// <summary>
		/// Only the edit date is nullable; Datecreated always holds a DateTime and defaults to
		/// DateTime.MinValue if never set.
		/// </summary>
		[DataMember(Order = 18)]
		public DateTime? Dateedited { get; set; }

		[DataMember(Order = 19)]
		public int Useredited { get; set; }

		[DataMember (Order = 20)]
		public string Editedusername { get; set; }

		/// <summary>
		/// Users stays null unless a caller fills it.
		/// </summary>
		[DataMember (Order = 21)]
		public IList<dtoSckeys> Users { get; set; }
		#endregion 
	}
}
