/*
 * Sends batch import log events to one of two sinks, chosen by the operation mode fixed at
 * construction. In BatchImport mode each call builds a dtoBatchimportlog record stamped with the
 * active session's ID and the local time, and writes it through ExtlogdbHelper together with that
 * session's batch import. In XmlTemplate mode each call formats one text line with
 * GetLogMessageForImportEvent and passes it to a log4net logger. Any other mode makes every call a
 * no-op. Error and Warn accept exception text; Info and Debug do not.
 */
namespace cyravik.Services.BatchImportAPI
{
    using System;
    using System.Web;
    using log4net;
    using cyravik.Services;
    using cyravik.Contract.Dto;
    using cyravik.Data.Dal;
    using NHibernate;
    using cyravik.Services.Common;
    using cyravik.Services.Helper;

    internal class BatchImportEventLogger : BusinessBase
    {
        #region Member Variables

        /// <summary>
        /// Used only in XmlTemplate mode; every instance writes to the same named logger.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server.ImportAPI");

        #endregion

        /// <summary>
        /// Supplies the session ID and batch import for every BatchImport-mode record and is
        /// dereferenced on each such call, so it must be non-null in that mode; XmlTemplate mode
        /// never reads it.
        /// </summary>
        public Batchimportsessions _activeBatchImportSession = null;
        /// <summary>
        /// Set once in the constructor; every level method branches on it.
        /// </summary>
        BatchImportWorker.ImportOperationMode _operationMode;

        /// <summary>
        /// Builds the logger on an existing business context and stores the import session and mode
        /// unchanged.
        /// </summary>
        internal BatchImportEventLogger(BusinessContext context, Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode operationMode)
            : base(context)
        {
            this._activeBatchImportSession = batchImportSession;
            this._operationMode = operationMode;
        }


        /// <summary>
        /// Same as the context overload, but the base class is bound directly to an NHibernate
        /// session.
        /// </summary>
        internal BatchImportEventLogger(ISession session, Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode operationMode)
            : base(session)
        {
            this._activeBatchImportSession = batchImportSession;
            this._operationMode = operationMode;
        }

        /// <summary>
        /// Write a Logmessage with given <paramref name="action"/> LogLevel.ERROR
        /// </summary>
        /// <param name="action">Action name as string</param>
        /// <param name="message">Logmessage as string</param>
        /// <param name="objectId">The object id</param>
        /// <param name="originalFileName">The original filename</param>
        /// <param name="exception">The exception in string format</param>
        public void Error(string action, string message, int objectId, string originalFileName, string exception)
        {
            // Only this mode and XmlTemplate produce output; for any other value the event is
            // silently dropped.
            if (this._operationMode == BatchImportWorker.ImportOperationMode.BatchImport)
            {
                // The level is stored as the enum name text, e.g. "ERROR", and the exception text
                // is stored as given, which may be null.
                dtoBatchimportlog log = new dtoBatchimportlog()
                {
                    Action = action,
                    Batchimportsession = _activeBatchImportSession.Batchimportsessionid,
                    Eventdate = DateTime.Now,
                    Originalfilename = originalFileName,
                    Objectid = objectId,
                    Level = BatchImportWorker.BatchImportLogLevel.ERROR.ToString(),
                    Message = message,
                    Exception = exception
                };

                // The record is written at once, with the session's batch import passed alongside
                // it; this class does no buffering.
                ExtlogdbHelper.WriteBatchimportlogRecord(this._activeBatchImportSession.Batchimport, log);
            }
            else if (this._operationMode == BatchImportWorker.ImportOperationMode.XmlTemplate)
            {
                string logMessage = this.GetLogMessageForImportEvent(action, message, objectId, originalFileName);
                // The exception text is wrapped in a new Exception, which log4net writes in its
                // exception slot; that Exception carries no stack trace of the original failure.
                _log.Error(logMessage, new Exception(exception));
            }
        }


        /// <summary>
        /// Write a Logmessage with given <paramref name="action"/> LogLevel.WARN
        /// </summary>
        /// <param name="action">Action name as string</param>
        /// <param name="message">Logmessage as string</param>
        /// <param name="objectId">The object id</param>
        /// <param name="originalFileName">The original filename</param>
        /// <param name="exception">The exception in string format</param>
        public void Warn(string action, string message, int objectId, string originalFileName, string exception)
        {
            if (this._operationMode == BatchImportWorker.ImportOperationMode.BatchImport)
            {
                // Same as the Error record except for the level text "WARN".
                dtoBatchimportlog log = new dtoBatchimportlog()
                {
                    Action = action,
                    Batchimportsession = _activeBatchImportSession.Batchimportsessionid,
                    Eventdate = DateTime.Now,
                    Originalfilename = originalFileName,
                    Objectid = objectId,
                    Level = BatchImportWorker.BatchImportLogLevel.WARN.ToString(),
                    Message = message,
                    Exception = exception
                };

                ExtlogdbHelper.WriteBatchimportlogRecord(this._activeBatchImportSession.Batchimport, log);
            }
            else if (this._operationMode == BatchImportWorker.ImportOperationMode.XmlTemplate)
            {
                string logMessage = this.GetLogMessageForImportEvent(action, message, objectId, originalFileName);
                // In this mode the exception argument is not passed on, so it appears only in
                // BatchImport records.
                _log.Warn(logMessage);
            }
        }


        /// <summary>
        /// Write a Logmessage with given <paramref name="action"/> LogLevel.INFO
        /// </summary>
        /// <param name="action">Action name as string</param>
        /// <param name="message">Logmessage as string</param>
        /// <param name="objectId">The object id</param>
        /// <param name="originalFileName">The original filename</param>
        public void Info(string action, string message, int objectId, string originalFileName)
        {
            if (this._operationMode == BatchImportWorker.ImportOperationMode.BatchImport)
            {
                // No Exception value is set, so Info records leave that field at its default.
                dtoBatchimportlog log = new dtoBatchimportlog()
                {
                    Action = action,
                    Batchimportsession = _activeBatchImportSession.Batchimportsessionid,
                    Eventdate = DateTime.Now,
                    Originalfilename = originalFileName,
                    Objectid = objectId,
                    Level = BatchImportWorker.BatchImportLogLevel.INFO.ToString(),
                    Message = message
                };

                ExtlogdbHelper.WriteBatchimportlogRecord(this._activeBatchImportSession.Batchimport, log);
            }
            else if (this._operationMode == BatchImportWorker.ImportOperationMode.XmlTemplate)
            {
                string logMessage = this.GetLogMessageForImportEvent(action, message, objectId, originalFileName);
                _log.Info(logMessage);
            }
        }

        /// <summary>
        /// Write a Logmessage with given <paramref name="action"/> LogLevel.DEBUG
        /// </summary>
        /// <param name="action">Action name as string</param>
        /// <param name="message">Logmessage as string</param>
        /// <param name="objectId">The object id</param>
        /// <param name="originalFileName">The original filename</param>
        public void Debug(string action, string message, int objectId, string originalFileName)
        {
            if (this._operationMode == BatchImportWorker.ImportOperationMode.BatchImport)
            {
                // Identical to the Info record apart from the level text "DEBUG".
                dtoBatchimportlog log = new dtoBatchimportlog()
                {
                    Action = action,
                    Batchimportsession = _activeBatchImportSession.Batchimportsessionid,
                    Eventdate = DateTime.Now,
                    Originalfilename = originalFileName,
                    Objectid = objectId,
                    Level = BatchImportWorker.BatchImportLogLevel.DEBUG.ToString(),
                    Message = message
                };

                ExtlogdbHelper.WriteBatchimportlogRecord(this._activeBatchImportSession.Batchimport, log);
            }
            else if (this._operationMode == BatchImportWorker.ImportOperationMode.XmlTemplate)
            {
                string logMessage = this.GetLogMessageForImportEvent(action, message, objectId, originalFileName);
                // Whether this line appears depends on the level configured for the log4net
                // logger.
                _log.Debug(logMessage);
            }
        }

        /// <summary>
        /// Builds the one-line XmlTemplate message: the "XMLTEMPLATE" prefix, the action and the
        /// message, then optional ID and filename parts. For action "IMPORT", message "done",
        /// objectId 7 and file "a.pdf" the result is "XMLTEMPLATE IMPORT: done ID: 7 / Filename:
        /// a.pdf". With objectId 0 and the same file it is "XMLTEMPLATE IMPORT: done Filename:
        /// a.pdf", and with neither it is just "XMLTEMPLATE IMPORT: done".
        /// </summary>
        private string GetLogMessageForImportEvent(string action, string message, int objectId, string originalFileName)
        {
            string logMessage = string.Format("XMLTEMPLATE {0}: {1}",
                                    action,
                                    message);
            string anyAdditionalData = string.Empty;
            // IDs of zero or below are treated as absent.
            if (objectId > 0)
                anyAdditionalData += string.Format("ID: {0}", objectId);

            if (!string.IsNullOrEmpty(originalFileName))
            {
                // The " / " separator is added only when an ID part precedes the filename.
                if (anyAdditionalData.Length > 0)
                    anyAdditionalData += " / ";

                anyAdditionalData += string.Format("Filename: {0}", originalFileName);
            }

            // The joining space is added only when extra data exists, so a message without extras
            // has no trailing space.
            if (anyAdditionalData.Length > 0)
                logMessage += " " + anyAdditionalData;

            return logMessage;
        }
    }
}
