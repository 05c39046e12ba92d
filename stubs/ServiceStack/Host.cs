// Stand-in for ServiceStack's self-host (ServiceStackHost, AppHostHttpListenerBase, AppSelfHostBase, HostConfig,
// HostContext): serves the Service classes of the given assemblies on System.Net.HttpListener, routed by the
// request DTOs' [Route] attributes and /json/reply/{Dto}, with filters, exception handlers and plug-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Funq;
using ServiceStack.Host;
using ServiceStack.Host.HttpListener;
using ServiceStack.IO;
using ServiceStack.Text;
using ServiceStack.VirtualPath;
using ServiceStack.Web;

namespace ServiceStack
{
    public interface IPlugin
    {
        void Register(IAppHost appHost);
    }

    public interface IAppHost
    {
        Container Container { get; }
        HostConfig Config { get; }
        List<Action<IRequest, IResponse>> PreRequestFilters { get; }
        List<IPlugin> Plugins { get; }
        Dictionary<string, Func<IRequest, IResponse, Task>> RawHandlers { get; }
        void RegisterService(Type serviceType);
    }

    public delegate void HandleUncaughtExceptionDelegate(IRequest httpReq, IResponse httpRes, string operationName, Exception ex);

    public delegate object HandleServiceExceptionDelegate(IRequest httpReq, object request, Exception ex);

    public delegate IServiceStackHandler HttpHandlerResolverDelegate(string httpMethod, string pathInfo, string filePath);

    public class HostConfig
    {
        public static HostConfig Instance { get; private set; } = new HostConfig();

        public HostConfig()
        {
            GlobalResponseHeaders = new Dictionary<string, string>
            {
                { "X-Powered-By", "ServiceStack" },
            };
            AllowFileExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "js", "ts", "css", "htm", "html", "shtm", "txt", "xml", "rss", "csv", "pdf", "jpg", "jpeg", "gif", "png", "bmp",
                "ico", "tif", "tiff", "svg", "avi", "divx", "m3u", "mov", "mp3", "mpeg", "mpg", "qt", "vob", "wav", "wma", "wmv",
                "flv", "swf", "xap", "xaml", "ogg", "ogv", "mp4", "webm", "eot", "ttf", "woff", "woff2", "map", "webp", "wasm",
            };
            DefaultContentType = MimeTypes.Json;
        }

        public bool DebugMode { get; set; }
        public string DefaultRedirectPath { get; set; }
        public string WebHostUrl { get; set; }
        public string DefaultContentType { get; set; }
        public Dictionary<string, string> GlobalResponseHeaders { get; set; }
        public HashSet<string> AllowFileExtensions { get; set; }

        internal static void Set(HostConfig config) => Instance = config;
    }

    public static class HostContext
    {
        public static ServiceStackHost AppHost => ServiceStackHost.Instance;
        public static HostConfig Config => AppHost?.Config ?? HostConfig.Instance;
        public static Container Container => AppHost?.Container;
        public static IContentTypes ContentTypes { get; } = new JsonContentTypes();
        public static IVirtualPathProvider VirtualFileSources => AppHost?.VirtualFileSources;
        public static T TryResolve<T>() => AppHost == null ? default(T) : AppHost.TryResolve<T>();
        public static T Resolve<T>() => AppHost.Resolve<T>();
    }

    public interface IContentTypes
    {
        string SerializeToString(IRequest req, object response);
    }

    internal class JsonContentTypes : IContentTypes
    {
        /// <summary>
        /// This serializes to JSON whatever the request asks for. ServiceStack's ContentTypes picks
        /// the serializer from the response content type of the request.
        /// </summary>
        public string SerializeToString(IRequest req, object response) => JsonSerializer.SerializeToString(response);
    }

    /// <summary>The host: routes, services, filters, handlers, plug-ins and the Funq container.</summary>
    public abstract class ServiceStackHost : IAppHost, IDisposable
    {
        private class Operation
        {
            public Type RequestType;
            public Type ServiceType;
            public Dictionary<string, MethodInfo> Actions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly Dictionary<Type, Operation> _operations = new Dictionary<Type, Operation>();
        private readonly Dictionary<string, Type> _operationsByName = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IPlugin> _loadedPlugins = new List<IPlugin>();

        public static ServiceStackHost Instance { get; protected set; }

        protected ServiceStackHost(string serviceName, params Assembly[] assembliesWithServices)
        {
            ServiceName = serviceName;
            ServiceAssemblies = assembliesWithServices.ToList();
            Container = new Container();
            Config = HostConfig.Instance;
            PreRequestFilters = new List<Action<IRequest, IResponse>>();
            GlobalRequestFilters = new List<Action<IRequest, IResponse, object>>();
            GlobalResponseFilters = new List<Action<IRequest, IResponse, object>>();
            // This starts empty. ServiceStack's host adds its default plug-ins here, such as the
            // metadata pages and the HTML and CSV formats.
            Plugins = new List<IPlugin>();
            UncaughtExceptionHandlers = new List<HandleUncaughtExceptionDelegate>();
            ServiceExceptionHandlers = new List<HandleServiceExceptionDelegate>();
            CustomErrorHttpHandlers = new Dictionary<HttpStatusCode, IServiceStackHandler>();
            CatchAllHandlers = new List<HttpHandlerResolverDelegate>();
            RestPaths = new List<RestPath>();
            AddVirtualFileSources = new List<IVirtualPathProvider>();
            RawHandlers = new Dictionary<string, Func<IRequest, IResponse, Task>>(StringComparer.OrdinalIgnoreCase);
        }

        public string ServiceName { get; }
        public List<Assembly> ServiceAssemblies { get; }
        public Container Container { get; }
        public HostConfig Config { get; private set; }
        public List<Action<IRequest, IResponse>> PreRequestFilters { get; }
        public List<Action<IRequest, IResponse, object>> GlobalRequestFilters { get; }
        public List<Action<IRequest, IResponse, object>> GlobalResponseFilters { get; }
        public List<IPlugin> Plugins { get; }
        public List<HandleUncaughtExceptionDelegate> UncaughtExceptionHandlers { get; }
        public List<HandleServiceExceptionDelegate> ServiceExceptionHandlers { get; }
        public Dictionary<HttpStatusCode, IServiceStackHandler> CustomErrorHttpHandlers { get; }
        public List<HttpHandlerResolverDelegate> CatchAllHandlers { get; }
        public List<RestPath> RestPaths { get; }
        public List<IVirtualPathProvider> AddVirtualFileSources { get; }
        public IVirtualPathProvider VirtualFileSources { get; private set; }
        public Dictionary<string, Func<IRequest, IResponse, Task>> RawHandlers { get; }
        public IRequestLogger RequestLogger { get; set; }
        public bool IsReady { get; private set; }

        /// <summary>Directory that static files and views are looked up in (the directory of the host's assembly).</summary>
        public string WebRootPath { get; set; }

        public abstract void Configure(Container container);

        public void SetConfig(HostConfig config)
        {
            Config = config;
            HostConfig.Set(config);
        }

        public virtual ServiceStackHost Init()
        {
            Instance = this;
            if (WebRootPath == null)
                WebRootPath = Path.GetDirectoryName(GetType().Assembly.Location);
            foreach (var assembly in ServiceAssemblies)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                // Services are only recorded as operations and are never registered in the
                // container, as ServiceStack does. So Container.Exists for a service type stays
                // false.
                foreach (var type in types.Where(t => typeof(Service).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                    RegisterService(type);
            }
            Container.Register<IAppHost>(this);
            Configure(Container);
            foreach (var plugin in Plugins.ToList())
                LoadPlugin(plugin);
            var sources = new List<IVirtualPathProvider>(AddVirtualFileSources) { new FileSystemVirtualFiles(WebRootPath) };
            VirtualFileSources = new MultiVirtualFiles(sources);
            IsReady = true;
            return this;
        }

        public void LoadPlugin(IPlugin plugin)
        {
            if (_loadedPlugins.Contains(plugin)) return;
            _loadedPlugins.Add(plugin);
            if (!Plugins.Contains(plugin)) Plugins.Add(plugin);
            plugin.Register(this);
        }

        public T GetPlugin<T>() where T : class, IPlugin => Plugins.OfType<T>().FirstOrDefault();

        /// <summary>Registers the actions (Get/Post/Put/Delete/Patch/Head/Options/Any taking one request DTO) of a service.</summary>
        public void RegisterService(Type serviceType)
        {
            foreach (var method in serviceType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                var verb = method.Name.ToUpperInvariant();
                if (!IsVerb(verb)) continue;
                var pars = method.GetParameters();
                if (pars.Length != 1) continue;
                var requestType = pars[0].ParameterType;
                if (requestType.IsValueType || requestType == typeof(string) || requestType == typeof(object)) continue;

                if (!_operations.TryGetValue(requestType, out var op))
                {
                    op = new Operation { RequestType = requestType, ServiceType = serviceType };
                    _operations[requestType] = op;
                    _operationsByName[requestType.Name] = requestType;
                    foreach (RouteAttribute route in requestType.GetCustomAttributes(typeof(RouteAttribute), true))
                        RestPaths.Add(new RestPath(requestType, route.Path, route.Verbs));
                }
                op.Actions[verb] = method;
            }
        }

        private static bool IsVerb(string name)
        {
            switch (name)
            {
                case "GET": case "POST": case "PUT": case "DELETE": case "PATCH": case "HEAD": case "OPTIONS": case "ANY":
                    return true;
            }
            return false;
        }

        public IEnumerable<Type> RequestTypes => _operations.Keys;

        public Type GetRequestType(string operationName)
        {
            _operationsByName.TryGetValue(operationName, out var type);
            return type;
        }

        public virtual T TryResolve<T>() => Container.TryResolve<T>();

        public virtual T Resolve<T>() => Container.Resolve<T>();

        public virtual string ResolveAbsoluteUrl(string virtualPath, IRequest httpReq)
        {
            if (httpReq == null)
                return (Config.WebHostUrl ?? "/").CombineWith(virtualPath.TrimStart('~'));
            return httpReq.GetAbsoluteUrl(virtualPath);
        }

        /// <summary>Handles one request whose path below the host's base URL is <paramref name="pathInfo"/>.</summary>
        public async Task ProcessRequestAsync(IRequest req, IResponse res)
        {
            var operationName = req.OperationName;
            try
            {
                foreach (var header in Config.GlobalResponseHeaders)
                    res.AddHeader(header.Key, header.Value);

                foreach (var filter in PreRequestFilters.ToList())
                {
                    filter(req, res);
                    if (res.IsClosed) return;
                }

                var pathInfo = req.PathInfo ?? "/";

                if (RawHandlers.TryGetValue(pathInfo.TrimEnd('/'), out var raw))
                {
                    await raw(req, res);
                    return;
                }

                if ((pathInfo == "/" || pathInfo == "") && !string.IsNullOrEmpty(Config.DefaultRedirectPath))
                {
                    res.Redirect(ResolveRedirect(req, Config.DefaultRedirectPath));
                    res.End();
                    return;
                }

                var requestType = FindRequestType(req, pathInfo, out var pathVariables);
                if (requestType != null)
                {
                    await ExecuteOperationAsync(req, res, requestType, pathVariables);
                    return;
                }

                if (await TryServeStaticFileAsync(req, res, pathInfo))
                    return;

                foreach (var catchAll in CatchAllHandlers)
                {
                    var handler = catchAll(req.Verb, pathInfo, null);
                    if (handler != null)
                    {
                        await handler.ProcessRequestAsync(req, res, req.OperationName);
                        if (!res.IsClosed) res.End();
                        return;
                    }
                }

                await WriteErrorStatusAsync(req, res, HttpStatusCode.NotFound, "Handler for Request not found: " + req.Verb + " " + pathInfo);
            }
            catch (Exception ex)
            {
                HandleUncaughtException(req, res, operationName, ex);
            }
        }

        private string ResolveRedirect(IRequest req, string path)
        {
            var baseUrl = req.GetBaseUrl();
            return baseUrl.CombineWith(path);
        }

        public void HandleUncaughtException(IRequest req, IResponse res, string operationName, Exception ex)
        {
            if (UncaughtExceptionHandlers.Count > 0)
            {
                foreach (var handler in UncaughtExceptionHandlers.ToList())
                {
                    try { handler(req, res, operationName, ex); } catch { }
                }
            }
            else if (!res.IsClosed)
            {
                try
                {
                    res.StatusCode = ex.ToStatusCode();
                    res.ContentType = MimeTypes.Json;
                    res.WriteTextAsync(JsonSerializer.SerializeToString(new ErrorResponse { ResponseStatus = ex.ToResponseStatus() })).Wait();
                }
                catch { }
            }
            if (!res.IsClosed) res.End();
        }

        /// <summary>Answers with an error status: the handler registered for it (a view), else a JSON ErrorResponse.</summary>
        public async Task WriteErrorStatusAsync(IRequest req, IResponse res, HttpStatusCode status, string message)
        {
            res.StatusCode = (int)status;
            res.StatusDescription = status.ToString();
            if (CustomErrorHttpHandlers.TryGetValue(status, out var handler) && handler != null)
            {
                await handler.ProcessRequestAsync(req, res, req.OperationName);
            }
            else
            {
                res.ContentType = MimeTypes.Json;
                await res.WriteTextAsync(JsonSerializer.SerializeToString(new ErrorResponse
                {
                    ResponseStatus = new ResponseStatus(status.ToString(), message),
                }));
            }
            if (!res.IsClosed) res.End();
        }

        private Type FindRequestType(IRequest req, string pathInfo, out Dictionary<string, string> pathVariables)
        {
            pathVariables = null;
            var parts = RestPath.GetPathPartsForMatching(pathInfo);
            // Only the json format of the predefined /{format}/reply and /{format}/oneway routes
            // is matched here. ServiceStack also serves xml, jsv and csv on these routes.
            if (parts.Length == 3 && parts[0].Equals("json", StringComparison.OrdinalIgnoreCase)
                && (parts[1].Equals("reply", StringComparison.OrdinalIgnoreCase) || parts[1].Equals("oneway", StringComparison.OrdinalIgnoreCase)))
            {
                var type = GetRequestType(parts[2]);
                if (type != null)
                {
                    if (req is ListenerRequest lr) lr.ResponseContentType = MimeTypes.Json;
                    return type;
                }
            }

            RestPath best = null;
            var bestWildcard = int.MaxValue;
            foreach (var restPath in RestPaths)
            {
                if (!restPath.IsMatch(req.Verb, parts, out var wildcard)) continue;
                if (best == null
                    || restPath.LiteralCount > best.LiteralCount
                    || (restPath.LiteralCount == best.LiteralCount && wildcard < bestWildcard)
                    || (restPath.LiteralCount == best.LiteralCount && wildcard == bestWildcard && !restPath.AllowsAllVerbs && best.AllowsAllVerbs))
                {
                    best = restPath;
                    bestWildcard = wildcard;
                }
            }
            if (best == null) return null;
            pathVariables = best.GetVariables(parts);
            return best.RequestType;
        }

        private async Task ExecuteOperationAsync(IRequest req, IResponse res, Type requestType, Dictionary<string, string> pathVariables)
        {
            var started = DateTime.UtcNow;
            var op = _operations[requestType];
            req.OperationName = requestType.Name;
            object requestDto = null;
            object response = null;
            try
            {
                requestDto = RequestBinder.Bind(req, requestType, pathVariables);
                req.Dto = requestDto;

                var action = FindAction(op, req.Verb);
                if (action == null)
                    throw new HttpError(HttpStatusCode.MethodNotAllowed, "NotImplementedException",
                        "Could not find method named " + req.Verb + "(" + requestType.Name + ") or Any(" + requestType.Name + ") on Service " + op.ServiceType.Name);

                var attributes = GetFilterAttributes(op.ServiceType, action, requestType);

                foreach (var filter in attributes.OfType<IHasRequestFilter>().Where(f => f.Priority < 0).OrderBy(f => f.Priority))
                {
                    RunRequestFilter(filter, req, res, requestDto);
                    if (res.IsClosed) return;
                }
                foreach (var filter in GlobalRequestFilters.ToList())
                {
                    filter(req, res, requestDto);
                    if (res.IsClosed) return;
                }
                foreach (var filter in attributes.OfType<IHasRequestFilter>().Where(f => f.Priority >= 0).OrderBy(f => f.Priority))
                {
                    RunRequestFilter(filter, req, res, requestDto);
                    if (res.IsClosed) return;
                }

                var service = (Service)Container.CreateAutoWired(op.ServiceType);
                service.Request = req;
                try
                {
                    response = action.Invoke(service, new[] { requestDto });
                    if (response is Task task)
                    {
                        await task;
                        var resultProperty = task.GetType().GetProperty("Result");
                        response = resultProperty != null && task.GetType().IsGenericType ? resultProperty.GetValue(task) : null;
                    }
                }
                catch (TargetInvocationException tie) when (tie.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(tie.InnerException).Throw();
                }
                finally
                {
                    try { service.Dispose(); } catch { }
                }

                if (res.IsClosed) return;

                foreach (var filter in attributes.OfType<IHasResponseFilter>().OrderBy(f => f.Priority))
                {
                    var copy = (IHasResponseFilter)filter.Copy();
                    Container.AutoWire(copy);
                    copy.ResponseFilter(req, res, response);
                    if (res.IsClosed) return;
                }
                foreach (var filter in GlobalResponseFilters.ToList())
                {
                    filter(req, res, response);
                    if (res.IsClosed) return;
                }

                LogRequest(req, requestDto, response, DateTime.UtcNow - started);
                await ResponseWriter.WriteToResponseAsync(res, req, response);
            }
            catch (Exception ex)
            {
                if (res.IsClosed) return;
                object errorResponse = null;
                foreach (var handler in ServiceExceptionHandlers.ToList())
                {
                    errorResponse = handler(req, requestDto, ex);
                    if (errorResponse != null) break;
                }
                if (errorResponse == null)
                    errorResponse = DtoUtils.CreateErrorResponse(requestDto, ex);
                LogRequest(req, requestDto, errorResponse, DateTime.UtcNow - started);
                await ResponseWriter.WriteToResponseAsync(res, req, errorResponse);
            }
        }

        private void RunRequestFilter(IHasRequestFilter filter, IRequest req, IResponse res, object requestDto)
        {
            var copy = (IHasRequestFilter)filter.Copy();
            Container.AutoWire(copy);
            copy.RequestFilter(req, res, requestDto);
        }

        private void LogRequest(IRequest req, object requestDto, object response, TimeSpan elapsed)
        {
            var logger = RequestLogger;
            if (logger == null) return;
            try
            {
                if (logger.ExcludeRequestDtoTypes != null && requestDto != null && logger.ExcludeRequestDtoTypes.Contains(requestDto.GetType()))
                    return;
                if (logger.SkipLogging != null && logger.SkipLogging(req))
                    return;
                logger.Log(req, requestDto, response, elapsed);
            }
            catch
            {
            }
        }

        private static MethodInfo FindAction(Operation op, string verb)
        {
            if (op.Actions.TryGetValue(verb ?? "GET", out var method)) return method;
            if (op.Actions.TryGetValue("ANY", out method)) return method;
            return null;
        }

        private static List<object> GetFilterAttributes(Type serviceType, MethodInfo action, Type requestType)
        {
            var attrs = new List<object>();
            attrs.AddRange(requestType.GetCustomAttributes(true));
            attrs.AddRange(serviceType.GetCustomAttributes(true));
            attrs.AddRange(action.GetCustomAttributes(true));
            return attrs.Where(a => a is IHasRequestFilter || a is IHasResponseFilter).ToList();
        }

        private async Task<bool> TryServeStaticFileAsync(IRequest req, IResponse res, string pathInfo)
        {
            if (VirtualFileSources == null || !(req.Verb == "GET" || req.Verb == "HEAD")) return false;
            var relative = pathInfo.TrimStart('/');
            if (relative.Length == 0) return false;
            var file = VirtualFileSources.GetFile(relative);
            if (file == null)
            {
                var dir = relative.TrimEnd('/');
                file = VirtualFileSources.GetFile(dir + "/index.html") ?? VirtualFileSources.GetFile(dir + "/default.html");
                if (file == null) return false;
            }
            var ext = Path.GetExtension(file.Name).TrimStart('.');
            if (!Config.AllowFileExtensions.Contains(ext))
            {
                await WriteErrorStatusAsync(req, res, HttpStatusCode.Forbidden, "Forbidden file type");
                return true;
            }
            await ResponseWriter.WriteToResponseAsync(res, req, new HttpResult(file));
            return true;
        }

        public virtual void Stop()
        {
        }

        public virtual void Dispose()
        {
            Stop();
            Container.Dispose();
            if (Instance == this) Instance = null;
        }
    }
}

namespace ServiceStack
{
    using ServiceStack.Host.HttpListener;

    /// <summary>Host on System.Net.HttpListener: listens on the given URL prefixes and handles each request on the thread pool.</summary>
    public abstract class AppHostHttpListenerBase : ServiceStackHost
    {
        private System.Net.HttpListener _listener;
        private readonly List<string> _prefixPaths = new List<string>();
        private Thread _listenThread;
        private volatile bool _running;

        protected AppHostHttpListenerBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }

        public virtual ServiceStackHost Start(string urlBase)
        {
            return Start(new[] { urlBase });
        }

        public virtual ServiceStackHost Start(IEnumerable<string> urlBases)
        {
            if (_listener != null) throw new InvalidOperationException("The host is already started.");
            _listener = new System.Net.HttpListener();
            foreach (var urlBase in urlBases)
            {
                var prefix = urlBase.EndsWith("/") ? urlBase : urlBase + "/";
                _listener.Prefixes.Add(prefix);
                var path = new Uri(prefix.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
                if (!_prefixPaths.Contains(path)) _prefixPaths.Add(path);
                if (Config.WebHostUrl == null) Config.WebHostUrl = prefix;
            }
            _prefixPaths.Sort((a, b) => b.Length.CompareTo(a.Length));
            _listener.Start();
            _running = true;
            _listenThread = new Thread(Listen) { IsBackground = true, Name = "HttpListener " + ServiceName };
            _listenThread.Start();
            return this;
        }

        private void Listen()
        {
            while (_running)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    if (!_running) return;
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                ProcessRequestAsync(context).Wait();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch { }
            }
        }

        /// <summary>Path of the request below the URL prefix it came in on ("/" for the base itself).</summary>
        public string GetPathInfo(HttpListenerRequest request)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            foreach (var prefixPath in _prefixPaths)
            {
                var basePath = prefixPath.TrimEnd('/');
                if (basePath.Length == 0)
                    return path;
                if (path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    var rest = path.Substring(basePath.Length);
                    return rest.Length == 0 ? "/" : rest;
                }
            }
            return path;
        }

        protected virtual Task ProcessRequestAsync(HttpListenerContext context)
        {
            var pathInfo = GetPathInfo(context.Request);
            var parts = RestPath.GetPathPartsForMatching(pathInfo);
            var operationName = parts.Length > 0 ? parts[parts.Length - 1] : "/";
            var req = new ListenerRequest(context, operationName, pathInfo);
            return ProcessRequestAsync(req, req.Response).ContinueWith(t =>
            {
                var res = req.Response;
                if (!res.IsClosed) res.End();
            });
        }

        public override void Stop()
        {
            _running = false;
            if (_listener != null)
            {
                try { _listener.Stop(); } catch { }
                try { _listener.Close(); } catch { }
                _listener = null;
            }
            foreach (var plugin in Plugins.OfType<IDisposable>())
            {
                try { plugin.Dispose(); } catch { }
            }
        }
    }
}

namespace ServiceStack
{
    /// <summary>Self-host on HttpListener (the listener hands each request to the thread pool).</summary>
    public abstract class AppSelfHostBase : AppHostHttpListenerBase
    {
        protected AppSelfHostBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }
    }
}
