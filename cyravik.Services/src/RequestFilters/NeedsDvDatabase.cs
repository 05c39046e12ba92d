/*
 * Blocks requests while the server runs in maintenance mode, unless the stored user session
 * belongs to the login MAINTENANCE, compared case-insensitively. A blocked request gets a 503
 * thrown as an HttpError carrying a Web_ErrorResponse with branding colors and a URL prefix.
 * Outside maintenance mode the filter lets every request through.
 */
using System;
using ServiceStack;
using cyravik.Data.Dal;
using ServiceStack.Web;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Common;
using cyravik.Services.UserManagement;
using System.Text.RegularExpressions;

namespace cyravik.Services.RequestFilters
{
    internal class NeedsDvDatabase : Attribute, IHasRequestFilter
    {
        public IUnitOfWork UnitOfWork { get; set; }
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server.API");
        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public int Priority
        {
            get
            {
                // Zero is the lowest priority among these filters, so this check runs before the
                // priority-1 session filters. The session item is only present here if something
                // earlier stored it.
                return 0;
            }
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            bool allow = StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode == false;

            if (allow == false)
            {
                Usersessions session = null;
                if (req.Items.ContainsKey("ITEM_USERSESSION"))
                {
                    session = req.Items["ITEM_USERSESSION"] as Usersessions;                    
                    allow = session.Userloginname.Equals("MAINTENANCE", StringComparison.CurrentCultureIgnoreCase);
                }
            }

            if (allow == false)
            {
                res.StatusCode = 503;
                res.StatusDescription = "Database is in maintenance mode";
                // Group 1 keeps the six hex digits without the leading '#': "#1A2B3C" yields
                // "1A2B3C", and a value that does not match yields an empty string.
                var colorRegex = new Regex("^#?([0-9a-fA-f]{6})$");
                var errorResponse = new Contract.Operations.Web.Web_ErrorResponse();
                errorResponse.Color1 = colorRegex.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
                errorResponse.Color2 = colorRegex.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
                errorResponse.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";
                errorResponse.ResponseStatus = new ResponseStatus("Service Unavailable");
                // Throwing stops the pipeline, and ServiceStack serializes the error DTO with
                // status 503.
                throw new HttpError(errorResponse, 503, "Service Unavailable", res.StatusDescription, null);
            }
        }

        /// <summary>
        /// Mobile paths ("/m" or starting with "/m/") are redirected with a 302 to the mobile login
        /// page, except "/m/login..." itself, which gets no status change. All other paths receive
        /// a 401 with the message, and the response is ended in every branch.
        /// </summary>
        private void SetNotLoggedInResponse(IResponse res, string errorMessage)
        {
            // Check if we have a "mobile" path. 
            // then we redirect to the mobile login page.
            bool asMobileRequest = res.Request.PathInfo.StartsWith("/m/", StringComparison.CurrentCultureIgnoreCase) || res.Request.PathInfo.Equals("/m", StringComparison.CurrentCultureIgnoreCase);

            if (asMobileRequest == true)
            {
                // Mobile request. Redirect.
                if (res.Request.PathInfo.StartsWith("/m/login", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Dont redirect! Its the login page itself. 
                }
                else
                {
                    // Redirect to mobile login page.
                    res.AddHeader("Location", res.Request.GetDvBasePath("~/m/login"));
                    res.StatusCode = 302;
                }
            }
            else
            {
                // Normal rights error. Notifiy.
                res.StatusCode = 401;
                res.StatusDescription = errorMessage;
            }

            res.End();
        }
    }
}
