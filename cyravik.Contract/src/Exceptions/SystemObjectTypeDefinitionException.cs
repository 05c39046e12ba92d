using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user tries to delete 'WELCOME' object type.
    /// </summary>
    [Serializable]
    public class SystemObjectTypeDefinitionException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public SystemObjectTypeDefinitionException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
