/*
 * Request model that carries only a license Guid as a plain value.
 */
using System;

namespace cyravik.Licensing.LicensePortalModels
{
    public class CheckLicensePlainRequest
    {
        public Guid LicenseGuid { get; set; }
    }
}
