using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when server can't find metadata for the object types.
    /// </summary>
    [Serializable]
    public class MetadataNotFoundException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public MetadataNotFoundException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
