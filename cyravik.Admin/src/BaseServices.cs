/*
 * Provides base classes for ServiceStack services in the admin application. The base class works
 * out a culture for each request from a cookie or a header. The secured subclass carries a
 * session-filter attribute and reads the admin user session from the request items. The session is
 * looked up under the ITEM_USERSESSION key.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using log4net;
using ServiceStack;
using ServiceStack.Auth;
using System;
using System.Globalization;
using System.Linq;



namespace cyravik.Admin.Common
{
    public abstract class dvAdminBaseService : Service
    {
        protected ILog _log = LogManager.GetLogger("cyravik.Admin");

        public AuthFeature AuthFeature { get; set; }
        /// <summary>
        /// The "Language" cookie wins over the header. From Accept-Language only the text before
        /// the first comma is used, so "de-CH,en;q=0.8" gives "de-CH".
        /// </summary>
        public CultureInfo Culture {
            get {
                string lang = null;
                // Get Language from Cookie or Accept-Language header
                if (Request.Cookies.ContainsKey("Language")) lang = Request.Cookies["Language"].Value;
                else
                {
                    if (Request.Headers != null && Request.Headers["Accept-Language"] != null)
                        lang = Request.Headers["Accept-Language"].Split(',')[0];
                }

                var curCulture = CultureInfo.CurrentCulture;
                if (!string.IsNullOrEmpty(lang))
                {
                    // If the code is not valid, the CultureInfo constructor throws. The warning is
                    // logged and the current culture is kept.
                    try
                    {
                        curCulture = new CultureInfo(lang);
                    }
                    catch (Exception)
                    {
                        _log.WarnFormat("Wrong language code in request. Continuing with {0}", curCulture.DisplayName);

                    }
                }
                return curCulture;
            }
        }

    }


    [RequestFilters.NeedsAdminSession()]
    public abstract class dvAdminBaseSessionSecuredService : dvAdminBaseService
    {
        /// <summary>
        /// Whatever was stored under ITEM_USERSESSION before the service ran must be an
        /// AdminUserSession, or this cast fails.
        /// </summary>
        protected AdminUserSession ActiveUserSession { get { return (AdminUserSession)Request.Items[ConstValues.ITEM_USERSESSION]; } }
        public IServerEvents ServerEvents { get; set; }
    }

}
