/*
 * Abstract base for services that need a user session. It reads the session and the validated
 * request context from the request's item store and builds a business context from them.
 */
using System.Collections.Generic;
using cyravik.Data.Dal;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Common
{
    [NeedsDvSession]
    public abstract class dvBaseSessionSecuredService : dvBaseService
    {
        protected Usersessions ActiveUserSession
        {
            get { return (Usersessions)Request.Items["ITEM_USERSESSION"]; }
        }

        protected dvValidatedRequestContext ValidatedRequestContext
        {
            get
            {
                // The request context is optional and comes back null when its key is absent,
                // while the user session is read without a check.
                if (((Dictionary<string, object>)Request.Items).ContainsKey("ITEM_REQUESTCONTEXT"))
                {
                    return (dvValidatedRequestContext)Request.Items["ITEM_REQUESTCONTEXT"];
                }
                else
                {
                    return null;
                }
            }
        }

        internal BusinessContext BusinessContext
        {
            get
            {
                return new BusinessContext(UnitOfWork.CurrentSession, ActiveUserSession, ValidatedRequestContext, this);
            }
        }
    }
}
