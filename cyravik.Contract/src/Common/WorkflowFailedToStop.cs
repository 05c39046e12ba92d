/*
 * Data contract naming a workflow that could not be stopped, with a log message.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
	[DataContract]
	public class WorkflowFailedToStop
	{
		[DataMember(Order = 10)]
		public int WorkflowId { get; set; }
		[DataMember(Order = 11)]
		public string LogMessage { get; set; }
	}
}
