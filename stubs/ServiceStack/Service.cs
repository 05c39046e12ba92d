// Stand-in for ServiceStack's service side: the Service base class, HttpResult, HttpError, DtoUtils,
// DefaultViewAttribute and the request/response filter attribute contracts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using ServiceStack.Auth;
using ServiceStack.Caching;
using ServiceStack.IO;
using ServiceStack.Model;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Base of every service: methods named after the verb (Get, Post, …, Any) take the request DTO.</summary>
    public abstract class Service : IDisposable
    {
        public virtual IRequest Request { get; set; }

        public virtual IResponse Response => Request?.Response;

        public virtual IServerEvents ServerEvents => HostContext.TryResolve<IServerEvents>();

        public virtual ICacheClient Cache => HostContext.TryResolve<ICacheClient>();

        public virtual IVirtualPathProvider VirtualFileSources => HostContext.VirtualFileSources;

        public virtual IAuthSession GetSession(bool reload = false) => Request.GetSession(reload);
        public virtual bool IsAuthenticated => GetSession()?.IsAuthenticated == true;

        /// <summary>
        /// Dispose does nothing in this stub. ServiceStack's Service disposes the resources it
        /// opened on demand, such as its Db connection and Redis client.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    /// <summary>Marks a service (or its class) with the view its DTO responses are rendered with for HTML requests.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class DefaultViewAttribute : Attribute, IHasResponseFilter
    {
        public DefaultViewAttribute(string view)
        {
            View = view;
        }

        public string View { get; set; }
        public string Template { get; set; }
        public int Priority => -1;

        public void ResponseFilter(IRequest req, IResponse res, object response)
        {
            if (!string.IsNullOrEmpty(View) && !req.Items.ContainsKey(Keywords.View))
                req.Items[Keywords.View] = View;
        }

        public IResponseFilterBase Copy() => (IResponseFilterBase)MemberwiseClone();
    }

    public static class Keywords
    {
        public const string View = "View";
        public const string Session = "__session";
        public const string SessionId = "ss-id";
        public const string PermanentSessionId = "ss-pid";
        public const string SessionOptionsKey = "ss-opt";
    }

    public interface IHttpResult
    {
        int Status { get; set; }
        HttpStatusCode StatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        Dictionary<string, string> Headers { get; }
        object Response { get; set; }
    }

    /// <summary>A response with its own status, headers, content type and body (a DTO, stream, bytes, text or file).</summary>
    public class HttpResult : IHttpResult, IHasOptions
    {
        public HttpResult()
            : this((object)null, null, HttpStatusCode.OK)
        {
        }

        public HttpResult(object response)
            : this(response, null, HttpStatusCode.OK)
        {
        }

        public HttpResult(object response, string contentType)
            : this(response, contentType, HttpStatusCode.OK)
        {
        }

        public HttpResult(object response, HttpStatusCode statusCode)
            : this(response, null, statusCode)
        {
        }

        public HttpResult(HttpStatusCode statusCode, string statusDescription)
            : this((object)null, null, statusCode)
        {
            StatusDescription = statusDescription;
        }

        public HttpResult(object response, string contentType, HttpStatusCode statusCode)
        {
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Cookies = new List<Cookie>();
            Response = response;
            ContentType = contentType;
            StatusCode = statusCode;
        }

        public HttpResult(Stream responseStream, string contentType)
            : this((object)responseStream, contentType, HttpStatusCode.OK)
        {
        }

        public HttpResult(byte[] responseBytes, string contentType)
            : this((object)responseBytes, contentType, HttpStatusCode.OK)
        {
        }

        public HttpResult(string responseText, string contentType)
            : this((object)responseText, contentType, HttpStatusCode.OK)
        {
        }

        public HttpResult(FileInfo fileResponse, bool asAttachment)
            : this(fileResponse, MimeTypes.GetMimeType(fileResponse.Name), asAttachment)
        {
        }

        public HttpResult(FileInfo fileResponse, string contentType = null, bool asAttachment = false)
            : this((object)fileResponse, contentType ?? MimeTypes.GetMimeType(fileResponse.Name), HttpStatusCode.OK)
        {
            FileInfo = fileResponse;
            if (asAttachment)
                Headers[HttpHeaders.ContentDisposition] = "attachment; filename=\"" + fileResponse.Name + "\"; size=" + fileResponse.Length;
        }

        public HttpResult(IVirtualFile fileResponse, bool asAttachment = false)
            : this((object)fileResponse, MimeTypes.GetMimeType(fileResponse.Name), HttpStatusCode.OK)
        {
            if (asAttachment)
                Headers[HttpHeaders.ContentDisposition] = "attachment; filename=\"" + fileResponse.Name + "\"";
        }

        public object Response { get; set; }
        public string ContentType { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public Dictionary<string, string> Headers { get; }
        public List<Cookie> Cookies { get; }
        public FileInfo FileInfo { get; }
        public string View { get; set; }
        public string Template { get; set; }
        public string Location { set => Headers[HttpHeaders.Location] = value; }
        public IDictionary<string, string> Options => Headers;

        public int Status
        {
            get => (int)StatusCode;
            set => StatusCode = (HttpStatusCode)value;
        }

        public static HttpResult Redirect(string newLocationUri, HttpStatusCode redirectStatus = HttpStatusCode.Found)
        {
            return new HttpResult
            {
                StatusCode = redirectStatus,
                Headers = { { HttpHeaders.Location, newLocationUri } },
            };
        }

        public static HttpResult Status201Created(object response, string newLocationUri)
        {
            return new HttpResult(response) { StatusCode = HttpStatusCode.Created, Location = newLocationUri };
        }
    }

    /// <summary>An error with an HTTP status; thrown by services and filters or returned as the response.</summary>
    public class HttpError : Exception, IHttpResult, IHasStatusCode, IHasResponseStatus, IResponseStatusConvertible
    {
        public HttpError()
            : this(null)
        {
        }

        public HttpError(string message)
            : this(HttpStatusCode.InternalServerError, message)
        {
        }

        public HttpError(HttpStatusCode statusCode)
            : this(statusCode, statusCode.ToString(), null)
        {
        }

        public HttpError(HttpStatusCode statusCode, string errorMessage)
            : this(statusCode, statusCode.ToString(), errorMessage)
        {
        }

        public HttpError(int statusCode, string errorCode)
            : this(statusCode, errorCode, null)
        {
        }

        public HttpError(int statusCode, string errorCode, string errorMessage, Exception innerException = null)
            : this(null, statusCode, errorCode, errorMessage, innerException)
        {
        }

        public HttpError(HttpStatusCode statusCode, string errorCode, string errorMessage)
            : this(null, (int)statusCode, errorCode, errorMessage, null)
        {
        }

        public HttpError(HttpStatusCode statusCode, Exception innerException)
            : this(null, (int)statusCode, innerException.GetType().Name, innerException.Message, innerException)
        {
        }

        public HttpError(object responseDto, HttpStatusCode statusCode, string errorCode, string errorMessage)
            : this(responseDto, (int)statusCode, errorCode, errorMessage, null)
        {
        }

        public HttpError(object responseDto, int statusCode, string errorCode, string errorMessage = null, Exception innerException = null)
            : base(errorMessage ?? errorCode ?? innerException?.Message, innerException)
        {
            Response = responseDto;
            ErrorCode = errorCode;
            Status = statusCode;
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            StatusDescription = errorCode;
        }

        public string ErrorCode { get; set; }
        public string StatusDescription { get; set; }
        public string ContentType { get; set; }
        public Dictionary<string, string> Headers { get; }
        public object Response { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public int Status
        {
            get => (int)StatusCode;
            set => StatusCode = (HttpStatusCode)value;
        }

        int IHasStatusCode.StatusCode => (int)StatusCode;

        public ResponseStatus ResponseStatus
        {
            get => (Response as IHasResponseStatus)?.ResponseStatus ?? ToResponseStatus();
            set
            {
                if (Response is IHasResponseStatus hasStatus) hasStatus.ResponseStatus = value;
            }
        }

        public ResponseStatus ToResponseStatus()
        {
            return (Response as IHasResponseStatus)?.ResponseStatus
                   ?? new ResponseStatus(ErrorCode ?? StatusCode.ToString(), Message);
        }

        public static Exception NotFound(string message) => new HttpError(HttpStatusCode.NotFound, message);
        public static Exception Unauthorized(string message) => new HttpError(HttpStatusCode.Unauthorized, message);
        public static Exception Forbidden(string message) => new HttpError(HttpStatusCode.Forbidden, message);
    }

    /// <summary>Builds the error answer of a failed call: the request's response DTO with its ResponseStatus set.</summary>
    public static class DtoUtils
    {
        public static ResponseStatus ToResponseStatus(this Exception exception)
        {
            if (exception is IResponseStatusConvertible convertible)
            {
                var status = convertible.ToResponseStatus();
                if (status != null) return status;
            }
            return new ResponseStatus(exception.GetType().Name, exception.Message);
        }

        public static int ToStatusCode(this Exception ex)
        {
            if (ex is HttpError httpError) return (int)httpError.StatusCode;
            if (ex is IHasStatusCode hasStatus) return hasStatus.StatusCode;
            if (ex is ArgumentException || ex is SerializationException || ex is FormatException) return 400;
            if (ex is UnauthorizedAccessException || ex is System.Security.Authentication.AuthenticationException) return 401;
            if (ex is NotImplementedException || ex is NotSupportedException) return 405;
            if (ex is TimeoutException) return 408;
            return 500;
        }

        public static object CreateErrorResponse(object request, Exception ex)
        {
            var responseStatus = ex.ToResponseStatus();
            var statusCode = ex.ToStatusCode();
            var errorCode = responseStatus.ErrorCode;
            var httpError = ex as HttpError;

            var responseDto = httpError?.Response;
            if (responseDto == null && request != null)
                responseDto = CreateResponseDto(request.GetType());
            if (responseDto == null)
                responseDto = new ErrorResponse();
            if (responseDto is IHasResponseStatus hasResponseStatus && hasResponseStatus.ResponseStatus == null)
                hasResponseStatus.ResponseStatus = responseStatus;

            return new HttpError(responseDto, statusCode, errorCode, responseStatus.Message, ex)
            {
                StatusDescription = httpError?.StatusDescription ?? errorCode,
            };
        }

        /// <summary>The response DTO of a request type: IReturn&lt;T&gt;'s T, else "&lt;Request&gt;Response" beside it.</summary>
        public static object CreateResponseDto(Type requestType)
        {
            var responseType = GetResponseType(requestType);
            if (responseType == null || responseType.IsAbstract || responseType.IsInterface || responseType.GetConstructor(Type.EmptyTypes) == null)
                return null;
            try { return Activator.CreateInstance(responseType); }
            catch { return null; }
        }

        public static Type GetResponseType(Type requestType)
        {
            var returnType = requestType.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReturn<>));
            if (returnType != null)
                return returnType.GetGenericArguments()[0];
            return requestType.Assembly.GetType(requestType.FullName + "Response");
        }
    }

    internal class SerializationException : Exception
    {
        public SerializationException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace ServiceStack.Web
{
    public interface IRequestFilterBase
    {
        int Priority { get; }
        IRequestFilterBase Copy();
    }

    /// <summary>An attribute on a service or request DTO that runs before the service.</summary>
    public interface IHasRequestFilter : IRequestFilterBase
    {
        void RequestFilter(IRequest req, IResponse res, object requestDto);
    }

    public interface IResponseFilterBase
    {
        int Priority { get; }
        IResponseFilterBase Copy();
    }

    /// <summary>An attribute on a service or request DTO that runs after the service.</summary>
    public interface IHasResponseFilter : IResponseFilterBase
    {
        void ResponseFilter(IRequest req, IResponse res, object response);
    }

    public interface IServiceStackHandler
    {
        System.Threading.Tasks.Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName);
    }
}
