/*
 * Runs one server backup on a BackgroundWorker, packing the database dump, each registered
 * system's external log database files and, optionally, its document and import files into a
 * single zip archive that may be split into parts, together with a JSON summary and the backup's
 * own log. The constructor settles the temp folder, the per-backup logger and the worker, and
 * Start runs BackupWorker_DoWork. That method moves the shared State through INITIALIZED,
 * DATABASE, EXTLOGDBS and FILESYSTEM, and each stage runs only if the previous one left its own
 * state. A step that sets ERROR or ABORT instead skips the remaining stages, but unless an
 * exception escapes, the archive and the JSON summary are still written. Messages pass through
 * RaiseBackupInformation to the per-backup log and BackupInformationEvent, and RunWorkerCompleted
 * then disposes that logger, clears the temp files and sets BackupManager back to Ready.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using cyravik.Contract.Common;
using System.Reflection;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Services.Helper;
using NHibernate.Linq;
using System.Data;
using cyravik.Data.Dal;
using System.ComponentModel;
using ServiceStack;
using System.Diagnostics;
using Ionic.Zip;
using cyravik.Licensing;
using cyravik.Services.Common;
using log4net;
using cyravik.Contract.Dto;
using cyravik.Services.Maintenance.Database;
using System.Text;
using System.Threading;

namespace cyravik.Services.Maintenance.Backup
{
    /// <summary>
    /// Holds the per-run state that the worker stages hand to each other in order: the instruction,
    /// the derived file names, the logger and the zip progress counters.
    /// </summary>
    public class BackupInstance
    {

        /// <summary>
        /// Server-wide log shared by the class. State changes and failures go here as well as to
        /// the per-backup log, and it is the only log left when the per-backup logger could not be
        /// created.
        /// </summary>
        protected ILog _serverLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private BackgroundWorker _backupWorker;
        private string _loggerName;
        private string _logFile;
        /// <summary>
        /// Stem for every file of this run. For a name "nightly" the run uses
        /// TempFolder\nightly.bak and TempFolder\nightly.log, the archive
        /// BackupFolder\nightly.dvServerBackup and the summary BackupStoreFolder\nightly.json, and
        /// cleanup matches TempFolder\nightly.*.
        /// </summary>
        private string _backupFilename;
        /// <summary>
        /// Target path handed to the database backup process; BackupDatabase later adds the file it
        /// finds there to the archive.
        /// </summary>
        private string _fullBackupFilename;
        private DateTime _backupCreated;
        /// <summary>
        /// Null until the constructor creates it. RaiseBackupInformation dereferences it, so the
        /// code checks it before raising while it may still be null.
        /// </summary>
        private ILog _backupLog;
        private dvBackupInstruction _instruction;
        private DatabaseManager _dm;
        private DatabaseInformation _di;
        /// <summary>
        /// Non-null only while BackupDatabase runs; its finally block closes the process and resets
        /// the field.
        /// </summary>
        private Process _databaseBackupProcess;

        // Keep track of the number of files being zipped.
        private int _totalEntries = 0;
        /// <summary>
        /// Count of entries written so far in the current zip save, which ZipSaveProgress turns
        /// into a percentage.
        /// </summary>
        private int _currentEntrie = 0;
        /// <summary>
        /// Highest percentage already reported, so that each whole percent is raised at most once.
        /// </summary>
        private int _lastProgress = 0;
        /// <summary>
        /// Raised synchronously on the thread that produced the message: the worker thread, or a
        /// thread of the backup process's output redirection.
        /// </summary>
        public event BackupInformationEventHandler BackupInformationEvent;

        private BackupState _state = BackupState.CREATED;
        /// <summary>
        /// Guards _state, because the worker thread, the process output threads and callers on
        /// other threads all read or set State.
        /// </summary>
        private readonly object lockState = new object();

        /// <summary>
        /// Does not throw. Any failure, including the temp folder exception thrown inside, ends in
        /// the outer catch, which leaves State at ERROR and logs the error. Callers should check
        /// State before calling Start.
        /// </summary>
        public BackupInstance(dvBackupInstruction instruction)
        {
            try
            {
                _instruction = instruction;
                _backupCreated = DateTime.Now;
                _backupFilename = instruction.Name;
                try
                {
                    // Any exception from this check switches to the fallback temp folder below.
                    clsHelper.GetDirectory(_instruction.TempFolder);
                }
                catch (Exception)
                {
                    try
                    {
                        // Fallback order: the configured TempDirectory setting first, then a
                        // folder under the system temp path named after the directory that holds
                        // the executing assembly. For an assembly in C:\app\bin that gives
                        // %TEMP%\bin.
                        _instruction.TempFolder = StaticObjects.CurrentSettings.CurrentBaseSettings.TempDirectory;
                        if (string.IsNullOrEmpty(_instruction.TempFolder))
                            _instruction.TempFolder = Path.Combine(Path.GetTempPath(), new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.Name);
                        clsHelper.GetDirectory(_instruction.TempFolder);
                    }
                    catch (Exception)
                    {
                        State = BackupState.ERROR;
                        // Caught by the outer catch below. _backupLog is still null at this point,
                        // so only the server log records the failure.
                        throw new Exception("Error initialising temp folder " + _instruction.TempFolder);
                    }
                }
                // Derived only after the temp folder is final, so the .bak and .log paths point to
                // the folder that was actually created.
                _fullBackupFilename = Path.Combine(_instruction.TempFolder, _backupFilename + ".bak");
                _loggerName = string.Format("{0}-{1}", instruction.Id, instruction.Name);
                _logFile = Path.Combine(instruction.TempFolder, string.Format("{0}.log", _backupFilename));
                // The logger name joins the instruction Id and Name, for example "7-nightly", and
                // the log file sits in the temp folder, where ClearTempFiles later deletes it or
                // keeps it.
                _backupLog = LogHelper.CreateLogger(_loggerName, _logFile);
                _backupWorker = new BackgroundWorker();
                // This only allows CancelAsync to be called. BackgroundWorker leaves it to the
                // DoWork code to check CancellationPending.
                _backupWorker.WorkerSupportsCancellation = true;
                _backupWorker.DoWork += BackupWorker_DoWork;
                _backupWorker.RunWorkerCompleted += BackupWorker_RunWorkerCompleted;
                _dm = StaticObjects.GlobalDatabaseManager;
                _di = _dm.DatabaseInformation;
                _databaseBackupProcess = null;
                // Reached only if every step above succeeded. Start's stage chain begins only from
                // INITIALIZED.
                State = BackupState.INITIALIZED;
            }
            catch (Exception ex)
            {
                State = BackupState.ERROR;
                // While the per-backup logger is missing, RaiseBackupInformation would dereference
                // null, so the error goes only to the server log below.
                if (_backupLog != null)
                {
                    RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, GlobalInformationEventOperationType.BACKUP, string.Format("Error while initializing backup {0}. Exception: {1}", _instruction != null ? _instruction.Name : "UNKNOWN", ex.ToString()));
                }
                _serverLog.Error(string.Format("Error while initializing backup {0}", _instruction != null ? _instruction.Name : "UNKNOWN"), ex);
            }
        }

        /// <summary>
        /// Every change is logged with its old and new value, and the event handlers run while the
        /// lock is held.
        /// </summary>
        public BackupState State
        {
            private set
            {
                lock (lockState)
                {
                    // The same null guard as in the constructor: state changes made before the
                    // per-backup logger exists reach only the server log.
                    if (_backupLog != null)
                        RaiseBackupInformation(GlobalInformationEventMessageType.DEBUG, GlobalInformationEventOperationType.BACKUP, string.Format("Backup {0} changed state from {1} to {2}", _instruction != null ? _instruction.Name : "UNKNOWN", _state, value));
                    _serverLog.DebugFormat("Backup {0} changed state from {1} to {2}", _instruction != null ? _instruction.Name : "UNKNOWN", _state, value);
                    _state = value;
                }
            }

            get
            {
                lock (lockState)
                {
                    return _state;
                }
            }
        }
        #region EventHandling
        /// <summary>
        /// Progress defaults to 0. Only ZipSaveProgress passes a real percentage.
        /// </summary>
        protected virtual void RaiseBackupInformation(GlobalInformationEventMessageType type, GlobalInformationEventOperationType operation, string message, int progress = 0)
        {
            RaiseBackupInformation(new GlobalInformationEventArgs { Message = message, MessageType = type, OperationType = operation, Progress = progress });
        }

        protected virtual void RaiseBackupInformation(GlobalInformationEventArgs e)
        {
            // PROGRESS and any other type without a case of its own fall to default and are logged
            // as Info.
            switch (e.MessageType)
            {
                case GlobalInformationEventMessageType.ERROR:
                    _backupLog.Error(e.Message);
                    break;
                case GlobalInformationEventMessageType.INFO:
                    _backupLog.Info(e.Message);
                    break;
                case GlobalInformationEventMessageType.DEBUG:
                    _backupLog.Debug(e.Message);
                    break;
                case GlobalInformationEventMessageType.WARN:
                    _backupLog.Warn(e.Message);
                    break;
                default:
                    _backupLog.Info(e.Message);
                    break;
            }

            // The message is written to the log before subscribers are notified, so it is logged
            // even when no handler is attached.
            BackupInformationEvent?.Invoke(this, e);
        }
        #endregion

        #region processhandling
        /// <summary>
        /// Blank lines from the backup process are dropped. The rest is logged as INFO under
        /// BACKUP_DATABASE.
        /// </summary>
        private void StandardOutputHandler(object sendingProcess, DataReceivedEventArgs data)
        {
            if (!string.IsNullOrWhiteSpace(data.Data))
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, GlobalInformationEventOperationType.BACKUP_DATABASE, data.Data);
        }

        /// <summary>
        /// Lines from the error stream are logged with the same INFO type as standard output, so a
        /// failure shows up through the exit code check in BackupDatabase rather than through this
        /// level.
        /// </summary>
        private void ErrorOutputHandler(object sendingProcess, DataReceivedEventArgs data)
        {
            if (!string.IsNullOrWhiteSpace(data.Data))
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, GlobalInformationEventOperationType.BACKUP_DATABASE, data.Data);
        }
        #endregion

        #region Backup
        /// <summary>
        /// The manager is marked as busy before the worker starts; BackupWorker_RunWorkerCompleted
        /// sets it back to Ready. RunWorkerAsync throws InvalidOperationException if the worker is
        /// still busy, so Start must not overlap with a running backup.
        /// </summary>
        public void Start()
        {
            BackupManager.Instance.OperationState = BackupManagerOperationState.Backup;
            _backupWorker.RunWorkerAsync();
        }

        public void Cancel()
        {
            _backupWorker.CancelAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread. It validates the folders, collects the system statistics,
        /// runs the stages in their fixed order and then saves the archive and the JSON summary.
        /// Any exception that escapes ends as ERROR, and the archive may then never be written.
        /// </summary>
        private void BackupWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Set before validation, so the summary carries a start time even when validation
                // fails.
                _instruction.BackupStarted = DateTime.Now;
                try
                {
                    // A missing or uncreatable store folder only sets ERROR here. Execution goes
                    // on, and the stage checks below then skip all stages.
                    clsHelper.GetDirectory(_instruction.BackupStoreFolder);
                }
                catch (Exception)
                {
                    State = BackupState.ERROR;
                }

                try
                {
                    clsHelper.GetDirectory(_instruction.TempFolder);
                }
                catch (Exception)
                {
                    try
                    {
                        // The same fallback order as in the constructor, in case the temp folder
                        // has disappeared between construction and start.
                        _instruction.TempFolder = StaticObjects.CurrentSettings.CurrentBaseSettings.TempDirectory;
                        if (string.IsNullOrEmpty(_instruction.TempFolder))
                            _instruction.TempFolder = Path.Combine(Path.GetTempPath(), new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.Name);
                        clsHelper.GetDirectory(_instruction.TempFolder);
                    }
                    catch (Exception)
                    {
                        State = BackupState.ERROR;
                    }
                }

                try
                {
                    clsHelper.GetDirectory(_instruction.BackupFolder);
                }
                catch (Exception)
                {
                    State = BackupState.ERROR;
                }

                if (_instruction == null)
                {
                    State = BackupState.ERROR;
                }

                // An ERROR from any check above is only logged. The stage checks further down see
                // ERROR and skip every stage, but the archive with its summary and log is still
                // assembled.
                if (State == BackupState.ERROR)
                {
                    _backupLog.Error("Error validating backupinstruction. Backup canceled.");
                    _serverLog.Error("Error validating backupinstruction. Backup canceled.");
                }

                using (var zip = new ZipFile())
                {
                    // PartSize is in megabytes. A PartSize of 100 gives 104857600-byte segments,
                    // and 0 leaves the archive in one piece.
                    zip.MaxOutputSegmentSize = _instruction.PartSize * 1024 * 1024;
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    // With InvokeErrorEvent, a file that fails while saving is handed to ZipError
                    // instead of making Save throw directly.
                    zip.ZipErrorAction = ZipErrorAction.InvokeErrorEvent;
                    zip.SaveProgress += ZipSaveProgress;
                    zip.ZipError += ZipError;

                    List<Registeredsystems> systems = null;

                    // Loads every registered system in its own read-uncommitted unit of work, so
                    // the statistics and stages below see each system even while writes are still
                    // in progress.
                    UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
                    {
                        var registeredSystemCriteria = _session.CreateCriteria<Registeredsystems>();
                        systems = registeredSystemCriteria.List<Registeredsystems>().ToList();
                    }, System.Data.IsolationLevel.ReadUncommitted);

                    // The rest of the run works on these DTOs only. They are serialized into the
                    // summary and they drive the external log and file system stages.
                    _instruction.RegisteredSystemsInformation = StaticObjects.AutoMapperInstance.Map<List<dtoRegisteredsystemsInformation>>(systems);

                    UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
                    {
                        var dummyBusiness = new BusinessConnector(_session);
                        _instruction.RegisteredSystemsInformation.ForEach(r =>
                        {
                            // The DTOs end up in BackupInformation.json inside the archive and in
                            // the separate JSON file, so the password field is emptied before
                            // serialization.
                            r.Defaultpassword = string.Empty;
                            // Object, version and storage figures are gathered for each system
                            // through a BusinessConnector on a separate session.
                            r.ObjectCount = dummyBusiness.Statistics.GetTotalObjectsCount(r.Systemreferenceid);
                            r.DocumentCount = dummyBusiness.Statistics.GetTotalVersionsCount(r.Systemreferenceid);
                            r.DocumentSpace = dummyBusiness.Statistics.GetTotalDocsSpace(r.Systemreferenceid);
                        });
                    }, System.Data.IsolationLevel.ReadUncommitted);
                    

                    // Stage chain: each stage first sets its own state, so the next check passes
                    // only if that stage ended without setting ERROR or ABORT. A database failure
                    // therefore skips both the external log and the file system stage.
                    if (State == BackupState.INITIALIZED)
                        BackupDatabase(zip);

                    if (State == BackupState.DATABASE)
                        BackupExtLogDbs(zip);

                    if (State == BackupState.EXTLOGDBS)
                        BackupFilesystem(zip);

                    _instruction.BackupEnded = DateTime.Now;
                    // This is evaluated before zip.Save. An error raised by ZipError during saving
                    // therefore does not show up in the archived copy of the JSON summary.
                    _instruction.Successful = State != BackupState.ERROR && State != BackupState.ABORT;
                    // The summary and the log file are added as the last entries. The log is read
                    // during Save, so it holds the messages written up to that point.
                    zip.AddEntry("BackupInformation.json", _instruction.ToJson(), Encoding.UTF8);
                    zip.AddFile(_logFile, "log");
                    // AddFile calls above only register entries; the files are read here. Read
                    // failures during this call reach ZipError, and so do failures of the log file
                    // being written at the same time.
                    zip.Save(Path.Combine(_instruction.BackupFolder, _backupFilename + ".dvServerBackup"));
                    // Recomputed after Save, so a ZipError raised while saving marks the run as
                    // failed in the separate JSON file.
                    _instruction.Successful = State != BackupState.ERROR && State != BackupState.ABORT;
                    var JSONFilename = Path.Combine(_instruction.BackupStoreFolder, _backupFilename + ".json");
                    _instruction.BackupEnded = DateTime.Now;
                    // Written to BackupStoreFolder rather than next to the archive in
                    // BackupFolder, with the end time taken once more after the save.
                    File.WriteAllText(JSONFilename, _instruction.ToJson());
                }

                // FINISHED is set only when no stage or save error changed the state. ERROR and
                // ABORT stay as they are.
                if (State != BackupState.ABORT && State != BackupState.ERROR)
                {
                    State = BackupState.FINISHED;
                }
            }
            catch (Exception ex)
            {
                State = BackupState.ERROR;
                _backupLog.Error("Unknown Error while running backupworker.", ex);
                _serverLog.Error("Unknown Error while running backupworker.", ex);
            }

        }



        /// <summary>
        /// Runs after DoWork, whatever its outcome, because DoWork catches every exception itself.
        /// </summary>
        private void BackupWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The per-backup logger writes to the .log file that ClearTempFiles may delete, so it
            // is disposed first.
            LogHelper.DisposeLogger(_loggerName);
            ClearTempFiles();
            BackupManager.Instance.OperationState = BackupManagerOperationState.Ready;
        }

        /// <summary>
        /// Deletes TempFolder\&lt;name&gt;.* files such as the database dump. After ERROR or ABORT
        /// the .log file is kept for inspection, and everything else is deleted in either case.
        /// </summary>
        private void ClearTempFiles()
        {
            try
            {
                var di = new DirectoryInfo(_instruction.TempFolder);
                if (di.Exists)
                {
                    // The pattern also matches other files that start with the same name and a
                    // dot, such as "nightly.old.bak" for a backup named "nightly".
                    var files = di.GetFiles(_backupFilename + ".*").ToList();
                    foreach (var f in files)
                    {
                        try
                        {
                            // Example: with State FINISHED, both nightly.bak and nightly.log are
                            // deleted; with State ERROR, only nightly.bak is deleted.
                            if (!f.Extension.EqualsIgnoreCase(".log") || (State != BackupState.ERROR && State != BackupState.ABORT))
                                f.Delete();
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be deleted is logged as a warning and the loop
                            // goes on with the remaining files.
                            _serverLog.Warn("Could not delete temporary file " + f.FullName, ex);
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
        /// Runs the external database backup process, waits for it and then adds the resulting .bak
        /// file to the archive under "database". ERROR or ABORT stops the stage chain in DoWork.
        /// </summary>
        private void BackupDatabase(ZipFile zip)
        {
            State = BackupState.DATABASE;
            // The process is set up by DatabaseManager from the binary folder, the target file and
            // the temp folder. This method only starts it, watches it and checks its exit code.
            _databaseBackupProcess = _dm.GetBackupProcess(_instruction.BinaryFolder, _fullBackupFilename, _instruction.TempFolder);
            try
            {
                try
                {
                    // The handlers are attached before Start and the asynchronous reads begin
                    // right after it. The output and error events only fire once
                    // BeginOutputReadLine and BeginErrorReadLine have been called.
                    _databaseBackupProcess.ErrorDataReceived += ErrorOutputHandler;
                    _databaseBackupProcess.OutputDataReceived += StandardOutputHandler;
                    _databaseBackupProcess.Start();
                    _databaseBackupProcess.BeginOutputReadLine();
                    _databaseBackupProcess.BeginErrorReadLine();
                    // A positive Timeout is in milliseconds. When it elapses the process is
                    // killed and the timeout lands in the generic catch as ERROR.
                    if (_instruction.Timeout > 0)
                    {
                        if (!_databaseBackupProcess.WaitForExit(_instruction.Timeout))
                        {
                            _databaseBackupProcess.Kill();
                            _databaseBackupProcess.WaitForExit();
                            throw new TimeoutException("Database backup timed out after " + _instruction.Timeout + " ms");
                        }
                    }
                    else
                        _databaseBackupProcess.WaitForExit();
                    RaiseBackupInformation(GlobalInformationEventMessageType.INFO, GlobalInformationEventOperationType.BACKUP_DATABASE, string.Format("Database backup successful. Exitcode {0}", _databaseBackupProcess.ExitCode));
                    // A non-zero exit code becomes an exception, so the catch below sets ERROR.
                    // For example, exit code 1 yields the message "Exitcode 1".
                    if (_databaseBackupProcess.ExitCode != 0)
                        throw new Exception("Exitcode " + _databaseBackupProcess.ExitCode.ToString());
                }
                catch (ThreadAbortException)
                {
                    // A thread abort is recorded as ABORT rather than ERROR, and the process is
                    // killed only if it is still running.
                    State = BackupState.ABORT;
                    if (!_databaseBackupProcess.HasExited)
                        _databaseBackupProcess.Kill();
                }
                catch (Exception ex)
                {
                    State = BackupState.ERROR;
                    RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, GlobalInformationEventOperationType.BACKUP_DATABASE, string.Format("Database backup failed:{0}", ex.ToString()));
                }
            }
            finally
            {
                // Close releases the process handle and the redirected streams. The field is
                // cleared so that no later code touches the closed process.
                _databaseBackupProcess.Close();
                _databaseBackupProcess = null;

                // This sits in the finally block, so the dump file is checked however the process
                // ended, including after a timeout or a non-zero exit code.
                try
                {
                    // Add Database
                    if (!string.IsNullOrEmpty(_fullBackupFilename))
                    {
                        var fi = new FileInfo(_fullBackupFilename);
                        if (fi.Exists)
                        {
                            // An empty dump counts as a failure even when the process reported
                            // success. The file is deleted so it does not stay in the temp folder.
                            if (fi.Length == 0)
                            {
                                State = BackupState.ERROR;
                                fi.Delete();
                                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, GlobalInformationEventOperationType.BACKUP_DATABASE, "Database backup failed. Created 0kb backup file.");
                            }
                            else
                            {
                                // The dump size in bytes is kept as a string in the instruction,
                                // so it ends up in the JSON summary.
                                _instruction.TempSpaceNeeded = fi.Length.ToString();
                                zip.AddFile(_fullBackupFilename, "database");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    State = BackupState.ERROR;
                    RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, GlobalInformationEventOperationType.BACKUP_DATABASE, string.Format("Database backup failed with completed with code:{0}", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Queries the external log database records of one system and adds each readable file
        /// under "&lt;Systemguid&gt;\extlogs\&lt;Path&gt;" in the archive. Problems only produce
        /// warnings or debug messages and never change State.
        /// </summary>
        private void ZipExtLogDbFiles(ZipFile zip, dtoRegisteredsystemsInformation r)
        {
            List<cyravik.Data.Dal.Extlogdb> extLogDbs = null;
            // For Systemguid "g1", a record with Path "logs\a" and Filename "x.db" is stored in
            // the archive as g1\extlogs\logs\a\x.db, because AddFile keeps the file's own name
            // under the given archive folder.
            var extLogsBasePath = Path.Combine(r.Systemguid, "extlogs");

            UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
            {
                string hqlCount = @"SELECT e FROM Extlogdb e
                                    WHERE e.Systemreference = :systemReferenceId";

                IQuery sqlQuery = _session.CreateQuery(hqlCount)
                                                   .SetInt32("systemReferenceId", r.Systemreferenceid);
                extLogDbs = sqlQuery.List<Extlogdb>().ToList();
            }, System.Data.IsolationLevel.ReadUncommitted);

            RaiseBackupInformation(
                        GlobalInformationEventMessageType.INFO,
                        GlobalInformationEventOperationType.BACKUP,
                        string.Format("{0} externe Protokolldatenbanken in System {1} gefunden.", extLogDbs.Count, r.Systemname));

            foreach (var e in extLogDbs)
            {
                // All three parts are needed to build a source path. A record missing any of them
                // is only reported at DEBUG level.
                if (!string.IsNullOrEmpty(e.Server) && (! string.IsNullOrEmpty(e.Path)) && (! string.IsNullOrEmpty(e.Filename)))
                {

                    // Path.Combine drops the earlier parts when a later part is rooted, so an
                    // absolute Path ignores Server.
                    if (Path.Combine(e.Server, e.Path, e.Filename).IsAccessibleFilePath())
                    {
                        try
                        {
                            // Exceptions here come only from registering the entry, such as a
                            // duplicate name in the archive. The file content is read only during
                            // Save, where failures go to ZipError.
                            zip.AddFile(Path.Combine(e.Server, e.Path, e.Filename), Path.Combine(extLogsBasePath, e.Path));
                        }
                        catch (Exception ex)
                        {
                            RaiseBackupInformation(
                                        GlobalInformationEventMessageType.WARN,
                                        GlobalInformationEventOperationType.BACKUP,
                                        string.Format("Externe Protokolldatenbank {0} konnte nicht gelesen werden. Möglicherweise ist die Datei beschädigt. Details:{1}",
                                                        Path.Combine(e.Server, e.Path, e.Filename),
                                                        ex.ToString()));
                        }
                    }
                    else
                    {
                        RaiseBackupInformation(
                                        GlobalInformationEventMessageType.WARN,
                                        GlobalInformationEventOperationType.BACKUP,
                                        string.Format("Externe Protokolldatenbank {0} existiert nicht oder die datei konnte nicht gelesen werden. Datei wird nicht mitgesichert.",
                                                        Path.Combine(e.Server, e.Path, e.Filename)));
                    }

                }
                else
                {
                    RaiseBackupInformation(
                                    GlobalInformationEventMessageType.DEBUG,
                                    GlobalInformationEventOperationType.BACKUP,
                                    string.Format("Ablageort für Externe Protokolldatenbank {0} konnte nicht aufgelöst werden.",
                                        "Server:" + (e.Server == null ? "" : e.Server) +
                                        " Path:" + (e.Path == null ? "" : e.Path) +
                                        " File:" + (e.Filename == null ? "" : e.Filename)));
                }
            }
        }


        /// <summary>
        /// Sets FILESYSTEM even when file backup is turned off, so DoWork's final check still
        /// treats the stage as completed.
        /// </summary>
        private void BackupFilesystem(ZipFile zip)
        {
            State = BackupState.FILESYSTEM;
            if (_instruction.IncludeFilesytem)
            {
                RaiseBackupInformation(
                        GlobalInformationEventMessageType.INFO,
                        GlobalInformationEventOperationType.BACKUP,
                        _instruction.RegisteredSystemsInformation.Count.ToString() + " Systeme gefunden. Dateibackup wird gestartet.");
                // The systems are processed one after another. Each one queries its versions and
                // imports and registers their files in the same archive.
                _instruction.RegisteredSystemsInformation.ForEach(x => ZipRegisteredSystem(zip, x));
            }
            else
                RaiseBackupInformation(GlobalInformationEventMessageType.INFO, GlobalInformationEventOperationType.BACKUP, string.Format("Dateibackup von {0} Systemen wird übersprungen", _instruction.RegisteredSystemsInformation.Count));
        }

        /// <summary>
        /// Sets EXTLOGDBS before any system is processed. Per-file problems inside ZipExtLogDbFiles
        /// only produce warnings, so this stage on its own never stops the chain.
        /// </summary>
        private void BackupExtLogDbs(ZipFile zip)
        {
            State = BackupState.EXTLOGDBS;
            RaiseBackupInformation(
                        GlobalInformationEventMessageType.INFO,
                        GlobalInformationEventOperationType.BACKUP,
                        _instruction.RegisteredSystemsInformation.Count.ToString() + " Systeme gefunden. Backup der Protokolldatenbanken wird gestartet.");
            _instruction.RegisteredSystemsInformation.ForEach(x => ZipExtLogDbFiles(zip, x));
        }


        /// <summary>
        /// Adds a system's document files (main, preview and full-text files) under
        /// "&lt;Systemguid&gt;\docs\&lt;Path&gt;" and its import files under
        /// "&lt;Systemguid&gt;\import\&lt;Path&gt;". Missing or unreadable files produce warnings
        /// and never change State.
        /// </summary>
        private void ZipRegisteredSystem(ZipFile zip, dtoRegisteredsystemsInformation r)
        {

            List<Versions> versions = null;
            List<Batchimports> imports = null;
            var docsBasePath = Path.Combine(r.Systemguid, "docs");
            var importBasePath = Path.Combine(r.Systemguid, "import");

            // Loads every version of the system in one query. The filter is applied afterwards in
            // memory.
            UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
            {
                string hqlCount = @"SELECT v FROM Versions v, Objects o 
                                    WHERE v.Object = o.Objectid 
                                    AND o.Systemreference = :systemReferenceId";

                IQuery sqlQuery = _session.CreateQuery(hqlCount)
                                                   .SetInt32("systemReferenceId", r.Systemreferenceid);
                versions = sqlQuery.List<Versions>().ToList();
            }, System.Data.IsolationLevel.ReadUncommitted);

            // Keeps versions whose Storedindb is false or null and whose Versionstatus is not -1.
            versions = versions.Where(x => x.Storedindb != true && x.Versionstatus != -1).ToList();

            RaiseBackupInformation(
                        GlobalInformationEventMessageType.INFO,
                        GlobalInformationEventOperationType.BACKUP,
                        string.Format("{0} Dokumente in System {1} gefunden.", versions.Count, r.Systemname));

            foreach (var f in versions)
            {
                // Without server, path and file name no source path can be built. The continue
                // also skips that version's preview and full-text files.
                if (string.IsNullOrEmpty(f.Server) || string.IsNullOrEmpty(f.Path) || string.IsNullOrEmpty(f.Filename))
                {
                    RaiseBackupInformation(
                                   GlobalInformationEventMessageType.WARN,
                                   GlobalInformationEventOperationType.BACKUP,
                                   string.Format("Versions Ablageort {0} für Dokument {1} konnte nicht aufgelöst werden.",
                                       "Server:" + (f.Server == null ? "" : f.Server) +
                                       " Path:" + (f.Path == null ? "" : f.Path) +
                                       " File:" + (f.Filename == null ? "" : f.Filename), f.Versionid));
                    continue;
                }

                // An inaccessible main file is only reported. The loop still tries the preview and
                // full-text files of the same version.
                if (Path.Combine(f.Server, f.Path, f.Filename).IsAccessibleFilePath())
                {
                    try
                    {
                        // The main, preview and full-text files all go into the same archive
                        // folder, so they keep their own names next to each other there.
                        zip.AddFile(Path.Combine(f.Server, f.Path, f.Filename), Path.Combine(docsBasePath, f.Path));
                    }
                    catch (Exception ex)
                    {
                        RaiseBackupInformation(
                                       GlobalInformationEventMessageType.WARN,
                                       GlobalInformationEventOperationType.BACKUP,
                                       string.Format("Datei {0} für Dokument {1} konnte nicht gelesen werden. Möglicherweise ist die Datei beschädigt. Details:{2}",
                                                       Path.Combine(f.Server, f.Path, f.Filename),
                                                       f.Versionid,
                                                       ex.ToString()));
                    }
                }
                else
                {
                    RaiseBackupInformation(
                                   GlobalInformationEventMessageType.WARN,
                                   GlobalInformationEventOperationType.BACKUP,
                                   string.Format("Datei {0} für Dokument {1} existiert nicht oder die datei konnte nicht gelesen werden. Datei wird nicht mitgesichert.",
                                                   Path.Combine(f.Server, f.Path, f.Filename),
                                                   f.Versionid));
                }

                // The preview is optional. A missing preview file is reported only at DEBUG level,
                // while a missing full-text file is a warning.
                if (!string.IsNullOrEmpty(f.Previewfilename))
                {
                    if (Path.Combine(f.Server, f.Path, f.Previewfilename).IsAccessibleFilePath())
                    {
                        try
                        {
                            zip.AddFile(Path.Combine(f.Server, f.Path, f.Previewfilename), Path.Combine(docsBasePath, f.Path));
                        }
                        catch (Exception ex)
                        {
                            RaiseBackupInformation(
                                           GlobalInformationEventMessageType.WARN,
                                           GlobalInformationEventOperationType.BACKUP,
                                           string.Format("Preview-Datei {0} für Dokument {1} konnte nicht gelesen werden. Möglicherweise ist die Datei beschädigt. Details:{2}",
                                                           Path.Combine(f.Server, f.Path, f.Previewfilename),
                                                           f.Versionid,
                                                           ex.ToString()));
                        }
                    }
                    else
                    {
                        RaiseBackupInformation(
                                       GlobalInformationEventMessageType.DEBUG,
                                       GlobalInformationEventOperationType.BACKUP,
                                       string.Format("Preview-Datei {0} für Dokument {1} existiert nicht und wurde nicht gesichert.",
                                                       Path.Combine(f.Server, f.Path, f.Previewfilename),
                                                       f.Versionid));
                    }
                }

                // A full-text name equal to the literal "B" is never treated as a file.
                if (!string.IsNullOrEmpty(f.Fulltextfilename) && !f.Fulltextfilename.Equals("B"))
                {
                    if (Path.Combine(f.Server, f.Path, f.Fulltextfilename).IsAccessibleFilePath())
                    {
                        try
                        {
                            zip.AddFile(Path.Combine(f.Server, f.Path, f.Fulltextfilename), Path.Combine(docsBasePath, f.Path));
                        }
                        catch (Exception ex)
                        {
                            RaiseBackupInformation(
                                           GlobalInformationEventMessageType.WARN,
                                           GlobalInformationEventOperationType.BACKUP,
                                           string.Format("Index-Datei {0} für Dokument {1} konnte nicht gelesen werden. Möglicherweise ist die Datei beschädigt. Details:{2}",
                                                           Path.Combine(f.Server, f.Path, f.Fulltextfilename),
                                                           f.Versionid,
                                                           ex.ToString()));
                        }
                    }
                    else
                    {
                        RaiseBackupInformation(
                                       GlobalInformationEventMessageType.WARN,
                                       GlobalInformationEventOperationType.BACKUP,
                                       string.Format("Index-Datei {0} für Dokument {1} existiert nicht und wurde nicht gesichert.",
                                                       Path.Combine(f.Server, f.Path, f.Fulltextfilename),
                                                       f.Versionid));
                    }
                }
            }

            // Import records are queried separately in a new unit of work. The filter compares
            // Systemreference with an entity mapped from the system DTO.
            UnitOfWorkHelpers.Run(new UnitOfWork(), (_session) =>
            {
                var importCriteria = _session.CreateCriteria<Batchimports>();
                importCriteria.Add(Restrictions.Eq("Systemreference", StaticObjects.AutoMapperInstance.Map<dtoRegisteredsystemsInformation, Registeredsystems>(r)));
                imports = importCriteria.List<Batchimports>().ToList();
            }, System.Data.IsolationLevel.ReadUncommitted);

            foreach (var f in imports)
            {
                // Unlike the document files, import files are not wrapped in a try block. An import
                // without server, path or file name is reported as missing and skipped, as for the versions.
                if (!string.IsNullOrEmpty(f.Server) && !string.IsNullOrEmpty(f.Path) && !string.IsNullOrEmpty(f.Filename) && File.Exists(Path.Combine(f.Server, f.Path, f.Filename)))
                {
                    // An AddFile failure here is not caught in this method, so it ends the whole
                    // backup in DoWork's catch with ERROR.
                    zip.AddFile(Path.Combine(f.Server, f.Path, f.Filename), Path.Combine(importBasePath, f.Path));
                }
                else
                {
                    RaiseBackupInformation(
                                   GlobalInformationEventMessageType.WARN,
                                   GlobalInformationEventOperationType.BACKUP,
                                   string.Format("Datei {0} für Import {1} existiert nicht und wurde nicht gesichert.",
                                                 Path.Combine(f.Server ?? "", f.Path ?? "", f.Filename ?? ""),
                                                 f.Batchimportid));
                }
            }
        }

        /// <summary>
        /// Called by the library during Save for any entry it cannot write. Any such error sets
        /// ERROR, so the separate JSON summary records the run as failed.
        /// </summary>
        private void ZipError(object sender, Ionic.Zip.ZipErrorEventArgs e)
        {
            if (e.CurrentEntry != null)
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, GlobalInformationEventOperationType.BACKUP, string.Format("ZIP Error for file: {0} Exception: {1}", e.CurrentEntry.FileName, e.Exception.ToString()));
            else
                RaiseBackupInformation(GlobalInformationEventMessageType.ERROR, GlobalInformationEventOperationType.BACKUP, string.Format("ZIP Error: {0}", e.Exception.ToString()));
            _backupLog.Error("ZIP aborted");
            State = BackupState.ERROR;
            // Setting Cancel asks the library to stop the save instead of skipping the entry or
            // retrying.
            e.Cancel = true;
        }
        /// <summary>
        /// Turns the library's save events into PROGRESS messages. Saving_Started resets the
        /// counters and each written entry can raise a percentage.
        /// </summary>
        private void ZipSaveProgress(object sender, SaveProgressEventArgs e)
        {
            switch (e.EventType)
            {
                case ZipProgressEventType.Saving_AfterWriteEntry:
                    _currentEntrie++;
                    // Integer percentage of entries written. With 250 entries, entry 2 gives
                    // 200/250 = 0 and is not reported, while entry 3 gives 1 and is.
                    int poc = (_currentEntrie * 100) / e.EntriesTotal;
                    // Only a higher whole percentage is raised, so a save produces at most 100
                    // progress messages, whatever its number of entries.
                    if (poc > _lastProgress)
                    {
                        _lastProgress = poc;
                        RaiseBackupInformation(GlobalInformationEventMessageType.PROGRESS, GlobalInformationEventOperationType.BACKUP, string.Format("ZIP:{0}/{1} {2} %finished", e.EntriesSaved, e.EntriesTotal, poc), poc);
                    }
                    break;
                case ZipProgressEventType.Saving_Started:
                    // Resetting here makes every save report its percentages from zero.
                    _totalEntries = e.EntriesTotal;
                    _currentEntrie = 0;
                    _lastProgress = 0;
                    break;
                case ZipProgressEventType.Saving_BeforeWriteEntry:
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
