// Stand-in for ServiceStack's request/response extension methods (ServiceStack.RequestExtensions,
// HttpResponseExtensions, HttpRequestExtensions) and the small ServiceStack.Common helpers the servers call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Host;
using ServiceStack.Web;

namespace ServiceStack
{
    public static class RequestExtensions
    {
        internal const string IsFileKey = "__isFile";

        /// <summary>True when the request was answered from a static file, not a service.</summary>
        public static bool IsFile(this IRequest req)
        {
            return req != null && req.Items.TryGetValue(IsFileKey, out var v) && v is bool b && b;
        }

        public static string GetHeader(this IRequest req, string headerName)
        {
            return req.Headers?[headerName];
        }

        public static string GetQueryStringOrForm(this IRequest req, string name)
        {
            return req.QueryString[name] ?? req.FormData[name];
        }

        public static string GetParam(this IRequest req, string name)
        {
            return req.GetHeader(name) ?? req.QueryString[name] ?? req.FormData[name]
                   ?? (req.Cookies.TryGetValue(name, out var cookie) ? cookie.Value : null);
        }

        /// <summary>The URL the host's base path is reached at (scheme, host, port and base path).</summary>
        public static string GetBaseUrl(this IRequest req)
        {
            var url = req.AbsoluteUri ?? "";
            var query = url.IndexOf('?');
            if (query >= 0) url = url.Substring(0, query);
            var pathInfo = (req.PathInfo ?? "").TrimEnd('/');
            if (pathInfo.Length > 0)
            {
                var escaped = Uri.EscapeUriString(pathInfo);
                if (url.EndsWith(escaped, StringComparison.OrdinalIgnoreCase))
                    url = url.Substring(0, url.Length - escaped.Length);
                else if (url.EndsWith(pathInfo, StringComparison.OrdinalIgnoreCase))
                    url = url.Substring(0, url.Length - pathInfo.Length);
            }
            return url.TrimEnd('/');
        }

        public static string GetAbsoluteUrl(this IRequest req, string virtualPath)
        {
            if (virtualPath == null) return null;
            if (virtualPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || virtualPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return virtualPath;
            return req.GetBaseUrl().CombineWith(virtualPath.TrimStart('~'));
        }

        public static string ResolveAbsoluteUrl(this IRequest req, string virtualPath)
        {
            return HostContext.AppHost?.ResolveAbsoluteUrl(virtualPath, req) ?? req.GetAbsoluteUrl(virtualPath);
        }

        /// <summary>Renders the response of this request with the named view.</summary>
        public static void SetView(this IRequest req, string viewName)
        {
            req.Items[Keywords.View] = viewName;
        }

        public static string GetView(this IRequest req)
        {
            return req.Items.TryGetValue(Keywords.View, out var v) ? v as string : null;
        }

        public static bool IsHtml(this IRequest req)
        {
            return req?.ResponseContentType != null && req.ResponseContentType.StartsWith(MimeTypes.Html, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class HttpResponseExtensions
    {
        /// <summary>Ends the response: nothing more is written and the request pipeline stops.</summary>
        public static void EndRequest(this IResponse res, bool skipHeaders = false)
        {
            // skipHeaders is ignored and no global response headers are added here, unlike
            // ServiceStack, which applies them before ending unless skipHeaders is set.
            res.End();
        }

        public static void EndRequestWithNoContent(this IResponse res)
        {
            if (res.StatusCode == 200 || res.StatusCode == 0)
                res.StatusCode = (int)HttpStatusCode.NoContent;
            res.SetContentLength(0);
            res.End();
        }

        public static void AddHeaderLastModified(this IResponse res, DateTime? lastModified)
        {
            if (!lastModified.HasValue) return;
            res.AddHeader(HttpHeaders.LastModified, lastModified.Value.ToUniversalTime().ToString("r"));
        }

        public static void RedirectToUrl(this IResponse res, string url, HttpStatusCode redirectStatusCode = HttpStatusCode.Redirect)
        {
            res.StatusCode = (int)redirectStatusCode;
            res.AddHeader(HttpHeaders.Location, url);
            res.EndRequestWithNoContent();
        }

        public static Task WriteAsync(this IResponse res, string text)
        {
            return res.WriteTextAsync(text);
        }

        internal static async Task WriteTextAsync(this IResponse res, string text)
        {
            if (res.IsClosed || text == null) return;
            var bytes = Encoding.UTF8.GetBytes(text);
            await res.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>Writes a result (DTO, HttpResult, HttpError, stream, bytes, text) to the response and ends it.</summary>
        public static bool WriteToResponse(this IResponse res, IRequest req, object result)
        {
            ResponseWriter.WriteToResponseAsync(res, req, result).Wait();
            return true;
        }

        public static void SetCookie(this IResponse res, string cookieName, string cookieValue, TimeSpan expiresIn, string path = "/")
        {
            res.SetCookie(new Cookie(cookieName, cookieValue, path ?? "/") { Expires = DateTime.UtcNow.Add(expiresIn) });
        }

        public static void DeleteCookie(this IResponse res, string cookieName)
        {
            res.SetCookie(new Cookie(cookieName, "", "/") { Expires = DateTime.UtcNow.AddDays(-1) });
        }
    }

    public static class DictionaryExtensions
    {
        public static void RemoveKey<TKey, TValue>(this Dictionary<TKey, TValue> map, TKey key)
        {
            map.Remove(key);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>Calls the action on every item (ServiceStack.Common's Each).</summary>
        public static void Each<T>(this IEnumerable<T> values, Action<T> action)
        {
            if (values == null) return;
            foreach (var value in values)
                action(value);
        }
    }

    public static class ExecUtils
    {
        /// <summary>Calls the action on every instance; failures are logged and do not stop the others.</summary>
        public static void ExecAll<T>(this IEnumerable<T> instances, Action<T> action)
        {
            foreach (var instance in instances)
            {
                try
                {
                    action(instance);
                }
                catch (Exception ex)
                {
                    Logging.LogManager.GetLogger(typeof(ExecUtils)).Error("Error in ExecAll on " + typeof(T).Name, ex);
                }
            }
        }
    }
}
