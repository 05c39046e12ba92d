/*
 * Reads every document of one Lucene index folder and pushes one FulltextDataElement per document
 * onto DbWriter's shared queue. Documents are visited from the highest number down; deleted ones
 * and those without a version field become placeholder entries, so the number of queued entries
 * equals the index's MaxDoc. Enqueuing pauses while the queue holds more than 500 entries, which
 * keeps memory bounded while the writer catches up.
 */
using System.IO;
using Lucene.Net.Search;
using Lucene.Net.Store;
using System.Threading;
using Lucene.Net.Index;
using System;
using log4net;
using System.Linq;
using LuceneDocument = Lucene.Net.Documents.Document;

namespace cyravik.Services.Maintenance.Index
{
    internal class IndexWorker
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Server");

        private OldIndex _i = null;
        internal IndexWorker(OldIndex i)
        {
            this._i = i;
        }

        internal void Run()
        {
            DirectoryInfo _folder = new DirectoryInfo(_i.RepositoryPath);

            bool noIndex = false;

            if (_folder.Exists)
            {
                _log.InfoFormat("Index folder found: {0}, processing index...", _i.RepositoryPath);

                FSDirectory dir = FSDirectory.Open(_folder);


                using (DirectoryReader reader = DirectoryReader.Open(dir))
                {
                    // MaxDoc counts deleted slots as well, so the loop visits every document
                    // number from MaxDoc - 1 down to 0.
                    for (int i = reader.MaxDoc - 1; i >= 0; i--)
                    {
                        noIndex = false;

                        // Finds the segment holding document i; its LiveDocs bits are null when
                        // the segment has no deletions, and a cleared bit marks document i as
                        // deleted.
                        var context = reader.Leaves.FirstOrDefault(ctx => i >= ctx.DocBase && i < ctx.DocBase + ctx.Reader.MaxDoc);
                        if (context != null)
                        {
                            int localDocNum = i - context.DocBase;
                            var liveDocs = context.AtomicReader.LiveDocs;
                            if (liveDocs != null && !liveDocs.Get(localDocNum))
                            {
                                noIndex = true;
                            }
                        }

                        LuceneDocument doc = reader.Document(i);
                        string strObject = doc.Get("object");
                        string strVersion = doc.Get("version");

                        // Without a version field the entry cannot be tied to a version row, so it
                        // becomes a placeholder.
                        if (strVersion == null)
                            noIndex = true;


                        int objectId;
                        int versionid;
                        string fulltext;

                        if (!noIndex)
                        {
                            // Convert.ToInt32 returns 0 for a null object field, and an object ID
                            // of 0 makes the writer treat the entry as a placeholder.
                            objectId = Convert.ToInt32(strObject);
                            versionid = Convert.ToInt32(strVersion);
                            fulltext = doc.Get("content");
                            
                            // NUL bytes are replaced with spaces.
                            if (!string.IsNullOrEmpty(fulltext))
                            {
                                fulltext = fulltext.Replace('\0', ' ');
                            }
                        }
                        else
                        {
                            // These three values match the placeholder test in DbWriter, so the
                            // entry is counted there but nothing is written.
                            objectId = 0;
                            fulltext = "~~NOOP~~";
                            versionid = -1;
                        }

                        FulltextDataElement fdebug = new FulltextDataElement()
                        {
                            ObjectId = objectId,
                            VersionId = versionid,
                            Fulltext = fulltext
                        };
                        DbWriter.WorkerQueue.Enqueue(fdebug);

                        // Back-pressure: while more than 500 entries wait, the reader sleeps in
                        // one-second steps.
                        while (DbWriter.WorkerQueue.Count > 500)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }
            }
            else
            {
                // A missing folder is only logged and queues no entries.
                _log.ErrorFormat("Index folder {0} not found", _i.RepositoryPath);
            }
        }
    }
}
