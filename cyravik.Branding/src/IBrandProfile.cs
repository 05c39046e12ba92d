/*
 * Declares a read-only contract for brand, product and vendor text, supported languages, a printer
 * name, a ResourceManager for looking up resources and a restrictions object; every member is a
 * getter, so callers can only read them.
 */
using System.Resources;

namespace cyravik.Branding
{
    public interface IBrandProfile
    {
        /// <summary>
        /// Colors are plain strings, and the interface sets no format for them.
        /// </summary>
        string ProductColor1 { get; }
        string ProductColor2 { get; }
        string ProductName { get; }
        string NormalizedProductName { get; }
        string ProductDescription { get; }
        string ProductNewsfeedRssUrl { get; }

        string BrandName { get; }
        string BrandType { get; }

        string VendorName { get; }
        string VendorDescription { get; }
        string VendorContactMail { get; }
        string VendorTicketMail { get; }
        string VendorSite { get; }
        string VendorPhone { get; }

        string[] SupportedLanguages { get; }
        string PrinterName { get; }

        // for ressource Access
        ResourceManager ResManager { get; }

        BrandProfileRestrictions Restrictions { get; }

    }
}
