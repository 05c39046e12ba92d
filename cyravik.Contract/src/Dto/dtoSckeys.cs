/*
 * Link record tying a secured content collection id to a user id, typed by a
 * dvSecuredContentCollectionMemberType value.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContractAttribute()]
	public class dtoSckeys 
	{
		#region properties
		[DataMember(Order = 10)]
		public int Sccollection { get; set; }

		[DataMember(Order = 11)]
		public int Scuser { get; set; }

		[DataMember(Order = 12)]
		public dvSecuredContentCollectionMemberType Membertype { get; set; }

		#endregion
	}
}
