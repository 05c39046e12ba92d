using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to login with in the application which is allowed to log in only once.
    /// </summary>
    [Serializable]
    public class ExistingSessionFoundException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public ExistingSessionFoundException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {
        }

    }
}
