// Stand-in for ServiceStack.Razor (RazorFormat, RazorHandler) and ServiceStack.Host.Handlers.HttpAsyncTaskHandler.
// Razor is not compiled here: a plain view renderer reads Views/<name>.cshtml|.html beside the host and fills
// in "@Model.Property" (and "@Model.A.B") with the model's HTML-encoded values.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Collections.Generic;
using ServiceStack.Web;

namespace ServiceStack.Host.Handlers
{
    public abstract class HttpAsyncTaskHandler : IServiceStackHandler
    {
        public string RequestName { get; set; }

        public virtual Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
        {
            return Task.CompletedTask;
        }
    }
}

namespace ServiceStack.Razor
{
    /// <summary>The view engine plug-in; its settings are kept, views are rendered by the plain renderer.</summary>
    public class RazorFormat : IPlugin
    {
        public bool LoadUnloadedAssemblies { get; set; }
        public List<Assembly> LoadFromAssemblies { get; set; } = new List<Assembly>();
        public bool? EnableLiveReload { get; set; }

        /// <summary>
        /// Register does nothing here, and the settings above are ignored. ServiceStack's
        /// RazorFormat registers the Razor view engine, which compiles the views.
        /// </summary>
        public void Register(IAppHost appHost)
        {
        }
    }

    /// <summary>Renders the view at the given path ("/Views/NotFound") with the response DTO (or request DTO) as model.</summary>
    public class RazorHandler : ServiceStack.Host.Handlers.HttpAsyncTaskHandler
    {
        public RazorHandler(string pathInfo)
        {
            PathInfo = pathInfo;
        }

        public string PathInfo { get; }

        public override async Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
        {
            if (httpRes.IsClosed) return;
            var model = httpRes.Dto ?? httpReq.Dto;
            var html = ViewRenderer.Render(PathInfo, model, httpReq);
            httpRes.ContentType = MimeTypes.Html + "; charset=utf-8";
            var bytes = Encoding.UTF8.GetBytes(html);
            await httpRes.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            httpRes.End();
        }
    }

    public static class ViewRenderer
    {
        private static readonly Regex ModelToken = new Regex(@"@Model((?:\.[A-Za-z_][A-Za-z0-9_]*)+)", RegexOptions.Compiled);

        /// <summary>Directories searched for views: Views/ beside the host (and its Shared folder).</summary>
        public static string FindView(string view)
        {
            var root = HostContext.AppHost?.WebRootPath ?? AppDomain.CurrentDomain.BaseDirectory;
            var name = view.Replace('\\', '/').TrimStart('~').TrimStart('/');
            if (name.StartsWith("Views/", StringComparison.OrdinalIgnoreCase))
                name = name.Substring("Views/".Length);
            var viewsDir = Path.Combine(root, "Views");
            if (!Directory.Exists(viewsDir)) return null;
            foreach (var dir in new[] { viewsDir, Path.Combine(viewsDir, "Shared") })
            {
                if (!Directory.Exists(dir)) continue;
                foreach (var ext in new[] { ".cshtml", ".html" })
                {
                    var match = Directory.GetFiles(dir, "*" + ext)
                        .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
                    if (match != null) return match;
                }
            }
            return null;
        }

        public static string Render(string view, object model, IRequest req)
        {
            var file = FindView(view);
            var name = Path.GetFileNameWithoutExtension(view.TrimEnd('/'));
            if (file == null)
            {
                return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(name)
                       + "</title></head><body><h1>" + WebUtility.HtmlEncode(name) + "</h1></body></html>";
            }
            var template = File.ReadAllText(file, Encoding.UTF8);
            // Directive lines are dropped rather than compiled, so a view's @model, @inherits or
            // @using has no effect here, unlike Razor.
            template = Regex.Replace(template, @"^\s*@(model|inherits|using)\b.*$", "", RegexOptions.Multiline);
            return ModelToken.Replace(template, m => WebUtility.HtmlEncode(Resolve(model, m.Groups[1].Value) ?? ""));
        }

        private static string Resolve(object model, string path)
        {
            object current = model;
            foreach (var member in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (current == null) return null;
                var prop = current.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (prop == null) return null;
                current = prop.GetValue(current);
            }
            return current?.ToString();
        }
    }
}
