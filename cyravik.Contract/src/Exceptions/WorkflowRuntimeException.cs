using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a user tries to do invalid workflow operations (e.g. discarding a task in a parallel route)
	/// </summary>
	[Serializable]
	public class WorkflowRuntimeException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public WorkflowRuntimeException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {
        }
    }
}
