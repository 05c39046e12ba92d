using System;
using cyravik.Contract.Common;
namespace cyravik.Contract.Exceptions
{
	/// <summary>
	/// Exception is thrown if a workflow task has a role which is not defined in current workflow instance.
	/// </summary>
	[Serializable]
	public class MissingWorkflowRoleException : dvBaseApplicationException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="userName">Name of session user.</param>
		/// <param name="message">Localized message thrown on the client.</param>
		public MissingWorkflowRoleException(string userName, LocalizedServerMessage message)
			: base(userName, message)
        {            
        }
    }
}
