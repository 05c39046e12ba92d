/*
 * Runs one backup of installed products on a BackgroundWorker and reports its progress. The
 * constructor derives the target, temp and log paths from the dvBackup. Start marks the
 * BackupManager busy and launches the worker. The worker zips each instruction's license, settings
 * and config files. It then asks each Server product that requests data or documents to back
 * itself up, and waits for it. Last, it adds the backup record as JSON and the per-backup log, and
 * saves the archive. On completion the log is copied to the archive folder, temp files are
 * removed, the manager returns to Ready and BackupFinishedEvent reports success.
 */
using AdminInformationEventMessageType = cyravik.Contract.Common.GlobalInformationEventMessageType;
using AdminInformationEventOperationType = cyravik.Contract.Common.GlobalInformationEventOperationType;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Helpers;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Ionic.Zip;
using cyravik.Admin.Exceptions;
using ServiceStack;

namespace cyravik.Admin.Logic.Backup
{
    public class BackupInstance
    {
        /// <summary>
        /// Shared service log, separate from _backupLog, which only receives this backup's messages
        /// and whose file ends up inside the archive.
        /// </summary>
        protected log4net.ILog _serverLog = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        private BackgroundWorker             _backupWorker;
        private string                       _loggerName;
        /// <summary>
        /// Lives in the temp folder, so it is zipped under "log", copied to the archive folder on
        /// completion and then removed with the temp files.
        /// </summary>
        private string                       _logFile;
        private string                       _fullBackupFilename;
        private DateTime                     _backupCreated;
        private ILog                         _backupLog;
        private dvBackup                     _backup;

        /// <summary>
        /// Total progress steps: every instruction counts once for the file pass, and Server
        /// instructions count again for the server pass. With 3 instructions of which 1 is a
        /// Server, this is 4.
        /// </summary>
        private int _backupSteps;
        private int _currentStep;
        private int _currentPercentInStepFinished;
        /// <summary>
        /// Integer 0..100, rebuilt from _currentStep and _backupSteps by NextStep, FinishStep and
        /// SetStepProcess, and attached to every raised event.
        /// </summary>
        private int _overallPercentFinished;

        /// <summary>
        /// Subset of _backup.Instructions; these products are also in the file pass, which is why
        /// they are counted twice in _backupSteps.
        /// </summary>
        private List<dvProductBackupInstruction> _serverBackups;

        /// <summary>
        /// Read and written only through State, which takes lockState so the worker thread and the
        /// completion handler see a consistent value.
        /// </summary>
        private BackupState   _state = BackupState.CREATED;
        private readonly object lockState = new object();

        public BackupState State
        {
            get
            {
                lock (lockState)
                {
                    return _state;
                }
            }

            // The transition is logged before assigning, so both the old and the new value appear.
            // The event is raised only once _backupLog exists, because RaiseBackupInformation
            // writes to it unconditionally.
            private set
            {
                lock (lockState)
                {
                    if (_backupLog != null)
                    {
                        RaiseBackupInformation(AdminInformationEventMessageType.DEBUG, $"Backup {_backup?.BackupName ?? "UNKNOWN"} changed state from {_state} to {value}", AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
                    }

                    _serverLog.DebugFormat("Backup {0} changed state from {1} to {2}", _backup?.BackupName ?? "UNKNOWN", _state, value);

                    _state = value;
                }
            }
        }

        public event BackupInformationEventHandler BackupInformationEvent;
        public event BackupFinishedEventHandler    BackupFinishedEvent;

        public BackupInstance(dvBackup backup)
        {
            try
            {
                _backup = backup;

                // A missing or all-zero Guid is replaced by the local time in yyyyMMddHHmmss form,
                // a hyphen and the machine name.
                if (string.IsNullOrEmpty(_backup.Guid) ||
                    _backup.Guid.Equals(Guid.Empty.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    _backup.Guid = DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Environment.MachineName;
                }

                // The dvBackup is rewritten in place. With BackupName "Nightly", Id 7 and
                // TargetFolder D:\Backups, TargetFolder becomes D:\Backups\Nightly-7 and
                // TempFolder becomes D:\Backups\Nightly-7\temp. Building a second instance from
                // the same object would nest the folders again.
                _backup.TargetFilename = string.Format("{0}-{1}", backup.BackupName, _backup.Id);
                _backup.TargetFolder = Path.Combine(_backup.TargetFolder, _backup.TargetFilename);
                _backup.TempFolder = Path.Combine(_backup.TargetFolder, "temp");
                _backupCreated = DateTime.Now;
                _loggerName = _backup.TargetFilename;
                // backup and _backup are the same object, so this already uses the rewritten
                // TempFolder.
                _logFile = Path.Combine(backup.TempFolder, string.Format("{0}.log", _loggerName));
                _backupLog = LogHelper.CreateLogger(_loggerName, _logFile);

                _backupWorker = new BackgroundWorker();
                _backupWorker.WorkerSupportsCancellation = true;
                _backupWorker.DoWork += BackupWorker_DoWork;
                _backupWorker.RunWorkerCompleted += BackupWorker_RunWorkerCompleted;

                _fullBackupFilename = Path.Combine(backup.TempFolder, _backup.TargetFilename + ".bak");

                _serverBackups =
                    _backup.Instructions
                        .Where(i => i.BackupProduct.InstalledProductType == dvProductType.Server)
                        .ToList();

                // Computed once here; NextStep and SetStepProcess divide by it.
                _backupSteps = _serverBackups.Count + _backup.Instructions.Count;
                _currentStep = 0;
                _currentPercentInStepFinished = 0;

                // Set after the logger exists, so this first transition also goes out as an event.
                State = BackupState.INITIALIZED;
            }
            catch (Exception ex)
            {
                // If the failure happened before the logger was created, the error reaches only
                // the server log.
                State = BackupState.ERROR;
                if (_backupLog != null)
                {
                    RaiseBackupInformation(AdminInformationEventMessageType.ERROR, $"Error while initializing backup {_backup?.BackupName ?? "UNKNOWN"}. Exception: {ex}", AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
                }

                _serverLog.Error($"Error while initializing backup {(_backup?.BackupName ?? "UNKNOWN")}", ex);
            }
        }

        /// <summary>
        /// Convenience overload that packs the values into event args for the overload below.
        /// </summary>
        protected virtual void RaiseBackupInformation(AdminInformationEventMessageType type, string message, AdminInformationEventOperationType operation, int progress = 0)
        {
            RaiseBackupInformation(new AdminInformationEventArgs()
            {
                Message = message,
                MessageType = type,
                OperationType = operation,
                Progress = progress
            });
        }

        /// <summary>
        /// Writes the message to the per-backup log at the matching level, with unknown types
        /// logged as Info. It then raises BackupInformationEvent, using a local copy of the handler
        /// so an unsubscribe between the check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void RaiseBackupInformation(AdminInformationEventArgs e)
        {
            switch (e.MessageType)
            {
                case AdminInformationEventMessageType.ERROR:
                    _backupLog.Error(e.Message);
                    break;
                case AdminInformationEventMessageType.INFO:
                    _backupLog.Info(e.Message);
                    break;
                case AdminInformationEventMessageType.DEBUG:
                    _backupLog.Debug(e.Message);
                    break;
                case AdminInformationEventMessageType.WARN:
                    _backupLog.Warn(e.Message);
                    break;
                default:
                    _backupLog.Info(e.Message);
                    break;
            }

            BackupInformationEventHandler handler = BackupInformationEvent;
            handler?.Invoke(this, e);
        }

        protected virtual void RaiseBackupFinished(BackupFinishedEventArgs e)
        {
            BackupFinishedEventHandler handler = BackupFinishedEvent;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// The manager is marked Backup before the worker starts, which makes StartBackupService
        /// reject a second backup. The completion handler sets it back to Ready.
        /// </summary>
        public void Start()
        {
            BackupManager.Instance.OperationState = BackupManagerOperationState.Backup;
            _backupWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Only requests cancellation. The worker checks CancellationPending before each step, so a
        /// running product or server step, including the server polling loop, finishes first.
        /// </summary>
        public void Cancel()
        {
            _backupWorker.CancelAsync();
        }

        #region Backup Worker

        private void BackupWorker_DoWork(object sender, DoWorkEventArgs e)
        {   
            try
            {
                _backup.Started = DateTime.Now;
                try
                {
                    clsHelper.GetDirectory(_backup.TargetFolder);
                }
                catch (Exception ex)
                {
                    State = BackupState.ERROR;
                }

                try
                {
                    clsHelper.GetDirectory(_backup.TempFolder);
                }
                catch (Exception ex)
                {
                    State = BackupState.ERROR;
                }

                try
                {
                    clsHelper.GetDirectory(_backup.ArchivFolder);
                }
                catch (Exception ex)
                {
                    State = BackupState.ERROR;
                }

                if (_backup == null)
                {
                    State = BackupState.ERROR;
                }

                if (State == BackupState.ERROR)
                {
                    _backupLog.Error("Error validating backup instruction. Backup cancelled.");
                    _serverLog.Error("Error validating backup instruction. Backup cancelled.");
                }

                // Archive settings: segments of PartSize MiB (PartSize 100 gives 104,857,600
                // bytes), Zip64 only when sizes need it, and per-entry errors routed to ZipError,
                // which decides to cancel.
                using (ZipFile zip = new ZipFile())
                {
                    zip.MaxOutputSegmentSize = _backup.PartSize * 1024 * 1024;
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.ZipErrorAction = ZipErrorAction.InvokeErrorEvent;
                    zip.SaveProgress += ZipSaveProgress;
                    zip.ZipError += ZipError;

                    // Files of all instructions are added to the same ZipFile in memory; nothing
                    // is written to disk until zip.Save below.
                    foreach (var instruction in _backup.Instructions)
                    {
                        // Cancelling stops before the next step. e.Cancel makes the completion
                        // handler see Cancelled and set ABORT.
                        if (_backupWorker.CancellationPending)
                        {
                            State = BackupState.ABORT;
                            e.Cancel = true;
                            break;
                        }

                        NextStep();

                        try
                        {
                            // A failing product sets ERROR but the loop continues with the next
                            // instruction, so one bad product does not skip the rest.
                            BackupProduct(zip, instruction);
                        }
                        catch (Exception ex)
                        {
                            State = BackupState.ERROR;
                            _backupLog.Error("Error while backing up product " + instruction.BackupProduct.FolderName + ".", ex);
                            _serverLog.Error("Error while backing up product " + instruction.BackupProduct.FolderName + ".", ex);
                        }
                        FinishStep();
                    }

                    // Runs after all file steps, so server steps continue the numbering; with 4
                    // steps the only server is step 4. After a cancel in the first loop, this loop
                    // breaks on its first pass without calling NextStep.
                    foreach (var serverBackup in _serverBackups)
                    {
                        if (_backupWorker.CancellationPending)
                        {
                            State = BackupState.ABORT;
                            e.Cancel = true;
                            break;
                        }

                        NextStep();

                        try
                        {
                            BackupServer(serverBackup);
                        }
                        catch (Exception ex)
                        {
                            State = BackupState.ERROR;
                            _backupLog.Error("Error while backing up server " + serverBackup.BackupProduct.FolderName + ".", ex);
                            _serverLog.Error("Error while backing up server " + serverBackup.BackupProduct.FolderName + ".", ex);
                        }
                        FinishStep();
                    }

                    _backup.Ended = DateTime.Now;
                    // Successful is fixed here for the copy inside the archive. The record in the
                    // archive folder is updated again after zip.Save.
                    _backup.Successful = State != BackupState.ABORT && State != BackupState.ERROR;
                    // The record is serialized again further down for the archive folder, so any
                    // later change to _backup must happen before the matching ToJson call.
                    var backupJson = _backup.ToJson();
                    zip.AddEntry("BackupInformation.json", backupJson,Encoding.UTF8);
                    // The log file is placed in the archive's "log" folder; messages written after
                    // Save are not included.
                    zip.AddFile(_logFile, "log");

                    try
                    {
                        zip.Save(Path.Combine(_backup.TargetFolder, _backup.TargetFilename + ".dvBackup"));
                    }
                    catch (Exception ex)
                    {
                        State = BackupState.ERROR;
                        _backupLog.Error("Error while saving backup archive.", ex);
                        _serverLog.Error("Error while saving backup archive.", ex);
                    }
                    // Recomputed so a failure during Save, or a ZipError during Save, is reflected
                    // in the record written to the archive folder.
                    _backup.Successful = State != BackupState.ABORT && State != BackupState.ERROR;

                    // The record is written to ArchivFolder as TargetFilename.json. It is retried
                    // up to 10 times, 250 ms apart, so it gives up after about 2.5 seconds. A
                    // final failure is only logged and does not change State.
                    var backupFile = Path.Combine(_backup.ArchivFolder, _backup.TargetFilename) + ".json";
                    var written = false;
                    var trying = 0;
                    Exception lastException = null;
                    while (trying < 10 && !written)
                    {
                        try
                        {
                            File.WriteAllText(backupFile, _backup.ToJson());
                            written = true;
                        }
                        catch (Exception ex)
                        {
                            lastException = ex;
                            // The attempt counter is zero-based here, so the first failure logs
                            // attempt 0/10.
                            _serverLog.DebugFormat("Fehler beim Schreiben der Datei: {0} Versuch:{2}/10 Details:{1}", backupFile, ex, trying);
                            trying++;
                            Thread.Sleep(250);
                        }
                    }
                    if (!written)
                    {
                        _serverLog.ErrorFormat("Fehler beim Schreiben der Datei: {0} konnte auch nach mehrmaligen versuchen nicht beschrieben werden. Details:{1}", backupFile, lastException);
                    }
                }

                // FINISHED is reached only when no step, save or zip error set ERROR and no cancel
                // set ABORT.
                if (State != BackupState.ABORT && State != BackupState.ERROR)
                {
                    State = BackupState.FINISHED;
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are swallowed, so the completion handler sees no Error.
                // State stays where it was, for example INITIALIZED, and the backup is then
                // reported as unsuccessful because it is not FINISHED.
                _backupLog.Error("Unknown Error while running backupworker.", ex);
                _serverLog.Error("Unknown Error while running backupworker.", ex);
            }
        }

        /// <summary>
        /// Opens a step. Overall progress is the share of steps already completed, using integer
        /// division: with 4 steps, step 3 gives (2*100)/4 = 50. It is only called from the loops,
        /// which do not run without instructions, so _backupSteps is not zero here.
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
                _overallPercentFinished = ((_currentStep-1) * 100) / _backupSteps;
            }

            ReportProgress();
        }

        /// <summary>
        /// Closes a step. With 4 steps, finishing step 3 gives 300/4 = 75. The one-second sleep
        /// adds at least a second to every step.
        /// </summary>
        private void FinishStep()
        {
            _currentPercentInStepFinished = 100;
            _overallPercentFinished = (_currentStep * 100) / _backupSteps;
            ReportProgress();
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Maps a server's in-step percentage onto overall progress as the base of completed steps
        /// plus percentInStep/_backupSteps. With 4 steps, step 4 at 60% gives 75 + (int)(0.25*60) =
        /// 90.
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
                _overallPercentFinished = ((_currentStep - 1) * 100) / _backupSteps;
            }

            _overallPercentFinished += (int)((1f / _backupSteps) * percentInStep);
            ReportProgress();
        }

        private void ReportProgress()
        {
            RaiseBackupInformation(AdminInformationEventMessageType.INFO, $"Backupschritt {_currentStep} of {_backupSteps}", AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
            _serverLog.DebugFormat("Backup step {0} of {1}. {2}% Finished. {3}% overall", _currentStep, _backupSteps, _currentPercentInStepFinished, _overallPercentFinished);
        }

        /// <summary>
        /// Runs after DoWork returns. File.Copy does not overwrite, so an existing
        /// TargetFilename_log.json in the archive folder only produces a warning.
        /// </summary>
        private void BackupWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string logfilearchiv = Path.Combine(_backup.ArchivFolder, _backup.TargetFilename + "_log") + ".json";

            try
            {
                File.Copy(_logFile, logfilearchiv);
            }
            catch (Exception ex)
            {
                _serverLog.Warn("Could not copy log file to " + logfilearchiv, ex);
            }

            // The backup logger is disposed before the temp folder holding its log file is
            // cleared.
            LogHelper.DisposeLogger(_loggerName);
            ClearTempFiles();

            // The manager is set back to Ready before the final state is settled and before
            // BackupFinishedEvent, so StartBackupService can accept a new backup from this point
            // on.
            BackupManager.Instance.OperationState = BackupManagerOperationState.Ready;

            // Cancelled is true when DoWork set e.Cancel after seeing a cancel request. Error is
            // set only if an exception escaped DoWork, which its outer catch largely prevents.
            if (e.Cancelled)
            {
                State = BackupState.ABORT;
            }

            if (e.Error != null)
            {
                State = BackupState.ERROR;
            }

            RaiseBackupFinished(new BackupFinishedEventArgs()
            {
                Successful = State == BackupState.FINISHED,
                Started    = _backup.Started

            });
        }

        /// <summary>
        /// Deletes only files named TargetFilename.* in the temp folder, which includes the log
        /// file named after the logger, and then the folder itself. The folder delete is not
        /// recursive, so any other file left there makes it fail, which is only logged as a
        /// warning.
        /// </summary>
        private void ClearTempFiles()
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(_backup.TempFolder);
                if (di.Exists)
                {
                    FileInfo[] files = di.GetFiles(_backup.TargetFilename + ".*");
                    foreach (FileInfo fi in files)
                    {
                        try
                        {
                            fi.Delete();
                        }
                        catch (Exception ex)
                        {
                            _serverLog.Warn("Could not delete temporary file " + fi.FullName, ex);
                        }
                    }

                    di.Delete();
                }
            }
            catch (Exception ex)
            {
                _serverLog.Warn("Error while clearing temporary files", ex);
            }
        }
        #endregion

        /// <summary>
        /// Maps each absolute source path to the folder it gets inside the archive. All types get
        /// the files in the product's license folder. Admin adds five settings files beside the
        /// executable, Server and CyraVikServices add two, API adds two plus its config folder, and
        /// OUTLOOK_ADDIN adds one. Dictionary.Add throws on a duplicate path, which the caller
        /// records as a failed product.
        /// </summary>
        private Dictionary<string, string> GatherProductBackupFiles(dvProductBackupInstruction instruction)
        {
            Dictionary<string,string> files = new Dictionary<string, string>();

            dvBackupProduct product = instruction.BackupProduct;
            string productFolder = product.FullFolderName;
            string licenseFolder = Path.Combine(productFolder, "license");

            if (Directory.Exists(licenseFolder))
            {
                var licenseFiles = Directory.GetFiles(licenseFolder);
                if (licenseFiles == null || licenseFiles.Length == 0)
                {
                    _backupLog.InfoFormat("No license files found for product {0}.", product.FolderName);
                    _serverLog.InfoFormat("No license files found for product {0}.", product.FolderName);
                }
                else
                {
                    foreach (var licenseFile in licenseFiles)
                    {
                        // Archive folder is FolderName/license, so products with different folder
                        // names do not collide.
                        files.Add(licenseFile, String.Join("/", product.FolderName, "license"));
                        _backupLog.InfoFormat("Backup license file: {0}", licenseFile);
                        _serverLog.InfoFormat("Backup license file: {0}", licenseFile);
                    }
                }
            }
            else
            {
                _backupLog.InfoFormat("No license folder found for product {0}.", product.FolderName);
                _serverLog.InfoFormat("No license folder found for product {0}.", product.FolderName);
            }
            
            // These paths are listed without checking that the files exist; BackupProduct skips
            // missing ones with a warning.
            if (product.InstalledProductType == dvProductType.Admin)
            {
                // The admin also backs up its connection, user and cron files next to the
                // executable.
                files.Add(product.FullExePathName + ".connections", product.FolderName);
                files.Add(product.FullExePathName + ".dvsettings", product.FolderName);
                files.Add(product.FullExePathName + ".users", product.FolderName);
                files.Add(product.FullExePathName + ".log4net", product.FolderName);
                files.Add(product.FullExePathName + ".crons", product.FolderName);
            }
            else if( product.InstalledProductType == dvProductType.Server)
            {
                files.Add(product.FullExePathName + ".dvsettings", product.FolderName);
                files.Add(product.FullExePathName + ".log4net", product.FolderName);
            }
            else if (product.InstalledProductType == dvProductType.API)
            {
                files.Add(product.FullExePathName + ".dvsettings", product.FolderName);
                files.Add(product.FullExePathName + ".log4net", product.FolderName);

                string configFolder = Path.Combine(productFolder, "config");

                if (Directory.Exists(configFolder))
                {
                    var configFiles = Directory.GetFiles(configFolder);
                    if (configFiles == null || configFiles.Length == 0)
                    {
                        _backupLog.InfoFormat("No config files found for product {0}.", product.FolderName);
                        _serverLog.InfoFormat("No config files found for product {0}.", product.FolderName);
                    }
                    else
                    {
                        foreach (var configFile in configFiles)
                        {
                            files.Add(configFile, String.Join("/", product.FolderName, "config"));
                            _backupLog.InfoFormat("Backup config file: {0}", configFile);
                            _serverLog.InfoFormat("Backup config file: {0}", configFile);
                        }
                    }
                }
                else
                {
                    _backupLog.InfoFormat("No config folder found for product {0}.", product.FolderName);
                    _serverLog.InfoFormat("No config folder found for product {0}.", product.FolderName);
                }
            }
             else if (product.InstalledProductType == dvProductType.CyraVikServices)
            {
                files.Add(product.FullExePathName + ".dvsettings", product.FolderName);
                files.Add(product.FullExePathName + ".log4net", product.FolderName);
            }
             else if (product.InstalledProductType == dvProductType.OUTLOOK_ADDIN)
             {
                 files.Add(product.FullExePathName + ".dvsettings", product.FolderName);
             }

            return files;
        }

        /// <summary>
        /// Adds a product's gathered files to the shared ZipFile and stamps the instruction with
        /// start, end and backup id, which the JSON record carries.
        /// </summary>
        private void BackupProduct(ZipFile zip, dvProductBackupInstruction instruction)
        {
            instruction.Started = DateTime.Now;
            instruction.Backupid = _backup.Id;

            dvBackupProduct product = instruction.BackupProduct;
            RaiseBackupInformation(AdminInformationEventMessageType.INFO, $"Produkt {product.FolderName} wird gesichert.", AdminInformationEventOperationType.BACKUP, _overallPercentFinished);

            var backupFiles = GatherProductBackupFiles(instruction);

            // Creates the product folder in the archive even when none of its files exist.
            ZipEntry productdirectory = zip.AddDirectoryByName(product.FolderName);

            foreach (KeyValuePair<string, string> backupFile in backupFiles)
            {
                // A missing file is a warning only and does not fail the backup.
                if (File.Exists(backupFile.Key))
                {
                    zip.AddFile(backupFile.Key, backupFile.Value);
                    _backupLog.InfoFormat("Backup file: {0}", backupFile.Key);
                }
                else
                {
                    _backupLog.WarnFormat("Could not find file {0}.", backupFile.Key);
                    _serverLog.WarnFormat("Could not find file {0}.", backupFile.Key);
                }
            }

            instruction.Ended = DateTime.Now;
        }

        /// <summary>
        /// Only SERVER instructions that ask for data or documents do anything here. It blocks
        /// until the remote server reports that it is no longer in Backup.
        /// </summary>
        private void BackupServer(dvProductBackupInstruction instruction)
        {
            dvBackupProduct product = instruction.BackupProduct;

            if (product.InstalledProductType == dvProductType.Server)
            {
                if ((instruction.IncludeData || instruction.IncludeDocs))
                {
                    // The running product is found by executable path, ignoring case. If none
                    // matches, FirstOrDefault yields a default pair with a null Value, the next
                    // line throws, and the worker records a server error.
                    InstalledProduct runningProduct = BusinessInstalledProducts.CurrentInstalledProducts.FirstOrDefault(kvp => kvp.Key.EqualsIgnoreCase(product.FullExePathName)).Value;
                    ProductServerClient client = runningProduct.GetInfoClient();

                    // Only PROGRESS messages for BACKUP or BACKUP_DATABASE move this step's share
                    // of overall progress; other server events are ignored.
                    cyravik.Admin.Logic.ProductClient.IncomingServerEventsHandler serverEvent = (object sender, cyravik.Contract.Common.GlobalInformationEventArgs e) =>
                    {
                        if (e.MessageType == cyravik.Contract.Common.GlobalInformationEventMessageType.PROGRESS)
                        {
                            if (e.OperationType == cyravik.Contract.Common.GlobalInformationEventOperationType.BACKUP ||
                                e.OperationType == cyravik.Contract.Common.GlobalInformationEventOperationType.BACKUP_DATABASE)
                            {
                                SetStepProcess(e.Progress);
                            }
                        }
                    };
                    client.IncomingServerEvent += serverEvent;

                    // The server writes its result into this backup's target and temp folders,
                    // under the name TargetFilename-FolderName. MSSQL maps to MSSQL, PostgreSQL
                    // maps to PostgreSQL_Native, and any other engine maps to None. Documents are
                    // included only when IncludeDocs is set, and the index is never included.
                    var serverInstruction = new dvBackupInstruction()
                    {
                        Guid = _backup.Guid,
                        Id = _backup.Id,
                        BinaryFolder = BackupManager.GetDatabaseToolsPath(runningProduct.CurrentConfiguration.ConnectionDatabaseEngine),
                        Name = _backup.TargetFilename + "-" + product.FolderName,
                        PartSize = _backup.PartSize,
                        BackupFolder = _backup.TargetFolder,
                        TempFolder = _backup.TempFolder,
                        IncludeFilesytem = instruction.IncludeDocs,
                        BackupStoreFolder = _backup.ArchivFolder,
                        IncludeIndex = false,
                        DatabaseEngine = runningProduct.CurrentConfiguration.ConnectionDatabaseEngine == dvDatabaseEngine.MSSQL ? DatabaseEngine.MSSQL
                            : runningProduct.CurrentConfiguration.ConnectionDatabaseEngine == dvDatabaseEngine.PostgreSQL ? DatabaseEngine.PostgreSQL_Native : DatabaseEngine.None
                    };
                    client.Backup(serverInstruction);
                    // The short wait before the first poll gives the server time to switch to
                    // Backup, so the loop does not see the previous idle state.
                    Thread.Sleep(200);
                    // The server is polled every 5 seconds. If it never leaves Backup, the loop
                    // has no timeout.
                    while (client.GetBackupInformation() == BackupManagerOperationState.Backup)
                    {
                        Thread.Sleep(5000);
                    }
                    // The server's result is read back from BackupFolder/Name.dvServerBackup. A
                    // missing result or Successful == false marks the whole backup as ERROR.
                    instruction.BackupProduct.ServerBackupInstruction = client.ReadBackupFile(Path.Combine(serverInstruction.BackupFolder, serverInstruction.Name + ".dvServerBackup"));
                    if (instruction.BackupProduct.ServerBackupInstruction == null ||
                        instruction.BackupProduct.ServerBackupInstruction.Successful == false)
                    {
                        State = BackupState.ERROR;
                    }

                    client.IncomingServerEvent -= serverEvent;
                }
            }
        }

        #region ZIP Events

        /// <summary>
        /// Any zip error during Save is reported as a warning event, marks the backup as ERROR and
        /// cancels the save, so a later State check cannot end in FINISHED.
        /// </summary>
        private void ZipError(object sender, ZipErrorEventArgs e)
        {
            if (e.CurrentEntry != null)
            {
                RaiseBackupInformation(AdminInformationEventMessageType.WARN, $"ZIP Error for file: {e.CurrentEntry.FileName} Exception: {e.Exception.ToString()}", AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
            }
            else
            {
                RaiseBackupInformation(AdminInformationEventMessageType.WARN, $"ZIP Error: {e.Exception.ToString()}", AdminInformationEventOperationType.BACKUP, _overallPercentFinished);
            }
            _backupLog.Error("ZIP aborted");
            State = BackupState.ERROR;
            e.Cancel = true;
        }

        private void ZipSaveProgress(object sender, SaveProgressEventArgs e)
        {
            if (State == BackupState.ERROR || State == BackupState.ABORT)
            {
            }
        }

        #endregion
    }
}
