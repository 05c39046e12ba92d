using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when system can't find image resource for workflow.
    /// </summary>
    [Serializable]
    public class InvalidImageResourceException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidImageResourceException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
