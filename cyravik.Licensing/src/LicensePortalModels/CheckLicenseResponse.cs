/*
 * Response model for a license check, giving an integer status, a possible new license Guid and
 * file, and an error message.
 */
using System;
using System.Collections.Generic;

namespace cyravik.Licensing.LicensePortalModels
{
    public class CheckLicenseResponse
    {
        public int LicenseStatus { get; set; }

        public Guid NewLicenseGuid { get; set; }

        public string NewLicenseFile { get; set; }

        public string ProductBaseName { get; set; }

        /// <summary>
        /// Nests further responses of this same type, one per additional product; null unless
        /// assigned.
        /// </summary>
        public List<CheckLicenseResponse> AdditionalProductLicenses { get; set; }

        public string ErrorMessage { get; set; }
    }
}
