using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when new object type definition has no metadata stored in DB.
    /// </summary>
    [Serializable]
    public class InvalidChangeOfObjectTypeException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidChangeOfObjectTypeException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
