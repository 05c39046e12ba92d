using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class WorkflowRolesGridFieldDefinition
	{
		[DataMember(Order = 10)]
		public string name { get; set; }
	}
}
