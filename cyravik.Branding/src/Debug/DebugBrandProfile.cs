/*
 * Debug brand profile that reads every string, including the name, colours and vendor contacts,
 * from DebugBrandProfileResources on each access. All of these values can therefore change with
 * the resources and the current UI culture without code changes. Each getter is a single
 * ResManager.GetString call, which returns null for a key the resources lack.
 */
using System;
using System.Resources;

namespace cyravik.Branding.Debug
{
	public class DebugBrandProfile : IBrandProfile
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
			// The fully qualified global:: name pins the generated resource class in this
			// namespace, so a same-named type elsewhere cannot be picked up instead.
			get { return global::cyravik.Branding.Debug.DebugBrandProfileResources.ResourceManager; }		
		}

    /// <summary>
    /// Only two flags are set here, so StartAdminIntoUpdateMode keeps whatever value
    /// BrandProfileRestrictions gives it by default. A new object is returned on each read.
    /// </summary>
    public BrandProfileRestrictions Restrictions
    {
      get
      {
        return new BrandProfileRestrictions()
        {
          AllowCustomColors = true,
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
        // Spaces are removed and the rest is split on commas, so "en ,fr" yields ["en","fr"]; an
        // empty or missing resource gives null rather than an empty array.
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
