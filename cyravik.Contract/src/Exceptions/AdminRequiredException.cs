using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when only server administrator can execute the operation.
    /// </summary>
    [Serializable]
    public class AdminRequiredException : dvBaseApplicationException
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public AdminRequiredException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
