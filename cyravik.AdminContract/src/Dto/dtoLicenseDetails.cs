/*
 * Carries the fields of one license: holder and customer contact data, product and contract
 * identifiers, issue date, line items as dtoLicensePosition entries and service text. Every member
 * is a plain auto-property except CustomerWebsite, whose setter rewrites a non-empty value to an
 * https URI on port 443, keeps the raw string when it cannot be parsed, and stores null for null
 * or empty input. Because the DataMember sits on the property and not on its backing field, the
 * data contract serializer goes through that setter when reading, so incoming values are
 * normalized too.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoLicenseDetails
    {
        [DataMember(Order = 10)]
        public int AllowActivation { get; set; }

        [DataMember(Order = 11)]
        public string LicenseHolderCountry { get; set; }

        [DataMember(Order = 12)]
        public string LicenseHolderCity { get; set; }

        [DataMember(Order = 13)]
        public string LicenseHolderZipCode { get; set; }

        [DataMember(Order = 14)]
        public string LicenseHolderStreetAddress { get; set; }

        [DataMember(Order = 15)]
        public string LicenseHolderEMailAddress { get; set; }

        [DataMember(Order = 16)]
        public string LicenseHolderName { get; set; }

        [DataMember(Order = 17)]
        public string LicenseHolderAddressNumber { get; set; }

        [DataMember(Order = 18)]
        public int LicenseHolderId { get; set; }

        [DataMember(Order = 19)]
        public string CustomerLogoImagePath { get; set; }

        [DataMember(Order = 20)]
        public string CustomerEMailAddress { get; set; }

        /// <summary>
        /// Order 21 keeps it between CustomerEMailAddress and CustomerName; the backing field below
        /// has no DataMember, so only this property is serialized.
        /// </summary>
        [DataMember(Order = 21)]
        public string CustomerWebsite
        {
            get { return _customerWebsite; }
            set
            {
                // Both null and the empty string take the else branch and are stored as null, so
                // setting an empty string reads back as null.
                if (!string.IsNullOrEmpty(value))
                {
                    // UriBuilder throws on text it cannot turn into a URI; the catch keeps such
                    // values as they are instead of failing the set or the whole deserialization.
                    try
                    {
                        // Get as Uri
                        UriBuilder uriBuilder = new UriBuilder(value);

                        // Set https
                        uriBuilder.Scheme = "https";
                        // The port is forced after the scheme, so an input naming another port
                        // still ends on 443; an http value on port 8080 comes back as https with
                        // no port shown, since Uri.ToString leaves out the scheme's default port.
                        uriBuilder.Port = 443;

                        // validate result
                        _customerWebsite = uriBuilder.Uri.ToString();
                    }
                    catch
                    {
                        // Any exception from parsing lands here, and the original string is stored
                        // as given, so the property can hold a value that is not an https URI.
                        _customerWebsite = value;
                    }
                }
                else
                {
                    // Empty input clears any earlier value rather than leaving it in place.
                    _customerWebsite = null;
                }
            }
        }

        /// <summary>
        /// Starts as null, so an instance whose website is never set serializes it as null.
        /// </summary>
        private string _customerWebsite = null;

        [DataMember(Order = 22)]
        public string CustomerName { get; set; }

        [DataMember(Order = 23)]
        public string CustomerAddressNumber { get; set; }

        [DataMember(Order = 24)]
        public int CustomerId { get; set; }

        [DataMember(Order = 25)]
        public int ProductValidForDays { get; set; }

        [DataMember(Order = 26)]
        public string ProductReactivation { get; set; }

        [DataMember(Order = 27)]
        public string ProductBaseName { get; set; }

        [DataMember(Order = 28)]
        public string ProductType { get; set; }

        [DataMember(Order = 29)]
        public string ProductVersion { get; set; }

        [DataMember(Order = 30)]
        public string ProductBrand { get; set; }

        [DataMember(Order = 31)]
        public DateTime LicenseIssueDate { get; set; }

        [DataMember(Order = 32)]
        public string ContractNumber { get; set; }

        [DataMember(Order = 33)]
        public int ContractId { get; set; }

        [DataMember(Order = 34)]
        public int OrderId { get; set; }

        [DataMember(Order = 35)]
        public Guid LicenseGuid { get; set; }

        [DataMember(Order = 36)]
        public int LicenseId { get; set; }

        /// <summary>
        /// Null unless the sender fills it; nothing in this class creates an empty list.
        /// </summary>
        [DataMember(Order = 37)]
        public List<dtoLicensePosition> LicensePositions { get; set; }

        [DataMember(Order = 38)]
        public string LicenseInfoText { get; set; }

        [DataMember(Order = 39)]
        public string ActivationServiceUrl { get; set; }

        [DataMember(Order = 40)]
        public string CustomerPhone { get; set; }
    }
}
