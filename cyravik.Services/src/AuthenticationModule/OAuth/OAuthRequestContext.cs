/*
 * Holds the data of one OAuth login attempt: a random RequestId, the owning module, the client
 * type and culture, plus URIs set later. SetReferrerUri derives RedirectUri from the referrer
 * according to ClientType. GetCacheKey turns a request id into its cache key string. Properties
 * have private setters, so after construction they change only through the Set methods.
 */
using System;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.Net.Http;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;


namespace cyravik.Services.AuthenticationModule.OAuth;

class OAuthRequestContext
{
    internal OAuthRequestContext(IAuthenticationModule oAuthPluginInstance, int clientType, string culture)
    {
        RequestId = Guid.NewGuid();
        OAuthPluginInstance = oAuthPluginInstance;
        ClientType = clientType;
        Culture = culture;
    }

    /// <summary>
    /// Setting the referrer also recomputes RedirectUri, so this call throws when a non-portal
    /// referrer has no /services/ in its path.
    /// </summary>
    public void SetReferrerUri(Uri referrerUri)
    {
        ReferrerUri = referrerUri;
        RedirectUri = GetRedirectToUserLoginUri(referrerUri);
    }

    public void SetUserLoginUri(Uri userLoginUri)
    {
        UserLoginUri = userLoginUri;
    }

    internal int ClientType { get; private set; }
    internal string Culture { get; private set; }
    internal Uri ReferrerUri { get; private set; }
    internal Guid RequestId { get; private set; }
    internal IAuthenticationModule OAuthPluginInstance { get; private set; }

    internal string RedirectUri { get; private set; }
    internal Uri UserLoginUri { get; private set; }
    internal NameValueCollection FinalUriParameters { get; private set; }

    internal void SetFinalUriParameters(NameValueCollection finalUriParameters)
    {
        FinalUriParameters = finalUriParameters;
    }

    /// <summary>
    /// The id is rendered in hyphenated form and uppercased, so the key is
    /// OAUTHAUTHENTICATIONMODULEPLUGIN_AUTHREQUEST_ followed by 36 uppercase characters. The same
    /// id always yields the same key.
    /// </summary>
    internal static string GetCacheKey(Guid requestId)
    {
        return $"OAUTHAUTHENTICATIONMODULEPLUGIN_AUTHREQUEST_{requestId.ToString().ToUpper()}";
    }

    internal string GetRedirectToUserLoginUri(Uri baseUri)
    {
        if (ClientType == (int)global::cyravik.Contract.Common.ClientType.DVPORTAL)
        {
            // this uri is saved IN the central Identity provider. To pass additional parameters this should just be /userlogin/ so we can append any parameters.
            return baseUri.ToString();
        }
        else if (baseUri != null && baseUri.AbsolutePath.LastIndexOf("/services/") > 0)
        {
            string baseuri = baseUri.GetLeftPart(UriPartial.Authority);
            return
                baseuri +
                baseUri.AbsolutePath.Substring(0, baseUri.AbsolutePath.LastIndexOf("/services/") + 9) +
                "/userlogin";
        }
        else
        {
            throw new ApplicationException($"Cannot calculate redirectUri with invalid baseUri: {baseUri}");
        }
    }
}
