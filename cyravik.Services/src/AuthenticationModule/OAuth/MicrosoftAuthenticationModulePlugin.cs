/*
 * Adds "Sign in with Microsoft" to the host's authentication modules, using an OAuth code flow
 * through MicrosoftEntraIdOAuthHelper. InitializeOAuthLogin creates and caches an
 * OAuthRequestContext under a fresh id. GetRedirectToLoginPageUri then fetches that context and
 * builds the provider URL from it and this instance, so InitializeOAuthLogin must run first.
 * GetAuthenticationInformation describes the login button and, for portal clients, hidden fields
 * for the provider's reply. Login reads those fields back, finds the cached context by the state
 * value, redeems the code for an access token, loads the profile and maps it onto an
 * AuthenticationUserLogin.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Web;

namespace cyravik.Services.AuthenticationModule.OAuth
{
    [AuthenticationModuleInfo(AuthenticationModuleClass = "cyravik.AuthenticationModule.OAuth.Microsoft", AuthenticationModuleName = "Microsoft", AuthenticationModuleDescription = "Allows to \"Sign in with Microsoft\"")]
    class MicrosoftAuthenticationModulePlugin : IAuthenticationModule
    {
        /// <summary>
        /// Configuration handed over in Init and kept for the module's lifetime.
        /// </summary>
        private AuthenticationModuleConfig _config;

        #region Configuration

        /// <summary>
        /// The three Azure registration values below reach MicrosoftEntraIdOAuthHelper only through
        /// this instance, which both GetRedirectToLoginPageUri and Login pass to it.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 1, FieldName = "Microsoft_ApplicationId", FieldType = "S", FieldDescription = "ID of App Registration entry in Microsoft Azure Portal", FieldPrompt = "Microsoft Azure Application registration ID", Required = false, Visible = true, Position = 0)]
        public string Microsoft_ApplicationId { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 2, FieldName = "Microsoft_TenantId", FieldType = "S", FieldDescription = "ID of Azure tenant / organization", FieldPrompt = "Microsoft Azure Tenant/Organization ID", Required = false, Visible = true, Position = 1)]
        public string Microsoft_TenantId { get; set; }

        /// <summary>
        /// Only this field is marked Masked.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 3, FieldName = "Microsoft_AppSecret", FieldType = "S", FieldDescription = "Secret created in Azure App Registration. Make sure to use [value] from secret, not IDs.", FieldPrompt = "Microsoft Azure App Registration Secret", Required = false, Masked = true, Visible = true, Position = 2)]
        public string Microsoft_AppSecret { get; set; }


        /// <summary>
        /// When true, Login copies the flag into its result and also names one group for the
        /// account, equal to the host's module name.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 4, FieldName = "CreateUserIfNotFound", FieldType = "B", FieldDescription = "An account will be created if a particular user can be authenticated but is not found internally. A group needs to exist with the name of this authentication module", FieldPrompt = "Create user if not found", Required = false, Visible = true, Position = 3)]
        public bool CreateUserIfNotFound { get; set; }

        /// <summary>
        /// Zero, the int default when unset, is replaced by 30 days in
        /// GetSessionExpirationInterval.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 6, FieldName = "SessionExpirationInterval", FieldType = "N", FieldDescription = "After this timespan passed by the session will be deleted", FieldPrompt = "Session expires(minutes)", Required = false, Visible = true, Position = 5)]
        public int SessionExpirationInterval { get; set; }

        /// <summary>
        /// Zero is replaced by 20 minutes in GetSessionDisconnectionInterval.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 7, FieldName = "SessionDisconnectionInterval", FieldType = "N", FieldDescription = "After this timespan passed by the session will be disconnected", FieldPrompt = "Session disconnects(minutes)", Required = false, Visible = true, Position = 6)]
        public int SessionDisconnectionInterval { get; set; }

        #endregion

        public void Init(AuthenticationModuleConfig config)
        {
            _config = config;
        }

        public void UnInit()
        {

        }

        public IAuthenticationModuleHost AuthenticationModuleHost { get; set; }

        /// <summary>
        /// Builds a new three-entry list on every read, so a caller changing the result does not
        /// affect later reads.
        /// </summary>
        public List<SupportedClient> SupportedClients
        {
            get
            {
                var clients = new List<SupportedClient>();
                clients.Add(new SupportedClient { ClientType = (int)ClientType.DV5 });
                clients.Add(new SupportedClient { ClientType = (int)ClientType.DVWEB });
                clients.Add(new SupportedClient { ClientType = (int)ClientType.DVPORTAL });
                return clients;
            }
        }

        /// <summary>
        /// Fixed capability flags: no automatic login and no password change, but the module shows
        /// on the login screen.
        /// </summary>
        public bool AutoLoginSupported => false;
        public bool CanChangePassword => false;
        public bool ShowInLoginScreen => true;

        public bool UserManagementSupported => false;

        #region External Identity Provider Authentication / OAuth

        /// <summary>
        /// Starts a login attempt: the new context gets a random RequestId and is cached before
        /// that id is returned. The id is the key GetRedirectToLoginPageUri later uses, so this
        /// call has to come first.
        /// </summary>
        public Guid InitializeOAuthLogin(int clientType, string culture)
        {
            var requestContext = new OAuthRequestContext(this, clientType, culture);
            OAuthHelper.StoreRequestContextInCache(requestContext);
            return requestContext.RequestId;
        }

        public bool RedirectToLoginPage => true;

        /// <summary>
        /// Looks up the context cached by InitializeOAuthLogin, and lets
        /// MicrosoftEntraIdOAuthHelper build the provider URL from it and this instance's
        /// configuration.
        /// </summary>
        public string GetRedirectToLoginPageUri(Guid contextGuid)
        {
            var requestContext = OAuthHelper.GetCachedOAuthRequest(contextGuid);

            return MicrosoftEntraIdOAuthHelper.GetRedirectToLoginPageUrl(
                this, 
                requestContext);
        }

        #endregion
        public AuthenticationUserLogin ChangePassword(AuthenticationInformation changePasswordInformation)
        {
            throw new NotImplementedException();
        }

        public AuthenticationInformation GetAuthenticationInformation(int clientType, string culture)
        {
            var resourceManager = cyravik.Services.Resources.Plugins.StandardAuthenticationModulePlugin.ResourceManager;
            CultureInfo objCulture = new CultureInfo(culture);

            AuthenticationInformation retVal = new AuthenticationInformation();

            // Relative link behind the button. For example, clientType 3 with configuration id 7
            // gives
            // getauthenticationinformation?clienttype=3&AuthenticationModuleConfigurationId=7.
            var redirectTo = $"getauthenticationinformation?clienttype={clientType}&AuthenticationModuleConfigurationId={AuthenticationModuleHost.AuthenticationModuleConfigurationId}";
            // DV5 clients get externalLoginPhase=1 appended, so the example ends in
            // ...&AuthenticationModuleConfigurationId=7&externalLoginPhase=1. Other clients get
            // the link unchanged.
            if (clientType == (int)ClientType.DV5)
            {
                redirectTo += "&externalLoginPhase=1";
            }
            retVal.Values = new List<AuthenticationInformationValue>
            {
                new AuthenticationInformationValue
                {
                    // The single lookup label Microsoft and the single redirect link both sit at
                    // index 0 of their arrays, so they correspond by position.
                    FieldId = 1,
                    FieldName = "LoginButton",
                    FieldLookupType = dvFieldLookupType.CustomStaticRedirect,
                    IsListType = true,
                    FieldValueString = "webclient/cyravik/resources/images/cyravik/oauth_microsoft_light.png",
        
                    LookupValues = new [] { "Microsoft"},
                    ListValuesString = new [] { redirectTo },
                    FieldDescription = "",
                    FieldPrompt = "Sign in with Microsoft",
                    FieldType = "S",
                    Position = 0,
                    Required = true,
                    Visible = true
                }
            };
            
            // Portal clients also get three hidden, empty fields named state, code and
            // session_state. Login reads values back under these names, matching them
            // case-insensitively.
            if (clientType == (int)ClientType.DVPORTAL)
            {
                retVal.Values.Add(new AuthenticationInformationValue
                {
                    FieldId = 2,
                    FieldName = "state",
                    FieldType = "S",
                    Position = 1,
                    Visible = false
                });

                retVal.Values.Add(new AuthenticationInformationValue
                {
                    FieldId = 3,
                    FieldName = "code",
                    FieldType = "S",
                    Position = 2,
                    Visible = false
                });

                retVal.Values.Add(new AuthenticationInformationValue
                {
                    FieldId = 4,
                    FieldName = "session_state",
                    FieldType = "S",
                    Position = 3,
                    Visible = false
                });
            }

            // Sorts by Position, giving 0 to the button and 1 to 3 to the hidden fields. OrderBy
            // keeps entries with equal positions in insertion order.
            retVal.Values = retVal.Values.OrderBy(x => x.Position).ToList();

            return retVal;
        }

        public TimeSpan GetSessionExpirationInterval()
        {
            var configSessionExpirationInterval = SessionExpirationInterval;
            // Unset or zero falls back to 30 * 24 * 60 = 43200 minutes; negative values pass
            // through unchanged.
            if (SessionExpirationInterval == 0)
            {
                configSessionExpirationInterval = 30 * 24 * 60; // 30 days
            }

            // TimeSpan(hours, minutes, seconds) normalises minutes above 59, so 43200 becomes
            // 30.00:00:00 and 90 becomes 01:30:00.
            return new TimeSpan(0, configSessionExpirationInterval, 0);
        }

        public int GetSessionDisconnectionInterval()
        {
            var configSessionDisconnectionInterval = SessionDisconnectionInterval;
            // Zero yields 20. Any other value, including a negative one, is returned as
            // configured, in minutes per the field prompt.
            if (SessionDisconnectionInterval == 0)
            {
                configSessionDisconnectionInterval = 20;
            }

            return configSessionDisconnectionInterval;
        }

        public dvUsermanagementItem GetUsermanagementItem(string id)
        {
            throw new NotImplementedException();
        }

        public List<dvUsermanagementItem> GetUsermanagementList(string path, string queryTerm, dvUsermanagementItemType itemType)
        {
            throw new NotImplementedException();
        }

        public List<dvUsermanagementItem> GetUsermanagementPaths(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Completes the login from the provider reply. It collects state, code and session_state,
        /// resolves the cached context from state, redeems the code for an access token, loads the
        /// profile and returns the mapped user.
        /// </summary>
        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation)
        {
            string code = null;
            string session_state = null;
            string state = null;
            foreach (var lineInformation in loginInformation.Values)
            {
                // Uppercasing makes field names case-insensitive. A later duplicate overwrites an
                // earlier one, and a missing field leaves its variable null.
                switch (lineInformation.FieldName.ToUpper())
                {
                    case "SESSION_STATE":
                        session_state = lineInformation.FieldValueString;
                        break;
                    case "CODE":
                        code = lineInformation.FieldValueString;
                        break;
                    case "STATE":
                        state = lineInformation.FieldValueString;
                        break;
                }
            }

            // The state string from the reply selects which cached request context the code
            // belongs to.
            OAuthRequestContext requestContext = OAuthHelper.GetCachedOAuthRequest(state);

            // The code is redeemed using this instance's configuration and the context; the
            // returned token serves only to fetch the profile.
            string accessToken = MicrosoftEntraIdOAuthHelper.GetAccessToken(this, requestContext, code);
            MicrosoftEntraIdOAuthHelper.MicrosoftProfileResponse profile = MicrosoftEntraIdOAuthHelper.GetUserProfile(accessToken);

            // Groups stays null unless CreateUserIfNotFound is set; then it holds one group named
            // after the host's module name.
            List<AuthenticationGroupInformation> groups = null;
            if (CreateUserIfNotFound)
            {
                groups = new List<AuthenticationGroupInformation>
                {
                    new AuthenticationGroupInformation { Groupname = AuthenticationModuleHost.Authenticationmodulename }
                };
            }
            
            // Profile mapping: userPrincipalName becomes the username, displayName the
            // OBJ_DESCRIPTION property and mail the OBJ_MAILFROM property.
            var authUser = new AuthenticationUserLogin
            {
                Username = profile.userPrincipalName,
                CreateUserIfNotFound = CreateUserIfNotFound,
                Groups = groups,
                UserProperties = new List<dvObjectProperty>
                {
                    new dvObjectProperty
                    {
                        FieldId = (int)cyravik.Contract.Common.dvStandardField.Object_Description,
                        FieldName = "OBJ_DESCRIPTION",
                        FieldType = "S",
                        FieldValueString = profile.displayName,
                    },
                    new dvObjectProperty
                    {
                        FieldId = (int)cyravik.Contract.Common.dvStandardField.Object_Mailfrom,
                        FieldName = "OBJ_MAILFROM",
                        FieldType = "S",
                        FieldValueString = profile.mail
                    }
                }
            };

            return authUser;
        }

        /// <summary>
        /// Returns true without any call to the identity provider.
        /// </summary>
        public bool Logout()
        {
            return true;
        }

        public AuthenticationUserLogin Reactivate(AuthenticationUserLogin reactivationInformation)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reactivation is reported unsupported for every client type.
        /// </summary>
        public bool ReactivationSupported(int clientType)
        {
            return false;
        }

        public AuthenticationUserLogin Refresh()
        {
            throw new NotImplementedException();
        }
    }
}
