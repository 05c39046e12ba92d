/*
 * Handles user login and logout over HTTP. UserLoginService.Post has two paths. With a "state"
 * parameter it resumes a cached OAuth request: it gathers the provider's callback parameters, then
 * hands them to a waiting desktop client, redirects a mobile client, or turns them into login
 * fields. Either way it then runs the normal login. That login builds AuthenticationInformation,
 * resolves an authentication module configuration and its plugin, and logs in or reactivates
 * through the plugin. BusinessUserManagement.ExtendedUserLogin then creates the user session,
 * which is cached and written to cookies. UserLogoutService disconnects or deletes a session and
 * expires the session cookie.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using System.Web;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Web;
using System.Threading;
using System.Data;

using cyravik.Services.Common;
using cyravik.Contract;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Operations.Web;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Data.Dal;
using cyravik.Contract.Dto;

using cyravik.Services.AuthenticationModule;
using cyravik.Services.ServerEvents;
using cyravik.Services.AuthenticationModule.OAuth;
using System.Globalization;
using System.Text.RegularExpressions;
using cyravik.Services.Resources;
using System.Web.UI;
using cyravik.Services.Branding;
using cyravik.Services.Helper;
using cyravik.Services.Security;
using System.Runtime.Caching;

namespace cyravik.Services.UserManagement
{
    /// <summary>
    /// Login endpoint. Every failure is reported through
    /// InvalidLoginHandler.RaiseInvalidUserLoginException, keyed on system reference, username and
    /// UI culture.
    /// </summary>
    [cyravik.Services.RequestFilters.Supports2FA]
    public class UserLoginService : dvBaseService
    {
        /// <summary>
        /// GET is forwarded to Post, so the same logic handles form posts and query-string requests
        /// such as provider redirects.
        /// </summary>
        public object Get(UserLogin request)
        {
            return Post(request);
        }
        /// <summary>
        /// The result depends on the path taken. It can be a UserLoginResponse, an HttpResult with
        /// status 408, an HttpResult rendering the "ExternalLogin" view, or the string "FOUND"
        /// after a mobile redirect. On an OAuth continuation error it is the error view, or null if
        /// building that view fails.
        /// </summary>
        public object Post(UserLogin request)
        {
            object result = null;

            // This is the caller's address by default. A pending two-factor validation may replace
            // it with the address of the original request.
            var remoteIpAddr = IpAddressHelper.GetIpAddressFromString(Request.RemoteIp);

            string state = Request.GetQueryStringOrForm("state");

            string oauthLoginResult = null;

            // When a state value is present, the request is an OAuth continuation. That flag also
            // decides, in the final catch, whether errors become an error page instead of being
            // rethrown.
            bool continuation = !string.IsNullOrEmpty(state);

            if (continuation)
            {
                try
                {

                    // The cached OAuth request is looked up by the state value. A null result
                    // leads to the ApplicationException below, which the catch at the end of this
                    // block turns into an invalid-login report.
                    var oauthData = OAuthHelper.GetCachedOAuthRequest(state);

                    if (oauthData != null)
                    {
                        

                        // Query-string parameters are added first, then form parameters.
                        // NameValueCollection.Add appends to an existing key, so a key sent both
                        // ways reads back comma-joined: code=a in the query and code=b in the form
                        // give "a,b".
                        NameValueCollection finalAccessUriParameters = new NameValueCollection();

                        if (Request.QueryString != null) 
                        {
                            foreach (string key in Request.QueryString.AllKeys)
                            {
                                string val = Request.QueryString[key];
                                finalAccessUriParameters.Add(key, val);
                            }
                        }



                        if (Request.FormData != null)
                        {
                            foreach (string key in Request.FormData.AllKeys)
                            {
                                string val = Request.FormData[key];
                                finalAccessUriParameters.Add(key, val);
                            }
                        }
                        // Desktop logins take two requests. The browser callback
                        // (WaitForExternalLogin false) stores the parameters on the cached OAuth
                        // object and gets a success page. The desktop client's request
                        // (WaitForExternalLogin true) polls that same object and then continues
                        // with the login below.
                        if (oauthData.ClientType == (int)cyravik.Contract.Common.dvSessionType.Desktop)
                        {
                            if (request.WaitForExternalLogin)
                            {
                                // The wait holds this request thread for at most about 20 seconds,
                                // checking once per second whether the callback has stored its
                                // parameters.
                                var endWait = DateTime.Now.AddSeconds(20);

                                while (DateTime.Now < endWait)
                                {
                                    if (oauthData.FinalUriParameters != null && oauthData.FinalUriParameters.Count > 0)
                                    {
                                        finalAccessUriParameters = oauthData.FinalUriParameters;
                                        break;
                                    }

                                    Thread.Sleep(1000);
                                }

                                // This is checked again after the loop, so a loop that ended by
                                // timeout, not by break, returns 408 without attempting a login.
                                if (oauthData.FinalUriParameters == null || oauthData.FinalUriParameters.Count == 0)
                                {
                                    result = new HttpResult("Timeout", HttpStatusCode.RequestTimeout);
                                    return result;
                                }
                            }
                            else
                            {
                                // This request only stores the parameters for the waiting desktop
                                // request; it performs no login itself.
                                oauthData.SetFinalUriParameters(finalAccessUriParameters);

                                Web_ExternalLoginResponse finalResponse = new Web_ExternalLoginResponse();

                                finalResponse.Title = ServerBrandManager.GlobalProfile.ProductName;


                                // The regex accepts a six-character colour value with an optional
                                // leading '#' and keeps it without the '#': "#1A2B3C" becomes
                                // "1A2B3C". A value that does not match yields an empty string,
                                // because Groups[1] of a failed match is empty.
                                var getter = new Regex("^#?([0-9a-fA-f]{6})$");
                                finalResponse.Color1 = getter.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
                                finalResponse.Color2 = getter.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
                                finalResponse.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";

                                string propedCulture;

                                 // The culture comes from the "Language" cookie when present, else
                                 // from the first Accept-Language entry ("de-DE,de;q=0.9" gives
                                 // "de-DE"). Any exception here, such as a missing header, falls
                                 // back to "en".
                                 try
                                {
                                    if (Request.Cookies.ContainsKey("Language"))
                                    {
                                        propedCulture = Request.Cookies["Language"].Value;
                                    }
                                    else
                                    {
                                        propedCulture = Request.Headers["Accept-Language"].Split(',')[0];
                                    }
                                }
                                catch (Exception)
                                {
                                    propedCulture = "en";
                                }
                                 
                                // The constructor sits outside the try above. A culture name it
                                // rejects therefore propagates to the catch that ends this
                                // continuation block.
                                var curCulture = new System.Globalization.CultureInfo(propedCulture);

                                // Only "de-CH" keeps its full name. Every other culture is reduced
                                // to its two-letter language: "de-DE" becomes "de", "en-US"
                                // becomes "en".
                                if (curCulture.Name.EqualsIgnoreCase("de-CH"))
                                {
                                    finalResponse.Culture = "de-CH";
                                }
                                else
                                {
                                    finalResponse.Culture = curCulture.TwoLetterISOLanguageName;
                                }

                                finalResponse.MessageText = Resources.Messages.ResourceManager.GetString("UserLogin_ExternalLoginSuccessful", curCulture);

                                result = new HttpResult(finalResponse)
                                {
                                    View = "ExternalLogin"
                                };

                                return result;

                            }
                        }

                        // The OAuth data is rewritten into an ordinary login request. The module
                        // comes from the plugin's host, the session type from the client type, and
                        // each collected parameter becomes a string field named after its key.
                        request.AuthenticationModuleConfigurationId = oauthData.OAuthPluginInstance.AuthenticationModuleHost.AuthenticationModuleConfigurationId;
                        request.SessionType = oauthData.ClientType;
                        request.AuthenticationInformation = new List<AuthenticationInformationValue>();

                        // Enumerating a NameValueCollection yields its keys; the indexer returns
                        // the (possibly comma-joined) value.
                        foreach (string val in finalAccessUriParameters)
                        {
                            string valstr = finalAccessUriParameters[val];

                            request.AuthenticationInformation.Add(new AuthenticationInformationValue() { FieldName = val, FieldType = "S", FieldValueString = valstr });
                        }

                        // The referrer is remembered so that a successful web session is
                        // redirected back to it near the end of Post.
                        oauthLoginResult = oauthData.ReferrerUri.AbsoluteUri;
                        request.LogoutExistingSession = true;

                        if (oauthData.ClientType == (int)cyravik.Contract.Common.dvSessionType.Mobile && oauthData.UserLoginUri != null)
                        {
                            // redirect to mobile client

                            UriBuilder redirectUrl = new UriBuilder(oauthData.UserLoginUri.AbsoluteUri);
                            // Parsing the client URI's existing query keeps its parameters. The
                            // module id and the login fields, serialized as a JSON object, are
                            // added alongside them.
                            var uriquery = HttpUtility.ParseQueryString(redirectUrl.Query);

                            uriquery["AuthenticationModuleConfigurationId"] = oauthData.OAuthPluginInstance.AuthenticationModuleHost.AuthenticationModuleConfigurationId.ToString();

                            Dictionary<string, string> loginFormDat = new Dictionary<string, string>();

                            foreach (var loginForm in request.AuthenticationInformation)
                            {
                                // The indexer overwrites, so if a field name occurs twice only its
                                // last value goes into the JSON.
                                loginFormDat[loginForm.FieldName] = loginForm.FieldValueString;
                            }

                            var loginFormJson = loginFormDat.ToJson();

                            uriquery["loginFormData"] = loginFormJson;

                            redirectUrl.Query = uriquery.ToString();



                            _log.Debug("Redirecting successful mobile userlogin to url set by client application");

                            Response.RedirectToUrl(redirectUrl.ToString());

                            // A mobile client is redirected with its login data instead of being
                            // logged in by this request. "FOUND" is the body returned with that
                            // redirect.
                            result = "FOUND";

                            return result;

                        }




                    }
                    else
                    {
                        throw new ApplicationException("UserLogin: found state parameter " + state + ", but could not process further OAuth data");
                    }
                }
                catch (Exception)
                {
                    // Any failure while resuming OAuth is reported as an invalid login. The state
                    // value goes in the username position and the culture is fixed to "en-GB".
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, state, "en-GB");
                }
            }

            // For a pending two-factor validation, the header carries the id of the cached
            // original request. Its remote address is used from here on, for module selection and
            // as CallingIpAddress.
            if (Request.Headers.AllKeys.Contains("ITEM_2FAVALIDATION"))
            {
                string tokenid = Request.Headers["ITEM_2FAVALIDATION"];

                var cachedRequest2FA = BusinessTwoFactorAuthentication.GetCacheObjectByInternalGuid(tokenid);

                if (cachedRequest2FA != null)
                {
                    remoteIpAddr = IpAddressHelper.GetIpAddressFromString(cachedRequest2FA.BaseRequest.RemoteIp);
                }
            }


            string username = string.Empty;
            string reactivationCode = string.Empty;

            cyravik.Contract.Plugins.AuthenticationModulePlugin.AuthenticationUserLogin aul = null;
            cyravik.Data.Dal.Authenticationmoduleconfiguration amc = null;
            cyravik.Contract.Plugins.AuthenticationModulePlugin.IAuthenticationModule iam = null;
            

            cyravik.Data.Dal.Usersessions us = null;


            try
            {
                #region "Basic User Login"
                UserLoginResponse response = new UserLoginResponse();

                // This object carries everything the authentication module and ExtendedUserLogin
                // need. CallingIpAddress reflects any two-factor substitution made above.
                AuthenticationInformation ai = new AuthenticationInformation()
                {
                    Values = new List<AuthenticationInformationValue>(),
                    UiCulture = request.UiCulture, // request.UiCulture specified from the client calling us
                    SessionType = request.SessionType,
                    SessionGuid = request.SessionGuid,
                    LogoutExistingSession = request.LogoutExistingSession,
                    CallingIpAddress = remoteIpAddr.ToString()
                };

                // Explicit fields, from the client or from OAuth above, take precedence. Only when
                // none were sent are UserName and UserPassword turned into fields 1 and 2.
                if (request.AuthenticationInformation != null)
                {
                    ai.Values = request.AuthenticationInformation.ToList();
                }
                else
                {
                    ai.Values.Add(new AuthenticationInformationValue() { FieldId = 1, FieldName = "Username", FieldType = "S", FieldValueString = request.UserName });
                    ai.Values.Add(new AuthenticationInformationValue() { FieldId = 2, FieldName = "Password", FieldType = "S", FieldValueString = request.UserPassword });
                }

                // The token is read from the "_rt" cookie. If it is missing or empty, the
                // reactivation cookies are cleared and the login is rejected; username is still
                // empty at that point.
                if (request.UseReactivationToken)
                {
                    string reactivationToken = null;

                    if (Request.Cookies.ContainsKey("_rt"))
                    {
                        reactivationToken = Request.Cookies["_rt"].Value;
                    }

                    if (!string.IsNullOrEmpty(reactivationToken))
                    {
                        ai.Values.Add(new AuthenticationInformationValue() { IsReactivationToken = true, FieldType = "S", FieldValueString = reactivationToken });
                    }
                    else
                    {
                        ReactivationCookieHelper.ClearReactivationCookies(Response, request.SystemReferenceId);
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                    }
                }

                // A reactivation token may also arrive among the client-supplied fields, flagged
                // IsReactivationToken. Either source sets reactivationCode.
                var tokenProp = ai.Values.FirstOrDefault(x => x.IsReactivationToken);

                if (tokenProp != null && !string.IsNullOrEmpty(tokenProp.FieldValueString))
                {
                    reactivationCode = tokenProp.FieldValueString;
                }

                // The username is the value of the first field named "username" in any letter
                // case. It is used only for block checks, failure reports and logging.
                if (ai.Values.Exists(x => !string.IsNullOrEmpty(x.FieldName)))
                {
                    var uname = ai.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME");
                    // Check block or Pass
                    if (uname != null)
                    {
                        username = uname.FieldValueString;
                    }
                }

                // The block check runs before any module is contacted, so a blocked username never
                // reaches the authentication plugin.
                InvalidLoginHandler.CheckUserLoginAndBlockOrPass(request.SystemReferenceId, username, request.UiCulture);

                // The reactivatable session found by the code supplies the module configuration id
                // and the user. These replace whatever the request carried, and aul is pre-filled
                // for the plugin's Reactivate call. A stored id of zero or less is rejected.
                UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                {
                    var bsm = new BusinessSessionManagement(_session);

                    if (!string.IsNullOrEmpty(reactivationCode))
                    {
                        cyravik.Data.Dal.Usersessions reactivationSession = bsm.GetReactivatableSession(reactivationCode);

                        if (reactivationSession == null)
                        {
                            InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                        }

                        request.AuthenticationModuleConfigurationId = reactivationSession.AuthenticationModuleConfigurationId;
                        if (request.AuthenticationModuleConfigurationId <= 0)
                        {
                            InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                        }

                        aul = new AuthenticationUserLogin() { Username = reactivationSession.Userloginname, Userid = reactivationSession.User };
                    }



                }, IsolationLevel.ReadUncommitted);

                // An id of zero or less selects the first standard module for this address and
                // system reference; otherwise the given id is looked up for this address. Any
                // exception leaves amc null, which is rejected below.
                UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                {
                    var bam = new BusinessAuthenticationModuleManagement(_session);

                    try
                    {
                        if (request.AuthenticationModuleConfigurationId <= 0)
                        {
                            amc = bam.GetFirstStandardAuthenticationModuleConfiguration(remoteIpAddr, request.SystemReferenceId);
                        }
                        else
                        {
                            amc = bam.GetAuthenticationModule(remoteIpAddr, request.AuthenticationModuleConfigurationId);
                        }
                    }
                    catch (Exception)
                    {
                        amc = null;
                        _log.Warn("Could not determine a valid AuthenticationModuleConfiguration. This error usually occurs when the server was started on a different database and the client hasn't been reloaded...");
                    }
                },IsolationLevel.ReadUncommitted);


                // A system reference of 0 means none was given, so the module's own is adopted.
                // Request 0 with module system 5 becomes 5 and passes; request 3 with module
                // system 5 is rejected.
                if (amc != null && request.SystemReferenceId == 0)
                    request.SystemReferenceId = amc.Systemreference;

                if (amc == null || amc.Systemreference != request.SystemReferenceId)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                }

                // Plugin instances are looked up by the configuration's id. The index into the
                // collection requires that amc was resolved above.
                iam = StaticObjects.AuthenticationModulePluginInstances[amc.Configurationid];

                if (iam == null)
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                
                // There are three cases. No reactivation code leads to Login. A code with a module
                // that cannot reactivate this session type also leads to Login; then ai still
                // contains the token field. A code with a module that can reactivate leads to
                // Reactivate, using the user taken from the stored session.
                if (string.IsNullOrEmpty(reactivationCode) || !iam.ReactivationSupported(ai.SessionType))
                {
                    try
                    {
                        // Only InvalidUserLoginException from the plugin is mapped to an invalid
                        // login here. Other exceptions reach the outer catch.
                        aul = iam.Login(ai);
                    }
                    catch (InvalidUserLoginException)
                    {
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                    }

                    if (aul == null)
                    {
                        _log.DebugFormat("Module login failed for user {0}.", username);
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                    }
                    else
                    {
                        _log.DebugFormat("External Login successful for user {0} in system {1}", aul.Username, amc.Systemreference);
                    }
                }
                else if (!string.IsNullOrEmpty(reactivationCode) || iam.ReactivationSupported(ai.SessionType))
                {
                    aul = iam.Reactivate(aul);

                    if (aul == null)
                    {
                        _log.DebugFormat("Module reactivation failed for user {0}.", username);
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                    }
                }

                // For a document download, a null session from ExtendedUserLogin is not treated as
                // a failure, since the download token below can be the only result.
                bool isDownloadDocumentRequest = !string.IsNullOrEmpty(request.DownloadDocumentIdentifier);
                dvExternalUserRelation isExternalUser = dvExternalUserRelation.None;
                cyravik.Data.Dal.Objects externalUser = null;

                try
                {
                    UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                    {
                        var bum = new BusinessUserManagement(_session);

                        // Creates the user session from the module's login result. It also reports
                        // whether the user is external and, if so, which object represents them.
                        us = bum.ExtendedUserLogin(ai, // AuthenticationInformation
                                               aul, // AuthenticationUserLogin
                                               amc,  // Authenticationmoduleconfiguration
                                               iam, // AuthenticationModule
                                               isDownloadDocumentRequest,
                                out isExternalUser, out externalUser); // Is this a user only allowed to issue downloads?

                    }, IsolationLevel.ReadUncommitted);
                }
                catch (InvalidUserLoginException)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                }
                catch (LoginRejectedException)
                {
                    throw;
                }
                catch (Exception)
                {
                    InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                }

                if (us != null)
                {
                    response.Usersession = StaticObjects.AutoMapperInstance.Map<dtoUsersessions>(us);
                }
                else
                {
                    // A null session is accepted only for download requests; otherwise the login
                    // fails here.
                    if (!isDownloadDocumentRequest)
                    {
                        _log.DebugFormat("ExtendedUserLogin failed for user {0}.", username);
                        InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                    }
                }

                // Only an external user asking for a specific document gets a download token. An
                // empty token is treated as a failed login.
                if (isExternalUser != dvExternalUserRelation.None && isDownloadDocumentRequest)
                {
                    UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                    {
                        var downloadToken = _business.Downloads.GetDownloadDocumentToken(externalUser, request.DownloadDocumentIdentifier);

                        if (string.IsNullOrEmpty(downloadToken))
                        {
                            _log.DebugFormat("ExtendedUserLogin failed for user {0}.", username);
                            InvalidLoginHandler.RaiseInvalidUserLoginException(this, request.SystemReferenceId, username, request.UiCulture);
                        }
                        else
                        {
                            response.DownloadDocumentToken = downloadToken;
                            response.DownloadDocumentIdentifier = request.DownloadDocumentIdentifier;
                        }
                    }, IsolationLevel.ReadUncommitted);
                }

                if (response.Usersession != null)
                {
                    // The session is cached in ServiceStack for 20 minutes. The numeric user id
                    // serves as both UserName and UserAuthId; the login name is kept as
                    // DisplayName.
                    var cachedSession = new ServiceStackStandardUserSession()
                    {
                        UserName = response.Usersession.User.ToString(),
                        UserAuthId = response.Usersession.User.ToString(),
                        ActiveUserSession = us,
                        DisplayName = response.Usersession.Userloginname,
                        IsAuthenticated = true
                    };

                    this.SaveSession(cachedSession, new TimeSpan(0, 20, 0));
                }

                if (response.Usersession != null)
                {
                    // The cookie is scoped to the "/alias/" path, so with alias "app" it is sent
                    // only under "/app/". It is HttpOnly and Secure. The logout service expires it
                    // under the same path.
                    string passedCookiePath = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/";

                    Cookie c = new Cookie("Sessionguid", response.Usersession.Sessionguid, passedCookiePath)
                    {
                        HttpOnly = true,
                        Secure = true
                    };

                    Response.SetCookie(c);

                    // A session that has a reactivation token gets it written to the reactivation
                    // cookies with the session's expiry. The token stays in the response body only
                    // for a two-factor validation request.
                    if (us != null && !string.IsNullOrEmpty(us.ReactivationToken))
                    {
                        ReactivationCookieHelper.SetReactivationCookies(Response, request.SystemReferenceId, us.ReactivationToken, us.Expires);

                        if (!Request.Headers.AllKeys.Contains("ITEM_2FAVALIDATION"))
                        {
                            response.Usersession.ReactivationToken = null;
                        }
                    }
                }

                // After an OAuth login, only web sessions are redirected to the remembered
                // referrer. Desktop and other clients receive the response object.
                if (!string.IsNullOrEmpty(oauthLoginResult))
                {
                    if (response.Usersession.Sessiontype == (int)cyravik.Contract.Common.dvSessionType.Web)
                    {
                        Response.RedirectToUrl(oauthLoginResult);
                    }
                }

                result = response;
                #endregion
            }
            catch (Exception e)
            {
                // A failed token-based login clears the reactivation cookies. Any failure while
                // clearing is ignored, so the handling below still runs.
                if (request.UseReactivationToken)
                {
                    try
                    {
                        ReactivationCookieHelper.ClearReactivationCookies(Response, request.SystemReferenceId);
                    }
                    catch { }

                    
                }

                // OAuth continuations run in a browser, so their errors are logged and rendered as
                // the ExternalLogin error page instead of being thrown. If even that fails, null
                // is returned. Other logins rethrow the original exception.
                if (continuation)
                {
                    _log.Error("Error during OAuth login", e);
                    try
                    {
                        Request.SetView("ExternalLogin");
                        result = CreateExternalLoginErrorResult(Request);
                    }
                    catch (Exception re)
                    {
                        _log.Debug("Error while creating oauth error response. Details:", re);
                    }
                }
                else
                {
                    throw;
                }
            }

            return result;
        }



        /// <summary>
        /// Builds the error page with the same branding, colours and culture rules as the success
        /// page in Post, plus a login link and HTTP 500. With alias "app" the link is
        /// "/app/services/web/".
        /// </summary>
        private HttpResult CreateExternalLoginErrorResult(IRequest httpReq)
        {
            Web_ExternalLoginResponse finalResponse = new Web_ExternalLoginResponse();

            finalResponse.Title = ServerBrandManager.GlobalProfile.ProductName;

            var getter = new Regex("^#?([0-9a-fA-f]{6})$");
            finalResponse.Color1 = getter.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            finalResponse.Color2 = getter.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
            finalResponse.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";

            string propedCulture;

            try
            {
                if (httpReq.Cookies.ContainsKey("Language"))
                {
                    propedCulture = httpReq.Cookies["Language"].Value;
                }
                else
                {
                    propedCulture = httpReq.Headers["Accept-Language"].Split(',')[0];
                }
            }
            catch (Exception)
            {
                propedCulture = "en";
            }

            var curCulture = new System.Globalization.CultureInfo(propedCulture);

            if (curCulture.Name.EqualsIgnoreCase("de-CH"))
            {
                finalResponse.Culture = "de-CH";
            }
            else
            {
                finalResponse.Culture = curCulture.TwoLetterISOLanguageName;
            }


            finalResponse.LoginUrl = finalResponse.UrlPrefix + "/web/";
            // Texts come from the web resource set for the culture chosen above. A key the
            // resource manager cannot find yields null text.
            finalResponse.LoginText = cyravik.Services.Resources.Web.ResourceManager.GetString("viewpage.logout.text", curCulture);

            finalResponse.MessageHeader = cyravik.Services.Resources.Web.ResourceManager.GetString("core.OAUTH_ERROR", curCulture);
            finalResponse.MessageText = cyravik.Services.Resources.Web.ResourceManager.GetString("core.OAUTH_ERROR_MESSAGE", curCulture);

            HttpResult result = new HttpResult(finalResponse)
            {
                View = "ExternalLogin",
                Status = 500,
                StatusCode = HttpStatusCode.InternalServerError,
                StatusDescription = Resources.Web.ResourceManager.GetString("viewpage.externalLogin.errorMessageHeader", curCulture)
            };

            return result;
        }





    }


    /// <summary>
    /// Logout endpoint; GET is forwarded to Post like the login service.
    /// </summary>
    public class UserLogoutService : dvBaseSessionSecuredService 
    {
        public object Get(UserLogout request)
        {
            return Post(request);
        }
        public object Post(UserLogout request)
        {
            var session = this.ActiveUserSession;


            UserLogoutResponse response = new UserLogoutResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // API users may not log out; for them the business layer's Throw is called with an
                // InvalidOperationException instead.
                if (!_business.AuthenticationModuleManagement.IsApiUser)
                {
                    // Without ClearReactivationToken the session is only disconnected. With it,
                    // the session is deleted and the reactivation cookies sent with this request
                    // are cleared.
                    if (!request.ClearReactivationToken)
                    {
                        _business.SessionManagement.DisconnectSession(request.SessionGuid);
                    }
                    else
                    {

                        _business.SessionManagement.DeleteSession(request.SessionGuid);

                        ReactivationCookieHelper.ClearReactivationCookiesFromRequest(Request, Response);
                    }
                        // Clear session cookie

                        string cookiePath = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/";

                        // The session cookie is overwritten empty, marked expired and dated to the
                        // epoch, under the same path used at login, so the browser drops it.
                        Cookie c = new Cookie("Sessionguid", "", cookiePath);
                        c.Expired = true;
                        c.Expires = new DateTime(1970, 1, 1);
                        Response.SetCookie(c);
                }
                else
                {
                    _business.Throw<Contract.Exceptions.InvalidOperationException>("UserLogout", "LogoutApiUserNotAllowed");
                }

            }, IsolationLevel.ReadUncommitted);

            // Success is set only after the unit of work returns, so the API-user rejection above
            // never reaches this line with a true result.
            response.Success = true;

            return response;
        }
    }



    /// <summary>
    /// Pairs two user session records, labelled main and sub; both are visible only inside this
    /// assembly.
    /// </summary>
    class SessionPair
    {
        internal cyravik.Data.Dal.Usersessions MainSession { get; set; }
        internal cyravik.Data.Dal.Usersessions SubSession { get; set; }
    }
}
