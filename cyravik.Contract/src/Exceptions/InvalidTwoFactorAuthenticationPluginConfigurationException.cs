/*
 * An exception type for an invalid two-factor authentication plugin configuration; the constructor
 * passes user name and localized message to the base.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class InvalidTwoFactorAuthenticationPluginConfigurationException : dvBaseApplicationException
    {
        public InvalidTwoFactorAuthenticationPluginConfigurationException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
