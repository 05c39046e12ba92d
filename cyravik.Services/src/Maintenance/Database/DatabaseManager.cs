/*
 * Coordinates one database behind the service through a single lazily built manager whose concrete
 * engine subclass is chosen from server settings. The manager probes the server and database,
 * records what it finds in DatabaseInformation, runs versioned update scripts, prepares backup and
 * restore processes, and hands full-text index work to an IndexManager. Shared methods pick the
 * engine by DatabaseInformation.Engine and cast this to the matching subclass, so the runtime type
 * must agree with that value. Checks, updates, index transfers and configuration writes run on new
 * threads. Operations that take lockDM re-check OperationState inside it, so only one of them
 * works at a time, and one whose state test fails does nothing.
 */
using cyravik.AdminContract;
using cyravik.AdminContract.Common;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Branding;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Index;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;
using CyravikContract = cyravik.Contract.Common;

namespace cyravik.Services.Maintenance.Database
{
    using Configuration = cyravik.Data.Dal.Configuration;

    /// <summary>
    /// Base of the engine-specific managers. By the time a constructor of a subclass returns, the
    /// base constructor has validated the configuration, loaded the script file and completed a
    /// first database check.
    /// </summary>
    public abstract class DatabaseManager
    {
        #region properties

        /// <summary>
        /// This class assigns the object only in the constructor; every later check mutates the
        /// same instance, so a local copy of the reference, as taken by several methods, still sees
        /// later changes.
        /// </summary>
        public DatabaseInformation DatabaseInformation { get; protected set; }

        /// <summary>
        /// Last fallback in UpdateDatabase, used when neither the database nor the caller supplies
        /// a language.
        /// </summary>
        public const string DEFAULT_DATABASE_LANGUAGE = "de";

        /// <summary>
        /// Loaded once in the constructor for the configured engine and brand. Its Brand is
        /// overwritten when a database reports a specific brand, so script counts and available
        /// versions follow the detected brand.
        /// </summary>
        private DatabaseScriptManager _scriptManager;
        /// <summary>
        /// Receives the indexes found in a cyravik database on each check and the paths given to
        /// AddIndex; its information events are forwarded through DatabaseInformationEvent.
        /// </summary>
        private IndexManager _indexManager;

        /// <summary>
        /// Static, so all instances and both engine subclasses write to the same named logger.
        /// </summary>
        protected static ILog _log = log4net.LogManager.GetLogger("cyravik.Services.Maintenance.Database.DatabaseManager");

        /// <summary>
        /// Guarded by lockDMstate rather than lockDM, so the state can be read while a long
        /// operation holds lockDM.
        /// </summary>
        public CyravikContract.DatabaseManagerOperationState OperationState
        {
            get
            {
                lock (lockDMstate)
                {
                    return _state;
                }
            }
            set
            {
                lock (lockDMstate)
                {
                    _state = value;
                }
                // Raised after leaving the lock on every assignment, even when the value is
                // unchanged, so handlers can read OperationState without blocking. The message
                // re-reads the property and so shows whatever value is current at that moment.
                RaiseDatabaseInformation(new CyravikContract.GlobalInformationEventArgs()
                {
                    MessageType = CyravikContract.GlobalInformationEventMessageType.DATABASE_MANAGER_OPERATION_STATE,
                    Message = OperationState.ToString(),
                    OperationType = CyravikContract.GlobalInformationEventOperationType.STATUS
                });
            }
        }

        /// <summary>
        /// Built on first access to Instance. In Lazy's default thread-safe mode the factory runs
        /// at most once, and an exception from it is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<DatabaseManager> _databaseManager =
                            new Lazy<DatabaseManager>(() => GetInstance());

        #endregion properties

        #region delegates

        /// <summary>
        /// Carries state changes, update progress and forwarded index messages; handlers run on
        /// whichever thread raises the event, often a worker thread started by this class.
        /// </summary>
        public event DatabaseInformationEventHandler DatabaseInformationEvent;

        public event DatabaseBackupInformationEventHandler DatabaseBackupInformationEvent;

        #endregion delegates

        #region state fields

        // Globale Sperre zum zugreifen auf einen DB-Manager
        private readonly object lockDM = new object();

        // Lock falls man den Status der DBMs aud einmal anzeigen lassen möchte
        private readonly object lockDMstate = new object();

        /// <summary>
        /// CheckDatabase joins its worker thread only while the state is still this initial value,
        /// which makes the first check synchronous.
        /// </summary>
        private CyravikContract.DatabaseManagerOperationState _state = CyravikContract.DatabaseManagerOperationState.Initializing;

        private ILog _currentBackupLog = null;

        #endregion state fields

        #region constructor

        /// <summary>
        /// Validation order matters: Engine must be set before the database name and administrative
        /// connection string are resolved, since both dispatch on it, and the brand must be known
        /// before the script manager is built. Each failure logs and throws a plain Exception. The
        /// calls into the subclass run before the body of the subclass constructor, as with any C#
        /// base constructor.
        /// </summary>
        protected DatabaseManager(DatabaseEngine databaseEngine, string connectionString, bool ignoreIndex = false)
        {
            // Stored first because the CheckDatabase call at the end of this constructor reads it
            // in TestDatabaseConnection.
            _ignoreIndex = ignoreIndex;
            // No handler can be attached yet, so this status event reaches no one.
            OperationState = CyravikContract.DatabaseManagerOperationState.Initializing;

            DatabaseInformation = new DatabaseInformation();

            // Only these two engines are accepted. If this value and the subclass disagreed, the
            // "as" casts below would yield null.
            if (databaseEngine == DatabaseEngine.PostgreSQL_Native || databaseEngine == DatabaseEngine.MSSQL)
            {
                DatabaseInformation.Engine = databaseEngine;
            }
            else
            {
                _log.Error("No valid databaseengine type was choosen for database connection. Please check the database configuration.");
                throw new Exception("No valid databaseengine type was choosen for database connection. Please check the database configuration.");
            }

            if (!String.IsNullOrEmpty(connectionString))
            {
                DatabaseInformation.Connectionstring = connectionString;
            }
            else
            {
                _log.Error("An empty connection string was configured for database connection. Please check the database configuration.");
                throw new Exception("An empty connection string was configured for database connection. Please check the database configuration.");
            }

            try
            {
                // Any exception from the subclass is replaced by a generic one, so its details are
                // neither logged nor passed on.
                DatabaseInformation.Name = GetDatabaseName();
            }
            catch (Exception)
            {
                _log.Error("Error while reading connectionstring from database configuration. Please check the database configuration.");
                throw new Exception("Error while reading connectionstring from database configuration. Please check the database configuration.");
            }

            OemBrand brand = OemBrand.ALL;
            // BrandType must parse as an OemBrand, or construction fails. ALL parses but leaves
            // DatabaseInformation.OemBrand unset here; it can still be filled in later when the
            // database reports a brand.
            if (Enum.TryParse(ServerBrandManager.GlobalProfile.BrandType, out brand))
            {
                if (brand != OemBrand.ALL)
                {
                    DatabaseInformation.OemBrand = brand;
                }
            }
            else
            {
                throw new Exception($"Wrong brand for Databasemanager. {ServerBrandManager.GlobalProfile.BrandType}");
            }

            // Built with the brand just resolved; TestDatabaseConnection may change its Brand
            // after the database is probed.
            _scriptManager = new DatabaseScriptManager(DatabaseInformation.Engine, DatabaseInformation.OemBrand);
            _scriptManager.LoadScriptFile();

            _indexManager = new IndexManager();
            // Index messages go out through the same event as database messages.
            _indexManager.IndexInformationEvent += IndexManager_OnIndexInformation;

            // Same dispatch as GetDatabaseName; this value is stored for the subclass operations.
            if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
            {
                DatabaseInformation.Administrationconnectionstring = (this as DatabaseManagerMSSQL).GetAdministrativeConnectionString();
            }
            else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
            {
                DatabaseInformation.Administrationconnectionstring = (this as DatabaseManagerPostgreSQL).GetAdministrativeConnectionString();
            }
            else
            {
                _log.Error("Wrong database engine");
                throw new Exception("Wrong database engine");
            }

            // The state is still Initializing, so CheckDatabase waits for its worker thread and
            // the constructor returns only after the probe.
            CheckDatabase();
        }

        private bool _ignoreIndex = false;

        #endregion constructor

        #region methods

        protected virtual void RaiseDatabaseInformation(CyravikContract.GlobalInformationEventArgs e)
        {
            // Copying the delegate first keeps the null test and the call on the same handler
            // list, even if a handler unsubscribes in between.
            DatabaseInformationEventHandler handler = DatabaseInformationEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void RaiseDatabaseBackupInformation(CyravikContract.GlobalInformationEventArgs e)
        {
            DatabaseBackupInformationEventHandler handler = DatabaseBackupInformationEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Index events carry the same argument type and are passed on unchanged, so subscribers
        /// see index progress on DatabaseInformationEvent.
        /// </summary>
        private void IndexManager_OnIndexInformation(object sender, CyravikContract.GlobalInformationEventArgs e)
        {
            RaiseDatabaseInformation(e);
        }

        /// <summary>
        /// Dispatches on Engine, which the constructor sets before calling this.
        /// </summary>
        private string GetDatabaseName()
        {
            if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
            {
                return (this as DatabaseManagerMSSQL).GetDatabaseName();
            }
            else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
            {
                return (this as DatabaseManagerPostgreSQL).GetDatabaseName();
            }
            else
            {
                _log.Error("Wrong database engine");
                throw new Exception("Wrong database engine");
            }
        }

        /// <summary>
        /// The languages offered by the script file loaded in the constructor.
        /// </summary>
        public string[] GetDatabaseLanguages()
        {
            return this._scriptManager.GetLanguages();
        }

        /// <summary>
        /// Probes server and database on a new thread and refreshes DatabaseInformation. The caller
        /// waits only when the state was Initializing at entry or waitForResult is true; otherwise
        /// it returns at once, and the end of the check shows as the state returning to Ready. The
        /// state is tested outside the lock to skip work cheaply and again inside it, because
        /// another operation may change it while this thread waits.
        /// </summary>
        public void CheckDatabase(bool waitForResult = false)
        {
            // Captured before the thread starts, so the decision to join depends on the state at
            // call time and not on the Checking value the worker sets.
            var opState = OperationState;
            Thread _tmpStatusThread = new Thread(() =>
            {
                _log.Info("Checking for database");

                if (OperationState == CyravikContract.DatabaseManagerOperationState.Initializing || OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                {
                    lock (lockDM)
                    {
                        if (OperationState == CyravikContract.DatabaseManagerOperationState.Initializing || OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                        {
                            OperationState = CyravikContract.DatabaseManagerOperationState.Checking;

                            // Order matters: TestDatabaseConnection folds Cancreatedatabase into
                            // its own create decision, so the server probe must store it first.
                            DatabaseInformation.Cancreatedatabase = TestServerConnection();
                            TestDatabaseConnection();
                        }

                        // This runs even when the inner state check failed, so the indexes of a
                        // cyravik database are added to the index manager on every call that
                        // reaches the lock.
                        if (DatabaseInformation.Iscyravikdatabase)
                        {
                            List<OldIndex> indexes = GetIndexInformation();
                            foreach (OldIndex index in indexes)
                            {
                                _indexManager.AddIndex(index);
                            }
                        }
                    }
                    // Reached only on the path that passed the outer test, so a call that found
                    // another operation running leaves that operation's state alone.
                    OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
                }
            });
            _tmpStatusThread.Start();
            if (opState == CyravikContract.DatabaseManagerOperationState.Initializing || waitForResult)
                _tmpStatusThread.Join();
        }

        /// <summary>
        /// Engine subclasses decide what a valid binaryPath is; an unknown engine gives false.
        /// </summary>
        public bool CheckDatabaseTools(string binaryPath)
        {
            bool result = false;

            DatabaseInformation currentInforamtion = DatabaseInformation;

            if (currentInforamtion.Engine == DatabaseEngine.MSSQL)
            {
                result = (this as DatabaseManagerMSSQL).CheckDatabaseTools(binaryPath);
            }
            else if (currentInforamtion.Engine == DatabaseEngine.PostgreSQL_Native)
            {
                result = (this as DatabaseManagerPostgreSQL).CheckDatabaseTools(binaryPath);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Runs pending scripts on a background thread and returns immediately; progress and the
        /// outcome arrive as events, and nothing happens unless the state is Ready. Entries are
        /// grouped by version: when an entry's version is higher than the one being applied, the
        /// version record for the previous version is written before that entry runs, so the stored
        /// version advances step by step. The bool from each step is handled as an error flag,
        /// where true means the step failed.
        /// </summary>
        public void UpdateDatabase(string language, string tmpApiGuid, string tmpPassword)
        {
            Thread _tmpStatusThread = new Thread(() =>
            {
                int progress = 0;
                // Counts progress steps: one per entry, one more for the first entry's version and
                // one per version change.
                int scriptEntryCue = 0;

                ProductVersion tmpVersionupdate = null;
                OemBrand tmpBrandupdate = OemBrand.ALL;
                // Position of the last entry run; a version record is written at position + 1 so
                // it follows that entry.
                int position = 0;
                // One host is shared by every C# script entry of this run.
                var hostFunctions = new DatabaseUpdateScriptHost();

                if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                {
                    // Preference order: the language stored in the database, then the argument,
                    // then DEFAULT_DATABASE_LANGUAGE, so an existing database keeps its language
                    // whatever the caller passes.
                    string lang = DatabaseInformation.Language;
                    if (String.IsNullOrEmpty(lang))
                    {
                        lang = language;
                        if (String.IsNullOrEmpty(lang))
                        {
                            lang = DEFAULT_DATABASE_LANGUAGE;
                        }
                    }
                    lock (lockDM)
                    {
                        if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                        {
                            OperationState = CyravikContract.DatabaseManagerOperationState.Updating;
                            Boolean success = false;
                            // Counts version records; it starts at 1 for the record written after
                            // the loop and enlarges the progress divisor.
                            var cntri = 1;
                            DatabaseInformation currentDatabaseInformation = DatabaseInformation;

                            _log.InfoFormat("Starting database update/creation {2}:{1}:{0}", lang, DatabaseInformation.Version, DatabaseInformation.OemBrand);

                            // An update runs only when a new database can be created, or when the
                            // database is already a cyravik database or an empty one. Otherwise
                            // the lock is released without doing anything.
                            if ((currentDatabaseInformation.Cancreatedatabase && !currentDatabaseInformation.Databaseexists) || currentDatabaseInformation.Iscyravikdatabase ||
                                currentDatabaseInformation.Isemptydatabase)
                            {
                                // Entries newer than the stored version for this language, in the
                                // order the script manager returns them. With none, the loop is
                                // skipped, the version call below gets null and returns false, and
                                // a finish event with progress 0 is still raised.
                                List<DatabaseScriptEntry> scriptEntries = _scriptManager.GetScriptSince(DatabaseInformation.Version, lang);

                                foreach (DatabaseScriptEntry s in scriptEntries)
                                {
                                    scriptEntryCue++;
                                    // The first entry opens the first version group and adds one
                                    // extra progress step.
                                    if (tmpVersionupdate == null)
                                    {
                                        scriptEntryCue++;
                                        tmpVersionupdate = s.Version;
                                        tmpBrandupdate = s.Brand;
                                    }
                                    // A higher version closes the previous group by recording its
                                    // version before the new entry runs; that call's result is
                                    // replaced by the result of the entry that follows.
                                    if (s.Version > tmpVersionupdate)
                                    {
                                        scriptEntryCue++;
                                        cntri++;
                                        success = ExecuteVersionScriptEntry(tmpVersionupdate, tmpBrandupdate, position + 1, lang);
                                        tmpVersionupdate = s.Version;
                                        tmpBrandupdate = s.Brand;
                                    }

                                    // Example with four entries, where the first two have version
                                    // A and the last two a higher version B: progress goes
                                    // 2*100/5=40, 3*100/5=60, then after the version change
                                    // 5*100/6=83 and 6*100/6=100.
                                    progress = (scriptEntryCue * 100) / (scriptEntries.Count + cntri);

                                    success = ExecuteScriptEntry(s, hostFunctions, tmpApiGuid, tmpPassword);

                                    RaiseDatabaseInformation(new CyravikContract.GlobalInformationEventArgs()
                                    {
                                        MessageType = CyravikContract.GlobalInformationEventMessageType.INFO,
                                        Message = s.Name,
                                        OperationType = CyravikContract.GlobalInformationEventOperationType.UPDATE_DATABASE,
                                        Progress = progress
                                    });

                                    // Aborts only when the entry is marked HoldOnError and
                                    // reported an error; a failed entry without that flag lets the
                                    // loop go on. After an abort, success stays true, so neither
                                    // the final version record nor the finish event below is
                                    // produced, and position still holds the previous entry.
                                    if (s.HoldOnError & success)
                                    {
                                        RaiseDatabaseInformation(new CyravikContract.GlobalInformationEventArgs()
                                        {
                                            MessageType = CyravikContract.GlobalInformationEventMessageType.ERROR,
                                            Message = "Error executing command [Brand:" + s.Brand.ToString() + " Version:" + s.Version.ToString() + " Position:" + s.Position.ToString() + "]" + s.Name,
                                            OperationType = CyravikContract.GlobalInformationEventOperationType.UPDATE_DATABASE,
                                            Progress = progress
                                        });
                                        _log.Error("Updating database aborted.");
                                        break;
                                    }
                                    position = s.Position;
                                }
                                // The final version record is written only after an error-free
                                // last step; if writing it reports an error, an error event is
                                // raised.
                                if (!success)
                                {
                                    success = ExecuteVersionScriptEntry(tmpVersionupdate, tmpBrandupdate, position + 1, lang);

                                    if (success)
                                    {
                                        RaiseDatabaseInformation(new CyravikContract.GlobalInformationEventArgs()
                                        {
                                            MessageType = CyravikContract.GlobalInformationEventMessageType.ERROR,
                                            Message = "Error executing command [Brand:" + tmpBrandupdate.ToString() + " Version:" + tmpVersionupdate.ToString() + " Position:" + position.ToString() + 1.ToString() + "]"
                                                         + "Updated database to" + tmpVersionupdate.ToString(),
                                            OperationType = CyravikContract.GlobalInformationEventOperationType.UPDATE_DATABASE,
                                            Progress = progress
                                        });
                                        _log.Error("Updating database aborted.");
                                    }
                                }
                                // The finish event and the follow-up check happen only when the
                                // last entry and the final version record both reported no error.
                                // The state is set to Ready first so the started CheckDatabase
                                // passes its state test. That check waits on its own thread for
                                // lockDM, which this thread still holds, and CheckDatabase does
                                // not join here because the state is Ready and waitForResult is
                                // false.
                                if (!success)
                                {
                                    RaiseDatabaseInformation(new CyravikContract.GlobalInformationEventArgs()
                                    {
                                        MessageType = CyravikContract.GlobalInformationEventMessageType.FINISH,
                                        Message = "Update successful",
                                        OperationType = CyravikContract.GlobalInformationEventOperationType.UPDATE_DATABASE,
                                        Progress = progress
                                    });
                                    OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
                                    CheckDatabase();
                                }
                            }
                        }
                    }
                    // Reached on every path that passed the outer Ready test, including runs that
                    // aborted or where the database qualified for no update.
                    OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
                }
            });
            _tmpStatusThread.Start();
        }

        /// <summary>
        /// Returns true when the entry failed and false otherwise. C# entries run through
        /// DatabaseUpdateScriptCaller with the shared host. Any exception counts as a failure and
        /// is not logged here, and an empty C# script counts as no error. SQL entries go to the
        /// engine subclass together with the API GUID and password; an unknown engine counts as a
        /// failure.
        /// </summary>
        private bool ExecuteScriptEntry(DatabaseScriptEntry s, DatabaseUpdateScriptHost host, string apiGuid, string password)
        {
            bool result = false;

            if (s.IsCSScript)
            {
                if (!String.IsNullOrEmpty(s.Script))
                {
                    try
                    {
                        DatabaseUpdateScriptCaller.CallScriptFromString(s.Script, true, host);
                    }
                    catch (Exception)
                    {
                        result = true;
                    }
                }
            }
            else
            {
                if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
                {
                    result = (this as DatabaseManagerMSSQL).ExecuteScriptEntry(s, apiGuid, password);
                }
                else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                {
                    result = (this as DatabaseManagerPostgreSQL).ExecuteScriptEntry(s, apiGuid, password);
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        public bool ExecuteVersionScriptEntry(ProductVersion v, OemBrand brand, int position, string language)
        {
            bool result = false;
            if (v != null && v > new ProductVersion(0, 0, 0, 2) /*First stored version in database via sql script*/)
            {
                // Single quotes are doubled so the value stays inside the SQL string literal; a
                // null language is formatted as an empty string.
                var safeLanguage = language?.Replace("'", "''");
                var newScript = new DatabaseScriptEntry()
                {
                    Name = "Updated database to" + v.ToString(),
                    HoldOnError = true,
                    DatabaseEngine = DatabaseInformation.Engine,
                    Version = v,
                    Brand = brand,
                    Position = position
                };
                if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
                {
                    // Both engine variants compare the key columns through UPPER, so the stored
                    // case of Database, Model and Version does not matter; they differ only in
                    // identifier quoting.
                    newScript.Script = string.Format("UPDATE dwadmin.configuration SET [value]='{0}' WHERE UPPER([application])='DATABASE' AND UPPER([section])='MODEL' AND UPPER([key])='VERSION';", v.ToString());
                    newScript.Script += string.Format("INSERT INTO dwadmin.configuration SELECT 'Database', 'Model', 'Language', '{0}', '' WHERE NOT EXISTS (SELECT * FROM dwadmin.configuration WHERE UPPER([application])='DATABASE' AND UPPER([section])='MODEL' AND UPPER([key])='LANGUAGE');", safeLanguage);
                    result = (this as DatabaseManagerMSSQL).ExecuteScriptEntry(newScript, null, null);
                }
                else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                {
                    newScript.Script = string.Format("UPDATE dwadmin.configuration SET \"value\"='{0}' WHERE UPPER( \"application\" ) = 'DATABASE' AND UPPER( \"section\" ) = 'MODEL' AND UPPER( \"key\" ) = 'VERSION'; ", v.ToString());
                    newScript.Script += string.Format("INSERT INTO dwadmin.configuration SELECT 'Database', 'Model', 'Language', '{0}', '' WHERE NOT EXISTS (SELECT * FROM dwadmin.configuration WHERE UPPER( \"application\" ) = 'DATABASE' AND UPPER( \"section\" ) = 'MODEL' AND UPPER( \"key\" ) ='LANGUAGE');", safeLanguage);
                    result = (this as DatabaseManagerPostgreSQL).ExecuteScriptEntry(newScript, null, null);
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Prepares a backup process without starting it. It returns null unless the manager is
        /// Connected and the database exists and is a cyravik database. The process comes from the
        /// engine subclass.
        /// </summary>
        public Process GetBackupProcess(string binaryFolder, string backupFilename, string backupTempFolder)
        {
            Process result = null;
            // Same double check as the other operations, but no intermediate state is set, so the
            // state stays Ready and the assignment after the lock only raises another status
            // event.
            if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
            {
                lock (lockDM)
                {
                    if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                    {
                        DatabaseInformation currentInformation = DatabaseInformation;
                        if (currentInformation.Databaseexists && currentInformation.Iscyravikdatabase)
                        {
                            if (currentInformation.Engine == DatabaseEngine.MSSQL)
                            {
                                result = (this as DatabaseManagerMSSQL).InitializeBackupProcess(binaryFolder, backupFilename, backupTempFolder);
                            }
                            else if (currentInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                            {
                                result = (this as DatabaseManagerPostgreSQL).InitializeBackupProcess(binaryFolder, backupFilename, backupTempFolder);
                            }
                            else
                            {
                                // nothing to do
                            }
                        }
                    }
                }
                OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
            }
            return result;
        }

        /// <summary>
        /// Only PostgreSQL has an implementation. For MSSQL, or when the state is not Ready,
        /// nothing runs and the method returns true. Unlike backup and restore, it does not require
        /// an existing cyravik database, and no check follows here, so DatabaseInformation keeps
        /// the values of the last check until CheckDatabase runs again.
        /// </summary>
        public bool CreateOrReplaceDatabase()
        {
            bool result = true;
            if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
            {
                lock (lockDM)
                {
                    if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                    {
                        DatabaseInformation currentInformation = DatabaseInformation;
                        if (currentInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                        {
                            result = (this as DatabaseManagerPostgreSQL).CreateOrReplaceDatabase();
                        }
                    }
                }
                OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
            }
            return result;
        }

        /// <summary>
        /// Same guards as GetBackupProcess: a restore process is prepared only over an existing
        /// cyravik database while the state is Ready; otherwise the result is null.
        /// </summary>
        public Process GetRestoreProcess(string binaryFolder, string backupFilename, string backupTempFolder)
        {
            Process result = null;
            if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
            {
                lock (lockDM)
                {
                    if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                    {
                        DatabaseInformation currentInformation = DatabaseInformation;
                        if (currentInformation.Databaseexists && currentInformation.Iscyravikdatabase)
                        {
                            if (currentInformation.Engine == DatabaseEngine.MSSQL)
                            {
                                result = (this as DatabaseManagerMSSQL).InitializeRestoreProcess(binaryFolder, backupFilename, backupTempFolder);
                            }
                            else if (currentInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                            {
                                result = (this as DatabaseManagerPostgreSQL).InitializeRestoreProcess(binaryFolder, backupFilename, backupTempFolder);
                            }
                            else
                            {
                                // nothing to do
                            }
                        }
                    }
                }
                OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
            }
            return result;
        }

        #region connectiontest

        /// <summary>
        /// Passes the fixed arguments 3 and 1000 to the subclass; the caller stores the result as
        /// Cancreatedatabase. An unknown engine gives false.
        /// </summary>
        private bool TestServerConnection()
        {
            if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
            {
                return (this as DatabaseManagerMSSQL).TestServerConnection(3, 1000);
            }
            else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
            {
                return (this as DatabaseManagerPostgreSQL).TestServerConnection(3, 1000);
            }
            return false;
        }

        private bool TestDatabaseConnection()
        {
            ProductVersion version = new ProductVersion(0, 0, 0, 0);
            Boolean iscyravikdatabase = false;
            Boolean isemptydatabase = false;
            Boolean databaseexistst = false;
            OemBrand brand = OemBrand.ALL;
            bool result = false;
            bool cancreatedatabase = true;
            bool canupdatedatabase = true;
            string language = null;
            int countScripts = 0;

            if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
            {
                result = (this as DatabaseManagerMSSQL).TestDatabaseConnection(3, 1000,
                                                                                out iscyravikdatabase,
                                                                                out isemptydatabase,
                                                                                out databaseexistst,
                                                                                out version,
                                                                                out brand,
                                                                                out language);
            }
            else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
            {
                result = (this as DatabaseManagerPostgreSQL).TestDatabaseConnection(3, 1000,
                                                                                out iscyravikdatabase,
                                                                                out isemptydatabase,
                                                                                out databaseexistst,
                                                                                out version,
                                                                                out brand,
                                                                                out language);
            }

            DatabaseInformation.Iscyravikdatabase = iscyravikdatabase;
            DatabaseInformation.Isemptydatabase = isemptydatabase;
            DatabaseInformation.Databaseexists = databaseexistst;
            DatabaseInformation.Version = version;

            // A detected brand of ALL keeps the brand already recorded and leaves the script
            // manager's brand unchanged.
            if (brand != OemBrand.ALL)
            {
                DatabaseInformation.OemBrand = brand;
            }

            DatabaseInformation.Language = language;

            if (brand != OemBrand.ALL)
            {
                // have to set brand for scriptmanager after detecting oem brand
                this._scriptManager.Brand = brand;
            }

            // Depends on the brand set just above, since both the count and the highest version
            // follow the script manager's brand.
            countScripts = this._scriptManager.CountScriptEntries(version, language);
            DatabaseInformation.AvailableVersion = _scriptManager.GetHighestAvailableVersion();
            // Creation needs a database that does not exist and is not a cyravik database, on a
            // server whose earlier probe allowed creation.
            cancreatedatabase &= (!iscyravikdatabase) && (!databaseexistst) && DatabaseInformation.Cancreatedatabase;

            canupdatedatabase = (iscyravikdatabase
                &&  (version >= new ProductVersion(1, 8, 7, 0) //First Version where updating was supported
                && (countScripts > 0)));

            // An existing but empty database also counts as updatable when scripts are available
            // for it.
            canupdatedatabase |= databaseexistst && isemptydatabase && countScripts > 0;

            DatabaseInformation.UpdateOrCreatePossible = cancreatedatabase || canupdatedatabase;

            if (version >= new ProductVersion(2, 0, 0, 0) && !_ignoreIndex)
            {
                DatabaseInformation.Indexdirectory = GetCurrentIndexDirectory();
            }
            return result;
        }

        /// <summary>
        /// Reads the Server/FullText/IndexRepository configuration row. InsensitiveLike with no
        /// wildcard matches these names regardless of case. Exactly one match gives its value. No
        /// match, several matches or any exception give an empty string and a log entry.
        /// </summary>
        private string GetCurrentIndexDirectory()
        {
            string res = "";
            UnitOfWork uow;

            try
            {
                uow = new UnitOfWork();

                UnitOfWorkHelpers.Run(uow, (Action<ISession>)((session) =>
                {
                    ICriteria crit = session.CreateCriteria<Configuration>()
                    .Add(Restrictions.InsensitiveLike("Application", "Server"))
                    .Add(Restrictions.InsensitiveLike("Section", "FullText"))
                    .Add(Restrictions.InsensitiveLike("Key", "IndexRepository"));
                    IList<Configuration> configurations = crit.List<Configuration>();
                    if (configurations.Count == 1)
                    {
                        res = configurations[0].Value;
                    }
                    else
                    {
                        _log.Warn("Could not read index directory. Check if the index directory is configured. The default directory will be used.");
                    }
                }), IsolationLevel.ReadUncommitted);
            }
            catch (Exception e)
            {
                _log.Error("Could not read index directory. Check if the index directory is configured. The default directory will be used.", e);
            }

            return res;
        }

        #endregion connectiontest

        #region index related methods

        /// <summary>
        /// Indexes recorded in the database, or an empty list for non-cyravik databases and
        /// unknown engines.
        /// </summary>
        private List<OldIndex> GetIndexInformation()
        {
            if (DatabaseInformation.Iscyravikdatabase)
            {
                if (DatabaseInformation.Engine == DatabaseEngine.MSSQL)
                {
                    return (this as DatabaseManagerMSSQL).GetIndexInformation();
                }
                else if (DatabaseInformation.Engine == DatabaseEngine.PostgreSQL_Native)
                {
                    return (this as DatabaseManagerPostgreSQL).GetIndexInformation();
                }
            }
            return new List<OldIndex>();
        }

        /// <summary>
        /// Blank or whitespace paths are ignored.
        /// </summary>
        public void AddIndex(string repositoryPath)
        {
            if (!string.IsNullOrWhiteSpace(repositoryPath))
            {
                this._indexManager.AddIndex(repositoryPath);
            }
        }

        /// <summary>
        /// The path is registered on the caller's thread before the state test, so it is added even
        /// when the transfer is skipped because another operation is running. The transfer itself
        /// runs in the background under lockDM with the state Transferring, then the state returns
        /// to Ready.
        /// </summary>
        public void TransferIndex(string repositoryPath)
        {
            AddIndex(repositoryPath);
            Thread result = new Thread(() =>
            {
                if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                {
                    lock (lockDM)
                    {
                        if (OperationState == CyravikContract.DatabaseManagerOperationState.Ready)
                        {
                            OperationState = CyravikContract.DatabaseManagerOperationState.Transferring;
                            _indexManager.TransferIndexes();
                        }
                    }
                    OperationState = CyravikContract.DatabaseManagerOperationState.Ready;
                }
            });
            result.Start();
        }

        /// <summary>
        /// Writes indexDirectory to the row GetCurrentIndexDirectory reads, on a background thread
        /// that neither takes lockDM nor tests the state. A single existing row is updated; with no
        /// row, or with several, a new row is saved. Then the in-memory value is set and a
        /// non-blocking CheckDatabase is started from inside the session callback. Exceptions in
        /// the callback are logged as warnings, and nothing is reported to the caller.
        /// </summary>
        public void SetIndexDirectory(string indexDirectory)
        {
            Thread result = new Thread(() =>
            {
                UnitOfWork uow = new UnitOfWork();

                UnitOfWorkHelpers.Run(uow, (Action<ISession>)((session) =>
                {
                    try
                    {
                        ICriteria crit = session.CreateCriteria<Configuration>()
                        .Add(Restrictions.InsensitiveLike("Application", "Server"))
                        .Add(Restrictions.InsensitiveLike("Section", "FullText"))
                        .Add(Restrictions.InsensitiveLike("Key", "IndexRepository"));
                        IList<Configuration> configurations = crit.List<Configuration>();
                        if (configurations.Count == 1)
                        {
                            configurations[0].Value = indexDirectory;
                            session.Update(configurations[0]);
                        }
                        else
                        {
                            var newConfiguration = new Configuration()
                            {
                                Application = "Server",
                                Description = "Path to IndexRepository",
                                Section = "FullText",
                                Key = "IndexRepository",
                                Value = indexDirectory
                            };
                            session.Save(newConfiguration);
                        }
                        this.DatabaseInformation.Indexdirectory = indexDirectory;
                        CheckDatabase();
                    }
                    catch (Exception e)
                    {
                        _log.Warn("Could not update or create index directory configuration entry.", e);
                    }
                }), IsolationLevel.ReadUncommitted);
            });
            result.Start();
        }

        /// <summary>
        /// Edits the registered system with Systemreferenceid 1 on a background thread, without
        /// lockDM or a state test. A null address keeps the stored one, and each log address
        /// mirrors its store address. Systemname is assigned even when null, and Deletemode is set
        /// to 1. If not exactly one row matches, only an error is logged.
        /// </summary>
        public void SetFirstRegisteredSystem(string filestoreaddress, string importstoreaddress, string systemname)
        {
            Thread result = new Thread(() =>
            {
                UnitOfWork uow = new UnitOfWork();

                UnitOfWorkHelpers.Run(uow, (Action<ISession>)((session) =>
                {
                    try
                    {
                        ICriteria crit = session.CreateCriteria<Registeredsystems>()
                        .Add(Restrictions.Eq("Systemreferenceid", 1));
                        IList<Registeredsystems> configurations = crit.List<Registeredsystems>();
                        if (configurations.Count == 1)
                        {
                            configurations[0].Filestoreaddress = filestoreaddress ?? configurations[0].Filestoreaddress;
                            // Takes the new file store address, or the current Filestoreaddress
                            // when the argument is null.
                            configurations[0].Objectlogdbaddress = filestoreaddress ?? configurations[0].Filestoreaddress;
                            configurations[0].Importstoreaddress = importstoreaddress ?? configurations[0].Importstoreaddress;
                            // Takes the new import store address, or the current
                            // Importstoreaddress when the argument is null.
                            configurations[0].Importlogdbaddress = importstoreaddress ?? configurations[0].Importstoreaddress;
                            configurations[0].Systemname = systemname;
                            configurations[0].Deletemode = 1;
                            session.Update(configurations[0]);
                        }
                        else
                        {
                            _log.Error("Could not find first registered system entry entry.");
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Warn("Could set up first registered system.", e);
                    }
                }), IsolationLevel.ReadUncommitted);
            });
            result.Start();
        }

        #endregion index related methods

        /// <summary>
        /// Replaces the script placeholders. A null password falls back to the default admin
        /// password (appSettings DefaultAdminPassword), and a hash of it is replaced as well; the
        /// database password is appSettings DefaultDatabasePassword. The API GUID is parsed only when its
        /// placeholder occurs, so a missing or malformed GUID throws only for scripts that use it.
        /// </summary>
        protected string ParseSqlCommand(string sqlCommand, string apiGuid, string password)
        {
            if (password == null)
            {
                // Only null, not an empty string, triggers the fallback; the hash below is
                // computed from the password in effect.
                password = System.Configuration.ConfigurationManager.AppSettings["DefaultAdminPassword"];
            }

            var passwordHash = CryptoHelper.ConvertPasswordToHash(password);
            if (sqlCommand.Contains("@@APIGUID@@"))
            {
                // A GUID in any format Guid.Parse accepts is written in the standard lowercase
                // hyphenated form; a null or malformed value throws.
                sqlCommand = sqlCommand.Replace("@@APIGUID@@", Guid.Parse(apiGuid).ToString());
            }
            // None of these placeholders occurs inside another, so the order of the replacements
            // does not change the result.
            return sqlCommand.Replace("@@DATABASENAME@@", DatabaseInformation.Name)
                             .Replace("@@PASSWORD@@", password)
                             .Replace("@@PASSWORDHASH@@", passwordHash)
                             .Replace("@@DATABASEPASSWORD@@", System.Configuration.ConfigurationManager.AppSettings["DefaultDatabasePassword"]);
        }

        /// <summary>
        /// Picks the subclass from the engine configured in StaticObjects.CurrentSettings. Its
        /// constructor runs the base constructor, including the blocking first database check, so
        /// the first access to Instance lasts as long as that probe. Any other engine value logs
        /// and throws ApplicationException.
        /// </summary>
        private static DatabaseManager GetInstance()
        {
            // Logik für einzelne Instanzen
            DatabaseManager result = null;

            ServerSettings settings = StaticObjects.CurrentSettings;
            if (settings.CurrentBaseSettings.ConnectionDatabaseEngine == dvDatabaseEngine.MSSQL)
            {
                result = new DatabaseManagerMSSQL(settings.CurrentBaseSettings.ConnectionString);
            }
            else if (settings.CurrentBaseSettings.ConnectionDatabaseEngine == dvDatabaseEngine.PostgreSQL)
            {
                result = new DatabaseManagerPostgreSQL(settings.CurrentBaseSettings.ConnectionString);
            }
            else
            {
                string message = "No database engine configured. Please check database settings.";
                _log.Error(message);
                throw new ApplicationException(message);
            }

            return result;
        }

        /// <summary>
        /// Returns the first matching instance
        /// </summary>
        public static DatabaseManager Instance
        {
            get
            {
                // Every caller gets the same manager; the first call builds it through
                // GetInstance.
                return _databaseManager.Value;
            }
        }

        #endregion methods
    }
}
