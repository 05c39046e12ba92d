/*
 * Data contract for one recipient of a download, linking a download and a recipient user by int
 * IDs, with a URL, a status and a download quantity.
 */
using ServiceStack;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	public class dtoDownloadrecipients
	{
		/// <summary>
		/// Every member is virtual, so a derived type can override any of them.
		/// </summary>
		[DataMember(Order = 1)]
		public virtual int Downloadrecipientid { get; set; }

		[DataMember(Order = 2)]
		public virtual int Download { get; set; }

		[DataMember(Order = 3)]
		public virtual int Recipientuser { get; set; }

		[DataMember(Order = 4)]
		public virtual string Url { get; set; }

		[DataMember(Order = 5)]
		public virtual int Recipientuserstatus { get; set; }
		
		[DataMember(Order = 6)]
		public virtual int Downloadquantity { get; set; }
	}
}
