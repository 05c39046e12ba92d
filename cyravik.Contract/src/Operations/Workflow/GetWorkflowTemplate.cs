/*
 * Defines the request sent to /getworkflowtemplate: a session GUID followed by two integer IDs,
 * serialized in the Order set on each DataMember.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
	[Description("Retrieves a workflow template by ID, selected from list of dtoWorkflowModel entries")]
	[Route("/getworkflowtemplate")]
	[DataContract]
	public class GetWorkflowTemplate : IRequiresDvSession
	{
		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }

		[DataMember(Order = 10)]
		public int WorkflowModelId { get; set; }

		[DataMember(Order = 11)]
		public int WorkflowId { get; set; }
	}
}
