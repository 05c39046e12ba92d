/*
 * Puts requests behind a second authentication factor. Register2faRequest decides whether a
 * request needs a second factor, using the caller's session or, for an anonymous UserLogin, values
 * taken from the request itself. It uses the first active 2FA plugin configuration of the
 * resulting system and, when that applies, stores a TwoFactorCacheObject in the CACHEREGION_2FA
 * cache region under a new TwoFactorGuid. Clients then pass that GUID to Get2FAInformation to
 * learn which fields to fill, and to Validate2FARequest to submit them. On success,
 * Validate2FARequest runs a stored UserLogin or CompleteTask request through the plugin API
 * gateway and keeps the response on the cache object. GetValidatedResponse hands that response out
 * once the matching RequestGuid is supplied.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.AuthenticationModule;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin;
using log4net;
using NHibernate;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Web.Caching;

namespace cyravik.Services.UserManagement
{
    class BusinessTwoFactorAuthentication
    {
        private ISession _session = null;
        private Usersessions _activeUserSession = null;
        /// <summary>
        /// Set only in Register2faRequest, and only when an active session exists; for anonymous
        /// logins it stays null and is passed on as a null session to SetCacheObject.
        /// </summary>
        private dtoUsersessions _activeUsersessionsDto = null;
        /// <summary>
        /// Assigned only by the constructor call that fills _allServices.
        /// </summary>
        private Assembly _assm = null;

        /// <summary>
        /// Types in this assembly carrying an attribute named Supports2FA. The list is static, is
        /// built by the first constructor call that finds it null, and is then shared by every
        /// instance. Register2faRequest matches a request DTO against it by name, e.g. a UserLogin
        /// DTO needs a type named UserLoginService.
        /// </summary>
        static List<Type> _allServices = null;

        protected static ILog _log = LogManager.GetLogger("cyravik.Server");
        /// <summary>
        /// Separate logger for the tracing of the 2FA flow; gateway errors in RunApiMethod go to
        /// _log instead.
        /// </summary>
        protected static ILog _2falog = LogManager.GetLogger("TwoFactorAuthentication");

        /// <summary>
        /// activeUserSession may be null, and both services in this folder pass null.
        /// Register2faRequest then gets the system reference from a UserLogin request, or leaves it
        /// at 0 for other requests.
        /// </summary>
        internal BusinessTwoFactorAuthentication(ISession session, Usersessions activeUserSession)
        {
            _session = session;
            _activeUserSession = activeUserSession;

            if(_allServices == null)
            {
                 _assm = GetType().GetAssembly();
                 _allServices = _assm.GetTypes()
                    .Where(a => a.HasAttributeNamed("Supports2FA")).ToList();
            }
        }

        /// <summary>
        /// Returns the registered cache object when the request must wait for a second factor;
        /// otherwise it returns null. A UserLogin DTO is changed in place before that decision: its
        /// culture, system reference and authentication values are filled in or trimmed, so later
        /// code sees the adjusted DTO.
        /// </summary>
        internal TwoFactorCacheObject Register2faRequest(ServiceStack.Web.IRequest req, ServiceStack.Web.IResponse res, object requestDto)
        {
            BusinessTwoFactorAuthenticationPluginManagement businessTfa =
                    new BusinessTwoFactorAuthenticationPluginManagement(_session);

            TwoFactorCacheObject cacheObject = null;

            bool usernameFound = false;

            bool reactivationTokenFound = false;

            // Stays 0 for an anonymous request other than UserLogin, so the plugin lookup below is
            // then made for system reference 0.
            int systemReference = 0;

            if (_activeUserSession != null)
            {
                systemReference = _activeUserSession.Systemreference;
                _activeUsersessionsDto = StaticObjects.AutoMapperInstance.Map<Usersessions, dtoUsersessions>(_activeUserSession);
            }
            else
            {
                if (req.OperationName.EqualsIgnoreCase("UserLogin"))
                {
                    UserLogin ul = (requestDto as UserLogin);

                    // Culture fallback order: the DTO value, then the Language cookie, then the
                    // registered system's default culture, then the two-letter code of the server
                    // thread's UI culture (for example "en").
                    if (String.IsNullOrEmpty(ul.UiCulture))
                    {
                        if (req.Cookies.ContainsKey("Language"))
                        {
                            ul.UiCulture = req.Cookies["Language"].Value;
                        }
                    }

                    if (String.IsNullOrEmpty(ul.UiCulture))
                    {
                        BusinessRegisteredSystemsManagement busReg = new BusinessRegisteredSystemsManagement(_session);
                        if (busReg.RegisteredSystemsList.ContainsKey(ul.SystemReferenceId))
                        {
                            ul.UiCulture = busReg.RegisteredSystemsList[ul.SystemReferenceId].Defaultculture;
                        }
                        else
                        {
                            ul.UiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                        }
                    }

                    #region add SystemReferenceId by AuthenticationModuleConfigurationId

                    // The module configuration only supplies the system reference when the client
                    // sent 0; a non-zero SystemReferenceId from the client is kept as it is.
                    if (ul.AuthenticationModuleConfigurationId > 0)
                    {
                        BusinessAuthenticationModuleManagement busAm = new BusinessAuthenticationModuleManagement(_session);
                        Authenticationmoduleconfiguration amConf = busAm.ActiveAuthenticationModuleConfigurations.Where(x => x.Configurationid == ul.AuthenticationModuleConfigurationId)
                            .FirstOrDefault();

                        if (amConf != null)
                        {
                            if (ul.SystemReferenceId == 0)
                                ul.SystemReferenceId = amConf.Systemreference;
                        }
                    }

                    #endregion

                    systemReference = ul.SystemReferenceId;

                    #region RTO-Autologin

                    // Test for Reactivation Token Object
                    if (ul.UseReactivationToken)
                    {
                        // load cookie and use it as reactivationtoken
                        string reactivationToken = null;

                        // The reactivation token comes from the _rt cookie. If the cookie is
                        // missing or empty, the login fails at once with the localized
                        // invalid-login message.
                        if (req.Cookies.ContainsKey("_rt"))
                        {
                            reactivationToken = req.Cookies["_rt"].Value;
                        }

                        if (String.IsNullOrEmpty(reactivationToken))
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ul.UiCulture, "UserLogin", "UserLogin_InvalidUserLoginException");
                            throw new InvalidUserLoginException("unknown", message);
                        }

                        if (ul.AuthenticationInformation == null)
                        {
                            ul.AuthenticationInformation = new List<Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformationValue>();
                        }


                        // The cookie value is appended as a string-typed authentication value
                        // flagged as a reactivation token, so the check below finds it.
                        ul.AuthenticationInformation.Add(new Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformationValue()
                        {
                            IsReactivationToken = true,
                            FieldType = "S",
                            FieldValueString = reactivationToken
                        });

                        ul.UseReactivationToken = true;
                    }

                    #endregion

                    // When any non-empty reactivation token is present, every other authentication
                    // value is dropped and the login is marked so that the 2FA check below is
                    // skipped.
                    if (ul.AuthenticationInformation != null && ul.AuthenticationInformation.ToList().Exists(v => v.IsReactivationToken && !String.IsNullOrEmpty(v.FieldValueString)))
                    {
                        ul.AuthenticationInformation = ul.AuthenticationInformation
                            .Where(v => v.IsReactivationToken).ToList();

                        reactivationTokenFound = true;
                    }

                    // fetch ssotoken -- if available, only that information is forwarded to underlying
                    // business classes
                    var ssotokenProperty = ul.AuthenticationInformation != null
                        ? ul.AuthenticationInformation.FirstOrDefault(v => v.FieldName.EqualsIgnoreCase("ssotoken"))
                        : null;

                    // The same applies to a non-blank ssotoken value: only that entry is kept, and
                    // usernameFound makes the login bypass 2FA.
                    if (ssotokenProperty != null && !String.IsNullOrWhiteSpace(ssotokenProperty.FieldValueString))
                    {
                        ul.AuthenticationInformation = ul.AuthenticationInformation.Where(v => v.FieldName.EqualsIgnoreCase("ssotoken")).ToList();
                        usernameFound = true;
                    }
                }
                else
                {
                    // for other use cases, we do not need to parse the request
                    // and extract the username and system reference at this place.
                }
            }

            // Only the first active plugin configuration for the system is considered. With none,
            // the method returns null and no second factor is required.
            var tfac = businessTfa.ActiveTwoFactorAuthenticationPluginConfigurationsForSystem(systemReference)
                .FirstOrDefault();

            // If a 2fa is active, for now, each request that will be executed needs some sort of 2fa. We will
            // later differenciate

            if (tfac != null && !usernameFound && !reactivationTokenFound)
            {
                // Plugin instances are looked up by configuration id in a shared static
                // dictionary.
                var plugin = StaticObjects.TwoFactorAuthenticationPluginInstances[tfac.Configurationid];
                // Three conditions must all hold before a request is intercepted: a Supports2FA
                // service named after the DTO type, a plugin whose SupportedRequests contains the
                // DTO type, and RequestSupported accepting this particular request. If any of them
                // fails, null is returned.
                var req2faService = _allServices
                    .FirstOrDefault(x => x.Name == (requestDto.GetType().Name + "Service"));

                if(req2faService != null)
                {
                    if (plugin.SupportedRequests.Contains(requestDto.GetType()))
                    {
                        if (plugin.RequestSupported(requestDto))
                        {
                            // SetCacheObject throws an invalid-login error when the user cannot be
                            // found, so cacheObject is non-null from here on.
                            cacheObject = SetCacheObject(req, requestDto, tfac, _activeUsersessionsDto);

                            _2falog.DebugFormat("Registering request [{0}] for [{1},{2}] with internal gui [{3}]", cacheObject?.RequestDto?.GetType().Name,
                                cacheObject?.UserSession?.Userloginname, cacheObject?.UserSession?.Sessionguid, cacheObject.InternalGuid);

                            // check if 2fa is initialized already for  user
                            cacheObject.Initialized = plugin.IsInitializedForUser(
                                cacheObject.UserObject, cacheObject.UserSession, cacheObject.RequestDto);

                            // For a user who has not set up the second factor yet, a UserLogin is
                            // run immediately through the gateway with no session. Validated stays
                            // false, so GetValidatedResponse does not release this response. Other
                            // request types, and users who are already initialized, wait for
                            // Validate2FARequest.
                            if (!cacheObject.Initialized)
                            {
                                if (cacheObject.RequestDto is UserLogin)
                                {
                                    cacheObject.Validated = false;
                                    try
                                    {
                                        cacheObject.ResponseDto =
                                            RunApiMethod<UserLoginResponse>(
                                                cacheObject.RequestDto
                                                , null
                                                , cacheObject
                                                );
                                    }
                                    catch (ServiceStack.WebServiceException srex)
                                    {
                                        // A service error is not rethrown here. Its response DTO
                                        // is kept so that its ResponseStatus can be inspected
                                        // below.
                                        cacheObject.ResponseDto = srex.ResponseDto;
                                    }

                                    var uir = cacheObject.ResponseDto as UserLoginResponse;
                                    // An AccountExpiredException result stays stored as the
                                    // response. Any other result without a user session counts as
                                    // a failed login: the cache entry is removed and a localized
                                    // invalid-login error is thrown.
                                    if (uir.ResponseStatus != null && uir.ResponseStatus.ErrorCode.EndsWithIgnoreCase("AccountExpiredException")){
                                        // ignored
                                    }
                                    else if (uir.Usersession == null)
                                    {
                                        // initialization failed.
                                        RemoveCacheObject(cacheObject.TwoFactorGuid);

                                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(cacheObject.UiCulture, "UserLogin", "UserLogin_InvalidUserLoginException");
                                        throw new InvalidUserLoginException("unknown", message);
                                    }
                                }
                            }
                        }
                    }
                    // else we will never really process this request. In read: return null
                }
            }
            return cacheObject;
        }
        /// <summary>
        /// The GUID must be one returned by registration. An unknown GUID raises
        /// TwoFactorAuthenticationRejectedException with a message looked up for a null culture.
        /// Otherwise the plugin returns the properties the client has to fill, and the Initialized
        /// flag lets it distinguish first-time setup from a normal challenge.
        /// </summary>
        internal List<dvObjectProperty> Get2FAInformation(string twoFactorGuid)
        {
            TwoFactorCacheObject obj = GetCacheObject(twoFactorGuid);

            if (obj == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage((string)null, "Validate2FARequest", "Validate2FARequest_TwoFactorAuthenticationRejectedException");
                throw new TwoFactorAuthenticationRejectedException(null, twoFactorGuid, message);
            }

            var plugin = StaticObjects.TwoFactorAuthenticationPluginInstances[obj.ConfigurationId];

            List<dvObjectProperty> dop = plugin.GetTwoFactorAuthenticationProperties(obj.UserObject,
                                        obj.UserSession, obj.RequestDto,obj.Initialized);

            return dop;
        }

        /// <summary>
        /// Returns true when the plugin accepts the submitted properties. Every failure path throws
        /// instead of returning false: an unknown GUID or exhausted retries raise
        /// TwoFactorAuthenticationRejectedException, and a wrong answer with retries left raises
        /// TwoFactorAuthenticationValidationException.
        /// </summary>
        internal bool Validate2FARequest(string twoFactorGuid, List<dvObjectProperty> validationProperties)
        {
            bool success = false;
            
            Usersessions userSession = null;

            var obj = GetCacheObject(twoFactorGuid);
            if (obj != null)
            {
                var plugin = StaticObjects.TwoFactorAuthenticationPluginInstances[obj.ConfigurationId];

                // For a request made under a session, that session is refreshed in a separate unit
                // of work, and a copy of it becomes the session the stored request runs under.
                // Anonymous logins keep userSession null.
                if (obj.UserSession != null)
                {
                    UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
                    {
                        BusinessSessionManagement bsm = new BusinessSessionManagement(_session);

                        userSession = bsm.RefreshSession(Guid.Parse(obj.UserSession.Sessionguid)).CreateCopy();
                    });
                }

                // determine if 2FAed request can be processed
                if (plugin.Validate(obj.UserObject, obj.UserSession, validationProperties, obj.RequestDto, obj.Initialized))
                {
                    // Marks the challenge as passed and the user as initialized before the plugin
                    // is notified and the request is run.
                    obj.Validated = true;
                    obj.Initialized = true;
                    success = true;

                    plugin.AuthenticationSucceeded(obj.RequestDto, obj.UserObject, obj.UserSession);

                    _2falog.DebugFormat("Runapimethod for ({1},{2}) {0}", obj.RequestDto.GetType().Name,userSession?.Userloginname,userSession?.Sessionguid);

                    // Only UserLogin and CompleteTask requests are run here, each with its own
                    // response type; for any other DTO type ResponseDto is left unchanged.
                    if (obj.RequestDto is UserLogin)
                    {
                        obj.ResponseDto = RunApiMethod<UserLoginResponse>(
                            obj.RequestDto,
                            userSession,
                            obj);
                    }
                    else if (obj.RequestDto is Contract.Operations.Workflow.CompleteTask)
                    {
                        obj.ResponseDto = RunApiMethod<Contract.Operations.Workflow.CompleteTaskResponse>(
                            obj.RequestDto,
                            userSession,
                            obj);
                    }
                }
                else
                {
                    // RetriesLeft starts at 3 in SetCacheObject, and each rejected attempt lowers
                    // it by one and reports the new count to the plugin. Traced: a first wrong
                    // answer leaves 2 and a second leaves 1, both giving a validation exception. A
                    // third reaches 0, which removes the entry and gives a rejection.
                    obj.RetriesLeft--;

                    plugin.AuthenticationFailed(obj.RetriesLeft, obj.RequestDto, obj.UserObject, obj.UserSession);

                    if (obj.RetriesLeft <= 0)
                    {
                        RemoveCacheObject(obj.TwoFactorGuid);
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(obj.UiCulture, "Validate2FARequest", "Validate2FARequest_TwoFactorAuthenticationRejectedException");
                        throw new TwoFactorAuthenticationRejectedException(obj.UserObject.Name, obj.TwoFactorGuid, message);
                    }
                    else
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(obj.UiCulture, "Validate2FARequest", "Validate2FARequest_TwoFactorAuthenticationValidationException");
                        throw new TwoFactorAuthenticationValidationException(obj.UserObject.Name, obj.TwoFactorGuid, message);
                    }
                }
            }
            else
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(obj?.UiCulture, "Validate2FARequest", "Validate2FARequest_TwoFactorAuthenticationRejectedException");

                throw new TwoFactorAuthenticationRejectedException(obj?.UserObject.Name,obj?.TwoFactorGuid, message);
            }

            return success;
        }

        /// <summary>
        /// Returns the stored response only when the entry exists, the supplied identifier is
        /// non-empty and equals its RequestGuid, and Validated is set. Every other case returns
        /// null.
        /// </summary>
        internal object GetValidatedResponse(string twoFactorIdentifier, string requestIdentifier)
        {
            // lookup in cache region
            var obj = GetCacheObject(twoFactorIdentifier);

            if (obj != null && obj.RequestGuid.Equals(requestIdentifier) && !String.IsNullOrEmpty(requestIdentifier) && obj.Validated)
            {
                return obj.ResponseDto;
            }
            else
                return null;
        }
        /// <summary>
        /// Entries are keyed by TwoFactorGuid, so finding one by InternalGuid means scanning every
        /// value in the 2FA region. InternalGuid is the value RunApiMethod passes to the gateway.
        /// Returns null when nothing matches.
        /// </summary>
        internal static TwoFactorCacheObject GetCacheObjectByInternalGuid(string internalIdentifier)
        {
            var allVals = CacheHelper.GetAllEntriesForDomain("CACHEREGION_2FA");

            TwoFactorCacheObject obj = (TwoFactorCacheObject)allVals.FirstOrDefault(c => (c is TwoFactorCacheObject) && ((TwoFactorCacheObject)c).InternalGuid.Equals(internalIdentifier));
            
            return obj;
        }

        /// <summary>
        /// Resolves the user who must answer the challenge and caches a new challenge object. The
        /// username comes from the session when there is one. For a UserLogin it comes from a
        /// USERNAME authentication value, compared case-insensitively, with UserName as the
        /// fallback.
        /// </summary>
        private TwoFactorCacheObject SetCacheObject(ServiceStack.Web.IRequest baseRequest, object requestDto, Twofactorauthenticationpluginconfiguration tfac, dtoUsersessions userSession)
        {
            dtoObjectsBase userObject = null;

            string username = String.Empty;
            string uiCulture = String.Empty;

            if (userSession != null)
            {
                username = userSession.Userloginname;
                uiCulture = userSession.UiCulture;
            }
            else
            {
                if (requestDto is UserLogin)
                {
                    uiCulture = (requestDto as UserLogin).UiCulture;
                    // extract username
                    username = (requestDto as UserLogin).AuthenticationInformation
                        ?.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME")?.FieldValueString;

                    if (String.IsNullOrEmpty(username))
                    {
                        username = (requestDto as UserLogin).UserName;
                    }

                    var ul = requestDto as UserLogin;
                    Authenticationmoduleconfiguration amc = null;
                    if (ul.AuthenticationModuleConfigurationId > 0)
                    {
                        BusinessAuthenticationModuleManagement bam = new BusinessAuthenticationModuleManagement(_session);

                        amc = bam.ActiveAuthenticationModuleConfigurations.Where(x => x.Configurationid == ul.AuthenticationModuleConfigurationId)
                            .FirstOrDefault();

                        if (amc != null)
                        {
                            if (amc.Authenticationmoduleclass.EqualsIgnoreCase("cyravik.AuthenticationModule.Windows"))
                            {
                                if (username.IndexOfAny(new char[] { '@', '\\' }) == -1)
                                {
                                    // add domain name

                                    string domain = (requestDto as UserLogin).AuthenticationInformation
                                        .FirstOrDefault(x => x.FieldName.ToUpper() == "DOMAIN")?.FieldValueString;

                                    username = String.Format("{0}\\{1}", domain, username);
                                }
                            }
                        }
                    }
                }
            }
            // The user is looked up in its own unit of work, not through _session, by the plugin
            // configuration's system reference and the resolved name.
            var _uow = new UnitOfWork();

            UnitOfWorkHelpers.Run(_uow, session =>
            {
                BusinessUserManagement busUserMgm = new BusinessUserManagement(session);
                var us = busUserMgm.GetUser(tfac.Systemreference, username);
                if (us != null)
                {
                    userObject = StaticObjects.AutoMapperInstance.Map<Objects, dtoObjectsBase>(us);
                }
            });

            // An unknown user ends the flow with the same localized invalid-login error as a
            // failed login.
            if (userObject == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(uiCulture, "UserLogin", "UserLogin_InvalidUserLoginException");
                throw new InvalidUserLoginException("unknown",message);
            }

            // Three independent GUIDs are created. TwoFactorGuid is the cache key that callers use
            // for the challenge, RequestGuid must be supplied to GetValidatedResponse, and
            // InternalGuid tags the gateway run.
            string twoFactorGuid = System.Guid.NewGuid().ToString();
            string twoFactorGuidCacheIdentifier = ConstValues.CACHEITEM_2FA_BY_GUID(twoFactorGuid);

            var ret = new TwoFactorCacheObject()
            {
                ConfigurationId = tfac.Configurationid,
                BaseRequest = baseRequest,
                RequestDto = requestDto,
                UserSession = userSession,
                UiCulture = uiCulture,
                UserObject = userObject,
                RequestGuid = System.Guid.NewGuid().ToString(),
                InternalGuid = System.Guid.NewGuid().ToString(),
                TwoFactorGuid = twoFactorGuid,
                RetriesLeft = 3
            };

            // Any entry already under this key is removed first; the new entry then expires
            // according to ConstValues.TwoFactorCacheItemPolicy.
            CacheHelper.Remove(twoFactorGuidCacheIdentifier, "CACHEREGION_2FA");
            CacheHelper.Set(twoFactorGuidCacheIdentifier, ret, ConstValues.TwoFactorCacheItemPolicy, "CACHEREGION_2FA");

            return ret;
        }

        /// <summary>
        /// Callers treat a null result as an unknown token: registration is needed before any
        /// lookup.
        /// </summary>
        private TwoFactorCacheObject GetCacheObject(string requestIdentifier)
        {
            string twoFactorGuidCacheIdentifier = ConstValues.CACHEITEM_2FA_BY_GUID(requestIdentifier);

            TwoFactorCacheObject ret = (TwoFactorCacheObject)CacheHelper.Get(twoFactorGuidCacheIdentifier, "CACHEREGION_2FA");

            return ret;
        }

        /// <summary>
        /// Checks Exists first, so Remove is only called for a key that is present.
        /// </summary>
        private void RemoveCacheObject(string requestIdentifier)
        {
            string twoFactorGuidCacheIdentifier = ConstValues.CACHEITEM_2FA_BY_GUID(requestIdentifier);

            if (CacheHelper.Exists(twoFactorGuidCacheIdentifier, "CACHEREGION_2FA"))
            {
                CacheHelper.Remove(twoFactorGuidCacheIdentifier, "CACHEREGION_2FA");
            }
        }

        /// <summary>
        /// Runs the request through PluginApiGateway under the given session, which is null for
        /// anonymous logins, and tags it with the cache object's InternalGuid. cacheObject must
        /// therefore be non-null. Every exception is logged and rethrown unchanged; an invalid
        /// login is logged with its message only, any other error with the full exception.
        /// </summary>
        private object RunApiMethod<TResponse>(object request, Usersessions userSession, TwoFactorCacheObject cacheObject)
        {
            try
            {
                _2falog.DebugFormat("RunApiMethod [{0}] for internal 2fa cache object [{1}]. User:{2} [{3}]", request.GetType().Name, cacheObject?.InternalGuid,
                    userSession != null
                        ? userSession.Userloginname
                        : null,
                    userSession != null
                        ? userSession.Sessionguid
                        : null);

                var gw = new Services.Plugins.PluginApiGateway(userSession);

                return gw.RunApiMethod<TResponse>(
                    request, Guid.Parse(cacheObject.InternalGuid));
            }
            catch (ServiceStack.WebServiceException srvex)
            {
                if (srvex.ErrorCode == "InvalidUserLoginException")
                {
                    _log.Error("2FA Authentication: Could not log in user. " + srvex.Message);
                }
                else
                {
                    _log.Error("2FA Authentication API gateway error", srvex);
                }
                throw;
            }
            catch (Exception ex)
            {
                _log.Error("2FA Authentication API gateway error", ex);
                throw;
            }
        }
    }
}
