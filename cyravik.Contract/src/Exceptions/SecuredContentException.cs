/*
 * An exception type for the secured-content case, passing user name and localized message to the
 * base.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class SecuredContentException : dvBaseApplicationException
    {
        public SecuredContentException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
