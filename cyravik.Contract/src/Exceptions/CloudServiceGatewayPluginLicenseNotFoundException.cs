/*
 * A serializable exception type for a missing cloud service gateway plugin license, which callers
 * can catch on its own; the constructor passes both arguments to the base.
 */
using cyravik.Contract.Common;
using System;

namespace cyravik.Contract.Exceptions
{
    [Serializable()]
    public class CloudServiceGatewayPluginLicenseNotFoundException : dvBaseApplicationException
    {
        public CloudServiceGatewayPluginLicenseNotFoundException(string userName, LocalizedServerMessage message) : base(userName, message) { }
    }
}
