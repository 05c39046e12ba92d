/*
 * Gives a missing authentication configuration its own exception type; the user name and localized
 * message pass straight to the base exception.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class AuthenticationConfigurationNotFoundException : dvBaseApplicationException
    {
        public AuthenticationConfigurationNotFoundException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
