/*
 * Supplies the Ixvenor brand's product, vendor, color, language and printer strings from
 * IxvenorBrandProfileResources. Its restriction flags differ from those of the Develop, Dranovel
 * and Zenrerex profiles only in forbidding custom colors.
 */
namespace cyravik.Branding.Ixvenor
{
    using System;

    /// <summary>
    /// This is the profile BrandManager returns. Values are read from the resource set on each
    /// access, without caching. No culture is passed, so CurrentUICulture applies rather than
    /// IxvenorBrandProfileResources.Culture.
    /// </summary>
    internal class IxvenorBrandProfile : IBrandProfile
    {
        public string BrandName => IxvenorBrandProfileResources.ResourceManager.GetString("BrandName");

        public string BrandType => IxvenorBrandProfileResources.ResourceManager.GetString("BrandType");

        public string ProductColor1 => IxvenorBrandProfileResources.ResourceManager.GetString("ProductColor1");

        public string ProductColor2 => IxvenorBrandProfileResources.ResourceManager.GetString("ProductColor2");

        public string ProductDescription => IxvenorBrandProfileResources.ResourceManager.GetString("ProductDescription");

        public string ProductName => IxvenorBrandProfileResources.ResourceManager.GetString("ProductName");

        public string ProductNewsfeedRssUrl => IxvenorBrandProfileResources.ResourceManager.GetString("ProductNewsfeedRssUrl");

        public string NormalizedProductName => IxvenorBrandProfileResources.ResourceManager.GetString("NormalizedProductName");

        /// <summary>
        /// Gives callers the same resource manager the properties use, for lookups beyond this
        /// interface or with an explicit culture.
        /// </summary>
        public System.Resources.ResourceManager ResManager => IxvenorBrandProfileResources.ResourceManager;

        /// <summary>
        /// AllowCustomColors is false for this brand while both admin start modes stay on; a new
        /// object is returned on each read, so callers cannot change the profile's flags through
        /// it.
        /// </summary>
        public BrandProfileRestrictions Restrictions => new BrandProfileRestrictions
        {
            AllowCustomColors = false,
            StartAdminIntoInstallMode = true,
            StartAdminIntoUpdateMode = true,
        };

        public string VendorContactMail => IxvenorBrandProfileResources.ResourceManager.GetString("VendorContactMail");

        public string VendorDescription => IxvenorBrandProfileResources.ResourceManager.GetString("VendorDescription");

        public string VendorName => IxvenorBrandProfileResources.ResourceManager.GetString("VendorName");

        public string VendorPhone => IxvenorBrandProfileResources.ResourceManager.GetString("VendorPhone");

        public string VendorSite => IxvenorBrandProfileResources.ResourceManager.GetString("VendorSite");

        public string VendorTicketMail => IxvenorBrandProfileResources.ResourceManager.GetString("VendorTicketMail");

        public string[] SupportedLanguages
        {
            get
            {
                var supLang = IxvenorBrandProfileResources.ResourceManager.GetString("SupportedLanguages");
                // A missing or empty SupportedLanguages entry yields null, not an empty array.
                if (!string.IsNullOrEmpty(supLang))
                {
                    // Strips spaces so entries carry no padding: "en, de ,nl" becomes "en,de,nl"
                    // and then {"en","de","nl"}.
                    supLang = supLang.Replace(" ", "");
                    // Empty segments survive the split, so a trailing comma adds an empty string
                    // to the result.
                    return supLang.Split(',');
                }
                return null;
            }
        }

        public string PrinterName => IxvenorBrandProfileResources.ResourceManager.GetString("PrinterName");
    }
}
