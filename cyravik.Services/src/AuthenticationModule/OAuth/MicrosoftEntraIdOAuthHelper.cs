using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Microsoft.Identity.Client;
using ServiceStack.Text;

namespace cyravik.Services.AuthenticationModule.OAuth
{
    /// <summary>
    /// Sign-in with Microsoft Entra ID (authorization code flow) for MicrosoftAuthenticationModulePlugin:
    /// the authorize URL the user is sent to, the exchange of the returned code for an access
    /// token (MSAL) and the user's profile from Microsoft Graph (/me).
    /// </summary>
    internal static class MicrosoftEntraIdOAuthHelper
    {
        private const string AuthorityBaseUrl = "https://login.microsoftonline.com/";
        private const string GraphMeUrl = "https://graph.microsoft.com/v1.0/me";
        private static readonly string[] Scopes = new[] { "User.Read" };

        /// <summary>
        /// The profile fields of Graph's /me that the login uses.
        /// </summary>
        internal class MicrosoftProfileResponse
        {
            public string id { get; set; }
            public string userPrincipalName { get; set; }
            public string displayName { get; set; }
            public string givenName { get; set; }
            public string surname { get; set; }
            public string mail { get; set; }
        }

        private static string GetTenant(MicrosoftAuthenticationModulePlugin plugin)
        {
            return string.IsNullOrEmpty(plugin.Microsoft_TenantId) ? "common" : plugin.Microsoft_TenantId;
        }

        /// <summary>
        /// The provider's login page for the attempt: the answer goes to the attempt's RedirectUri
        /// with the code and the attempt's RequestId as state.
        /// </summary>
        internal static string GetRedirectToLoginPageUrl(MicrosoftAuthenticationModulePlugin plugin, OAuthRequestContext requestContext)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["client_id"] = plugin.Microsoft_ApplicationId;
            query["response_type"] = "code";
            query["redirect_uri"] = requestContext.RedirectUri;
            query["response_mode"] = "query";
            query["scope"] = "openid profile email " + string.Join(" ", Scopes);
            query["state"] = requestContext.RequestId.ToString();
            if (!string.IsNullOrEmpty(requestContext.Culture))
            {
                query["ui_locales"] = requestContext.Culture;
            }

            return AuthorityBaseUrl + Uri.EscapeDataString(GetTenant(plugin)) + "/oauth2/v2.0/authorize?" + query.ToString();
        }

        /// <summary>
        /// Exchanges the authorization code for an access token to Microsoft Graph.
        /// </summary>
        internal static string GetAccessToken(MicrosoftAuthenticationModulePlugin plugin, OAuthRequestContext requestContext, string code)
        {
            var app = ConfidentialClientApplicationBuilder.Create(plugin.Microsoft_ApplicationId)
                .WithAuthority(new Uri(AuthorityBaseUrl + GetTenant(plugin)), true)
                .WithClientSecret(plugin.Microsoft_AppSecret)
                .WithRedirectUri(requestContext.RedirectUri)
                .Build();

            AuthenticationResult result = app.AcquireTokenByAuthorizationCode(Scopes, code).ExecuteAsync().GetAwaiter().GetResult();
            return result.AccessToken;
        }

        /// <summary>
        /// The signed-in user's profile (Graph /me).
        /// </summary>
        internal static MicrosoftProfileResponse GetUserProfile(string accessToken)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                using (HttpResponseMessage response = httpClient.GetAsync(GraphMeUrl).GetAwaiter().GetResult())
                {
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new ApplicationException($"Microsoft Graph refused the profile request ({(int)response.StatusCode}): {body}");
                    }
                    return JsonSerializer.DeserializeFromString<MicrosoftProfileResponse>(body);
                }
            }
        }
    }
}
