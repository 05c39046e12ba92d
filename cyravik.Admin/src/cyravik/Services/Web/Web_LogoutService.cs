/*
 * Returns the data for the logout page: a URL prefix, the product title, two theme colours and a
 * localised header and text. GET is answered the same way as POST.
 */
using cyravik.Admin;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Resources;
using cyravik.AdminContract.Operations.Web;
using ServiceStack;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace cyravik.Services.Web
{
    [DefaultView("Logout")]
    public class Web_LogoutService : dvAdminBaseService
    {
        public object Get(Web_Logout request)
        {
            return Post(request);
        }

        public object Post(Web_Logout request)
        {
            Web_LogoutResponse res = new Web_LogoutResponse();

            res.UrlPrefix = "/" + Program.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";

            // Group 1 holds the six characters after an optional '#'. For example, #1A2B3C gives
            // 1A2B3C, and a value that does not match gives an empty string.
            Regex reColor = new Regex("^#?([0-9a-fA-f]{6})$");

            res.Title = AdminBrandManager.GlobalProfile.ProductName;

            res.Color1 = reColor.Match(Program.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            res.Color2 = reColor.Match(Program.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
            
            string preferredLanguage = null;
            // A Language cookie wins over the header. From Accept-Language only the first
            // comma-separated entry is used; for example, de-DE,de;q=0.9 gives de-DE.
            if (Request.Cookies.ContainsKey("Language"))
            {
                preferredLanguage = Request.Cookies["Language"].Value;
            }
            else
            {
                if (Request.Headers != null && Request.Headers["Accept-Language"] != null)
                {
                    preferredLanguage = (Request.Headers["Accept-Language"].Split(new[] { ',' }))[0];
                }
            }

            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;

            if (!(string.IsNullOrEmpty(preferredLanguage)))
            {
                // An unknown culture name throws, and the current culture is kept.
                try
                {
                    culture = new System.Globalization.CultureInfo(preferredLanguage);
                }
                catch (Exception)
                {
                    _log.WarnFormat("Wrong language code in request. Continuing with {0}", culture.DisplayName);
                }
            }

            // Both strings are looked up in the chosen culture, with the resource manager's usual
            // fallback to parent cultures.
            res.MessageHeader = cyravik.Admin.Resources.Web.ResourceManager.GetString("viewpage.logout.header", culture);
            res.MessageText = cyravik.Admin.Resources.Web.ResourceManager.GetString("viewpage.logout.text", culture);

            return res;
        }
    }
}
