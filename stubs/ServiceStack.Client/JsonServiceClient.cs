// Stand-in for ServiceStack.Client (JsonServiceClient): sends request DTOs as JSON to {baseUrl}/json/reply/{RequestDtoName}
// over HttpWebRequest, serialising with the served ServiceStack.Text.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using ServiceStack.Text;

namespace ServiceStack
{
    public class JsonServiceClient : IDisposable
    {
        private const string JsonContentType = "application/json";

        public JsonServiceClient() : this(null) { }

        public JsonServiceClient(string baseUri)
        {
            SetBaseUri(baseUri);
            Headers = new NameValueCollection();
            CookieContainer = new CookieContainer();
        }

        public string BaseUri { get; set; }

        public string SyncReplyBaseUri { get; set; }

        public NameValueCollection Headers { get; private set; }

        public ICredentials Credentials { get; set; }

        public CookieContainer CookieContainer { get; set; }

        public TimeSpan? Timeout { get; set; }

        public void SetBaseUri(string baseUri)
        {
            BaseUri = baseUri == null ? null : baseUri.TrimEnd('/') + "/";
            SyncReplyBaseUri = BaseUri + "json/reply/";
        }

        public void AddHeader(string name, string value)
        {
            Headers[name] = value;
        }

        /// <summary>Sends a cookie with every later request to BaseUri.</summary>
        public void SetCookie(string name, string value, TimeSpan? expiresIn = null)
        {
            var cookie = new Cookie(name, value, "/");
            if (expiresIn != null)
                cookie.Expires = DateTime.Now.Add(expiresIn.Value);
            CookieContainer.Add(new Uri(BaseUri), cookie);
        }

        public TResponse Send<TResponse>(object request)
        {
            var webRequest = CreateRequest(request);
            webRequest.ContentType = JsonContentType;
            var body = Encoding.UTF8.GetBytes(JsonSerializer.SerializeToString(request, request.GetType()));
            using (var stream = webRequest.GetRequestStream())
                stream.Write(body, 0, body.Length);
            return GetResponse<TResponse>(webRequest);
        }

        /// <summary>
        /// Posts the file as multipart/form-data together with the request DTO's properties as form
        /// fields.
        /// </summary>
        public TResponse PostFileWithRequest<TResponse>(Stream fileToUpload, string fileName, object request, string fieldName = "upload")
        {
            var webRequest = CreateRequest(request);
            var boundary = "----------" + Guid.NewGuid().ToString("N");
            webRequest.ContentType = "multipart/form-data; boundary=" + boundary;

            using (var output = webRequest.GetRequestStream())
            {
                foreach (var property in request.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!property.CanRead || property.GetIndexParameters().Length > 0)
                        continue;
                    var value = property.GetValue(request, null);
                    if (value == null)
                        continue;
                    var text = value as string ?? TypeSerializer.SerializeToString(value, property.PropertyType);
                    Write(output, $"--{boundary}\r\nContent-Disposition: form-data; name=\"{property.Name}\"\r\n\r\n{text}\r\n");
                }

                Write(output, $"--{boundary}\r\nContent-Disposition: form-data; name=\"{fieldName}\"; filename=\"{fileName}\"\r\n"
                    + $"Content-Type: {MimeTypes.GetMimeType(fileName)}\r\n\r\n");
                fileToUpload.CopyTo(output);
                Write(output, $"\r\n--{boundary}--\r\n");
            }
            return GetResponse<TResponse>(webRequest);
        }

        public void Dispose()
        {
        }

        private HttpWebRequest CreateRequest(object request)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(SyncReplyBaseUri + request.GetType().Name);
            webRequest.Method = "POST";
            webRequest.Accept = JsonContentType;
            webRequest.CookieContainer = CookieContainer;
            if (Credentials != null)
                webRequest.Credentials = Credentials;
            foreach (string name in Headers)
                webRequest.Headers[name] = Headers[name];
            if (Timeout != null)
                webRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
            return webRequest;
        }

        private static TResponse GetResponse<TResponse>(HttpWebRequest webRequest)
        {
            try
            {
                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                    return JsonSerializer.DeserializeFromString<TResponse>(ReadBody(webResponse));
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                throw CreateException<TResponse>(ex, errorResponse);
            }
        }

        /// <summary>
        /// Reads the error body as the expected response DTO; its ResponseStatus (or that of an
        /// ErrorResponse) gives ErrorCode and ErrorMessage.
        /// </summary>
        private static WebServiceException CreateException<TResponse>(WebException ex, HttpWebResponse errorResponse)
        {
            var statusCode = (int)errorResponse.StatusCode;
            var statusDescription = errorResponse.StatusDescription;
            string body;
            using (errorResponse)
                body = ReadBody(errorResponse);

            var result = new WebServiceException(statusDescription, ex)
            {
                StatusCode = statusCode,
                StatusDescription = statusDescription,
                ResponseBody = body,
            };
            try
            {
                var dto = JsonSerializer.DeserializeFromString<TResponse>(body);
                result.ResponseDto = dto;
                result.ResponseStatus = (dto as IHasResponseStatus)?.ResponseStatus
                    ?? JsonSerializer.DeserializeFromString<ErrorResponse>(body)?.ResponseStatus;
            }
            catch (Exception)
            {
                // not a JSON body: only status code and description are known
            }
            return result;
        }

        private static string ReadBody(HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static void Write(Stream output, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }
}
