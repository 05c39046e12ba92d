/*
 * Base ServiceStack service for maintenance operations, which logs under its own logger name. It
 * works out the request culture in the same order as the other base service: the Language cookie,
 * then the first Accept-Language entry, then the current UI culture.
 */
using ServiceStack;
using log4net;
using System;
using cyravik.AdminContract.Operations;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using System.Globalization;
using cyravik.Services.Maintenance;


namespace cyravik.Services.Common
{
    public abstract class dvMaintenanceService : Service
    {

        protected ILog _log =  LogManager.GetLogger("cyravik.Server.Maintenance");

        public CultureInfo Culture
        {
            get
            {
                string lang;
                if (Request.Cookies.ContainsKey("Language"))
                    lang = Request.Cookies["Language"].Value;
                else
                {
                    // Any exception while reading the header falls back to the current UI culture.
                    try
                    {
                        var acceptedLanguage = Request.GetHeader("Accept-Language");
                        if (!string.IsNullOrEmpty(acceptedLanguage))
                            lang = Request.GetHeader("Accept-Language").Split(',')[0];
                        else
                            return CultureInfo.CurrentUICulture;
                    }
                    catch (Exception)
                    {
                        return CultureInfo.CurrentUICulture;
                    }
                    
                }
                // This constructor sits outside the try, so a culture name that is not recognised
                // still throws.
                return new CultureInfo(lang);
            }
        }
    }
}
