/*
 * Data contract holding a data string and the name of its collection.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class dvSecuredContentDataItem
	{
		[DataMember(Order = 10)]
		public string CollectionName { get; set; }

		[DataMember(Order = 11)]
		public string Data { get; set; }
	}
}
