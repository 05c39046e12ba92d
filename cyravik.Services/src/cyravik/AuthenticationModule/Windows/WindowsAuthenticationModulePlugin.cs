/*
 * Authenticates users against Windows, either from a username, password and domain or from a
 * single-use single sign-on token, and supplies the fields a login screen must show. Tokens live
 * in the process-wide memory cache under a prefixed key: GetTokenForIdentity stores an identity
 * and hands out the bare GUID, and GetIdentityByToken later removes and returns it. Init and
 * UnInit share a static counter and TCP remoting channel across all module instances, so the
 * channel is opened once and closed by the last counted instance. Login returns a qualified login
 * name and the user's groups, and Reactivate later splits that name to fetch the groups again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Services.Helper;

namespace cyravik.AuthenticationModule.Windows
{
    /// <summary>
    /// The attribute values name and describe the module; the class itself holds no per-user state
    /// beyond the configuration set before Init.
    /// </summary>
    [AuthenticationModuleInfo(AuthenticationModuleClass = "cyravik.AuthenticationModule.Windows",
        AuthenticationModuleName = "Windows",
        AuthenticationModuleDescription = "Provides standard logon functionality for windows including single sign on")]
    internal class WindowsAuthenticationModulePlugin : IAuthenticationModule
    {
        private AuthenticationModuleConfig _config;

        #region token handling
        /// <summary>
        /// Sliding two-minute expiry: a token that is not redeemed within two minutes of its last
        /// access drops out of the cache.
        /// </summary>
        private static CacheItemPolicy WindowsAuthenticationModuleTokenCachePolicy = new CacheItemPolicy() { SlidingExpiration = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// MemoryCache.Default is shared by the whole process; the SSOTOKEN_ prefix keeps these
        /// entries apart from other keys in it.
        /// </summary>
        private static ObjectCache _memcache = MemoryCache.Default;
        /// <summary>
        /// Static, so one remoting channel serves every instance of the module in the process.
        /// </summary>
        private static TcpChannel _dvSsoChannel = null;
        /// <summary>
        /// Counts instances that have called Init and not yet UnInit; UnInit uses it to decide when
        /// the channel may be closed.
        /// </summary>
        private static int _dvSsoChannelModuleInstances = 0;

        /// <summary>
        /// Stores the identity under a key built from a fresh GUID with the sliding policy and
        /// returns only the GUID text; callers pass this bare GUID to GetIdentityByToken, which
        /// adds the SSOTOKEN_ prefix again.
        /// </summary>
        public static string GetTokenForIdentity(WindowsIdentity identity)
        {
            string cacheKey = null;
            var guid = Guid.NewGuid();
            cacheKey = "SSOTOKEN_" + guid.ToString();

            while (_memcache.Contains(cacheKey) == true)
            {
                guid = Guid.NewGuid();
            }

            cacheKey = "SSOTOKEN_" + guid.ToString();
            _memcache.Add(cacheKey, identity, WindowsAuthenticationModuleTokenCachePolicy);
            return guid.ToString();
        }

        /// <summary>
        /// Remove both reads and deletes the entry, so each token can be redeemed only once; an
        /// unknown, expired or already used token yields null, which Login turns into a failed
        /// login.
        /// </summary>
        public WindowsIdentity GetIdentityByToken(string token)
        {
            WindowsIdentity identity = null;

            try
            {
                identity = (WindowsIdentity)_memcache.Remove("SSOTOKEN_" + token);
            }
            catch (Exception x)
            {
                AuthenticationModuleHost.Log.Error("Could not find token in cache, maybe its retired", x);
            }

            return identity;
        }
        #endregion

        /// <summary>
        /// Position, not FieldId, orders the configuration values: domains 0, single sign on switch
        /// 1, port 2, then the two intervals at 3 and 4.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 1, FieldType = "S", FieldName = "AvailableLogonDomains",
        FieldDescription = "Comma separated list of logon domain. If not specified, all logon domains are used.", FieldPrompt = "AvailableLogonDomains",
        Required = false, Visible = true, Position = 0)]
        public string AvailableLogonDomains { get; set; }


        /// <summary>
        /// Zero, the default for an int, keeps Init from opening the single sign on channel.
        /// </summary>
        [AuthenticationModuleConfigurationValue(FieldId = 2, FieldType = "N", FieldName = "SingleSignOnServicePort",
            FieldDescription = "Service port for single sign on handshake. ", FieldPrompt = "SingleSignOnServicePort",
            Required = false, Visible = true, Position = 2)]
        public int SingleSignOnServicePort { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 3, FieldType = "B", FieldName = "AllowSingleSignOn",
            FieldDescription = "If checked use single sign on.", FieldPrompt = "AllowSingleSignOn",
            Required = false, Visible = true, Position = 1)]
        public bool AllowSingleSignOn { get; set; }

        [AuthenticationModuleConfigurationValue(FieldId = 4, FieldType = "N", FieldName = "SessionExpirationInterval",
            FieldDescription = "After this timespan passed by the session will be deleted", FieldPrompt = "Session expires(minutes)",
            Required = false, Visible = true, Position = 3)]
        public int SessionExpirationInterval { get; set; } //in minutes

        [AuthenticationModuleConfigurationValue(FieldId = 5, FieldType = "N", FieldName = "SessionDisconnectionInterval",
            FieldDescription = "After this timespan passed by the session will be disconnected", FieldPrompt = "Session disconnects(minutes)",
            Required = false, Visible = true, Position = 4)]
        public int SessionDisconnectionInterval { get; set; } //in minutes



        /// <summary>
        /// The port is read from the property, so it must be set before Init. Only the first
        /// instance with a port above zero opens the channel; later instances just raise the
        /// counter, and a port configured on them is ignored while a channel exists.
        /// </summary>
        public void Init(AuthenticationModuleConfig configuration)
        {
            _config = configuration;
            _dvSsoChannelModuleInstances++;

            if (_dvSsoChannel == null &&
                SingleSignOnServicePort > 0)
            {
                // SingleCall creates a fresh SingleSignOnService object for each remote call to
                // the dvSsoServiceURI endpoint.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(SingleSignOnService), "dvSsoServiceURI", WellKnownObjectMode.SingleCall);
                _dvSsoChannel = new TcpChannel(SingleSignOnServicePort);
                // The second argument asks remoting to secure the channel.
                ChannelServices.RegisterChannel(_dvSsoChannel, true);
            }
        }

        /// <summary>
        /// Every path decrements the counter, so each Init needs exactly one matching UnInit.
        /// Example: two initialized instances give a count of 2; the first UnInit only drops it to
        /// 1, the second unregisters the channel and drops it to 0.
        /// </summary>
        public void UnInit()
        {
            if (_dvSsoChannel != null &&
                _dvSsoChannelModuleInstances == 1)
            {
                ChannelServices.UnregisterChannel(_dvSsoChannel);
                _dvSsoChannel = null;
                _dvSsoChannelModuleInstances--;
            }
            else
            {
                _dvSsoChannelModuleInstances--;
            }
        }

        public IAuthenticationModuleHost AuthenticationModuleHost
        {
            get; set;
        }



        public AuthenticationUserLogin Login(AuthenticationInformation loginInformation)
        {
            WindowsIdentity identity;
            string token = null;
            string username = null;
            string password = null;
            string domain = null;
            string loginname = null;

            // Field names are compared upper-cased, so "SSOToken" as offered by
            // GetAuthenticationInformation matches regardless of case.
            var tokeninformation = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "SSOTOKEN");

            if (tokeninformation != null)
            {
                token = tokeninformation.FieldValueString;
            }

            // A non-empty token takes precedence; the credential fields are only read when no
            // token came in.
            if (string.IsNullOrEmpty(token) == true)
            {
                var usernameinformation = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME");
                var passwordinformation = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "PASSWORD");
                var domaininformation = loginInformation.Values.FirstOrDefault(x => x.FieldName.ToUpper() == "DOMAIN");

                username = usernameinformation == null ? null : usernameinformation.FieldValueString;
                password = passwordinformation == null ? null : passwordinformation.FieldValueString;
                domain = domaininformation == null ? null : domaininformation.FieldValueString;

                //check if username is specified
                if (string.IsNullOrEmpty(username) == true)
                {
                    // Missing username, password or domain all throw the same exception, so the
                    // caller cannot tell which field was absent.
                    throw new AuthenticationModuleWindowsException();
                }

                //check if password is specified
                if (string.IsNullOrEmpty(password) == true)
                {
                    throw new AuthenticationModuleWindowsException();
                }

                //check if domain is specified
                if (string.IsNullOrEmpty(domain) == true)
                {
                    throw new AuthenticationModuleWindowsException();
                }

                SystemHelper helper = new SystemHelper();
                // A null result is treated as a rejected login below.
                identity = helper.IsValidWindowsLogin(username, password, domain);

                if (identity != null)
                {
                    if (username.IndexOfAny(new[] { '@', '\\' }) > 0)
                    {
                        loginname = username;
                    }
                    else
                    {
                        loginname = string.Format("{0}\\{1}", domain, username);
                    }
                }
                else
                {
                    AuthenticationModuleHost.Log.Error("No user could be determined");
                    throw new AuthenticationModuleWindowsException();
                }
            }
            else
            {
                // A token that is not in the cache leaves identity null and falls through to the
                // failure check below.
                identity = GetIdentityByToken(token);

                if (identity != null)
                {
                    loginname = identity.Name;

                    // The identity name is split at the backslash into domain and user, so the
                    // group lookup receives the domain just as on the credential path.
                    var tmp = loginname.Split('\\');
                    username = tmp[1];
                    domain = tmp[0];
                }
            }


            if (identity == null)
            {
                AuthenticationModuleHost.Log.Error("No user could be determined");
                throw new AuthenticationModuleWindowsException();
            }
            AuthenticationModuleHost.Log.InfoFormat("Authentication for user {0} successful", identity.Name);

            // The identity is passed and the username left null, unlike Reactivate, which has only
            // the stored names to go on.
            var groups = AccountManagementHelper.GetGroupsForUser(domain, null, identity);

            // Every successful login sets CreateUserIfNotFound, and no extra user properties are
            // supplied.
            return new AuthenticationUserLogin()
            {
                Groups = groups.Select(x => new AuthenticationGroupInformation() { Groupname = x }).ToList(),
                Username = loginname,
                CreateUserIfNotFound = true,
                UserProperties = null
            };
        }

        /// <summary>
        /// Rebuilds the group list for a stored login without a password. The name must be exactly
        /// domain and user joined by one backslash: "CORP\bob" gives domain CORP and user bob,
        /// while a name with no backslash or with two splits into a count other than 2 and is
        /// rejected.
        /// </summary>
        public AuthenticationUserLogin Reactivate(AuthenticationUserLogin reactivationInformation)
        {
            string[] userValue = reactivationInformation.Username.Split('\\');

            if (userValue.Count() != 2)
            {
                AuthenticationModuleHost.Log.Error("Username information are not valid");
                throw new AuthenticationModuleWindowsException();
            }

            var domain = userValue[0];
            var username = userValue[1];

            List<string> groups = AccountManagementHelper.GetGroupsForUser(domain, username, null);

            // Only Groups is replaced; the rest of the passed login object is returned unchanged.
            reactivationInformation.Groups = groups.Select(x => new AuthenticationGroupInformation() { Groupname = x }).ToList();

            return reactivationInformation;
        }

        /// <summary>
        /// Hidden fields carry the SSO token back to Login and pass the configured SSO port to the
        /// client as a read-only number; the domain field is built separately, appended, and the
        /// whole list is then sorted.
        /// </summary>
        public AuthenticationInformation GetAuthenticationInformation(int clientType, string culture)
        {
            var res = cyravik.Services.Resources.Plugins.WindowsAuthenticationModulePlugin.ResourceManager;
            // CultureInfo throws for a culture name it does not know, before any field is built.
            var ci = new System.Globalization.CultureInfo(culture);

            // SSOTOKEN, SSOServicePort
            var tmp = new AuthenticationInformation()
            {
                Values = new List<AuthenticationInformationValue>()
                {
                    new AuthenticationInformationValue() {
                         FieldId = 1, FieldName = "Username", FieldDescription = res.GetString("UsernameFieldDescription", ci), FieldPrompt = res.GetString("UsernameFieldPrompt", ci), FieldType = "S",
                         Position = 0, Required = true, Visible = true },
                    new AuthenticationInformationValue() {  FieldId = 2, FieldName = "Password", FieldDescription = res.GetString("PasswordFieldDescription", ci), FieldPrompt = res.GetString("PasswordFieldPrompt", ci), FieldType = "S",
                         Position = 1, Required = true, Masked = true, Visible = true },
                    new AuthenticationInformationValue() {
                        FieldId = 4, FieldName = "Rememberme", FieldDescription = res.GetString("RememberMeFieldDescription", ci), FieldPrompt = res.GetString("RememberMeFieldPrompt", ci), FieldType = "B", Position = 3,
                        Required = false, Visible = true, IsReactivationTokenIndicator = true},
                    new AuthenticationInformationValue() { FieldId = 5, FieldName = "Reactivationtoken", FieldDescription = res.GetString("ReactivationtokenFieldDescription", ci), FieldPrompt = res.GetString("ReactivationtokenFieldPrompt", ci), FieldType = "S", Position = 4,
                        Required = false, IsReactivationToken = true, Visible = false},
                    new AuthenticationInformationValue() {  FieldId = 6, FieldName = "SSOToken", FieldDescription = res.GetString("SSOTokenFieldDescription", ci), FieldPrompt = res.GetString("SSOTokenFieldPrompt", ci), FieldType = "S", Position = 5,
                        Required = false, IsReactivationToken = false, Visible = false},
                    new AuthenticationInformationValue() {  FieldId = 7, FieldName = "SSOServicePort", FieldValueNumeric = this.SingleSignOnServicePort, FieldDescription = res.GetString("SSOServicePortFieldDescription", ci), FieldPrompt = res.GetString("SSOServicePortFieldPrompt", ci), FieldType = "N", Position = 5,
                        Required = false, IsReactivationToken = false, Visible = false, ReadOnly = true},
                }
            };

            // LookupValuesOnly is true exactly when a domain list is configured, so input is then
            // restricted to that list.
            var domainInfo = new AuthenticationInformationValue()
            {
                FieldId = 3,
                FieldName = "Domain",
                FieldDescription = res.GetString("DomainFieldDescription", ci),
                FieldPrompt = res.GetString("DomainFieldPrompt", ci),
                FieldType = "S",
                LookupValuesOnly = !string.IsNullOrEmpty(AvailableLogonDomains),
                Position = 2,
                Required = true,
                Masked = false,
                Visible = true,
            };
            // Without a configured list every domain is allowed: the domain is typed in freely.
            if (!string.IsNullOrEmpty(AvailableLogonDomains))
            {
                // Both separators are accepted: "CORP;LAB,DEV" becomes CORP, LAB and DEV, and the
                // first entry, CORP, is preselected.
                domainInfo.LookupValues = AvailableLogonDomains.Split(new[] { ';', ',' }).ToArray();
                domainInfo.FieldValueString = domainInfo.LookupValues[0];
            }

            tmp.Values.Add(domainInfo);

            // Order by Position: username 0, password 1, domain 2, remember-me 3, reactivation
            // token 4, then SSO token and SSO port both at 5; OrderBy is stable, so those two keep
            // their list order.
            tmp.Values = tmp.Values.OrderBy(x => (int)x.Position).ToList();

            return tmp;
        }

        /// <summary>
        /// Builds a new list on each read: only the Windows client needs a client-side plugin,
        /// while Web and VSTO clients use none.
        /// </summary>
        public List<SupportedClient> SupportedClients
        {
            get
            {
                var tmp = new List<SupportedClient>();
                tmp.Add(new SupportedClient()
                {
                    ClientType = AuthenticationModuleClientType.Windows,
                    ClientSidePluginNeeded = true,
                    ClientSidePluginName = "cyravik.AuthenticationModuleClient.Windows"
                });
                tmp.Add(new SupportedClient()
                {
                    ClientType = AuthenticationModuleClientType.Web,
                    ClientSidePluginNeeded = false,
                    ClientSidePluginName = null
                });
                tmp.Add(new SupportedClient()
                {
                    ClientType = AuthenticationModuleClientType.VSTO,
                    ClientSidePluginNeeded = false,
                    ClientSidePluginName = null
                });
                return tmp;
            }
        }


        /// <summary>
        /// Auto login is reported for every client, matching the token path in Login.
        /// </summary>
        public bool AutoLoginSupported
        {
            get { return true; }
        }

        public bool CanChangePassword
        {
            get { return false; }
        }

        public bool ShowInLoginScreen
        {
            get { return true; }
        }

        /// <summary>
        /// Reactivation is offered for every client type, relying on the name-only group lookup in
        /// Reactivate.
        /// </summary>
        public bool ReactivationSupported(int clientType)
        {
            return true;
        }


        /// <summary>
        /// Zero means not configured and gives thirty days; any other value is taken as minutes, so
        /// 90 yields one hour thirty.
        /// </summary>
        public TimeSpan GetSessionExpirationInterval()
        {
            if (SessionExpirationInterval == 0)
            {
                return new TimeSpan(30, 0, 0, 0);
            }
            else
            {
                return new TimeSpan(0, SessionExpirationInterval, 0);
            }
        }

        /// <summary>
        /// Zero falls back to 20 minutes; any other value is returned unchanged.
        /// </summary>
        public int GetSessionDisconnectionInterval()
        {
            if (SessionDisconnectionInterval == 0)
            {
                return 20;
            }

            return SessionDisconnectionInterval;
        }


        public bool UserManagementSupported
        {
            get { return false; }
        }






        /// <summary>
        /// The login happens through this module's own fields rather than an external login page.
        /// </summary>
        public bool RedirectToLoginPage => false;



        /// <summary>
        /// Thrown for every rejected login; it carries the localized message looked up under
        /// UserLogin_InvalidUserLoginException.
        /// </summary>
        public class AuthenticationModuleWindowsException : InvalidUserException
        {
            public AuthenticationModuleWindowsException()
                : base("unkown user", LocalizedMessageHelper.GetMessage(string.Empty, "UserLogin", "UserLogin_InvalidUserLoginException"))
            {
            }
        }
        #region Members of IAuthenticationModule this module does not support

        /// <summary>
        /// Only modules with RedirectToLoginPage log in at an external identity provider.
        /// </summary>
        public Guid InitializeOAuthLogin(int clientType, string culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like InitializeOAuthLogin, only meaningful for modules that set RedirectToLoginPage.
        /// </summary>
        public string GetRedirectToLoginPageUri(Guid contextGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sessions of this module are refreshed by the server, not by the module.
        /// </summary>
        public AuthenticationUserLogin Refresh()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// There is nothing to end on this side, so logout always reports success.
        /// </summary>
        public bool Logout()
        {
            return true;
        }

        /// <summary>
        /// UserManagementSupported is false, so the user management is not browsed here.
        /// </summary>
        public dvUsermanagementItem GetUsermanagementItem(string id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Listing and path browsing are not offered, for the same reason as GetUsermanagementItem.
        /// </summary>
        public List<dvUsermanagementItem> GetUsermanagementList(string path, string queryTerm, dvUsermanagementItemType itemType)
        {
            throw new NotSupportedException();
        }

        public List<dvUsermanagementItem> GetUsermanagementPaths(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// CanChangePassword is false: passwords of Windows accounts are changed in Windows.
        /// </summary>
        public AuthenticationUserLogin ChangePassword(AuthenticationInformation changePasswordInformation)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
