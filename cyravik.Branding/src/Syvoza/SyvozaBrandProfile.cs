/*
 * Serves the Syvoza brand through IBrandProfile, with every string taken from its resource file on
 * each read, so no brand value is fixed in the getters. Its restrictions disable custom colours,
 * which sets it apart from the Cyravik and Debug profiles. The language list is parsed from a
 * single comma-separated resource string.
 */
using System;
using System.Resources;

namespace cyravik.Branding.Syvoza
{
	/// <summary>
	/// Profile whose text values all come from SyvozaBrandProfileResources. Lookups pass no
	/// culture, so they follow the current UI culture, not the resource class's Culture override.
	/// </summary>
	internal class SyvozaBrandProfile : IBrandProfile
	{
    public string BrandName
    {
      get { return ResManager.GetString("BrandName"); }
    }

    public string BrandType
    {
      get { return ResManager.GetString("BrandType"); }
    }

    public string ProductColor1
    {
      // ProductColor1 and ProductColor2 come back as the raw resource strings; nothing here checks
      // their format, and a missing key gives null.
      get { return ResManager.GetString("ProductColor1"); }
    }

    public string ProductColor2
    {
      get { return ResManager.GetString("ProductColor2"); }
    }

    public string ProductDescription
    {
      get { return ResManager.GetString("ProductDescription"); }
    }

    public string ProductName
    {
      get { return ResManager.GetString("ProductName"); }
    }

    public string ProductNewsfeedRssUrl
    {
      get { return ResManager.GetString("ProductNewsfeedRssUrl"); }
    }

    public string NormalizedProductName
    {
      get { return ResManager.GetString("NormalizedProductName"); }
    }

    public ResourceManager ResManager
    {
      get { return SyvozaBrandProfileResources.ResourceManager; }
    }

    public BrandProfileRestrictions Restrictions
    {
      get
      {
        // All three flags are set explicitly and AllowCustomColors is false, so this brand does
        // not allow custom colours; each read builds a new object.
        return new BrandProfileRestrictions()
        {
          AllowCustomColors = false,
          StartAdminIntoUpdateMode = false,
          StartAdminIntoInstallMode = false
        };
      }
    }

    public string VendorContactMail
    {
      get { return ResManager.GetString("VendorContactMail"); }
    }

    public string VendorDescription
    {
      get { return ResManager.GetString("VendorDescription"); }
    }

    public string VendorName
    {
      get { return ResManager.GetString("VendorName"); }
    }

    public string VendorPhone
    {
      get { return ResManager.GetString("VendorPhone"); }
    }

    public string VendorSite
    {
      get { return ResManager.GetString("VendorSite"); }
    }

    public string VendorTicketMail
    {
      get { return ResManager.GetString("VendorTicketMail"); }
    }

    public string[] SupportedLanguages
    {
      get
      {
        // The string is re-read and re-split on every access, returning a new array each time:
        // "de, en,fr" becomes ["de","en","fr"], while a trailing comma leaves an empty last entry.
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
      // PrinterName is null when the resources define no such key.
      get { return ResManager.GetString("PrinterName"); }
    }
  }
}
