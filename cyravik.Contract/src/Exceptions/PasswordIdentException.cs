using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to set password which is already expired.
    /// </summary>
    [Serializable]
    public class PasswordIdentException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public PasswordIdentException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
