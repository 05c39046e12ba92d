/*
 * Data contract carrying license holder, product and vendor details, serialized in order 1 to 12.
 * VendorSite is the only member with logic: its setter rewrites the given address to https on port
 * 443.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
    [DataContract]
    public class dvLicenseInformation
    {
        [DataMember(Order = 1)]
        public string ProductType { get; set; }
        [DataMember(Order = 2)]
        public int NeedsReactivationInDays { get; set; }

		[DataMember(Order = 3)]
		public string LicenseHolderName { get; set; }

		[DataMember(Order = 4)]
		public string ProductName { get; set; }

		[DataMember(Order = 5)]
		public string LicenseHolderCity { get; set; }

		[DataMember(Order = 6)]
		public string LicenseHolderZipCode { get; set; }

		[DataMember(Order = 7)]
		public string LicenseHolderStreet { get; set; }

		[DataMember(Order = 8)]
		public string VendorName { get; set; }

		private string _vendorSite = null;
		[DataMember(Order = 9)]
		public string VendorSite
		{
			get => _vendorSite;
			set
			{
				// Null and empty input both store null, so an empty string is never kept.
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						var builder = new UriBuilder(value);
						builder.Scheme = "https";
						builder.Port = 443;

						_vendorSite = builder.Uri.ToString();
					}
					catch
					{
						_vendorSite = value;
					}
				}
				else
				{
					_vendorSite = null;
				}
			}
		}

		[DataMember(Order = 10)]
		public string VendorContactMail { get; set; }

		[DataMember(Order = 11)]
		public string ContractNumber { get; set; }

        [DataMember(Order = 12)]
        public string VendorContactPhone { get; set; }
    }
}
