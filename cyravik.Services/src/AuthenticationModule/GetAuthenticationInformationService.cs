/*
 * Serves the anonymous first step of a login. It checks that a plugin instance is loaded for the
 * configuration id and that the business layer returns the configuration for the caller's IP
 * address, then answers by external login phase. Phase 1 starts an OAuth context and returns two
 * URLs built from it. Phase 2 renders an HTML page whose button links back here without a phase.
 * Any other phase either redirects a GET to the provider's login page or returns the plugin's own
 * authentication information. Failures raise InvalidClientTypeException with a message localized
 * from the parent of the request culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using cyravik.AdminContract;
using cyravik.Branding;
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Contract.Operations.Web;
using cyravik.Data.Dal;
using cyravik.Services.AuthenticationModule.OAuth;
using cyravik.Services.Branding;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Resources;
using ServiceStack;

namespace cyravik.Services.AuthenticationModule
{
    public class GetAuthenticationInformationService : dvBaseService
    {
        public object Get(GetAuthenticationInformation request)
        {
            return Post(request);
        }

        public object Post(GetAuthenticationInformation request)
        {
            // The parsed remote address is handed to GetAuthenticationModule, both here and in
            // CreateExternalLoginPageResult, so the configuration lookup is made for the caller's
            // address.
            var remoteIpAddr = IpAddressHelper.GetIpAddressFromString(Request.RemoteIp);
            var response = new GetAuthenticationInformationResponse();
            // Only negative client types are rejected here; zero passes on to the plugin calls.
            if (request.ClientType < 0)
            {
                var message = LocalizedMessageHelper.GetMessage(
              new Usersessions() { UiCulture = Culture.Parent.ToString() },"GetAuthenticationInformation","GetAuthenticationInformation_InvalidClientTypeException");                                                              
                throw new InvalidClientTypeException("anonymous",message);
            }
            
            // An id without a loaded plugin instance goes straight to the not-found error at the
            // end, before any unit of work is started.
            if (StaticObjects.AuthenticationModulePluginInstances.ContainsKey(request.AuthenticationModuleConfigurationId))
            {
                UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
                {
                    var authconf = _business.AuthenticationModuleManagement.GetAuthenticationModule(remoteIpAddr, request.AuthenticationModuleConfigurationId);
                    // The returned entity serves only as an existence check; a null result ends
                    // the request with the same localized error as an id with no loaded plugin.
                    if (authconf == null)
                    {
                        var message = LocalizedMessageHelper.GetMessage(
                            new Usersessions() { UiCulture = Culture.Parent.ToString() },"GetAuthenticationInformation", "GetAuthenticationInformation_AuthenticationConfigurationNotFoundException", request.AuthenticationModuleConfigurationId,request.ClientType);                                                              
                        throw new InvalidClientTypeException("anonymous", message);
                    }
                }, IsolationLevel.ReadUncommitted);
                
                var authenticationModule = StaticObjects.AuthenticationModulePluginInstances[request.AuthenticationModuleConfigurationId];
                if (request.ExternalLoginPhase == 1)
                {
                    //INITIALIZING AN EXTERNLOGIN REQUEST
                    var extLoginContext = authenticationModule.InitializeOAuthLogin(request.ClientType, Culture.Parent.ToString());
                    _log.Debug("OAuth login request initialised (ExternalLoginPhase=1)");
                    // The context returned by InitializeOAuthLogin ties both URLs together.
                    // ExternalLoginUrl re-enters this service with externalLoginPhase=2 and that
                    // context. InternalLoginUrl passes the same value to userlogin as state, with
                    // waitForExternalLogin=true.
                    return new GetAuthenticationInformationResponse() { 
                    AuthenticationInformation=new Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformation() {                    
                        Values=new List<Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformationValue>() { new Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformationValue() { 
                            FieldName="ExternalLoginUrl",
                            FieldType="S",
                            FieldValueString= $"getauthenticationinformation?clienttype={request.ClientType}&AuthenticationModuleConfigurationId={request.AuthenticationModuleConfigurationId}&externalLoginContext={extLoginContext}&externalLoginPhase=2" 
                            }, new Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformationValue() { 
                            FieldName="InternalLoginUrl",
                            FieldType="S",
                            FieldValueString= $"userlogin?state={extLoginContext}&waitForExternalLogin=true"                                
                        } }
                    }};
                }
                else if (request.ExternalLoginPhase == 2)
                {
                    //START LOGIN REQUEST FROM LOCAL PROGRAM BY CHROME/FIREFOX/INTERNET EXPLORER TO SERVICE
                    _log.Debug("OAuth ExternLoginPage for desktop client (ExternalLoginPhase=2)");
                    // Phase 2 answers with a rendered page rather than the usual response DTO.
                    return CreateExternalLoginPageResult(request, remoteIpAddr);
                }
                else
                {
                    // Only GET requests to modules that set RedirectToLoginPage are redirected; a
                    // POST, or a module without that flag, falls through to the plugin's
                    // authentication information.
                    if (authenticationModule.RedirectToLoginPage && Request.Verb == "GET")
                    {
                        _log.Debug("OAuth redirecting to OAuth provider login page");
                        var externLoginContext = request.ExternalLoginContext;
                        // A request that arrives without a context gets a fresh one from the
                        // plugin before the cached OAuth request is fetched by it.
                        if (externLoginContext == Guid.Empty)
                        {
                            externLoginContext = authenticationModule.InitializeOAuthLogin(request.ClientType, Culture.Parent.ToString());
                        }
                        var cachedRequest = OAuthHelper.GetCachedOAuthRequest(externLoginContext);

                        // takes the redirectUrl from get parameters. this is the new called url for login. ( GetAuthenticationInformation )                    
                        var referrerUri = Request.GetQueryStringOrForm("redirectUrl");
                        Uri newReferrerUri = null;
                        // An explicit redirectUrl parameter takes precedence over the request's
                        // UrlReferrer when setting the referrer on the cached OAuth request.
                        if (string.IsNullOrEmpty(referrerUri))
                        {
                            newReferrerUri = Request.UrlReferrer;
                        }
                        else
                        {
                            newReferrerUri = new Uri(referrerUri);
                        }
                        cachedRequest.SetReferrerUri(newReferrerUri);


                        var userLoginUti = Request.GetQueryStringOrForm("redirectUserLoginUrl");
                        // The user login URI is set only when redirectUserLoginUrl is supplied;
                        // otherwise the cached request is left as it was.
                        if (!string.IsNullOrEmpty(userLoginUti))
                        {
                            cachedRequest.SetUserLoginUri(new Uri(userLoginUti));
                        }
                        
                        // A 302 whose Location comes from the plugin, built from the same context,
                        // sends the browser to the provider's login page.
                        var redirectResponse = new HttpResult();
                        redirectResponse.Status = (int)HttpStatusCode.Redirect;
                        redirectResponse.Headers.Add(HttpHeaders.Location, authenticationModule.GetRedirectToLoginPageUri(externLoginContext));
                        return redirectResponse;
                    }

                    // This is the only branch that fills the response DTO; the other branches
                    // return their own objects.
                    response.AuthenticationInformation = authenticationModule.GetAuthenticationInformation(request.ClientType, Culture.Parent.ToString());
                }

            }
            else
            {
                var message = LocalizedMessageHelper.GetMessage(
                        new Usersessions() { UiCulture = Culture.Parent.ToString() }, "GetAuthenticationInformation", "GetAuthenticationInformation_AuthenticationConfigurationNotFoundException", request.AuthenticationModuleConfigurationId, request.ClientType);
                throw new InvalidClientTypeException("anonymous", message);
            }
            return response;
        }

        /// <summary>
        /// Builds the phase 2 page model: product title, brand colors, a services URL prefix, a
        /// culture for the texts, a localized button label naming the module, and a link back to
        /// this service. The result is rendered with the ExternalLogin view.
        /// </summary>
        private HttpResult CreateExternalLoginPageResult(GetAuthenticationInformation request, IPAddress remoteIpAddr)
        {
            var response = new HttpResult();
            var exRes = new Web_ExternalLoginResponse();
            exRes.Title = ServerBrandManager.GlobalProfile.ProductName;

            // Keeps the six hex digits of each configured color without the leading #. A setting
            // that does not match yields an empty string, because the value of an unmatched group
            // is empty.
            var hexMatch = new Regex("^#?([0-9a-fA-f]{6})$");
            exRes.Color1 = hexMatch.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color1).Groups[1].Value;
            exRes.Color2 = hexMatch.Match(StaticObjects.CurrentSettings.CurrentBaseSettings.Color2).Groups[1].Value;
            // Example: an HttpsAliasName of portal gives /portal/services.
            exRes.UrlPrefix = "/" + StaticObjects.CurrentSettings.CurrentBaseSettings.HttpsAliasName + "/services";
            string userCultureRaw;
            try
            {
                // A Language cookie takes precedence over Accept-Language, of which only the first
                // comma-separated entry is used. Any exception while reading either falls back to
                // en.
                if (Request.Cookies.ContainsKey("Language"))
                {
                    userCultureRaw = Request.Cookies["Language"].Value;
                }
                else
                {
                    userCultureRaw = Request.Headers["Accept-Language"].Split(',')[0];
                }
            }
            catch (Exception)
            {
                userCultureRaw = "en";
            }
            var ci = new CultureInfo(userCultureRaw);
            // de-CH is kept in full; every other culture is cut to its two-letter language, so
            // fr-FR becomes fr and de-DE becomes de.
            if (ci.Name.EqualsIgnoreCase("de-CH"))
            {
                exRes.Culture = "de-CH";
            }
            else
            {
                exRes.Culture = ci.TwoLetterISOLanguageName;
            }

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var authConf = _business.AuthenticationModuleManagement.GetAuthenticationModule(remoteIpAddr, request.AuthenticationModuleConfigurationId);
                // The label resource is read in the culture ci chosen above, not the request
                // culture, and the module's name is formatted into it.
                exRes.RedirectButtonText = string.Format(Messages.ResourceManager.GetString("UserLogin_ContinueWithExternalLogin", ci), authConf.Authenticationmodulename);
            }, IsolationLevel.ReadUncommitted);

            // The link carries this request's context but no externalLoginPhase. Following it
            // therefore re-enters Post in its last branch unless the missing parameter binds to 1
            // or 2, and a GET there redirects to the provider when the module sets
            // RedirectToLoginPage.
            exRes.RedirectUrl = $"getauthenticationinformation?clienttype={request.ClientType}&AuthenticationModuleConfigurationId={request.AuthenticationModuleConfigurationId}&externalLoginContext={request.ExternalLoginContext}";
            var result = new HttpResult(exRes);
            result.View = "ExternalLogin";
            return result;
        }
    }
}
