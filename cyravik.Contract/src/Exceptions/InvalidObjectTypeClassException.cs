using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when no object type is specified or if object is not of given type.
    /// </summary>
    [Serializable]
    public class InvalidObjectTypeClassException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidObjectTypeClassException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
