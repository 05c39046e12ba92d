using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown if a new object name already exists.
    /// </summary>
    [Serializable]
    public class DuplicateUserOrGroupException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public DuplicateUserOrGroupException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
