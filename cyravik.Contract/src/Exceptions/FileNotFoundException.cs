using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when a requested file can't be found.
    /// </summary>
    [Serializable]
    public class FileNotFoundException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public FileNotFoundException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        { }
    }
}
