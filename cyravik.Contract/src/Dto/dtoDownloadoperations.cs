/*
 * Data contract recording one download: its identity, recipient reference, timestamp, agent and IP
 * strings and a numeric status, serialized in Order 1 to 6.
 */
using System;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

    [System.Runtime.Serialization.DataContract]
	public class dtoDownloadoperations
	{
		/// <summary>
		/// Auto generated identity
		/// </summary>
		[System.Runtime.Serialization.DataMember(Order = 1)]
		public virtual int Downloadoperationid { get; set; }
		
		/// <summary>
		/// All properties are virtual, so a subclass can override any of them.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Order = 2)]
		public virtual int Downloadrecipient { get; set; }
		
		[System.Runtime.Serialization.DataMember(Order = 3)]
		public virtual DateTime Datedownloaded { get; set; }
		
		[System.Runtime.Serialization.DataMember(Order = 4)]
		public virtual string Agent { get; set; }
		
		[System.Runtime.Serialization.DataMember(Order = 5)]
		public virtual string Ip { get; set; }
		
		/// <summary>
		/// Status travels as a plain int; no enum limits its values.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Order = 6)]
		public virtual int Downloadoperationstatus { get; set; }
    }
}
