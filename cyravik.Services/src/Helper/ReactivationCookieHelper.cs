using System;
using ServiceStack;
using ServiceStack.Web;
using NHibernate;
using cyravik.Services.Common;
using cyravik.Services.UserManagement;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Helper class to handle persistent session reactivation cookies.
    /// Supports per-system cookies ("_rt-{systemRefId}") and a fallback "_rt" cookie.
    /// </summary>
    internal static class ReactivationCookieHelper
    {
        /// <summary>
        /// Sets a system specific cookie and a generic fallback cookie.
        /// </summary>
        internal static void SetReactivationCookies(IResponse response, int systemReferenceId, string token, DateTime? expiry)
        {
            // With no expiry given, the cookies live 30 days from now in UTC.
            DateTime expires = expiry ?? DateTime.UtcNow.AddDays(30);

            // system specific cookie
            var specific = new System.Net.Cookie($"_rt-{systemReferenceId}", token, "/") { HttpOnly = true, Secure = true, Expires = expires };
            // The "_rt-" prefix is stripped by its 4-character length in
            // ClearReactivationCookiesFromRequest, so renaming the cookie breaks that parsing.
            response.SetCookie(specific);

            // fallback cookie (overwritten on each login)
            var fallback = new System.Net.Cookie("_rt", token, "/") { HttpOnly = true, Secure = true, Expires = expires };
            // The fallback carries the same token as the specific cookie.
            // ClearReactivationCookiesFromRequest finds the system by comparing these values.
            response.SetCookie(fallback);
        }

        /// <summary>
        /// Clears system specific and fallback reactivation cookies if systemReferenceId provided otherwise only fallback.
        /// </summary>
        internal static void ClearReactivationCookies(IResponse response, int? systemReferenceId)
        {
            // An empty value, a past expiry and the same name and path "/" as when set make the
            // browser drop the cookie.
            var past = new DateTime(1970, 1, 1);
            if (systemReferenceId.HasValue)
            {
                var specific = new System.Net.Cookie($"_rt-{systemReferenceId.Value}", "", "/") { HttpOnly = true, Secure = true, Expired = true, Expires = past };
                response.SetCookie(specific);
            }
            // The fallback is cleared in every case, with or without a system id.
            var fallback = new System.Net.Cookie("_rt", "", "/") { HttpOnly = true, Secure = true, Expired = true, Expires = past };
            response.SetCookie(fallback);
        }

        /// <summary>
        /// Clears reactivation cookies by identifying the system from the incoming cookies on logout or deactivation.
        /// Handles multi-page applications where multiple system-specific cookies exist.
        /// </summary>
        internal static void ClearReactivationCookiesFromRequest(IRequest request, IResponse response)
        {
            // Get the token from the fallback cookie (most recent login)
            string fallbackToken = null;
            if (request.Cookies.ContainsKey("_rt"))
            {
                fallbackToken = request.Cookies["_rt"].Value;
            }

            // Find the systemReferenceId that matches this token
            int? systemReferenceId = null;
            if (!string.IsNullOrEmpty(fallbackToken))
            {
                foreach (var kvp in request.Cookies)
                {
                    // Only the first specific cookie holding the fallback's token counts. If its
                    // suffix is not a number, the loop still stops and no specific cookie is
                    // cleared.
                    if (kvp.Key.StartsWith("_rt-") && kvp.Value.Value == fallbackToken)
                    {
                        string systemPart = kvp.Key.Substring(4); // Remove "_rt-" prefix
                        if (int.TryParse(systemPart, out int sysId))
                        {
                            systemReferenceId = sysId;
                        }
                        break;
                    }
                }
            }

            // Clear the specific cookie for this system
            if (systemReferenceId.HasValue)
            {
                var past = new DateTime(1970, 1, 1);
                var specific = new System.Net.Cookie($"_rt-{systemReferenceId.Value}", "", "/") { HttpOnly = true, Secure = true, Expired = true, Expires = past };
                response.SetCookie(specific);
            }

            // Find the last (most recent) system-specific cookie
            // This helps maintain session for other systems after logout/deactivation
            string lastToken = null;
            int lastSystemRefId = 0;

            foreach (var kvp in request.Cookies)
            {
                if (kvp.Key.StartsWith("_rt-") && !string.IsNullOrEmpty(kvp.Value.Value))
                {
                    string systemPart = kvp.Key.Substring(4);
                    if (int.TryParse(systemPart, out int sysId))
                    {
                        // Skip the system we're just logging out from
                        if (sysId == systemReferenceId.GetValueOrDefault())
                            continue;
                        
                        lastToken = kvp.Value.Value;
                        lastSystemRefId = sysId;
                        break; // Use the first one found (most recently accessed)
                    }
                }
            }

            if (!string.IsNullOrEmpty(lastToken))
            {
                // Promote the last system-specific cookie to fallback
                // This allows page reload to work for other systems
                DateTime? expires = null;

                // The stored session is read only to reuse its expiry. If no reactivatable session
                // exists for the token, expires stays null and the 30-day default applies.
                UnitOfWorkHelpers.Run(new UnitOfWork(), (NHibernate.ISession _session) =>
                {
                    var sessionMgmt = new BusinessSessionManagement(_session);
                    var session = sessionMgmt.GetReactivatableSession(lastToken);
                    if (session != null)
                    {
                        expires = session.Expires;
                    }
                }, System.Data.IsolationLevel.ReadUncommitted);

                // This rewrites both that system's cookie and the fallback with its token.
                SetReactivationCookies(response, lastSystemRefId, lastToken, expires);
            }
            else
            {
                // No other system cookies found, clear only fallback
                ClearReactivationCookies(response, null);
            }
        }
    }
}
