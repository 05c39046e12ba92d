using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to execute unknown operation.
    /// </summary>
    [Serializable]
    public class InvalidOperationException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidOperationException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
