/*
 * Supplies the Cyravik brand's values through IBrandProfile. Names, colours and vendor contacts
 * are literals that return the same value on every call. The newsfeed URL, normalized name, vendor
 * description, languages and printer name are looked up in CyravikBrandProfileResources through
 * ResManager each time they are read.
 */
using System;
using System.Resources;

namespace cyravik.Branding.Cyravik
{
  /// <summary>
  /// Names, colours and vendor contacts are fixed here and ignore the resources and UI culture. The
  /// other values are read from CyravikBrandProfileResources.
  /// </summary>
  public class CyravikBrandProfile : IBrandProfile
  {
    public string BrandName => "Cyravik";

    public string BrandType => "CYRAVIK";

    public string ProductColor1 => "B9181D";

    public string ProductColor2 => "3D3D3D";

    /// <summary>
    /// ProductDescription is an empty string, not null, so a caller that only tests for null will
    /// not treat it as missing.
    /// </summary>
    public string ProductDescription => "";

    public string ProductName => "cyravik";

    public string ProductNewsfeedRssUrl => ResManager.GetString("ProductNewsfeedRssUrl");

    public string NormalizedProductName => ResManager.GetString("NormalizedProductName");

    public ResourceManager ResManager => CyravikBrandProfileResources.ResourceManager;

    /// <summary>
    /// A new restrictions object is built on every read, so a caller that changes its flags affects
    /// only its own copy.
    /// </summary>
    public BrandProfileRestrictions Restrictions => new BrandProfileRestrictions()
    {
      AllowCustomColors = true,
      StartAdminIntoUpdateMode = false,
      StartAdminIntoInstallMode = false
    };

    public string VendorContactMail => "info@vendor.example";

    public string VendorDescription => ResManager.GetString("VendorDescription");

    public string VendorName => "cyravik GmbH & Co. KG";

    public string VendorPhone => "+00 0000 0000000";

    public string VendorSite => "http://www.vendor.example/";

    public string VendorTicketMail => "support@vendor.example";

    public string[] SupportedLanguages
    {
      get
      {
        // Spaces are stripped before splitting on commas, so "de, en" gives ["de","en"]; a missing
        // or empty resource gives null, and "de,,en" keeps an empty middle entry.
        string langList = ResManager.GetString("SupportedLanguages");
        if (!string.IsNullOrEmpty(langList))
        {
          langList = langList.Replace(" ", "");
          return langList.Split(',');
        }
        return null;
      }
    }

    public string PrinterName
    {
      get { return ResManager.GetString("PrinterName"); }
    }
  }
}
