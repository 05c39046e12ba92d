using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Column of the workflow roles grid; the role name is the dataIndex.
	/// </summary>
	[DataContract]
	public class WorkflowRolesGridColumnDefinition
	{
		[DataMember(Order = 10)]
		public string header { get; set; }

		[DataMember(Order = 11)]
		public int width { get; set; }

		[DataMember(Order = 12)]
		public string dataIndex { get; set; }
	}
}
