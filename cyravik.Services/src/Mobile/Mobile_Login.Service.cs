/*
 * Serves the mobile login page and the static files under the mobile folder. A non-empty path that
 * does not start with "index" is returned as a file from "mobile/", or answered with a Forbidden
 * or NotFound view. Any other request fills a Mobile_LoginResponse with branding colours, the
 * service URL prefix, a culture, localized text and registered-system lists read in one unit of
 * work. Non-admins get the lists through MakeSystemsListPublic. An empty filtered list ends in the
 * NoSystems view.
 */
using ServiceStack;
using System.Data;
using System;
using System.Net;
using System.Text.RegularExpressions;
using cyravik.Contract.Operations.Mobile;
using cyravik.Services.Common;
using NHibernate;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using cyravik.Data.Dal;
using cyravik.Contract.Dto;
using System.Web;
using cyravik.Services.Branding;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using cyravik.Services.UserManagement;
using cyravik.Services.Web;
using StringExtensions = ServiceStack.StringExtensions;

namespace cyravik.Services.Mobile
{
	[CanHaveAdminRights]
    [DefaultView("Mobile")]
	public class Mobile_LoginService : dvBaseService
	{
        private static Regex isMobileRegex = 
            new Regex(@"Mobile|iP(hone|od|ad)|Android|BlackBerry|IEMobile|Kindle|(hpw|web)OS|Fennec|Minimo|Opera M(obi|ini)|Blazer|Dolfin|Dolphin|Skyfire|Zune",
                RegexOptions.Compiled);

        private static bool IsWithinMobileFolder(string pathInfo)
        {
            // Splits on both slash kinds and rejects the path if any trimmed segment is exactly
            // "..". For example, "css/../web.config" gives false, while "css/app.css" gives true.
            return pathInfo.Split('/', '\\').All(segment => segment.Trim() != "..");
        }

        public object Get(Mobile_Login request)
        {
            var response = new Mobile_LoginResponse();         
            bool isAdmin = false;
            var isMobile = false;
            var isNative = false;

            // An empty path, or one starting with "index", skips file serving and renders the
            // login page below.
            if (string.IsNullOrEmpty(request.PathInfo) == false && !request.PathInfo.StartsWith("index"))
            {
                // The ".." check runs first, so a path that climbs out of the mobile folder never
                // reaches the file lookup.
                if (IsWithinMobileFolder(request.PathInfo) && VirtualFileSources.FileExists("mobile/" + request.PathInfo))
                {
                    return new HttpResult(VirtualFileSources.GetFile("mobile/" + request.PathInfo));
                }
                else if (request.PathInfo.StartsWith("cyravik"))
                {
                    // Paths under "cyravik" get the Forbidden view but still with status 200.
                    return new HttpResult(response) {View = "Forbidden", StatusCode = HttpStatusCode.OK};
                }
                return new HttpResult(response) { View = "NotFound", StatusCode = HttpStatusCode.NotFound };
            }
            
            response.Title = ServerBrandManager.GlobalProfile.ProductName;

            _log.Debug(Request.AbsoluteUri);

            // Takes six hex digits with an optional leading '#' and keeps only the digits, so
            // "#1a2b3c" becomes "1a2b3c". On a failed match Groups[1].Value is an empty string, so
            // the colour is set to empty rather than throwing.
            var regex = new Regex("^#?([0-9a-fA-f]{6})$");
            response.Color1 = regex.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            response.Color2 = regex.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
            // With an HttpsAliasName of "app", this gives "/app/services".
            response.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";

            string lang;
            // The Language cookie takes precedence. Without it, the first Accept-Language entry is
            // used, so "de-DE,en;q=0.8" gives "de-DE". Any exception, such as a missing header,
            // falls back to "en".
            try
            {
                if (Request.Cookies.ContainsKey("Language"))
                    lang = Request.Cookies["Language"].Value;
                else
                    lang = Request.Headers["Accept-Language"].Split(new[] { ',' })[0];
            }
            catch (Exception) { lang = "en"; }
            
            CultureInfo tmplang;
            try
            {
                tmplang = new CultureInfo(lang);
            }
            catch (CultureNotFoundException) { tmplang = new CultureInfo("en"); }
            // Only Swiss German keeps its full culture name. Every other culture is reduced to two
            // letters, so "de-DE" becomes "de".
            if (StringExtensions.EqualsIgnoreCase(tmplang.Name, "de-CH"))
                response.Culture = "de-CH";
            else
                response.Culture = tmplang.TwoLetterISOLanguageName;

            // The global-admin flag stays false unless an earlier stage of the request pipeline
            // stored it in Request.Items.
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }
            if (!string.IsNullOrEmpty(Request.UserAgent))
            {
                isMobile = isMobileRegex.IsMatch(Request.UserAgent);
                if (!isMobile)
                {
                    UriBuilder uri = new UriBuilder(Request.AbsoluteUri);
                    isMobile = uri.Query.ToLower().Contains("native=true");
                    isNative = true;
                }
            }
            // A custom-agent header starting with "dv-app" marks the client as both native and
            // mobile, whatever the User-Agent says.
            var cusAgent = Request.GetHeader("custom-agent");
            if (!string.IsNullOrEmpty(cusAgent) && cusAgent.StartsWith("dv-app"))
            {
                isNative = true;
                isMobile = true;
            }

            IList<Registeredsystems> systems = null;
            IList<Registeredsystems> allSystems = null;
            // Reads two lists in the same unit of work: all systems without a filter, and the
            // systems narrowed by the request's FilterByRegisteredSystem.
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                var businessRegisteredSystemsManagement = new BusinessRegisteredSystemsManagement(_session);
                allSystems = businessRegisteredSystemsManagement.GetRegisteredSystems(isAdmin, null);
                response.AllSystemsList = StaticObjects.AutoMapperInstance.Map<IList<Registeredsystems>, IList<dtoRegisteredsystems>>(allSystems);

                if (!isAdmin)
                {
                    response.AllSystemsList = clsHelper.MakeSystemsListPublic(response.AllSystemsList);
                }
                
                systems  = businessRegisteredSystemsManagement.GetRegisteredSystems(
                					isAdmin, request?.FilterByRegisteredSystem);
                // If the lookup returns null, SystemsList stays unset, and the NoSystems branch
                // below handles the request.
                if (systems != null)
                {
                    response.SystemsList = StaticObjects.AutoMapperInstance.Map<IList<Registeredsystems>, IList<dtoRegisteredsystems>>(systems);
                    if (!isAdmin)
                    {
                        response.SystemsList = clsHelper.MakeSystemsListPublic(response.SystemsList);
                    }
                }
            });

            if (!string.IsNullOrWhiteSpace(request?.ObjectId))
            {
                int tmp = 0;
                // A purely numeric ObjectId is passed through unchanged. Non-numeric ids other
                // than "external-…" are ignored.
                if (int.TryParse(request.ObjectId, out tmp))
                {
                    response.ObjectId = request.ObjectId;
                }
                else
                {
                    if (request.ObjectId.StartsWith("external-", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Only the part between the first and second dash is kept, so
                        // "external-abc-def" gives "abc".
                        var splitted = request.ObjectId.Split('-')[1];
                        response.ExternalDownload = splitted;
                    }
                }
            }

            response.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (response.SystemsList == null || response.SystemsList.Count == 0)
            {
                // Resource lookups share WebResourcesService's lock and use the resolved culture
                // to pick the localized text.
                lock (WebResourcesService._lockObject)
                {
                    response.MessageHeader = Resources.Web.ResourceManager.GetString("viewpage.nosystems.header", tmplang);
                    response.MessageText = Resources.Web.ResourceManager.GetString("viewpage.nosystems.text", tmplang);
                }
                return new HttpResult(response) { View = "NoSystems", StatusCode = HttpStatusCode.NotFound };
            }

            lock (WebResourcesService._lockObject)
            {
                response.MessageHeader = Resources.Web.ResourceManager.GetString("viewpage.login.header", tmplang);
            }

            // Any path containing "/debug" renders the debugmobile view with the same response
            // data and the default status.
            if (Request.PathInfo.Contains("/debug"))
            {
                return new HttpResult(response) {View = "debugmobile"};
            }

            return response;			
		}
    }
}
