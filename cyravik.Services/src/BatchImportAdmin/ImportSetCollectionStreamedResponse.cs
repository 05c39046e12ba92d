/*
 * Builds a ZIP download of batch-import files and writes it to a response stream. The constructor
 * fixes the content type and a timestamped file name from the requested set type. WriteTo loads
 * the requested imports and, for each one, loads its sessions when needed and describes each file
 * to include as a BatchimportZip. It then copies every entry of each existing source archive into
 * the output under an owner/name/kind/id folder, optionally with log files. Entries are filled in
 * only while Save runs, so the source archives stay open until Save ends, and GetLog fetches log
 * records at that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using cyravik.Data.Dal;
using cyravik.Contract.Operations.ImportAdmin;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Services.Common;
using NHibernate;
using ServiceStack;
using ServiceStack.Web;
using cyravik.Services.Helper;
using cyravik.Contract.Common;

namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// Implements ServiceStack's IStreamWriter, so WriteTo receives the response stream; every
    /// database read goes through the unit of work passed to the constructor.
    /// </summary>
    internal class ImportSetCollectionStreamedResponse : IStreamWriter, IHasOptions
    {
        private Usersessions _activeUserSession;
        private readonly ImportAdmin_GetImportSet _request;
        private readonly IUnitOfWork _uow;

        public ImportSetCollectionStreamedResponse(Usersessions activeUserSession, ImportAdmin_GetImportSet request, IUnitOfWork uow)
        {
            _activeUserSession = activeUserSession;
            _request = request;
            _uow = uow;

            ContentType = clsHelper.GetContentTypeForFileExtension("ZIP");
            // If the set type matches none of the four cases, setType stays empty and the file
            // name starts with an underscore.
            var setType = string.Empty;
            switch (request.BatchimportSetType)
            {
                case dvBatchimportSetDownloadType.Original:
                    setType = "SourceFiles";
                    break;

                case dvBatchimportSetDownloadType.AllErrors:
                    setType = "AllErrorFiles";
                    break;

                case dvBatchimportSetDownloadType.AutoprofilerErrors:
                    setType = "AutoProfilerErrorFiles";
                    break;

                case dvBatchimportSetDownloadType.ImportErrors:
                    setType = "ImportErrorFiles";
                    break;
            }

            // Uses local time to the second, so two downloads of the same set within one second
            // get the same name.
            FileName = $"{setType}_{DateTime.Now.ToString("yyyyMMddHHmmss")}.zip";
        }

        public void WriteTo(Stream responseStream)
        {
            IList<Batchimports> bis = null;

            // Imports are read under ReadUncommitted isolation, as are the session lookups below.
            UnitOfWorkHelpers.Run(_uow,
                                  _session =>
                                  {
                                      var bAdmin = new BusinessBatchImportAdministration(_session, _activeUserSession);
                                      bis = bAdmin.GetImports(_request.Batchimportids);
                                  }, System.Data.IsolationLevel.ReadUncommitted);

            // Collects every source ZipFile opened below so that all of them can be disposed after
            // Save.
            var sourceArchives = new List<ZipFile>();
            using (var zip = new ZipFile())
            {
                foreach (var bi in bis)
                {
                    var bizList = new List<BatchimportZip>();

                    IList<Batchimportsessions> biSessionList = null;
                    Batchimportsessions sessionImport = null;
                    Batchimportsessions sessionAutoProfiler = null;

                    // Sessions
                    if (_request.BatchimportSetType != dvBatchimportSetDownloadType.Original || _request.IncludeLog)
                    {
                        // Sessions are needed for the error sets and, for a source download, only
                        // for its logs. For an Original set without IncludeLog, biSessionList and
                        // both session variables stay null, so every session id below becomes 0.
                        UnitOfWorkHelpers.Run(_uow,
                                               _session =>
                                               {
                                                   var query = _session.CreateQuery("FROM Batchimportsessions bSessions WHERE bSessions.Batchimport.Batchimportid = :batchImportId")
                                                       .SetInt32("batchImportId", bi.Batchimportid);
                                                   biSessionList = query.List<Batchimportsessions>();
                                               }, System.Data.IsolationLevel.ReadUncommitted);

                        // Operationmode is matched without regard to case; if several sessions
                        // match, only the first is used.
                        sessionImport = biSessionList.FirstOrDefault(s => s.Operationmode.EqualsIgnoreCase("IMPORT"));
                        sessionAutoProfiler = biSessionList.FirstOrDefault(s => s.Operationmode.EqualsIgnoreCase("AUTOPROFILER"));
                    }

                    // Source Files
                    if (_request.BatchimportSetType == dvBatchimportSetDownloadType.Original)
                    {
                        // With Ownername "o", Name "n" and id 42, the source archive's entries
                        // land under "o/n/SOURCE/42/".
                        bizList.Add(new BatchimportZip
                        {
                            Filename = Path.Combine(bi.Server, bi.Path, bi.Filename),
                            ZipEntryPath = string.Format("{0}/{1}/{2}/{3}/", bi.Ownername, bi.Name, "SOURCE", bi.Batchimportid.ToString()),
                            Import = bi,
                            ImportSessionId = sessionImport != null && _request.IncludeLog ? sessionImport.Batchimportsessionid : 0,
                            AutoProfilerSessionId = sessionAutoProfiler != null && _request.IncludeLog ? sessionAutoProfiler.Batchimportsessionid : 0
                        });
                    }

                    // Import Errors
                    if (_request.BatchimportSetType == dvBatchimportSetDownloadType.ImportErrors || _request.BatchimportSetType == dvBatchimportSetDownloadType.AllErrors)
                    {
                        // Errorset is a file name relative to the import's Server and Path; no
                        // entry is added when there is no IMPORT session or it has no error set.
                        if (biSessionList != null)
                        {
                            var session = biSessionList.FirstOrDefault(s => s.Operationmode.EqualsIgnoreCase("IMPORT"));
                            if (session != null && !string.IsNullOrEmpty(session.Errorset))
                            {
                                bizList.Add(new BatchimportZip
                                {
                                    Filename = Path.Combine(bi.Server, bi.Path, session.Errorset),
                                    ZipEntryPath = string.Format("{0}/{1}/{2}/{3}/", bi.Ownername, bi.Name, "IMPORT", bi.Batchimportid.ToString()),
                                    Import = bi,
                                    ImportSessionId = sessionImport != null && _request.IncludeLog ? sessionImport.Batchimportsessionid : 0,
                                    AutoProfilerSessionId = sessionAutoProfiler != null && _request.IncludeLog ? sessionAutoProfiler.Batchimportsessionid : 0
                            });
                            }
                        }
                    }

                    // AutoProfiler Errors
                    if (_request.BatchimportSetType == dvBatchimportSetDownloadType.AutoprofilerErrors || _request.BatchimportSetType == dvBatchimportSetDownloadType.AllErrors)
                    {
                        // For AllErrors both this block and the IMPORT block can add an entry, so
                        // one import can yield two folders, each with its own copy of the logs.
                        if (biSessionList != null)
                        {
                            var session = biSessionList.FirstOrDefault(s => s.Operationmode.EqualsIgnoreCase("AUTOPROFILER"));
                            if (session != null && !string.IsNullOrEmpty(session.Errorset))
                            {
                                bizList.Add(new BatchimportZip
                                {
                                    Filename = Path.Combine(bi.Server, bi.Path, session.Errorset),
                                    ZipEntryPath = string.Format("{0}/{1}/{2}/{3}/", bi.Ownername, bi.Name, "AUTOPROFILER", bi.Batchimportid.ToString()),
                                    Import = bi,
                                    ImportSessionId = sessionImport != null && _request.IncludeLog ? sessionImport.Batchimportsessionid : 0,
                                    AutoProfilerSessionId = sessionAutoProfiler != null && _request.IncludeLog ? sessionAutoProfiler.Batchimportsessionid : 0
                                });
                            }
                        }
                    }

                    // A descriptor whose file is missing is skipped without error, and so are its
                    // log entries, since these are added only inside this check.
                    foreach (var biz in bizList)
                    {
                        if (!string.IsNullOrEmpty(biz.Filename) && File.Exists(biz.Filename))
                        {
                            // The source archive stays open until Save has run, since its
                            // entries are read only then.
                            var zf = ZipFile.Read(biz.Filename);
                            sourceArchives.Add(zf);
                            {
                                foreach (var ze in zf.Entries)
                                {
                                    // The opener delegate runs during Save and returns a reader
                                    // for the source entry; the closer delegate closes that reader
                                    // afterwards.
                                    zip.AddEntry(biz.ZipEntryPath + ze.FileName,
                                        (name) =>
                                        {
                                            // The foreach variable is new on each pass, so each
                                            // delegate reads its own entry and not the last one.
                                            return ze.OpenReader();
                                        },
                                    (name, stream) => stream.Close());
                                }
                            }

                            // The log is written by a delegate during Save, so its records are
                            // fetched only as the archive is produced.
                            if (_request.IncludeLog && biz.ImportSessionId > 0)
                            {
                                zip.AddEntry(biz.ZipEntryPath + "log/import.log",
                                    (name, stream) =>
                                    {
                                        GetLog(biz.Import, biz.ImportSessionId, ref stream);
                                    });
                            }

                            if (_request.IncludeLog && biz.AutoProfilerSessionId > 0)
                            {
                                zip.AddEntry(biz.ZipEntryPath + "log/autoprofiler.log",
                                    (name, stream) =>
                                    {
                                        GetLog(biz.Import, biz.AutoProfilerSessionId, ref stream);
                                    });
                            }
                        }
                    }
                }

                try
                {
                    // Save pulls every lazy entry now, reading the open source archives and
                    // running GetLog for each log entry.
                    zip.Save(responseStream);
                }
                finally
                {
                    // Runs even when Save throws, so no source archive is left open.
                    foreach (var sourceArchive in sourceArchives)
                        sourceArchive.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes one text line per log record of the given session into the ZIP entry stream, then
        /// closes that stream.
        /// </summary>
        private void GetLog(Batchimports batchImport, int batchImportSessionId, ref Stream stream)
        {
            // StreamWriter encodes as UTF-8 by default.
            var sw = new StreamWriter(stream);

            var count = 0;
            var recs = ExtlogdbHelper.GetBatchImportLogRecords(batchImport, batchImportSessionId, null, int.MaxValue, 0, out count);
            // A null result produces an empty log file.
            if (recs != null)
            {
                foreach (dtoBatchimportlog rec in recs)
                {
                    // Fields are separated by pipes; the level is padded to five characters, so
                    // "INFO" becomes "INFO " and columns line up, and the time includes
                    // milliseconds.
                    sw.Write($"{rec.Eventdate.ToString("HH:mm:ss:fff")}|{rec.Level.PadRight(5)}|{rec.Action}|{rec.Objectid}|{rec.Message}");
                    if (!string.IsNullOrEmpty(rec.Exception))
                        sw.Write($" {rec.Exception}");
                    if (!string.IsNullOrEmpty(rec.Originalfilename))
                        sw.Write($" / Original filename: {rec.Originalfilename}");
                    sw.WriteLine();
                }
            }

            // Closing the writer flushes its buffer and also closes the entry stream.
            sw.Close();
        }

        /// <summary>
        /// Both values are set in the constructor and not changed afterwards.
        /// </summary>
        public string ContentType { get; internal set; }
        public string FileName { get; internal set; }

        public IDictionary<string, string> Options { get; set; }
    }

    /// <summary>
    /// Describes one source archive to be unpacked into the output: where to read it, the folder
    /// prefix for its entries, and the session ids whose logs go with it, where 0 means no log.
    /// </summary>
    internal class BatchimportZip
    {
        internal string Filename { get; set; }

        internal string ZipEntryPath { get; set; }

        internal Batchimports Import { get; set; }

        internal int ImportSessionId { get; set; }

        internal int AutoProfilerSessionId { get; set; }
    }
}
