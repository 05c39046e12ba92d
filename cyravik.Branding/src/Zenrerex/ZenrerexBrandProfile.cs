/*
 * Describes the Zenrerex brand through strings keyed in ZenrerexBrandProfileResources, returning
 * each GetString result as is, so a missing key surfaces as null. The restriction flags are fixed
 * in code rather than read from resources. SupportedLanguages is the only property that reshapes
 * its resource value.
 */
using System;

namespace cyravik.Branding.Zenrerex
{
    /// <summary>
    /// Every property looks up its resource anew on each access. No culture argument is given, so
    /// the current UI culture applies, not ZenrerexBrandProfileResources.Culture.
    /// </summary>
    internal class ZenrerexBrandProfile : IBrandProfile
    {
        public string BrandName => ZenrerexBrandProfileResources.ResourceManager.GetString("BrandName");

        public string BrandType => ZenrerexBrandProfileResources.ResourceManager.GetString("BrandType");

        public string ProductColor1 => ZenrerexBrandProfileResources.ResourceManager.GetString("ProductColor1");

        public string ProductColor2 => ZenrerexBrandProfileResources.ResourceManager.GetString("ProductColor2");

        public string ProductDescription => ZenrerexBrandProfileResources.ResourceManager.GetString("ProductDescription");

        public string ProductName => ZenrerexBrandProfileResources.ResourceManager.GetString("ProductName");

        public string ProductNewsfeedRssUrl => ZenrerexBrandProfileResources.ResourceManager.GetString("ProductNewsfeedRssUrl");

        public string NormalizedProductName => ZenrerexBrandProfileResources.ResourceManager.GetString("NormalizedProductName");

        /// <summary>
        /// Returns the resource manager itself, letting callers fetch other keys or pass a specific
        /// culture to GetString.
        /// </summary>
        public System.Resources.ResourceManager ResManager => ZenrerexBrandProfileResources.ResourceManager;

        /// <summary>
        /// Constructed on every access with all flags set to true, so changing the result has no
        /// lasting effect.
        /// </summary>
        public BrandProfileRestrictions Restrictions => new BrandProfileRestrictions
        {
            AllowCustomColors = true,
            StartAdminIntoInstallMode = true,
            StartAdminIntoUpdateMode = true,
        };

        public string VendorContactMail => ZenrerexBrandProfileResources.ResourceManager.GetString("VendorContactMail");

        public string VendorDescription => ZenrerexBrandProfileResources.ResourceManager.GetString("VendorDescription");

        public string VendorName => ZenrerexBrandProfileResources.ResourceManager.GetString("VendorName");

        public string VendorPhone => ZenrerexBrandProfileResources.ResourceManager.GetString("VendorPhone");

        public string VendorSite => ZenrerexBrandProfileResources.ResourceManager.GetString("VendorSite");

        public string VendorTicketMail => ZenrerexBrandProfileResources.ResourceManager.GetString("VendorTicketMail");

        public string[] SupportedLanguages
        {
            get
            {
                var supLang = ZenrerexBrandProfileResources.ResourceManager.GetString("SupportedLanguages");
                // Covers both a missing key, where GetString returns null, and an empty value;
                // either way the caller receives null.
                if (!string.IsNullOrEmpty(supLang))
                {
                    // Removes only space characters before splitting: "es, pt" gives {"es","pt"},
                    // while a value such as ",es" still yields a leading empty string.
                    supLang = supLang.Replace(" ", "");
                    return supLang.Split(',');
                }
                return null;
            }
        }

        public string PrinterName => ZenrerexBrandProfileResources.ResourceManager.GetString("PrinterName");
    }
}
