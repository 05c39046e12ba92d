/*
 * Writes a message to the Windows Application event log under the application's name. On Linux, or
 * when any event log call throws, it falls back to the console plus a log4net entry whose level
 * matches the entry type.
 */
using System;
using System.Diagnostics;
using cyravik.Services.Helper;
using log4net;

namespace cyravik.Server
{
	internal class clsHelper
	{
        /// <summary>
        /// Logger
        /// </summary>
        private static ILog _log = LogManager.GetLogger("cyravik.Server");
        
		internal static void WriteEventLogEntry(String infoMessage, EventLogEntryType entryType)
		{
            // Linux has no Windows event log, so the message goes straight to the console and
            // log4net.
            if (PlatformHelper.IsLinux == true)
			{
				WriteMessageToLog(infoMessage, entryType);
                return;
			}

			String Source = Services.Helper.clsHelper.GetApplicationName();

			try
			{
				// A missing source is created under "Application". Creating it can need
				// administrative rights, and any exception from it or from the write leads to the
				// fallback.
				if (EventLog.SourceExists(Source) == false)
				{
					EventLog.CreateEventSource(Source, "Application");
				}

				EventLog.WriteEntry(Source, infoMessage, entryType);
			}
			catch (Exception)
			{
				WriteMessageToLog(infoMessage, entryType);
			}
		}

        /// <summary>
        /// Write message to log and platform console (depends on entryType)
        /// </summary>
        /// <param name="infoMessage">Info Text</param>
        /// <param name="entryType">Log entry type</param>
        private static void WriteMessageToLog(String infoMessage, EventLogEntryType entryType)
        {
            // The console always gets the message. FailureAudit and SuccessAudit reach only the
            // console, and unknown types are logged at Info level.
            Console.WriteLine(infoMessage);

            switch (entryType)
            {
                case System.Diagnostics.EventLogEntryType.Error:
                    _log.Error(infoMessage);
                    break;
                case System.Diagnostics.EventLogEntryType.FailureAudit:
                    break;
                case System.Diagnostics.EventLogEntryType.Information:
                    _log.Info(infoMessage);
                    break;
                case System.Diagnostics.EventLogEntryType.SuccessAudit:
                    break;
                case System.Diagnostics.EventLogEntryType.Warning:
                    _log.Warn(infoMessage);
                    break;
                default:
                    _log.Info(infoMessage);
                    break;
            }
        }
	}
}
