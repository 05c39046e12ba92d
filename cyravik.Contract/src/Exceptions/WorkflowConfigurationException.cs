using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a workflow can't be activated.
	/// </summary>
	[Serializable]
	public class WorkflowConfigurationException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public WorkflowConfigurationException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
		}
	}
}
