using cyravik.AdminContract.Common;
using cyravik.Licensing;
using System;
using System.Collections.Generic;

namespace cyravik.Admin.Licensing.LicenseContract
{
    /// <summary>
    /// Sent to the check service to ask about the status of one licence.
    /// </summary>
    public class CheckLicenseRequest
    {
        /// <summary>
        /// license guid to check
        /// </summary>
        public Guid LicenseGuid { get; set; }
    }

    /// <summary>
    /// A nested list carries the same status data for each additional product licence.
    /// </summary>
    public class CheckLicenseResponse
    {

        /// <summary>
        /// if new license is not the case:
        /// </summary>
        public dvLicenseStatus LicenseStatus { get; set; }

        /// <summary>
        /// if new license is available (download available:
        /// </summary>
        public Guid NewLicenseGuid { get; set; }

        /// <summary>
        /// Name the of new license file
        /// </summary>
        public String NewLicenseFile { get; set; }

        /// <summary>
        /// new license version
        /// </summary>
        public string ProductBaseName { get; set; }

        /// <summary>
        /// addition license information
        /// </summary>
        public List<CheckLicenseResponse> AdditionalProductLicenses { get; set; }

        /// <summary>
        /// localized error message
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
