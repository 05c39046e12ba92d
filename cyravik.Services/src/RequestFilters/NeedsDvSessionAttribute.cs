/*
 * Validates the user session behind each marked operation and builds the per-request data that
 * later code reads. The session GUID comes from the DTO or the Sessionguid cookie. It is looked up
 * first in the one-shot plugin dictionary and otherwise refreshed through the session manager. The
 * caller's IP must then match the session host, unless the host is empty, both addresses count as
 * localhost, or the session came from the plugin dictionary. Valid requests receive session items,
 * log context, a ServiceStack session, API and global-admin flags, restriction checks and
 * ITEM_REQUESTCONTEXT; failures go through SetNotLoggedInResponse.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using cyravik.AuthenticationModule.Api;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.ServerEvents;
using cyravik.Services.UserManagement;
using ServiceStack;
using ServiceStack.Web;
using log4net;
using log4net.Core;

namespace cyravik.Services.RequestFilters
{
	/// <summary>
	/// IHasRequestFilter Used to check if requests for the marked operations have a valid user session.
	/// </summary>
	internal class NeedsDvSessionAttribute : Attribute, IHasRequestFilter
    {
        /// <summary>
        /// Unit of work used for every database step in RequestFilter. Copies made in Copy share
        /// it.
        /// </summary>
        public IUnitOfWork UnitOfWork { get; set; }

        /// <summary>
        /// Static and thread-safe. Nothing in this class adds entries, and RequestFilter removes an
        /// entry on first use, so each entry admits a single request.
        /// </summary>
        public static ConcurrentDictionary<Guid, Usersessions> PluginApiUsersessionsDict =
            new ConcurrentDictionary<Guid, Usersessions>();

        #region Implementation of IRequestFilterBase
        IRequestFilterBase IRequestFilterBase.Copy()
		{
            return (IHasRequestFilter)MemberwiseClone();
		}
		#endregion

		#region Implementation of IHasRequestFilter

		#pragma warning disable 1591
		public int Priority => 0;
        #pragma warning restore 1591

        private readonly ILog _log = LogManager.GetLogger("cyravik.Server.API");

        /// <summary>
        /// Method for checking if the incoming request has a session GUID linked to a running user session.
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="requestDto"></param>
		#pragma warning disable 1591
		public void RequestFilter(IRequest req, IResponse res, object requestDto)
		{
			var requiresSessionObject = requestDto as IRequiresDvSession;
			// The DTO value wins and the cookie only fills an empty GUID. A DTO that does not
			// implement IRequiresDvSession is rejected below regardless of any cookie.
			if (requiresSessionObject == null || requiresSessionObject.SessionGuid == Guid.Empty)
			{
				if (req.Cookies.ContainsKey("Sessionguid"))
				{
					var guid = Guid.Empty;
					if (requiresSessionObject != null && Guid.TryParse(req.Cookies["Sessionguid"].Value, out guid))
						requiresSessionObject.SessionGuid = guid;
				}
			}

			if (requiresSessionObject != null)
			{
                Usersessions activeSession = null;
				try
				{
                    // TryRemove both tests for and consumes the entry. A hit later bypasses the IP
                    // check; a miss leaves activeSession null, so the database refresh runs.
                    var pluginSession = PluginApiUsersessionsDict.TryRemove(requiresSessionObject.SessionGuid, out activeSession);
					if(pluginSession)
                    {
                        // Set before the database path so the global-admin checks below can read
                        // it.
                        req.Items["ITEM_ISGLOBALADMIN"] = true;
                    }

                    if (activeSession == null)
                        UnitOfWorkHelpers.Run(UnitOfWork, _session =>
                    {
                        var sessionManager = new BusinessSessionManagement(_session);
                        activeSession = sessionManager.RefreshSession(requiresSessionObject.SessionGuid);
                    });
                    
					if (activeSession != null)
					{
						var requestIpAddr = IpAddressHelper.GetIpAddressFromString(req.RemoteIp);
						var sessionIpAddress = string.IsNullOrEmpty(activeSession.Hostip) ? null : IpAddressHelper.GetIpAddressFromString(activeSession.Hostip);
						// Lets the string comparison below be bypassed when IsLocalhost holds for
						// both the request address and the stored host address.
						bool isLocalhostException = IpAddressHelper.IsLocalhost(requestIpAddr) && IpAddressHelper.IsLocalhost(sessionIpAddress);

						if ((string.IsNullOrEmpty(activeSession.Hostip) || requestIpAddr.ToString() == activeSession.Hostip) || isLocalhostException || pluginSession)
						{
							req.Items["ITEM_USERSESSION"] = activeSession;
							req.Items["DTOUSERSESSION"] = StaticObjects.AutoMapperInstance.Map<Usersessions, dtoUsersessions>(activeSession);
							// Log properties are reset and set only for operations outside this
							// exclusion list. RefreshSession, Admin_GetImageResources and any
							// operation starting with Web keep whatever logical-thread context was
							// already present.
							if (req.OperationName != "RefreshSession" && req.OperationName != "Admin_GetImageResources" && !req.OperationName.StartsWith("Web")) //include some operation exceptions to keep log clean
                            {
                                log4net.LogicalThreadContext.Properties.Clear();
                                log4net.LogicalThreadContext.Properties["Systemreference"] = activeSession.Systemreference;
                                log4net.LogicalThreadContext.Properties["User"] = activeSession.User;
                                log4net.LogicalThreadContext.Properties["Userloginname"] = activeSession.Userloginname;
                            }


							// Keyed by the numeric user id. The timeout below is
							// DisconnectionInterval in minutes, so a value of 30 gives a 30-minute
							// ServiceStack session.
							var serviceStackStandardUserSession = new ServiceStackStandardUserSession()
							{
								UserName = activeSession.User.ToString(),
								UserAuthId = activeSession.User.ToString(),
								ActiveUserSession = activeSession,
								DisplayName = activeSession.Userloginname,
								IsAuthenticated = true
							};

							// Set default session timeout value
							req.SaveSession(serviceStackStandardUserSession, TimeSpan.FromMinutes(activeSession.DisconnectionInterval));

							// A positive configuration id links the session to an authentication
							// module plugin. Only an ApiAuthenticationModulePlugin turns the
							// request into an API user.
							if(activeSession.AuthenticationModuleConfigurationId > 0)
							{
                                var apiUserConfig = StaticObjects.AuthenticationModulePluginInstances[activeSession.AuthenticationModuleConfigurationId];
                                if (apiUserConfig != null && apiUserConfig is ApiAuthenticationModulePlugin)
                                {
                                    //we found an api user.. let's mark the session as valid
                                    UnitOfWorkHelpers.Run(UnitOfWork, _session =>
                                    {
                                        var businessConnector = new BusinessConnector(_session);
                                        var apiUser = businessConnector.AuthenticationModuleManagement.GetAuthenticationModule(requestIpAddr, activeSession.AuthenticationModuleConfigurationId);

                                        if (apiUser == null)
                                        {
                                            SetNotLoggedInResponse(res, "An error occurred while checking the session");
                                        }
                                    });

                                    //let's check if the user context is global admin
                                    req.Items["ITEM_ISAPIUSER"] = true;

                                    // API users count as global admin only when the plugin uses
                                    // the import context and the session belongs to system
                                    // reference 1. This assignment replaces any flag set earlier
                                    // from the plugin dictionary.
                                    req.Items["ITEM_ISGLOBALADMIN"] =
                                        (apiUserConfig as ApiAuthenticationModulePlugin).UseDvImportContext &&
                                        activeSession.Systemreference == 1;
                                }
                            }

                            // Combines the session's own flag with the request item. The item is
                            // read only when the key is present, so a missing key counts as false.
                            bool globalAdmin = activeSession.IsGlobalAdmin ||
                                               req.Items.ContainsKey("ITEM_ISGLOBALADMIN") &&
                                               (bool)req.Items["ITEM_ISGLOBALADMIN"];
                            bool apiUser = req.Items.ContainsKey("ITEM_ISAPIUSER") && (bool)req.Items["ITEM_ISAPIUSER"];

							//if operation is marked as globalAdminRestricted, let's check permissions
							if (!globalAdmin)
							{
								// OnlyGlobalAdminOperation restrictions apply only to
								// non-global-admins. Operation names are matched without regard to
								// case.
								var globalAdminRestricted = StaticObjects.Restrictions.Any(r =>
									r.Key.EqualsIgnoreCase(req.OperationName) &&
									r.Value.RestrictionType == dvRestrictionType.OnlyGlobalAdminOperation);
								
								if (globalAdminRestricted)
								{
									res.StatusCode = 401;
									res.StatusDescription = "Restricted";
									res.End();
									_log.WarnFormat("Tried to access an restricted operation {0} by user ID {1}. Only global admins are allowed.", req.OperationName, activeSession.User);
								}
							}

							
							// Users in the standard context are checked against Operation and
							// API users against ApiOperation. Non-API sessions in any other
							// context are checked against neither.
							if(activeSession.CurrentExecutionContext == ExecutionContext.UserContext && !apiUser) //only check restrictions for standard user context
                            {
                                var userRestricted = StaticObjects.Restrictions.Any(r =>
                                    r.Key.EqualsIgnoreCase(req.OperationName) &&
                                    r.Value.RestrictionType == dvRestrictionType.Operation);

                                if (userRestricted)
                                {
                                    res.StatusCode = 401;
                                    res.StatusDescription = "Restricted";
                                    res.End();
                                    _log.WarnFormat("Tried to access an restricted operation {0} by user ID {1}", req.OperationName, activeSession.User);
                                }
                            }
                            else if (apiUser)
                            {
                                var apiUserRestricted = StaticObjects.Restrictions.Any(r =>
                                    r.Key.EqualsIgnoreCase(req.OperationName) &&
                                    r.Value.RestrictionType == dvRestrictionType.ApiOperation);

                                if (apiUserRestricted)
                                {
                                    res.StatusCode = 401;
                                    res.StatusDescription = "Restricted";
                                    res.End();
                                    _log.WarnFormat("Tried to access an restricted operation {0} by api user ID {1}", req.OperationName, activeSession.User);
                                }
                            }

                            // Built after the restriction checks. The registered system and the
                            // user object are resolved in a single unit of work, and the result is
                            // stored under ITEM_REQUESTCONTEXT.
                            dvValidatedRequestContext validatedRequestContext = new dvValidatedRequestContext();
							validatedRequestContext.UserSession = activeSession;
							validatedRequestContext.UserId = activeSession.User;
							validatedRequestContext.SystemReferenceId = activeSession.Systemreference;
							UnitOfWorkHelpers.Run(UnitOfWork, _session =>
							{
								BusinessConnector businessConnector = new BusinessConnector(_session);
								validatedRequestContext.SystemReference =
									businessConnector.RegisteredSystemsManagement.RegisteredSystemsList[
										activeSession.Systemreference];

								validatedRequestContext.User = _session.Get<Objects>(validatedRequestContext.UserId);

							});
							req.Items["ITEM_REQUESTCONTEXT"] = validatedRequestContext;

						}
						else
						{
							// Toward the caller, a host mismatch looks the same as an unknown
							// session; the two differing addresses appear only in the debug log.
							SetNotLoggedInResponse(res, "No valid session GUID passed to process this request.");
							_log.DebugFormat("Tried to call operation {0} with session ID: {1} from an invalid host IP address {2}. Previous service calls came from IP address {3}", req.OperationName, requiresSessionObject.SessionGuid, req.RemoteIp, activeSession.Hostip);
						}
					}
					else
					{
						SetNotLoggedInResponse(res, "No valid session GUID passed to process this request.");
						_log.DebugFormat("Tried to call operation {0} with an invalid session ID: {1}", req.OperationName, requiresSessionObject.SessionGuid);
					}
				}
				catch (Exception ex)
				{
						// Any exception during lookup, mapping or context building ends with the
						// generic session error response.
						SetNotLoggedInResponse(res, "An error occurred while checking the session");
					_log.Error(string.Format("An error occurred while checking the session for operation {0}", req.OperationName), ex);
				}
            }
            else
            {
					SetNotLoggedInResponse(res, "No valid session GUID passed to process this request.");
                _log.WarnFormat("Tried to access a protected operation without session: {0}", req.OperationName);
            }
        }

        /// <summary>
        /// Chooses between a redirect and a 401 based on the path. Requests to /m or under /m/ get
        /// a 302 to the login page, except paths under /m/login, which end without a status change
        /// so the login page does not redirect to itself. Every other path gets 401 with the given
        /// message.
        /// </summary>
        private void SetNotLoggedInResponse(IResponse res, string errorMessage)
        {
            if (res.Request.PathInfo.StartsWith("/m/", StringComparison.CurrentCultureIgnoreCase) ||
                res.Request.PathInfo.Equals("/m", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!res.Request.PathInfo.StartsWith("/m/login", StringComparison.CurrentCultureIgnoreCase))
                {
                    res.AddHeader("Location", res.Request.GetDvBasePath("~/m/login"));
                    res.StatusCode = 302;
                }
            }
            else
            {
                res.StatusCode = 401;
                res.StatusDescription = errorMessage;
            }
            res.End();
        }
		#pragma warning restore 1591
        #endregion
    }
}
