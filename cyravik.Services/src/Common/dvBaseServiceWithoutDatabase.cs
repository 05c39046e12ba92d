/*
 * Base ServiceStack service that gives subclasses a shared logger, an injected unit of work and
 * cache client, and the culture of the current request. The culture is worked out again from the
 * request on every access and is not stored.
 */
using System.Web;

using cyravik.Contract.Operations;

using ServiceStack;
using log4net;
using System;
using cyravik.AdminContract.Operations;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using System.Globalization;
using ServiceStack.Caching;
using cyravik.Services.Maintenance;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Common
{
    [HasRequestPlugin]
    [HasResponsePlugin]
    public abstract class dvBaseServiceWithoutDatabase : Service
    {

        protected ILog _log =  LogManager.GetLogger("cyravik.Server");

        

        public IUnitOfWork UnitOfWork { get; set; }

        public ICacheClient CacheClient { get; set; }

        public CultureInfo Culture
        {
            get
            {
                // A Language cookie wins. Otherwise the first comma-separated Accept-Language
                // entry is used, so "fr-CA,fr;q=0.8" gives "fr-CA".
                string lang;
                if (Request.Cookies.ContainsKey("Language"))
                    lang = Request.Cookies["Language"].Value;
                else
                {
                    var acceptedLanguage = Request.GetHeader("Accept-Language");
                    if (string.IsNullOrEmpty(acceptedLanguage))
                        return CultureInfo.CurrentUICulture;
                    lang = acceptedLanguage.Split(',')[0];
                }
                // A culture name from the cookie or header that is not recognised makes this
                // constructor throw.
                return new CultureInfo(lang);
            }
        }
    }
}
