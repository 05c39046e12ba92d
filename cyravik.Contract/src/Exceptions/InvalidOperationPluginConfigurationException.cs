using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    /// <summary>
    /// Exception is thrown when a plugin has wrong configuration.
    /// E.g. required setting or invalid values.
    /// </summary>
    [Serializable]
    public class InvalidOperationPluginConfigurationException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName">Name of the session owner.</param>
        /// <param name="message">Localized message thrown on the client.</param>
        public InvalidOperationPluginConfigurationException(string userName, LocalizedServerMessage message)
            : base(userName, message)
        {

        }
    }
}
