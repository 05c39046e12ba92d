using System;
using System.Runtime.Caching;
using cyravik.Services.Helper;

namespace cyravik.Services.AuthenticationModule.OAuth
{
    /// <summary>
    /// Keeps the state of OAuth login attempts (OAuthRequestContext) in the server's cache between
    /// InitializeOAuthLogin, the redirect to the identity provider and the return to /userlogin,
    /// where the provider's "state" parameter names the attempt (its RequestId).
    /// </summary>
    internal static class OAuthHelper
    {
        /// <summary>
        /// A login attempt is kept for 15 minutes after its last use.
        /// </summary>
        private static CacheItemPolicy OAuthRequestCacheItemPolicy
        {
            get
            {
                return new CacheItemPolicy() { SlidingExpiration = TimeSpan.FromMinutes(15) };
            }
        }

        private const string CACHEREGION_OAUTH = "CACHEREGION_OAUTH";

        internal static void StoreRequestContextInCache(OAuthRequestContext requestContext)
        {
            CacheHelper.Set(OAuthRequestContext.GetCacheKey(requestContext.RequestId), requestContext, OAuthRequestCacheItemPolicy, CACHEREGION_OAUTH);
        }

        /// <summary>
        /// The cached login attempt, null when it is unknown or has expired.
        /// </summary>
        internal static OAuthRequestContext GetCachedOAuthRequest(Guid requestId)
        {
            return CacheHelper.Get<OAuthRequestContext>(OAuthRequestContext.GetCacheKey(requestId), CACHEREGION_OAUTH);
        }

        /// <summary>
        /// The cached login attempt named by a state value; null when the value is no Guid or the
        /// attempt is unknown.
        /// </summary>
        internal static OAuthRequestContext GetCachedOAuthRequest(string state)
        {
            Guid requestId;
            if (string.IsNullOrEmpty(state) || !Guid.TryParse(state, out requestId))
                return null;
            return GetCachedOAuthRequest(requestId);
        }
    }
}
