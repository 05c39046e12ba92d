/*
 * Data contract for a download with its object, version, creator, type, mail text, expiry, allowed
 * quantity and status, carrying its recipients as a nested array.
 */
using cyravik.Contract.Common;
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	[DataContract]
	[KnownType(typeof(dtoConstritems))]
	public class dtoDownloads
	{
		[DataMember(Order = 1)]
		public virtual int Downloadid { get; set; }

		[DataMember(Order = 2)]
		public virtual int Object { get; set; }

        [DataMember(Order = 3)]
        public virtual int Version { get; set; }

        [DataMember(Order = 4)]
		public virtual DateTime Datecreated { get; set; }
		
		[DataMember(Order = 5)]
		public virtual int Usercreated { get; set; }

		[DataMember(Order = 6)]
		public virtual string Createdusername { get; set; }

		[DataMember(Order = 7)]
		public virtual int Dltype { get; set; }
		
		[DataMember(Order = 8)]
		public virtual string Name { get; set; }

		[DataMember(Order = 9)]
		public virtual string Description { get; set; }
		
		[DataMember(Order = 10)]
		public virtual string Mailsubject { get; set; }

		[DataMember(Order = 11)]
		public virtual string Mailbody { get; set; }

		/// <summary>
		/// Validuntil is a non-nullable DateTime, so an unset expiry serializes as
		/// DateTime.MinValue rather than being left out.
		/// </summary>
		[DataMember(Order = 12)]
		public virtual DateTime Validuntil { get; set; }
        
        [DataMember(Order = 13)]
        public virtual int Alloweddlqty { get; set; }

        [DataMember(Order = 14)]
        public virtual int Downloadstatus { get; set; }

        /// <summary>
        /// Order 50 puts the recipient array after every scalar member, which use orders 1 to 14.
        /// </summary>
        [DataMember(Order = 50)]
		public dtoDownloadrecipients[] DownloadRecipients { get; set; }
	}
}
