using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when password has less character then minimum password length.
    /// </summary>
    [Serializable]
    public class PasswordTooShortException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public PasswordTooShortException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }

    }
}
