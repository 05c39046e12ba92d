/*
 * Opens the shared Lucene reader and searcher at startup and keeps them current while the server
 * runs. Both objects, and the reader's timestamp, are static members of IndexWriterBackgroundTask,
 * where other code reads them; this task only replaces and releases them. Initialize sets up a
 * watcher on the index folder, and the watcher's handler treats deletion of write.lock as a writer
 * having closed. On that event the handler swaps in a reopened reader when the index changed.
 * RunTask and RunTaskInNewThread do nothing, and Cleanup drops the searcher and disposes the
 * reader.
 */
using System;
using cyravik.Services.Common;
using ServiceStack;
using log4net;
using cyravik.Data.Dal;
using System.Threading;
using cyravik.Data.DocumentServices;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack.Text;
using System.IO;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Store;
using Lucene.Net.QueryParsers.Classic;

namespace cyravik.Services.BackgroundTasks
{
    public class IndexReaderBackgroundTask : IServerBackgroundTask
    {
        private FileSystemWatcher _indexFolderWatcher = null;
        private DirectoryInfo _indexDirectory = null;

        private ILog _log = LogManager.GetLogger("cyravik.Server");

        private DateTime _lastRuntime = DateTime.Now;

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "IndexReaderBackgroundTask"; }
        }

        public void Initialize()
        {
            try
            {
                _indexDirectory = IndexWriterBackgroundTask.GetIndexDirectory();
                // The "*.lock" filter limits events to lock files, and the handler further
                // requires the name write.lock.
                _indexFolderWatcher = new FileSystemWatcher(_indexDirectory.FullName, "*.lock");
                _indexFolderWatcher.Deleted += (object sender, FileSystemEventArgs e) => 
                { 
                    if (e.Name == "write.lock")
                    {
                        // IndexWriter closed!
                        
                        DirectoryReader newDr = null;
                        bool loghere = false;
                        // OpenIfChanged returns null when the index is unchanged, which breaks out
                        // of the loop. An exception makes the loop sleep and retry with no attempt
                        // limit, logging only the first failure. After such a failure loghere is
                        // true, so the eventual success is logged at info level.
                        while (newDr == null)
                        {
                            try
                            {
                                // Returns null when nothing changed; the loop then ends.
                                newDr = DirectoryReader.OpenIfChanged(IndexWriterBackgroundTask.IndexReaderInstance);
                                if (newDr != null)
                                {
                                    _lastRuntime = DateTime.Now;
                                    // The previous reader is disposed once replaced.
                                    var oldDr = IndexWriterBackgroundTask.IndexReaderInstance;
                                    IndexWriterBackgroundTask.IndexReaderInstance = newDr;
                                    IndexWriterBackgroundTask.IndexSearcherInstance = new IndexSearcher(newDr);
                                    IndexWriterBackgroundTask.IndexReaderTimestamp = _lastRuntime;
                                    oldDr.Dispose();
                                    if (loghere)
                                    {
                                        _log.Info("Successfully re-initialized index reader");
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception exc)
                            {
                                // Blocks the thread running this callback for 30 seconds between
                                // attempts.
                                Thread.Sleep(30000);
                                if (!loghere)
                                {
                                    _log.Error("Could not re-initialize index reader.", exc);
                                }
                                loghere = true;
                            }
                        }
                    }                                
                };
                // Watching starts before the initial reader below is opened.
                _indexFolderWatcher.EnableRaisingEvents = true;

                _lastRuntime = DateTime.Now;

                // If opening fails, the error is logged by the catch below and the static fields
                // keep their previous values.
                IndexWriterBackgroundTask.IndexReaderInstance = DirectoryReader.Open(new SimpleFSDirectory(_indexDirectory)); 
                IndexWriterBackgroundTask.IndexSearcherInstance = new IndexSearcher(IndexWriterBackgroundTask.IndexReaderInstance); 
                IndexWriterBackgroundTask.IndexReaderTimestamp = _lastRuntime;
            }
            catch (Exception exc)
            {
                _log.Error("Could not initialize index reader.", exc);
            }
        }

        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        public void RunTaskInNewThread()
        {
        }

        public void Cleanup()
        {
            try
            {
                // The searcher is only set to null, while the reader is disposed before being
                // cleared.
                if (IndexWriterBackgroundTask.IndexSearcherInstance != null)
                {
                    IndexWriterBackgroundTask.IndexSearcherInstance = null;
                }
                if (IndexWriterBackgroundTask.IndexReaderInstance != null)
                {
                    IndexWriterBackgroundTask.IndexReaderInstance.Dispose();
                    IndexWriterBackgroundTask.IndexReaderInstance = null;
                }
            } catch (Exception exc)
            {
                _log.Error("Error during cleanup of IndexSearcher or IndexReader", exc);
            }
            
        }

        #region IServerBackgroundTask Members


        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
