/*
 * Copies log4net events written to one dedicated logger into the batch import event log in the
 * database. ConfigureBatchImportLogEventCatcher must run first: it attaches an in-memory appender
 * to that logger, and the appender raises Updated after every append. The handler drains the
 * appender's buffer. For each event it reads the session, object and document properties, opens
 * its own unit of work and writes the message through BatchImportEventLogger at a matching
 * severity.
 */
using System;

using log4net;
using log4net.Layout;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace cyravik.Services.BatchImportAPI
{
	using Common;
	using Data.Dal;

	public class BatchImportLogEventCatcher
	{
		/// <summary>
		/// Used both as the appender's name and as the logger name that scripts write to; the
		/// handler also filters events on it.
		/// </summary>
		internal const string BatchImportScriptLoggerName = "DVBATCHIMPORTSCRIPTLOG";
		private static BatchImportMemoryAppender _appender = null;
		private static ILog _log = LogManager.GetLogger("cyravik.Server");
		public static void ConfigureBatchImportLogEventCatcher()
		{
			PatternLayout layout = new PatternLayout();
			// Each rendered line holds the time, the level padded to five characters, the logger
			// name and the message.
			layout.ConversionPattern = "%date{HH:mm:ss} %-5p %c - %m%n";
			layout.ActivateOptions();

			_appender = new BatchImportMemoryAppender();
			_appender.Name = BatchImportScriptLoggerName;
			_appender.Layout = layout;
			_appender.Threshold = Level.Debug;
			// Subscribing here makes every appended event trigger a drain of the buffer through
			// _logger_Updated.
			_appender.Updated += _logger_Updated;
			_appender.ActivateOptions();

			// The cast to the hierarchy Logger is needed to set the level and add the appender in
			// code; Debug at both logger and threshold lets all levels through.
			Logger logger = (Logger)LogManager.GetLogger(BatchImportScriptLoggerName).Logger;
			logger.Level = Level.Debug;
			logger.AddAppender(_appender);
		}

		/// <summary>
		/// Runs synchronously on the thread that logged, once per appended event, so the buffer
		/// usually holds just that event.
		/// </summary>
		private static void _logger_Updated(object sender, EventArgs e)
		{
			LoggingEvent[] events = _appender.GetEvents();
			if (events != null && events.Length > 0)
			{
				// Clearing right after the read keeps the next Updated call from handling these
				// events again.
				_appender.Clear(); //removes all events

				foreach (LoggingEvent l in events)
				{
					try
					{
						if (l.LoggerName == BatchImportLogEventCatcher.BatchImportScriptLoggerName)
						{
							// Convert.ToInt32 turns a missing property into 0; if no session row
							// has the id, the null check below drops the event.
							int batchImportSessionId = Convert.ToInt32(l.Properties["BatchImportSessionId"]);
							string scriptFile = l.Properties["ScriptFile"] as string;
							string docFile = l.Properties["DocFile"] as string;
							int objectId = Convert.ToInt32(l.Properties["ObjectId"]);
							int versionId = Convert.ToInt32(l.Properties["VersionId"]);

							// Every event gets its own unit of work, run with ReadUncommitted
							// isolation.
							UnitOfWork unitOfWork = new UnitOfWork(null);
							UnitOfWorkHelpers.Run(unitOfWork, delegate (NHibernate.ISession _session)
							{
								Batchimportsessions batchImportSession = _session.Get<Batchimportsessions>(batchImportSessionId);
								if (batchImportSession != null)
								{
									BatchImportEventLogger log = new BatchImportEventLogger(_session, batchImportSession, BatchImportWorker.ImportOperationMode.BatchImport);
									//Info, Warn, Error, Debug
									switch (l.Level.ToString().ToUpper())
									{
										case "DEBUG":
											log.Debug("SCRIPTING", l.RenderedMessage, objectId, docFile);
											break;
										case "WARN":
											log.Warn("SCRIPTING", l.RenderedMessage, objectId, docFile, l.GetExceptionString());
											break;
										case "ERROR":
											log.Error("SCRIPTING", l.RenderedMessage, objectId, docFile, l.GetExceptionString());
											break;
										// INFO and any level not listed above, such as FATAL, are
										// recorded as Info; only WARN and ERROR pass on the
										// exception text.
										default:
											log.Info("SCRIPTING", l.RenderedMessage, objectId, docFile);
											break;
									}
								}
							}, System.Data.IsolationLevel.ReadUncommitted);
						}
					}
					catch (Exception ex)
					{
						// A failure on one event is logged here and the loop goes on with the
						// remaining events.
						_log.Error("Error while processing batch import script log messages", ex);
					}
				}
			}
		}
	}

	/// <summary>
	/// dvImport Script (Python, CS) related in-memory log appender that raises an event for each appended message
	/// </summary>
	public class BatchImportMemoryAppender : MemoryAppender
	{
		public event EventHandler Updated;

		protected override void Append(LoggingEvent loggingEvent)
		{
			base.Append(loggingEvent);

			// Copying to a local keeps a subscriber that unsubscribes between the check and the
			// call from causing a null reference.
			EventHandler handler = Updated;
			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}
	}

}
