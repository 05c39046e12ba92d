/*
 * A serializable user-management entry with a name, a string Id, a numeric object id, a type, a
 * list of properties, a path and a leaf flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;
using System.Net.Http;


namespace cyravik.Contract.Common
{
	[DataContract]
	public class dvUsermanagementItem
	{
		/// <summary>
		/// The Order values, 10 to 17, fix the sequence of these members in serialized output.
		/// </summary>
		[DataMember(Order = 10)]
		public string Name { get; set; }
        [DataMember(Order = 11)]
        public string Id { get; set; }
        [DataMember(Order = 12)]
        public string Description { get; set; }
        [DataMember(Order = 13)]
        public int Objectid { get; set; }
        [DataMember(Order = 14)]
        public dvUsermanagementItemType Type { get; set; }
		[DataMember(Order = 15)]
		public List<dvObjectProperty> Properties { get; set; }
		[DataMember(Order = 16)]
		public Boolean IsLeaf { get; set; }
		[DataMember(Order = 17)]
		public String Path { get; set; }

	}
}
