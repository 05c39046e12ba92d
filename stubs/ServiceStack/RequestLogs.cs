// Stand-in for ServiceStack's request logging (RequestLogsFeature, IRequestLogger, RequestLogEntry): the host
// hands each service call to the registered logger.
using System;
using System.Collections.Generic;
using ServiceStack.Web;

namespace ServiceStack.Web
{
    public interface IRequestLogger
    {
        bool EnableSessionTracking { get; set; }
        bool EnableRequestBodyTracking { get; set; }
        bool EnableResponseTracking { get; set; }
        bool EnableErrorTracking { get; set; }
        bool LimitToServiceRequests { get; set; }
        string[] RequiredRoles { get; set; }
        Func<IRequest, bool> SkipLogging { get; set; }
        Type[] ExcludeRequestDtoTypes { get; set; }
        Type[] HideRequestBodyForRequestDtoTypes { get; set; }
        Action<IRequest, RequestLogEntry> RequestLogFilter { get; set; }
        Func<object, bool> IgnoreFilter { get; set; }
        Func<DateTime> CurrentDateFn { get; set; }
        void Log(IRequest request, object requestDto, object response, TimeSpan elapsed);
        List<RequestLogEntry> GetLatestLogs(int? take);
    }
}

namespace ServiceStack
{
    public class RequestLogEntry
    {
        public long Id { get; set; }
        public DateTime DateTime { get; set; }
        public int StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string HttpMethod { get; set; }
        public string AbsoluteUri { get; set; }
        public string PathInfo { get; set; }
        public string RequestBody { get; set; }
        public object RequestDto { get; set; }
        public string UserAuthId { get; set; }
        public string SessionId { get; set; }
        public string IpAddress { get; set; }
        public string ForwardedFor { get; set; }
        public string Referer { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, string> FormData { get; set; }
        public Dictionary<string, object> Items { get; set; }
        public object Session { get; set; }
        public object ResponseDto { get; set; }
        public object ErrorResponse { get; set; }
        public string ExceptionSource { get; set; }
        public TimeSpan RequestDuration { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    public class RequestLogsFeature : IPlugin
    {
        public RequestLogsFeature()
        {
            EnableErrorTracking = true;
            EnableRequestBodyTracking = false;
            EnableResponseTracking = false;
            EnableSessionTracking = false;
        }

        public IRequestLogger RequestLogger { get; set; }
        public bool EnableSessionTracking { get; set; }
        public bool EnableRequestBodyTracking { get; set; }
        public bool EnableResponseTracking { get; set; }
        public bool EnableErrorTracking { get; set; }
        public string[] RequiredRoles { get; set; }
        public Type[] ExcludeRequestDtoTypes { get; set; }
        public Type[] HideRequestBodyForRequestDtoTypes { get; set; }

        public void Register(IAppHost appHost)
        {
            // With no RequestLogger set, this stub registers nothing. ServiceStack instead falls
            // back to an in-memory rolling logger and also registers its request-logs service.
            if (RequestLogger == null) return;
            RequestLogger.EnableSessionTracking = EnableSessionTracking;
            RequestLogger.EnableRequestBodyTracking = EnableRequestBodyTracking;
            RequestLogger.EnableResponseTracking = EnableResponseTracking;
            RequestLogger.EnableErrorTracking = EnableErrorTracking;
            RequestLogger.RequiredRoles = RequiredRoles;
            RequestLogger.ExcludeRequestDtoTypes = ExcludeRequestDtoTypes;
            RequestLogger.HideRequestBodyForRequestDtoTypes = HideRequestBodyForRequestDtoTypes;
            appHost.Container.Register(RequestLogger);
            if (appHost is ServiceStackHost host)
                host.RequestLogger = RequestLogger;
        }
    }
}
