/*
 * A general exception type for invalid configuration; the constructor passes user name and
 * localized message to the base.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class InvalidConfigurationException : dvBaseApplicationException
    {
        public InvalidConfigurationException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
