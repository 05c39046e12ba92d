/*
 * A serializable exception type for a missing workflow license of a cloud service gateway plugin;
 * its constructor passes user name and localized message to the base.
 */
using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    [Serializable()]
    public class CloudServiceGatewayPluginWorkflowLicenseNotFoundException : dvBaseApplicationException
    {
        public CloudServiceGatewayPluginWorkflowLicenseNotFoundException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
