/*
 * Holds a license's details as settable properties: product identity and version, license IDs,
 * validity window, named restrictions, and customer and vendor data. ToString renders part of them
 * as a CRLF-separated text summary. Nothing here validates values or relates them to each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace cyravik.Licensing {
    public class LicenseDetailsElement {
        public string ProductName { get; set; }
        public string ProductCodeName { get; set; }
        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }

        /// <summary>
        /// Computed on each read, so major 2 and minor 10 give "2.10"; it has no setter, so change
        /// VersionMajor and VersionMinor instead.
        /// </summary>
        public string VersionString {
            get {
                return string.Format("{0}.{1}", this.VersionMajor, this.VersionMinor);
            }
        }

        public string LicenseGuid { get; set; }
        public string ParentLicenseGuid { get; set; }
        public DateTime LicenseIssueDate { get; set; }
        public string LicenseType { get; set; }
        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// Null means no end date, which ToString prints as "n/a".
        /// </summary>
        public DateTime? ValidTo { get; set; }
        /// <summary>
        /// May be null; ToString skips the restrictions section when it is null or empty.
        /// </summary>
        public Dictionary<string, string> LicenseRestrictions { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerZipCode { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerCountryCode { get; set; }
        public string VendorCompany { get; set; }
        public string VendorSupportPhoneNumber { get; set; }
        public string VendorWebSite { get; set; }
        public byte[] VendorLogo { get; set; }

        /// <summary>
        /// The parent license ID, issue date, license type, customer address fields and vendor
        /// contact details are left out. Dates use the current culture's short format.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Product name: {0}\r\n", this.ProductName);
            sb.AppendFormat("Product code name: {0}\r\n", this.ProductCodeName);
            sb.AppendFormat("Version: {0}\r\n", this.VersionString);
            sb.AppendFormat("License ID: {0}\r\n", this.LicenseGuid);
            sb.AppendFormat("Valid from: {0}\r\n", this.ValidFrom.ToShortDateString());
            sb.AppendFormat("Valid to: {0}\r\n", this.ValidTo.HasValue ? this.ValidTo.Value.ToShortDateString() : "n/a");
            if (this.LicenseRestrictions != null && this.LicenseRestrictions.Count > 0) {
                sb.Append("License restrictions:\r\n");
                // Each restriction gets its own indented "key: value" line, in the dictionary's
                // enumeration order.
                foreach (var kvp in this.LicenseRestrictions) {
                    sb.AppendFormat("    {0}: {1}\r\n", kvp.Key, kvp.Value);
                }
            }
            sb.AppendFormat("Vendor: {0}\r\n", this.VendorCompany);
            sb.AppendFormat("Customer: {0}\r\n", this.CustomerName);
            return sb.ToString();
        }
    }
}
