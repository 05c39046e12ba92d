/*
 * Guards admin operations by requiring a valid user session before the operation runs. The session
 * GUID is taken from the request DTO, or from the "Sessionguid" cookie when the DTO carries none.
 * It is then refreshed through BusinessUserManagement. A live session is stored in req.Items under
 * "ITEM_USERSESSION" and saved with a 20-minute expiry. Otherwise the request ends with 401,
 * including when the DTO does not implement IRequiresAdminSession.
 */
using cyravik.Admin.Exceptions;
using cyravik.Admin.Logic.UserManagement;
using cyravik.AdminContract.Interfaces;
using log4net;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Linq;

namespace cyravik.Admin.RequestFilters
{
    class NeedsAdminSessionAttribute : Attribute, IHasRequestFilter
    {
        private ILog _log = LogManager.GetLogger("cyravik.Admin");
        IRequestFilterBase IRequestFilterBase.Copy()
        {
            return (IHasRequestFilter)this.MemberwiseClone();
        }

        public int Priority
        {
            get { return 0; }
        }

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            IRequiresAdminSession adminOperation = requestDto as IRequiresAdminSession;

            // A GUID already set in the DTO wins, and the cookie is consulted only when it is
            // empty; an unparsable cookie leaves the DTO's GUID unchanged.
            if (adminOperation == null || adminOperation.SessionGuid == Guid.Empty)
            {
                Guid sessionGuid;


                if (req.Cookies.ContainsKey("Sessionguid"))
                {
                    if (Guid.TryParse(req.Cookies["Sessionguid"].Value, out sessionGuid) && adminOperation != null)
                        adminOperation.SessionGuid = sessionGuid;
                }
            }

            if (adminOperation != null)
            {
                try
                {
                    BusinessUserManagement bum = new BusinessUserManagement();
                    // A null result means the GUID does not match a session that can be refreshed,
                    // and the request is rejected with 401.
                    var session = bum.RefreshUserSession(adminOperation.SessionGuid.ToString());
                    if (session != null)
                    {
                        // store the user session information in the request object to make it accessible
                        // from operations and logics
                        req.Items["ITEM_USERSESSION"] = session;
                        session.IsAuthenticated = true;
                        session.LastAccessAt = DateTime.Now;
                        // Saves the session with a 20-minute expiry on every authenticated
                        // request.
                        req.SaveSession(session, TimeSpan.FromMinutes(20));
                    }
                    else
                    {
                        res.StatusCode = 401;
                        res.StatusDescription = "No valid session GUID passed to process this request.";
                        // End() stops the pipeline, so the operation never runs for this request.
                        res.End();
                        _log.WarnFormat("Tried to call operation {0} with an invalid session ID: {1}", req.OperationName, adminOperation.SessionGuid);
                    }
                }
                catch (InvalidUserLoginException)
                {
                    res.StatusCode = 401;
                    res.StatusDescription = "An error occurred while checking the session";
                    res.End();
                    // This exception is logged only as a warning without a stack trace; any other
                    // exception below is logged as an error together with the exception.
                    _log.WarnFormat("Tried to call operation {0} with an invalid session ID: {1}", req.OperationName, adminOperation.SessionGuid);
                }
                catch (Exception ex)
                {
                    res.StatusCode = 401;
                    res.StatusDescription = "An error occurred while checking the session";
                    res.End();
                    _log.Error(string.Format("An error occurred while checking the session for operation {0}", req.OperationName), ex);
                }
            }
            else
            {
                // A DTO that does not implement IRequiresAdminSession is always rejected, even
                // when a valid cookie is present.
                res.StatusCode = 401;
                res.StatusDescription = "No valid session GUID passed to process this request.";
                res.End();
                _log.WarnFormat("Tried to access a protected operation without session: {0}", req.OperationName);
            }

        }
    }
}
