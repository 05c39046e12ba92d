using System;
using System.Linq;
using ServiceStack.Web;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System.Collections.Generic;

namespace cyravik.Services.RequestFilters
{
    public class SupportsRequestContext : Attribute, IHasRequestFilter
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server.RequestFilter");

        public IUnitOfWork UnitOfWork { get; set; }
        public Contract.Common.dvRequestContext Context { get; set; }

        public IRequestFilterBase Copy()
        {
            return (IRequestFilterBase)this.MemberwiseClone();
        }

        public int Priority => 100;

        public void RequestFilter(IRequest req, IResponse res, object requestDto)
        {
            Usersessions usersSession = null;
            int usersAuthId = 0;
            dvValidatedRequestContext contextObject = new dvValidatedRequestContext();
            // Check if this service to be executed requires a user context.
            if (requestDto is IRequiresDvSession requiresDvSession)
            {
                // We have a known service. So we have to check the user context first.
                // Get the session context to execute this service.
                if (req.Items.ContainsKey("ITEM_USERSESSION"))
                {
                    usersSession = (Usersessions)req.Items["ITEM_USERSESSION"];
                }
                if (usersSession == null)
                {
                    this.SetInvalidContextResponse(res, "Session error: No valid user session.");
                    return;
                }
                usersAuthId = usersSession.AuthenticationModuleConfigurationId;
            }
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                var authconfigs = new AuthenticationModule.BusinessAuthenticationModuleManagement(_session).AllAuthenticationModuleConfigurations;
                var config = authconfigs.FirstOrDefault(m => m.Authenticationmoduleclass.Equals("cyravik.AuthenticationModule.Api") && m.Configurationid == usersAuthId);
                if (config != null)
                {
                    contextObject.IsApiUser = true;
                    var instance = Common.StaticObjects.AuthenticationModulePluginInstances[config.Configurationid];
                    contextObject.IsGlobal = (instance as cyravik.AuthenticationModule.Api.ApiAuthenticationModulePlugin).UseDvImportContext && config.Systemreference == 1;
                }
            });

            bool validImpersonation = true;

            // Now we want to implement impersonation into the service.
            if ((usersSession != null))
            {
                // Check if there is a context for this service.
                bool isUserEqual = false;
                bool isSystemEqual = false;
                var contextInterface = requestDto as ISupportsDvRequestContext;


                if ((contextInterface != null) && (contextInterface.Context != null))
                {
                    // We want to impersonate.
                    contextObject.SystemReferenceId = contextInterface.Context.SystemReference;
                    contextObject.UserId = contextInterface.Context.ImpersonatedUser;

                    // Check if we dont have a given system reference value. This is not given.
                    // then we just use the actual system of the user and are ready and done.
                    if (contextObject.SystemReferenceId == 0)
                    {
                        contextObject.SystemReferenceId = usersSession.Systemreference;
                    }

                    // Without a given user the user of the session is used.
                    if (contextObject.UserId == 0)
                    {
                        contextObject.UserSession = usersSession;
                        contextObject.UserId = usersSession.User;
                    }

                    // Try to retrieve the system reference for the given system context.
                    Dictionary<int, Registeredsystems> registeredSystems = null;
                    UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                    {
                        var bc = new BusinessConnector(_session);
                        registeredSystems = bc.RegisteredSystemsManagement.RegisteredSystemsList;
                    });

                    if ((contextObject.SystemReferenceId > 0) && (registeredSystems.ContainsKey(contextObject.SystemReferenceId)))
                    {
                        contextObject.SystemReference = registeredSystems[contextObject.SystemReferenceId];

                        isSystemEqual = (contextObject.SystemReferenceId == usersSession.Systemreference);
                    }
                    else
                    {
                        // Invalid impersonation context.
                        validImpersonation = false;
                        this.SetInvalidContextResponse(res, "Impersonation error: Invalid system context.");
                    }

                    // Check if there is a valid user context. 
                    Objects userObj = null;
                    UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                    {
                        var bc = new BusinessConnector(_session);
                        userObj = _session.Get<Objects>(contextObject.UserId);
                    });
                    if ((userObj != null) && (userObj.Objecttype == (int)dvObjectType.User))
                    {
                        contextObject.User = userObj;

                        isUserEqual = (contextObject.UserId == usersSession.User);
                    }
                    else
                    {
                        // Invalid impersonation context.
                        validImpersonation = false;
                        this.SetInvalidContextResponse(res, "Impersonation error: Invalid user context.");
                    }

                    // If the impersonation is not equal to the logged in user, we have to check if we have the rights to proceed with
                    // the request.
                    if ((!isUserEqual || !isSystemEqual) && (contextObject.IsApiUser == false || contextObject.IsGlobal == false))
                    {
                        // Only an api user called with global impersonation may skip this check.
                        validImpersonation = false;
                        this.SetInvalidContextResponse(res, "Impersonation error: Impersonation not allowed.");
                    }

                    // Now add the context to the current request instance.
                    if (validImpersonation == true)
                    {
                        req.Items["ITEM_REQUESTCONTEXT"] = contextObject;
                    }
                }
            }
        }

        private void SetInvalidContextResponse(IResponse res, string errorMessage)
        {
            res.StatusCode = 401;
            res.StatusDescription = errorMessage;
            res.End();
        }
    }
}
