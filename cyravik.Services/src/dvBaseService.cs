/*
 * Abstract base for the request services, marked with filter attributes for database access and
 * for request and response plugins. It links its unit of work back to itself and works out the
 * request culture from a cookie or a header. It also builds a business context, which is anonymous
 * here and tied to the user session in the secured subclass.
 */
using System.Globalization;
using cyravik.Contract.Exceptions;
using cyravik.Services.RequestFilters;
using ServiceStack;
using ServiceStack.Caching;
using System.Linq;

namespace cyravik.Services.Common
{
    [NeedsDvDatabase]
    [HasRequestPlugin]
    [HasResponsePlugin]
    public abstract class dvBaseService : Service, IBusinessContextHolder
    {
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        private IUnitOfWork _unitOfWork;

        public IUnitOfWork UnitOfWork
        {
            get { return _unitOfWork; }
            set
            {
                // Setting the unit of work makes this service its business context holder, so the
                // assigned value must not be null.
                _unitOfWork = value;
                _unitOfWork.BusinessContextHolder = this;
            }
        }

        public ICacheClient CacheClient { get; set; }

        public BusinessContext BusinessContext
        {
            get
            {
                // The subclass hides this property with its own. The cast makes a secured service
                // return its session-based context even when called through this type.
                if (this is dvBaseSessionSecuredService)
                {
                    return ((dvBaseSessionSecuredService) this).BusinessContext;
                }

                return new BusinessContext(UnitOfWork.CurrentSession,
                    new Data.Dal.Usersessions()
                    {
                        UiCulture = Culture.ToString(),
                        Userloginname = "anonymous"
                    }, null, this);
            }
        }

        public CultureInfo Culture
        {
            get
            {
                string lang = null;
                if (Request.Cookies.ContainsKey("Language"))
                {
                    lang = Request.Cookies["Language"].Value;
                }
                else
                {
                    // A Language cookie takes priority over the header. The header lookup ignores
                    // case, and only the first comma-separated entry is used, so fr-CA,fr;q=0.9
                    // yields fr-CA.
                    if (Request.Headers.HasKeys() && Request.Headers.AllKeys.ToList().Exists(h=>h.EqualsIgnoreCase("Accept-Language")))
                    {
                        try
                        {
                            lang = Request.GetHeader("Accept-Language").Split(',')[0];
                        }
                        catch
                        {
                            //If exception occures just keep lang empty
                            //it will be set to default in the next step
                        }
                    }
                    
                }

                if (string.IsNullOrEmpty(lang))
                {
                    lang = "en-US";
                }

                CultureInfo culture = new CultureInfo(lang);
                return culture;
            }

        }

        internal BusinessConnector BusinessConnector
        {
            get { return UnitOfWork.CurrentBusinessConnector; }
        }
    }
}
