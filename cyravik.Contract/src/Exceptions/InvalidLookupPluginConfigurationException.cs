/*
 * An exception type for an invalid lookup plugin configuration, passing user name and localized
 * message to the base.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class InvalidLookupPluginConfigurationException : dvBaseApplicationException
    {
        public InvalidLookupPluginConfigurationException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
