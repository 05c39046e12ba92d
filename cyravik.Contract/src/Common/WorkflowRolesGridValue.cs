using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Row of the workflow roles grid: one user in one group, with the user's role assignments.
	/// </summary>
	[DataContract]
	public class WorkflowRolesGridValue
	{
		[DataMember(Order = 10)]
		public string id { get; set; }

		[DataMember(Order = 11)]
		public int systemId { get; set; }

		[DataMember(Order = 12)]
		public int groupId { get; set; }

		[DataMember(Order = 13)]
		public int userId { get; set; }

		[DataMember(Order = 14)]
		public string name { get; set; }

		[DataMember(Order = 15)]
		public string groupName { get; set; }

		[DataMember(Order = 16)]
		public string iconCls { get; set; }

		[DataMember(Order = 17)]
		public List<WorkflowRoleAssignment> values { get; set; }
	}
}
