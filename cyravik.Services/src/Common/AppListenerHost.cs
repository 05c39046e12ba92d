/*
 * AppListenerHost is the self-hosted HTTP listener that receives every request for the server.
 * Configure sets up the container, a query-string filter, session, server-event, Razor and
 * request-log plugins, and the error handlers. It also sets the JSON date format, custom error
 * pages and a 405 fallback. ProcessRequestAsync handles file uploads and a few redirect paths
 * directly and passes everything else to the ServiceStack pipeline, optionally with a buffered
 * request body. ResolveAbsoluteUrl rebuilds absolute URLs from reverse-proxy headers, and the two
 * Start overloads turn listener registration failures into a readable error.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Import;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data;
using cyravik.Data.Dal;
using cyravik.Services.Maintenance;
using cyravik.Services.ServerEvents;
using cyravik.Services.UserManagement;
using Funq;
using NHibernate;
using NHibernate.Linq;
using ServiceStack;
using ServiceStack.Caching;
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using cyravik.Services.Common;
using ServiceStack.Host;
using ServiceStack.Host.Handlers;
using ServiceStack.Razor;
using ServiceStack.Text;
using ServiceStack.VirtualPath;
using ServiceStack.Web;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Globalization;
using cyravik.Services.Documents;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using log4net;

namespace cyravik.Services.Common
{
    /// <summary>
    /// The host finds its services by scanning the assembly that contains UserLoginService.
    /// </summary>
    public class AppListenerHost : AppSelfHostBase
    {
        /// <summary>
        /// Every handler registered in Configure and both Start overloads log through this one
        /// "cyravik.Server" logger.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// The application name and version passed to the base constructor is the same text that
        /// Start logs.
        /// </summary>
        public AppListenerHost()
            : base(clsHelper.GetApplicationNameAndVersion(), typeof(UserLoginService).Assembly)
        {
        }

        /// <summary>
        /// ServiceStack calls Configure once during host initialisation. The handlers and plugins
        /// added here apply to every request that later reaches the base pipeline.
        /// </summary>
        public override void Configure(Container container)
        {
            // ReuseScope.None makes each resolve create a new UnitOfWork, so two services never
            // share one database session through the container.
            container.Register<IUnitOfWork>(c => new UnitOfWork()).ReusedWithin(ReuseScope.None);
            // The raw /fileupload requests are handed to this handler in ProcessRequestAsync.
            container.RegisterAutoWired<cyravik.Services.Documents.FileUploadHandler>();

            // Define query parameters that must not appear in URLs (session tokens, sensitive identifiers, etc.)
            // which might be used for session fixation attacks or would bypass security measures
            var forbiddenQueryParams = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                // Session and Authentication Tokens
                "SessionGuid",
                "ss-id",                // ServiceStack session ID
                "ss-pid",               // ServiceStack permanent session ID
                "ss-tok",               // ServiceStack session token
                "ss-opt",               // ServiceStack session option
                "BearerToken",          // JWT bearer token
                "RefreshToken",         // JWT refresh token
            };

            // The filter runs before any routing or service code. It only checks key names, and
            // the set's OrdinalIgnoreCase comparer makes "?SESSIONGUID=1" match "SessionGuid" just
            // as "?SessionGuid=1" does.
            PreRequestFilters.Add((httpReq, httpRes) =>
            {
                // Only check query string parameters, not body parameters (POST/PUT)
                var queryParams = httpReq.QueryString;
                if (queryParams != null)
                {
                    // A query item can produce a null key, so every key is checked for null before
                    // it is looked up in the forbidden set.
                    foreach (string? key in queryParams.AllKeys)
                    {
                        // Check for forbidden sensitive parameters in the URL query string
                        if (key != null && forbiddenQueryParams.Contains(key))
                        {
                            // Log the blocked request for security monitoring (mask sensitive values)
                            string maskedUrl = httpReq.AbsoluteUri;
                            if (!string.IsNullOrEmpty(maskedUrl))
                            {
                                // Mask sensitive query parameters in the URL
                                try
                                {
                                    // Only key names go into the log line, never values. For
                                    // "/api?a=1&ss-id=x" the logged URL becomes
                                    // "/api?a=[value]&ss-id=[REDACTED]".
                                    var baseUrl = httpReq.AbsoluteUri.Split('?')[0];

                                    // Mask any forbidden parameters
                                    var maskedParams = new List<string>();
                                    foreach (var paramKey in queryParams.AllKeys)
                                    {
                                        if (paramKey != null && !forbiddenQueryParams.Contains(paramKey))
                                        {
                                            maskedParams.Add($"{paramKey}=[value]");
                                        }
                                        else if (paramKey != null)
                                        {
                                            maskedParams.Add($"{paramKey}=[REDACTED]");
                                        }
                                    }
                                    maskedUrl = maskedParams.Count > 0 ? baseUrl + "?" + string.Join("&", maskedParams) : baseUrl;
                                }
                                catch (Exception)
                                {
                                    // If building the masked list throws, the whole query is
                                    // replaced by one marker and only the path stays readable.
                                    maskedUrl = httpReq.AbsoluteUri.Split('?')[0] + "?[REDACTED]";
                                }
                            }
                            _log.WarnFormat("Blocked request with sensitive parameter '{0}' in URL query string from {1}: {2}", key, httpReq.UserHostAddress, maskedUrl);

                            // Prevent processing
                            httpRes.StatusCode = 403;
                            httpRes.StatusDescription = "Forbidden";
                            // Ending the response with 403 stops the request before it reaches a
                            // service. The break means one warning is logged per request, even
                            // when several forbidden keys are present.
                            httpRes.EndRequest(skipHeaders: false);
                            break; // No need to check further parameters
                        }
                    }
                }
            });

            // The memory cache lives inside this process only, so its entries are lost on restart
            // and are not shared with other server instances.
            container.Register<ICacheClient>(new MemoryCacheClient());

            Plugins.Add(new SessionFeature());

            // Only authenticated users can subscribe to server events. Subscriptions are announced
            // to their channel, and a subscription is not bound to the client's network address.
            var serverEventsFeature = new ServerEventsFeature
            {
                LimitToAuthenticatedUsers = true,
                NotifyChannelOfSubscriptions = true,
                ValidateUserAddress = false,
            };
            //setup callbacks for concrete known types
            var server = container.TryResolve<IServerEvents>();
            // All five server-event callbacks go to the ServerEventsManager singleton, which keeps
            // the subscription handling in one place.
            serverEventsFeature.OnConnect = ServerEventsManager.Instance.OnConnect;
            serverEventsFeature.OnCreated = ServerEventsManager.Instance.OnCreated;
            serverEventsFeature.OnInit = ServerEventsManager.Instance.OnInit;
            serverEventsFeature.OnSubscribe = ServerEventsManager.Instance.OnSubscribe;
            serverEventsFeature.OnUnsubscribe = ServerEventsManager.Instance.OnUnsubscribe;
            Plugins.Add(serverEventsFeature);

            // Razor views are compiled only from the executing assembly, and live reload is off,
            // so view changes need a rebuilt assembly.
            var razorFormat = new RazorFormat
            {
                LoadUnloadedAssemblies = false,
                LoadFromAssemblies = new List<Assembly>
                {
                    Assembly.GetExecutingAssembly()
                },
                EnableLiveReload = false,
            };

            Plugins.Add(razorFormat);
            // The request bodies of these three operations, two logins and the import start, are
            // left out of the request log; all other requests are logged in full by
            // DvRequestLogger.
            var hideFromRequestLogDtos = new[]
            {
                typeof(UserLogin),
                typeof(MaintenanceLogin),
                typeof(ImportAPI_StartImport)
            };
            Plugins.Add(new RequestLogsFeature()
            {
                HideRequestBodyForRequestDtoTypes = hideFromRequestLogDtos,
                RequestLogger=new DvRequestLogger()
            });
            // With DebugMode off, error responses carry no stack traces. Requests for the root
            // path are redirected to "/web".
            SetConfig(new HostConfig
            {
                DebugMode = false,
                DefaultRedirectPath = "/web",
            });
            // Removing X-Powered-By keeps the framework name out of every response header.
            Config.GlobalResponseHeaders.Remove("X-Powered-By");

            //add copy of client-folder as a virtual path so we can serve custom clients as well
            var cyravikMobilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "webclient", "cyravikMobile");
            // Both "mobile" and "m" expose the same webclient/cyravikMobile folder next to the
            // executable. The redirects in ProcessRequestAsync send bare "/m" and "/mobile"
            // requests on from there.
            AddVirtualFileSources.Add(new FileSystemMapping("mobile", cyravikMobilePath));
            AddVirtualFileSources.Add(new FileSystemMapping("m", cyravikMobilePath));

            //cannot serve files w/o a mime-type, so let's allow this for mjs (ES6 modules - pdf.js is using them)
            HostConfig.Instance.AllowFileExtensions.Add("mjs");
            // ServiceStack serves a static file only when its extension is allowed and has a MIME
            // type; "mjs" needs both, otherwise the pdf.js modules would not load.
            MimeTypes.ExtensionMimeTypes["mjs"] = "text/javascript";

            // These extensions already have MIME types, so adding them to the allow list is enough
            // for them to be served as static files.
            HostConfig.Instance.AllowFileExtensions.Add("properties");
            HostConfig.Instance.AllowFileExtensions.Add("json");
            HostConfig.Instance.AllowFileExtensions.Add("bcmap");
            HostConfig.Instance.AllowFileExtensions.Add("ftl");

            // This handler covers exceptions that escape the pipeline outside a service, for
            // example in filters or handlers. It sets the status, logs the request details and
            // ends the response.
            UncaughtExceptionHandlers.Add((req, res, operationName, ex) =>
            {
                try
                {
                    //set status code for special ServiceStack error types
                    if (ex is HttpError)
                    {
                        var error = (HttpError) ex;
                        // An HttpError keeps its own status. When it has no description, the enum
                        // name is used, so a 404 is described as "NotFound".
                        res.StatusCode = (int) error.StatusCode;
                        res.StatusDescription = error.StatusDescription ?? error.StatusCode.ToString();
                    }
                    //any other error turns a response still at the default status into a server error
                    else if (res.StatusCode == (int) HttpStatusCode.OK)
                    {
                        // The status is raised to 500 only while it is still 200, so a status that
                        // earlier code already set, such as 403, is kept.
                        res.StatusCode = (int) HttpStatusCode.InternalServerError;
                    }

                    // Each request detail is read inside its own try, so one failing property does
                    // not stop the others from being logged.
                    var errorType = "UKNOWN ERROR TYPE";
                    try
                    {
                        errorType = ex?.GetType()?.Name;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine exception type. Original Error:",ex);
                        // ignored
                    }
                    var errorMessage = "UKNOWN ERROR MESSAGE";
                    try
                    {
                        errorMessage = ex?.Message;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine exception message. Original Error:",ex);
                        // ignored
                    }
                    var requestHost = "UNKNOWN HOST ADDRESS";
                    try
                    {
                        requestHost = req?.UserHostAddress;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine user host address in request. Original Error:",ex);
                        // ignored
                    }
                    var userAgent = "UNKNOWN USER AGENT";
                    try
                    {
                        userAgent = req?.UserAgent;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    var requestUri = "UNKNOWN REQUEST URI";
                    try
                    {
                        requestUri = req?.AbsoluteUri;
                    }
                    catch (Exception)
                    {
                        _log.Debug("FollowupError: Could not determine exception type in request. Original Error:",ex);
                        // ignored
                    }
                    
                    // HttpListenerException is logged only as a warning naming the operation,
                    // without the request details.
                    if (ex is HttpListenerException)
                    {
                        _log.WarnFormat("HttpListenerException for Operation: {0}. This exception occurs when a client connection timed out.", operationName);
                    }
                    else
                    {
                        _log.Error($"UnCaughtError: Operation: {operationName} Request: {requestHost}|{userAgent}|{requestUri} -- Error: {errorType}: {errorMessage}", ex);
                    }
                }
                catch (Exception kex)
                {
                    // If anything in the logging block throws, both the secondary error and the
                    // original exception are still written.
                    _log.Error($"UncaughtError: Could not log request details! Original error attached at the end! // {kex?.GetType().Name}: {kex?.Message}", ex);
                }

                // A 503 response is not ended here; every other status is ended after logging.
                if (res.StatusCode != 503)
                {
                    res.EndRequest();
                }
            });

            // This handler covers exceptions thrown inside service methods. Its return value
            // becomes the error response body sent to the client.
            ServiceExceptionHandlers.Add((httpReq, req, ex) =>
            {
                //Log Error
                string sessionUser = "Unknown";
                try
                {
                    // The user name comes from the request's "ITEM_USERSESSION" item. Any failure
                    // while reading it leaves "Unknown" in the log line.
                    if (httpReq.Items.ContainsKey("ITEM_USERSESSION"))
                    {
                        var session = (Usersessions)httpReq.Items["ITEM_USERSESSION"];
                        if (httpReq.Items["ITEM_USERSESSION"] != null)
                            sessionUser = session.Userloginname;
                    }
                }
                catch (Exception)
                { }

                // The log level depends on the exception type. HttpError and
                // dvBaseApplicationException are warnings, dvUnitOfWorkException is an error with
                // its stack, and anything else is an unhandled error.
                if (ex is HttpError)
                {
                    var error = (HttpError)ex;
                    httpReq.Response.StatusCode = (int)error.StatusCode;
                    httpReq.Response.StatusDescription = error.StatusDescription ?? error.StatusCode.ToString();

                    _log.WarnFormat("{2} called {0}: HttpError {1} - {3}",
                        httpReq?.OperationName,
                        error.StatusCode,
                        sessionUser,
                        error.Message);
                }
                // these are expected application errors, we do not need to log them.
                else if (ex is dvBaseApplicationException)
                {
                    _log.WarnFormat("{2} called {0}: {1}",
                        httpReq?.OperationName,
                        ex?.Message,
                        sessionUser);
                        
                }
                else if (ex is dvUnitOfWorkException)
                {
                    _log.Error($"{sessionUser} called {httpReq?.OperationName}: {ex?.Message}",ex);
                }
                else
                {
                    // When a client closes an event-stream or UnRegisterEventSubscriber call, the
                    // exception is not logged, which keeps routine disconnects out of the error
                    // log.
                    if (httpReq !=null  &&  httpReq.OperationName !=null && // This check is necessary, because somehow operationName is sometimes empty
                        (httpReq.OperationName.EqualsIgnoreCase("UnRegisterEventSubscriber") || httpReq.OperationName.EqualsIgnoreCase("event-stream")))
                    {
                        //ignore sse (event-stream) connections which are forcefully closed by client...
                    }
                    else
                    {
                        _log.Error($"UnhandledServiceError: {sessionUser} called {httpReq?.OperationName}",ex);
                    }
                }

                //call default exception handler or prepare your own custom response here
                dynamic errorResponse = null;
                try
                {
                    // ServiceStack's default error DTO is built from the request and exception. If
                    // building it fails, the failure is logged at debug level and null is
                    // returned.
                    errorResponse = DtoUtils.CreateErrorResponse(req, ex);
                }
                catch (Exception dummy)
                {
                    _log.Debug("Error while creating error response. Details:",dummy);
                }
                return errorResponse;
            });



            // DateTime values are written as "yyyy-MM-ddTHH:mm:ss" with invariant culture, with no
            // fractional seconds and no time-zone suffix.
            JsConfig.DateHandler = DateHandler.ISO8601DateTime;
            JsConfig<DateTime>.RawSerializeFn = dt =>
                "\"" + dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\"";
            // A nullable DateTime uses the same format when it has a value; without a value the
            // function returns null.
            JsConfig<DateTime?>.RawSerializeFn = dt =>
                dt.HasValue
                    ? "\"" + dt.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "\""
                    : default;

            // In maintenance mode the mail configuration correction is skipped at startup;
            // otherwise it runs once in its own unit of work.
            if (!StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                using (var unitOfWork = new UnitOfWork())
                {
                    unitOfWork.Run(session =>
                    {
                        var mgr = new BusinessRegisteredSystemsManagement(session);
                        mgr.CorrectMailConfigurations();
                    }, System.Data.IsolationLevel.ReadUncommitted);
                }
            }

            // Change default CSV Seperator
            CsvConfig.ItemSeperatorString = ";";

            // Catch Service Unavailable and Not Found 404 Exceptions by server components (like file-services) 
            // otherwise the 503 page would contain a 200 OK status code
            CustomErrorHttpHandlers[HttpStatusCode.ServiceUnavailable] = new StatusPreservingRazorHandler("/Views/ServiceUnavailable", HttpStatusCode.ServiceUnavailable);
            // Not-found and forbidden errors from server components are rendered through the same
            // status-preserving handler as the 503 page, so the view is not sent with 200.
            CustomErrorHttpHandlers[HttpStatusCode.NotFound] = new StatusPreservingRazorHandler("/Views/NotFound", HttpStatusCode.NotFound);
            CustomErrorHttpHandlers[HttpStatusCode.Forbidden] = new StatusPreservingRazorHandler("/Views/Forbidden", HttpStatusCode.Forbidden);
            
            
            // Respond with 405 when the path is only registered for other HTTP methods
            CatchAllHandlers.Add((httpMethod, pathInfo, filePath) =>
            {
                // This catch-all runs for paths that no other handler claimed. If the path matches
                // a registered route for any of the other four methods, the client gets 405
                // instead of 404; returning null lets normal not-found handling go ahead. For
                // example, a GET to a POST-only route returns 405.
                var httpMethods = new[] { "GET", "POST", "PUT", "DELETE", "PATCH" };
                var pathParts = RestPath.GetPathPartsForMatching(pathInfo);

                foreach (var otherMethod in httpMethods)
                {
                    if (otherMethod.Equals(httpMethod, StringComparison.OrdinalIgnoreCase))
                        continue;

                    foreach (var restPath in RestPaths)
                    {
                        if (restPath.IsMatch(otherMethod, pathParts, out _))
                            return new MethodNotAllowedHandler();
                    }
                }

                return null;
            });

        }

        /// <summary>
        /// An HttpListenerException, such as the URL base already being in use or the account
        /// lacking permission for it, is rethrown as an ApplicationException with a readable
        /// message. Other exceptions are logged and thrown again.
        /// </summary>
        public override ServiceStackHost Start(string urlBase)
        {
            try
            {
                _log.InfoFormat("Starting " + clsHelper.GetApplicationNameAndVersion());
                return base.Start(urlBase);
            }
            catch (HttpListenerException ex)
            {
                var errorText = string.Format("Could not start server. Unable to register url base {0}. Please check that the specified port is unused and the service account has permissions to access it.", urlBase);
                _log.Error(errorText);
                _log.Error("Detailed error:",ex);
                throw new ApplicationException(errorText);
            }
            catch (Exception ex)
            {
                _log.Error("Could not start server",ex);
                throw ex;
            }
        }
        /// <summary>
        /// This is the same startup handling for several URL bases; they are joined with commas in
        /// the error text.
        /// </summary>
        public override ServiceStackHost Start(IEnumerable<string> urlBases)
        {
            try
            {
                _log.InfoFormat("Starting " + clsHelper.GetApplicationNameAndVersion());
                return base.Start(urlBases);
            }
            catch (HttpListenerException ex)
            {
                var errorText = string.Format("Could not start server. Unable to register url bases {0}. Please check that the specified port is unused and the service account has permissions to access it.", urlBases.Join(","));
                _log.Error(errorText);
                _log.Error("Detailed error:",ex);
                throw new ApplicationException(errorText);
            }
            catch (Exception ex)
            {
                _log.Error("Could not start server",ex);
                throw ex;
            }
        }

        /// <summary>
        /// Without a request, the URL is built from Config.WebHostUrl or "/". With an X-Real-HOST
        /// header, the scheme, port and host all come from proxy data; with only X-Forwarded-For,
        /// the host of the request's base URL is kept. Otherwise ServiceStack's normal absolute URL
        /// is used.
        /// </summary>
        public override string ResolveAbsoluteUrl(string virtualPath, IRequest httpReq)
        {
            if (httpReq == null)
                return (Config.WebHostUrl ?? "/").CombineWith(virtualPath.TrimStart('~'));

            var url = httpReq.GetBaseUrl();
            
            if (!string.IsNullOrEmpty(httpReq.Headers["X-Real-HOST"]))
            {
                var urlBuilder = new UriBuilder(url);
                urlBuilder.Scheme = httpReq.Headers["X-Forwarded-Proto"];
                try
                {
                    // The referrer's port is preferred over the header. If the referrer cannot be
                    // read because the request is disposed, the X-Real-PORT header is used
                    // instead.
                    if (httpReq.UrlReferrer != null)
                    {
                        urlBuilder.Port = httpReq.UrlReferrer.Port;
                    }
                    else
                    {
                        // Convert.ToInt32 returns 0 when the header is missing, because the
                        // indexer then yields null.
                        urlBuilder.Port = Convert.ToInt32(httpReq.Headers["X-Real-PORT"]);
                    }
                }
                catch (ObjectDisposedException)
                {
                    urlBuilder.Port = Convert.ToInt32(httpReq.Headers["X-Real-PORT"]);
                }
                urlBuilder.Host = httpReq.Headers["X-Real-HOST"];
                
                // A leading "~" is removed from the virtual path before it is appended to the
                // rebuilt base URL.
                virtualPath = urlBuilder.ToString().CombineWith(virtualPath.TrimStart('~'));
                return virtualPath;
            }
            else if (!string.IsNullOrEmpty(httpReq.Headers["X-Forwarded-For"]))
            {
                //Different apache versions use different headers so it is common to use both...
                var urlBuilder = new UriBuilder(url);
                urlBuilder.Scheme = httpReq.Headers["X-Forwarded-Proto"];
                try
                {
                    if (httpReq.UrlReferrer != null)
                    {
                        urlBuilder.Port = httpReq.UrlReferrer.Port;
                    }
                    else
                    {
                        // This branch reads X-Forwarded-Port instead of X-Real-PORT, and it leaves
                        // the host unchanged.
                        urlBuilder.Port = Convert.ToInt32(httpReq.Headers["X-Forwarded-Port"]);
                    }
                }
                catch (ObjectDisposedException)
                {
                    urlBuilder.Port = Convert.ToInt32(httpReq.Headers["X-Forwarded-Port"]);
                }
                
                virtualPath = urlBuilder.ToString().CombineWith(virtualPath.TrimStart('~'));
                return virtualPath;
            }
            return httpReq.GetAbsoluteUrl(virtualPath);
        }

        /// <summary>
        /// A 405 answer is sent as a serialized ErrorResponse when the client asked for a non-HTML
        /// type, and as the MethodNotAllowed Razor view otherwise.
        /// </summary>
        class MethodNotAllowedHandler : HttpAsyncTaskHandler
        {
            readonly RazorHandler _razorHandler = new RazorHandler("/Views/MethodNotAllowed");

            public override async Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
            {
                httpRes.StatusCode = 405;
                httpRes.StatusDescription = "Method Not Allowed";

                var contentType = httpReq.ResponseContentType;
                if (contentType != null && !contentType.StartsWith(MimeTypes.Html, StringComparison.OrdinalIgnoreCase))
                {
                    httpRes.ContentType = contentType;
                    var errorResponse = new ErrorResponse
                    {
                        ResponseStatus = new ResponseStatus
                        {
                            ErrorCode = nameof(HttpStatusCode.MethodNotAllowed),
                            Message = "Method Not Allowed"
                        }
                    };
                    var serializedBody = HostContext.ContentTypes.SerializeToString(httpReq, errorResponse);
                    await httpRes.WriteAsync(serializedBody);
                    httpRes.EndRequest(skipHeaders: false);
                    return;
                }

                    await _razorHandler.ProcessRequestAsync(httpReq, httpRes, operationName);
                // The status is set again after the view renders, because rendering can reset the
                // response status.
                httpRes.StatusCode = 405;
                httpRes.StatusDescription = "Method Not Allowed";
            }
        }

        // Wraps RazorHandler to ensure the HTTP status code is preserved even when
        // ConfigureView/ProcessView reinitializes the response mid-render.
        class StatusPreservingRazorHandler(string razorViewPath, HttpStatusCode statusCode) : HttpAsyncTaskHandler
        {
            readonly RazorHandler _inner = new RazorHandler(razorViewPath);
            /// <summary>
            /// The status is stored as a number and as its enum name; for example, NotFound gives
            /// 404 and the description "NotFound".
            /// </summary>
            readonly int _statusCode = (int)statusCode;
            readonly string _statusDescription = statusCode.ToString();

            public override async Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
            {
                httpRes.StatusCode = _statusCode;
                httpRes.StatusDescription = _statusDescription;

                var contentType = httpReq.ResponseContentType;
                // For non-HTML clients, the ErrorCode and Message in the body are both the status
                // enum name, serialized in the requested content type.
                if (contentType != null && !contentType.StartsWith(MimeTypes.Html, StringComparison.OrdinalIgnoreCase))
                {
                    httpRes.ContentType = contentType;
                    var errorResponse = new ErrorResponse
                    {
                        ResponseStatus = new ResponseStatus
                        {
                            ErrorCode = ((HttpStatusCode)_statusCode).ToString(),
                            Message = _statusDescription
                        }
                    };
                    var serializedBody = HostContext.ContentTypes.SerializeToString(httpReq, errorResponse);
                    await httpRes.WriteAsync(serializedBody);
                    httpRes.EndRequest(skipHeaders: false);
                    return;
                }

                // The status and description are set again after the inner Razor handler runs,
                // because rendering can overwrite them.
                await _inner.ProcessRequestAsync(httpReq, httpRes, operationName);
                httpRes.StatusCode = _statusCode;
                httpRes.StatusDescription = _statusDescription;
            }
        }

        /// <summary>
        /// Raw listener contexts are routed here, and paths are compared in lower case. The first
        /// four branches run on a task and never enter the ServiceStack pipeline, so pre-request
        /// filters and exception handlers do not apply to them.
        /// </summary>
        protected override Task ProcessRequestAsync(HttpListenerContext context)
        {
            Task? processTask;
            // Any path that contains "/fileupload" is handled by a container-resolved
            // FileUploadHandler, which reads the listener context directly.
            if (context.Request.Url.AbsolutePath.ToLower().Contains("/fileupload"))
            {
                processTask = Task.Factory.StartNew((() =>
                {
                    var thread = Container.Resolve<FileUploadHandler>();
                    thread.HandleFileUpload(context);
                }));
            }
            else if (context.Request.Url.AbsolutePath.ToLower().EndsWithIgnoreCase("/services"))
            {
                // A path ending in "/services" gets a 302 redirect to the same lower-cased path
                // with a trailing slash.
                processTask = Task.Factory.StartNew((() =>
                {
                 context.Response.StatusCode = 302;
                 context.Response.AddHeader("Location", context.Request.Url.AbsolutePath.ToLower() + "/");
                 context.Response.Close();
                }));
            }
            else if (context.Request.Url.AbsolutePath.ToLower().EndsWithIgnoreCase("/m"))
            {
                processTask = Task.Factory.StartNew((() =>
                {
                    context.Response.StatusCode = 301;
                    // Two characters, "/m", are cut from the end and the mobile index path is
                    // appended, keeping the query; "/app/m?x=1" becomes
                    // "/app/webclient/cyravikMobile/index.html?x=1".
                    var newUrl = context.Request.Url.AbsolutePath.ToLower().Substring(0, context.Request.Url.AbsolutePath.Length - 2) + "/webclient/cyravikMobile/index.html";
                    if (!string.IsNullOrEmpty(context.Request.Url.Query))
                        newUrl = newUrl + context.Request.Url.Query;

                    context.Response.AddHeader("Location", newUrl);
                    context.Response.Close();
                }));
            }
            else if (context.Request.Url.AbsolutePath.ToLower().EndsWithIgnoreCase("/mobile"))
            {
                processTask = Task.Factory.StartNew((() =>
                {
                    context.Response.StatusCode = 301;
                    // Seven characters, "/mobile", are cut from the end and the query is kept;
                    // "/app/mobile" redirects to "/app".
                    var newUrl = context.Request.Url.AbsolutePath.ToLower().Substring(0, context.Request.Url.AbsolutePath.Length - 7);
                    if (!string.IsNullOrEmpty(context.Request.Url.Query))
                        newUrl = newUrl + context.Request.Url.Query;
                    context.Response.AddHeader("Location", newUrl);
                    context.Response.Close();
                }));
            }
            else
            {
                // When buffering is on, the body is copied into a seekable MemoryStream, so
                // ServiceStack can read it more than once.
                if (StaticObjects.CurrentSettings.CurrentBaseSettings.UseBufferedRequestStreams)
                {
                    // Create a memory stream to buffer the request body
                    var bufferedStream = new MemoryStream();
                    {
                        
                        // Only bodies with a known positive length are copied; ContentLength64 is
                        // -1 when the length is unknown, and such a request keeps its original
                        // stream.
                        if (context.Request.ContentLength64 > 0)
                        {
                            context.Request.InputStream.CopyTo(bufferedStream);
                            bufferedStream.Position = 0;

                            // Replace the request body stream using reflection
                            // This is necessary because HttpListenerRequest.InputStream is read-only
                            // and we need to provide a seekable stream for ServiceStack
                            FieldInfo field = typeof(HttpListenerRequest).GetField("m_RequestStream", BindingFlags.NonPublic | BindingFlags.Instance);
                            if (field != null)
                            {
                                field.SetValue(context.Request, bufferedStream);
                            }
                        }

                        processTask = base.ProcessRequestAsync(context);
                        // The buffer is disposed after the pipeline task finishes, whether that
                        // task succeeded or failed.
                        processTask.ContinueWith(_ => bufferedStream.Dispose());
                    }
                }
                else
                {
                    processTask = base.ProcessRequestAsync(context);
                }
            }

            return processTask;
        }
    }
}
