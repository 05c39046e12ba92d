/*
 * Builds the login page model from several sources: the branding title and colors, the culture,
 * the registered systems, whether a stored reactivation token can resume a session, and deep-link
 * ids passed through from the request. Systems are loaded in one unit of work, and reactivation
 * may open a second. When no systems are visible, the NoSystems view is returned with status 404.
 * Mobile clients are redirected to the mobile web client, and for other clients a path containing
 * /debug selects the debug view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Contract = cyravik.Contract.Operations;
using Common = cyravik.Services.Common;
using cyravik.Services.Common;
using System.Data;
using ServiceStack;
using cyravik.Services.Branding;
using cyravik.Services.Resources;
using cyravik.Services.Helper;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using System.Net;

namespace cyravik.Services.Web
{
    [RequestFilters.CanHaveAdminRights]
    [DefaultView("Login")]
    public class Web_LoginService : Common.dvBaseService
    {
        /// <summary>
        /// Matches common mobile user-agent fragments anywhere in the string. It is compiled once
        /// and shared by all requests.
        /// </summary>
        static Regex isMobileRegex = new Regex(@"Mobile|iP(hone|od|ad)|Android|BlackBerry|IEMobile|Kindle|(hpw|web)OS|Fennec|Minimo|Opera M(obi|ini)|Blazer|Dolfin|Dolphin|Skyfire|Zune", RegexOptions.Compiled);

        public object Get(Contract.Operations.Web.Web_Login request)
        {
            var response = new Contract.Operations.Web.Web_LoginResponse();

            bool isAdmin = false;
            bool _isMobile = false;

            response.Title = ServerBrandManager.GlobalProfile.ProductName;

            // Accepts six hex digits with an optional leading '#' and keeps only the digits, so
            // "#1A2B3C" becomes "1A2B3C". A setting that does not match gives an empty string.
            var r = new Regex("^#?([0-9a-fA-f]{6})$");
            response.Color1 = r.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            response.Color2 = r.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
            response.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";

            string lng;
            CultureInfo culture;
            // The Language cookie takes precedence over the first Accept-Language entry. Any
            // failure, such as a missing header or an unknown culture name, falls back to English.
            try
            {
                if (Request.Cookies.ContainsKey("Language"))
                {
                    lng = Request.Cookies["Language"].Value;
                }
                else
                {
                    lng = Request.Headers["Accept-Language"].Split(new char[] { ',' })[0];
                }
                culture = new CultureInfo(lng);
            }
            catch (Exception)
            {
                lng = "en";
                culture = new CultureInfo(lng);
            }
            // Swiss German keeps its full name. Every other culture is reduced to its two-letter
            // language, so "fr-CA" becomes "fr".
            if (culture.Name.EqualsIgnoreCase("de-CH"))
            {
                response.Culture = "de-CH";                
            }
            else
            {
                response.Culture = culture.TwoLetterISOLanguageName;
            }
            

            // The global-admin flag is read from the request items when present. Otherwise the
            // caller counts as non-admin, and the system lists below are passed through
            // MakeSystemsListPublic.
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }

            if (!string.IsNullOrEmpty(Request.UserAgent))
            {
                // A non-mobile user agent still counts as mobile when the lowercased query
                // contains native=true. This check runs only when a user agent is present.
                _isMobile = isMobileRegex.IsMatch(Request.UserAgent);
                if (!_isMobile)
                {
                    var t = new UriBuilder(Request.AbsoluteUri);
                    _isMobile = t.Query.ToLower().Contains("native=true");
                }
            }

            // A custom-agent header starting with dv-app marks the request as mobile, whatever the
            // user agent says.
            string agent = Request.GetHeader("custom-agent");
            if (!string.IsNullOrEmpty(agent) && agent.StartsWith("dv-app"))
            {
                _isMobile = true;
            }

            IList<cyravik.Data.Dal.Registeredsystems> systems=null;
            IList<cyravik.Data.Dal.Registeredsystems> allSystems=null;
            UnitOfWorkHelpers.Run(UnitOfWork, (NHibernate.ISession _session)=>
            {
                var sysMgmt = new cyravik.Services.UserManagement.BusinessRegisteredSystemsManagement(_session);
                // All systems are loaded without the request's filter. The second query below
                // applies FilterByRegisteredSystem and decides which systems the page offers.
                allSystems = sysMgmt.GetRegisteredSystems(isAdmin, null);
                response.AllSystemsList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Registeredsystems>, IList<cyravik.Contract.Dto.dtoRegisteredsystems>>(allSystems);
                if (!isAdmin)
                {
                    response.AllSystemsList = clsHelper.MakeSystemsListPublic(response.AllSystemsList);
                }

                systems = sysMgmt.GetRegisteredSystems(isAdmin, request?.FilterByRegisteredSystem);
                // SystemsList stays null when the filtered query returns null, which later leads
                // to the NoSystems view.
                if (systems != null)
                {
                    response.SystemsList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Registeredsystems>, IList<cyravik.Contract.Dto.dtoRegisteredsystems>>(systems);
                    if (!isAdmin)
                    {
                        response.SystemsList = clsHelper.MakeSystemsListPublic(response.SystemsList);
                    }
                }
            }, IsolationLevel.ReadUncommitted);

            try
            {
                var rootToken = (string)null;
                // _rt holds the root token. A system is eligible when its own
                // _rt-<Systemreferenceid> cookie carries the same value, and the first such system
                // in list order wins.
                if (Request.Cookies.ContainsKey("_rt"))
                {
                    rootToken = Request.Cookies["_rt"].Value;
                }

                if (!string.IsNullOrEmpty(rootToken) && systems != null)
                {
                    // find matching system
                    foreach (var sys in systems)
                    {
                        var cookieName = "_rt-" + sys.Systemreferenceid.ToString();
                        if (Request.Cookies.ContainsKey(cookieName) && Request.Cookies[cookieName].Value == rootToken)
                        {
                            response.ReactivationPossibleForSystem = sys.Systemreferenceid;
                            break;
                        }
                    }
                }

                // This fallback applies when no system matched and a filter narrowed the list to
                // exactly one system. That system's own token cookie is then used even without a
                // matching _rt cookie.
                if (!response.ReactivationPossibleForSystem.HasValue && !string.IsNullOrEmpty(request?.FilterByRegisteredSystem) && systems != null && systems.Count == 1)
                {
                    // reactivate for user partition if url alias is matching avoiding wrong system auto login
                    var sys = systems[0];
                    var cookieName = "_rt-" + sys.Systemreferenceid.ToString();
                    if (Request.Cookies.ContainsKey(cookieName))
                    {
                        var perSystemToken = Request.Cookies[cookieName].Value;
                        if(!string.IsNullOrEmpty(perSystemToken))
                        {
                            DateTime? expires = null;
                            // The expiry of the reactivatable session is looked up so the cookies
                            // can be rewritten with it. When no such session exists, expires stays
                            // null and the cookies are still set.
                            UnitOfWorkHelpers.Run(UnitOfWork, (NHibernate.ISession _session) => {
                                var session = new UserManagement.BusinessSessionManagement(_session);
                                var reactivatableSession = session.GetReactivatableSession(perSystemToken);
                                if(reactivatableSession != null)
                                {
                                    expires = reactivatableSession.Expires;
                                }
                            }, IsolationLevel.ReadUncommitted);

                            ReactivationCookieHelper.SetReactivationCookies(Response, sys.Systemreferenceid, perSystemToken, expires);
                          response.ReactivationPossibleForSystem  = sys.Systemreferenceid;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Errors in cookie handling are logged at debug level only, so the page still
                // renders, just without reactivation.
                _log.Debug("Error while checking reactivation cookies", ex);
            }

           
            // Numeric ids are passed through unchanged. A non-numeric ObjectId starting with
            // "external-" in any case yields its second hyphen-separated part as the download key,
            // so "external-abc" gives "abc". Any other value is dropped.
            if(!string.IsNullOrWhiteSpace(request?.ObjectId))
            {
                int i = 0;
                if(int.TryParse(request.ObjectId, out i))
                {
                    response.ObjectId = request.ObjectId;
                }
                else
                {
                    if (request.ObjectId.StartsWith("external-", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        var downloadKeyString = request.ObjectId.Split(new char[] { '-' })[1];
                        response.ExternalDownload = downloadKeyString;
                    }
                }
            }
            if(!string.IsNullOrWhiteSpace(request?.TaskId))
            {
                int i = 0;
                if (int.TryParse(request.TaskId, out i))
                {
                    response.TaskId = request.TaskId;
                }
            }
            if (!string.IsNullOrWhiteSpace(request?.WorkflowId))
            {
                int i = 0;
                if (int.TryParse(request.WorkflowId, out i))
                {
                    response.WorkflowId = request.WorkflowId;
                }
            }
            // The version comes from the executing assembly's metadata.
            response.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            if (response.SystemsList == null || response.SystemsList.Count==0)
            {
                // Resource lookups are serialized on the lock object shared with
                // WebResourcesService.
                lock (WebResourcesService._lockObject)
                {
                    response.MessageHeader = Resources.Web.ResourceManager.GetString("viewpage.nosystems.header", culture);
                    response.MessageText = Resources.Web.ResourceManager.GetString("viewpage.nosystems.text", culture);
                }

                // With no system to log in to, the NoSystems view is returned with status 404 and
                // messages in the detected culture.
                return new HttpResult(response) { View = "NoSystems",  StatusCode = HttpStatusCode.NotFound }; ;
            }

            lock (WebResourcesService._lockObject)
            {
                response.MessageHeader = Resources.Web.ResourceManager.GetString("viewpage.login.header", culture);
            }
 
            // A path containing /debug selects the debug view for non-mobile clients.
            if (Request.PathInfo.Contains("/debug"))
            {
                if(_isMobile)
                {
                    // The path is cut at /debug and the mobile client's index page is appended,
                    // keeping the query string. Host, scheme and port are set from proxy headers,
                    // but only the path and query go into the relative redirect.
                    var u = new UriBuilder(Request.AbsoluteUri);
                    var i = u.Path.IndexOf("/debug");

                    u.Path = u.Path.Substring(0, i) + "/webclient/cyravikMobile/index.html";
                    u.Host = Request.Headers["X-Real-HOST"];
                    u.Scheme = Request.Headers["X-Forwarded-Proto"];
                    u.Port = Convert.ToInt32(Request.Headers["X-Real-PORT"]);
                    return HttpResult.Redirect(u.Path + u.Query, HttpStatusCode.Found);
                }
                return new HttpResult(response) { View = "debug" };
            }
            else
            {
                if (_isMobile)
                {
                    var u = new UriBuilder(Request.AbsoluteUri);
                    // This redirect does the same for the normal login path, cutting at the first
                    // /web. For example, /alias/services/web/sys?x=1 becomes
                    // /alias/services/webclient/cyravikMobile/index.html?x=1.
                    var i = u.Path.IndexOf("/web");

                    u.Path = u.Path.Substring(0, i) + "/webclient/cyravikMobile/index.html";
                    u.Host = Request.Headers["X-Real-HOST"];
                    u.Scheme = Request.Headers["X-Forwarded-Proto"];
                    u.Port = Convert.ToInt32(Request.Headers["X-Real-PORT"]);
                    return HttpResult.Redirect(u.Path + u.Query, HttpStatusCode.Found);
                }
                else
                {
                    // Desktop clients get the model itself, which is rendered with the Login
                    // default view.
                    return response;
                }
            }
        }
    }
}
