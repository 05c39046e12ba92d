using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if client has no access right on an existing workflow instance.
	/// </summary>
	[Serializable]
	public class WorkflowNotFoundException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of the session owner.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public WorkflowNotFoundException(string userName, LocalizedServerMessage message)
			: base(userName, message)
		{
        }
    }
}
