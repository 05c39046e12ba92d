/*
 * Provides the Dranovel brand's names, colors, vendor contacts, language list and printer name as
 * strings keyed in DranovelBrandProfileResources, plus restriction flags fixed in code. Apart from
 * SupportedLanguages, every string property returns the GetString result unchanged, which is null
 * when the key is absent.
 */
namespace cyravik.Branding.Dranovel
{
    /// <summary>
    /// Every value is read from the resource set on each access, with no caching here. No culture
    /// is passed, so the thread's CurrentUICulture applies, not
    /// DranovelBrandProfileResources.Culture.
    /// </summary>
    internal class DranovelBrandProfile : IBrandProfile
    {
        public string BrandName => DranovelBrandProfileResources.ResourceManager.GetString("BrandName");

        public string BrandType => DranovelBrandProfileResources.ResourceManager.GetString("BrandType");

        public string ProductColor1 => DranovelBrandProfileResources.ResourceManager.GetString("ProductColor1");

        public string ProductColor2 => DranovelBrandProfileResources.ResourceManager.GetString("ProductColor2");

        public string ProductDescription => DranovelBrandProfileResources.ResourceManager.GetString("ProductDescription");

        public string ProductName => DranovelBrandProfileResources.ResourceManager.GetString("ProductName");

        public string ProductNewsfeedRssUrl => DranovelBrandProfileResources.ResourceManager.GetString("ProductNewsfeedRssUrl");

        public string NormalizedProductName => DranovelBrandProfileResources.ResourceManager.GetString("NormalizedProductName");

        /// <summary>
        /// Exposes the underlying resource manager so callers can read keys this interface has no
        /// property for, with any culture they pass.
        /// </summary>
        public System.Resources.ResourceManager ResManager => DranovelBrandProfileResources.ResourceManager;

        /// <summary>
        /// Built anew on each read with all three flags true; changes to the returned object are
        /// not kept.
        /// </summary>
        public BrandProfileRestrictions Restrictions => new BrandProfileRestrictions
        {
            AllowCustomColors = true,
            StartAdminIntoInstallMode = true,
            StartAdminIntoUpdateMode = true,
        };

        public string VendorContactMail => DranovelBrandProfileResources.ResourceManager.GetString("VendorContactMail");

        public string VendorDescription => DranovelBrandProfileResources.ResourceManager.GetString("VendorDescription");

        public string VendorName => DranovelBrandProfileResources.ResourceManager.GetString("VendorName");

        public string VendorPhone => DranovelBrandProfileResources.ResourceManager.GetString("VendorPhone");

        public string VendorSite => DranovelBrandProfileResources.ResourceManager.GetString("VendorSite");

        public string VendorTicketMail => DranovelBrandProfileResources.ResourceManager.GetString("VendorTicketMail");

        public string[] SupportedLanguages
        {
            get
            {
                var supLang = DranovelBrandProfileResources.ResourceManager.GetString("SupportedLanguages");
                // Null and empty resource values both return null rather than an empty array.
                if (!string.IsNullOrEmpty(supLang))
                {
                    // Only plain spaces are stripped, not tabs or other whitespace; "fr, it"
                    // splits to {"fr","it"}.
                    supLang = supLang.Replace(" ", "");
                    // Split keeps empty entries, so "fr,,it" gives three elements with an empty
                    // middle one.
                    return supLang.Split(',');
                }

                return null;
            }
        }

        public string PrinterName => DranovelBrandProfileResources.ResourceManager.GetString("PrinterName");
    }
}
