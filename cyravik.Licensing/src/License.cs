using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace cyravik.Licensing
{
    /// <summary>
    /// Class to reflect a license handed out by a license service
    /// </summary>
    public class License
    {
        /// <summary>
        /// the database id of the license object
        /// </summary>
        public int LicenseId { get; set; }

        /// <summary>
        /// globally unique identifier
        /// </summary>
        public Guid LicenseGuid { get; set; }

        /// <summary>
        /// the order the license is based on
        /// </summary>
        public int OrderId { get; set; }

        /// <summary>
        /// the contract on which the order is based on
        /// </summary>
        public int ContractId { get; set; }

        /// <summary>
        /// the contract number
        /// </summary>
        public string ContractNumber { get; set; }

        /// <summary>
        /// the license issue date
        /// </summary>
        public DateTime LicenseIssueDate { get; set; }

        /// <summary>
        /// the url of the activation service
        /// </summary>
        public string ActivationServiceUrl { get; set; }
        /// <summary>
        /// the reference sign
        /// this is part of the license file name
        /// it indicated that the name of this license for a specific customer
        /// and it can be successfully decrypted with its own private key
        /// </summary>
        public string ReferenceSign { get; set; }

        /// <summary>
        /// the language of the license
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// the product brand ("CYRAVIK Core")
        /// </summary>
        public string ProductBrand { get; set; }

        /// <summary>
        /// the product version ("1.0")
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// the product type ("Core AnyWhere x64 bit")
        /// </summary>
        public string ProductType { get; set; }

        /// <summary>
        /// the product base name ("CYRAVIK Core AnyWhere")
        /// </summary>
        public string ProductBaseName { get; set; }

        /// <summary>
        /// this value mus be send to the activation service in case of a reactivation of the license
        /// and if the license is not in the acivation list on the server (bacuze it was deleted)
        /// </summary>
        public string ProductReactivation { get; set; }

        /// <summary>
        /// the product online activation in days / usually this value is zero
        /// </summary>
        public int ProductValidForDays { get; set; }

        /// <summary>
        /// the customer id
        /// (the selling party and license holder) the license vendor
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// the customer address number
        /// </summary>
        public string CustomerAddressNumber { get; set; }

        /// <summary>
        /// the customer name
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// web site of the customer/license vendor
        /// </summary>
        public string CustomerWebsite { get; set; }

        /// <summary>
        /// the customer e-mail address
        /// </summary>
        public string CustomerEMailAddress { get; set; }

        /// <summary>
        /// the customer support phone number
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// path pointing to the customer/license vendors image
        /// </summary>
        public string CustomerLogoImagePath { get; set; }

        /// <summary>
        /// the license holder id database reference
        /// (the purchasing party (enduser)
        /// </summary>
        public int LicenseHolderId { get; set; }

        /// <summary>
        /// the license holder address number specific to the license customer
        /// </summary>
        public string LicenseHolderAddressNumber { get; set; }

        /// <summary>
        /// the license holder name, the enduser of the license
        /// </summary>
        public string LicenseHolderName { get; set; }

        /// <summary>
        /// the license holders e-mail address
        /// </summary>
        public string LicenseHolderEMailAddress { get; set; }

        /// <summary>
        /// the license holders streed address
        /// </summary>
        public string LicenseHolderStreetAddress { get; set; }

        /// <summary>
        /// the license holders zip code
        /// </summary>
        public string LicenseHolderZipCode { get; set; }

        /// <summary>
        /// the license holders city
        /// </summary>
        public string LicenseHolderCity { get; set; }

        /// <summary>
        /// the license holders country
        /// </summary>
        public string LicenseHolderCountry { get; set; }

        /// <summary>
        /// the status of the license
        /// 2 = signed for production
        /// 3 = test license
        /// </summary>
        public int LicenseStatus { get; set; }

        /// <summary>
        /// indicates if the activation is allowed or not
        /// may not be activateable in case of an evaluation license
        /// </summary>
        public int AllowActivation { get; set; }

        /// <summary>
        /// if a license got a new guid, for several reasons
        /// (because of a product change or modification or in case of an
        /// "add-on")
        /// then this field may be set to the old license guid
        /// </summary>
        public Guid OldLicenseGuid { get; set; }

        /// <summary>
        /// The items printed as table rows by LicenseInfoText; if this is null, only the header row
        /// appears.
        /// </summary>
        public List<LicensePosition> LicensePositions { get; set; }

        /// <summary>
        /// This evaluates the license data to generate output
        /// for license text files
        /// </summary>
        public string LicenseInfoText
        {
            // Builds plain text with CRLF line endings on every platform, because the output goes
            // into license text files.
            get
            {
                // The issue date uses a fixed day.month.year pattern with literal dots, so it does
                // not follow the current culture's date format. The Vendor line shows the
                // customer, which this model treats as the selling party.
                var text = "Product name: " + ProductBaseName + " Type: " + ProductType + "\r\n"
                    + "Version: " + ProductVersion + "\r\n"
                    + "Issue date: " + LicenseIssueDate.ToString("dd.MM.yyyy") + "\r\n"
                    + "Vendor: " + CustomerName + ", " + CustomerWebsite + "\r\n"
                    + "Licensee: " + LicenseHolderName + ", " + LicenseHolderZipCode + " " + LicenseHolderCity + " / " + LicenseHolderCountry + "\r\n"
                    + "| == QTY == | ======== PRODUCT ======== | ======== PRODUCT CODE ======== | ==== PRODUCT EDITION ==== |\r\n";
                // With no positions, the text ends at the header row.
                if (LicensePositions != null)
                {
                    foreach (var pos in LicensePositions)
                    {
                        // A quantity of 3 prints as "3x".
                        var quantityS = pos.Quantity.ToString() + "x";
                        // The widths 9, 25, 30 and 25 equal the label widths in the header row.
                        // Change both together to keep the columns aligned.
                        text += "| " + quantityS.CutToSize(9) + " | " + pos.ProductName.CutToSize(25) + " | " + pos.ProductCode.CutToSize(30) + " | " + pos.ProductEdition.CutToSize(25) + " |\r\n";
                    }
                }
                return text;
            }
        }

    }
}
