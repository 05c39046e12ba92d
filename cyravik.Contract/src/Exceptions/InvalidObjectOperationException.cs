using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when client has insufficient access rights (security attributes) for a requested operation.
    /// </summary>
    [Serializable]
    public class InvalidObjectOperationException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of session user.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidObjectOperationException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }
    }
}
