using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to delete access rule which is assigned to more system users.
    /// </summary>
    [Serializable]
    public class AccessRuleException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public AccessRuleException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
