/*
 * Runs queued batch imports one at a time on a dedicated thread. Producers add elements to the
 * static BatchImportQueue, and RunTaskInNewThread blocks on its consuming enumerable until an
 * element arrives. For each element it unzips the import set; only if that succeeds does it write
 * the profiler logs, run the import and send the error mail. It then finishes the import set in
 * either case. A failure in one element is logged and the loop moves on to the next. RunTask does
 * nothing, and Cleanup ends the loop by marking the queue complete.
 */
using System;
using System.Collections.Concurrent;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Helper;
using log4net;
using NHibernate;

namespace cyravik.Services.BackgroundTasks
{
    public class BatchImportQueueBackgroundTask : IServerBackgroundTask
    {
        /// <summary>
        /// Pairs the user who started an import with the import record. The user builds the
        /// BatchImportStarter, and BatchImport.Batchimportid is passed to every step.
        /// </summary>
        public class BatchImportQueueElement
        {
            public Batchimportusers StartedByUser { get; set; }
            public Batchimports BatchImport { get; set; }
        }

        // Thread-safe queue for scheduled batch imports.
        internal static BlockingCollection<BatchImportQueueElement> BatchImportQueue = new BlockingCollection<BatchImportQueueElement>();

        private ILog _log = LogManager.GetLogger("cyravik.Server");

        private DateTime _lastRuntime = DateTime.Now;

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "BatchImportQueueBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        public void RunTaskInNewThread()
        {
            foreach (BatchImportQueueElement queueElement in BatchImportQueue.GetConsumingEnumerable())
            {
                // Set when an element is taken, not when it finishes, so LastRuntime stays
                // unchanged while the queue is empty.
                _lastRuntime = DateTime.Now;
                try
                {
                    // get import starter
                    BatchImportStarter batchImporter = new BatchImportStarter(queueElement.StartedByUser);
                    // Each element gets a fresh UnitOfWork, assigned before any step that uses the
                    // starter.
                    batchImporter.UnitOfWork = new UnitOfWork();

                    // get batch import set
                    bool batchRun = batchImporter.UnzipImportset(queueElement.BatchImport.Batchimportid);

                    // A false result from the unzip skips the log, import and mail steps, but
                    // FinishImportset below still runs.
                    if (batchRun)
                    {
                        batchImporter.WriteAutoProfilerLogsToDb(queueElement.BatchImport.Batchimportid);
                        // start import
                        batchImporter.RunImport(queueElement.BatchImport.Batchimportid);

                        batchImporter.SendErrorMail(queueElement.BatchImport.Batchimportid);
                    }

                    // Reached for both unzip outcomes, but not when an earlier step throws, since
                    // control then jumps to the catch.
                    batchImporter.FinishImportset(queueElement.BatchImport.Batchimportid);
                }
                catch (Exception exc)
                {
                    string message = string.Format("Generic error starting a batch import ID {0}.", queueElement.BatchImport.Batchimportid);
                    _log.Error(message, exc);
                }
            }
        }

        public void Cleanup()
        {
            // After CompleteAdding the consuming loop ends once the remaining items are drained,
            // and any further Add throws InvalidOperationException.
            BatchImportQueue.CompleteAdding();
            CacheSignaledChangeMonitor.Signal("CACHEREGION_EXTLOGDB");
        }

        #region IServerBackgroundTask Members

        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
