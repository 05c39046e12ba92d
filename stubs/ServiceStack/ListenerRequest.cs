// Stand-in for ServiceStack's HttpListener request/response wrappers (ServiceStack.Host.HttpListener):
// IRequest/IResponse over System.Net.HttpListenerContext, with form, multipart and cookie parsing.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using ServiceStack.Host;
using ServiceStack.Web;

namespace ServiceStack.Host.HttpListener
{
    public class ListenerRequest : IRequest
    {
        private readonly HttpListenerRequest _request;
        private NameValueCollection _formData;
        private IHttpFile[] _files;
        private IDictionary<string, Cookie> _cookies;
        private Stream _bufferedStream;

        public ListenerRequest(HttpListenerContext context, string operationName, string pathInfo)
        {
            HttpContext = context;
            _request = context.Request;
            OperationName = operationName;
            PathInfo = pathInfo;
            Response = new ListenerResponse(context.Response, this);
        }

        public HttpListenerContext HttpContext { get; }
        public object OriginalRequest => _request;
        public IResponse Response { get; }
        public string OperationName { get; set; }
        public string Verb => _request.HttpMethod?.ToUpperInvariant();
        public string ContentType => _request.ContentType;
        public object Dto { get; set; }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public NameValueCollection Headers => _request.Headers;
        public NameValueCollection QueryString => _request.QueryString;
        public string RawUrl => _request.RawUrl;
        public string AbsoluteUri => _request.Url.AbsoluteUri.TrimEnd('/');
        public string PathInfo { get; }
        public string UserHostAddress => _request.RemoteEndPoint?.ToString();
        public string UserAgent => _request.UserAgent;
        public Uri UrlReferrer => _request.UrlReferrer;
        public bool IsLocal => _request.IsLocal;
        public bool IsSecureConnection => _request.IsSecureConnection;
        public string[] AcceptTypes => _request.AcceptTypes ?? new string[0];
        public long ContentLength => _request.ContentLength64;

        private string _responseContentType;

        /// <summary>Content type of the answer: ?format=, then the Accept header (html for browsers), else JSON.</summary>
        public string ResponseContentType
        {
            get
            {
                if (_responseContentType != null) return _responseContentType;
                var format = QueryString["format"];
                // A format other than html that has no slash, such as xml, csv or jsv, gives JSON
                // in this stub, unlike ServiceStack, which answers each of these in its own
                // content type.
                if (!string.IsNullOrEmpty(format))
                    return _responseContentType = format.Contains("/") ? format : (format.Equals("html", StringComparison.OrdinalIgnoreCase) ? MimeTypes.Html : MimeTypes.Json);
                if (PathInfo != null && PathInfo.StartsWith("/json/", StringComparison.OrdinalIgnoreCase))
                    return _responseContentType = MimeTypes.Json;
                var accept = Headers["Accept"];
                if (!string.IsNullOrEmpty(accept))
                {
                    var first = accept.Split(',')[0].Split(';')[0].Trim();
                    if (first.Equals(MimeTypes.Html, StringComparison.OrdinalIgnoreCase))
                        return _responseContentType = MimeTypes.Html;
                }
                return _responseContentType = MimeTypes.Json;
            }
            set => _responseContentType = value;
        }

        public string RemoteIp
        {
            get
            {
                var forwarded = Headers["X-Forwarded-For"];
                if (!string.IsNullOrEmpty(forwarded))
                    return forwarded.Split(',')[0].Trim();
                var realIp = Headers["X-Real-IP"];
                if (!string.IsNullOrEmpty(realIp))
                    return realIp;
                return _request.RemoteEndPoint?.Address.ToString();
            }
        }

        public IDictionary<string, Cookie> Cookies
        {
            get
            {
                if (_cookies != null) return _cookies;
                var cookies = new Dictionary<string, Cookie>(StringComparer.OrdinalIgnoreCase);
                foreach (Cookie c in _request.Cookies)
                    cookies[c.Name] = c;
                return _cookies = cookies;
            }
        }

        /// <summary>The request body, readable more than once.</summary>
        public Stream InputStream
        {
            get
            {
                // The body is always copied into memory here, so it can be read again. In
                // ServiceStack the listener stream can be read only once unless UseBufferedStream
                // is set.
                if (_bufferedStream == null)
                {
                    var ms = new MemoryStream();
                    if (_request.HasEntityBody)
                        _request.InputStream.CopyTo(ms);
                    ms.Position = 0;
                    _bufferedStream = ms;
                }
                return _bufferedStream;
            }
        }

        public string GetRawBody()
        {
            var stream = InputStream;
            stream.Position = 0;
            var reader = new StreamReader(stream, _request.ContentEncoding ?? Encoding.UTF8);
            var body = reader.ReadToEnd();
            stream.Position = 0;
            return body;
        }

        public NameValueCollection FormData
        {
            get
            {
                if (_formData == null) ParseForm();
                return _formData;
            }
        }

        public IHttpFile[] Files
        {
            get
            {
                if (_files == null) ParseForm();
                return _files;
            }
        }

        private void ParseForm()
        {
            _formData = new NameValueCollection();
            _files = new IHttpFile[0];
            var contentType = ContentType ?? "";
            if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                _formData = HttpUtility.ParseQueryString(GetRawBody());
            }
            else if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                var files = new List<IHttpFile>();
                MultipartParser.Parse(InputStream, contentType, _formData, files);
                InputStream.Position = 0;
                _files = files.ToArray();
            }
        }
    }

    public class ListenerResponse : IResponse
    {
        private readonly HttpListenerResponse _response;
        private bool _closed;

        public ListenerResponse(HttpListenerResponse response, IRequest request)
        {
            _response = response;
            Request = request;
            StatusCode = 200;
        }

        public object OriginalResponse => _response;
        public IRequest Request { get; }
        public object Dto { get; set; }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public bool IsClosed => _closed;

        // Once the body has started the status line is sent: a later change is ignored, as HttpListener refuses it.
        public int StatusCode
        {
            get => _response.StatusCode;
            set
            {
                if (_closed || _response.StatusCode == value) return;
                try { _response.StatusCode = value; } catch (InvalidOperationException) { }
            }
        }

        public string StatusDescription
        {
            get => _response.StatusDescription;
            set
            {
                if (_closed || _response.StatusDescription == value) return;
                try { _response.StatusDescription = value; } catch (InvalidOperationException) { }
            }
        }

        public string ContentType
        {
            get => _response.ContentType;
            set => _response.ContentType = value;
        }

        public bool KeepAlive
        {
            get => _response.KeepAlive;
            set => _response.KeepAlive = value;
        }

        public Stream OutputStream => _response.OutputStream;

        public void AddHeader(string name, string value)
        {
            if (name.Equals(HttpHeaders.ContentType, StringComparison.OrdinalIgnoreCase))
                ContentType = value;
            else if (name.Equals(HttpHeaders.ContentLength, StringComparison.OrdinalIgnoreCase))
                SetContentLength(long.Parse(value));
            else
                _response.AddHeader(name, value);
        }

        public void RemoveHeader(string name) => _response.Headers.Remove(name);

        public string GetHeader(string name) => _response.Headers[name];

        public void SetCookie(Cookie cookie)
        {
            if (string.IsNullOrEmpty(cookie.Path)) cookie.Path = "/";
            // Each cookie is its own Set-Cookie header: Mono's HttpListenerResponse.SetCookie sends only the last one.
            var header = cookie.Name + "=" + cookie.Value + "; path=" + cookie.Path;
            if (!string.IsNullOrEmpty(cookie.Domain)) header += "; domain=" + cookie.Domain;
            if (cookie.Expires != DateTime.MinValue) header += "; expires=" + cookie.Expires.ToUniversalTime().ToString("R");
            if (cookie.Secure) header += "; secure";
            if (cookie.HttpOnly) header += "; HttpOnly";
            _response.Headers.Add("Set-Cookie", header);
        }

        public void Redirect(string url)
        {
            StatusCode = 302;
            _response.AddHeader(HttpHeaders.Location, url);
        }

        public void SetContentLength(long contentLength)
        {
            _response.SendChunked = false;
            _response.ContentLength64 = contentLength;
        }

        public void Flush()
        {
            if (!_closed) _response.OutputStream.Flush();
        }

        public void Close()
        {
            if (_closed) return;
            _closed = true;
            try { _response.OutputStream.Flush(); } catch { }
            try { _response.Close(); } catch { }
        }

        public void End() => Close();
    }

    internal static class MultipartParser
    {
        public static void Parse(Stream input, string contentType, NameValueCollection form, List<IHttpFile> files)
        {
            var boundaryPart = contentType.Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
            if (boundaryPart == null) return;
            var boundary = "--" + boundaryPart.Substring("boundary=".Length).Trim('"');
            var data = new MemoryStream();
            input.Position = 0;
            input.CopyTo(data);
            var bytes = data.ToArray();
            var delimiter = Encoding.ASCII.GetBytes(boundary);
            var pos = IndexOf(bytes, delimiter, 0);
            while (pos >= 0)
            {
                var start = pos + delimiter.Length;
                if (start + 1 < bytes.Length && bytes[start] == '-' && bytes[start + 1] == '-') break;
                start += 2; // CRLF after the boundary
                var headerEnd = IndexOf(bytes, new byte[] { 13, 10, 13, 10 }, start);
                if (headerEnd < 0) break;
                var headerText = Encoding.UTF8.GetString(bytes, start, headerEnd - start);
                var bodyStart = headerEnd + 4;
                var next = IndexOf(bytes, delimiter, bodyStart);
                if (next < 0) break;
                var bodyLength = next - bodyStart - 2; // CRLF before the boundary
                if (bodyLength < 0) bodyLength = 0;

                string name = null, fileName = null, partType = null;
                foreach (var line in headerText.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    var key = line.Substring(0, colon).Trim();
                    var value = line.Substring(colon + 1).Trim();
                    if (key.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (var p in value.Split(';').Select(x => x.Trim()))
                        {
                            if (p.StartsWith("name=", StringComparison.OrdinalIgnoreCase)) name = p.Substring(5).Trim('"');
                            else if (p.StartsWith("filename=", StringComparison.OrdinalIgnoreCase)) fileName = p.Substring(9).Trim('"');
                        }
                    }
                    else if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        partType = value;
                    }
                }

                if (fileName != null)
                {
                    var content = new byte[bodyLength];
                    Buffer.BlockCopy(bytes, bodyStart, content, 0, bodyLength);
                    files.Add(new HttpFile
                    {
                        Name = name,
                        FileName = fileName,
                        ContentType = partType,
                        ContentLength = bodyLength,
                        InputStream = new MemoryStream(content),
                    });
                }
                else if (name != null)
                {
                    form.Add(name, Encoding.UTF8.GetString(bytes, bodyStart, bodyLength));
                }
                pos = next;
            }
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int start)
        {
            for (var i = start; i <= haystack.Length - needle.Length; i++)
            {
                var found = true;
                for (var j = 0; j < needle.Length; j++)
                {
                    if (haystack[i + j] != needle[j]) { found = false; break; }
                }
                if (found) return i;
            }
            return -1;
        }
    }
}

namespace ServiceStack.Host
{
    /// <summary>A posted file (ServiceStack.Host.HttpFile).</summary>
    public class HttpFile : IHttpFile
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public long ContentLength { get; set; }
        public string ContentType { get; set; }
        public Stream InputStream { get; set; }
    }
}
