/*
 * Implements the ServiceStack request logger by writing one debug line per request to log4net
 * instead of keeping entries in memory. Each call reads the user session from the request items
 * and skips file requests and the info and event-heartbeat operations. It then resets the logical
 * thread context and fills in the system, user and login properties. Finally it logs the caller's
 * address, operation, status code, elapsed milliseconds and verb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyravik.Data;
using cyravik.Data.Dal;
using log4net;
using ServiceStack;
using ServiceStack.Web;

namespace cyravik.Services.Common
{
    public class DvRequestLogger : IRequestLogger
    {
        private readonly ILog _log = LogManager.GetLogger("cyravik.Server.Request");

        public bool EnableSessionTracking { get; set; }
        public bool EnableRequestBodyTracking { get; set; }
        public bool EnableResponseTracking { get; set; }
        public bool EnableErrorTracking { get; set; }
        public string[] RequiredRoles { get; set; }
        public Type[] ExcludeRequestDtoTypes { get; set; }
        public Type[] HideRequestBodyForRequestDtoTypes { get; set; }
        /// <summary>
        /// These members are implemented explicitly, so they can only be reached through an
        /// IRequestLogger reference.
        /// </summary>
        bool IRequestLogger.LimitToServiceRequests { get; set; }
        Func<IRequest, bool> IRequestLogger.SkipLogging { get; set; }
        Action<IRequest, RequestLogEntry> IRequestLogger.RequestLogFilter { get; set; }
        Func<object, bool> IRequestLogger.IgnoreFilter { get; set; }
        Func<DateTime> IRequestLogger.CurrentDateFn { get; set; }


        public List<RequestLogEntry> GetLatestLogs(int? take)
        {
            // No entries are stored, so this returns an empty list whatever take is.
            var logs = new List<RequestLogEntry>();
            return logs;
        }

        public void Log(IRequest request, object requestDto, object response, TimeSpan elapsed)
        {
            Usersessions activeSessionInfo = null;
            if (request.Items.ContainsKey("ITEM_USERSESSION"))
            {
                // If the item holds a value of another type, the cast fails, the exception is
                // swallowed and the request is logged as anonymous.
                try
                {
                    activeSessionInfo = (Usersessions)request.Items["ITEM_USERSESSION"];
                }
                catch { };
            }

            bool isFile = ServiceStack.RequestExtensions.IsFile(request);
            if (isFile)
            {
                return;
            }

            // Operation names are compared ignoring case, so INFO or Event-Heartbeat are skipped
            // as well.
            if (! string.IsNullOrEmpty(request.OperationName) && (request.OperationName.Equals("info", StringComparison.CurrentCultureIgnoreCase) || request.OperationName.Equals("event-heartbeat", StringComparison.CurrentCultureIgnoreCase)))
            {
                return;
            }

            // Clearing first keeps properties from an earlier request on the same logical context
            // out of this entry.
            log4net.LogicalThreadContext.Properties.Clear();
            if (activeSessionInfo == null)
            {
                string requestfrom = "IP na";
                log4net.LogicalThreadContext.Properties["Systemreference"] = "No System";
                log4net.LogicalThreadContext.Properties["User"] = "0";
                log4net.LogicalThreadContext.Properties["Userloginname"] = "Anonymous";
                // Without a session, the address comes from the X-Real-IP header when it is
                // present; otherwise the text IP na is logged.
                if (request.Headers.AllKeys.Contains("X-Real-IP"))
                {
                    requestfrom = request.Headers["X-Real-IP"];
                }

                _log.Debug($"IP:{requestfrom} -> {request.OperationName} ( {request.Response.StatusCode}, {elapsed.TotalMilliseconds:N0} ms, {request.Verb} )");
            }
            else
            {
                log4net.LogicalThreadContext.Properties["Systemreference"] = activeSessionInfo.Systemreference;
                log4net.LogicalThreadContext.Properties["User"] = activeSessionInfo.User;
                log4net.LogicalThreadContext.Properties["Userloginname"] = activeSessionInfo.Userloginname;
                _log.Debug($"IP:{activeSessionInfo.Hostip} -> {request.OperationName} ({request.Response.StatusCode}, {elapsed.TotalMilliseconds:N0} ms, {request.Verb})");
            }
        }

    }

}
