/*
 * Carries the reply: a ServiceStack ResponseStatus for error details, then the returned
 * WorkflowTemplate, serialized in DataMember order.
 */
using ServiceStack;
using cyravik.Contract.WorkflowModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Workflow
{
	[DataContract]
	public class GetWorkflowTemplateResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public WorkflowTemplate WorkflowTemplate { get; set; }
	}
}
