// Stand-in for ServiceStack's request binding and response writing: request DTOs are read from the JSON body,
// the query string, form fields and path variables (ServiceStack.Text does the JSON/JSV conversion); results
// are written as JSON, as raw streams/bytes/text/files, or rendered with a view for HTML requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.IO;
using ServiceStack.Razor;
using ServiceStack.Text;
using ServiceStack.Web;

namespace ServiceStack.Host
{
    public static class RequestBinder
    {
        public static object Bind(IRequest req, Type requestType, Dictionary<string, string> pathVariables)
        {
            object dto = null;
            var contentType = req.ContentType ?? "";
            var isForm = contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                         || contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase);

            if (typeof(IRequiresRequestStream).IsAssignableFrom(requestType))
            {
                dto = CreateInstance(requestType);
                ((IRequiresRequestStream)dto).RequestStream = req.InputStream;
            }
            else if (!isForm && req.ContentLength != 0 && req.Verb != "GET" && req.Verb != "HEAD")
            {
                var body = req.GetRawBody();
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try
                    {
                        dto = JsonSerializer.DeserializeFromString(body, requestType);
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException("Could not deserialize the request body into " + requestType.Name + ": " + ex.Message, ex);
                    }
                }
            }

            if (dto == null)
                dto = CreateInstance(requestType);

            Populate(dto, req.QueryString);
            if (isForm)
                Populate(dto, req.FormData);
            if (pathVariables != null)
            {
                foreach (var kv in pathVariables)
                    SetValue(dto, kv.Key, kv.Value);
            }
            return dto;
        }

        private static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type);
        }

        private static void Populate(object dto, NameValueCollection values)
        {
            if (values == null) return;
            foreach (string key in values.AllKeys)
            {
                if (key == null) continue;
                SetValue(dto, key, values[key]);
            }
        }

        public static void SetValue(object dto, string name, string value)
        {
            var prop = dto.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && p.CanWrite && p.GetIndexParameters().Length == 0);
            if (prop == null) return;
            try
            {
                prop.SetValue(dto, ConvertValue(value, prop.PropertyType));
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Could not read the value of '" + prop.Name + "' as " + prop.PropertyType.Name + ": " + ex.Message, ex);
            }
        }

        public static object ConvertValue(string value, Type type)
        {
            if (type == typeof(string)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (string.IsNullOrEmpty(value))
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            var target = underlying ?? type;
            if (target.IsEnum)
                return Enum.Parse(target, value, true);
            if (target == typeof(bool))
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
            if (target.IsPrimitive || target == typeof(decimal))
                return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            if (target == typeof(Guid))
                return Guid.Parse(value);
            var trimmed = value.Trim();
            if (trimmed.StartsWith("{") || trimmed.StartsWith("["))
                return JsonSerializer.DeserializeFromString(trimmed, target);
            if (typeof(IEnumerable).IsAssignableFrom(target))
                return TypeSerializer.DeserializeFromString("[" + value + "]", target);
            return TypeSerializer.DeserializeFromString(value, target);
        }
    }

    public static class ResponseWriter
    {
        public static async Task WriteToResponseAsync(IResponse res, IRequest req, object result)
        {
            if (res.IsClosed) return;
            try
            {
                await WriteAsync(res, req, result);
            }
            finally
            {
                if (!res.IsClosed) res.End();
            }
        }

        private static async Task WriteAsync(IResponse res, IRequest req, object result)
        {
            res.Dto = result;
            if (result is HttpError error)
            {
                res.StatusCode = (int)error.StatusCode;
                res.StatusDescription = error.StatusDescription ?? error.StatusCode.ToString();
                foreach (var header in error.Headers)
                    res.AddHeader(header.Key, header.Value);
                var body = error.Response ?? new ErrorResponse { ResponseStatus = error.ToResponseStatus() };
                res.Dto = body;
                var appHost = HostContext.AppHost;
                if (req.IsHtml() && appHost != null && appHost.CustomErrorHttpHandlers.TryGetValue(error.StatusCode, out var handler) && handler != null)
                {
                    await handler.ProcessRequestAsync(req, res, req.OperationName);
                    return;
                }
                await WriteBodyAsync(res, req, body, null);
                return;
            }

            string view = null;
            if (result is HttpResult httpResult)
            {
                res.StatusCode = (int)httpResult.StatusCode;
                if (httpResult.StatusDescription != null)
                    res.StatusDescription = httpResult.StatusDescription;
                foreach (var header in httpResult.Headers)
                    res.AddHeader(header.Key, header.Value);
                foreach (var cookie in httpResult.Cookies)
                    res.SetCookie(cookie);
                if (httpResult.ContentType != null && string.IsNullOrEmpty(res.ContentType))
                    res.ContentType = httpResult.ContentType;
                view = httpResult.View;
                result = httpResult.Response;
                res.Dto = result;
            }

            if (view == null)
                view = req.GetView();
            if (view != null && req.IsHtml() && !(result is Stream || result is byte[] || result is IStreamWriter || result is FileInfo || result is IVirtualFile))
            {
                res.ContentType = MimeTypes.Html + "; charset=utf-8";
                await res.WriteTextAsync(ViewRenderer.Render(view, result, req));
                return;
            }

            await WriteBodyAsync(res, req, result, null);
        }

        private static async Task WriteBodyAsync(IResponse res, IRequest req, object body, string contentType)
        {
            // A null body writes nothing and leaves the status as it stands, 200 unless changed.
            // By default ServiceStack answers an empty response with 204 No Content.
            if (body == null)
                return;
            if (body is IHasOptions hasOptions && !(body is HttpResult) && hasOptions.Options != null)
            {
                foreach (var option in hasOptions.Options)
                    res.AddHeader(option.Key, option.Value);
            }
            var head = req.Verb == "HEAD";
            switch (body)
            {
                case Stream stream:
                    SetDefaultContentType(res, MimeTypes.Binary);
                    if (!head) await stream.CopyToAsync(res.OutputStream);
                    stream.Dispose();
                    return;
                case byte[] bytes:
                    SetDefaultContentType(res, MimeTypes.Binary);
                    if (!head) await res.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    return;
                case string text:
                    SetDefaultContentType(res, req.ResponseContentType ?? MimeTypes.PlainText);
                    if (!head) await res.WriteTextAsync(text);
                    return;
                case FileInfo file:
                    SetDefaultContentType(res, MimeTypes.GetMimeType(file.Name));
                    res.SetContentLength(file.Length);
                    if (!head)
                        using (var fs = file.OpenRead()) await fs.CopyToAsync(res.OutputStream);
                    return;
                case IVirtualFile vfile:
                    SetDefaultContentType(res, MimeTypes.GetMimeType(vfile.Name));
                    if (!head)
                        using (var fs = vfile.OpenRead()) await fs.CopyToAsync(res.OutputStream);
                    return;
                case IStreamWriter writer:
                    SetDefaultContentType(res, MimeTypes.Binary);
                    if (!head) writer.WriteTo(res.OutputStream);
                    return;
            }
            // Every other body is written as JSON whatever the request asked for. ServiceStack
            // picks the serializer from the negotiated content type, such as XML or CSV.
            SetDefaultContentType(res, MimeTypes.Json + "; charset=utf-8");
            if (!head) await res.WriteTextAsync(JsonSerializer.SerializeToString(body, body.GetType()));
        }

        private static void SetDefaultContentType(IResponse res, string contentType)
        {
            if (string.IsNullOrEmpty(res.ContentType))
                res.ContentType = contentType;
        }
    }
}
