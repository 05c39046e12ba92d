/*
 * Sends a log message to the platform's service log when the server runs as a service, and to
 * standard output otherwise. On Linux the event type is mapped to a syslog level. On other
 * platforms the message goes to the Windows event log under a fixed source name, which is
 * registered in the Application log on first use.
 */
using System.Diagnostics;
using cyravik.Services.Helper;
using Mono.Unix.Native;

namespace cyravik.Services.Common
{
    public class SystemEventLogger
    {
        public void WriteMessage(string logMessage, EventLogEntryType entryType)
        {
            // The mode comes from the shared settings, so those must be loaded before the first
            // call.
            if (StaticObjects.CurrentSettings.StartAsService)
            {
                if (PlatformHelper.IsLinux)
                {
                    // Information and any unlisted type stay at LOG_INFO, while FailureAudit is
                    // raised to LOG_ALERT.
                    SyslogLevel level = SyslogLevel.LOG_INFO;
                    if (entryType == EventLogEntryType.Error) level = SyslogLevel.LOG_ERR;
                    else if (entryType == EventLogEntryType.Warning) level = SyslogLevel.LOG_WARNING;
                    else if (entryType == EventLogEntryType.FailureAudit) level = SyslogLevel.LOG_ALERT;
                    else if (entryType == EventLogEntryType.SuccessAudit) level = SyslogLevel.LOG_INFO;
                    Syscall.syslog(SyslogFacility.LOG_USER, level, logMessage);

                } else
                {
                    var logName = GetLogName();
                    try
                    {
                        if (!EventLog.SourceExists(logName))
                        {
                            EventLog.CreateEventSource(logName, "Application");
                        }
                        EventLog.WriteEntry(logName, logMessage, entryType);
                    }
                    catch (System.Exception) { }
                }

                
            }
            else
            {
                System.Console.WriteLine($"{System.DateTime.Now:u} {entryType}: {logMessage}");
            }
        }

        private static string GetLogName()
        {
            var sApp = "IxveNor SOLRIFEN Server";
            return sApp;

        }
    }
}
