/*
 * Restores a server from a backup zip archive on a background worker. The database dump is
 * restored by an external tool, then external log database files are extracted into each
 * registered system's folders, and, when files are included, so are document and import files. The
 * stored file locations in the database are then rewritten to the new folders. The constructor
 * prepares a writable temp folder, a per-restore log file and the worker; Start marks the shared
 * BackupManager as restoring and runs RestoreWorker_DoWork, and RestoreWorker_RunWorkerCompleted
 * disposes the log, clears temp files and sets the manager back to Ready. The State property is
 * the signal shared by all parts: DoWork runs each phase only if the previous one left its own
 * state, and the zip progress handlers cancel extraction once any handler or phase has set ERROR
 * or ABORT. Every message goes through RaiseBackupInformation, which writes it to the restore log
 * and then passes it to RestoreInformationEvent listeners.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using Ionic.Zip;
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace cyravik.Services.Maintenance.Backup
{
    /// <summary>
    /// One instance serves one restore run. State starts at CREATED and becomes INITIALIZED when
    /// the constructor succeeds. It then becomes DATABASE, EXTLOGDBS and FILESYSTEM as DoWork
    /// enters each phase, and FINISHED at the end unless ERROR or ABORT was set. An exception
    /// caught in DoWork leaves the state at the phase that was running.
    /// </summary>
    public class RestoreInstance
    {
        /// <summary>
        /// Server-wide logger named after this type; it receives messages before the per-restore
        /// log exists and when writing to that log fails.
        /// </summary>
        protected log4net.ILog _serverLog = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName);
        /// <summary>
        /// Created in the constructor; it stays null if construction failed earlier, and then Start
        /// and Cancel cannot be used.
        /// </summary>
        private BackgroundWorker? _restoreWorker;
        private string? _loggerName;
        /// <summary>
        /// Full path of the per-restore log file, named "&lt;backup name&gt;_restore.log", inside
        /// the temp folder the constructor settled on.
        /// </summary>
        private string? _logFile;
        /// <summary>
        /// Archive name without folder or extension, for example "server1" for
        /// "D:\backups\server1.zip". It names the fallback temp folder, the log file and the temp
        /// files that ClearTempFiles removes.
        /// </summary>
        private string? _backupFilename;
        private string? _fullBackupFilename;
        private System.DateTime _backupCreated;
        /// <summary>
        /// Per-restore logger, null until the constructor has created it; this is why the State
        /// setter and the constructor's catch check it before raising events.
        /// </summary>
        private log4net.ILog? _restoreLog;
        /// <summary>
        /// The constructor may replace its TempFolder and default its TempSpaceNeeded, and DoWork
        /// sets BackupEnded on it.
        /// </summary>
        private dvBackupInstruction? _instruction;
        /// <summary>
        /// The global database manager; the restore creates, replaces and restores the database it
        /// is configured for.
        /// </summary>
        private DatabaseManager? _dm;
        private DatabaseInformation? _di;
        /// <summary>
        /// The external restore tool's process; it is set only while RestoreDatabase runs the tool,
        /// and that method's finally block closes it and resets it to null.
        /// </summary>
        private Process? _databaseRestoreProcess;
        /// <summary>
        /// Last non-blank line from either output stream of the restore tool. It is written from
        /// the process's output callbacks and read after the tool exits to decide whether a
        /// PostgreSQL exit code can be tolerated.
        /// </summary>
        private string? _lastLine;
        /// <summary>
        /// Number of archive entries expected during file extraction, summed in DoWork as the
        /// archive's entry count once per registered system; it is the divisor for the unzip
        /// percentage.
        /// </summary>
        private int _totalEntries = 0;
        /// <summary>
        /// Entries extracted so far in the filesystem phase, incremented after each entry is
        /// written.
        /// </summary>
        private int _currentEntrieProgress = 0;
        /// <summary>
        /// Last percentage reported, so each percentage step is raised only once.
        /// </summary>
        private int _lastEntrieProgress = 0;
        /// <summary>
        /// Sum of every registered system's DocumentSpace, converted to an unsigned number in
        /// DoWork.
        /// </summary>
        private ulong _totalBytes = 0;
        private ulong _currentBytesTransfered = 0;
        private ulong _lastBytesTransfered = 0;
        /// <summary>
        /// Guards _state. The setter raises its event while holding this lock, so listeners run
        /// inside it and a State read from another thread waits until they return. Reads on the
        /// same thread still work because the lock is reentrant.
        /// </summary>
        private readonly object lockState = new object();

        /// <summary>
        /// CREATED lasts only until the constructor finishes, which sets INITIALIZED on success or
        /// ERROR on failure.
        /// </summary>
        private BackupState _state = BackupState.CREATED;
        public BackupState State
        {
            get
            {
                lock (lockState)
                {
                    return _state;
                }
            }
            // Only this class changes the state.
            private set
            {
                lock (lockState)
                {
                    // Events are raised only once the restore log exists, because
                    // RaiseBackupInformation writes to it.
                    if (_restoreLog != null)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.DEBUG, $"Backup {(_instruction != null ? _instruction.Name : "UNKNOWN")} changed state from {_state} to {value}",GlobalInformationEventOperationType.BACKUP);
                    }
                    // There is no check for an unchanged value, so setting the state it already
                    // has still logs a change, such as from ERROR to ERROR.
                    _serverLog.DebugFormat("Backup {0} changed state from {1} to {2}", _instruction != null ? _instruction.Name : "UNKNOWN", _state, value);
                    _state = value;
                }
            }
        }
        /// <summary>
        /// The constructor does not throw: any failure is caught and leaves the instance in ERROR.
        /// A null instruction fails at the first access of instruction.Name and ends the same way,
        /// with no worker created.
        /// </summary>
        public RestoreInstance(dvBackupInstruction instruction)
        {
            try
            {
                _instruction = instruction;
                _backupCreated = DateTime.Now;
                // For "D:\backups\srv.full.zip" this gives "srv.full".
                _backupFilename = Path.GetFileNameWithoutExtension(instruction.Name);
                // If the configured temp folder cannot be written, a folder named after the backup
                // under the system temp path is used instead; if that fails too, construction ends
                // in ERROR.
                if (!clsHelper.GetAndTouchDirectory(_instruction.TempFolder))
                {
                    _serverLog.WarnFormat("Could not write to temp directory {0}. Try to find an alternative directory.", _instruction.TempFolder);
                    // For a backup named "server1", the fallback is a "server1" folder directly
                    // under Path.GetTempPath().
                    _instruction.TempFolder = Path.Combine(Path.GetTempPath(), _backupFilename);
                    if (!clsHelper.GetAndTouchDirectory(_instruction.TempFolder))
                    {
                        _serverLog.ErrorFormat("Could not write to alternate temp directory {0}. Restoring server will be aborted.", _instruction.TempFolder);
                        // The thrown exception is caught below, so the instance ends in ERROR
                        // before the restore log or the worker exist.
                        throw new Exception(string.Format("Could not write to alternate temp directory {0}. Restoring server will be aborted.", _instruction.TempFolder));
                    }
                    _serverLog.InfoFormat("Found alternate temp directory {0}.", _instruction.TempFolder);
                }

                // The name is stripped of an extension a second time, so "srv.full" becomes the
                // logger name "srv". The same name is later passed to LogHelper.DisposeLogger when
                // the worker completes.
                _loggerName = Path.GetFileNameWithoutExtension(_backupFilename);
                // This reads TempFolder after any fallback above, so the log lands in whichever
                // temp folder passed the write check.
                _logFile = Path.Combine(instruction.TempFolder, _backupFilename + "_restore.log");
                // From here on, state changes and messages also reach the restore log and the
                // listeners.
                _restoreLog = LogHelper.CreateLogger(_loggerName, _logFile);
                _restoreWorker = new BackgroundWorker();
                // CancelAsync throws an InvalidOperationException when cancellation support is
                // off, so Cancel depends on this flag.
                _restoreWorker.WorkerSupportsCancellation = true;
                // DoWork runs on a thread-pool thread. RunWorkerAsync throws while the worker is
                // busy, so an instance can run only one restore at a time.
                _restoreWorker.DoWork += new DoWorkEventHandler(RestoreWorker_DoWork);
                _restoreWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RestoreWorker_RunWorkerCompleted);
                
                // Taken from shared state; the restore acts on whatever database this manager is
                // configured for.
                _dm = StaticObjects.GlobalDatabaseManager;
                _di = _dm.DatabaseInformation;
                _databaseRestoreProcess = null;

                // An empty space requirement becomes "0" so the free space check can convert it.
                if (string.IsNullOrEmpty(_instruction.TempSpaceNeeded)) _instruction.TempSpaceNeeded = "0";
                // DoWork begins the database phase only from this state. An instance left in ERROR
                // by the constructor, but with a worker, still validates and opens the archive but
                // restores nothing.
                State = BackupState.INITIALIZED;
            }
            catch (Exception ex)
            {
                // A constructor failure leaves the instance in ERROR; the worker may be null, so
                // Start would then throw.
                State = BackupState.ERROR;                
                // The error reaches listeners only if the restore log was created before the
                // failure; otherwise it goes to the server log alone.
                if(_restoreLog != null)
                {
                    RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, string.Format($"Error while initializing backup {(_instruction != null? _instruction.Name : "UNKNOWN")}. Exception: {ex.ToString()}"), GlobalInformationEventOperationType.BACKUP);
                }
                _serverLog.Error($"Error while initializing backup {(_instruction != null ? _instruction.Name : "UNKNOWN")}", ex);
            }
        }

        /// <summary>
        /// BackupManager subscribes to this when it creates the instance and forwards every event.
        /// Listeners are called on whichever thread raises the message: the constructor's caller,
        /// the worker thread, or the restore tool's output callbacks.
        /// </summary>
        public event BackupInformationEventHandler? RestoreInformationEvent;

        /// <summary>
        /// Convenience overload; progress stays 0 for every message except the unzip percentage.
        /// </summary>
        protected virtual void RaiseBackupInformation(GlobalInformationEventMessageType type,string message, GlobalInformationEventOperationType operation, int progress = 0)
        {
            RaiseBackupInformation(new GlobalInformationEventArgs { Message = message, MessageType = type, OperationType = operation, Progress = progress });
        }
        /// <summary>
        /// Writes to the restore log, then notifies listeners; exceptions from either are caught
        /// and logged to the server log so reporting never stops the restore.
        /// </summary>
        protected virtual void RaiseBackupInformation(GlobalInformationEventArgs e)
        {
            try
            {
                // STEP and any other type fall to the default branch and are logged at INFO level.
                switch (e.MessageType)
                {
                    case GlobalInformationEventMessageType.ERROR:
                        _restoreLog.Error(e.Message);
                        break;
                    case GlobalInformationEventMessageType.INFO:
                        _restoreLog.Info(e.Message);
                        break;
                    case GlobalInformationEventMessageType.DEBUG:
                        _restoreLog.Debug(e.Message);
                        break;
                    case GlobalInformationEventMessageType.WARN:
                        _restoreLog.Warn(e.Message);
                        break;
                    default:
                        _restoreLog.Info(e.Message);
                        break;
                }
                var handler = RestoreInformationEvent;
                if (handler != null)
                {
                    handler(this, e);
                }
            }catch(Exception ex)
            {
                _serverLog.ErrorFormat("Could not transport restore log information {0}.Details:{1}", e.Message, ex);
            }
        }

        /// <summary>
        /// Called once for each line the restore tool writes to standard output, on a thread other
        /// than the worker's. A null Data marks the end of the stream and is skipped, together with
        /// blank lines.
        /// </summary>
        private void StandardOutputHandler(object sendingProcess, DataReceivedEventArgs data)
        {
            if (!string.IsNullOrWhiteSpace(data.Data))
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, data.Data, GlobalInformationEventOperationType.RESTORE);
                _lastLine = data.Data;
            }
        }
        /// <summary>
        /// Handles the tool's error stream the same way StandardOutputHandler handles standard
        /// output.
        /// </summary>
        private void ErrorOutputHandler(object sendingProcess, DataReceivedEventArgs data)
        {
            if (!string.IsNullOrWhiteSpace(data.Data))
            {
                // The tool's error stream is reported as INFO and also becomes the last line read
                // for the PostgreSQL exit check.
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, data.Data, GlobalInformationEventOperationType.RESTORE);
                _lastLine = data.Data;
            }
        }
        /// <summary>
        /// The completion arguments are not read. Because DoWork catches its own exceptions, this
        /// runs the same cleanup for every outcome.
        /// </summary>
        private void RestoreWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on success and failure alike: the restore logger is released before the temp
            // files are removed, and the manager is marked idle again.
            LogHelper.DisposeLogger(_loggerName);
            ClearTempFiles();
            // The manager becomes Ready whatever the final State, so callers learn the outcome
            // from State or the reported messages, not from the manager.
            BackupManager.Instance.OperationState = BackupManagerOperationState.Ready;
        }

        /// <summary>
        /// DotNetZip calls this because DoWork sets ZipErrorAction to InvokeErrorEvent; with the
        /// library's default action the error would be thrown from the zip call instead.
        /// </summary>
        private void ZipError(object sender, ZipErrorEventArgs e)
        {
            if (e.CurrentEntry != null)
            {
                // The entry name is included when DotNetZip reports which entry failed.
                RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"ZIP Error for file: {e.CurrentEntry.FileName} Exception: {e.Exception.ToString()}", GlobalInformationEventOperationType.BACKUP);
            }
            else
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"ZIP Error: {e.Exception.ToString()}", GlobalInformationEventOperationType.BACKUP);
            }
            // Any zip error is fatal for the restore: the state becomes ERROR and the zip
            // operation is cancelled instead of skipping the entry.
            _restoreLog.Error($"ZIP aborted");
            State = BackupState.ERROR;
            e.Cancel = true;
        }        

        /// <summary>
        /// Raised by DotNetZip for each extraction step, on the worker thread.
        /// </summary>
        private void ZipExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // Cancelling on ERROR or ABORT stops the current extraction as soon as any other
            // handler has set one of those states.
            if (State == BackupState.ERROR || State == BackupState.ABORT)
            {
                e.Cancel = true;
            }
            // Progress is reported only during the filesystem phase; database and log database
            // extraction do not count toward _totalEntries.
            if (State == BackupState.FILESYSTEM)
            {
                switch (e.EventType)
                {
                    // Only the after-entry event counts, so an entry is counted once it has been
                    // written.
                    case ZipProgressEventType.Extracting_BeforeExtractEntry:
                        break;
                    case ZipProgressEventType.Extracting_AfterExtractEntry:
                        _currentEntrieProgress++;
                        // Integer percentage of extracted entries, raised only when it grows, so
                        // at most about 100 events are sent; _totalEntries must be nonzero here or
                        // this divides by zero.
                        int overallProgress = _currentEntrieProgress * 100 / _totalEntries;
                        if (overallProgress > _lastEntrieProgress)
                        {
                            _lastEntrieProgress = overallProgress;
                            // The percentage is also passed as Progress; this is the only place a
                            // nonzero progress is reported.
                            RaiseBackupInformation(GlobalInformationEventMessageType.STEP, $"UNZIP:{_currentEntrieProgress}/{_totalEntries} {overallProgress} %finished", GlobalInformationEventOperationType.BACKUP, overallProgress);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Read events fire while the archive's entries are parsed; this stops reading after an
        /// error or abort.
        /// </summary>
        private void ZipReadProgress(object sender, ReadProgressEventArgs e)
        {
            if (State == BackupState.ERROR || State == BackupState.ABORT)
            {
                e.Cancel = true;
            }            
        }

        /// <summary>
        /// Runs on the worker thread and drives the whole restore; it reports problems through
        /// State and messages rather than by throwing.
        /// </summary>
        private void RestoreWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A failed validation sets ERROR, which stops every phase below; the archive is
                // still opened, so an unreadable file can still throw into the catch.
                if (!ValidateRestoreOperation())
                {
                    // State is set before the messages, so the change to ERROR is reported first.
                    State = BackupState.ERROR;
                    RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Error validating backupinstruction. Backup canceled.", GlobalInformationEventOperationType.BACKUP);
                    _restoreLog.Error("Error validating backupinstruction. Backup canceled.");
                    _serverLog.Error("Error validating backupinstruction. Backup canceled.");
                }
                // The archive stays open across all three phases and is disposed at the end of
                // this block. A missing or unreadable file throws here into the catch.
                using (ZipFile zip = ZipFile.Read(_instruction.Name))
                {
                    // With InvokeErrorEvent, extraction problems reach ZipError.
                    zip.ZipErrorAction = ZipErrorAction.InvokeErrorEvent;                    
                    zip.ReadProgress += new EventHandler<ReadProgressEventArgs>(ZipReadProgress);
                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(ZipExtractProgress);
                    zip.ZipError += new EventHandler<ZipErrorEventArgs>(ZipError);

                    // Entries are counted once per registered system because each system's unzip
                    // walks the same archive; with two systems and 500 entries, _totalEntries
                    // becomes 1000.
                    _instruction.RegisteredSystemsInformation.ForEach(r =>
                    {
                        // A value that cannot be converted to an unsigned number throws here,
                        // which ends the restore in the catch before any phase runs.
                        _totalBytes += Convert.ToUInt64(r.DocumentSpace);
                        _totalEntries += zip.Count;
                    });

                    // The phases are chained by state: each step runs only if the previous one
                    // left the state it set, so an ERROR or ABORT in any phase skips all later
                    // phases.
                    if (State == BackupState.INITIALIZED)
                    {
                        // RestoreDatabase sets DATABASE on entry and leaves it unchanged on
                        // success, which lets the next phase run.
                        RestoreDatabase(zip);
                    }
                    if (State == BackupState.DATABASE)
                    {
                        // RestoreExtLogDbs sets EXTLOGDBS and never sets ERROR itself; only
                        // ZipError or an exception keeps the next phase from running.
                        RestoreExtLogDbs(zip);
                    }
                    if (State == BackupState.EXTLOGDBS)
                    {
                        RestoreFilesystem(zip);
                    }
                    // BackupEnded is set whether or not the phases succeeded, but not when an
                    // exception skipped past this point.
                    _instruction.BackupEnded = DateTime.Now;
                }                
                // When files are excluded, the filesystem phase still runs the path updates, and
                // FILESYSTEM then becomes FINISHED.
                if (State != BackupState.ABORT && State != BackupState.ERROR) State = BackupState.FINISHED;
                
            }
            catch (Exception ex)
            {
                // No state is set here, so State keeps the phase that was running and FINISHED is
                // not reached. Listeners get only a generic message, while the exception details
                // go to the server log.
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Unknown Error while running backupworker.", GlobalInformationEventOperationType.BACKUP);
                _serverLog.Error("Unknown Error while running backupworker.", ex);
            }
        }

        /// <summary>
        /// Requires that the constructor got as far as creating the worker. It returns at once; the
        /// outcome arrives through State changes, RestoreInformationEvent and the completed
        /// handler.
        /// </summary>
        public void Start()
        {
            // The manager is marked running before the worker starts; the completed handler resets
            // it.
            BackupManager.Instance.OperationState = BackupManagerOperationState.Restore;
            _restoreWorker.RunWorkerAsync();
        }

        public void Cancel()
        {
            // Only signals cancellation; the work loop does not check it, so a running restore
            // continues.
            _restoreWorker.CancelAsync();
        }

        /// <summary>
        /// Removes temp files whose names start with the backup name and a dot, such as the
        /// extracted dump "server1.bak" for the archive "server1.zip". Every failure is logged as a
        /// warning and never changes the restore's state.
        /// </summary>
        private void ClearTempFiles()
        {
            try
            {
                DirectoryInfo tempDir = new DirectoryInfo(_instruction.TempFolder);
                if (tempDir.Exists)
                {
                    var tempFiles = tempDir.GetFiles(_backupFilename + ".*");
                    foreach (var f in tempFiles)
                    {
                        try
                        {
                            // The restore log itself is kept so the outcome can still be read
                            // after cleanup.
                            if (!ServiceStack.StringExtensions.EndsWithIgnoreCase(f.Name, "_restore.log"))
                            {
                                f.Delete();
                            }
                        }
                        catch (Exception ex)
                        {
                            _serverLog.Warn("Could not delete temporary file " + f.FullName, ex);
                        }
                    }
                    tempDir.Refresh();
                    // The temp folder is removed only when nothing is left in it, which the kept
                    // log usually prevents.
                    if (tempDir.GetFiles().Count() == 0)
                    {
                        try
                        {
                            // Only files are counted above, and DirectoryInfo.Delete without
                            // recursion throws when subfolders remain; that case is logged as a
                            // warning.
                            tempDir.Delete();
                        }
                        catch (Exception ex)
                        {
                            _serverLog.Warn("Could not delete temporary folder " + tempDir.FullName, ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _serverLog.Warn("Error while clearing temporary files", ex);
            }
        }

       
        /// <summary>
        /// Restores the database dump: it extracts the dump into the temp folder, recreates the
        /// target database and runs the engine's restore tool on it. A failure ends the phase in
        /// ERROR, and a thread abort ends it in ABORT.
        /// </summary>
        private void RestoreDatabase(ZipFile zip)
        {
            State = BackupState.DATABASE;
            // The database dump is expected under "database/" in the archive with the archive's
            // name and a .bak extension.
            string databaseBackupFilename = Path.GetFileName(Path.ChangeExtension(_instruction.Name, ".bak"));
            // For the archive "D:\backups\server1.zip" and the temp folder "C:\tmp", the entry
            // sought is "database/server1.bak" and the target is "C:\tmp\server1.bak".
            string databaseBackupFullname = Path.Combine(_instruction.TempFolder, databaseBackupFilename);
            // OpenWrite creates the file even when no matching entry exists, so the check below
            // also requires the entry to have been found.
            ZipEntry? databaseBackupEntry = zip.FirstOrDefault(e => e.FileName == String.Join("/", "database", databaseBackupFilename));
            using (FileStream fs1 = File.OpenWrite(databaseBackupFullname))
            {
                if (databaseBackupEntry != null)
                {
                    // Extraction problems are routed to ZipError.
                    databaseBackupEntry.Extract(fs1);
                }
            }
            if (databaseBackupEntry != null && File.Exists(databaseBackupFullname))
            {
                // The target database is created or replaced before the restore tool runs, so
                // existing data is lost even if the restore then fails.
                _dm.CreateOrReplaceDatabase();
                // GetRestoreProcess builds the tool's process from BinaryFolder, the dump path and
                // the temp folder. The process is started here, so the output handlers can be
                // attached first.
                _databaseRestoreProcess = _dm.GetRestoreProcess(_instruction.BinaryFolder, databaseBackupFullname, _instruction.TempFolder);
                try
                {
                    try
                    {
                        _databaseRestoreProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorOutputHandler);
                        _databaseRestoreProcess.OutputDataReceived += new DataReceivedEventHandler(StandardOutputHandler);
                        // Handlers are attached before Start and asynchronous reading begins after
                        // it, as Process requires for BeginOutputReadLine and BeginErrorReadLine.
                        _databaseRestoreProcess.Start();
                        _databaseRestoreProcess.BeginOutputReadLine();
                        _databaseRestoreProcess.BeginErrorReadLine();
                        // Timeout is in milliseconds; zero or a negative value waits without
                        // limit.
                        if (_instruction.Timeout > 0)
                        {
                            // With a positive timeout, a tool still running after that many
                            // milliseconds is killed and the restore ends in the generic catch
                            // with ERROR.
                            if (!_databaseRestoreProcess.WaitForExit(_instruction.Timeout))
                            {
                                // The tool is ended before the timeout exception is thrown, so it
                                // does not keep running against the recreated database.
                                _databaseRestoreProcess.Kill();
                                throw new TimeoutException("Database restore exceeded timeout of " + _instruction.Timeout + " ms");
                            }
                        }
                        else
                        {
                            // The parameterless WaitForExit also waits until the redirected output
                            // has been fully read, so _lastLine holds the tool's final line when
                            // the exit code is checked.
                            _databaseRestoreProcess.WaitForExit();
                        }
                        // This message is raised before the exit code is checked, so it also
                        // appears for failed restores.
                        RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"Database restore successful. Exitcode {_databaseRestoreProcess.ExitCode}", GlobalInformationEventOperationType.RESTORE);
                        if (_databaseRestoreProcess.ExitCode != 0)
                        {
                            int failedCount = 0;
                            // A nonzero exit is tolerated only on PostgreSQL when the first number
                            // in the tool's last output line is 0 or 1; any other engine, an
                            // unparsable line or an empty last line throws.
                            if (!string.IsNullOrEmpty(_lastLine) && int.TryParse(Regex.Match(_lastLine, @"\d+").Value, out failedCount) && _dm.DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                            {
                                //test to avoid errors while restore to postgresdb with remaining tables, can be ignored. if found failed objects {failedCount} > 1 
                                if (failedCount > 1)
                                {
                                    throw new Exception("Exitcode " + _databaseRestoreProcess.ExitCode.ToString());
                                }
                            }
                            else
                            {
                                throw new Exception("Exitcode " + _databaseRestoreProcess.ExitCode.ToString());
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // On a thread abort the external tool is killed if still running so it
                        // does not outlive the restore.
                        State = BackupState.ABORT;
                        // State becomes ABORT, which the zip handlers and DoWork treat like ERROR;
                        // no message is raised for it.
                        if (!_databaseRestoreProcess.HasExited)
                        {
                            _databaseRestoreProcess.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Timeouts, nonzero exit codes and failures to start the tool all end here
                        // in ERROR, with the exception text sent to listeners.
                        State = BackupState.ERROR;
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Database restore failed:{ex.ToString()}", GlobalInformationEventOperationType.RESTORE);
                    }
                }
                finally
                {
                    // Close runs on every path, so the process handle is released even after a
                    // kill or a thrown exit code.
                    _databaseRestoreProcess.Close();
                    _databaseRestoreProcess = null;
                }
            }
            else
            {
                // The database has not been touched on this path, because CreateOrReplaceDatabase
                // runs only after the dump was found.
                State = BackupState.ERROR;
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Cannot access database backup file. Backup will be aborted", GlobalInformationEventOperationType.RESTORE);
            }
        }

        /// <summary>
        /// Extracts files only when the instruction includes them, but the path updates run for
        /// every system in either case.
        /// </summary>
        private void RestoreFilesystem(ZipFile zip)
        {
            State = BackupState.FILESYSTEM;
            if (_instruction.IncludeFilesytem)
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, _instruction.RegisteredSystemsInformation.Count.ToString() + " Systeme gefunden. Dateirestore wird gestartet.", GlobalInformationEventOperationType.BACKUP);
                // Systems are handled one after another. UnZipRegisteredSystem has no catch of its
                // own, so an exception stops the remaining systems and the path updates and ends
                // in DoWork's catch.
                _instruction.RegisteredSystemsInformation.ForEach(x => UnZipRegisteredSystem(zip, x));
            }
            else
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"Dateibackup von {_instruction.RegisteredSystemsInformation.Count} Systemen wird übersprungen", GlobalInformationEventOperationType.BACKUP);
            }
            RaiseBackupInformation(GlobalInformationEventMessageType.INFO, "Setze Dateipfade für " + _instruction.RegisteredSystemsInformation.Count.ToString() + " Systeme.", GlobalInformationEventOperationType.BACKUP);
            // Each system's stored locations are rewritten to that system's configured folders.
            _instruction.RegisteredSystemsInformation.ForEach(x => SetAllFilestoresForSystem(zip, x));

        }
        /// <summary>
        /// Extracts each registered system's external log database files; an exception from any
        /// system ends the restore in DoWork's catch.
        /// </summary>
        private void RestoreExtLogDbs(ZipFile zip)
        {
            State = BackupState.EXTLOGDBS;
            RaiseBackupInformation(GlobalInformationEventMessageType.INFO, _instruction.RegisteredSystemsInformation.Count.ToString() + " Systeme gefunden. Restore der Protokolldatenbanken wird gestartet.", GlobalInformationEventOperationType.BACKUP);
            _instruction.RegisteredSystemsInformation.ForEach(x => UnZipExtLogDbFiles(zip, x));
        }
        /// <summary>
        /// Looks up this system's Extlogdb rows by Systemreferenceid, then extracts each matching
        /// archive entry into the folder for its content type. It raises a warning for rows without
        /// a folder or without an entry.
        /// </summary>
        private void UnZipExtLogDbFiles(ZipFile zip, dtoRegisteredsystemsInformation r)
        {
            List<Extlogdb> extLogDbs = null;
            string pathPrefix = Path.Combine(r.Systemguid, "extlogs");

            // Read with ReadUncommitted isolation in its own unit of work; the list is fully
            // loaded before any extraction begins.
            UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
                {
                    string hql = @"SELECT e FROM Extlogdb e
                                    WHERE e.Systemreference = :systemReferenceId";
                    IQuery query = _session.CreateQuery(hql);
                    query.SetInt32("systemReferenceId", r.Systemreferenceid);
                    extLogDbs = query.List<Extlogdb>().ToList();
                }, IsolationLevel.ReadUncommitted);
            RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"{extLogDbs.Count} externe Protokolldatenbanken in System {r.Systemname} gefunden.", GlobalInformationEventOperationType.BACKUP);
            // Each row is matched to an entry such as "g1/extlogs/a/b/x.db" for Systemguid g1,
            // Path "a\b" and Filename x.db; the archive's entries are searched from the start for
            // every row.
            foreach (Extlogdb extLogDb in extLogDbs)
            {
                // Archive entry names use forward slashes, so stored backslash paths are converted
                // before comparing.
                ZipEntry? extLogDbBackup = zip.FirstOrDefault(e => e.FileName.Equals(String.Join("/", r.Systemguid, "extlogs", extLogDb.Path.Replace("\\", "/"), extLogDb.Filename)));
                string systemBasePathForContentType = null;
                // Only batch import logs and object logs have a target folder; any other content
                // type is reported and skipped.
                switch ((ExtlogdbHelper.ExtlogdbContentType)extLogDb.Logcontenttype)
                {
                    case ExtlogdbHelper.ExtlogdbContentType.BatchImportLog:
                        systemBasePathForContentType = r.Importlogdbaddress;
                        break;
                    case ExtlogdbHelper.ExtlogdbContentType.ObjectLog:
                        systemBasePathForContentType = r.Objectlogdbaddress;
                        break;
                    default:
                        break;
                }
                if (extLogDbBackup != null && !string.IsNullOrEmpty(systemBasePathForContentType))
                {
                    // Creates the target folder, the row's Path under the content type's base
                    // folder, before the file is opened.
                    clsHelper.GetDirectory(Path.Combine(systemBasePathForContentType, extLogDb.Path));
                    // FileMode.Create overwrites a file already at the target path.
                    using (FileStream fs1 = File.Open(Path.Combine(systemBasePathForContentType, extLogDb.Path, extLogDb.Filename), FileMode.Create))
                    {
                        extLogDbBackup.Extract(fs1);
                    }
                }
                else
                {
                    // When the content type is unknown, that warning is given even if the entry is
                    // also missing.
                    if (string.IsNullOrEmpty(systemBasePathForContentType))
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Contenttype für Datei {Path.Combine(extLogDb.Server, extLogDb.Path, extLogDb.Filename)} für externe Protokolldatenbank {extLogDb.Extlogdbid} konnte nicht ermittelt werden.", GlobalInformationEventOperationType.BACKUP);
                    }
                    else
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Datei {Path.Combine(extLogDb.Server, extLogDb.Path, extLogDb.Filename)} für externe Protokolldatenbank {extLogDb.Extlogdbid} existiert nicht und wurde daher nicht wiederhergestellt.", GlobalInformationEventOperationType.BACKUP);
                    }
                }
            }
        }
        /// <summary>
        /// Rewrites where the restored database says this system's files live: object log
        /// databases, import log databases, document versions and batch imports, in that order.
        /// Each update has its own unit of work and its own try blocks, so a failure is reported as
        /// ERROR and the next update still runs. None of these failures changes State.
        /// </summary>
        private void SetAllFilestoresForSystem(ZipFile zip, dtoRegisteredsystemsInformation r)
        {
            try
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"Setze Verzeichnisse für externe Objektprotokolldatenbanken aus System {r.Systemname}.", GlobalInformationEventOperationType.BACKUP);
                UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
                {
                    // This is run as native SQL through CreateSQLQuery, with table and column
                    // names as they are in the dwadmin schema.
                    string hql = @"UPDATE dwadmin.Extlogdb SET server=:storeAddress 
                                    WHERE Logcontenttype = :logContentType 
                                    AND Systemreference = :systemReferenceId";
                    IQuery q = _session.CreateSQLQuery(hql);
                    // Content type 1 is the object log, matching the ObjectLog branch used when
                    // extracting, so those rows get the object log address.
                    q.SetInt32("logContentType", 1);
                    q.SetInt32("systemReferenceId", r.Systemreferenceid);
                    q.SetString("storeAddress", r.Objectlogdbaddress);
                    // NHibernate query timeouts are in seconds, so each update may run for up to
                    // an hour.
                    q.SetTimeout(3600);
                    // An update failure is only reported; the remaining path updates for this
                    // system still run.
                    try
                    {
                        q.ExecuteUpdate();
                    }
                    catch (Exception ex)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Ausführen der Dokumentpfadkorrektur für das externe objectlog protokoll von system {r.Systemreferenceid}. Details:{ex}", GlobalInformationEventOperationType.BACKUP);
                    }
                }, IsolationLevel.ReadUncommitted);
            }
            catch (Exception ex)
            {
                // This outer catch sees failures raised outside the statement, by the unit of work
                // around it, while the inner catch sees failures of the statement itself.
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Setzen der neuen Dokumentpfad für das externe objectlog protokoll von system {r.Systemreferenceid} . Details:{ex}", GlobalInformationEventOperationType.BACKUP);
            }

            try
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"Setze Verzeichnisse für externe Importprotokolldatenbanken aus System {r.Systemname}.", GlobalInformationEventOperationType.BACKUP);
                UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
                {
                    string hql = @"UPDATE dwadmin.Extlogdb SET server=:storeAddress 
                                    WHERE Logcontenttype = :logContentType 
                                    AND Systemreference = :systemReferenceId";
                    IQuery q = _session.CreateSQLQuery(hql);
                    // Content type 2 is the import log and gets the import log address.
                    q.SetInt32("logContentType", 2);
                    q.SetInt32("systemReferenceId", r.Systemreferenceid);
                    q.SetString("storeAddress", r.Importlogdbaddress);
                    q.SetTimeout(3600);
                    try
                    {
                        q.ExecuteUpdate();
                    }
                    catch (Exception ex)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Ausführen der Dokumentpfadkorrektur für das externe import log protokoll von system {r.Systemreferenceid}. Details:{ex}", GlobalInformationEventOperationType.BACKUP);
                    }
                }, IsolationLevel.ReadUncommitted);
            }
            catch (Exception ex)
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Setzen der neuen Dokumentpfad für das externe import log protokoll von system {r.Systemreferenceid} . Details:{ex}", GlobalInformationEventOperationType.BACKUP);
            }

            try
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"Setze Verzeichnisse für Dokumente aus System {r.Systemname}.", GlobalInformationEventOperationType.BACKUP);
                UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
                {
                    // Every version of every object in this system is pointed to the new file
                    // store, including versions stored in the database.
                    string hql = @"UPDATE dwadmin.Versions SET server=:filestoreAddress FROM dwadmin.Versions v,dwadmin.OBJECTS o 
                                    WHERE v.Object = o.Objectid
                                    AND o.Systemreference = :systemReferenceId";
                    // The UPDATE ... FROM join form is passed to the database unchanged as native
                    // SQL.
                    IQuery q = _session.CreateSQLQuery(hql);
                    q.SetInt32("systemReferenceId", r.Systemreferenceid);
                    q.SetString("filestoreAddress", r.Filestoreaddress);
                    q.SetTimeout(3600);
                    try
                    {
                        q.ExecuteUpdate();
                    }
                    catch (Exception ex)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Ausführen der Dokumentpfadkorrektur. Details:{ex}", GlobalInformationEventOperationType.BACKUP);
                    }
                }, IsolationLevel.ReadUncommitted);
            }
            catch (Exception ex)
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Setzen der neuen Dokumentpfade. Details:{ex}", GlobalInformationEventOperationType.BACKUP);
            }
            try
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"Setze Verzeichnisse für Importe aus System {r.Systemname}.", GlobalInformationEventOperationType.BACKUP);
                UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
                {
                    // Unlike the three updates above, this is an HQL bulk update through
                    // CreateQuery against the mapped Batchimports entity.
                    string hql = "UPDATE Batchimports SET Server=:importstoreAddress WHERE Systemreference = :systemReferenceId";
                    IQuery query = _session.CreateQuery(hql);
                    query.SetInt32("systemReferenceId", r.Systemreferenceid);
                    query.SetString("importstoreAddress", r.Importstoreaddress);
                    query.SetTimeout(3600);
                    try
                    {
                        query.ExecuteUpdate();
                    }
                    catch (Exception ex)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Ausführen der Pfadkorrektur für Batchimporte. Details:{ex}", GlobalInformationEventOperationType.BACKUP);
                    }

                }, IsolationLevel.ReadUncommitted);
            }
            catch (Exception ex)
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Fehler beim Setzen der neuen Pfade für Bacthimporte. Details:{ex}", GlobalInformationEventOperationType.BACKUP);
            }
        }

        /// <summary>
        /// Restores one system's document files and batch import files. It loads the system's
        /// versions and extracts each document, with its preview and full text file, into
        /// Filestoreaddress; then it loads the batch imports and extracts them into
        /// Importstoreaddress. A missing entry only raises a warning, while an exception from a
        /// query, a folder or a file ends the restore through DoWork's catch.
        /// </summary>
        private void UnZipRegisteredSystem(ZipFile zip, dtoRegisteredsystemsInformation r)
        {

            List<Versions> versions = null;
            List<cyravik.Data.Dal.Batchimports> imports = null;

            // All versions of the system are loaded into memory with ReadUncommitted isolation
            // before any file is written.
            UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
            {
                string hql = @"SELECT v FROM Versions v, Objects o 
                                    WHERE v.Object = o.Objectid 
                                    AND o.Systemreference = :systemReferenceId";
                IQuery query = _session.CreateQuery(hql);
                query.SetInt32("systemReferenceId", r.Systemreferenceid);
                versions = query.List<Versions>().ToList();
            }, IsolationLevel.ReadUncommitted);

            // Versions stored in the database have no file to extract, so only the others are
            // restored.
            versions = versions.Where(x => x.Storedindb != true).ToList();

            RaiseBackupInformation(GlobalInformationEventMessageType.INFO, $"{versions.Count} Dokumente in System {r.Systemname} gefunden.", GlobalInformationEventOperationType.BACKUP);

            foreach (Versions v in versions)
            {

                // Each lookup scans the archive's entries from the start, so the work grows with
                // the number of versions times the number of entries. For Systemguid g1, Path
                // "a\b" and Filename "1.pdf", the entry sought is "g1/docs/a/b/1.pdf".
                ZipEntry? documentBackup = zip.FirstOrDefault(e => e.FileName.Equals(String.Join("/", (r.Systemguid), "docs", v.Path.Replace("\\", "/"), v.Filename)));
                if (documentBackup != null)
                {
                    // The folder structure of Path is recreated under the system's file store, and
                    // FileMode.Create replaces a file already there.
                    clsHelper.GetDirectory(Path.Combine(r.Filestoreaddress, v.Path));
                    using (FileStream fs1 = File.Open(Path.Combine(r.Filestoreaddress, v.Path, v.Filename), FileMode.Create))
                    {
                        documentBackup.Extract(fs1);
                    }
                }
                else
                {
                    // The warning names the file by its stored Server location, not by the target
                    // file store.
                    RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Datei {Path.Combine(v.Server, v.Path, v.Filename)} für Dokument {v.Versionid} existiert nicht und wurde daher nicht wiederhergestellt.", GlobalInformationEventOperationType.BACKUP);
                }
                // Preview and full text files live in the same folder as the document and are
                // restored only when the version names one.
                if (!string.IsNullOrEmpty(v.Previewfilename))
                {
                    // Preview entries use the same "docs" path as the document, only with
                    // Previewfilename.
                    ZipEntry? previewBackup = zip.FirstOrDefault(e => e.FileName.Equals(String.Join("/", (r.Systemguid), "docs", v.Path.Replace("\\", "/"), v.Previewfilename)));
                    if (previewBackup != null)
                    {
                        clsHelper.GetDirectory(Path.Combine(r.Filestoreaddress, v.Path));
                        using (FileStream fs1 = File.Open(Path.Combine(r.Filestoreaddress, v.Path, v.Previewfilename), FileMode.Create))
                        {
                            previewBackup.Extract(fs1);
                        }
                    }
                    else
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Preview-Datei {Path.Combine(v.Server, v.Path, v.Filename)} für Dokument {v.Versionid} existiert nicht im Backup und wurde daher nicht wiederhergestellt.", GlobalInformationEventOperationType.BACKUP);
                    }
                }
                // A full text name of "B" means no index file was written, so nothing is looked up
                // for it.
                if (!string.IsNullOrEmpty(v.Fulltextfilename) && !v.Fulltextfilename.Equals("B"))
                {
                    //indexfilename with value B = _all_ no index file created and no backup it needed
                    ZipEntry? indexBackup = zip.FirstOrDefault(e => e.FileName.Equals(String.Join("/", (r.Systemguid), "docs", v.Path.Replace("\\", "/"), v.Fulltextfilename)));
                    if (indexBackup != null)
                    {
                        clsHelper.GetDirectory(Path.Combine(r.Filestoreaddress, v.Path));
                        using (FileStream fs1 = File.Open(Path.Combine(r.Filestoreaddress, v.Path, v.Fulltextfilename), FileMode.Create))
                        {
                            indexBackup.Extract(fs1);
                        }
                    }
                    else
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Index-Datei {Path.Combine(v.Server, v.Path, v.Fulltextfilename)} für Dokument {v.Versionid} existiert nicht im Backup und wurde daher nicht wiederhergestellt.", GlobalInformationEventOperationType.BACKUP);
                    }
                }
            }

            UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
                 {
                     var c = _session.CreateCriteria<cyravik.Data.Dal.Batchimports>();
                     // The filter compares against a mapped entity, so only its identifier needs
                     // to match the system reference.
                     c.Add(Restrictions.Eq("Systemreference", StaticObjects.AutoMapperInstance.Map<dtoRegisteredsystemsInformation, Registeredsystems>(r)));
                     imports = c.List<cyravik.Data.Dal.Batchimports>().ToList();
                 }, IsolationLevel.ReadUncommitted);
            // Import entries sit under "<Systemguid>/import/" with the stored Path and Filename
            // and are written below Importstoreaddress.
            foreach (cyravik.Data.Dal.Batchimports i in imports)
            {
                ZipEntry? importBackup = zip.FirstOrDefault(e => e.FileName.Equals(String.Join("/", (r.Systemguid), "import", i.Path.Replace("\\", "/"), i.Filename)));
                if (importBackup != null)
                {
                    clsHelper.GetDirectory(Path.Combine(r.Importstoreaddress, i.Path));
                    using (FileStream fs1 = File.Open(Path.Combine(r.Importstoreaddress, i.Path, i.Filename), FileMode.Create))
                    {
                        importBackup.Extract(fs1);
                    }
                }
                else
                {
                    RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Datei {Path.Combine(i.Server, i.Path, i.Filename)} für Import {i.Batchimportid} existiert nicht und wurde nicht gesichert.", GlobalInformationEventOperationType.BACKUP);
                }
            }
        }

        /// <summary>
        /// Called first in DoWork. It returns false on the first failed check or on any exception,
        /// after reporting the reason as ERROR to listeners and to the server log.
        /// </summary>
        private bool ValidateRestoreOperation()
        {
            // Checks run in order and each runs only while all earlier ones passed, so only the
            // first failure is reported.
            bool ok = _instruction != null;
            try
            {
                if (!ok)
                {
                    RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"No valid backup instruction has been specified.", GlobalInformationEventOperationType.BACKUP);
                    _serverLog.ErrorFormat("No valid backup instruction has been specified.");
                }
                if (ok)
                {
                    // Reads the archive's BackupInformation.json through the global backup manager
                    // only to confirm that the file exists and the JSON deserializes; the
                    // instruction it returns is discarded.
                    ok &= StaticObjects.GlobalBackupManager.BackupInstanceReadBackupFile(_instruction.Name) != null;
                    if (!ok)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Can not read backupfile {_instruction.Name}", GlobalInformationEventOperationType.BACKUP);
                        _serverLog.ErrorFormat("Can not read backupfile {0}", _instruction.Name);
                    }
                }
                if (ok)
                {
                    // Cancreatedatabase comes from the database manager's information and is
                    // checked before anything is changed.
                    ok &= StaticObjects.GlobalDatabaseManager.DatabaseInformation.Cancreatedatabase;
                    if (!ok)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Restoring database is not possible. Please check connectionstring for database {StaticObjects.GlobalDatabaseManager.DatabaseInformation.Name}", GlobalInformationEventOperationType.BACKUP);
                        _serverLog.ErrorFormat("Restoring database is not possible. Please check connectionstring for database {0}", StaticObjects.GlobalDatabaseManager.DatabaseInformation.Name);
                    }
                }
                if (ok)
                {
                    // The same BinaryFolder is later used to build the restore tool's process.
                    ok &= StaticObjects.GlobalDatabaseManager.CheckDatabaseTools(_instruction.BinaryFolder); 
                    if (!ok)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Could not find valid databasetools in {_instruction.BinaryFolder}", GlobalInformationEventOperationType.BACKUP);
                        _serverLog.ErrorFormat("Could not find valid databasetools in {0}", _instruction.BinaryFolder);
                    }
                }
                if (ok)
                {
                    // Example: TempSpaceNeeded "1000" with a free space of 1000 fails, and 1001
                    // passes. A value that is not a non-negative number makes Convert.ToUInt64
                    // throw, and the catch below turns that into a failed validation.
                    ulong freeSpaceTempFolder = 0;
                    if (clsHelper.GetFreeSpaceForDirectory(_instruction.TempFolder, out freeSpaceTempFolder))
                    {
                        // The free space must be strictly greater than the requirement; if it
                        // cannot be read, the check is skipped with a warning and counts as
                        // passed.
                        ok &= freeSpaceTempFolder > Convert.ToUInt64(_instruction.TempSpaceNeeded);
                    }
                    else
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.WARN, $"Could not check free space for temporary folder {_instruction.TempFolder}", GlobalInformationEventOperationType.BACKUP);
                        _serverLog.WarnFormat("Could not check free space for temporary folder {0}", _instruction.TempFolder);
                    }
                    if (!ok)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Not enough space in Temporary folder {_instruction.TempFolder}", GlobalInformationEventOperationType.BACKUP);
                        _serverLog.ErrorFormat("Not enough space in Temporary folder {0}", _instruction.TempFolder);
                    }
                }
                // Target folders are checked only when files are restored, yet log databases are
                // extracted to these folders either way.
                if (ok && _instruction.IncludeFilesytem)
                {
                    // The constructor already checked the temp folder; it is touched again here,
                    // just before the system folders.
                    ok &= clsHelper.GetAndTouchDirectory(_instruction.TempFolder);
                    if (!ok)
                    {
                        RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Could access or write in temporary Folder: {_instruction.TempFolder}", GlobalInformationEventOperationType.BACKUP);
                        _serverLog.ErrorFormat("Could access or write in temporary Folder: {0}", _instruction.TempFolder);
                    }
                    if (ok)
                    {
                        foreach (var s in _instruction.RegisteredSystemsInformation)
                        {
                            // All four folders are created or touched before the result is
                            // checked; the loop stops at the first system with a failure.
                            ok &= clsHelper.GetAndTouchDirectory(s.Filestoreaddress);
                            ok &= clsHelper.GetAndTouchDirectory(s.Objectlogdbaddress);
                            ok &= clsHelper.GetAndTouchDirectory(s.Importstoreaddress);
                            ok &= clsHelper.GetAndTouchDirectory(s.Importlogdbaddress);
                            if (!ok)
                            {
                                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Could create folders for System: {s.Systemname}({s.Systemguid})", GlobalInformationEventOperationType.BACKUP);
                                _serverLog.ErrorFormat("Could create folders for System: {0}({1})", s.Systemname, s.Systemguid);
                                break;
                            }
                        }
                    }
                }

            } catch (Exception e)
            {
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, $"Undefined error while checking restore operation.", GlobalInformationEventOperationType.BACKUP);
                _serverLog.Error("Undefined error while checking restore operation.",e);
                // An exception from any check makes the whole validation fail after it is
                // reported.
                ok = false;
            }
            return ok;
        }



    }
}
