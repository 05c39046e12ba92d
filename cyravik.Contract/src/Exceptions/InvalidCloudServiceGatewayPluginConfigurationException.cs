/*
 * An exception type for an invalid cloud service gateway plugin configuration, passing user name
 * and localized message to the base.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class InvalidCloudServiceGatewayPluginConfigurationException : dvBaseApplicationException
    {
        public InvalidCloudServiceGatewayPluginConfigurationException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
