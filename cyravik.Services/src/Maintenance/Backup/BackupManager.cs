/*
 * Process-wide entry point for backups and restores. A single lazily built instance holds a
 * lock-guarded operation state and one event. Each state change, and each event raised by a
 * BackupInstance or RestoreInstance it creates, is passed on to subscribers of
 * BackupInformationEvent. BackupInstanceReadBackupFile reads the instruction stored inside a
 * backup zip, in the form GenerateRestoreInstance accepts.
 */
namespace cyravik.Services.Maintenance.Backup
{
    #region Using Directives

    using System;

    using Ionic.Zip;

    using System.Text;
    using System.Security.Cryptography;
    using System.IO;

    using ServiceStack;

    using cyravik.Contract;

    using cyravik.Data.Dal;
    using cyravik.Contract.Common;
    using cyravik.Services.Common;


    using NHibernate;

    using log4net;

    #endregion

    public class BackupManager
    {

        #region ----------  Member  -------------------------------------

        protected ILog _log = LogManager.GetLogger("cyravik.Services.Maintenance.Backup.BackupManager");

        private readonly object lockBM = new object();
        private readonly object lockBMstate = new object();
        private BackupManagerOperationState _state = BackupManagerOperationState.Ready;
        private ILog _currentBackupLog = null;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// ask at the same time.
        /// </summary>
        private static readonly Lazy<BackupManager> _BackupManager = new Lazy<BackupManager>(() => GetInstance());

        #endregion

        #region ----------  Constructor  --------------------------------

        protected BackupManager()
        {
            // Setting the state through the property also raises the state event, but no handler
            // can be subscribed while the constructor runs, so nothing is sent.
            OperationState = BackupManagerOperationState.Ready;
        }

        private static BackupManager GetInstance()
        {
            BackupManager instance = new BackupManager();

            return instance;
        }

        #endregion

        #region ----------  Properties  ---------------------------------

        public static BackupManager Instance
        {
            get
            {
                return _BackupManager.Value;
            }
        }

        public BackupManagerOperationState OperationState
        {
            get
            {
                lock (lockBMstate)
                {
                    return (_state);
                }
            }
            set
            {
                lock (lockBMstate)
                {
                    _state = value;
                }

                // The event is raised after the lock is released, so handlers run outside it; its
                // message reads the state again through the getter.
                RaiseBackupInformation(new GlobalInformationEventArgs()
                {
                    MessageType = GlobalInformationEventMessageType.BACKUP_MANAGER_STATE,
                    OperationType = GlobalInformationEventOperationType.BACKUP,
                    Message = this.OperationState.ToString()
                });
            }
        }

        #endregion

        #region ----------  Events  -------------------------------------

        public event BackupInformationEventHandler BackupInformationEvent;

        protected virtual void RaiseBackupInformation(GlobalInformationEventArgs e)
        {
            // Copying the delegate first means a handler removed by another thread between the
            // null check and the call cannot cause a null reference.
            BackupInformationEventHandler handler = BackupInformationEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void BackupInstance_OnBackupInformation(object sender, GlobalInformationEventArgs e)
        {
            RaiseBackupInformation(e);
        }

        private void RestoreInstance_OnBackupInformation(object sender, GlobalInformationEventArgs e)
        {
            RaiseBackupInformation(e);
        }
        #endregion

        #region ----------  Public Methods  -----------------------------

        public BackupInstance GenerateBackupInstance(dvBackupInstruction instruction)
        {
            BackupInstance currentBackupManager = new BackupInstance(instruction);
            // The new instance holds a reference back to this manager through the handler; its
            // events reach subscribers as if raised here.
            currentBackupManager.BackupInformationEvent += new BackupInformationEventHandler(BackupInstance_OnBackupInformation);

            return currentBackupManager;
        }

        public RestoreInstance GenerateRestoreInstance(dvBackupInstruction instruction)
        {
            // A null instruction, or one without a Name, yields null and no restore instance.
            if (instruction != null && !string.IsNullOrEmpty(instruction.Name))
            {
                RestoreInstance currentRestoreManager = new RestoreInstance(instruction);
                currentRestoreManager.RestoreInformationEvent += new BackupInformationEventHandler(RestoreInstance_OnBackupInformation);

                return currentRestoreManager;
            }

            return null;
        }

        public dvBackupInstruction BackupInstanceReadBackupFile(string backupFile)
        {
            dvBackupInstruction instruction = null;

            // A missing file returns null.
            if (File.Exists(backupFile))
            {
                using(MemoryStream memStream = new MemoryStream())
                {
                    using (ZipFile zip = ZipFile.Read(backupFile, 
                        new ReadOptions() { Encoding = Encoding.UTF8 }))
                    {
                        foreach (ZipEntry e in zip)
                        {
                            // The entry name is compared exactly, case included, and only the
                            // first match is extracted.
                            if (e.FileName == "BackupInformation.json")
                            {
                                e.Extract(memStream);
                                break;
                            }
                        }

                    }

                    // If no such entry exists, the stream stays empty and an empty string is
                    // parsed.
                    memStream.Seek(0, SeekOrigin.Begin);

                    using (StreamReader stream = new StreamReader(memStream, Encoding.UTF8))
                    {
                        string json = stream.ReadToEnd();
                        instruction = json.FromJson<dvBackupInstruction>();
                        if (instruction != null)
                        {
                            // Name is overwritten with the backup file path, so a parsed
                            // instruction always carries the non-empty Name that
                            // GenerateRestoreInstance requires.
                            instruction.Name = backupFile;
                        }
                    }
                }
            }

            return instruction;
        }

        #endregion
    }
}
