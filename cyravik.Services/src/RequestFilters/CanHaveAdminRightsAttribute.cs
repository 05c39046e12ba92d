/*
 * Resolves the caller's user session before the service runs and stores it, with admin flags, in
 * the request items for later filters. The session GUID comes from the DTO or, when that is empty,
 * from the Sessionguid cookie. A session pre-registered for plugin API operations in a shared
 * dictionary is used first; otherwise BusinessSessionManagement refreshes it inside a unit of
 * work. Later filters read ITEM_USERSESSION, ITEM_ISLOCALADMIN and ITEM_ISGLOBALADMIN.
 */
using System;
using ServiceStack.Web;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.UserManagement;

namespace cyravik.Services.RequestFilters
{
    internal class CanHaveAdminRightsAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        public IUnitOfWork UnitOfWork { get; set; }

        public IRequestFilterBase Copy()
        {
            return (IRequestFilterBase)this.MemberwiseClone();
        }

        public int Priority => 1;

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            IRequiresDvSession requiresSessionObject = requestDto as IRequiresDvSession;
            Usersessions activeSession = null;
            //try to load session from cookies (UVIEW)
            if (requiresSessionObject == null || requiresSessionObject.SessionGuid == Guid.Empty)
            {
                if (req.Cookies.ContainsKey("Sessionguid"))
                {
                    var sessionguidString = req.Cookies["Sessionguid"].Value;
                    Guid sessionguidParsed = Guid.Empty;
                    // The cookie is only used when the DTO can hold the GUID, and an unparsable
                    // value leaves SessionGuid empty.
                    if (requiresSessionObject != null && Guid.TryParse(sessionguidString, out sessionguidParsed)) requiresSessionObject.SessionGuid = sessionguidParsed;
                }
            }
            // TryRemove consumes the entry, so a plugin API session is handed over once; a later
            // request with the same GUID falls back to RefreshSession.
            bool isPluginApiOperation = requiresSessionObject != null && NeedsDvSessionAttribute.PluginApiUsersessionsDict.TryRemove(requiresSessionObject.SessionGuid, out activeSession);

            // isPluginApiOperation can only be true when the DTO carries a session, so this block
            // runs exactly when requiresSessionObject is non-null.
            if (requiresSessionObject != null | isPluginApiOperation)
            {
                UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                {
                    //Get Usersession for this Request, need this because of the Attribute executes before the first request processor
                    //This is a duplicate of UserSessionRequestFilter(), but because of the execution order I need the workaround this way
                    var usmgmt = new BusinessSessionManagement(_session);
                    try
                    {
                        if (activeSession == null && isPluginApiOperation == false)
                        {
                            activeSession = usmgmt.RefreshSession(requiresSessionObject.SessionGuid);
                        }                        
                        if (activeSession != null)
                        {
                            req.Items["ITEM_USERSESSION"] = activeSession;
                            // IsAdmin above zero marks a local admin, and one in system 1 is also
                            // a global admin. The flags are only ever set to true and never
                            // written as false.
                            if (activeSession.IsAdmin > 0)
                            {
                                req.Items["ITEM_ISLOCALADMIN"] = true;
                                if (activeSession.Systemreference == 1) req.Items["ITEM_ISGLOBALADMIN"] = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
