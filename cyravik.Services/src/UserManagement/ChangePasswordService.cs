/*
 * Changes a user's password through the authentication module plugin chosen for the request, then
 * logs the user in again. The request's credentials are gathered into one
 * AuthenticationInformation object, the username is checked against the login block, and one unit
 * of work does the rest. Inside it the module configuration is resolved, the plugin changes the
 * password, all of the user's sessions are removed and a new session is created. The new session
 * comes back in the response and as a cookie, and a download document token is added when one was
 * requested. Each failed step is handed to InvalidLoginHandler with the same system reference,
 * username and culture.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data.Dal;
using cyravik.Services.AuthenticationModule;
using cyravik.Services.Common;
using cyravik.Services.History;
using cyravik.Services.RequestFilters;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using IAuthenticationModule = cyravik.Contract.Plugins.AuthenticationModulePlugin.IAuthenticationModule;

namespace cyravik.Services.UserManagement
{
    public class ChangePasswordService : dvBaseService
    {
        /// <summary>
        /// Control returns only after the unit of work has run, so the response carries whatever
        /// the inner steps set on it; Usersession stays null in the download-only path.
        /// </summary>
        public object Post(ChangePassword request)
        {
        
            
            var callerIpAddress = this.Request.RemoteIp;

            var username = string.Empty;

            AuthenticationUserLogin aul = null;

            Authenticationmoduleconfiguration amc = null;

            IAuthenticationModule iam = null;

            Usersessions us = null;

            var response = new ChangePasswordResponse();

            // SessionGuid is Guid.Empty and LogoutExistingSession is true, so the login after the
            // change is asked for a fresh session rather than the reuse of an existing one.
            var ai = new AuthenticationInformation
            {
                Values = new List<AuthenticationInformationValue>(),
                UiCulture = request.UiCulture,
                SessionType = request.SessionType,
                SessionGuid = Guid.Empty,
                LogoutExistingSession = true,
                CallingIpAddress = callerIpAddress
            };

            // When the caller supplies AuthenticationInformation, it is copied as given, and the
            // request's UserName, OldUserPassword and NewUserPassword are not read at all.
            if (request.AuthenticationInformation != null)
            {
                ai.Values = request.AuthenticationInformation.ToList();
            }
            else
            {
                ai.Values.Add(new AuthenticationInformationValue { FieldId = 1, FieldName = "Username", FieldType = "S", FieldValueString = request.UserName });
                ai.Values.Add(new AuthenticationInformationValue { FieldId = 2, FieldName = "Password", FieldType = "S", FieldValueString = request.OldUserPassword });
                ai.Values.Add(new AuthenticationInformationValue { FieldId = 2, FieldName = "Newpassword", FieldType = "S", FieldValueString = request.NewUserPassword });
            }

            // The match on field name ignores case ("username" and "UserName" both match), and the
            // first match wins; with no match, username keeps its initial value.
            var username_Information = ai.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME");

            if (username_Information != null)
            {
                username = username_Information.FieldValueString;
            }

            // This runs before the unit of work opens, using the username extracted above.
            InvalidLoginHandler.CheckUserLoginAndBlockOrPass(request.SystemReferenceId, username, request.UiCulture);

            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
            (_session, _business) =>
            {

                // An id of 0 or below falls back to the first active configuration with the
                // request's system reference and the standard module class, compared without case.
                // A positive id such as 5 selects configuration 5 by id alone, without checking
                // the system reference.
                if (request.AuthenticationModuleConfigurationId <= 0)
                {
                    amc = _business.AuthenticationModuleManagement
                                   .ActiveAuthenticationModuleConfigurations
                                   .FirstOrDefault(x => x.Systemreference == request.SystemReferenceId &&
                                                        x.Authenticationmoduleclass.ToUpper() == "CYRAVIK.AUTHENTICATIONMODULE.STANDARD");
                }
                else
                {
                    amc = _business.AuthenticationModuleManagement
                                   .ActiveAuthenticationModuleConfigurations
                                   .FirstOrDefault(x => x.Configurationid == request.AuthenticationModuleConfigurationId);
                }

                if (amc == null)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                       request.SystemReferenceId,
                                                       username,
                                                       request.UiCulture);
                }

                // The plugin instance is looked up in a process-wide collection keyed by
                // configuration id, not created for each request.
                iam = StaticObjects.AuthenticationModulePluginInstances[amc.Configurationid];

                if (iam == null)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                       request.SystemReferenceId,
                                                       username,
                                                       request.UiCulture);
                }

                // Modules that report CanChangePassword as false go down the same failure path as
                // a missing configuration or plugin.
                if (!iam.CanChangePassword)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                       request.SystemReferenceId,
                                                       username,
                                                       request.UiCulture);
                }

                // The plugin's InvalidUserLoginException is routed through InvalidLoginHandler
                // like the other checks; any other exception type is not caught here.
                try
                {
                    aul = iam.ChangePassword(ai);
                }
                catch (InvalidUserLoginException)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                       request.SystemReferenceId,
                                                       username,
                                                       request.UiCulture);
                }

                if (aul == null)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                       request.SystemReferenceId,
                                                       username,
                                                       request.UiCulture);
                }

                var addDownloadDocumentToken = !string.IsNullOrEmpty(request.DownloadDocumentIdentifier);

                var downloadDocumentType = dvExternalUserRelation.None;

                Objects downloadDocument = null;

                // The user is loaded from the id the plugin returned, not from the username in the
                // request.
                var user = _session.Get<Data.Dal.Objects>(aul.Userid);

                try
                {
                    // Sessions are removed and flushed before ExtendedUserLogin runs, so the
                    // deletions reach the database before the new session is created in the same
                    // unit of work.
                    _business.SessionManagement.RemoveAllSessionsForUser(user);

                    _session.Flush();

                    // Along with the session, ExtendedUserLogin reports which download document
                    // relation, if any, applies when a token was requested.
                    us = _business.UserManagement.ExtendedUserLogin(ai,
                                                                    aul,
                                                                    amc,
                                                                    iam,
                                                                    addDownloadDocumentToken,
                                                                    out downloadDocumentType,
                                                                    out downloadDocument);
                }
                catch (InvalidUserLoginException)
                {
                    _log.ErrorFormat("Login denied for user {0}, ID {1}",
                                                                 aul.Username,
                                                                 aul.Userid);
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                                       request.SystemReferenceId,
                                                                       username,
                                                                       request.UiCulture);
                }



                if (us != null)
                {
                    response.Usersession = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoUsersessions>(us);

                    // The cookie path is built from the HTTPS alias, for example "app" gives
                    // "/app/".
                    var path = $"/{StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName}/";

                    // HttpOnly keeps the cookie away from page scripts, and Secure limits it to
                    // HTTPS requests.
                    var sessionCookie = new Cookie("Sessionguid", response.Usersession.Sessionguid, path)
                    {
                        HttpOnly = true,
                        Secure = true
                    };

                    Response.SetCookie(sessionCookie);

                    // The user is reloaded by the id stored on the new session, which feeds the
                    // event log entry.
                    user = _session.Get<Objects>(us.User);

                   
                    EventLogger.LogEvent(_session, 
                                         user, 
                                         0, 
                                         null, 
                                         $"Change password from {callerIpAddress}", 
                                         us, 
                                         Contract.Common.dvEvent.UserLogin);
                }
                else
                {
                    // Without a session, the call still counts as success when a download token
                    // was requested. The event is then logged against a temporary session object
                    // built from the user's id, parent and name, and no cookie is set.
                    if (addDownloadDocumentToken)
                    {
                        user = _session.Get<Objects>(aul.Userid);

                        var sessionTemp = new Usersessions
                        {
                            User = user.Objectid,
                            Usergroup = user.Parentobject,
                            Userloginname = user.Name
                        };

                        
                        EventLogger.LogEvent(_session, 
                                             user, 
                                             0, 
                                             null, 
                                             $"Change password from {callerIpAddress}", 
                                             sessionTemp, 
                                             Contract.Common.dvEvent.UserLogin);

                    }
                    else
                    {
                        _log.DebugFormat("ChangePassword failed for user {0} while changing password.", username);
                        
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                                           request.SystemReferenceId,
                                                                           username,
                                                                           request.UiCulture);
                    }
                }

                // A token is fetched only when ExtendedUserLogin reported a relation and the
                // caller asked for one; an empty token is treated as a failed change.
                if (downloadDocumentType != dvExternalUserRelation.None &&
                    addDownloadDocumentToken)
                {
                    var downloadTokenTemp = _business.Downloads.GetDownloadDocumentToken(downloadDocument,
                                                                                         request.DownloadDocumentIdentifier);

                    if (string.IsNullOrEmpty(downloadTokenTemp))
                    {
                        _log.DebugFormat("ChangePassword failed for user {0}.", username);
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this,
                                                                           request.SystemReferenceId,
                                                                           username,
                                                                           request.UiCulture);

                    }
                    else
                    {
                        response.DownloadDocumentToken = downloadTokenTemp;
                        response.DownloadDocumentIdentifier = request.DownloadDocumentIdentifier;

                    }
                }



            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
