using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to delete given task template from workflow template
    /// which was already executed by the system.
    /// </summary>
    [Serializable]
    public class DeleteTasktemplateException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public DeleteTasktemplateException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
