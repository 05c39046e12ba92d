/*
 * Supplies a brand profile whose string values are read by key from the
 * DevelopBrandProfileResources resource set each time a property is read, with no caching. No
 * culture is passed to GetString, so the thread's CurrentUICulture picks the localized value. The
 * restriction flags are fixed in code, and SupportedLanguages is the one value derived from a
 * resource string rather than returned as is.
 */
using System;

namespace cyravik.Branding.Develop
{
    internal class DevelopBrandProfile : IBrandProfile
    {
        public string BrandName => DevelopBrandProfileResources.ResourceManager.GetString("BrandName");

        public string BrandType => DevelopBrandProfileResources.ResourceManager.GetString("BrandType");

        public string ProductColor1 => DevelopBrandProfileResources.ResourceManager.GetString("ProductColor1");

        public string ProductColor2 => DevelopBrandProfileResources.ResourceManager.GetString("ProductColor2");

        public string ProductDescription => DevelopBrandProfileResources.ResourceManager.GetString("ProductDescription");

        public string ProductName => DevelopBrandProfileResources.ResourceManager.GetString("ProductName");

        public string ProductNewsfeedRssUrl => DevelopBrandProfileResources.ResourceManager.GetString("ProductNewsfeedRssUrl");

        public string NormalizedProductName => DevelopBrandProfileResources.ResourceManager.GetString("NormalizedProductName");

        public System.Resources.ResourceManager ResManager => DevelopBrandProfileResources.ResourceManager;

        /// <summary>
        /// A fresh instance is built on every read, so setting a flag on the returned object
        /// changes nothing the next caller sees; all three flags are true here.
        /// </summary>
        public BrandProfileRestrictions Restrictions => new BrandProfileRestrictions
        {
            AllowCustomColors = true,
            StartAdminIntoInstallMode = true,
            StartAdminIntoUpdateMode = true,
        };

        public string VendorContactMail => DevelopBrandProfileResources.ResourceManager.GetString("VendorContactMail");

        public string VendorDescription => DevelopBrandProfileResources.ResourceManager.GetString("VendorDescription");

        public string VendorName => DevelopBrandProfileResources.ResourceManager.GetString("VendorName");

        public string VendorPhone => DevelopBrandProfileResources.ResourceManager.GetString("VendorPhone");

        public string VendorSite => DevelopBrandProfileResources.ResourceManager.GetString("VendorSite");

        public string VendorTicketMail => DevelopBrandProfileResources.ResourceManager.GetString("VendorTicketMail");

        public string[] SupportedLanguages
        {
            get
            {
                var supLang = DevelopBrandProfileResources.ResourceManager.GetString("SupportedLanguages");
                // A missing key makes GetString return null and an empty value gives an empty
                // string; both cases return a null array rather than an empty one, so callers must
                // check for null.
                if (!string.IsNullOrEmpty(supLang))
                {
                    // Spaces are removed before splitting, so "de, en" yields {"de","en"}; a
                    // trailing comma, as in "de,en,", leaves an empty last element.
                    supLang = supLang.Replace(" ", "");
                    return supLang.Split(',');
                }
                return null;
            }
        }

        public string PrinterName => DevelopBrandProfileResources.ResourceManager.GetString("PrinterName");
    }
}
