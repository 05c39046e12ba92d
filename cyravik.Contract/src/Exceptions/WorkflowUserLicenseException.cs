/*
 * Declares an exception type whose single constructor forwards a user name and localized server
 * message, unchanged, to its base class.
 */
namespace cyravik.Contract.Exceptions
{
    using System;

    using cyravik.Contract.Common;

    public class WorkflowUserLicenseException : dvBaseApplicationException
    {
        public WorkflowUserLicenseException(String userName, LocalizedServerMessage message) :
            base(userName, message) { }
    }
}
