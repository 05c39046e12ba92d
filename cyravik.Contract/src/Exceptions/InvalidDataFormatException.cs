using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when user define wrong data format
    /// which has to be match with the server settings.
    /// </summary>
    [Serializable]
    public class InvalidDataFormatException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidDataFormatException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
