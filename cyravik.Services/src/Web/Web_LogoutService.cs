/*
 * Builds the logout page model from several parts: the product title, the brand colors, a link
 * back to the login page of the requested system, that system's details and localized logout
 * messages. GET and POST share the same logic. Non-admin callers get the system record with its
 * administrative, remote and storage fields cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Contract = cyravik.Contract.Operations;
using Common = cyravik.Services.Common;
using cyravik.Services.Common;
using System.Data;
using ServiceStack;
using cyravik.Services.Branding;
using cyravik.Services.Helper;
using cyravik.Services.Resources;
using log4net.Config;

namespace cyravik.Services.Web
{
    [RequestFilters.CanHaveAdminRights]
    [DefaultView("Logout")]
    public class Web_LogoutService : Common.dvBaseService
    { 
        public object Get(Contract.Operations.Web.Web_Logout request)
        {
            return Post(request);
        }

        public object Post(Contract.Operations.Web.Web_Logout request)
        {
            var response = new Contract.Operations.Web.Web_LogoutResponse();
            response.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";
            // The login link reuses the system filter, so alias "dv" and system "sys1" give
            // /dv/services/web/sys1.
            response.LoginUrl = response.UrlPrefix + "/web/" + request.FilterByRegisteredSystem;

            var isAdmin = false;
            // The admin flag comes from the request items and defaults to false when absent.
            if (Request.Items.ContainsKey("ITEM_ISGLOBALADMIN"))
            {
                isAdmin = (bool)Request.Items["ITEM_ISGLOBALADMIN"];
            }

            response.Title = ServerBrandManager.GlobalProfile.ProductName;

            // Keeps the six hex digits of a color, with or without a leading '#', or gives an
            // empty string when the setting does not match.
            var r = new System.Text.RegularExpressions.Regex("^#?([0-9a-fA-f]{6})$");
            response.Color1 = r.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            response.Color2 = r.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;

            string lng;
            if (Request.Cookies.ContainsKey("Language"))
            {
                lng = Request.Cookies["Language"].Value;
            }
            else
            {
                // Without a Language cookie, the first Accept-Language entry is used. A missing
                // header yields an empty name, which creates the invariant culture rather than
                // throwing.
                lng = (Request.Headers["Accept-Language"] ?? "").Split(new char[] { ',' })[0];
            }
            System.Globalization.CultureInfo culture;
            // An unknown culture name such as "*" falls back to English.
            try { culture = new System.Globalization.CultureInfo(lng); }
            catch (System.Globalization.CultureNotFoundException) { culture = new System.Globalization.CultureInfo("en"); }

            IList<cyravik.Data.Dal.Registeredsystems> list = null;          
            UnitOfWorkHelpers.Run(UnitOfWork, (NHibernate.ISession _session) =>
            {
                var ib = new cyravik.Services.UserManagement.BusinessRegisteredSystemsManagement(_session);
                // Only the first mapped system becomes the page's system.
                list = ib.GetRegisteredSystems(isAdmin, request.FilterByRegisteredSystem);
                if(list != null)
                {
                    response.System = StaticObjects.AutoMapperInstance.Map <IList<cyravik.Data.Dal.Registeredsystems>, IList<cyravik.Contract.Dto.dtoRegisteredsystems>>(list)[0];
                    // Non-admins see the system without its admin group, remote host, port and
                    // flag, file store, import store and import group.
                    if(!isAdmin)
                    {
                        response.System.Admingroup = 0;
                        response.System.Remotehost = null;
                        response.System.Remoteport = 0;
                        response.System.IsRemote = 0;
                        response.System.Filestoreaddress = null;
                        response.System.Importstoreaddress = null;
                        response.System.Importgroup = 0;
                    }
                }

            }, IsolationLevel.ReadUncommitted);

            // Resource lookups are serialized on the lock shared with WebResourcesService.
            lock (WebResourcesService._lockObject)
            {
                response.MessageHeader = Resources.Web.ResourceManager.GetString("viewpage.logout.header", culture);
                response.MessageText = Resources.Web.ResourceManager.GetString("viewpage.logout.text", culture);
            }

            return response;
        }
    }
}
