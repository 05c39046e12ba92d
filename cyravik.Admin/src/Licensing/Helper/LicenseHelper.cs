/*
 * Derives a license-check URL from a given URL by replacing its last path segment with
 * checklicense and keeping the scheme, host and port.
 */
using System;
using System.Security.Cryptography;

namespace cyravik.Admin.Licensing.Helper
{
    internal static class LicenseHelper
    {
        public static string GetCheckLicenseUrl(string url)
        {
            string baseUrl = String.Empty;
            Uri baseUri = new Uri(url);

            // Path /api/v1/activate gives /api/v1/checklicense; the query and fragment are not
            // copied.
            for (int i = 0; i < baseUri.Segments.Length - 1; i++)
            {
                baseUrl += baseUri.Segments[i];
            }
            baseUrl += "checklicense";

            var uriBuilder = new UriBuilder();
            uriBuilder.Host = baseUri.Host;
            uriBuilder.Port = baseUri.Port;
            uriBuilder.Scheme = baseUri.Scheme;
            uriBuilder.Path = baseUrl;


            return uriBuilder.ToString();
        }
    }
}
