/*
 * Keeps a list of Lucene index folders and moves their stored text into per-version files in one
 * transfer. TransferIndexes first sums the document counts of all indexes it can open, then starts
 * a DbWriter on its own thread and reads each index in turn on the calling thread through
 * IndexWorker, which fills the shared queue. Setting DbWriter.ReaderFinished afterwards tells the
 * writer no more entries follow, and the method polls until the writer thread has ended. Writer
 * progress events are forwarded through IndexInformationEvent, and a final 100 % event is raised
 * whether or not anything was found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Services.Maintenance.Database;
using log4net;
using Lucene.Net.Store;
using Lucene.Net.Index;
using System.IO;
using Lucene.Net.Search;
using Lucene.Net.Documents;


namespace cyravik.Services.Maintenance.Index

{
    public class IndexManager
    {

        protected ILog _log = LogManager.GetLogger("cyravik.Services.Maintenance.Index.IndexManager");

        private List<OldIndex> _indexes;

        public event DatabaseInformationEventHandler IndexInformationEvent;

        /// <summary>
        /// Sum of MaxDoc over all indexes; reset on each transfer and handed to the writer as its
        /// progress total.
        /// </summary>
        private int documentCount = 0;

        public IndexManager()
        {
            _indexes = new List<OldIndex>();
        }

        protected virtual void RaiseIndexInformation(GlobalInformationEventArgs e)
        {
            if (IndexInformationEvent != null)
            {
                IndexInformationEvent(this, e);
            }
        }

        private void DBWriter_OnIndexInformation(object sender, GlobalInformationEventArgs e)
        {
            RaiseIndexInformation(e);
        }

        public void AddIndex(int id, string name, string repositoryPath)
        {
            // Duplicates are detected by repository path, compared case-insensitively; a later add
            // of the same path is ignored whatever its ID or name.
            if (!_indexes.Exists(i => i.RepositoryPath.Equals(repositoryPath, StringComparison.InvariantCultureIgnoreCase)))
            {
                _indexes.Add(new OldIndex() { Id = id, Name = name, RepositoryPath = repositoryPath });
            }
        }

        public void AddIndex(string repositoryPath)
        {
            if (!_indexes.Exists(i => i.RepositoryPath.Equals(repositoryPath, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Indexes added by path alone get ID -1 and the name Custom.
                _indexes.Add(new OldIndex() { Id = -1, Name = "Custom", RepositoryPath = repositoryPath });
            }
        }

        public void AddIndex(OldIndex index)
        {
            if (!_indexes.Exists(i => i.RepositoryPath.Equals(index.RepositoryPath, StringComparison.InvariantCultureIgnoreCase)))
            {
                _indexes.Add(index);
            }
        }

        public void TransferIndexes()
        {
            DbWriter dw = new DbWriter();
            dw.DBWriterInformationEvent += new DatabaseInformationEventHandler(DBWriter_OnIndexInformation);

            documentCount = 0;

            foreach (OldIndex i in _indexes)
            {
                try
                {
                    FSDirectory dir = FSDirectory.Open(new DirectoryInfo(i.RepositoryPath));
                    using (var reader = DirectoryReader.Open(dir))
                    {
                        // MaxDoc includes deleted documents, matching IndexWorker, which queues
                        // one entry (a placeholder if deleted) for every document number, so the
                        // writer's count can reach this total.
                        documentCount += reader.MaxDoc;
                    }
                }
                catch (Exception ex)
                {
                    // An index that cannot be opened is logged and adds nothing to the total; the
                    // transfer continues with the others.
                    _log.Error("Could not open index", ex);
                }

            }

            _log.InfoFormat("Found {0} old index entries.", documentCount);

            if (documentCount != 0)
            {

                // The closure reads documentCount when the thread runs, which is after the
                // counting loop has finished.
                Thread dbWriterTask = new Thread(() => dw.Run(documentCount));
                dbWriterTask.Start();

                foreach (OldIndex i in _indexes)
                {
                    _log.InfoFormat("Found index '{0}' (ID: {1}) on folder {2}", i.Name, i.Id, i.RepositoryPath);
                    IndexWorker iw = new IndexWorker(i);
                    iw.Run();
                }

                // Set only after every worker has returned, because the writer stops as soon as
                // this flag is set and the queue is empty.
                DbWriter.ReaderFinished = true;
                _log.Info("Waiting for database writer to finish");
                // The writer thread gives no other completion signal, so its liveness is polled
                // every 500 ms.
                while (dbWriterTask.IsAlive)
                {
                    Thread.Sleep(500);
                }
                _log.Info("Database writer finished");
            }
            else
            {
                _log.Info("Found no old index entries. Process completed");
            }

            RaiseIndexInformation(new GlobalInformationEventArgs()
            {
                Progress = 100,
                MessageType = GlobalInformationEventMessageType.INFO,
                Message = "Transferring index finished",
                OperationType = GlobalInformationEventOperationType.TRANSFER_INDEX

            });
        }

    }

}
