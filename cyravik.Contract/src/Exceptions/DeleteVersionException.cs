using System;
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when the last version of an document would be deleted.
    /// </summary>
    [Serializable]
    public class DeleteVersionException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public DeleteVersionException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
