/*
 * Runs the server-side stages of a batch import for one Batchimports record: unzipping the
 * uploaded archive, importing each *.dvImport control file, mailing collected errors, loading
 * AutoProfiler log data, and marking the import finished. Every database step runs in its own
 * short unit of work through UnitOfWorkHelpers.Run at ReadUncommitted isolation, so entities are
 * reloaded by id before later changes. Most stages create a Batchimportsessions row for their run,
 * write start and end log entries, and OR bit flags into Batchimports.Status. The import folder
 * Server/Path/backup is shared state: ProcessDvImportFile moves failed control files there and
 * CreateZipForBackupFiles packs it into the zip name that SendErrorMail attaches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using System.Xml;
using cyravik.Services.Helper;
using System.Data.Common;
using NHibernate.Linq;
using static cyravik.Services.BatchImportAPI.BatchImportWorker;
using cyravik.Services.BatchImportAdmin;
using cyravik.Contract.Dto;
using cyravik.Services.UserManagement;
using ProtoBuf;

namespace cyravik.Services.BatchImportAPI
{
    /// <summary>
    /// Each public stage takes a batch import id, works on files under Server/Path of that record,
    /// and records its progress on Batchimports.Status and in Batchimportsessions rows.
    /// </summary>
    public class BatchImportStarter
    {
        /// <summary>
        /// Every session row this class creates stores this user as Startedbyuser and copies its
        /// Username into Startedbyusername.
        /// </summary>
        private Batchimportusers _activeImportUser = null;
        /// <summary>
        /// Diagnostic output goes to this named log4net logger, separate from the import log rows
        /// written to the database.
        /// </summary>
        protected ILog _log = LogManager.GetLogger("cyravik.Server.ImportAPI");        

        /// <summary>
        /// The constructor does not set UnitOfWork, so the caller assigns it before any stage
        /// method runs.
        /// </summary>
        public BatchImportStarter(Batchimportusers activeImportUser)
        {
            _activeImportUser = activeImportUser;
        }

        /// <summary>
        /// Every stage method hands this to UnitOfWorkHelpers.Run, so it is expected to be assigned
        /// before any of them runs.
        /// </summary>
        public IUnitOfWork UnitOfWork { get; set; }

        /// <summary>
        /// Returns true only when ZipHelper extracts the archive without throwing; the outcome is
        /// also written to an UNZIP session row and its log entries.
        /// </summary>
        internal bool UnzipImportset(int batchImportId)
        {
            bool success;
            Batchimports batchImport = null;
            Batchimportsessions batchImportSession = null;

            // create session object and log entry for MANIFEST
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // get batch Import and set status:UNZIP in progress
                batchImport = _session.Get<Batchimports>(batchImportId);
                // Status is overwritten here rather than OR-ed, so any flags set earlier are
                // dropped; FinishImportset later clears this 0x8 bit through its 0x49 mask.
                batchImport.Status = 8; // Unzip in Progress
                _session.Update(batchImport);

                // create session entry
                batchImportSession = new Batchimportsessions
                {
                    Batchimport = batchImport,
                    Datestarted = DateTime.Now,
                    Operationmode = "UNZIP",
                    Percentfinished = 0,
                    Startedbyuser = _activeImportUser,
                    Startedbyusername = _activeImportUser.Username
                };
                // Save gives the new session its id, which the second unit of work uses to reload
                // the row after extraction.
                _session.Save(batchImportSession);

                // create log entry for start
                BatchImportEventLogger be = new BatchImportEventLogger(_session, batchImportSession, ImportOperationMode.BatchImport);
                // The start entry is written in the same transaction as the status change and the
                // session row.
                be.Info("UNZIP", string.Format("Start UNZIP of file {0}", batchImportSession.Batchimport.Filename), 0, batchImportSession.Batchimport.Filename);

            }, System.Data.IsolationLevel.ReadUncommitted);

            // When either entity was not set by the first unit of work, the method returns false
            // without touching any file.
            if (batchImport == null || batchImportSession == null)
            {
                _log.ErrorFormat("Could not start UNZIP of importset. Batch import ID {0} not found", batchImportId);
                return false;
            }
            else
            {
                // The archive sits directly in the import folder, so the folder is the base for
                // both the archive path and the error text.
                string targetPath = Path.Combine(batchImport.Server, batchImport.Path);
                string sourceFilePath = Path.Combine(targetPath, batchImport.Filename);

                success = false;
                string errorMessage = string.Empty;
                try
                {
                    // The extracted file count is only used for the debug log; success means only
                    // that no exception was thrown.
                    int extractCount = new ZipHelper().ExtractZipFile(sourceFilePath);
                    _log.DebugFormat("UNZIP of file {0} extracted {1} file(s).", batchImportSession.Batchimport.Filename, extractCount);
                    success = true;
                }
                catch (Exception ex)
                {
                    // The exception goes to the log4net logger, and the database session only
                    // records a count of 1 in Errorcount.
                    errorMessage = string.Format("Error extracting dvImport ZIP file {0} to {1} (batch import ID: {2})", sourceFilePath, targetPath, batchImportId);
                    _log.Error(errorMessage, ex);
                    success = false;
                }

                // write result back to db
                UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                {
                    // get current import session
                    batchImportSession = _session.Get<Batchimportsessions>(batchImportSession.Batchimportsessionid);
                    batchImport = batchImportSession.Batchimport;

                    // finish session
                    batchImportSession.Datefinished = DateTime.Now;
                    batchImportSession.Percentfinished = 100;
                    // UNZIP records at most one error, so Errorcount is 0 on success and 1 on
                    // failure.
                    batchImportSession.Errorcount = success ? 0 : 1;

                    _session.Update(batchImportSession);

                    string logMessage = success ? string.Format("Finish UNZIP of file {0}", batchImportSession.Batchimport.Filename) :
                        string.Format("Error during UNZIP of file {0}", batchImportSession.Batchimport.Filename);

                    string logLevel = success ? "INFO" : "ERROR";

                    // create log entry for end
                    BatchImportEventLogger be = new BatchImportEventLogger(_session, batchImportSession, ImportOperationMode.BatchImport);
                    be.Info("UNZIP", logMessage, 0, batchImportSession.Batchimport.Filename);

                }, System.Data.IsolationLevel.ReadUncommitted);
            }

            return success;
        }

        /// <summary> Run import for one import set.
        /// </summary>
        /// <param name="batchImportId">ID of the batch import whose directory contains the *.dvImport files and SYST system files</param>
        internal void RunImport(int batchImportId)
        {
            int errorCount;
            int warnCount;
            string zipErrorSet;
            
            Batchimports batchImport = null;
            Batchimportsessions batchImportSession = null;

            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                batchImport = _session.Get<Batchimports>(batchImportId);
                // Systemreference is loaded here while the session is open, so reading it later
                // outside this unit of work does not need a lazy load.
                NHibernateUtil.Initialize(batchImport.Systemreference);
                batchImportSession = new Batchimportsessions
                {
                    Batchimport = batchImport,
                    Datestarted = DateTime.Now,
                    Errorcount = 0,
                    Warncount = 0,
                    Operationmode = "IMPORT",
                    Percentfinished = 0,
                    Startedbyuser = _activeImportUser,
                    Startedbyusername = _activeImportUser.Username
                };
                _session.Save(batchImportSession);

            }, System.Data.IsolationLevel.ReadUncommitted);

            // Each CreateLogEntry call commits in its own unit of work, so this entry is stored
            // even if later steps fail.
            CreateLogEntry(batchImportSession, "Start IMPORT", "IMPORT");

            if (batchImport == null || batchImportSession == null)
            {
                _log.ErrorFormat("Could not start IMPORT of importset. Batch import ID {0} not found", batchImportId);
                return;
            }
            else
            {
                // Control files that fail are moved here by ProcessDvImportFile, and
                // CreateZipForBackupFiles packs this folder once all files are done.
                DirectoryInfo diBackup = new DirectoryInfo(Path.Combine(batchImport.Server, batchImport.Path, "backup"));
                DirectoryInfo diImportset = new DirectoryInfo(Path.Combine(batchImport.Server, batchImport.Path));

                if(!diImportset.Exists)
                {
                    // The problem is only logged; no return follows, so the method goes on to the
                    // file search.
                    CreateLogEntry(batchImportSession, $"Could not start IMPORT of importset ID {batchImportId}. Target folder {diImportset.FullName} not found", "IMPORT");                    
                }

                errorCount = 0;
                warnCount = 0;

                // search all *.dvImport files in batchImport path and subdirs
                FileInfo[] files = diImportset.GetFiles("*.dvImport", SearchOption.AllDirectories).OrderBy(fi => fi.Name).ToArray();
                // The search is recursive and sorted by file name only, so a.dvImport in a
                // subfolder comes before b.dvImport in the root.
                foreach (FileInfo file in files)
                {
                    // do not process any file in backup directory immediately under the import set (dives, ctl, log)
                    if (file.Directory.Name.ToLower() == "backup")
                    {
                        // Any file whose direct parent folder is named backup (checked
                        // case-insensitively) is skipped at any depth, so control files moved
                        // there after failing are not imported again.
                        continue;
                    }

                    dvImportProcessResult result = null;
                    try
                    {
                        // The counts returned by each file are added to the session totals; a file
                        // that throws adds exactly one error here instead.
                        result = ProcessDvImportFile(batchImportSession, file, diBackup);

                        errorCount = errorCount + result.ErrorCount;
                        warnCount = warnCount + result.WarnCount;
                    }
                    catch (Exception ex)
                    {
                        errorCount += 1;

                        // The full exception text is stored with the log entry, and the loop goes
                        // on to the next file.
                        CreateLogEntry(batchImportSession, $"Exception while processing dvImport file {file.FullName}", "IMPORT", file.FullName, BatchImportLogLevel.ERROR, null, ex.ToString());
                    }
                }

                // The result is null when there is nothing to zip, and then the Errorset column
                // keeps its old value.
                zipErrorSet = CreateZipForBackupFiles(batchImport, batchImportSession);

                // write final information to database
                UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                {
                    // get current import session
                    batchImportSession = _session.Get<Batchimportsessions>(batchImportSession.Batchimportsessionid);
                    batchImport = batchImportSession.Batchimport;

                    // finish session
                    batchImportSession.Datefinished = DateTime.Now;
                    batchImportSession.Percentfinished = 100;
                    batchImportSession.Errorcount = errorCount;
                    batchImportSession.Warncount = warnCount;                    
                    if(!string.IsNullOrEmpty(zipErrorSet))
                    {
                        batchImportSession.Errorset = zipErrorSet;
                    }

                    _session.Update(batchImportSession);

                    // write final log entry
                    BatchImportEventLogger be = new BatchImportEventLogger(_session, batchImportSession, ImportOperationMode.BatchImport);

                    if(errorCount == 0)
                    {                        
                        be.Info("IMPORT", "IMPORT finished successfully", 0, batchImportSession.Batchimport.Filename);
                    }
                    else
                    {
                        // When errors occurred, the closing entry is written at ERROR level and
                        // carries the error count.
                        be.Error("IMPORT", $"IMPORT finished with {errorCount} errors", 0, batchImportSession.Batchimport.Filename, null);
                    }

                    // refresh status of batch import
                    int errorSetCounter = _session.CreateCriteria<Batchimportsessions>()
                        .Add(Restrictions.Eq("Batchimport", batchImport))
                        .Add(Restrictions.Gt("Errorcount", 0))
                        .SetProjection(Projections.Count("Batchimportsessionid"))
                        .UniqueResult<int>();

                    // Example: an earlier UNZIP session with Errorcount 1 and this run with 0
                    // errors gives 1 + 0 = 1, so the next line sets 0x100 rather than 0x80.
                    errorSetCounter += errorCount;

                    // set status to 0x80 (PROCESSED) or 0x100 (FINISHED WITH ERRORS)
                    batchImport.Status |= (errorSetCounter == 0 ? 0x80 : 0x100);
                    if (warnCount > 0)
                    {
                        // The warning flag is set independently of the error outcome, so 0x100 and
                        // 0x800 can both be present.
                        batchImport.Status |= 0x800; // finished with warnings
                    }
                    _session.Update(batchImport);

                }, System.Data.IsolationLevel.ReadUncommitted);
            }
        }

        /// <summary>
        /// Collects the ERROR log entries of every session with an Errorset zip and mails them,
        /// with the zips that exist on disk, to the addresses of the user who started the session
        /// behind the first entry.
        /// </summary>
        internal void SendErrorMail(int batchImportId)
        {
            StringBuilder sbMailText = new StringBuilder();
            List<dtoBatchimportlog> logEntries = new List<dtoBatchimportlog>();
            int systemReference = 0;
            List<string> recipients = new List<string>();
            List<FileInfo> attachmentFiles = new List<FileInfo>();
            int totalItemCount = 0;
            
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // get batch Import
                Batchimports batchImport = _session.Get<Batchimports>(batchImportId);
                // browseCriteria is the object handed to the business class, so setting its
                // Systemreference later changes the filter used by GetImportLog.
                Usersessions browseCriteria = new Usersessions();

                BusinessBatchImportAdministration bis = new BusinessBatchImportAdministration(_session, browseCriteria);

                IQuery q = _session.CreateQuery("FROM Batchimportsessions bSessions WHERE bSessions.Batchimport.Batchimportid = :batchImportId");
                q.SetInt32("batchImportId", batchImportId);
                IList<Batchimportsessions> batchImportSessions = q.List<Batchimportsessions>();
                foreach(Batchimportsessions batchImportSession in batchImportSessions)
                {
                    // Only sessions that produced an Errorset zip contribute attachments and log
                    // lines; sessions with errors but no zip are left out.
                    if(!string.IsNullOrEmpty(batchImportSession.Errorset))
                    {
                        FileInfo fi = new FileInfo(Path.Combine(batchImportSession.Batchimport.Server, batchImportSession.Batchimport.Path, batchImportSession.Errorset));
                        // Errorset holds only a file name, so it is resolved against Server/Path
                        // of the batch import; a missing file is only warned about and no
                        // attachment is added.
                        if(fi.Exists)
                            attachmentFiles.Add(fi);
                        else
                            _log.WarnFormat("SendErrorMail: Batchimportsession {0} for Batchimport ID {1}: Errorset file {2} not found.", batchImportSession.Batchimportsessionid, batchImportSession.Batchimport.Batchimportid, fi.FullName);

                        browseCriteria.Systemreference = batchImportSession.Batchimport.Systemreference.Systemreferenceid;
                        // Entries from the import log are filtered in memory down to level ERROR;
                        // totalItemCount receives a value from the call but is not used
                        // afterwards.
                        logEntries.AddRange(bis.GetImportLog(batchImportSession.Batchimport.Batchimportid, 
                            batchImportSession.Batchimportsessionid, null, Int32.MaxValue, 0, out totalItemCount).Where(bl=>bl.Level=="ERROR"));
                    }
                }

                if(logEntries.Count > 0)
                {
                    // The recipients and system reference come from the session that owns the
                    // first collected entry, even when several sessions contributed entries.
                    Batchimportsessions firstSession = batchImportSessions.First(s => s.Batchimportsessionid == logEntries[0].Batchimportsession);
                    systemReference = firstSession.Batchimport.Systemreference.Systemreferenceid;
                    if (!string.IsNullOrEmpty(firstSession.Startedbyuser.Batchimportuseremail)) 
                    {
                        string[] recipientList = firstSession.Startedbyuser.Batchimportuseremail.Split(new char[] { ',', ';' }); 
                        foreach(string recipient in recipientList)
                        {
                            recipients.Add(recipient.Trim());
                        }
                    }
                }
                
                foreach(dtoBatchimportlog logEntry in logEntries)
                {
                    // Each entry becomes one line such as "14:03:22 ERROR IMPORT - message", with
                    // the level padded to five characters and the exception text and original file
                    // name appended when present.
                    sbMailText.AppendFormat("{0} {1} {2} - {3}", logEntry.Eventdate.ToString("HH:mm:ss"), logEntry.Level.PadRight(5), logEntry.Action, logEntry.Message);
                    if(!string.IsNullOrEmpty(logEntry.Exception))
                    {
                        sbMailText.AppendFormat(" {0}", logEntry.Exception);
                    }
                    if(!string.IsNullOrEmpty(logEntry.Originalfilename))
                    {
                        sbMailText.AppendFormat(" / Original filename: {0}", logEntry.Originalfilename);
                    }
                    sbMailText.AppendLine();
                }

                // The mail is sent only when a system reference was found, at least one recipient
                // exists and at least one ERROR entry was collected.
                if (systemReference > 0 && recipients.Count > 0 && logEntries.Count > 0)
                {
                    BusinessRegisteredSystemsManagement brs = new BusinessRegisteredSystemsManagement(_session);
                    // The registered systems list is indexed by system reference id to get the
                    // system name used in the subject.
                    Registeredsystems rs = brs.RegisteredSystemsList[systemReference];

                    string subject = string.Format("Error notification for document import / System: {0} (ID: {1}) / BatchImportID: {2} / Import route: {3} by {4}", 
                        rs.Systemname, rs.Systemreferenceid, batchImportId, batchImport.Name, batchImport.Ownername);

                    MailHelper mh = new MailHelper(_session, systemReference);
                    // The body is sent as plain text, with the collected Errorset zips as
                    // attachments.
                    mh.SendMail(null, recipients, null, subject, sbMailText.ToString(), false, attachmentFiles, false);
                }

            }, System.Data.IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Sets the finished flag on the batch import and clears the in-progress bits in one unit
        /// of work.
        /// </summary>
        internal void FinishImportset(int batchimportid)
        {
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // get batch Import and set status:FINISHED
                Batchimports batchImport = _session.Get<Batchimports>(batchimportid);
                // Example: Status 0x0089 becomes 0x4089 here, and the mask on the next statement
                // turns it into 0x4080.
                batchImport.Status |= 0x4000; // Import finished

                // remove in-progress flags if set
                batchImport.Status = batchImport.Status & ~0x49;

                _session.Update(batchImport);
   
            }, System.Data.IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Loads the first *.dvlogdata file from the import folder's log subfolder into the log
        /// store under a new AUTOPROFILER session, deletes the file, zips the backup folder, and
        /// flags errors or warnings found in the data on the batch import.
        /// </summary>
        internal void WriteAutoProfilerLogsToDb(int batchImportId)
        {
            Batchimports batchImport = null;
            Batchimportsessions autoProfilerSession = null;

            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                batchImport = _session.Get<Batchimports>(batchImportId);
            }, System.Data.IsolationLevel.ReadUncommitted);

            // batchImport is read here outside the unit of work that loaded it, so only its plain
            // columns are used.
            string workingPath = Path.Combine(batchImport.Server, batchImport.Path);
            string sourceFilePath = Path.Combine(workingPath, batchImport.Filename);

            string errorMessage = string.Empty;
            int warnCount = 0;
            int errorCount = 0;
            // batchImportSessionId stays 0 when no session is created, for example when the first
            // log file is empty, and that 0 then appears in the warning about extra files.
            int batchImportSessionId = 0;

            try
            {
                string workingPathLog = Path.Combine(workingPath, "log");
                DirectoryInfo diWorkingPathLog = new DirectoryInfo(workingPathLog);
                if (diWorkingPathLog.Exists)
                {
                    FileInfo[] logDataFiles = diWorkingPathLog.GetFiles("*.dvlogdata");
                    if (logDataFiles.Count() > 0)
                    {
                        // Only the first file returned is imported; any others are left in place
                        // and only reported by the warning further down.
                        FileInfo logDataFile = logDataFiles[0];
                        // An empty file creates no session but still reaches the delete below.
                        if (logDataFile.Length > 0)
                        {
                            Guid logGuid = Guid.Empty;
                            Guid.TryParse(Path.GetFileNameWithoutExtension(logDataFile.Name), out logGuid);
                            if (logGuid == Guid.Empty)
                                logGuid = Guid.NewGuid();

                            // FileShare.ReadWrite lets the file be opened even while another
                            // process still has it open for writing.
                            using (FileStream fsLog = new FileStream(logDataFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                                {
                                    // create session entry
                                    autoProfilerSession = new Batchimportsessions
                                    {
                                        Batchimport = _session.Get<Batchimports>(batchImportId),
                                        Datestarted = DateTime.Now,
                                        Errorcount = 0,
                                        Warncount = 0,
                                        Operationmode = "AUTOPROFILER",
                                        Percentfinished = 0,
                                        Startedbyuser = _activeImportUser,
                                        Startedbyusername = _activeImportUser.Username
                                    };
                                    _session.Save(autoProfilerSession);

                                    // The id comes from Save, and Flush sends the insert so the
                                    // session row exists in the database before the bulk log write
                                    // that references it.
                                    batchImportSessionId = autoProfilerSession.Batchimportsessionid;
                                    _session.Flush();
                                    // parse data file
                                    List<dtoBatchimportlog> bills = new List<dtoBatchimportlog>();
                                    dtoBatchimportlog dtoItem = null;
                                    // Records are read as protobuf messages with Base128 length
                                    // prefixes and field number 1, and the loop ends when the call
                                    // returns null at the end of the stream.
                                    while ((dtoItem = Serializer.DeserializeWithLengthPrefix<dtoBatchimportlog>(fsLog, PrefixStyle.Base128, 1)) != null)
                                    {
                                        // The stored log id is reset to 0 and every record is
                                        // reassigned to the new AUTOPROFILER session.
                                        dtoItem.Batchimportlogid = 0;
                                        dtoItem.Batchimportsession = batchImportSessionId;
                                        bills.Add(dtoItem);
                                        // Levels are compared case-insensitively, so "error" and
                                        // "Error" both count as errors; records without a level
                                        // count toward neither total.
                                        if (!string.IsNullOrEmpty(dtoItem.Level) && dtoItem.Level.Equals("ERROR", StringComparison.CurrentCultureIgnoreCase))
                                            errorCount++;
                                        if (!string.IsNullOrEmpty(dtoItem.Level) && dtoItem.Level.Equals("WARN", StringComparison.CurrentCultureIgnoreCase))
                                            warnCount++;
                                    }

                                    // All records are written in one bulk call after the whole
                                    // file has been read.
                                    ExtlogdbHelper.WriteBulkBatchimportlogRecords(autoProfilerSession.Batchimport, bills);

                                    autoProfilerSession.Warncount = warnCount;
                                    autoProfilerSession.Errorcount = errorCount;
                                    autoProfilerSession.Percentfinished = 100;
                                    autoProfilerSession.Datefinished = DateTime.Now;
                                    _session.Update(autoProfilerSession);

                                }, System.Data.IsolationLevel.ReadUncommitted);
                            }
                        }

                        // delete log file
                        logDataFile.Delete();

                        // log more than 1 log file
                        if (logDataFiles.Count() > 1)
                        {
                            _log.WarnFormat("Found more than 1 log file in cyravik.AutoProfiler session {0}", batchImportSessionId);
                        }

                        // zip AutoProfile session files
                        string errorZip = CreateZipForBackupFiles(batchImport, autoProfilerSession);
                        if (!string.IsNullOrEmpty(errorZip))
                        {
                            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
                            {
                                // The session is reloaded by id because the instance from the
                                // earlier unit of work is no longer attached.
                                autoProfilerSession = _session.Get<Batchimportsessions>(batchImportSessionId);
                                autoProfilerSession.Errorset = errorZip;
                                _session.Update(autoProfilerSession);

                            }, System.Data.IsolationLevel.ReadUncommitted);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged and not rethrown, so the status update below still
                // runs with whatever counts were gathered before the failure.
                if (errorMessage.Length > 0)
                    errorMessage += Environment.NewLine;
                errorMessage += string.Format("Error writing dvlogdata (autoprofiler log) to database. Details: {0}", ex.Message);
                _log.Error(errorMessage);
            }

            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // get batch Import and set status:FINISHED
                batchImport = _session.Get<Batchimports>(batchImportId);
                // Errors and warnings set separate flags, 0x2000 and 0x1000, which are OR-ed in
                // and never cleared here.
                if (errorCount > 0)
                {
                    // mark batchimport status as autoprofiler with errors
                    batchImport.Status = batchImport.Status | 0x2000;
                }
                if (warnCount > 0)
                {
                    // mark batchimport status as autoprofiler with warnings
                    batchImport.Status = batchImport.Status | 0x1000;
                }
                _session.Update(batchImport);

            }, System.Data.IsolationLevel.ReadUncommitted);
        }

        /// <summary>
        /// Reads one dvImport control file up to its first depth-1 data element, passes the reader
        /// to BatchImportWorker, then deletes the file if no errors were counted or moves it into
        /// the backup folder otherwise.
        /// </summary>
        private dvImportProcessResult ProcessDvImportFile(Batchimportsessions batchImportSession, FileInfo fiCtl, DirectoryInfo diBackup)
        {
            CreateLogEntry(batchImportSession, $"Start processing of dvImport file {fiCtl.FullName}", "IMPORT", fiCtl.FullName);
                        
            // open source CTL file
            XmlTextReader xmlReader = new XmlTextReader(fiCtl.FullName);
            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            xmlReader.XmlResolver = null;

            dvImportProcessResult result = new dvImportProcessResult()
            {
                ErrorCount = 0,
                WarnCount = 0
            };

            bool importFound = false;
            try
            {
                bool result2 = false;
                // IsStartElement moves past the declaration and comments, so the loop descends
                // through start elements until it stands on one named import or reaches a node
                // that is not a start element.
                do result2 = xmlReader.Read();
                while (xmlReader.IsStartElement() && xmlReader.Name != "import");
                if (result2 && xmlReader.Name == "import")
                {
                    result2 = xmlReader.Read();
                    while (result2)
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // An objecttypes section at depth 1 is skipped whole; ReadOuterXml
                            // already moves the reader past it, so the loop continues without
                            // another Read.
                            if(xmlReader.IsStartElement("objecttypes") && xmlReader.Depth == 1)
                            {
                                xmlReader.ReadOuterXml();
                                continue;
                            }
                            else
                            if (xmlReader.IsStartElement("data") && xmlReader.Depth == 1)
                            {
                                // Only the first data section is processed; the reader is handed
                                // to the worker and the loop ends once it returns.
                                result2 = false;

                                // process items in <data> section
                                BatchImportWorker bw = new BatchImportWorker(this.UnitOfWork, batchImportSession, fiCtl, diBackup);
                                importFound = true;
                                dvImportProcessResult r = bw.ProcessData(xmlReader);
                                
                                result.ErrorCount += r.ErrorCount;
                                result.WarnCount += r.WarnCount;
                                
                            }
                            else
                            {
                                // break on first item inside root element
                                result2 = false;
                            }

                        }
                        else
                        {
                            // Text, comments and end tags are stepped over one node at a time.
                            result2 = xmlReader.Read();
                        }
                    }
                }

                if (!importFound)
                {
                    // A file without a data section counts as one error, which also sends it to
                    // the backup folder below.
                    result.ErrorCount++;
                    CreateLogEntry(batchImportSession, $"Import control file {fiCtl.FullName} contains no valid dvImport data", "IMPORT", fiCtl.FullName, BatchImportLogLevel.ERROR);
                }                
            }
            catch
            {
                // The error is counted before rethrowing so the finally block moves the file to
                // backup; the caller then counts its own single error for this file.
                result.ErrorCount++;
                throw;
            }
            finally
            {
                //Always close the reader.
                xmlReader.Close();

                // The finally block also runs when an exception is thrown, so every control file
                // is either deleted or moved, whatever the outcome.
                if (result.ErrorCount == 0)
                {
                    fiCtl.Delete();
                    CreateLogEntry(batchImportSession, $"Deleted control file {fiCtl.FullName}", "IMPORT", fiCtl.FullName);
                }
                else
                {
                    if (!diBackup.Exists)
                    {
                        diBackup.Create();
                    }
                    fiCtl.MoveTo(Path.Combine(diBackup.FullName, fiCtl.Name));
                    // After MoveTo the FileInfo points at the new location, so this entry records
                    // the path inside the backup folder.
                    CreateLogEntry(batchImportSession, $"Moved control file {fiCtl.FullName} to backup folder", "IMPORT", fiCtl.FullName);
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes empty subfolders depth-first, keeping the given root: for empty a/b/c, c is
        /// removed first, which leaves b empty so it is removed, and then a.
        /// </summary>
        private void CleanUp(DirectoryInfo diToClean)
        {
            DirectoryInfo[] subDirectories = diToClean.GetDirectories();
            foreach(DirectoryInfo subDirectory in subDirectories)
            {
                // recurse into subdirectory
                CleanUp(subDirectory);

                // delete if empty
                subDirectory.Refresh();
                if (subDirectory.GetDirectories().Count() == 0 && subDirectory.GetFiles().Count() == 0)
                {
                    subDirectory.Delete();
                }
            }
        }

        /// <summary>
        /// Writes one import log entry in its own unit of work; any level other than ERROR is
        /// written through Info, and only ERROR passes the exception text.
        /// </summary>
        private void CreateLogEntry(Batchimportsessions bis, string message, string action, string originalFilename = null, BatchImportLogLevel level = BatchImportLogLevel.INFO, DateTime? eventraised = null, string exception = null)
        {
            UnitOfWorkHelpers.Run(UnitOfWork, (_session) =>
            {
                // create log entry
                BatchImportEventLogger bel = new BatchImportEventLogger(_session, bis, ImportOperationMode.BatchImport);
                if (level == BatchImportLogLevel.ERROR)
                    bel.Error(action, message, 0, originalFilename, exception);
                else
                    bel.Info(action, message, 0, originalFilename);

            }, System.Data.IsolationLevel.ReadUncommitted);
        }

        private string CreateZipForBackupFiles(Batchimports batchImport, Batchimportsessions bis)
        {
            DirectoryInfo di = new DirectoryInfo(Path.Combine(batchImport.Server, batchImport.Path, "backup"));
            // GetFiles is not recursive, so a backup folder that holds only subfolders counts as
            // empty and no zip is made.
            if (!di.Exists || di.GetFiles().Count() == 0)
                return null;
            DirectoryInfo diRoot = new DirectoryInfo(Path.Combine(batchImport.Server, batchImport.Path));

            // Example: session 42 in IMPORT mode gives 42_IMPORT.zip, stored beside the backup
            // folder in the import folder.
            string filename = $"{bis.Batchimportsessionid}_{bis.Operationmode}.zip";
            ZipHelper zh = new ZipHelper();
            zh.CreateZipFile(Path.Combine(diRoot.FullName, filename), di);

            // Only the file name is returned; SendErrorMail resolves it against Server/Path again.
            return filename;
        }
    }
}
