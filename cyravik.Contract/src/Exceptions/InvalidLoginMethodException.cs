using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user is allowed to use one of the predefined authentication method for login.
    /// </summary>
    /// <example>
    /// GIVEN: The user is allowed to use only LDAP authentication.
    /// WHEN: User tries to log in with LDAP.
    /// THEN: The user is able to login.
    /// GIVEN: User is allowed to use only LDAP authentication.
    /// WHEN: Attempting to log in with method other than LDAP.
    /// THEN: operation aborts, the user is not logged in.
    /// </example>
    [Serializable]
    public class InvalidLoginMethodException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidLoginMethodException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
