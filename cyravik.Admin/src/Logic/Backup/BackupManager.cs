using AdminInformationEventMessageType = cyravik.Contract.Common.GlobalInformationEventMessageType;
using AdminInformationEventOperationType = cyravik.Contract.Common.GlobalInformationEventOperationType;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using cyravik.Admin.Data;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Contract.Common;
using log4net;
using ServiceStack;
using cyravik.AdminContract.Common;
using cyravik.Admin.Helpers;
using cyravik.Admin.Common;

namespace cyravik.Admin.Logic.Backup {
    /// <summary>
    /// Process-wide singleton that reports its own state changes and the progress of every backup
    /// and restore instance it creates through one BackupInformationEvent.
    /// </summary>
    public class BackupManager {
        protected ILog _log = LogManager.GetLogger("cyravik.Admin.Logic.Backup.BackupManager");

        /// <summary>
        /// The one and only instance of the BackupManager
        /// </summary>
        private static readonly Lazy<BackupManager> _BackupManager = new Lazy<BackupManager>(() => GetInstance());

        /// <summary>
        /// Gets the single instance of the BackupManager. Singleton construct ensures only one instance of the BackupManager exists at a time.
        /// </summary>
        public static BackupManager Instance {
            get {
                return _BackupManager.Value;
            }
        }

        private static BackupManager GetInstance() {
            var m = new BackupManager();
            return m;
        }

        private readonly object lockBM = new object();
        /// <summary>
        /// Guards only _state; it is separate from lockBM so reading the state never waits on other
        /// work.
        /// </summary>
        private readonly object lockBMstate = new object();

        private BackupManagerOperationState _state = BackupManagerOperationState.Ready;

        private ILog _currentBackupLog = null;

        /// <summary>
        /// Gets or sets the state of the backup manager.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public BackupManagerOperationState OperationState {
            get {
                lock (lockBMstate) {
                    return _state;
                }
            }
            set {
                lock (lockBMstate) {
                    _state = value;
                }
                // The event is raised outside the lock so a subscriber that reads OperationState
                // again cannot block on lockBMstate. The message is re-read through the getter and
                // may show a newer value if another thread set it in between.
                RaiseBackupInformation(AdminInformationEventMessageType.INFO, OperationState.ToString(), AdminInformationEventOperationType.BACKUP);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupManager"/> class.
        /// </summary>
        protected BackupManager() {
            // Runs during construction, when nobody can have subscribed yet, so this first Ready
            // notification reaches no one.
            OperationState = BackupManagerOperationState.Ready;
        }

        /// <summary>
        /// Occurs when normal information to be pushed to subscribers
        /// </summary>
        public event BackupInformationEventHandler BackupInformationEvent;

        /// <summary>
        /// Raises a backup information event.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="progress">The progress.</param>
        protected virtual void RaiseBackupInformation(AdminInformationEventMessageType type, string message, AdminInformationEventOperationType operation, int progress = 0) {
            RaiseBackupInformation(new AdminInformationEventArgs { Message = message, MessageType = type, OperationType = operation, Progress = progress });
        }

        /// <summary>
        /// Raises a backup information event.
        /// </summary>
        /// <param name="e">The <see cref="cyravik.AdminContract.Common.AdminInformationEventArgs"/> instance containing the event data.</param>
        protected virtual void RaiseBackupInformation(AdminInformationEventArgs e) {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            BackupInformationEventHandler informEvent = BackupInformationEvent;
            if (informEvent != null) {
                informEvent(this, e);
            }
        }

        void BackupInstance_OnBackupInformation(object sender, AdminInformationEventArgs e) {
            RaiseBackupInformation(e);
        }


        /// <summary>
        /// Each instance's events are forwarded through this manager, so subscribers only need to
        /// attach to the singleton. The handler is never detached, so the manager keeps a reference
        /// to every instance it created.
        /// </summary>
        public BackupInstance GenerateBackupInstance(dvBackup backup) {
            var instance = new BackupInstance(backup);
            instance.BackupInformationEvent += new BackupInformationEventHandler(BackupInstance_OnBackupInformation);
            return instance;
        }

        public RestoreInstance GenerateRestoreInstance(dvBackup backup, AdminUserSession session) {
            var instance = new RestoreInstance(backup, session);
            instance.BackupInformationEvent += new BackupInformationEventHandler(BackupInstance_OnBackupInformation);
            return instance;
        }

        /// <summary>
        /// Gets information for specific backup archive
        /// </summary>
        /// <param name="backupFile">The backup file including full path name.</param>
        /// <returns></returns>
        public dvBackup BackupInstanceReadBackupInformation(string backupFile) {
            // Returns null when the file does not exist. If the archive has no
            // BackupInformation.json, the stream stays empty, the parsed text is empty, and the
            // result depends on what FromJson returns for empty input.
            dvBackup backup = null;
            if (File.Exists(backupFile)) {
                using (var ms = new MemoryStream()) {
                    using (var archive = ZipFile.Read(backupFile)) {
                        foreach (var entry in archive) {
                            if (entry.FileName == "BackupInformation.json") {
                                entry.Extract(ms);
                                break;
                            }
                        }
                    }
                    // Extract leaves the stream position at the end of the written data, so it
                    // must be rewound before reading or the reader would see nothing.
                    ms.Seek(0, SeekOrigin.Begin);
                    using (StreamReader reader = new StreamReader(ms, Encoding.UTF8)) {
                        var jsonString = reader.ReadToEnd();
                        backup = jsonString.FromJson<dvBackup>();
                        if (backup != null) {
                            // The stored JSON carries no location of its own, so the path is
                            // always taken from the file that was actually read.
                            backup.TargetFilename = backupFile;
                        }
                    }
                }
            }
            return backup;
        }

        /// <summary>
        /// Gets a backup instance by using the ID (including the information until now)
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        /// <returns></returns>
        public dvBackup GetBackup(string guid) {
            // Only a null or empty id yields a template for a new backup. Any other id returns
            // null, because looking up stored backups is not done here.
            dvBackup backup = null;
            if (string.IsNullOrEmpty(guid)) {
                backup = new dvBackup {
                    BackupName = "New Backup",
                    Guid = Guid.Empty.ToString(),
                    ArchivFolder = GetBackupArchivePath(),
                    TempFolder = GetBackupTempPath(),
                    Instructions = new List<dvProductBackupInstruction>(),
                    PartSize = 1500
                };
                foreach (var prod in BusinessInstalledProducts.CurrentInstalledProductList) {
                    backup.Instructions.Add(new dvProductBackupInstruction {
                        IncludeConfiguration = true,
                        IncludeData = prod.InstalledProductType == dvProductType.Server ? true : false,
                        IncludeDocs = false,
                        IncludeLicenses = true,
                        BackupProduct = MappingHelper.AutoMapperInstance.Map<dvBackupProduct>(prod)
                    });
                }
            }
            return backup;
        }

        public static string GetBackupArchivePath() {
            var logpath = BusinessInstalledProducts.AdminProduct.CurrentConfiguration.LogBaseDirectory;
            return Path.Combine(logpath, "backups");
        }

        private static string GetBackupTempPath() {
            var temppath = BusinessInstalledProducts.AdminProduct.CurrentConfiguration.TempDirectory;
            // If no temp directory is configured, a subfolder named after the admin product under
            // the user's temp path is used instead, for example %TEMP%\<FolderName>.
            if (string.IsNullOrEmpty(temppath)) {
                temppath = Path.Combine(Path.GetTempPath(), BusinessInstalledProducts.AdminProduct.FolderName);
            }
            return temppath;
        }

        /// <summary>
        /// Gets a path to the related database tools to create an database dump (backup).
        /// </summary>
        /// <param name="engine">The database engine to use (SQLServer, ...)</param>
        /// <returns></returns>
        internal static string GetDatabaseToolsPath(dvDatabaseEngine engine) {
            // For SQL Server this returns the full path of sqlcmd.exe, but for PostgreSQL it
            // returns the containing folder, so callers must treat the result differently per
            // engine. Null means the tool was not found or the engine is not supported.
            if (engine == dvDatabaseEngine.MSSQL) {
                var executable = string.Empty;
                executable = clsHelper.GetFullPath("sqlcmd.exe");
                if (File.Exists(executable)) {
                    return executable;
                } else {
                    return null;
                }
            } else if (engine == dvDatabaseEngine.PostgreSQL) {
                var pg_dump = string.Empty;
                var pg_restore = string.Empty;
                var installationPath = string.Empty;
                if (BusinessInstalledProducts.DatabaseProduct != null) {
                    installationPath = BusinessInstalledProducts.DatabaseProduct.FullExePathName;
                }
                // With no installed database product, the tools are searched via
                // clsHelper.GetFullPath; otherwise they must sit next to the product's executable.
                if (string.IsNullOrEmpty(installationPath)) {
                    pg_dump = clsHelper.GetFullPath("pg_dump.exe");
                    pg_restore = clsHelper.GetFullPath("pg_restore.exe");
                } else {
                    installationPath = Path.GetDirectoryName(installationPath);
                    pg_dump = Path.Combine(installationPath, "pg_dump.exe");
                    pg_restore = Path.Combine(installationPath, "pg_restore.exe");
                }
                // A folder only qualifies when it holds both pg_dump.exe and pg_restore.exe,
                // because backup and restore need both tools.
                if (File.Exists(pg_dump) && File.Exists(pg_restore)) {
                    return Path.GetDirectoryName(pg_dump);
                } else {
                    return null;
                }
            } else {
                return null;
            }
        }




    }
}
