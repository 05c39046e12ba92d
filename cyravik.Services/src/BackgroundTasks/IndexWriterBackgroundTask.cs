using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.SearchFunctions;
using log4net;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Index.Extensions;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;

namespace cyravik.Services.BackgroundTasks
{
    public class IndexWriterBackgroundTask : IServerBackgroundTask
    {
        #region Variables

        private IndexWriter _indexWriter = null;

        //remember the time when the writer was called last
        private DateTime _lastRuntime = DateTime.Now;

        private Stopwatch _swIndexWriter = new Stopwatch();

        // maintenance merge scheduling
        private DateTime _lastMaintenanceRun = DateTime.MinValue;
        private int _batchCount = 0;

        #endregion

        #region SetGet properties

        private static SimpleFSDirectory _indexDirectory = null;
        private static ILog _log = LogManager.GetLogger("cyravik.Server");
        internal static LuceneVersion LuceneVersion = LuceneVersion.LUCENE_48;


        /// <summary>
        /// static instances accessible both for indexwriter and -searcher
        /// </summary>
        internal static DirectoryReader IndexReaderInstance = null;
        internal static IndexSearcher IndexSearcherInstance = null;
        internal static DateTime IndexReaderTimestamp = DateTime.MinValue;

        /// <summary>
        /// incoming queue for IndexEntry objects to be indexed
        /// </summary>
        internal static BlockingCollection<IndexEntry> IndexWriterWorkerQueue = new BlockingCollection<IndexEntry>();

        /// <summary>
        /// cached version of DefaultAnalyzer instance with our German stopword list applied
        /// </summary>
        static DvCustomAnalyzer _analyzerInstance = null;

        internal static DvCustomAnalyzer AnalyzerInstance
        {
            get
            {
                if (_analyzerInstance is null)
                {
                    _analyzerInstance = new DvCustomAnalyzer(LuceneVersion, StopWordsHelper.GetGermanStopwords());
                }
                return _analyzerInstance;
            }
        }
        
        static IndexWriterConfig _writerConfig = null;
        internal static IndexWriterConfig WriterConfig
        {
            get
            {
                if (_writerConfig is null)
                {
                    // Both buffer limits are 1024 MB, so segments are flushed mostly on commit and
                    // not by size. The config is shared and is cloned before each IndexWriter is
                    // built, since a config object may not be used by two writers.
                    _writerConfig = new IndexWriterConfig(LuceneVersion, AnalyzerInstance).SetOpenMode(OpenMode.CREATE_OR_APPEND).SetRAMBufferSizeMB(1024).SetRAMPerThreadHardLimitMB(1024);
                }
                return _writerConfig;
            }
        }

        internal static bool StopSignal = false;
        #endregion

        #region IServerBackgroundTask interface implementation

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "IndexWriterBackgroundTask"; }
        }

        /// <summary>
        /// acquire index directory and ready-to-use IndexReader/Searcher as static field
        /// </summary>
        public void Initialize()
        {
            try
            {
                StopSignal = false;
                _indexDirectory = GetIndexSimpleFsDirectory();

                // create static reader and searcher instances
                IndexReaderInstance = DirectoryReader.Open(_indexDirectory);
                IndexSearcherInstance = new IndexSearcher(IndexReaderInstance);
                IndexReaderTimestamp = DateTime.Now;
            }
            catch (Exception e)
            {
                _log.Error("Could not initialize index writer.", e);
            }
        }
        public BackgroundTaskResult RunTask()
        {
            //NOT USED - WRITER RUNS IN NEW THREAD!
            return BackgroundTaskResult.None;
        }

        //this runs in an endless loop
        public void RunTaskInNewThread()
        {
            // The worker stays here until the index directory and a reader can be opened, trying
            // again every 60 seconds; nothing below can run without IndexReaderInstance.
            while (IndexReaderInstance is null)
            {
                Initialize();
                if (IndexReaderInstance is not null) break;
                Thread.Sleep(60000);
            }

            // declare these fields once and only modify the values for the indexdoc (improved performance)
            var field_objectid = new Int32Field("object", 0, Field.Store.YES);
            var field_objecttype = new Int32Field("objecttype", 0, Field.Store.YES);
            var field_systemref = new Int32Field("systemreference", 0, Field.Store.YES);
            var field_parentid = new Int32Field("parentobject", 0, Field.Store.YES);
            var field_metadata = new TextField("metadata", "", Field.Store.NO);
            var field_content = new TextField("content", "", Field.Store.YES);
            var field_notes = new TextField("notes", "", Field.Store.YES);
            var field_acl = new TextField("acl", "", Field.Store.YES);
            Document doc_new = null;

            while (!StopSignal)
            {
                IndexEntry objIndexEntry = null;
                try 
                {
                    // The one-minute timeout makes the loop wake up regularly, so StopSignal is
                    // checked and idle maintenance can run. After CompleteAdding an empty queue
                    // returns false at once, so the loop spins until StopSignal is set.
                    if (!IndexWriterWorkerQueue.TryTake(out objIndexEntry, TimeSpan.FromMinutes(1)))
                    {
                        //if queue is empty, perform maintenance merge during allowed time window
                        TryRunMaintenance();
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error while dequeuing item.", ex);
                    continue;
                }

                //ok, no longer empty!
                _lastRuntime = DateTime.Now;
                // Null entries and CHK entries are counted as well, so the "Wrote {0} objects" log
                // can be higher than the number of documents actually written.
                _batchCount++;

                try
                {
                    // A queued null is the flush signal: it commits, reopens the shared reader and
                    // disposes the writer. The next real entry builds a new writer and resets the
                    // batch counters.
                    if (objIndexEntry is null)
                    {
                        // null entry signals to commit and close the writer
                        CloseIndexWriter();
                    }
                    else
                    {
                        // if writer is NULL because something headed badly, create a new instance
                        if(_indexWriter is null) 
                            ReInitializeIndexWriter();

                        // still invalid?
                        if(_indexWriter is null) continue;

                        if (objIndexEntry.Taskpending.ToUpper() == "CHK")
                        {
                            // document should be in index and no change should have happened
                            IndexSearcher searcher = null;
                            try
                            {
                                // Searches the shared static reader, which only shows what was
                                // committed before its last reopen; entries added since then are
                                // not seen by this check.
                                searcher = new IndexSearcher(IndexReaderInstance);

                                // The "object" field is an Int32Field, which is indexed as
                                // prefix-coded numeric terms, so a plain TermQuery on the decimal
                                // string may not match. The delete path below uses
                                // NumericRangeQuery for the same field.
                                var qry = new TermQuery(new Term("object", objIndexEntry.Objectid.ToString()));
                                var results = searcher.Search(qry, 5);
                                if (results is not null && results.TotalHits > 0)
                                {
                                    var doc = searcher.Doc(results.ScoreDocs[0].Doc);
                                    // run comparisons for metadata and content to detect mismatch
                                    if (!string.IsNullOrEmpty(objIndexEntry.Metadata))
                                    {
                                        // "metadata" is stored with Field.Store.NO, so a loaded
                                        // document never carries it and this comparison cannot
                                        // succeed; only "content" is stored and can really be
                                        // compared.
                                        var storedMetadata = doc.GetField("metadata") as Field;
                                        if (storedMetadata != null && storedMetadata.GetStringValue() == objIndexEntry.Metadata)
                                        {
                                            // OK
                                        }
                                        else
                                        {
                                            // log mismatch for diagnostics
                                            _log.WarnFormat("Metadata field in index not equal to calculated value for object ID {0}", objIndexEntry.Objectid);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(objIndexEntry.Content))
                                    {
                                        var storedContent = doc.GetField("content") as Field;
                                        if (storedContent != null && storedContent.GetStringValue() == objIndexEntry.Content)
                                        {
                                            // OK
                                        }
                                        else
                                        {
                                            // log mismatch for diagnostics
                                            _log.WarnFormat("Content field in index not equal to calculated value for object ID {0}", objIndexEntry.Objectid);
                                        }
                                    }
                                    if(results.TotalHits > 1)
                                    {
                                        _log.WarnFormat("More than 1 index entry for object ID {0}", objIndexEntry.Objectid.ToString());
                                    }
                                }
                            }
                            finally
                            {
                                // dispose the local searcher if it implemented IDisposable
                                if (searcher is IDisposable d) d.Dispose();
                            }
                            // the check only logs mismatches, so the entry is always sent to the remover queue
                            IndexDataCollectorBackgroundTask.IndexFlagRemoverWorkerQueue.Enqueue(objIndexEntry.Objectid);

                            continue;
                        }

                        // all other cases - always presume an object with this ID is documented in the index once. We delete this old one
                        // and reindex the new one with all informations. Likewise, if the entry has to be deleted, all should be perfectly fine
                        // even if an unindexed object ID is given.
                        try
                        {
                            //delete the outdated document
                            _indexWriter.DeleteDocuments(NumericRangeQuery.NewInt32Range("object", objIndexEntry.Objectid, objIndexEntry.Objectid, true, true));
                        }
                        catch (OutOfMemoryException omem)
                        {
                            _log.Debug(omem.ToString());
                            // dispose and re-initiate indexwriter
                            _indexWriter.Dispose();
                            ReInitializeIndexWriter();
                        }
                        catch (Exception x)
                        {
                            _log.Debug(x.ToString());
                        }

                        //delete index entry: no need to re-add the document after deleting here
                        if (objIndexEntry.Taskpending.ToUpper() == "DEL")
                        {
                            // don't do anything here, just add the index ID to the queue to delete the flag from database
                            IndexDataCollectorBackgroundTask.IndexFlagRemoverWorkerQueue.Enqueue(objIndexEntry.Objectid);
                        }
                        else
                        {
                            //create intexdoc for new or updated docs
                            doc_new = new Document();

                            // Special case, since we do not include the default "Scanbasestoragearea" fields, we can't find the object based on its filename.
                            var content_path = objIndexEntry.Fields.FirstOrDefault(p => p.FieldId == -203);
                            // path_given is null when no field with id -203 is present, because
                            // FirstOrDefault then yields null.
                            // path_given itself is not read later on.
                            var path_given = content_path?.FieldValueString;

                            field_objectid.SetInt32Value(objIndexEntry.Objectid);
                            doc_new.Add(field_objectid);

                            field_objecttype.SetInt32Value(objIndexEntry.Objecttype);
                            doc_new.Add(field_objecttype);

                            field_parentid.SetInt32Value(objIndexEntry.Parentobject);
                            doc_new.Add(field_parentid);

                            // index each single digits with its single value as index
                            var matches = Regex.Matches(objIndexEntry.Abspath, @"\d+").Cast<Match>()
                            .Select(m => int.Parse(m.Value));
                                              
                            foreach (var idx in matches)
                            {
                                doc_new.Add(new Int32Field("abspath", idx, Field.Store.NO));
                            }


                            field_systemref.SetInt32Value(objIndexEntry.Systemreference);
                            doc_new.Add(field_systemref);

                            field_metadata.SetStringValue(objIndexEntry.Metadata);
                            doc_new.Add(field_metadata);

                            // filecontent
                            if (!string.IsNullOrEmpty(objIndexEntry.Content))
                            {
                                field_content.SetStringValue(objIndexEntry.Content);
                                doc_new.Add(field_content);
                            }

                            if (!string.IsNullOrEmpty(objIndexEntry.Notes))
                            {
                                field_notes.SetStringValue(objIndexEntry.Notes);
                                doc_new.Add(field_notes);
                            }

                            if (!string.IsNullOrEmpty(objIndexEntry.Acl))
                            {
                                field_acl.SetStringValue(objIndexEntry.Acl);
                                doc_new.Add(field_acl);
                            }


                            // fields
                            // Type N: Integer ->Int32
                            // Type D: Timedate ->Int64 (milliseconds)
                            // Type C: Money ->Double
                            // Type B: BooleanField ->Int32
                            // Type T: Text ->Text
                            // Type S: String ->Text with sort field
                            // other types ->Text
                            foreach (var prop in objIndexEntry.Fields)
                            {
                                var match_fieldid = $"FLD{prop.FieldId}";
                                if (prop.FieldType == "S")
                                {
                                    // single value for ID and label field

                                    var match_fieldvalue = !prop.FieldValueString.IsNullOrEmpty() ? prop.FieldValueString.ToLower() : string.Empty;
                                    // The value is lower-cased before indexing and sorting, so
                                    // sorting ignores case. The same name carries both the text
                                    // terms and a SortedDocValuesField, which allows only one
                                    // value per document, so a second "S" property with the same
                                    // FieldId makes AddDocument throw.
                                    doc_new.Add(new TextField(match_fieldid, match_fieldvalue, Field.Store.YES));

                                    // For a string field, we always need to add a sort field
                                    doc_new.Add(new SortedDocValuesField(match_fieldid, new BytesRef(match_fieldvalue) ));
                                }
                                else
                                {
                                    var f = GetSpecificIndexFieldFromObjectProperty(prop);

                                    switch (prop.FieldType)
                                    {
                                        case "N":
                                            // With a null value the field keeps the 0 it was
                                            // created with, so a missing number is indexed as 0
                                            // and matches searches for 0.
                                            if (prop.FieldValueNumeric != null) f.SetInt32Value(prop.FieldValueNumeric.Value);
                                            break;
                                        case "C":
                                            if (prop.FieldValueCurrency != null) f.SetDoubleValue((double)prop.FieldValueCurrency.Value);
                                            break;
                                        case "D":
                                            // Stored as milliseconds since 0001-01-01; for example
                                            // 2 ms is 20000 ticks divided by 10000. A missing date
                                            // is stored as DateTime.MinValue, which is 0, instead
                                            // of being left out.
                                            f.SetInt64Value((prop.FieldValueDateTime ?? DateTime.MinValue).Ticks / TimeSpan.TicksPerMillisecond);
                                            break;
                                        case "B":
                                            // A null bool is indexed as 0, the same as false.
                                            f.SetInt32Value((prop.FieldValueBool.HasValue && prop.FieldValueBool.Value) ? 1 : 0);
                                            break;
                                        case "T":
                                            // Text field? Could contain special characters or numbers -> just use string here
                                            f.SetStringValue(prop.FieldValueString.IsNullOrEmpty() ? string.Empty : prop.FieldValueString.ToLower());
                                            break;
                                        default:
                                            f.SetStringValue(prop.FieldValueString.IsNullOrEmpty() ? string.Empty : prop.FieldValueString.ToLower());
                                            break;
                                    }
                                    doc_new.Add(f);
                                }
                            }

                            //add new indexdoc
                            _indexWriter.AddDocument(doc_new);
                            IndexDataCollectorBackgroundTask.IndexFlagRemoverWorkerQueue.Enqueue(objIndexEntry.Objectid);

                        }

                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error in IndexWriterBackgroundTask while processing item", ex);
                }
            }
        }

        public void Cleanup()
        {
            StopSignal = true;
            // CompleteAdding makes later Add calls throw, and TryTake returns false at once on an
            // empty queue, so the loop finishes as soon as it sees StopSignal.
            IndexWriterWorkerQueue.CompleteAdding();
            CloseIndexWriter();
            IndexReaderInstance?.Dispose();
        }

        public DateTime LastRuntime { get => _lastRuntime; }
        #endregion

        #region directory-related functions

        /// <summary>
        /// Try to determine if the directory exists and can be used - this has to be done since Windows
        /// is unable to create an 260-chars-length directory tree in Windows explorer, but still allows the automatic directory creation.
        /// If the Maindirectory as configured is usable and contains a directory "mainindex",
        /// assume it's the correct path and returned the combined path. 
        /// Throws if the path can't be used.
        /// </summary>
        /// <returns></returns>
        static SimpleFSDirectory GetIndexSimpleFsDirectory()
        {
            // CAUTION: If the used directory differs between writer, searcher or masstester,
            // index will not be found!

            SimpleFSDirectory candidate_sdir = new SimpleFSDirectory(GetIndexDirectory());

            if (candidate_sdir.Directory.Exists)
            {
                // IndexDirectory (WITH mainindex extension) and Maindirectory exists

                //First, remove lock file. Else there is no chance to write to the index after a crash
                if (candidate_sdir.FileExists("write.lock"))
                {
                    // A write.lock left behind by a crash would stop any new IndexWriter from
                    // opening. Deleting it is only sound while no other writer uses this folder.
                    candidate_sdir.DeleteFile("write.lock");
                }

                //Check if the mainindex folder is empty. If so, regenerate index structure.

                var IndexDirContent = candidate_sdir.Directory.GetFiles();

                // If no files are within index directory, assume first start and create index structure
                // Else try to catch any Lucene index exception and stop writer process. Error
                // Description "Index directory does not contain an index" will be inserted in log file.
                if (IndexDirContent.Length == 0)
                {
                    candidate_sdir = CreateIndexStructures(candidate_sdir.Directory);
                }
                else
                {
                    try
                    {
                        // This only checks that a readable commit exists; on failure the exception
                        // goes up to Initialize, and the worker tries again after 60 seconds.
                        IndexReader test_reader_open_index = DirectoryReader.Open(candidate_sdir);
                        // dispose reader to release file handles on Windows
                        test_reader_open_index.Dispose();
                    }
                    catch
                    {
                        _log.ErrorFormat("Index directory {0} does not contain a valid index.", candidate_sdir.Directory.FullName);
                        throw;
                    }
                }
            }
            else
            {
                //Check Index-Folder-Version

                //If Index structure is not up to date, delete old index structure
                if (!GetIndexVersion())
                {
                    _log.DebugFormat("New mainindex-folder not found. Trying to delete old Lucene v3.03 index files.");
                    // Removing "mainindex" gives the parent repository folder; only loose files
                    // directly in it are deleted, and subfolders are left alone.
                    DirectoryInfo DiIndexDir = new DirectoryInfo(candidate_sdir.Directory.FullName.Replace("mainindex", ""));

                    //Try to delete all files within the index directory
                    try
                    {
                        FileInfo[] IndexDirContent = DiIndexDir.GetFiles();

                        foreach (var FileItem in IndexDirContent)
                        {
                            if (FileItem.IsReadOnly)
                            {
                                FileItem.IsReadOnly = false;
                            }
                            FileItem.Delete();
                        }

                        _log.DebugFormat("Old index files deleted.");
                    }
                    catch (Exception Ex)
                    {
                        _log.DebugFormat(string.Format("Error at deleting old index files. Exception: {0}", Ex));
                    }

                    //Set new index version after old index files have been deleted
                    SetIndexVersion();
                }

                //Seems to be the first start, create directory structure
                _log.InfoFormat("Creating index folder in {0}", candidate_sdir.Directory.FullName);

                try
                {
                    candidate_sdir.Directory.Create();

                    //Create other index structures, i. e. empty lucene main index..
                    candidate_sdir = CreateIndexStructures(candidate_sdir.Directory);
                }
                catch(Exception ex)
                {
                    // some error creating an empty index directory
                    _log.ErrorFormat("Error creating index folder in {0}. Details: {1}", candidate_sdir.Directory.FullName, ex.ToString());
                }

            }

            if (candidate_sdir is null || !candidate_sdir.Directory.Exists)
            {
                //Last sanity check
                throw new Exception("Index directory not found or not existent");
            }

            return candidate_sdir;
        }

        internal static bool GetIndexVersion()
        {
            var uow = new UnitOfWork();
            bool indexUpToDate = false;

            UnitOfWorkHelpers.Run(uow, session =>
                                           {
                                               var criteria = session.CreateCriteria<cyravik.Data.Dal.Configuration>()
                                                   .Add(Restrictions.InsensitiveLike("Application", "Server"))
                                                   .Add(Restrictions.InsensitiveLike("Section", "FullText"))
                                                   .Add(Restrictions.InsensitiveLike("Key", "IndexVersion"));

                                               IList<cyravik.Data.Dal.Configuration> ListOfIndexVersionConfig = criteria.List<cyravik.Data.Dal.Configuration>();

                                               // The value must equal the LuceneVersion enum name
                                               // exactly, case included, while the key columns are
                                               // matched without regard to case.
                                               if (ListOfIndexVersionConfig.Count == 1 && ListOfIndexVersionConfig[0].Value.Equals(LuceneVersion.ToString() ?? ""))
                                               {
                                                   _log.Info("Found Index version " + ListOfIndexVersionConfig[0].Value + " in configuration table");
                                                   indexUpToDate = true;
                                               }
                                               else
                                               {
                                                    _log.Warn("Index version is not specified in configuration table. Index has to be recreated.");
                                               }
                                           }
                                           , System.Data.IsolationLevel.ReadUncommitted);

            return indexUpToDate;
        }

        internal static void SetIndexVersion()
        {
            var uow = new UnitOfWork();

            try
            {
                UnitOfWorkHelpers.Run(uow, session =>
                    {
                        string sqlStmt = null;
                        if (StaticObjects.GlobalDatabaseManager.DatabaseInformation.Engine == Contract.Common.DatabaseEngine.MSSQL)
                        {
                            sqlStmt = "INSERT INTO dwadmin.configuration (application, section, [key], value, description) VALUES ('Server', 'FullText', 'IndexVersion', :version, 'Version of the installed Lucene Index, starting with 4.8')";
                        }
                        else if (StaticObjects.GlobalDatabaseManager.DatabaseInformation.Engine == Contract.Common.DatabaseEngine.PostgreSQL_Native)
                        {
                            sqlStmt = "INSERT INTO dwadmin.configuration (application, section, \"key\", value, description) VALUES ('Server', 'FullText', 'IndexVersion', :version, 'Version of the installed Lucene Index, starting with 4.8')";
                        }
                        IQuery query = session.CreateSQLQuery(sqlStmt);
                        query.SetParameter("version", LuceneVersion.ToString());
                        query.ExecuteUpdate();
                    }
                    , System.Data.IsolationLevel.ReadUncommitted);

                _log.DebugFormat("Inserted IndexVersion entry in configuration: " + LuceneVersion.ToString());
            }
            catch (Exception e)
            {
                _log.WarnFormat(string.Format("Error inserting IndexVersion in configuration: {0} \n Exception:{1} ", LuceneVersion.ToString(), e));
            }
        }

        internal static DirectoryInfo GetIndexDirectory()
        {
            DirectoryInfo indexDirConf = null;
            var uow = new UnitOfWork();

            UnitOfWorkHelpers.Run(uow, session =>
            {
                var criteria = session.CreateCriteria<cyravik.Data.Dal.Configuration>()
                    .Add(Restrictions.InsensitiveLike("Application", "Server"))
                    .Add(Restrictions.InsensitiveLike("Section", "FullText"))
                    .Add(Restrictions.InsensitiveLike("Key", "IndexRepository"));

                IList<cyravik.Data.Dal.Configuration> tempIndexDir = criteria.List<cyravik.Data.Dal.Configuration>();

                // Zero matching rows or more than one both fall back to the default folder. The
                // default is returned without "mainindex" appended, unlike a configured path.
                if (tempIndexDir == null || tempIndexDir.Count == 0 || tempIndexDir.Count > 1)
                {
                    _log.Warn("Customized index directory is not configured (record is missing). Trying to use standard directory...");
                    indexDirConf = DefaultIndexFolder;
                }
                else if (tempIndexDir.Count == 1)
                {
                    if (string.IsNullOrEmpty(tempIndexDir[0].Value))
                    {
                        _log.Warn("Customized index directory is not configured (value is empty). Trying to use standard directory...");
                        indexDirConf = DefaultIndexFolder;

                    }
                    else
                    {
                        indexDirConf = new DirectoryInfo(Path.Combine(tempIndexDir[0].Value, "mainindex"));
                    }
                }
            }
            , System.Data.IsolationLevel.ReadUncommitted);
            return indexDirConf;
        }

        /// <summary>
        /// Create an empty lucene index in the given directory
        /// </summary>
        /// <returns></returns>

        private static SimpleFSDirectory CreateIndexStructures(DirectoryInfo diIndexCustom)
        {
            SimpleFSDirectory sdCandidate = new SimpleFSDirectory(diIndexCustom);

            // Clone config so each IndexWriter can get independent analysis factories.
            var iwc = (IndexWriterConfig)WriterConfig.Clone();

            // Opening and closing a writer in CREATE_OR_APPEND mode writes an empty commit, which
            // lets DirectoryReader.Open in Initialize succeed on a new folder.
            using (var indexwriter = new IndexWriter(sdCandidate, iwc)) { indexwriter.Dispose(); }

            _log.InfoFormat("Created a new index directory in {0}", diIndexCustom.FullName);

            return sdCandidate;
        }

        #endregion

        #region private/internal functions
        
        /// <summary>
        /// Return new DirectoryInfo that represents the default index folder
        /// below the local application data folder
        /// </summary>
        /// <returns></returns>
        private static DirectoryInfo DefaultIndexFolder
        {
            get
            {
                // determine a default location that is guaranteed to be writeable: LocalApplicationData

                DirectoryInfo diIndex = new DirectoryInfo(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cyravik"), "dvindex"));

                return diIndex;
            }
        }

        internal void CloseIndexWriter()
        {
            if (_indexWriter != null)
            {
                try
                {
                    _indexWriter.Commit();
                }
                catch (ObjectDisposedException)
                {
                    // nothing we can do here
                }
                catch (Exception ex)
                {
                    _log.Error("Error during index commit: ", ex);
                }

                // also update the static reader instance
                try
                {
                    // OpenIfChanged returns null when nothing changed, and then the old reader
                    // stays. When a new reader comes back the old one is disposed, as in
                    // TryRunMaintenance.
                    var reopenedReader = DirectoryReader.OpenIfChanged(IndexReaderInstance);
                    if (reopenedReader is not null)
                    {
                        IndexReaderInstance.Dispose();
                        IndexReaderInstance = reopenedReader;
                        IndexSearcherInstance = new IndexSearcher(reopenedReader);
                        IndexReaderTimestamp = DateTime.Now;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Error during IndexReader update", ex);
                }

                // Dispose runs after the commit even if the commit failed, and the field is set to
                // null so the next entry builds a new writer.
                _indexWriter.Dispose();
                _indexWriter = null;

                _log.DebugFormat("IndexWriter: Wrote {0} objects to index in {1} ms", _batchCount, _swIndexWriter.ElapsedMilliseconds);
            }
        }

        private void ReInitializeIndexWriter()
        {
            // Without a usable directory the writer stays null; the caller then skips the entry
            // and the worker thread keeps running.
            if (_indexDirectory == null || !_indexDirectory.Directory.Exists) return;

            // if anything'd happened while running, no problem. signal old one to close its writer and start again
            CloseIndexWriter();

            // create new instance, but do not refresh static data for reader/searcher - the instance has to be
            // closed via CloseIndexWriter() to make sure searching instances will be updated
            var iwc = (IndexWriterConfig)WriterConfig.Clone();

            // Creating the writer acquires write.lock, so nothing else may open a writer on this
            // folder until CloseIndexWriter releases it.
            _indexWriter = new IndexWriter(_indexDirectory, iwc);

            _batchCount = 0;
            _swIndexWriter.Reset();
            _swIndexWriter.Start();
        }

        private Field GetSpecificIndexFieldFromObjectProperty(dvObjectProperty prop)
        {
            // This method helps to retrieve a dynamic indexed value of the right type for a field based on its data type as coming from the database.

            string match_fieldid = $"FLD{prop.FieldId}";
            switch (prop.FieldType)
            {
                case "N":
                    return new Int32Field(match_fieldid, 0, Field.Store.NO);
                case "C":
                    return new DoubleField(match_fieldid, 0, Field.Store.NO);
                case "D":
                    // We look up the DateTime as milliseconds (8 byte) - it's only precise to TimeSpan.TicksPerMillisecond..
                    return new Int64Field(match_fieldid, 0, Field.Store.NO);
                case "B":
                    return new Int32Field(match_fieldid, 0, Field.Store.NO);
                case "T":
                    return new TextField(match_fieldid, string.Empty, Field.Store.YES);
                default:
                    // For the default case the value set here is overwritten by the caller's
                    // switch, which lower-cases it.
                    return new TextField(match_fieldid, prop.FieldValueString ?? string.Empty, Field.Store.YES);
            }
        }

        /// <summary>
        /// Merge away deleted documents at night (between 1 and 5 o'clock, at most every 4 hours) while the queue is idle
        /// </summary>
        private void TryRunMaintenance()
        {
            try
            {
                var now = DateTime.Now;
                // The window covers the hours 1 to 4, and the 4-hour spacing allows at most one
                // run per night. _lastMaintenanceRun starts at MinValue, so the first idle minute
                // inside the window runs it.
                if (now.Hour >= 1 && now.Hour < 5)
                {
                    if ((now - _lastMaintenanceRun).TotalHours >= 4)
                    {
                        if (IndexWriterWorkerQueue.Count == 0)
                        {
                            _log.Debug("Maintenance window detected and queue is idle. Starting ForceMergeDeletes.");
                            // Committing first makes the pending deletes visible to
                            // ForceMergeDeletes. When the writer is null, as it is after a flush,
                            // no merge happens, yet the run is still recorded as done.
                            _indexWriter?.Commit();
                            if (_indexWriter != null)
                            {
                                var swMerge = Stopwatch.StartNew();
                                _indexWriter.ForceMergeDeletes();
                                _log.DebugFormat("ForceMergeDeletes completed in {0} ms", swMerge.ElapsedMilliseconds);
                            }
                            else
                            {
                                _log.Debug("IndexWriter is null. Skipping maintenance merge.");
                            }

                            // refresh the static reader instance
                            try
                            {
                                var reopenedReader = DirectoryReader.OpenIfChanged(IndexReaderInstance);
                                if (reopenedReader is not null)
                                {
                                    // The old reader is disposed while IndexSearcherInstance may
                                    // still be in use by searches running at that moment.
                                    IndexReaderInstance.Dispose();
                                    IndexReaderInstance = reopenedReader;
                                    IndexSearcherInstance = new IndexSearcher(reopenedReader);
                                    IndexReaderTimestamp = DateTime.Now;
                                    _log.Debug("IndexReader refreshed after maintenance merge.");
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.Error("Error refreshing IndexReader after maintenance merge", ex);
                            }

                            _lastMaintenanceRun = now;
                        }
                        else
                        {
                            _log.Debug("Maintenance window active but queue is not empty; skipping maintenance merge.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error during maintenance merge routine", ex);
            }
        }
        #endregion

    }
}
