using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when client type is invalid.
    /// Valid client types are defined at cyravik Systemadministration in Settings OPM.
    /// </summary>
    [Serializable]
    public class InvalidClientTypeException : dvBaseApplicationException
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidClientTypeException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
