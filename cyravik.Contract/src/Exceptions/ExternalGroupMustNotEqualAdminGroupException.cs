/*
 * An exception type for an external group that equals the admin group; user name and localized
 * message go to the base.
 */
using cyravik.Contract.Common;

namespace cyravik.Contract.Exceptions
{
    public class ExternalGroupMustNotEqualAdminGroupException : dvBaseApplicationException
    {
        public ExternalGroupMustNotEqualAdminGroupException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
