/*
 * Configures and starts the ServiceStack HttpListener host for the admin web service. Configure
 * runs once before the listener starts. It installs a pre-request filter that rejects
 * credential-like query parameters and registers an in-memory cache, sessions, server events and
 * Razor. It also attaches handlers for uncaught errors, service errors and unmatched routes. Paths
 * that exist under another HTTP verb get a 405 from MethodNotAllowedHandler, and 404 and 403
 * render Razor views through StatusPreservingRazorHandler; both send non-HTML clients a serialized
 * ErrorResponse instead. ResolveAbsoluteUrl rebuilds URLs from reverse-proxy headers, and both
 * Start overloads log and wrap startup failures.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Events;
using cyravik.Admin.Helpers;
using cyravik.Admin.Logic.Installation;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Web;
using cyravik.AdminContract.Common;
using log4net;
using ServiceStack;
using ServiceStack.Caching;
using ServiceStack.Host;
using ServiceStack.Text;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web;
using web = cyravik.AdminContract.Operations.Web;
using cyravik.AdminContract.Interfaces;
using cyravik.Branding;

namespace cyravik.Admin
{
    internal class AppListenerHost : AppHostHttpListenerBase
    {
        protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Admin");
        /// <summary>
        /// The service name shown by the host is the application name and version, and ServiceStack
        /// registers the services found in the assembly that contains GetInstalledProductsService.
        /// </summary>
        public AppListenerHost() : base(clsHelper.GetApplicationNameAndVersion(), typeof(GetInstalledProductsService).Assembly) { }

        public override void Configure(Funq.Container container)
        {
            // Forbidden query param list (for Security purposes)
            var forbiddenQueryParams = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "SessionGuid", "SessionId", "ss-id", "ss-pid", "ss-tok", "ss-opt", "BearerToken", "RefreshToken" };
            // Runs before routing for every request. Keys are compared case-insensitively, so
            // "sessionid" or "SS-ID" is rejected just like the listed spelling.
            PreRequestFilters.Add((httpReq, httpRes) =>
            {
                var qs = httpReq.QueryString;
                if (qs != null)
                {
                    foreach (var key in qs.AllKeys)
                    {
                        if (key != null && forbiddenQueryParams.Contains(key))
                        {
                            // Secure logging: Redact query string in log if it contains forbidden key
                            var secureUrl = httpReq.AbsoluteUri;
                            // The logged URL never carries query values. Each key is kept with its
                            // value masked, so "?SessionId=abc&page=2" is logged as
                            // "?SessionId=[REDACTED]&page=[value]".
                            if (!string.IsNullOrEmpty(secureUrl))
                            {
                                try
                                {
                                    // Simple redaction: replace values of forbidden keys with [REDACTED]
                                    // Better approach: Parse query string and rebuild with masked values
                                    var basePath = httpReq.AbsoluteUri.Split('?')[0];
                                    var safeQs = new List<string>();
                                    foreach (var k in qs.AllKeys)
                                    {
                                        if (k != null && !forbiddenQueryParams.Contains(k))
                                        {
                                            safeQs.Add(k + "=[value]");
                                        }
                                        else if (k != null)
                                        {
                                            safeQs.Add(k + "=[REDACTED]");
                                        }
                                    }
                                    secureUrl = safeQs.Count > 0 ? basePath + "?" + string.Join("&", safeQs) : basePath;
                                }
                                catch (Exception)
                                {
                                    // If rebuilding fails, all of the query string is replaced so
                                    // that no raw value reaches the log.
                                    secureUrl = httpReq.AbsoluteUri.Split('?')[0] + "?[REDACTED]";
                                }
                            }

                            _log.WarnFormat("Blocked request with sensitive parameter '{0}' in URL query string from {1}: {2}", key, httpReq.UserHostAddress, secureUrl);
                            httpRes.StatusCode = (int)HttpStatusCode.Forbidden;
                            httpRes.StatusDescription = "Forbidden";
                            httpRes.EndRequest();
                            // The request has already been ended with 403, so checking more keys
                            // would only log the same request again.
                            break;
                        }
                    }
                }
            });
            SetConfig(new HostConfig
            {
                DebugMode = false,
            });
            // Stops the response headers from naming the server framework.
            Config.GlobalResponseHeaders.Remove("X-Powered-By");
            // Share SessionCacheClient with Licensing.Net library
            container.Register<ICacheClient>(new MemoryCacheClient());
            // Add session feature
            this.Plugins.Add(new SessionFeature());
            // Add server event feature
            var eventFeature = new ServerEventsFeature
            {
                LimitToAuthenticatedUsers = true,
                NotifyChannelOfSubscriptions = true,
                ValidateUserAddress = false // If true, will break proxy new context case/might have other use cases
            };
            var serverEvents = container.TryResolve<IServerEvents>();
            // The server-event lifecycle callbacks all go to the ServerEventsManager singleton, so
            // subscription state lives there and not in this host.
            eventFeature.OnConnect = ServerEventsManager.Instance.OnConnect;
            eventFeature.OnCreated = ServerEventsManager.Instance.OnCreated;
            eventFeature.OnInit = ServerEventsManager.Instance.OnInit;
            eventFeature.OnSubscribe = ServerEventsManager.Instance.OnSubscribe;
            eventFeature.OnUnsubscribe = ServerEventsManager.Instance.OnUnsubscribe;
            ServerEventsManager.InvalidateServerEvents();
            this.Plugins.Add(eventFeature);
            // Razor enabled
            this.Plugins.Add(new ServiceStack.Razor.RazorFormat());

            // Each request detail is read in its own try block. A detail that cannot be read keeps
            // its placeholder text, and the other details are still logged.
            this.UncaughtExceptionHandlers.Add((req, res, operationName, ex) =>
            {
                try
                {
                    // An HttpError keeps its own status code. Any other exception turns a
                    // response still at the default 200 into a server error.
                    if (ex is HttpError httpError)
                    {
                        res.StatusCode = (int)httpError.StatusCode;
                        res.StatusDescription = httpError.StatusDescription ?? httpError.StatusCode.ToString();
                    }
                    else if (res.StatusCode == (int)HttpStatusCode.OK)
                    {
                        res.StatusCode = (int)HttpStatusCode.InternalServerError;
                    }
                    string exceptionMessage = "UKNOWN ERROR TYPE";
                    try
                    {
                        exceptionMessage = ex?.GetType()?.Name;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine exception type. Original Error:", ex);
                    }
                    string errorMessage = "UKNOWN ERROR MESSAGE";
                    try
                    {
                        errorMessage = ex?.Message;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine exception message. Original Error:", ex);
                    }
                    string httpHostAddress = "UNKNOWN HOST ADDRESS";
                    try
                    {
                        httpHostAddress = req?.UserHostAddress;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine user host address in request. Original Error:", ex);
                    }
                    string httpUserAgent = "UNKNOWN USER AGENT";
                    try
                    {
                        httpUserAgent = req?.UserAgent;
                    }
                    catch (Exception)
                    { }
                    string httpRequestUri = "UNKNOWN REQUEST URI";
                    try
                    {
                        httpRequestUri = req?.AbsoluteUri;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine exception type in request. Original Error:", ex);
                    }

                    // An HttpListenerException is logged as a single warning without a stack
                    // trace. Any other exception is logged as an error with the exception
                    // attached.
                    if (ex is HttpListenerException)
                    {
                        _log.WarnFormat("HttpListenerException for Operation: {0}. This exception occurs when a client connection timed out.", operationName);
                    }
                    else
                    {
                        // In the format string, {5} is the operation name, {2}|{3}|{4} are client
                        // address, user agent and URI, and {0}: {1} are exception type and
                        // message.
                        _log.Error(
                            "UnCaughtError: Operation: {5} Request: {2}|{3}|{4} -- Error: {0}: {1}".Fmt(
                                exceptionMessage,
                                errorMessage,
                                httpHostAddress,
                                httpUserAgent,
                                httpRequestUri,
                                operationName),
                            ex
                        );
                    }
                }
                catch (Exception loggingException)
                {

                    // Used when building the log line itself throws. The original exception is
                    // still attached so it is not lost.
                    _log.Error(
                        "UncaughtError: Could not log request details! Original error attached at the end! // {0}: {1}".Fmt(
                            loggingException?.GetType().Name,
                            loggingException?.Message),
                        ex
                    );

                }
                
                // All exceptions will immediately cause HTTP requests to immediately fail
                // it's unclear as to why this is the best option, but unless there is documented reason for this
                // we will change this behaviour so errors are isolated to request scope, 
                // unless it's a 503 (Service Not Available) exception, in this case the HttpListener will be aware
                // and abort appropriately.
                if (res.StatusCode != (int)HttpStatusCode.ServiceUnavailable)
                {
                    res.EndRequest(skipHeaders: true);
                }
            });
            // Returns the error DTO that is sent to the client. The user name comes from the
            // session stored under "ITEM_USERSESSION" in the request items; if that entry is
            // missing or cannot be read, the name stays "Unknown".
            this.ServiceExceptionHandlers.Add((httpReq, req, ex) => {
                // Some exceptions (e.g. certain 503 errors) should be handled not by other overrides
                // but here in a global override, which MUST return an object for clients
                // It should not break out of service execution pipeline AFAICT

                string lastUserName = "Unknown";
                try
                {
                    if (httpReq.Items.ContainsKey("ITEM_USERSESSION"))
                    {
                        AdminUserSession session = (AdminUserSession)httpReq.Items["ITEM_USERSESSION"];

                        if (httpReq.Items["ITEM_USERSESSION"] != null)
                        {
                            lastUserName = session.UserName;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Application exceptions are logged as warnings without a stack. Unit-of-work
                // exceptions and all others are logged as errors with the exception.
                if (ex is cyravik.Contract.Exceptions.dvBaseApplicationException)
                {
                    _log.WarnFormat("{2} called {0}: {1}", httpReq.OperationName, ex.Message, lastUserName);
                }
                else if (ex is cyravik.Contract.Exceptions.dvUnitOfWorkException)
                {
                    _log.Error(string.Format("{2} called {0}: {1}", httpReq.OperationName, ex.Message, lastUserName), ex);
                }
                else
                {
                    // Do not spam the log if the Operation EventSubscriber UnRegisters == Page is cloesed.
                    if (!httpReq.OperationName.EqualsIgnoreCase("UnRegisterEventSubscriber"))
                    {
                        _log.Error("UnhandledServiceError: {1} called {0}".Fmt(httpReq.OperationName, lastUserName), ex);
                    }
                }

                // Builds the error response for this request DTO, so the client gets a normal
                // error body instead of a broken connection.
                var result = DtoUtils.CreateErrorResponse(req, ex);
                return result;
            });
            // Turns a wrong-verb request into 405. For example, if "/items" is only routed for
            // POST, a GET to "/items" fails to match, the POST check here matches, and
            // MethodNotAllowedHandler answers. Each call tests up to four verbs against every
            // registered route.
            this.CatchAllHandlers.Add((httpMethod, pathInfo, filePath) =>
            {
                // Called when there is no route or handler for the operation, allows 
                // the app host to manually handle the request. Mainly used to throw the
                // HTML 404 - this doesn't catch the operation gets to authentication. If the
                // operation 404s this method will not fire
                string[] allVerbs = { "GET", "POST", "PUT", "DELETE", "PATCH" };
                var parts = RestPath.GetPathPartsForMatching(pathInfo);

                foreach (var verb in allVerbs)
                {
                    if (verb.Equals(httpMethod, StringComparison.OrdinalIgnoreCase))
                        continue; // Skip the method that was actually called

                    foreach (var restPath in this.RestPaths)
                    {
                        if (restPath.IsMatch(verb, parts, out int _))
                        {
                            return new MethodNotAllowedHandler();
                        }
                    }
                }

                // Returning null hands the request back to ServiceStack, which ends in the
                // NotFound handler registered below.
                return null; // Let it 404
            });
            // Json date handling
            JsConfig.DateHandler = DateHandler.ISO8601DateTime;
            // These settings are set so strings in REST replies are shown in ISO date format
            JsConfig<DateTime>.RawSerializeFn = dt => "\"" + dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\"";
            // Both DateTime forms are written as quoted "yyyy-MM-ddTHH:mm:ss" with invariant
            // digits, without fractional seconds or a time-zone suffix. A null DateTime? returns
            // null instead of a string.
            JsConfig<DateTime?>.RawSerializeFn = dt => dt.HasValue ? 
                "\"" + dt.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\"" : null;
            // Setting RazorHandler for custom NotFound Page
            // we do not use static field initializers because custom pages might not be initialized
            // when the webservice gets turned on (IIS etc.)
            CustomErrorHttpHandlers[HttpStatusCode.NotFound] =
                new StatusPreservingRazorHandler("/Views/NotFound", HttpStatusCode.NotFound);

            // Each handler instance is created once here and shared by all requests, so it holds
            // only read-only state.
            CustomErrorHttpHandlers[HttpStatusCode.Forbidden] =
                new StatusPreservingRazorHandler("/Views/Forbidden", HttpStatusCode.Forbidden);
        }
       
        /// <summary>
        /// Builds absolute URLs for views and redirects. Outside a request, the leading '~' is
        /// stripped and the path is joined to WebHostUrl, or to "/" when WebHostUrl is unset.
        /// </summary>
        public override string ResolveAbsoluteUrl(string virtualPath, IRequest httpReq)
        {
            if (httpReq == null)
                return PathUtils.CombineWith(this.Config.WebHostUrl ?? "/", virtualPath.TrimStart('~'));

            var baseUrl = httpReq.GetBaseUrl();

            if (!string.IsNullOrEmpty(httpReq.Headers["X-Real-HOST"]))
            {
                UriBuilder uriBuilder = new UriBuilder(baseUrl);
                uriBuilder.Scheme = httpReq.Headers["X-Forwarded-Proto"];

                if (httpReq.UrlReferrer != null)
                {
                    // When there is a referrer, its port wins over X-Real-PORT. Convert.ToInt32
                    // gives 0 for a missing header and throws on text that is not a number.
                    uriBuilder.Port = httpReq.UrlReferrer.Port;
                }
                else
                {
                    uriBuilder.Port = Convert.ToInt32(httpReq.Headers["X-Real-PORT"]);
                }

                uriBuilder.Host = httpReq.Headers["X-Real-HOST"];

                virtualPath = PathUtils.CombineWith(uriBuilder.ToString(), virtualPath.TrimStart('~'));

                return virtualPath;
            }
            else
            {
                // Without proxy headers, ServiceStack resolves the URL against the request as
                // received.
                return httpReq.GetAbsoluteUrl(virtualPath);
            }
        }

        /// <summary>
        /// An HttpListenerException at this point means the URL prefix could not be registered. It
        /// is logged and rethrown as an ApplicationException that carries the URL base. Other
        /// failures are logged and rethrown.
        /// </summary>
        public override ServiceStackHost Start(string urlBase)
        {
            try
            {
                _log.InfoFormat("Starting " + clsHelper.GetApplicationNameAndVersion());
                return base.Start(urlBase);
            }
            catch (HttpListenerException eHttp)
            {
                var message = string.Format("Could not start server. Unable to register url base {0}. Please check that the specified port is unused and the service account has permissions to access it.", urlBase);
                _log.Error(message);
                _log.Error("Detailed error:", eHttp);
                throw new ApplicationException(message);
            }
            catch (Exception e)
            {
                _log.Error("Could not start server", e);
                throw e;
            }
        }
        /// <summary>
        /// Same as the single-URL overload, except that the error message lists every URL base,
        /// joined by commas.
        /// </summary>
        public override ServiceStackHost Start(IEnumerable<string> urlBases)
        {
            try
            {
                _log.InfoFormat("Starting " + clsHelper.GetApplicationNameAndVersion());
                return base.Start(urlBases);
            }
            catch (HttpListenerException eHttp)
            {
                var message = string.Format("Could not start server. Unable to register url bases {0}. Please check that the specified port is unused and the service account has permissions to access it.", urlBases.Join(","));
                _log.Error(message);
                _log.Error("Detailed error:", eHttp);
                throw new ApplicationException(message);
            }
            catch (Exception e)
            {
                _log.Error("Could not start server", e);
                throw e;
            }
        }

        /// <summary>
        /// Answers 405 for paths that exist only under other verbs. HTML clients, and requests with
        /// no response content type, get the MethodNotAllowed Razor view; other clients get an
        /// ErrorResponse in their requested format.
        /// </summary>
        class MethodNotAllowedHandler : ServiceStack.Host.Handlers.HttpAsyncTaskHandler
        {
            private readonly ServiceStack.Razor.RazorHandler _razorHandler 
                = new ServiceStack.Razor.RazorHandler("/Views/MethodNotAllowed");
            public override async System.Threading.Tasks.Task ProcessRequestAsync(
                IRequest httpReq, IResponse httpRes, string operationName)
            {
                httpRes.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                httpRes.StatusDescription = "Method Not Allowed";

                var contentType = httpReq.ResponseContentType;
                // Content types such as application/json or application/xml take this branch, and
                // the body is written through the content-type serializer that matches the
                // request.
                if (contentType != null && !contentType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
                {
                    httpRes.ContentType = contentType;

                    var errorResponse = new ServiceStack.ErrorResponse
                    {
                        ResponseStatus = new ServiceStack.ResponseStatus
                        {
                            ErrorCode = "MethodNotAllowed",
                            Message = "Method Not Allowed"
                        }
                    };

                    string serializedBody = HostContext.ContentTypes.SerializeToString(httpReq, errorResponse);
                    await httpRes.WriteAsync(serializedBody);

                    httpRes.EndRequest(skipHeaders: false);
                    return;
                }

                await _razorHandler.ProcessRequestAsync(httpReq, httpRes, operationName);
                
                // The status is set again after the view renders, so the response stays 405 no
                // matter what status the rendering leaves behind.
                httpRes.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                httpRes.StatusDescription = "Method Not Allowed";
            }
        }

        /// <summary>
        /// Renders a Razor error view while making sure the response keeps the given status code.
        /// Non-HTML clients get a serialized ErrorResponse instead of the view.
        /// </summary>
        class StatusPreservingRazorHandler : ServiceStack.Host.Handlers.HttpAsyncTaskHandler
        {
            private readonly ServiceStack.Razor.RazorHandler _inner;
            private readonly int _statusCode;
            private readonly string _statusDescription;

            public StatusPreservingRazorHandler(string razorViewPath, HttpStatusCode statusCode)
            {
                _inner = new ServiceStack.Razor.RazorHandler(razorViewPath);
                _statusCode = (int)statusCode;
                // The enum name is used as the description, so NotFound gives "NotFound" with no
                // space.
                _statusDescription = statusCode.ToString();
            }

            public override async System.Threading.Tasks.Task ProcessRequestAsync(
                IRequest httpReq, IResponse httpRes, string operationName)
            {
                httpRes.StatusCode = _statusCode;
                httpRes.StatusDescription = _statusDescription;

                var contentType = httpReq.ResponseContentType;
                if (contentType != null && !contentType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
                {
                    httpRes.ContentType = contentType;

                    var errorResponse = new ServiceStack.ErrorResponse
                    {
                        ResponseStatus = new ServiceStack.ResponseStatus
                        {
                            ErrorCode = ((HttpStatusCode)_statusCode).ToString(),
                            Message = _statusDescription
                        }
                    };

                    string serializedBody = HostContext.ContentTypes.SerializeToString(httpReq, errorResponse);
                    await httpRes.WriteAsync(serializedBody);

                    httpRes.EndRequest(skipHeaders: false);
                    return;
                }

                await _inner.ProcessRequestAsync(httpReq, httpRes, operationName);
                // The status is applied again after rendering so the view cannot leave the
                // response at 200.
                httpRes.StatusCode = _statusCode;
                httpRes.StatusDescription = _statusDescription;
            }
        }
    }
}
