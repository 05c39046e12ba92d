/*
 * Decides for each request whether two-factor authentication must be answered before the service
 * runs. The session comes from ITEM_USERSESSION for DTOs that require one. A request with the
 * ITEM_2FAVALIDATION header is matched against the two-factor cache and passes once that entry is
 * validated or was never initialized. Otherwise BusinessTwoFactorAuthentication registers the
 * request, and when requestCacheObject is set, the filter writes a
 * TwoFactorAuthenticationRequiredException error response carrying the user name and the request
 * and two-factor GUIDs.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Interfaces;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.UserManagement;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Linq;

namespace cyravik.Services.RequestFilters
{
    public class Supports2FAAttribute : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server.RequestFilter");
        private log4net.ILog _2falog = log4net.LogManager.GetLogger("TwoFactorAuthentication");

        public IUnitOfWork UnitOfWork { get; set; }

        public IRequestFilterBase Copy()
        {
            return (IRequestFilterBase)this.MemberwiseClone();
        }

        /// <summary>
        /// Priority 99 runs this after the priority-1 filters that store the session item.
        /// </summary>
        public int Priority => 99;

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            string internal2FAValidationGuid = null;
            Usersessions activeSession = null;
            TwoFactorCacheObject requestCacheObject = null;
            bool skip2FAProcess = false;

            //Check If request is DV Request (Has Session)
            if (requestDto is IRequiresDvSession requiresDvSession)
            {
                if (req.Items.ContainsKey("ITEM_USERSESSION"))
                {
                    // activeSession stays null for DTOs without IRequiresDvSession and is passed
                    // that way to BusinessTwoFactorAuthentication.
                    activeSession = (Usersessions)req.Items["ITEM_USERSESSION"];
                    _2falog.DebugFormat("Found usersession {0}({1}) in item of request [{2}]", activeSession?.Userloginname, activeSession?.Sessionguid, requestDto.GetType().Name);
                }
            }
            _2falog.DebugFormat("Found possible 2fa Request: {0} User:{1}({2})", requestDto.GetType().Name, activeSession?.Userloginname, activeSession?.Sessionguid);

            if (req.Headers.AllKeys.Contains("ITEM_2FAVALIDATION"))
            {
                internal2FAValidationGuid = req.Headers["ITEM_2FAVALIDATION"];
                _2falog.DebugFormat("Found internal validation pass item for request: {0}, InternalGuid:{1}", requestDto.GetType().Name, internal2FAValidationGuid);
            }

            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                if (internal2FAValidationGuid != null)
                {
                    requestCacheObject = BusinessTwoFactorAuthentication.GetCacheObjectByInternalGuid(internal2FAValidationGuid);
                    // For example, a found entry with Validated true skips, and so does one with
                    // Initialized false. An entry that is Initialized but not yet Validated, or no
                    // entry at all, goes through registration again.
                    skip2FAProcess = (requestCacheObject != null && (requestCacheObject.Validated || requestCacheObject.Initialized == false));

                    if (skip2FAProcess == false)
                    {
                        _log.WarnFormat("Request for 2fa skipping for unknown request.");
                    }
                    else
                    {
                        _2falog.DebugFormat("Found internal validation pass was confirmed. Registering 2fa will be skipped.");
                    }
                }

                if (skip2FAProcess == false)
                {
                    var twoFactorAuth = new BusinessTwoFactorAuthentication(_session, activeSession);
                    try
                    {
                        // Registration failures are not rethrown: the error DTO is written to the
                        // response, and the filter carries on.
                        requestCacheObject = twoFactorAuth.Register2faRequest(req, res, requestDto);
                    }
                    catch (WebServiceException exc)
                    {
                        //handle responsewriting for webserviceexceptions manually
                        res.WriteToResponse(req, DtoUtils.CreateErrorResponse(requestDto, exc));
                    }
                    catch (Exception exc)
                    {
                        //handle all other errors
                        res.WriteToResponse(req, DtoUtils.CreateErrorResponse(requestDto, exc));
                    }

                    if (requestCacheObject != null)
                    {
                        _2falog.DebugFormat("Request was successful registered for 2fa. Sending 2fa request to client.");

                        // The message is localized for the UiCulture stored in the cache entry,
                        // not taken from the current request.
                        LocalizedServerMessage exceptionMessage = LocalizedMessageHelper.GetMessage(requestCacheObject.UiCulture, "Supports2FAAttribute", "Supports2FAAttribute_TwoFactorAuthenticationRequiredException");
                        var twoFAException = new TwoFactorAuthenticationRequiredException(requestCacheObject.UserObject.Name, requestCacheObject.RequestGuid, requestCacheObject.TwoFactorGuid, exceptionMessage);
                        res.WriteToResponse(req, DtoUtils.CreateErrorResponse(requestDto, twoFAException));
                    }
                }
            });
        }
    }
}
