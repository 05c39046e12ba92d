/*
 * Restores a backup archive into the installed products on a background worker, and reports
 * progress and messages through an event and a per-restore log file. The constructor mutates the
 * passed backup, builds the logger and counts the steps. Start sets the manager into restore mode
 * and runs the worker. The worker first extracts each instruction's files from the zip archive,
 * then runs a database restore for each server-type instruction through the server's info client.
 * State changes, progress and errors all go through RaiseRestoreInformation, and completion
 * disposes the logger, clears temporary files and sets the manager back to Ready.
 */
using AdminInformationEventMessageType = cyravik.Contract.Common.GlobalInformationEventMessageType;
using AdminInformationEventOperationType = cyravik.Contract.Common.GlobalInformationEventOperationType;
using System;
using System.Collections.Generic;
using cyravik.Admin.Common;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Ionic.Zip;
using log4net;
using ServiceStack;
using cyravik.Admin.Data;
using cyravik.Admin.Helpers;
using cyravik.Admin.Logic.DatabaseConnections;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Contract.Common;

namespace cyravik.Admin.Logic.Backup
{
    /// <summary>
    /// Each instance handles a single restore run, because its step counters, logger and worker are
    /// set up once in the constructor and never reset.
    /// </summary>
    public class RestoreInstance
    {
        private BackgroundWorker _restoreWorker;
        private string _loggerName;
        private string _logFile;
        private string _backupFilename;
        private string _fullBackupFilename;
        private AdminUserSession _session;
        private DateTime _backupCreated;
        private ILog _restoreLog;
        private dvBackup _backup;
        /// <summary>
        /// Total number of progress steps: one per instruction for file extraction, plus one more
        /// per server instruction for the database restore.
        /// </summary>
        private int _restoreSteps;
        private int _currentStep;
        private int _currentPercentInStepFinished;
        private int _overallPercentFinished;
        /// <summary>
        /// Server-type instructions are processed twice: once with the others for file extraction,
        /// and again in the second worker loop for the database restore.
        /// </summary>
        private List<dvProductBackupInstruction> _serverBackups;
        /// <summary>
        /// Shared application log, separate from the per-restore _restoreLog, which only exists
        /// once the constructor has created it.
        /// </summary>
        protected ILog _serverLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private BackupState _state = BackupState.CREATED;
        /// <summary>
        /// Guards _state, because the worker thread, zip callbacks and outside callers all read or
        /// write State.
        /// </summary>
        private readonly object lockState = new object();

        /// <summary>
        /// Readers block while a setter holds the lock, including while the setter's event handlers
        /// run.
        /// </summary>
        public BackupState State
        {
            get
            {
                lock (lockState)
                {
                    return _state;
                }
            }
            // Each change is logged and, once the restore logger exists, raised as a WARN event
            // with the current overall progress; the handlers run while lockState is held.
            private set
            {
                lock (lockState)
                {
                    if (_restoreLog != null)
                    {
                        RaiseRestoreInformation(
                            AdminInformationEventMessageType.WARN,
                            string.Format("Backup {0} changed state from {1} to {2}",
                                _backup != null ? _backup.BackupName : "UNKNOWN", _state,
                                value),
                            AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
                    }
                    _serverLog.DebugFormat("Backup {0} changed state from {1} to {2}",
                        _backup != null ? _backup.BackupName : "UNKNOWN",
                        _state,
                        value);
                    _state = value;
                }

            }
        }

        /// <summary>
        /// Any failure here is caught, sets State to ERROR and is logged instead of thrown, so
        /// callers must check State after construction.
        /// </summary>
        public RestoreInstance(dvBackup backup, AdminUserSession session)
        {
            try
            {
                _backup = backup;
                // A missing Guid is generated from the local time and the machine name, and it
                // later serves as the file name prefix that ClearTempFiles matches.
                if (string.IsNullOrEmpty(_backup.Guid))
                {
                    _backup.Guid = DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Environment.MachineName;
                }
                // This changes the caller's dvBackup object: its TargetFolder gains a subfolder
                // named after the Guid.
                _backup.TargetFolder = Path.Combine(_backup.TargetFolder, _backup.Guid);
                _backupCreated = DateTime.Now;
                _backupFilename = backup.TargetFilename;
                _loggerName = string.Format("{0}-{1}", backup.Guid, backup.BackupName);
                // The restore log goes to the temp folder, named after the target file with a
                // "_restore.log" suffix.
                _logFile = Path.Combine(backup.TempFolder, string.Format("{0}_restore.log", _backupFilename));
                _restoreLog = LogHelper.CreateLogger(_loggerName, _logFile);
                _session = session;
                _restoreWorker = new BackgroundWorker();
                _restoreWorker.WorkerSupportsCancellation = true;
                _restoreWorker.DoWork += RestoreWorker_DoWork;
                _restoreWorker.RunWorkerCompleted += RestoreWorker_RunWorkerCompleted;
                _fullBackupFilename = Path.Combine(backup.TempFolder, _backupFilename + ".bak");
                // Only instructions whose product type is Server are selected; these drive the
                // second loop in the worker.
                _serverBackups =
                    _backup.Instructions.Where(
                        i => i.BackupProduct.InstalledProductType == dvProductType.Server)
                        .ToList();
                // Snapshot of the current database connections, taken before any files are
                // restored, so that RestoreProduct can add back any connection the restored Admin
                // files no longer contain.
                _tmpDatabaseConnections = BusinessDatabaseConnections.GetDatabaseConnections().ToList();
                // Example: 3 instructions, 1 of them a server, give 3 + 1 = 4 steps.
                _restoreSteps = _serverBackups.Count + backup.Instructions.Count();
                _currentStep = 0;
                _currentPercentInStepFinished = 0;
                // INITIALIZED is set last, so reaching it means every step above succeeded.
                State = BackupState.INITIALIZED;
            }
            catch (Exception ex)
            {
                // If construction failed before _restoreLog was assigned, the setter only writes
                // to the server log.
                State = BackupState.ERROR;
                if (_restoreLog != null)
                {
                    RaiseRestoreInformation(AdminInformationEventMessageType.ERROR,
                        string.Format("Error while initializing backup {0}. Exception: {1}", _backup != null ? _backup.BackupName : "UNKNOWN", ex.ToString()),
                        AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
                }
                _serverLog.Error(string.Format("Error while initializing backup {0}",
                    _backup != null ? _backup.BackupName : "UNKNOWN"), ex);
            }
        }

        /// <summary>
        /// Is used to throw informational events.
        /// </summary>
        public event BackupInformationEventHandler BackupInformationEvent;

        /// <summary>
        /// Wraps the parameters into event args; progress defaults to 0 when it is not given.
        /// </summary>
        protected virtual void RaiseRestoreInformation(AdminInformationEventMessageType type, string message, AdminInformationEventOperationType operation, int progress = 0)
        {
            RaiseRestoreInformation(new AdminInformationEventArgs()
            {
                Message = message,
                MessageType = type,
                OperationType = operation,
                Progress = progress
            });
        }

        /// <summary>
        /// Writes the message to the restore log at the level that matches its type, with any
        /// unlisted type going to Info, then forwards the same args to subscribers.
        /// </summary>
        protected virtual void RaiseRestoreInformation(AdminInformationEventArgs e)
        {
            switch (e.MessageType)
            {
                case AdminInformationEventMessageType.ERROR:
                    _restoreLog.Error(e.Message);
                    break;
                case AdminInformationEventMessageType.INFO:
                    _restoreLog.Info(e.Message);
                    break;
                case AdminInformationEventMessageType.DEBUG:
                    _restoreLog.Debug(e.Message);
                    break;
                case AdminInformationEventMessageType.WARN:
                    _restoreLog.Warn(e.Message);
                    break;
                default:
                    _restoreLog.Info(e.Message);
                    break;
            }

            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call does no harm.
            BackupInformationEventHandler handler = BackupInformationEvent;
            if (handler != null) handler(this, e);
        }


        /// <summary>
        /// The manager is switched to Restore before the worker starts, and RunWorkerCompleted
        /// switches it back to Ready. BackgroundWorker throws if the worker is already running.
        /// </summary>
        public void Start()
        {
            BackupManager.Instance.OperationState = BackupManagerOperationState.Restore;
            _restoreWorker.RunWorkerAsync();
        }

        /// <summary>
        /// This only requests cancellation. The worker checks for it before each step, so the step
        /// in progress runs to its end.
        /// </summary>
        public void Cancel()
        {
            _restoreWorker.CancelAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Any exception here is caught at the bottom and turns State
        /// into ERROR instead of reaching RunWorkerCompleted as an error.
        /// </summary>
        private void RestoreWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                try
                {
                    // The temp folder must be available; a failure is recorded as ERROR and
                    // handled by the check below.
                    clsHelper.GetDirectory(_backup.TempFolder);
                }
                catch (Exception)
                {
                    State = BackupState.ERROR;
                }

                if (_backup == null)
                {
                    State = BackupState.ERROR;
                }
                // This also stops a restore whose constructor already failed, because State is
                // still ERROR in that case.
                if (State == BackupState.ERROR)
                {
                    _restoreLog.Error("Error validating backupinstruction. Restore cancelled.");
                    _serverLog.Error("Error validating backupinstruction. Restore cancelled.");
                    return;
                }

                // The archive is opened from _backupFilename, the instruction's target file name
                // as given, not from _fullBackupFilename in the temp folder.
                using (ZipFile zip = ZipFile.Read(_backupFilename))
                {
                    // With InvokeErrorEvent, zip errors go to ZipError instead of being thrown,
                    // and that handler marks the restore as failed.
                    zip.ZipErrorAction = ZipErrorAction.InvokeErrorEvent;
                    zip.ReadProgress += ZipReadProgress;
                    zip.ZipError += ZipError;
                    // First pass: file extraction for every instruction. Each step advances
                    // progress before and after the work.
                    foreach (var product in _backup.Instructions)
                    {
                        if (_restoreWorker.CancellationPending)
                        {
                            State = BackupState.ABORT;
                            break;
                        }
                        NextStep();
                        RestoreProduct(zip, product);
                        FinishStep();
                    }
                    // Second pass: the database restore for server instructions. It runs after all
                    // files are in place, and only while no cancellation is pending.
                    foreach (var product in _serverBackups)
                    {
                        if (_restoreWorker.CancellationPending)
                        {
                            State = BackupState.ABORT;
                            break;
                        }
                        NextStep();
                        RestoreServer(product);
                        FinishStep();
                    }
                }

                // FINISHED is only set when neither a cancellation nor any step or zip error set
                // another final state.
                if (State != BackupState.ABORT && State != BackupState.ERROR)
                {
                    State = BackupState.FINISHED;
                }
            }
            catch (Exception ex)
            {
                State = BackupState.ERROR;
                _restoreLog.Error("Unknown Error while running restoreworker.", ex);
                _serverLog.Error("Unknown Error while running restoreworker.", ex);
            }
        }


        /// <summary>
        /// Starts the next step and reports the overall percent reached by the steps already
        /// finished. Example with 4 steps: step 1 reports 0 and step 3 reports (2 * 100) / 4 = 50.
        /// </summary>
        private void NextStep()
        {
            _currentStep++;
            _currentPercentInStepFinished = 0;
            if (_currentStep == 1)
            {
                _overallPercentFinished = 0;
            }
            else
            {
                // Integer division rounds down, so with 3 steps, step 2 reports 33.
                _overallPercentFinished = ((_currentStep - 1) * 100) / _restoreSteps;
            }
            ReportProgress();
        }

        /// <summary>
        /// Marks the current step as complete. Example: step 2 of 4 reports (2 * 100) / 4 = 50.
        /// </summary>
        private void FinishStep()
        {
            _currentPercentInStepFinished = 100;
            _overallPercentFinished = ((_currentStep) * 100) / _restoreSteps;
            ReportProgress();
            // A fixed one-second pause after every step, so a restore with n steps takes at least
            // n seconds.
            System.Threading.Thread.Sleep(1000);
        }

        /// <summary>
        /// Converts progress within the step, as reported by the server during its database
        /// restore, into overall progress.
        /// </summary>
        private void SetStepProcess(int percentInStep)
        {
            _currentPercentInStepFinished = percentInStep;
            if (_currentStep == 1)
            {
                _overallPercentFinished = 0;
            }
            else
            {
                _overallPercentFinished = ((_currentStep - 1) * 100) / _restoreSteps;
            }
            // Each step is worth 1/_restoreSteps of the whole. Example: step 2 of 4 at 60% gives
            // 25 + (int)(0.25 * 60) = 25 + 15 = 40.
            _overallPercentFinished += (int)((float)1 / (_restoreSteps) * percentInStep);
            ReportProgress();
        }

        /// <summary>
        /// Every progress report goes out as an INFO event with the overall percent. The percent
        /// within the step appears only in the server debug log.
        /// </summary>
        private void ReportProgress()
        {
            RaiseRestoreInformation(
                AdminInformationEventMessageType.INFO,
                string.Format("Wiederherstellungsschritt {0} of {1}", _currentStep, _restoreSteps
                    ),
                AdminInformationEventOperationType.BACKUP,
                _overallPercentFinished);
            _serverLog.DebugFormat("Restore step {0} of {1}. {2}% Finished. {3}% overall",
                _currentStep, _restoreSteps, _currentPercentInStepFinished, _overallPercentFinished);
        }

        /// <summary>
        /// Filled in the constructor and read only when restoring the Admin product.
        /// </summary>
        private List<DatabaseConnection> _tmpDatabaseConnections;

        /// <summary>
        /// Runs after DoWork ends, whether it succeeded, failed or was cancelled. The logger is
        /// disposed first so that its file is no longer held open while temp files are cleared.
        /// </summary>
        private void RestoreWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LogHelper.DisposeLogger(_loggerName);
            ClearTempFiles();
            BackupManager.Instance.OperationState = BackupManagerOperationState.Ready;
        }

        /// <summary>
        /// Every failure here is logged as a warning and swallowed, so cleanup never changes the
        /// restore's outcome.
        /// </summary>
        private void ClearTempFiles()
        {
            try
            {
                DirectoryInfo tempFolder = new DirectoryInfo(_backup.TempFolder);
                if (tempFolder.Exists)
                {
                    // Only files whose names begin with the backup Guid are touched; other files
                    // in the temp folder are left in place.
                    FileInfo[] tempFiles = tempFolder.GetFiles(_backup.Guid + "*.*");
                    foreach (FileInfo file in tempFiles)
                    {
                        if (file.Extension.EqualsIgnoreCase("log"))
                        {
                            try
                            {
                                file.MoveTo(Path.Combine(BusinessInstalledProducts.AdminProduct.CurrentConfiguration.LogBaseDirectory, file.Name, ".log"));
                            }
                            catch (Exception exception)
                            {
                                _serverLog.Warn("Could not move log file " + file.FullName, exception);
                            }
                        }
                        // Each file is deleted on its own, so one file that cannot be deleted does
                        // not stop the rest.
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception exception)
                        {
                            _serverLog.Warn("Could not delete temporary file " + file.FullName, exception);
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
        /// Extracts this instruction's files over the matched installed product. If no single
        /// product matches, it only reports an error, and the restore goes on with the next step.
        /// </summary>
        private void RestoreProduct(ZipFile zip, dvProductBackupInstruction instruction)
        {
            var backupProduct = instruction.BackupProduct;
            // Null unless exactly one installed product matches; see FindCorrespondingProduct.
            var instanceProduct = FindCorrespondingProduct(instruction);
            if (instanceProduct != null)
            {
                RaiseRestoreInformation(
                    AdminInformationEventMessageType.INFO,
                    string.Format("Produkt {0} wird gesichert.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                // The set of entries depends on the instruction's license and configuration flags.
                var restoreFiles = GatherProductRestoreFiles(zip, instruction);
                foreach (var file in restoreFiles)
                {
                    // Entry names begin with the product's folder name, so extracting into the
                    // parent of the product folder puts each file back at its place inside that
                    // folder; existing files are overwritten.
                    file.Value.Extract(Directory.GetParent(instanceProduct.FullFolderName).FullName, ExtractExistingFileAction.OverwriteSilently);
                    _serverLog.WarnFormat("Restored file {0} for product {1}.", file.Key, backupProduct.FolderName);
                }

                // Licenses are checked again because license files may just have been replaced.
                instanceProduct.CheckLicenses();

                // Restored Admin files can replace the stored database connection list, so
                // connections that existed before the restore, compared by ConnectionGuid, are
                // added back if they are missing.
                if (instanceProduct.InstalledProductType == dvProductType.Admin)
                {
                    var databaseConnections = BusinessDatabaseConnections.GetDatabaseConnections().ToList();
                    foreach (DatabaseConnection dc in _tmpDatabaseConnections)
                    {
                        if (
                            !databaseConnections.Exists(c => c.ConnectionGuid == dc.ConnectionGuid)
                            )
                        {
                            BusinessDatabaseConnections.AddDatabaseConnection(dc);
                        }
                    }
                }
                
            }
            else
            {
                RaiseRestoreInformation(
                    AdminInformationEventMessageType.ERROR,
                    string.Format("Keine Zuordnung für Backup von Produkt {0} zu einem installierten Produkt möglich.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                _serverLog.WarnFormat("Keine Zuordnung für Backup von Produkt {0} zu einem installierten Produkt möglich.", backupProduct.FolderName);
            }

        }

        /// <summary>
        /// Returns an installed product only when the match is unique: first by product type alone
        /// and, if several share that type, by type and folder name. Zero matches or several
        /// ambiguous matches give null.
        /// </summary>
        private InstalledProduct FindCorrespondingProduct(dvProductBackupInstruction instruction)
        {
            InstalledProduct resultproduct = null;

            // Example: a Server backup with two installed servers falls through to the folder-name
            // match below.
            var instanceProductCount =
                BusinessInstalledProducts.CurrentInstalledProductList.Count(
                    p => p.InstalledProductType == instruction.BackupProduct.InstalledProductType);
            if (instanceProductCount == 0)
            {
                return null;
            }
            else
            if (instanceProductCount == 1)
            {
                return BusinessInstalledProducts.CurrentInstalledProductList.First(
                   p =>
                       p.InstalledProductType == instruction.BackupProduct.InstalledProductType
                   );
            }
            else
            {
                if (instanceProductCount > 1)
                {
                    // Narrows the match to the installed product whose FolderName equals the one
                    // recorded in the backup.
                    instanceProductCount =
                        BusinessInstalledProducts.CurrentInstalledProductList.Count(
                            p =>
                                p.InstalledProductType == instruction.BackupProduct.InstalledProductType &&
                                p.FolderName == instruction.BackupProduct.FolderName);
                    if (instanceProductCount == 0)
                    {
                        return null;
                    }
                    else
                    if (instanceProductCount == 1)
                    {
                        return BusinessInstalledProducts.CurrentInstalledProductList.First(
                           p =>
                               p.InstalledProductType == instruction.BackupProduct.InstalledProductType &&
                               p.FolderName == instruction.BackupProduct.FolderName
                           );
                    }
                    else
                    if (instanceProductCount > 1)
                    {
                        // Several products with the same type and folder name cannot be told
                        // apart, so nothing is restored to any of them.
                        return null;
                    }
                }
            }
            return resultproduct;
        }

        /// <summary>
        /// Restores a server's database by putting the server into maintenance mode, asking it to
        /// restore through its info client, and then taking it out of maintenance mode again.
        /// Progress events from the server move this step's progress.
        /// </summary>
        private void RestoreServer(dvProductBackupInstruction instruction)
        {
            var backupProduct = instruction.BackupProduct;
            var instanceProduct = FindCorrespondingProduct(instruction);

            var productsManager = new BusinessInstalledProducts(new AdminUserSession());
            ProductConfiguration productConfiguration = null;
            // Nothing happens unless a unique Server product matched and the instruction includes
            // data or documents; in that case the step only counts toward progress.
            if (instanceProduct != null && instanceProduct.InstalledProductType == dvProductType.Server && (instruction.IncludeData || instruction.IncludeDocs))
            {
                var backupfilename = backupProduct.ServerBackupInstruction.Name;
                // The backup path recorded in the instruction may not exist on this machine, so
                // the file name is looked for next to the archive being restored.
                if (!File.Exists(backupfilename))
                {
                    var backupDirectory = Path.GetDirectoryName(_backupFilename);
                    backupfilename = Path.Combine(backupDirectory, Path.GetFileName(backupfilename));
                    if (File.Exists(backupfilename))
                    {
                        // The instruction is updated to the found path, because the same
                        // instruction is passed to the server's Restore call below.
                        backupProduct.ServerBackupInstruction.Name = backupfilename;
                    }
                    else
                    {
                        RaiseRestoreInformation(
                           AdminInformationEventMessageType.ERROR,
                           string.Format("Could not find server backup at {0}", backupfilename),
                           AdminInformationEventOperationType.BACKUP,
                           _overallPercentFinished);
                        _serverLog.Error(string.Format("Could not find server backup at {0}. Details:", backupfilename));
                        // A missing server backup ends the whole restore as ERROR, though the
                        // worker loop still runs the remaining steps.
                        State = BackupState.ERROR;
                        return;
                    }
                }
                RaiseRestoreInformation(
                    AdminInformationEventMessageType.INFO,
                    string.Format("Datenbank verbindung für Server {0} wird geprüft und eingerichtet.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                productConfiguration = instanceProduct.CurrentConfiguration.Clone();
                
                // Maps the instruction's engine to the tools lookup: MSSQL and native PostgreSQL
                // have tools, and any other engine is looked up as none.
                backupProduct.ServerBackupInstruction.BinaryFolder =
                    BackupManager.GetDatabaseToolsPath(instruction.BackupProduct.ServerBackupInstruction.DatabaseEngine == DatabaseEngine.MSSQL ? dvDatabaseEngine.MSSQL
                        : instruction.BackupProduct.ServerBackupInstruction.DatabaseEngine == DatabaseEngine.PostgreSQL_Native ? dvDatabaseEngine.PostgreSQL : dvDatabaseEngine.none);
                if (backupProduct.ServerBackupInstruction.BinaryFolder != null)
                {
                    RaiseRestoreInformation(
                    AdminInformationEventMessageType.INFO,
                    string.Format("Benötigte Datenbanktools gefunden.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                }
                else
                {
                    // A missing tools path is only reported; the restore still goes ahead.
                    RaiseRestoreInformation(
                    AdminInformationEventMessageType.ERROR,
                    string.Format("Benötigte Datenbanktools konnten nicht gefunden werden.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                }

                RaiseRestoreInformation(
                    AdminInformationEventMessageType.INFO,
                    string.Format("Server {0} wird in den Maintenance modus gesetzt.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                productConfiguration = instanceProduct.CurrentConfiguration.Clone();
                productConfiguration.StartInMaintenanceMode = true;
                // Maintenance mode needs a password, so a random GUID string is used when none is
                // configured.
                if (string.IsNullOrEmpty(productConfiguration.MaintenancePassword))
                {
                    productConfiguration.MaintenancePassword = Guid.NewGuid().ToString();
                }
                // The five-second wait gives the new configuration time to apply before the
                // service is started or restarted.
                productsManager.ConfigureProduct(instanceProduct, productConfiguration);
                System.Threading.Thread.Sleep(5000);
                // A stopped service is started and a running one is restarted, so that it comes up
                // in maintenance mode either way.
                if (!instanceProduct.ServiceRunning)
                {
                    productsManager.StartService(new StartService()
                    {
                        ProductFolderName = instanceProduct.FolderName
                    });
                }
                else
                {
                    productsManager.RestartService(new RestartService()
                    {
                        ProductFolderName = instanceProduct.FolderName
                    });
                }
                var productInfoClient = instanceProduct.GetInfoClient();
                int packageretries = 0;
                // Waits up to 30 seconds, checking once a second, for the server's event
                // connection. The message gets 0, 1 or 2 trailing dots in turn as retries % 3
                // cycles.
                while (!productInfoClient.ServerEventsConnected && packageretries < 30)
                {
                    RaiseRestoreInformation(
                    AdminInformationEventMessageType.INFO,
                    string.Format(
                        "Server {0} wird neugestartet." + new String('.', packageretries % 3),
                        backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                    System.Threading.Thread.Sleep(1000);
                    packageretries++;
                    
                }
                // If the server never reconnects, the database restore is skipped and the server
                // stays in maintenance mode; State is not set to ERROR.
                if (!productInfoClient.ServerEventsConnected)
                {
                    RaiseRestoreInformation(
                    AdminInformationEventMessageType.ERROR,
                    string.Format(
                        "Could not reconnect to Server {0}.", backupProduct.FolderName),
                    AdminInformationEventOperationType.BACKUP,
                    _overallPercentFinished);
                }
                else
                {
                    // Only DEBUG events for a backup or restore operation carry progress, and they
                    // are mapped onto this step with SetStepProcess.
                    IncomingServerEventsHandler incomingServerEventsHandler = delegate(object sender, GlobalInformationEventArgs e)
                    {
                        if (e.MessageType == GlobalInformationEventMessageType.DEBUG && (e.OperationType == GlobalInformationEventOperationType.BACKUP || e.OperationType == GlobalInformationEventOperationType.RESTORE))
                        {
                            this.SetStepProcess(e.Progress);
                        }
                    };
                    productInfoClient.IncomingServerEvent += incomingServerEventsHandler;
                    // The short pause gives the server time to enter its restore state before
                    // polling starts.
                    productInfoClient.Restore(backupProduct.ServerBackupInstruction);
                    System.Threading.Thread.Sleep(200);
                    // Polls every five seconds until the server stops reporting Restore. There is
                    // no time limit, and a cancellation request is not checked here.
                    while (productInfoClient.GetBackupInformation() == BackupManagerOperationState.Restore)
                    {
                        System.Threading.Thread.Sleep(5000);
                    }
                    // The handler is removed so that later server events cannot change the
                    // progress of other steps.
                    productInfoClient.IncomingServerEvent -= incomingServerEventsHandler;

                    // The same configuration, including any generated maintenance password, is
                    // reused with maintenance mode turned off, then the service is started or
                    // restarted so the change takes effect.
                    productConfiguration.StartInMaintenanceMode = false;
                    productsManager.ConfigureProduct(instanceProduct, productConfiguration);
                    if (!instanceProduct.ServiceRunning)
                    {
                        productsManager.StartService(new StartService()
                        {
                            ProductFolderName = instanceProduct.FolderName
                        });
                    }
                    else
                    {
                        productsManager.RestartService(new RestartService()
                        {
                            ProductFolderName = instanceProduct.FolderName
                        });
                    }
                    // The retry counter is reset, giving the server another 30 seconds to
                    // reconnect after leaving maintenance mode.
                    packageretries = 0;
                    while (!productInfoClient.ServerEventsConnected && packageretries < 30)
                    {
                        RaiseRestoreInformation(
                        AdminInformationEventMessageType.INFO,
                        string.Format(
                            "Server {0} wird neugestartet." + new String('.', packageretries % 3),
                            backupProduct.FolderName),
                        AdminInformationEventOperationType.BACKUP,
                        _overallPercentFinished);
                        System.Threading.Thread.Sleep(1000);
                        packageretries++;

                    }
                    if (!productInfoClient.ServerEventsConnected)
                    {
                        RaiseRestoreInformation(
                        AdminInformationEventMessageType.ERROR,
                        string.Format(
                            "Could not restart Server {0}.", backupProduct.FolderName),
                        AdminInformationEventOperationType.BACKUP,
                        _overallPercentFinished);
                    }
                    else
                    {
                        RaiseRestoreInformation(
                        AdminInformationEventMessageType.INFO,
                        string.Format(
                           "Server {0} erfolgreich wiederhergestellt.", backupProduct.FolderName),
                        AdminInformationEventOperationType.BACKUP,
                        _overallPercentFinished);
                    }
                }

                
            }

        }


        /// <summary>
        /// Selects the archive entries that belong to the instruction's product, keyed by entry
        /// name, and filters them by the instruction's license and configuration flags.
        /// </summary>
        private Dictionary<string, ZipEntry> GatherProductRestoreFiles(ZipFile zip, dvProductBackupInstruction instruction)
        {
            Dictionary<string, ZipEntry> resultFiles = new Dictionary<string, ZipEntry>();
            var backupProduct = instruction.BackupProduct;

            foreach (var entry in zip.Entries)
            {
                if (!entry.IsDirectory)
                {
                    // Matching is a plain prefix test on the zip entry name against the product's
                    // folder name.
                    if (entry.FileName.StartsWith(backupProduct.FolderName))
                    {
                        // Any entry with a "/license/" path segment is counted as a license file
                        // and is taken only when licenses are included, whatever its extension.
                        if (entry.FileName.Contains("/license/"))
                        {
                            if (instruction.IncludeLicenses)
                                resultFiles.Add(entry.FileName, entry);
                        }
                        else
                            if (
                                entry.FileName.EndsWith(".users") ||
                                entry.FileName.EndsWith(".dvsettings") ||
                                entry.FileName.EndsWith(".config") ||
                                entry.FileName.EndsWith(".log4net")
                                )
                            {
                                if (instruction.IncludeConfiguration)
                                    resultFiles.Add(entry.FileName, entry);
                            }
                            else
                            {
                                // All other files are always restored. Dictionary.Add throws if
                                // two entries have the same name.
                                resultFiles.Add(entry.FileName, entry);
                            }
                    }
                }
            }
            return resultFiles;
        }

        /// <summary>
        /// Called for zip errors because of InvokeErrorEvent. Each error is reported as a WARN
        /// event, and the whole restore is then marked ERROR.
        /// </summary>
        private void ZipError(object sender, ZipErrorEventArgs e)
        {

            if (e.CurrentEntry != null)
            {
                RaiseRestoreInformation(
                    AdminInformationEventMessageType.WARN,
                    string.Format("ZIP Error for file: {0} Exception: {1}", e.CurrentEntry.FileName,
                        e.Exception.ToString()),
                        AdminInformationEventOperationType.BACKUP,
                        _overallPercentFinished);
            }
            else
            {
                RaiseRestoreInformation(
                    AdminInformationEventMessageType.WARN,
                    string.Format("ZIP Error: {0}",
                        e.Exception.ToString()),
                        AdminInformationEventOperationType.BACKUP,
                        _overallPercentFinished);

            }
            _serverLog.Error("ZIP aborted");
            State = BackupState.ERROR;
            // Cancelling stops the zip operation instead of skipping the failing entry.
            e.Cancel = true;
        }

        /// <summary>
        /// Stops zip reading once the restore has failed or been cancelled.
        /// </summary>
        private void ZipReadProgress(object sender, ReadProgressEventArgs e)
        {
            if (State == BackupState.ERROR || State == BackupState.ABORT)
            {
                e.Cancel = true;
            }
        }
    }
}
