using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to set status in workflow
    /// with property Wfaccessref -  e.g. status "approve" or "reject".
    /// </summary>
    [Serializable]
    public class WorkflowSetApprovalStatusException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public WorkflowSetApprovalStatusException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
