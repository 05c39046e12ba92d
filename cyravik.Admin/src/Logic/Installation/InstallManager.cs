/*
 * Tracks the install state of the admin suite and runs installation, update and migration as an
 * ordered list of steps. A single lazily created InstallManager detects its starting state from
 * the installed products and the MigrationManager. It forwards every step's event to its own
 * InstallProcessEvent and raises that event again on each OperationState assignment.
 * StartInstallation resets, stores the InstallConfiguration the steps share and runs the steps on
 * a new thread, moving the state to Installing or Upgrading and then to Aborted or Finished. The
 * fifteen default step executors pass data to each other through
 * Instance.CurrentInstallConfiguration, the installed product list and one fixed backup file.
 */
using AdminInformationEventMessageType = cyravik.Contract.Common.GlobalInformationEventMessageType;
using AdminInformationEventOperationType = cyravik.Contract.Common.GlobalInformationEventOperationType;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Events;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.Admin.Licensing;
using cyravik.Admin.Logic.Backup;
using cyravik.Admin.Logic.CronJobs;
using cyravik.Admin.Logic.Database;
using cyravik.Admin.Logic.DatabaseConnections;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.Installation.Migration;
using cyravik.Admin.Logic.ProductClient;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Maintenance;
using log4net;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace cyravik.Admin.Logic.Installation
{
    /// <summary>
    /// Handlers receive a sender and an AdminInformationEventArgs. For InstallProcessEvent the
    /// sender is always the manager, because RaiseInstallProcessInformation passes this, even when
    /// the event started in a step.
    /// </summary>
    public delegate void InstallProcessEventHandler(object sender, AdminInformationEventArgs e);

    /// <summary>
    /// Instances come only from the protected constructor, which GetInstance calls once for
    /// Instance. The run state lives in OperationState and CurrentInstallConfiguration. The
    /// per-step progress, messages and results live on the step objects of the branding profile.
    /// </summary>
    public class InstallManager
    {
        /// <summary>
        /// Lazy uses its default thread-safe mode, so the constructor and the event registration in
        /// GetInstance run only once, even when the first calls to Instance arrive concurrently.
        /// </summary>
        private static readonly Lazy<InstallManager> _installManager =
             new Lazy<InstallManager>(() => GetInstance());
        /// <summary>
        /// Static, so the step executors built in the static GetDefaultInstallationSteps write to
        /// the same logger as the instance methods.
        /// </summary>
        protected static ILog _log = LogManager.GetLogger(typeof(InstallManager));

        private readonly object lockIM = new object();
        /// <summary>
        /// Guards only the single read or write of _state inside OperationState. A test such as the
        /// three-state check in StartInstallation reads the property several times, taking the lock
        /// each time, so the state can change between those reads.
        /// </summary>
        private readonly object lockIMstate = new object();
        /// <summary>
        /// A separate lock for the configuration reference, so reading the configuration never
        /// waits for a state change and the other way round. It covers the reference only. Fields
        /// of the InstallConfiguration object are changed later without it, for example by
        /// GetInstallationParameter and by the steps.
        /// </summary>
        private readonly object lockIMInstallConfiguration = new object();

        /// <summary>
        /// The constructor always assigns a detected state, so this default value is never the
        /// first state a caller of Instance observes.
        /// </summary>
        private InstallManagerOperationState _state = default(InstallManagerOperationState);
        /// <summary>
        /// Set once in the constructor through the private setter. The state detection,
        /// GetInstallationParameter and several steps read it, the steps through
        /// Instance.MigrationManager.
        /// </summary>
        private MigrationManager _migrationManager;
        /// <summary>
        /// Stays null until StartInstallation stores the caller's configuration. ResetOperationMode
        /// sets it back to null.
        /// </summary>
        private InstallConfiguration _currentInstallConfiguration = null;

        /// <summary>
        /// Create the manager and detects install state
        /// </summary>
        protected InstallManager()
        {
            // The migration manager has to exist before the state is detected, because
            // MigrationPossible decides between Normal and Upgradeable below.
            MigrationManager = new MigrationManager();
            // AdminProduct is dereferenced without a null check, so the constructor requires the
            // admin product to be known. DatabaseProduct may be null, and it then counts as not
            // installed.
            bool serverIsInstalled = BusinessInstalledProducts.AdminProduct.InstalledAsService;
            bool databaseIsInstalled = false;
            if (BusinessInstalledProducts.DatabaseProduct != null)
                databaseIsInstalled = BusinessInstalledProducts.DatabaseProduct.InstalledAsService;
            int count = BusinessInstalledProducts.CountInstalledProducts();
            
            // The suite counts as installed when the admin product runs as a service and either it
            // is the only product, or there are exactly two and the second one is an installed
            // database service. For example, admin plus a database service gives Normal, while
            // admin plus a server gives NotInstalled.
            if (serverIsInstalled && ((count == 1) || (count == 2 && databaseIsInstalled)))
            {
                // These assignments go through the OperationState setter and raise
                // InstallProcessEvent. Nothing can have subscribed while the constructor is still
                // running, so unless a derived class overrides RaiseInstallProcessInformation they
                // only set the state.
                this.OperationState = InstallManagerOperationState.Normal;
                if(MigrationManager.MigrationPossible)
                {
                    // Upgradeable replaces Normal, so an installed suite with a possible migration
                    // ends in Upgradeable after two assignments.
                    this.OperationState = InstallManagerOperationState.Upgradeable;
                }
            }
            else
            {
                this.OperationState = InstallManagerOperationState.NotInstalled;
            }
            // Subscribes to the step objects returned at construction time. StartInstallation and
            // ResetInstallation read InstallationSteps again later, so forwarding covers the steps
            // they run only while the branding profile hands back these same step objects.
            foreach (var p in InstallationSteps)
            {
                // Step events are forwarded to this manager's own InstallProcessEvent, so
                // listeners subscribe in one place instead of on each step.
                p.InstallProcessEvent += new InstallProcessEventHandler(ProcessingStep_OnInformation);
            }
        }

        /// <summary>
        /// Creates the singleton instance and registers it for server events
        /// </summary>
        /// <returns></returns>
        private static InstallManager GetInstance()
        {
            // The constructor runs here, inside the Lazy factory. An exception it throws reaches
            // the caller of Instance, and with the default Lazy mode the same exception is thrown
            // again on later accesses.
            InstallManager im = new InstallManager();
            // A failed registration is only logged. The instance is still returned and used, it
            // just does not receive events through the server events manager.
            try
            {
                //Register the inits Listener as an entrance as well for eventing 
                ServerEventsManager.Instance.RegisterInstallManager(im);
            }
            catch (Exception ex1)
            {
                // Only the fixed text is logged. The details of the caught exception are not
                // written.
                _log.Error("Could not Register EventsListener for InstallManager.");
            }
            return im;
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static InstallManager Instance
        {
            get
            {
                // The first access creates the instance and registers it with ServerEventsManager.
                // The step executors call Instance too and so get the same object that started the
                // run.
                return _installManager.Value;
            }
        }

        /// <summary>
        /// Gets the state of this InstallManager
        /// Thread safe!
        /// </summary>
        public InstallManagerOperationState OperationState
        {
            get
            {
                // The lock makes the read itself consistent, but the returned value can be
                // outdated as soon as the lock is released.
                lock(lockIMstate)
                {
                    return _state;
                }
            }
            // Every assignment raises an INFO event with the state's name as its message, even
            // when the value does not change. For example, ResetOperationMode in an installed
            // suite with a possible migration assigns Normal and then Upgradeable, which raises
            // two events.
            set
            {
                lock(lockIMstate)
                {
                    _state = value;
                }
                // The event is raised after the lock is released, so handlers never run under
                // lockIMstate. The value they read back through OperationState may already have
                // been changed by another thread.
                RaiseInstallProcessInformation(new AdminInformationEventArgs() {  OperationType=AdminInformationEventOperationType.INSTALL,
                    MessageType=AdminInformationEventMessageType.INFO,
                    Message = this.OperationState.ToString(),
                    ProductType = dvProductType.Admin});
            }
        }
        /// <summary>
        /// Contains the installationconfiguration. Could be null
        /// Thread safe
        /// </summary>
        public InstallConfiguration CurrentInstallConfiguration
        {
            get
            {
                // Returns the live object, not a copy, so callers share it with the running steps
                // and with GetInstallationParameter.
                lock (lockIMInstallConfiguration)
                {
                    return _currentInstallConfiguration;
                }
            }
            set
            {
                // Null is allowed here, and ResetOperationMode clears the stored configuration
                // this way.
                lock (lockIMInstallConfiguration)
                {
                    _currentInstallConfiguration = value;
                }
            }
        }
        /// <summary>
        /// Gets the list of all installation steps as configured in the branding
        /// </summary>
        public List<ProcessingStep> InstallationSteps
        {
            get
            {
                // Each access reads the list from the branding profile. The same list drives
                // subscription in the constructor, execution in StartInstallation and clearing in
                // ResetInstallation.
                return AdminBrandManager.AppProfile.InstallationSteps;
            }
        }
        /// <summary>
        /// The manager handling migration from 1.10 to 2.0
        /// </summary>
        public MigrationManager MigrationManager
        {
            get
            {
                return _migrationManager;
            }

            private set
            {
                _migrationManager = value;
            }
        }

        /// <summary>
        /// On every additional finished step, this event will be raised.
        /// </summary>
        public event InstallProcessEventHandler InstallProcessEvent;

        /// <summary>
        /// Subscribed to each step in the constructor. It passes the step's event args through
        /// unchanged, so listeners get the step's message but see the manager as the sender.
        /// </summary>
        private void ProcessingStep_OnInformation(object sender, AdminInformationEventArgs e)
        {
            RaiseInstallProcessInformation(e);
        }

        /// <summary>
        /// Raises the install process event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void RaiseInstallProcessInformation(AdminInformationEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot produce a null invocation.
            var handler = InstallProcessEvent;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Starts the Installation. This method returns immediately; the steps are processed on a background thread until all were processed, aborted or one has failed.
        /// </summary>
        /// <param name="installConfig"></param>
        public void StartInstallation(AdminUserSession userSession, InstallConfiguration installConfig)
        {
            //Allways reset state first
            ResetInstallation(userSession);

            // Installation starts only from these three states. In every other state, such as
            // Installing, Upgrading, Finished or Aborted after a failed reset, the call returns
            // without doing anything and without an error.
            if (this.OperationState == InstallManagerOperationState.Normal ||
               this.OperationState == InstallManagerOperationState.NotInstalled ||
               this.OperationState == InstallManagerOperationState.Upgradeable)
            {
                // Outside the Upgradeable state, a migration request is refused only when a
                // migration is actually possible. When nothing can be migrated, a request with
                // Migrate set passes through unchanged.
                if (this.OperationState != InstallManagerOperationState.Upgradeable)
                {
                    // This test runs before CurrentInstallConfiguration is stored and before the
                    // thread starts, so a refused request leaves the state and the stored
                    // configuration as they were. installConfig must not be null, because Migrate
                    // is read from it here and again on the thread.
                    if (installConfig.Migrate && _migrationManager.MigrationPossible)
                        throw new InstallationValidationException(userSession.UiCulture, "Migration", MessagesResources.InstallationValidationException_Migration);
                }

                // Stored before the thread starts, so steps that go through
                // Instance.CurrentInstallConfiguration already find it. These include the database
                // step, through SetCurrentApiConnection, and the finishing step.
                CurrentInstallConfiguration = installConfig;
                // The steps run strictly in list order on a new foreground thread. Every event
                // raised from a step or from OperationState therefore reaches listeners on this
                // thread, not on the caller's thread.
                Thread t = new Thread(() =>
                {
                    // The state changes to Installing or Upgrading on the new thread, not before
                    // StartInstallation returns. A caller that reads OperationState right after
                    // the call may still see Normal, NotInstalled or Upgradeable.
                    this.OperationState = (installConfig.Migrate) ? InstallManagerOperationState.Upgrading : InstallManagerOperationState.Installing;
                    // The loop passes each step to Execute without checking its
                    // IsInstallationStep, IsMigrationStep or IsUpdateStep flag itself.
                    foreach (var item in this.InstallationSteps)
                    {
                        // Each step gets the caller's session and the same configuration object.
                        // Changes one step makes to that object are visible to every later step.
                        item.Execute(userSession,installConfig);
                        // Only Abort stops the run. A step that ends with Successful false but
                        // Abort false lets all later steps execute.
                        if (item.Abort)
                        {
                            // Setting Aborted here also raises InstallProcessEvent. The check
                            // after the loop then keeps this state instead of replacing it with
                            // Finished.
                            this.OperationState = InstallManagerOperationState.Aborted;
                            // Title and Processstepid identify the step in the log. For the
                            // default steps the id equals the list position, starting at 0.
                            _log.Debug($"Installation/Upgrade/Migration was aborted in step '{item.Title}[{item.Processstepid}]'");
                            break;
                        }
                    }
                    // Finished is reported whenever no step aborted, even if some steps ended
                    // unsuccessful.
                    if (this.OperationState != InstallManagerOperationState.Aborted)
                    {
                        this.OperationState = InstallManagerOperationState.Finished;
                    }
                });
                // No reference to the thread is kept, so this class cannot join or stop the run.
                // Its end shows only through OperationState and the events.
                t.Start();
            }
        }
        /// <summary>
        /// Checkks whether its upgradeable or not
        /// </summary>
        internal void ResetOperationMode()
        {
            // Uses the same product checks as the constructor. The admin product must run as a
            // service, and it must either be the only product or be one of two products with the
            // database installed as a service.
            bool serverIsInstalled = BusinessInstalledProducts.AdminProduct.InstalledAsService;
            bool databaseIsInstalled = BusinessInstalledProducts.DatabaseProduct != null ? BusinessInstalledProducts.DatabaseProduct.InstalledAsService : false;
            int count = BusinessInstalledProducts.CountInstalledProducts();
            //Always reset installconfig on reset
            CurrentInstallConfiguration = null;
            if (serverIsInstalled && ((count == 1) || (count == 2 && databaseIsInstalled)))
            {
                // Normal first, then Upgradeable when a migration is possible, exactly as in the
                // constructor. Each assignment raises its own event.
                this.OperationState = InstallManagerOperationState.Normal;
                if (MigrationManager.MigrationPossible)
                {
                    this.OperationState = InstallManagerOperationState.Upgradeable;
                }
            }
            else if (this.OperationState == InstallManagerOperationState.Aborted)
            {
                // When the suite is not installed, only Aborted is moved back to NotInstalled.
                // Finished, Installing and Upgrading keep their value, and NotInstalled simply
                // stays NotInstalled.
                this.OperationState = InstallManagerOperationState.NotInstalled;
            }
        }
        /// <summary>
        /// Resets the process list.
        /// </summary>
        public void ResetInstallation(AdminUserSession userSession)
        {
            // Only Aborted and NotInstalled are reset. A Finished or running installation keeps
            // its step states and its configuration.
            if (this.OperationState == InstallManagerOperationState.Aborted ||
                this.OperationState == InstallManagerOperationState.NotInstalled)
            {
                // May move the state to Normal or Upgradeable when the products are now installed,
                // and it always clears the stored configuration. StartInstallation checks the
                // state only after this reset, so a run started after an abort begins from the
                // newly detected state.
                ResetOperationMode();
                foreach (var p in InstallationSteps)
                {
                    // Every step is cleared so a new run starts from scratch. ReportProgress sends
                    // the cleared state to listeners right away.
                    p.Started = null;
                    // Progress goes back to 0 because the activation, service configuration and
                    // finishing steps add to it instead of assigning it.
                    p.Progress = 0;
                    p.Abort = false;
                    // Successful is cleared as well. Several steps set it only on some paths, such
                    // as the restore step on success, and would otherwise keep the value from the
                    // previous run.
                    p.Successful = false;
                    p.Finished = null;
                    p.Message = null;
                    // Called once per step, so listeners get one progress report for each cleared
                    // step.
                    p.ReportProgress();
                }
            }
        }

        /// <summary>
        /// Build the Installationparameter for the requested type
        /// </summary>
        /// <returns></returns>
        internal InstallConfiguration GetInstallationParameter(AdminUserSession activeUserSession)
        {
            // Starts as an empty configuration. The branches below fill it or replace it with the
            // stored one, and a state none of them matches returns it unfilled.
            InstallConfiguration iparam = new InstallConfiguration { };

            // This takes the root of the system folder, e.g. "C:\". The base folder then becomes
            // that root combined with the branded standard folder. Linux has no system folder: there
            // the file system root is taken.
            string driveLetter = PlatformHelper.IsLinux ? "/" : Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            // A possible migration takes precedence over the current operation state, including
            // during a running installation.
            if (MigrationManager.MigrationPossible)
            {
                // Install is not assigned in this branch and Update is false. The installation
                // step acts only when Install is true, and the database upgrade step only when
                // Update is true.
                iparam.Migrate = true;
                iparam.Update = false;
                // The base folder is still the branded standard folder under the system root. The
                // data, document, import, log and backup folders below come from the old
                // installation that the migration manager found.
                iparam.BaseInstallationFolder = Path.Combine(driveLetter, AdminBrandManager.AppProfile.StandardInstallFolder);
                iparam.DocumentsFolder = MigrationManager.DocumentsFolder;
                iparam.ImportFolder = MigrationManager.ImportFolder;
                iparam.DatabaseFolder = MigrationManager.DatabaseFolder;
                // This is the new index folder. The full-text step reads the old index location
                // separately through MigrationManager.OldIndexFolder.
                iparam.IndexFolder = MigrationManager.NewIndexFolder;
                iparam.LogFolder = MigrationManager.LogFolder;
                iparam.BackupFolder = MigrationManager.BackupFolder;
                // The database service user and password and the server service user are taken
                // over from the old installation. No server service password is set in this
                // branch.
                iparam.DatabaseServiceUser = MigrationManager.DatabaseServiceUser;
                iparam.DatabaseServicePassword = MigrationManager.DatabaseServicePassword;
                iparam.ServiceUser = MigrationManager.ServerServiceUser;
                iparam.SystemName = MigrationManager.SystemName;
                // In both this branch and the Normal branch, the HTTPS port comes from the admin's
                // current base settings.
                iparam.HttpsPort = Program.CurrentSettings.CurrentBaseSettings.HttpsPort;
            }
            else if (this.OperationState == InstallManagerOperationState.Updateable)
            {
                // For Updateable only the two flags are set. Folders, system name and port keep
                // the values of an empty configuration.
                iparam.Migrate = false;
                iparam.Update = true;
            }
            else if (this.OperationState == InstallManagerOperationState.Normal)
            {
                iparam.Migrate = false;
                iparam.Update = false;
                // In Normal the result is a fresh install proposal. Install is true, so the
                // installation step will set up the database service or register the database
                // connection.
                iparam.Install = true;
                iparam.BaseInstallationFolder = Path.Combine(driveLetter, AdminBrandManager.AppProfile.StandardInstallFolder);
                // These four values are copied from the branding profile. The three branches that
                // return the stored configuration refresh the same first three values on it.
                iparam.SkipSystemName = AdminBrandManager.AppProfile.SkipSystemName;
                iparam.ShowApiConnectionKey = AdminBrandManager.AppProfile.ShowApiConnectionKey;
                iparam.AllowedDatabaseTypes = AdminBrandManager.AppProfile.AllowedDatabaseTypes;
                iparam.OrganisationalSubfolder = AdminBrandManager.AppProfile.OrganisationalSubfolder;

                // With base C:\App and subfolder Org, the folders become: data C:\App\data, docs
                // C:\App\Org\docs, import C:\App\Org\serverimport, index C:\App\index, log
                // C:\App\log, backup C:\App\backup. Without a subfolder, docs and import sit
                // directly under C:\App.
                iparam.DatabaseFolder = Path.Combine(iparam.BaseInstallationFolder, "data");
                // Docs and import start at the base folder, so the optional organisational
                // subfolder can be inserted before their last segment.
                iparam.DocumentsFolder = iparam.BaseInstallationFolder;
                iparam.ImportFolder = iparam.BaseInstallationFolder;
                //If there is an orgnisational subfolder in branding, use it
                if (!String.IsNullOrEmpty(iparam.OrganisationalSubfolder))
                {
                    iparam.DocumentsFolder = Path.Combine(iparam.DocumentsFolder, iparam.OrganisationalSubfolder);
                    iparam.ImportFolder = Path.Combine(iparam.ImportFolder, iparam.OrganisationalSubfolder);
                }
                iparam.DocumentsFolder = Path.Combine(iparam.DocumentsFolder, "docs");
                iparam.ImportFolder = Path.Combine(iparam.ImportFolder, "serverimport");
                iparam.IndexFolder = Path.Combine(iparam.BaseInstallationFolder, "index");
                iparam.LogFolder = Path.Combine(iparam.BaseInstallationFolder, "log");
                iparam.BackupFolder = Path.Combine(iparam.BaseInstallationFolder, "backup");
                
                iparam.SystemName = AdminBrandManager.AppProfile.StandardSystemName;
                // A fixed literal, unlike the system name above, which comes from branding.
                iparam.DatabaseName = "cyravik";

                iparam.HttpsPort = Program.CurrentSettings.CurrentBaseSettings.HttpsPort;
            }
            else if (this.OperationState == InstallManagerOperationState.Upgrading || this.OperationState == InstallManagerOperationState.Installing)
            {
                // The live configuration object is returned and changed in place, so callers see,
                // and can alter, the same instance the running steps use.
                iparam = CurrentInstallConfiguration;
                // StartInstallation stores the configuration before its thread sets Installing or
                // Upgrading, so in these two states the stored reference is set.
                iparam.SkipSystemName = AdminBrandManager.AppProfile.SkipSystemName;
                iparam.ShowApiConnectionKey = AdminBrandManager.AppProfile.ShowApiConnectionKey;
                iparam.AllowedDatabaseTypes = AdminBrandManager.AppProfile.AllowedDatabaseTypes;
                // Install and Migrate are recomputed from the state and overwrite the values the
                // run started with. In Upgrading, for example, Install becomes false and Migrate
                // true. Because this is the live object, steps that have not run yet read these
                // values.
                iparam.Install = this.OperationState == InstallManagerOperationState.Installing;
                iparam.Migrate = this.OperationState == InstallManagerOperationState.Upgrading;
                // Progressing marks a running run. The Finished and Aborted branches set it back
                // to false.
                iparam.Progressing = true;
            }
            else if (this.OperationState == InstallManagerOperationState.Finished)
            {
                // Returns the configuration of the completed run, including the fields the
                // finishing step filled in, ClientUrl and, when an API connection exists,
                // ConnectionKey.
                iparam = CurrentInstallConfiguration;
                iparam.SkipSystemName = AdminBrandManager.AppProfile.SkipSystemName;
                iparam.ShowApiConnectionKey = AdminBrandManager.AppProfile.ShowApiConnectionKey;
                iparam.AllowedDatabaseTypes = AdminBrandManager.AppProfile.AllowedDatabaseTypes;
                iparam.Progressing = false;
                iparam.Finished = true;
            }
            else if (this.OperationState == InstallManagerOperationState.Aborted)
            {
                // Without a stored configuration, for example after a reset, an empty
                // configuration with default values is returned.
                if (CurrentInstallConfiguration != null)
                {
                    // Returns the values of the aborted run with both Progressing and Finished
                    // false, which sets it apart from a completed run.
                    iparam = CurrentInstallConfiguration;
                    iparam.SkipSystemName = AdminBrandManager.AppProfile.SkipSystemName;
                    iparam.ShowApiConnectionKey = AdminBrandManager.AppProfile.ShowApiConnectionKey;
                    iparam.AllowedDatabaseTypes = AdminBrandManager.AppProfile.AllowedDatabaseTypes;
                    iparam.Progressing = false;
                    iparam.Finished = false;
                }
            }
            // States not handled above, such as Upgradeable without a possible migration, also
            // return the empty default configuration.
            return iparam;
        }

        #region Installation Steps Implementation

        internal void SetCurrentApiConnection(string v, string apiConnectionKey, string systemPassword)
        {
            // This requires CurrentInstallConfiguration to be set. During a run it is set by
            // StartInstallation before the steps begin.
            if(CurrentInstallConfiguration.Result_ApiConnection == null)
            {
                // Created on first use, so a second call updates the same ConnectionSettings
                // object instead of replacing it.
                CurrentInstallConfiguration.Result_ApiConnection = new ConnectionSettings();
            }
            // The API user name is always "Api", whatever is passed in the first parameter.
            CurrentInstallConfiguration.Result_ApiConnection.ApiUserName = "Api";
            // The API password and the system password arrive encrypted. They are decrypted with
            // AES, using the password and salt from the appSettings keys ConnectionKeyPassword and
            // ConnectionKeySalt, and stored on the live configuration until WriteApiConnectionFile
            // serializes the connection.
            CurrentInstallConfiguration.Result_ApiConnection.ApiUserPassword = SymmetricCryptoHelper.Decrypt(apiConnectionKey, System.Configuration.ConfigurationManager.AppSettings["ConnectionKeyPassword"], System.Configuration.ConfigurationManager.AppSettings["ConnectionKeySalt"], SymmetricCryptoProvider.SymCryptoService.AES);
            CurrentInstallConfiguration.Result_ApiConnection.SystemPassword = SymmetricCryptoHelper.Decrypt(systemPassword, System.Configuration.ConfigurationManager.AppSettings["ConnectionKeyPassword"], System.Configuration.ConfigurationManager.AppSettings["ConnectionKeySalt"], SymmetricCryptoProvider.SymCryptoService.AES);
        }

        internal string WriteApiConnectionFile()
        {
            // Stays empty unless the API connection file is written. It is the method's return
            // value.
            string text = string.Empty;

            // Receives the encrypted installation configuration, which goes only into the
            // .installConfiguration file and is never returned.
            string connectionkey = string.Empty;
            if (CurrentInstallConfiguration != null)
            {
                // A copy is used so that removing the password and the API connection affects only
                // what is written to the file, not the live configuration.
                var ic = CurrentInstallConfiguration.CreateCopy();
                ic.ServicePassword = null;
                ic.Result_ApiConnection = null;
                // The copy is serialized to JSON and encrypted with Rijndael, using the
                // ConfigurationKeyPassword and ConfigurationKeySalt appSettings. This is a
                // different pair from the ConnectionKey settings that SetCurrentApiConnection
                // decrypts with.
                connectionkey = SymmetricCryptoHelper.Encrypt(ic.ToJson(),
                    System.Configuration.ConfigurationManager.AppSettings["ConfigurationKeyPassword"],
                    System.Configuration.ConfigurationManager.AppSettings["ConfigurationKeySalt"],
                    SymmetricCryptoProvider.SymCryptoService.Rijndael);
                _log.Debug("Install-Configuration-Setup successfull.");
                // The file is named after the normalized product name, e.g.
                // "Product.installConfiguration", in the base installation folder.
                string icPath = Path.Combine(CurrentInstallConfiguration.BaseInstallationFolder,
                    AdminBrandManager.GlobalProfile.NormalizedProductName + ".installConfiguration");
                // WriteAllText creates the file or overwrites an existing one. The base
                // installation folder must already exist, otherwise the call throws.
                File.WriteAllText(icPath, connectionkey);

                // The API connection file is written only when the database step returned an API
                // connection key.
                if (CurrentInstallConfiguration.Result_ApiConnection != null)
                {
                    // apic is the live Result_ApiConnection, so the endpoints and the
                    // authentication id set below remain on the configuration after the file is
                    // written.
                    var apic = CurrentInstallConfiguration.Result_ApiConnection;
                    // Both the admin product and the server product must be in the list, because
                    // the next line dereferences their configurations without a null check.
                    InstalledProduct adminProduct = BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType == dvProductType.Admin);
                    InstalledProduct server = BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);

                    // The endpoints are built from the admin product's HTTPS port, the server's
                    // HTTPS alias and the fixed services segment. The server configuration step
                    // makes the alias "server" when none is set.
                    apic.ServiceEndpoints = ServiceEndpointHelper.GetAllServiceEndpoints(adminProduct.CurrentConfiguration.HttpsPort, server.CurrentConfiguration.HttpsAliasName, "services");
                    // 1 is the id of the default authentication configuration.
                    apic.AuthenticationConfigurationId = 1; //The Id of the default service name
                    text = SymmetricCryptoHelper.Encrypt(apic.ToJson(),
                        System.Configuration.ConfigurationManager.AppSettings["ConfigurationKeyPassword"],
                        System.Configuration.ConfigurationManager.AppSettings["ConfigurationKeySalt"],
                        SymmetricCryptoProvider.SymCryptoService.Rijndael);
                    _log.Debug("API-Connection-Setup successfull.");

                    string filepath = Path.Combine(CurrentInstallConfiguration.BaseInstallationFolder,
                        AdminBrandManager.GlobalProfile.NormalizedProductName + ".apiConnection");
                    // Written beside the installation configuration file, with the same normalized
                    // product name and the .apiConnection extension.
                    File.WriteAllText(filepath, text);
                }
            }

            // Returns the encrypted API connection, or an empty string when there is no
            // configuration or no API connection. The installation configuration file is written
            // either way.
            return text;
        }

        #endregion

        /// <summary>
        /// Builds the entire steps of the productsetup
        /// </summary>
        /// <returns></returns>
        internal static List<ProcessingStep> GetDefaultInstallationSteps()
        {
            // Builds a new list of new step objects on each call. The executors depend on this
            // order. The backup comes before installation, and the installation step registers the
            // default connection that restore and server configuration read. Server configuration
            // turns on the maintenance mode that product configuration turns off.
            return new List<ProcessingStep>() {
                new ProcessingStep() {
                    // Preparation. Like every executor, it gets its own step as ps plus the
                    // session, and reports only by setting Successful, Abort, Message, Progress
                    // and Finished on ps. Here it moves the admin product's log folder when one
                    // was entered and grants the service user rights on the base folder.
                    Processstepid=0,
                    Title = "[ll::installationSteps.Preparation.All.Title]",
                    Description = "[ll::installationSteps.Preparation.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "[ll::installationSteps.Preparation.All.Error]",
                    Successmessage = "[ll::installationSteps.Preparation.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // The admin product is looked up before the fixed pause. When it is
                        // missing, the step neither configures logging nor sets rights, and it
                        // aborts the run.
                        var adminProduct = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.Admin);
                        // A fixed 3-second pause before the preparation work begins.
                        System.Threading.Thread.Sleep(3000);
                        //Update current adminProduct installation Folder.
                        if (adminProduct != null)
                        {
                            ProductConfiguration config;
                            {
                                // The configuration is cloned, so the admin product's current
                                // configuration changes only through ConfigureProduct, and only
                                // when a log folder was entered.
                                config = adminProduct.CurrentConfiguration.Clone();
                                //If there was a installationpath given, we use that one to set the loggings
                                if (!string.IsNullOrEmpty(ps.Configuration.LogFolder))
                                {
                                    config.LogBaseDirectory = ps.Configuration.LogFolder;
                                    // A separate BusinessInstalledProducts is created and disposed
                                    // just for this one ConfigureProduct call.
                                    using (BusinessInstalledProducts bip = new BusinessInstalledProducts(session))
                                        bip.ConfigureProduct(adminProduct, config);
                                }
                            }
                            // Shows the log directory in use afterwards: the entered folder, or
                            // the unchanged one when the configuration had no log folder.
                            ps.Message = $"[ll::installationSteps.Preparation.All.Message1::{config.LogBaseDirectory}]";
                            //If we have an installation folder, set the rights, or at least, try to do it:
                            if (!String.IsNullOrEmpty(ps.Configuration.BaseInstallationFolder))
                            {
                                // A failure to set directory rights is only logged as a warning
                                // and does not fail the step.
                                try
                                {
                                    _log.InfoFormat("Setting diretory rights for user {0} for directory {1}", ps.Configuration.ServiceUser, ps.Configuration.BaseInstallationFolder);
                                    // Rights on the base installation folder go to the service
                                    // user named in the configuration.
                                    SecurityHelper.SetDirectoryRights(ps.Configuration.BaseInstallationFolder, ps.Configuration.ServiceUser);
                                }
                                catch (Exception ex)
                                {
                                    // The exception is the third format argument, so it fills the
                                    // Details placeholder, while the folder argument is not used
                                    // by the format text.
                                    _log.WarnFormat("Could not set directory rights for user {0} for directory. Details:{2}", 
                                        ps.Configuration.ServiceUser,
                                        ps.Configuration.BaseInstallationFolder,
                                        ex);
                                }
                            }

                            // Success depends only on finding the admin product. A rights failure,
                            // already caught above, does not change it.
                            ps.Successful = true;
                        }
                        else
                        {
                            ps.Successful = false;
                        }
                        // The step aborts only when no admin product is found.
                        ps.Abort = !ps.Successful;
                        // Finished is stamped whether or not the step succeeded.
                        ps.Finished = DateTime.Now;
                    }
                },
                new ProcessingStep() {
                    Processstepid = 1,
                    Title = "[ll::installationSteps.Validation.All.Title]",
                    Description = "[ll::installationSteps.Validation.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "[ll::installationSteps.Validation.All.Error]",
                    Successmessage = "[ll::installationSteps.Validation.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Validation. Only a migration validates the service user and stops the
                        // old server. Installs and updates succeed at once with an empty message.
                        var ic = ps.Configuration;
                        ps.Message = "";
                        //Validate User
                        if (ps.Configuration.Migrate)
                        {
                            // SetupSkipValidation changes only the log level here and, further
                            // down, keeps invalid credentials from aborting.
                            if (Program.CurrentSettings.SetupSkipValidation)
                            {
                                _log.WarnFormat("Skipping Validation of service user {0}", ps.Configuration.ServiceUser);
                            }
                            else
                            {
                                _log.InfoFormat("Validation of service user {0}", ps.Configuration.ServiceUser);
                            }
                            // The credentials are checked even when validation is skipped. With
                            // SetupSkipValidation set, invalid credentials never abort the step.
                            ps.Abort = !SecurityHelper.ValidateCredentials(ic.ServiceUser, ic.ServicePassword, false) && !Program.CurrentSettings.SetupSkipValidation;
                            if (ps.Abort)
                            {
                                _log.ErrorFormat("Service user {0} either does not exist or password was wrong.", ps.Configuration.ServiceUser);
                                // The message is built with += from the empty string set above, so
                                // it collects every stage this step reaches.
                                ps.Message += $"[ll::installationSteps.Validation.All.Message1::{ps.Configuration.ServiceUser}]";
                            }
                            else
                            {
                                _log.InfoFormat("Service user {0} validated successfully.", ps.Configuration.ServiceUser);
                                ps.Message += $"[ll::installationSteps.Validation.All.Message2::{ps.Configuration.ServiceUser}]";
                            }
                            // The validation result is reported before the attempt to stop the old
                            // server, which can take time.
                            ps.ReportProgress();
                            if (!ps.Abort)
                            {
                                //Shutdown old Service                            
                                _log.InfoFormat("Trying to stop old Server.", ps.Configuration.ServiceUser);
                                ps.Message += "[ll::installationSteps.Validation.All.Message3]";
                                ps.ReportProgress();
                                // For a migration, the old server must stop successfully,
                                // otherwise the whole run aborts here.
                                ps.Abort = !Instance.MigrationManager.StopOldServer();
                                if (ps.Abort)
                                {
                                    // The message names the product taken from the global branding
                                    // profile with " Server" appended.
                                    ps.Message += $"[ll::installationSteps.Validation.All.Message4::{AdminBrandManager.GlobalProfile.ProductName + " Server"}]";
                                    ps.ReportProgress();
                                    System.Threading.Thread.Sleep(2000);
                                }
                            }
                            // Successful mirrors Abort, so in a migration this step either
                            // succeeds or aborts. It never ends failed while letting the run
                            // continue.
                            ps.Successful = !ps.Abort;
                        }
                        else
                            ps.Successful = true;
                    }
                },
                new ProcessingStep() {
                    Processstepid = 2,
                    Title = "[ll::installationSteps.Licences.All.Title]",
                    Description = "[ll::installationSteps.Licences.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "[ll::installationSteps.Licences.All.Error]",
                    Successmessage = "[ll::installationSteps.Licences.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Licences. Activates the licences in the given zip file. This step never
                        // sets Abort, so a licence failure leaves it unsuccessful but lets the run
                        // continue to activation.
                        var ic = ps.Configuration;
                        var lman = new LicenseManager(session);
                        
                        if(!String.IsNullOrEmpty(ic.LicenseFile))
                        {
                            // Both counts start at 0 and are filled by ProcessZipFile through the
                            // out parameters.
                            int notactivated = 0;
                            int activatedCount = 0;
                            new LicenseManager(session)
                                .ProcessZipFile(ic.LicenseFile, out notactivated, out activatedCount, false);


                            // Success needs every licence in the zip to be activated, and at least
                            // one licence. For example, 3 and 3 succeeds; 3 and 2 reports 1
                            // missing; 0 and 0 fails.
                            ps.Successful = notactivated == activatedCount && notactivated > 0;
                            if (!ps.Successful)
                            {
                                ps.Message = $"[ll::installationSteps.Licences.All.Message1::{notactivated - activatedCount}]";
                            }
                            else
                            {
                                ps.Message = $"[ll::installationSteps.Licences.All.Message2::{activatedCount}]";
                            }
                            // After a zip has been processed the step pauses 2 seconds. The branch
                            // without a file returns at once.
                            System.Threading.Thread.Sleep(2000);
                        }
                        else
                        {
                            // Without a licence file the step succeeds with Message3. The
                            // activation step still checks every product afterwards.
                            ps.Message = $"[ll::installationSteps.Licences.All.Message3]";
                            ps.Successful = true;
                        }
                    }
                },
                 new ProcessingStep() {
                    Processstepid = 3,
                    Title = "[ll::installationSteps.Activation.All.Title]",
                    Description = "[ll::installationSteps.Activation.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "",
                    Executor = (ps, session) =>
                    {
                        // Activation. Checks the licence of every installed product. It repeats
                        // whole passes while licences come from the demo pool and aborts unless
                        // both the server and the services product ended up activated.
                        var ic = ps.Configuration;
                        // Starts as successful. Only an activation failure without a demo-pool
                        // result sets it to false, and no later code in this step sets it back to
                        // true.
                        ps.Successful = true;
                        ps.Message = "";
                        using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                        {
                            _log.DebugFormat($"Checking activations for {BusinessInstalledProducts.CurrentInstalledProductList.Count()} products");
                            bool takenFromDemoPool;
                            // repeatThis and the two activation flags are declared outside the
                            // outer loop. Once any pass activates the server or the services
                            // product, its flag stays true for all later passes.
                            bool repeatThis = false;
                            bool serverActivated = false;
                            bool documentserverActivated = false;
                            do
                            {
                                // Message is cleared at the start of each pass, so after repeated
                                // passes only the last pass's product messages remain.
                                repeatThis = false;
                                ps.Message = "";
                                // With an empty product list the loop body never runs, so the
                                // division below is never reached. Both flags then stay false and
                                // the step aborts.
                                foreach (var ip in BusinessInstalledProducts.CurrentInstalledProductList)
                                {
                                    _log.DebugFormat($"Trying to activate licenses for product {ip.InstalledProductType.ToString()}");
                                    // Progress is reported before it is increased, so listeners
                                    // see the value left by the previous product.
                                    ps.ReportProgress();
                                    // Each product adds 100 divided by the product count using
                                    // integer division. With 3 products the bar rises by 33 per
                                    // product and ends at 99, not 100. When the outer loop
                                    // repeats, the bar is not reset and keeps climbing, so two
                                    // passes over 3 products reach 198.
                                    ps.Progress += 100 / BusinessInstalledProducts.CurrentInstalledProductList.Count;
                                    if (!ip.IsLicensed)
                                    {
                                        // The inner loop retries the same product for as long as
                                        // CheckProduct reports the licence as taken from the demo
                                        // pool.
                                        do
                                        {
                                            // CheckProduct returns whether activation worked and
                                            // sets takenFromDemoPool, which steers both the inner
                                            // and the outer loop.
                                            if (BusinessDP.CheckProduct(ip, out takenFromDemoPool))
                                            {
                                                if (!takenFromDemoPool)
                                                {
                                                    _log.InfoFormat("Successfully activated license for product {0}", ip.InstalledProductType.ToString());
                                                    ps.Message += $"[ll::installationSteps.Activation.All.Message1::{ip.FolderName}]";
                                                    if (ip.InstalledProductType == dvProductType.Server)
                                                        serverActivated = true;
                                                    if (ip.InstalledProductType == dvProductType.CyraVikServices)
                                                        documentserverActivated = true;
                                                }
                                                else
                                                {
                                                    // A demo-pool result leaves the activation flags
                                                    // unset and marks the outer loop for another pass
                                                    // over all products.
                                                    repeatThis = true;
                                                }
                                            }
                                            else
                                            {
                                                if (takenFromDemoPool)
                                                {
                                                    // A failed check with a demo-pool result is handled
                                                    // like a demo-pool success: no message and no flag,
                                                    // just another pass.
                                                    repeatThis = true;
                                                }
                                                else
                                                {
                                                    // A real failure adds a message for the product and
                                                    // makes the step unsuccessful. The Abort set below
                                                    // for the server or the services product is replaced
                                                    // by the final flag check after the loops.
                                                    ps.Message += $"[ll::installationSteps.Activation.All.Message2::{ip.FolderName}]";
                                                    _log.ErrorFormat("Could not activate license for {0}.", ip.InstalledProductType.ToString());
                                                    if (ip.InstalledProductType == dvProductType.Server)
                                                        ps.Abort = true;
                                                    if (ip.InstalledProductType == dvProductType.CyraVikServices)
                                                        ps.Abort = true;
                                                    ps.Successful = false;
                                                }
                                            }
                                        } while (takenFromDemoPool);
                                    }
                                    else
                                    {
                                        // An already licensed product counts as activated for the
                                        // final check, without calling CheckProduct.
                                        _log.InfoFormat("Already activated license for product {0}", ip.InstalledProductType.ToString());
                                        ps.Message += $"[ll::installationSteps.Activation.All.Message1::{ip.FolderName}]";
                                        if (ip.InstalledProductType == dvProductType.Server)
                                            serverActivated = true;
                                        if (ip.InstalledProductType == dvProductType.CyraVikServices)
                                            documentserverActivated = true;
                                    }
                                }
                            } while (repeatThis);
                            // This overwrites any Abort set inside the loop. The step aborts
                            // exactly when the server or the document server was neither activated
                            // nor already licensed in some pass. A failure for any other product
                            // type never aborts the step on its own.
                            ps.Abort = !serverActivated || !documentserverActivated;
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 4,
                    Title = "[ll::installationSteps.Backup.All.Title]",
                    Description = "[ll::installationSteps.Backup.All.Description]",
                    Message = null,
                    IsInstallationStep = false,
                    IsMigrationStep = true,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "[ll::installationSteps.Backup.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Backup. Runs an external backup of the old database into the migration
                        // folder under the base installation folder. A non-zero exit code, a
                        // thread abort or a missing or empty backup file aborts the run.
                        var ic = ps.Configuration;
                        // The backup is always written to the same fixed path under "migration".
                        // The restore step reads from exactly this path.
                        string backupFolder = Path.Combine(ic.BaseInstallationFolder, "migration");
                        // CreateDirectory also creates any missing parent folders, so the base
                        // installation folder does not need to exist yet.
                        if (!Directory.Exists(backupFolder))
                            Directory.CreateDirectory(backupFolder);
                        string backuppath = Path.Combine(backupFolder, "migration_database_dump.bak");
                        _log.InfoFormat("Start backup of old database {0}", backuppath);

                        // The migration manager builds the process. The asynchronous reads below
                        // require it to redirect standard output and error, otherwise
                        // BeginOutputReadLine throws.
                        Process backupProcess = Instance.MigrationManager.InitializeBackupProcess(backuppath);
                        try
                        {
                            // Both streams are written to the info log line by line, and blank
                            // lines are skipped.
                            backupProcess.ErrorDataReceived += (sender, e) =>
                            {
                                if (!string.IsNullOrWhiteSpace(e.Data))
                                    _log.Info(e.Data);
                            };
                            backupProcess.OutputDataReceived += (sender, e) =>
                            {
                                if (!string.IsNullOrWhiteSpace(e.Data))
                                    _log.Info(e.Data);
                            };
                            backupProcess.Start();
                            // Output and error are read asynchronously before WaitForExit, so a
                            // child process that writes a lot cannot block on a full pipe.
                            backupProcess.BeginOutputReadLine();
                            backupProcess.BeginErrorReadLine();

                            // The wait has no time limit, so the step blocks for as long as the
                            // backup tool runs.
                            backupProcess.WaitForExit();

                            // A non-zero exit code is turned into an exception so that it reaches
                            // the general catch, which aborts the step.
                            if (backupProcess.ExitCode != 0)
                            {
                                throw new Exception("Exitcode " + backupProcess.ExitCode);
                            }

                            ps.Successful = true;
                            _log.InfoFormat("Successful finished backup of old database {0}", backuppath);
                        }
                        catch (ThreadAbortException e)
                        {
                            ps.Abort = true;
                            if (!backupProcess.HasExited)
                            {
                                backupProcess.Kill();
                            }
                            _log.Error("Error while backup of old database: {0}", e);
                            ps.Abort = true;
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Error while backup of old database: {0}", ex);
                            ps.Abort = true;
                        }
                        finally
                        {
                            // Close releases the process resources but does not stop a running
                            // process. The check that follows inspects only the file.
                            backupProcess.Close();
                            backupProcess = null;
                            try
                            {
                                _log.Info("Checking database backup");
                                // The backup file is checked in every case. A zero-length file is
                                // deleted and the step aborts; a missing file also aborts the
                                // step.
                                if (!String.IsNullOrEmpty(backuppath))
                                {
                                    FileInfo fileInfo = new FileInfo(backuppath);
                                    if (fileInfo.Exists)
                                    {
                                        // A zero-length file counts as an incomplete backup and is
                                        // deleted, so the restore step, which tests only whether
                                        // the file exists, does not pick it up.
                                        if (fileInfo.Length == 0)
                                        {
                                            _log.Error("Databasebackup not complete. Filesize = 0");
                                            ps.Abort = true;
                                            fileInfo.Delete();
                                        }
                                        else
                                        {
                                            _log.Info("Checking database backup was successful.");
                                            ps.Successful = true;
                                        }
                                    }
                                    else
                                        ps.Abort = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.Error("Error while checking database backup:", ex);
                                ps.Abort = true;
                            }
                        }
                        // The failure message is set only when the step did not end successful.
                        if(!ps.Successful)
                        {
                            ps.Message = $"[ll::installationSteps.Backup.All.Message1]";
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 5,
                    Title = "[ll::installationSteps.Installation.All.Title]",
                    Description = "[ll::installationSteps.Installation.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "[ll::installationSteps.Installation.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Installation. When Install is set, it either installs the embedded
                        // database as a service or registers the chosen database as the default
                        // connection. Without Install it succeeds with Message4.
                        var ic = ps.Configuration;
                        if (ic.Install)
                        {
                            ProductConfiguration config = null;
                            using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                            {
                                //If there is already an database source chosen other as PGSQL, do not install the database, but create a backup source for it.
                                if (ic.DatabaseType == dvDatabaseType.POSTGRESQL_EMBEDDED)
                                {
                                    // First requires a Database product in the list and throws
                                    // when there is none.
                                    var db = BusinessInstalledProducts.CurrentInstalledProductList.First(x => x.InstalledProductType == dvProductType.Database);
                                    // An embedded database that is already installed as a service
                                    // is left as it is, and the step succeeds.
                                    if(!db.InstalledAsService)
                                    {
                                        var dtod = MappingHelper.AutoMapperInstance.Map<InstalledProduct, dtoInstalledProduct>(db);
                                        // A configuration already on the product is only reported.
                                        // The new configuration below replaces it in the DTO.
                                        if(db.CurrentConfiguration != null)
                                        {
                                            _log.Warn("An old database service configuration file was found in the program folder but will be ignored. The database folder entered in the installation process will be used.");
                                        }

                                        config = new ProductConfiguration();
                                        // The new configuration carries only the database folder
                                        // from the installation configuration.
                                        config.DatabaseDirectory = ic.DatabaseFolder;
                                        dtod.CurrentConfiguration = MappingHelper.AutoMapperInstance.Map<ProductConfiguration, dtoProductConfiguration>(config);
                                        dtod.ServiceName = db.FolderName;
                                        dtod.ServiceDisplayName = db.FolderName;
                                        // The service name and display name come from the folder
                                        // name, with "cyravik" replaced by the product name. For
                                        // example, "cyravikDatabase" becomes "ProductDatabase".
                                        dtod.ServiceName = db.FolderName.Replace("cyravik", AdminBrandManager.GlobalProfile.ProductName);
                                        dtod.ServiceDisplayName = db.FolderName.Replace("cyravik", AdminBrandManager.GlobalProfile.ProductName);
                                        // The service runs as the database service user and
                                        // password from the configuration, which the migration
                                        // branch of GetInstallationParameter takes over from the
                                        // old installation.
                                        dtod.ServiceUser = ic.DatabaseServiceUser;
                                        BusinessDP.InstallService(
                                            db,
                                            new InstallService() { Password = ic.DatabaseServicePassword, Product = dtod },
                                            true,
                                            info =>
                                            {
                                                // Each callback creates its own ResourceManager over
                                                // this assembly's Web resources, to turn the
                                                // reported key into text for the session's UI
                                                // culture.
                                                ResourceManager res =
                                                     new ResourceManager("cyravik.Admin.Resources.Web", Assembly.GetExecutingAssembly());
                                                // This callback can be invoked several times. The
                                                // last message received decides Successful, Abort
                                                // and the text shown.
                                                ps.Successful = info.Message.Equals("PGSQL_INSTALL_MESSAGE_INSTALL_SUCCESSFUL", StringComparison.InvariantCultureIgnoreCase);
                                                // GetString returns null for a name that is not in
                                                // the resources, so an unknown key leaves Message
                                                // null.
                                                ps.Message = res.GetString(info.Message, session.UiCulture);
                                                // Only the database-service error key aborts here.
                                                // Any other key that is not the success key leaves
                                                // the step unsuccessful, and the check after the
                                                // branches then aborts as well.
                                                ps.Abort = info.Message.Equals("PGSQL_INSTALL_ERROR_INSTALL_DATABASE_SERVICE", StringComparison.InvariantCultureIgnoreCase);
                                                ps.ReportProgress();
                                                // Each callback pauses one second before returning
                                                // to InstallService.
                                                System.Threading.Thread.Sleep(1000);
                                            },
                                            false
                                        );
                                    }
                                    else
                                    {
                                        // Reports Message1 for the database service that is
                                        // already installed. The success message below then
                                        // replaces it.
                                        ps.Message = $"[ll::installationSteps.Installation.All.Message1]";
                                        ps.Successful = true;
                                    }
                                }
                                else
                                {
                                    // The source, its connection string and the comparison
                                    // connection are all derived from the database settings in the
                                    // configuration.
                                    var DBSource = DatabaseManager.GetSourceFromInstallationConfig(ic);
                                    var connectionString = DatabaseManager.GetConnectionStringFromSource(DBSource);
                                    var conn = BusinessDatabaseConnections.GetDefaultDatabaseConnection();
                                    if (conn != null)
                                    {
                                        _log.WarnFormat($"Found existing connectionstring. Create Backup of connection string.");
                                        // An existing default connection that differs from the new
                                        // one is first saved under a timestamped backup name and
                                        // then overwritten. If they are equal, it is left
                                        // untouched.
                                        if (!conn.Equals(DatabaseManager.GetConnectionFromSource(DBSource, "Default")))

                                        {
                                            // The previous connection string is kept under a name
                                            // made of a fixed prefix and a 14-digit local
                                            // timestamp.
                                            BusinessDatabaseConnections.AddDatabaseConnection(new DatabaseConnection()
                                            {
                                                ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL,
                                                ConnectionGuid = Guid.NewGuid(),
                                                ConnectionName = "Backup_Default_" + DateTime.Now.ToString("yyyyMMddhhmmss"),
                                                ConnectionString = conn.ConnectionString
                                            });
                                            // The existing default connection is edited in place
                                            // and keeps its ConnectionGuid, the value the server
                                            // configuration step stores as
                                            // DatabaseConnectionReference.
                                            conn.ConnectionString = connectionString;
                                            conn.ConnectionDatabaseEngine = DBSource.DatabaseEngine;
                                            BusinessDatabaseConnections.EditDatabaseConnection(conn, session);
                                        }

                                    }
                                    else
                                    {
                                        // Without a default connection, a new one built from the
                                        // source with the "Default" argument is added.
                                        BusinessDatabaseConnections.AddDatabaseConnection(DatabaseManager.GetConnectionFromSource(DBSource, "Default"));
                                    }
                                    // This branch always succeeds, so only the embedded database
                                    // path can make this step fail.
                                    ps.Message = $"[ll::installationSteps.Installation.All.Message5]";
                                    ps.Successful = true;
                                }
                            }
                            // This replaces the message set in the branches above with the generic
                            // success or failure message.
                            if (ps.Successful)
                            {
                                ps.Message = $"[ll::installationSteps.Installation.All.Message2]";
                            }
                            else
                            {
                                //Only PG can fail this step it seams
                                ps.Abort = true;
                                ps.Message = $"[ll::installationSteps.Installation.All.Message3]";
                            }

                        }
                        else
                        {
                            // When Install is not set, the step changes nothing and succeeds.
                            ps.Successful = true;
                            ps.Message = $"[ll::installationSteps.Installation.All.Message4]";
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 6,
                    Title = "[ll::installationSteps.DatabaseUpgrade.All.Title]",
                    Description = "[ll::installationSteps.DatabaseUpgrade.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "[ll::installationSteps.DatabaseUpgrade.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Database upgrade. Only for update configurations whose server uses
                        // PostgreSQL: stops an outdated database service and upgrades the database
                        // product. Without Update it succeeds with Message4.
                        var ic = ps.Configuration;
                        if (ic.Update)
                        {
                            using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                            {
                                // A missing server product makes the step fail with Message7,
                                // which the check at the end turns into an abort.
                                var server = BusinessInstalledProducts.CurrentInstalledProductList
                                    .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                                if (server != null)
                                {
                                    // Other database engines need no action and succeed with
                                    // Message5.
                                    if (server.CurrentConfiguration.ConnectionDatabaseEngine == dvDatabaseEngine.PostgreSQL)
                                    {
                                        var db = BusinessInstalledProducts.CurrentInstalledProductList
                                            .First(x => x.InstalledProductType == dvProductType.Database);
                                        if (db != null)
                                        {
                                            // A running database whose installed version is newer
                                            // than the running one is stopped. The code then waits
                                            // 2 seconds and polls up to 60 more times, one second
                                            // apart, for the service to disappear.
                                            if (db.ServiceRunning && db.InstalledVersion > db.RunningVersion)
                                            {
                                                //Update Database Service
                                                _log.InfoFormat("A new version for the database service {0} is available. The service will be stopped and uninstalled in order to upgrade it.", db.FolderName);
                                                // The service is addressed by the product's folder
                                                // name.
                                                BusinessDP.StopService(new StopService { ProductFolderName = db.FolderName });
                                                _log.InfoFormat("Waiting for deinstallation of database service {0}", db.FolderName);
                                                System.Threading.Thread.Sleep(2000);
                                                int cnt = 0;
                                                while ((db.ServiceRunning || db.InstalledAsService) && cnt < 60)
                                                {
                                                    _log.InfoFormat("Waiting for deinstallation of {0}:ServiceIsRunning={1};ServiceIsInstalled={2}", db.FolderName, db.ServiceRunning, db.InstalledAsService);
                                                    System.Threading.Thread.Sleep(1000);
                                                    cnt++;
                                                }
                                            }

                                            // An upgrade is attempted only when the database is no
                                            // longer installed as a service.
                                            if (!db.InstalledAsService)
                                            {
                                                if (db.InstalledVersion > db.RunningVersion)
                                                {
                                                    // Like the installation callback, this one may run
                                                    // several times, and the last call decides
                                                    // Successful and Abort.
                                                    BusinessDP.UpgradeProduct(db, true, info => {
                                                        ResourceManager res =
                                                            new ResourceManager("cyravik.Admin.Resources.Web", Assembly.GetExecutingAssembly());
                                                        ps.Successful = info.Message.Equals("PGSQL_UPGRADE_STEP_FINISHED", StringComparison.InvariantCultureIgnoreCase);
                                                        ps.Message = res.GetString(info.Message, session.UiCulture);
                                                        // Falls back to the raw key when no localized text
                                                        // is found, so the user still sees the key.
                                                        if (String.IsNullOrEmpty(ps.Message))
                                                        {
                                                            ps.Message = info.Message;
                                                        }
                                                        ps.Abort = info.Message.Equals("PGSQL_UPGRADE_STEP_ERROR", StringComparison.InvariantCultureIgnoreCase);
                                                        ps.ReportProgress();
                                                        System.Threading.Thread.Sleep(1000);
                                                        if (ps.Successful)
                                                        {
                                                            // After the one-second pause the success text
                                                            // replaces the localized message, but only for the
                                                            // success key.
                                                            ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message2]";
                                                        }
                                                    });
                                                }
                                                else
                                                { 
                                                    // No newer version is installed, so there is nothing
                                                    // to upgrade and the step succeeds.
                                                    ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message4]";
                                                    ps.Successful = true;
                                                }
                                            }
                                            else
                                            {
                                                // If the database is still a service while a newer
                                                // version is installed, the step fails, and below it
                                                // aborts.
                                                if (db.InstalledVersion > db.RunningVersion)
                                                {
                                                    // A database still installed as a service with a
                                                    // newer version waiting cannot be upgraded here. The
                                                    // failure is then turned into an abort below.
                                                    ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message1]";
                                                    ps.Successful = false;
                                                    //Error cannot update a servicebased database.
                                                }
                                                else
                                                {
                                                    ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message4]";
                                                    ps.Successful = true;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message6]";
                                            ps.Successful = false;
                                        }
                                    }
                                    else
                                    {
                                        ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message5]";
                                        ps.Successful = true;
                                        //No action needed
                                    }
                                }
                                else
                                {
                                    ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message7]";
                                    ps.Successful = false;
                                }
                            }
                            // Any failure in the update branch aborts the whole run.
                            if (!ps.Successful)
                            {
                                //Only PG can fail this step
                                ps.Abort = true;
                                // Message3 replaces the specific message set by the failing
                                // branch.
                                ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message3]";
                            }

                        }
                        else
                        {
                            //Else nothing to do
                            ps.Message = $"[ll::installationSteps.DatabaseUpgrade.All.Message4]";
                            ps.Successful = true;
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 7,
                    Title = "[ll::installationSteps.Restore.All.Title]",
                    Description = "[ll::installationSteps.Restore.All.Description]",
                    Message = null,
                    IsInstallationStep = false,
                    IsMigrationStep = true,
                    IsUpdateStep = false,
                    Errormessage = "[ll::installationSteps.Restore.All.Error]",
                    Successmessage = "[ll::installationSteps.Restore.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Restore. Recreates the old database from the backup step's file and
                        // restores it, using the tools in the folder of the installed database
                        // executable. A missing file, a failed create or a failed restore aborts
                        // the run.
                        var ic = ps.Configuration;
                        string backupFolder = Path.Combine(ic.BaseInstallationFolder, "migration");
                        if (!Directory.Exists(backupFolder))
                            Directory.CreateDirectory(backupFolder);
                        string backuppath = Path.Combine(backupFolder, "migration_database_dump.bak");
                        if (System.IO.File.Exists(backuppath))
                        {
                            //Create new Database
                            string binfolder = null;
                            // This requires a default database connection, which the installation
                            // step registers.
                            string constr = BusinessDatabaseConnections.GetDefaultDatabaseConnection().ConnectionString;
                            using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                            {
                                var db = BusinessInstalledProducts.CurrentInstalledProductList
                                       .First(x => x.InstalledProductType == dvProductType.Database);
                                // The database tools are taken from the folder of the installed
                                // database executable.
                                binfolder = Path.GetDirectoryName(db.FullExePathName);
                            }
                            // Two external processes run one after the other with the same tool
                            // folder, connection string and backup path: first the create, then
                            // the restore.
                            Process createProcess = Instance.MigrationManager.InitializeCreateProcess(binfolder, constr, backuppath);
                            try
                            {
                                _log.InfoFormat("Creating database for restore");
                                createProcess.ErrorDataReceived += (sender, e) =>
                                {
                                    if (!string.IsNullOrWhiteSpace(e.Data))
                                        _log.Info(e.Data);
                                };
                                createProcess.OutputDataReceived += (sender, e) =>
                                {
                                    if (!string.IsNullOrWhiteSpace(e.Data))
                                        _log.Info(e.Data);
                                };
                                createProcess.Start();
                                createProcess.BeginOutputReadLine();
                                createProcess.BeginErrorReadLine();
                                // As in the backup step, output is read asynchronously and the
                                // wait has no time limit.
                                createProcess.WaitForExit();

                                if (createProcess.ExitCode != 0)
                                {
                                    throw new Exception("Exitcode " + createProcess.ExitCode);
                                }

                                _log.Info("Creating database sucessful");
                            }
                            catch (ThreadAbortException ex)
                            {
                                // Abort is set before the process is killed, so the restore below
                                // is skipped. The runtime raises the abort again after this
                                // handler.
                                ps.Abort = true;
                                if (!createProcess.HasExited)
                                {
                                    createProcess.Kill();
                                }
                                _log.Error("Error restoring old database", ex);
                            }
                            catch (Exception ex)
                            {
                                ps.Abort = true;
                                _log.Error("Error restoring old database", ex);
                            }
                            finally
                            {
                                createProcess.Close();
                                createProcess = null;
                            }
                            // The restore runs only if creating the database succeeded.
                            if (!ps.Abort)
                            {
                                // Gets the same inputs as the create process, so it works on the
                                // database that was just created.
                                Process restoreProcess = Instance.MigrationManager.InitializeRestoreProcess(binfolder, constr, backuppath);
                                try
                                {
                                    _log.InfoFormat("Start restore of old database {0}", backuppath);
                                    restoreProcess.ErrorDataReceived += (sender, e) =>
                                    {
                                        if (!string.IsNullOrWhiteSpace(e.Data))
                                            _log.Info(e.Data);
                                    };
                                    restoreProcess.OutputDataReceived += (sender, e) =>
                                    {
                                        if (!string.IsNullOrWhiteSpace(e.Data))
                                            _log.Info(e.Data);
                                    };
                                    restoreProcess.Start();
                                    restoreProcess.BeginOutputReadLine();
                                    restoreProcess.BeginErrorReadLine();
                                    restoreProcess.WaitForExit();

                                    if (restoreProcess.ExitCode != 0)
                                    {
                                        throw new Exception("Exitcode " + restoreProcess.ExitCode);
                                    }

                                    // Successful is set only here. A failed create or restore
                                    // leaves the value the step had before it ran, which
                                    // ResetInstallation sets to false.
                                    ps.Successful = true;
                                }
                                catch (ThreadAbortException ex)
                                {
                                    ps.Abort = true;
                                    if (!restoreProcess.HasExited)
                                    {
                                        restoreProcess.Kill();
                                    }
                                    _log.Error("Error restoring old database", ex);
                                }
                                catch (Exception ex)
                                {
                                    ps.Abort = true;
                                    _log.Error("Error restoring old database", ex);
                                }
                                finally
                                {
                                    restoreProcess.Close();
                                    restoreProcess = null;
                                }
                                if (ps.Successful)
                                {
                                    _log.Info("Successful restored database.");
                                }
                            }
                        }
                        else
                        {
                            // Without the backup written by the backup step there is nothing to
                            // restore, so the run aborts.
                            _log.ErrorFormat("Could not find old database at {0}", backuppath);
                            ps.Message = $"[ll::installationSteps.Restore.All.Message]";
                            ps.Abort = true;
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 8,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Title = "[ll::installationSteps.ServerConfiguration.All.Title]",
                    Description = "[ll::installationSteps.ServerConfiguration.All.Description]",
                    Message = null,
                    Errormessage = "[ll::installationSteps.ServerConfiguration.All.Error]",
                    Successmessage = "[ll::installationSteps.ServerConfiguration.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Server configuration. Writes the server's product configuration with the
                        // database reference, a maintenance password, the HTTPS alias and
                        // maintenance mode. A missing server makes the step unsuccessful but does
                        // not abort the run.
                        var ic = ps.Configuration;
                        var server = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        if (server != null)
                        {
                            ProductConfiguration config;
                            // A server without a configuration gets a new one, and an existing one
                            // is cloned. Afterwards an empty DatabaseConnectionReference is filled
                            // with the default connection's Guid, which requires the default
                            // connection registered by the installation step.
                            if (server.CurrentConfiguration == null)
                            {
                                config = new ProductConfiguration();
                            }
                            else
                            {
                                config = server.CurrentConfiguration.Clone();
                            }
                            //Always set DbSource
                            if (config.DatabaseConnectionReference == Guid.Empty)
                                config.DatabaseConnectionReference = BusinessDatabaseConnections.GetDefaultDatabaseConnection().ConnectionGuid;
                            if(String.IsNullOrEmpty(config.MaintenancePassword))
                            {
                                // A random maintenance password is generated only when none is
                                // configured, so a re-run keeps the existing one.
                                config.MaintenancePassword = Guid.NewGuid().ToString();
                            }
                            if(String.IsNullOrEmpty(config.HttpsAliasName))
                            {
                                // The alias becomes a path segment in the URLs built later for the
                                // API endpoints, the autoprofiler and the client download.
                                config.HttpsAliasName = "server";
                            }
                            // The server is configured to start in maintenance mode. The product
                            // configuration step switches this off again.
                            config.StartInMaintenanceMode = true;

                            //Configure Service
                            using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                            {
                                BusinessDP.ConfigureProduct(server, config);
                                // The step waits 3 seconds after ConfigureProduct before reporting
                                // success.
                                System.Threading.Thread.Sleep(3000);
                            }
                            ps.Successful = true;
                        }
                        else
                        {
                            // Abort is not set, so the run goes on to service configuration even
                            // without a server product.
                            ps.Successful = false;
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 9,
                    Title = "[ll::installationSteps.ServiceConfiguration.All.Title]",
                    Description = "[ll::installationSteps.ServiceConfiguration.All.Description]",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "[ll::installationSteps.ServiceConfiguration.All.Error]",
                    Successmessage = "",
                    Executor = (ps, session) =>
                    {
                        // Service configuration. Installs a service for each licensed Server,
                        // AutoProfiler or CyraVikServices product that does not run as a service
                        // yet. Admin and Database products are skipped.
                        var ic = ps.Configuration;
                        string password = "";

                        // Starts as successful. Only a failure for a product other than the server
                        // sets it to false.
                        ps.Successful = true;
                        using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                        {
                            foreach (var ip in BusinessInstalledProducts.CurrentInstalledProductList)
                            {
                                // As in the activation step, progress is reported before it is
                                // increased.
                                ps.ReportProgress();
                                // The same integer progress step as in the activation step is used
                                // here, e.g. 4 products give 25 each.
                                ps.Progress += 100 / BusinessInstalledProducts.CurrentInstalledProductList.Count;
                                ProductConfiguration config = null;
                                //If the product is not already installed as a service, install the service
                                if (!ip.InstalledAsService)
                                {
                                    // The DTO is mapped from the product and then given the new or
                                    // cloned configuration, the branded service names and
                                    // automatic start.
                                    var dtoIp = MappingHelper.AutoMapperInstance.Map<InstalledProduct, dtoInstalledProduct>(ip);
                                    if (ip.CurrentConfiguration == null)
                                    {
                                        config = new ProductConfiguration();
                                    }
                                    else
                                    {
                                        config = ip.CurrentConfiguration.Clone();
                                    }
                                    dtoIp.CurrentConfiguration = MappingHelper.AutoMapperInstance.Map<ProductConfiguration, dtoProductConfiguration>(config);
                                    // The same renaming as for the database service in the
                                    // installation step.
                                    dtoIp.ServiceName = ip.FolderName.Replace("cyravik", AdminBrandManager.GlobalProfile.ProductName);
                                    dtoIp.ServiceDisplayName = ip.FolderName.Replace("cyravik", AdminBrandManager.GlobalProfile.ProductName);
                                    dtoIp.ServiceStartType = dvProductStartType.Automatic;
                                    try
                                    {
                                        switch (ip.InstalledProductType)
                                        {
                                            // Admin and Database are not installed here. The
                                            // embedded database service is handled by the
                                            // installation step.
                                            case dvProductType.Admin:
                                                break;
                                            case dvProductType.Server:
                                            // Server, Autoprofiler and SOLRIFEN share one branch: each
                                            // is installed as a service only when it is licensed.
                                            case dvProductType.AutoProfiler:
                                                //Only install if licensed
                                            case dvProductType.CyraVikServices:
                                                // An unlicensed product falls through without any
                                                // message.
                                                if (ip.IsLicensed)
                                                {
                                                    InstallServiceAndShowProcess(ps, ic, ip, dtoIp, ref password, BusinessDP);
                                                }

                                                break;
                                            case dvProductType.Database:
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure for the server only adds a message. A failure
                                        // for any other product aborts the run.
                                        if (ip.InstalledProductType == dvProductType.Server)
                                        {
                                            // A server failure only adds a message. The run
                                            // continues to the server start step, which then waits
                                            // for the server service.
                                            ps.Message += $"[ll::installationSteps.ServiceConfiguration.All.Message3::{ip.FolderName}]";
                                        }
                                        else
                                        {
                                            ps.Message += $"[ll::installationSteps.ServiceConfiguration.All.Message2::{ip.FolderName}]";
                                            ps.Abort = true;
                                            ps.Successful = false;
                                        }
                                    }
                                }
                                else
                                {
                                    ps.Message += $"[ll::installationSteps.ServiceConfiguration.All.Message4::{ip.FolderName}]";
                                }
                            }

                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 10,
                    Title = "[ll::installationSteps.ServerStart.All.Title]",
                    Description = "",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "",
                    Executor = (ps, session) =>
                    {
                        // Server start. Waits for the server service to be installed, restarts the
                        // admin service and waits for its HTTPS task, then starts the server and
                        // waits for its event connection. A failed restart, a missing server or no
                        // event connection aborts the run.
                        var ic = ps.Configuration;
                        var server = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        var adminProduct = BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType == dvProductType.Admin);
                        // server may still be null at this point, which is why the log calls use
                        // null-conditional access.
                        _log.InfoFormat("Waiting for installation of {0} service", server?.FolderName);
                        ps.Message = "[ll::installationSteps.ServerStart.All.Message1]";
                        ps.ReportProgress();
                        int cnt = 0;
                        // The product list is re-read every second, for up to 60 seconds, until
                        // the server shows up as an installed service. A timeout is only logged.
                        while ((server == null || (server != null && !server.InstalledAsService)) && cnt < 60)
                        {
                            _log.InfoFormat("Waiting for installation of {0} service. Retry: {1}", server?.FolderName, cnt);
                            System.Threading.Thread.Sleep(1000);
                            // The list is read again every second so that a newly installed server
                            // product shows up.
                            server = BusinessInstalledProducts.CurrentInstalledProductList
                           .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                            cnt++;
                        }
                        // A count of 60 means the polling ran out. The error is only logged, and
                        // the step goes on to restart the admin service.
                        if (cnt < 60)
                        {
                            _log.InfoFormat("Installation of service {0} successful.", server?.FolderName);
                        }
                        else
                        {
                            _log.ErrorFormat("Could not install service {0}.", server?.FolderName);
                        }
                        _log.InfoFormat("Restarting {0}", adminProduct?.FolderName);
                        //Restart admin service
                        if (adminProduct != null)
                        {
                            using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                            {
                                ps.Message = "[ll::installationSteps.ServerStart.All.Message2]";
                                ps.ReportProgress();
                                // The admin product is restarted through its folder name.
                                BusinessDP.RestartService(new RestartService { ProductFolderName = adminProduct.FolderName });
                                _log.InfoFormat("Waiting for restart of {0}", adminProduct.FolderName);
                                // The admin service is restarted. The code then waits 15 seconds
                                // plus up to 60 seconds of polling for its HTTPS task to be online
                                // and not terminating.
                                System.Threading.Thread.Sleep(15000);

                                cnt = 0;
                                // The loop ends early once the task is online and no termination
                                // is requested. Otherwise the check below decides after the
                                // 15-second pause and up to 60 polls.
                                while ((HttpsBackgroundTask.TerminateRequested || !HttpsBackgroundTask.Online) && cnt < 60)
                                {
                                    _log.InfoFormat("Waiting for restart of {0}:TerminateRequested={1};Online={2}",
                                        adminProduct.FolderName, HttpsBackgroundTask.TerminateRequested, HttpsBackgroundTask.Online);
                                    System.Threading.Thread.Sleep(1000);
                                    cnt++;
                                }

                                if (HttpsBackgroundTask.Online)
                                {
                                    _log.InfoFormat("Restart of {0} successful", adminProduct.FolderName);
                                    // On success the step waits another 5 seconds, reports
                                    // Message3 and pauses one more second.
                                    System.Threading.Thread.Sleep(5000);
                                    ps.Message = "[ll::installationSteps.ServerStart.All.Message3]";
                                    ps.ReportProgress();
                                    System.Threading.Thread.Sleep(1000);
                                }
                                else
                                {
                                    // Sets Abort, which also skips starting the server below.
                                    _log.InfoFormat("Restart of {0} failed", adminProduct.FolderName);
                                    ps.Message = "[ll::installationSteps.ServerStart.All.Message4]";
                                    ps.Successful = false;
                                    ps.Abort = true;
                                }

                            }
                        }
                        else
                        {
                            // Without an admin product no restart happens, and the step aborts
                            // with Message5.
                            _log.InfoFormat("Restart of {0} failed", adminProduct?.FolderName);
                            ps.Message = "[ll::installationSteps.ServerStart.All.Message5]";
                            ps.Successful = false;
                            ps.Abort = true;
                        }
                        
                        
                        _log.Info("Trying to connect to server");
                        // The code waits up to 15 seconds for the product check. A timeout is only
                        // logged and the step continues.
                        if (!ProductCheckerBackgroundTask.ProductsInitialised.WaitOne(15000))
                        {
                            _log.Info("Products couldnt be checked in time. (15 seconds)");
                        };
                        
                        cnt = 0;
                        // The server is looked up again, because the product list may have changed
                        // during the restart.
                        server = BusinessInstalledProducts.CurrentInstalledProductList
                           .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        // The server product is looked up for up to 30 seconds.
                        while (server == null && cnt < 30)
                        {
                            server = BusinessInstalledProducts.CurrentInstalledProductList
                           .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                            cnt++;
                            System.Threading.Thread.Sleep(1000);
                        }
                        // An abort set earlier in this step skips starting the server, although
                        // the lookup loop above has already run.
                        if(server!=null && !ps.Abort)
                        {
                            try
                            {
                                using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                                {
                                    ps.Message = "[ll::installationSteps.ServerStart.All.Message6]";
                                    ps.ReportProgress();
                                    // A server service that is already running is not started
                                    // again.
                                    if(!server.ServiceRunning)
                                        BusinessDP.StartService(new StartService { ProductFolderName = server.FolderName });
                                    System.Threading.Thread.Sleep(1000);
                                    // The info client's ServerEventsConnected flag decides this
                                    // step's result.
                                    ProductServerClient boi = server.GetInfoClient();
                                    cnt = 0;
                                    // The code waits up to 120 seconds for the server's event
                                    // connection. The step's result depends on it.
                                    while (!boi.ServerEventsConnected && cnt < 120)
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                        cnt++;
                                    }
                                    ps.Successful = boi.ServerEventsConnected;
                                    if(ps.Successful)
                                    {
                                        ps.Message = "[ll::installationSteps.ServerStart.All.Message7]";
                                        _log.Info("Server started sucessfully.");
                                    }
                                    else
                                    {
                                        ps.Message = "[ll::installationSteps.ServerStart.All.Message8]";
                                        _log.Error("Could not start server.");
                                        ps.Abort = true;
                                    }

                                    ps.ReportProgress();
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.ErrorFormat("Error while restarting Services:", ex.ToString());
                                ps.Abort = true;
                                ps.Successful = false;
                            }
                        }
                        else
                        {
                            _log.Info("Could not determine server product.");
                            ps.Abort = true;
                            ps.Successful = false;
                        }
                        // Finished is stamped on every path of this step.
                        ps.Finished = DateTime.Now;
                    }
                },
                new ProcessingStep() {
                    Processstepid = 11,
                    Title = "[ll::installationSteps.Database.All.Title]",
                    Description = "",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "",
                    Executor = (ps, session) =>
                    {
                        // Database. Asks the running server to create or update its database,
                        // registers a first system for a new database or a migration, and sets the
                        // index directory. All of this needs the server's event connection.
                        var ic = ps.Configuration;
                        // Successful starts true, so a client that is null or not connected leaves
                        // the step successful with no message.
                        ps.Successful = true;
                        var server = BusinessInstalledProducts.CurrentInstalledProductList
                                .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        if (server != null)
                        {
                            try
                            {
                                ProductServerClient boi = server.GetInfoClient();
                                if (boi != null)
                                {
                                    if (boi.ServerEventsConnected)
                                    {
                                        //This delegate is been called, whenever a new ServerEvent is been received
                                        IncomingServerEventsHandler progress = (o, e) =>
                                        {
                                            // Each server event replaces the step message and is
                                            // reported while the database work runs.
                                            ps.Message = e.Message;
                                            ps.ReportProgress();
                                        };
                                        //Attach the new eventhandler (we _have_ to attach the same handler, in order to remove it later again)
                                        boi.IncomingServerEvent += progress;
                                        // Stays null until a request answers. The loop below
                                        // treats null the same as not ready.
                                        GetDatabaseInformationResponse serverState = null;
                                        int cnt = 0;
                                        // Database information is requested up to 30 times, one
                                        // second apart, until the server reports Ready.
                                        // Request errors count as retries.
                                        while (cnt < 30 && (serverState == null || serverState.DatabaseManagerState != DatabaseManagerOperationState.Ready))
                                        {
                                            try
                                            {
                                                // A failed request leaves the previous serverState
                                                // in place, which can still be null.
                                                serverState = boi.GetDatabaseInformation();
                                            }
                                            catch (Exception ex)
                                            {
                                                _log.Warn($"Could not request database information. Retry {cnt}", ex);
                                            }
                                            if (serverState != null)
                                            {
                                                if (serverState.DatabaseManagerState == DatabaseManagerOperationState.Ready)
                                                {
                                                    _log.Info("Server is ready for database update");
                                                }
                                                else
                                                {
                                                    _log.WarnFormat("Server is not ready. Current State:{0} Retry:{1}", serverState.DatabaseManagerState, cnt);
                                                }
                                            }
                                            cnt++;
                                            // Each attempt is followed by a one-second pause, so
                                            // the server has about 30 seconds to become Ready.
                                            System.Threading.Thread.Sleep(1000);
                                        }
                                        try
                                        {
                                            // If all 30 requests failed, serverState is still null
                                            // here. The exception this causes is caught below and
                                            // reported as Message4.
                                            if (serverState.DatabaseManagerState == DatabaseManagerOperationState.Ready)
                                            {
                                                // When neither update nor creation is possible,
                                                // nothing is changed and the step keeps its current
                                                // message.
                                                if (serverState.DatabaseInformation.UpdateOrCreatePossible)
                                                {
                                                    //Check wether it was empty database
                                                    bool wasNewdatabase = serverState.DatabaseInformation.Isemptydatabase || !serverState.DatabaseInformation.Databaseexists;
                                                    // DatabaseLanguage from the configuration is passed
                                                    // to the update.
                                                    UpdateDatabaseResponse updateDatabaseResponse = boi.UpdateDatabase(ps.Configuration.DatabaseLanguage);
                                                    if (updateDatabaseResponse != null)
                                                    {
                                                        // The API connection key is returned only in some
                                                        // cases. When it is returned, the finishing step
                                                        // writes the API connection file.
                                                        if(!String.IsNullOrEmpty(updateDatabaseResponse.ApiConnectionKey))
                                                            Instance.SetCurrentApiConnection("Api", updateDatabaseResponse.ApiConnectionKey, updateDatabaseResponse.SystemPassword);
                                                    }

                                                    System.Threading.Thread.Sleep(1000);
                                                    // A one-second pause comes before the first status
                                                    // request after the update call.
                                                    serverState = boi.GetDatabaseInformation();
                                                    // The status is polled every 10 seconds for as long
                                                    // as an operation is running, with no upper limit.
                                                    while (serverState.DatabaseManagerState == DatabaseManagerOperationState.Updating)
                                                    {
                                                        System.Threading.Thread.Sleep(10000);
                                                        serverState = boi.GetDatabaseInformation();
                                                    }

                                                    // A first system is registered only for a new
                                                    // database or a migration. An existing database
                                                    // keeps its systems.
                                                    if (wasNewdatabase || ps.Configuration.Migrate)
                                                    {
                                                        //Set first system
                                                        boi.SetFirstRegisteredSystem(ps.Configuration.SystemName, ps.Configuration.DocumentsFolder, ps.Configuration.ImportFolder);
                                                        // The first system is registered with the system
                                                        // name and the documents and import folders from the
                                                        // configuration, for example the docs and
                                                        // serverimport folders that GetInstallationParameter
                                                        // proposes.
                                                        ps.Message = $"[ll::installationSteps.Database.All.Message1]";
                                                    }
                                                    else
                                                    {
                                                        ps.Message = $"[ll::installationSteps.Database.All.Message2]";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A server that never reached Ready aborts the run
                                                // with Message3.
                                                ps.Message = $"[ll::installationSteps.Database.All.Message3]";
                                                _log.ErrorFormat("Error connecting to database.");
                                                ps.Successful = false;
                                                ps.Abort = true;
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            ps.Message = $"[ll::installationSteps.Database.All.Message4]";
                                            _log.ErrorFormat("Error connecting to database:{0}", ex.ToString());
                                            ps.Successful = false;
                                            ps.Abort = true;
                                        }
                                        //Set the index folder
                                        if (!String.IsNullOrEmpty(ps.Configuration.IndexFolder))
                                        {
                                            // The index folder is set even when the database work
                                            // above failed, as long as the event connection
                                            // existed.
                                            boi.SetIndexDirectory(ps.Configuration.IndexFolder);
                                        }

                                        // The same delegate instance that was attached above must
                                        // be passed here, otherwise the handler stays attached.
                                        boi.IncomingServerEvent -= progress;
                                        ps.Successful = true;
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // Errors outside the inner try, for example from GetInfoClient,
                                // end up here and abort the run.
                                ps.Successful = false;
                                ps.Abort = true;
                                ps.Message = $"[ll::installationSteps.Database.All.Message3]";
                                _log.ErrorFormat("Error updating or installing database:{0}", ex.ToString());
                            }
                        }
                        else
                        {
                            // Without a server product the step aborts with Message4.
                            ps.Message = $"[ll::installationSteps.Database.All.Message4]";
                            _log.Error("Could not access server product");
                            ps.Successful = false;
                            ps.Abort = true;
                        }

                        ps.Finished = DateTime.Now;
                    }
                },
                new ProcessingStep() {
                    Processstepid = 12,
                    Title = "[ll::installationSteps.FullText.All.Title]",
                    Description = "",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = true,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "",
                    Executor = (ps, session) =>
                    {
                        // Full text. Moves the index of the old installation to the server when
                        // the migration manager knows an old index folder. This step never sets
                        // Abort, so every outcome lets the run continue.
                        var server = BusinessInstalledProducts.CurrentInstalledProductList
                                .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        if (server != null)
                        {
                            try
                            {
                                //Move existing fulltext index files
                                _log.Info("Start transfering index");
                                // The old index folder comes from the migration manager. When it
                                // is empty there is nothing to transfer and the step succeeds.
                                var indexpath = Instance.MigrationManager.OldIndexFolder;
                                if (!String.IsNullOrEmpty(indexpath))
                                {
                                    // A null client skips the transfer and leaves Successful as it
                                    // was before this step.
                                    ProductServerClient boi = server.GetInfoClient();
                                    if (boi != null)
                                    {
                                        if (boi.ServerEventsConnected)
                                        {
                                            //This delegate is been called, whenever a new ServerEvent is been received
                                            IncomingServerEventsHandler progress = (o, e) =>
                                            {
                                                // Each server event is shown as the step message and
                                                // also written to the info log.
                                                ps.Message = e.Message;
                                                _log.Info("Index transfer:"+e.Message);
                                                ps.ReportProgress();
                                            };
                                            //Attach the new eventhandler (we _have_ to attach the same handler, in order to remove it later again)
                                            boi.IncomingServerEvent += progress;

                                            var serverState = boi.GetDatabaseInformation();
                                            // The status is polled every second while the database
                                            // is Initializing, with no upper limit.
                                            while(serverState.DatabaseManagerState == DatabaseManagerOperationState.Initializing)
                                            {
                                                System.Threading.Thread.Sleep(1000);
                                                serverState = boi.GetDatabaseInformation();
                                            }
                                            // Only Ready starts the transfer. Any other state
                                            // reached after initialization reports Message2.
                                            if (serverState.DatabaseManagerState == DatabaseManagerOperationState.Ready)
                                            {
                                                ps.Message = $"[ll::installationSteps.FullText.All.Message1]";
                                                ps.ReportProgress();
                                                _log.Info("Starting transfering index");
                                                // The transfer is followed by polling for the
                                                // Transferring state below to detect its end.
                                                boi.TransferOldIndex(indexpath);
                                            }
                                            else
                                            {
                                                _log.WarnFormat("Database is not ready for index transfer. State is {0}",serverState.DatabaseManagerState);
                                                ps.Message = $"[ll::installationSteps.FullText.All.Message2]";
                                                ps.ReportProgress();
                                                ps.Successful = false;
                                            }
                                            // The code waits 3 seconds so the transfer can change
                                            // the state before polling for it to end.
                                            System.Threading.Thread.Sleep(3000);
                                            //Wait for finish
                                            serverState = boi.GetDatabaseInformation();
                                            // The status is polled every 5 seconds while the index
                                            // transfer is running, with no upper limit.
                                            while (serverState.DatabaseManagerState == DatabaseManagerOperationState.Transferring)
                                            {
                                                System.Threading.Thread.Sleep(5000);
                                                serverState = boi.GetDatabaseInformation();
                                            }
                                            // Detaches the same delegate instance that was
                                            // attached above.
                                            boi.IncomingServerEvent -= progress;

                                            _log.Info("Transfering old index sucessful.");
                                            ps.Successful = true;
                                        }
                                        else
                                        {
                                            // Without an event connection no transfer is
                                            // attempted, and the step ends unsuccessful with
                                            // Message3.
                                            _log.Warn("Server Events not connected. Old index transfer aborted.");
                                            ps.Message = $"[ll::installationSteps.FullText.All.Message3]";
                                            ps.ReportProgress();
                                            ps.Successful = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // No old index folder means nothing to transfer, so the step
                                    // counts as successful.
                                    _log.Info("Could not find old index.");
                                    ps.Message = $"[ll::installationSteps.FullText.All.Message4]";
                                    ps.Successful = true;
                                    ps.ReportProgress();
                                }

                            }
                            catch (Exception ex)
                            {
                                ps.Successful = false;
                                ps.Message = $"[ll::installationSteps.FullText.All.Message5]";
                                ps.Successful = true;
                                ps.ReportProgress();
                                _log.Error("Tranfering old index. Details:", ex);
                            }
                            
                        }
                        else
                        {
                            ps.Successful = false;
                        }
                        // The final message depends only on Successful and replaces every message
                        // set above.
                        if (ps.Successful)
                        {
                            ps.Message = $"[ll::installationSteps.FullText.All.Message6]";
                        }
                        else
                        {
                            ps.Message = $"[ll::installationSteps.FullText.All.Message7]";
                        }
                        ps.ReportProgress();
                        // Finished is stamped on every path of this step.
                        ps.Finished = DateTime.Now;
                    }
                },
                new ProcessingStep() {
                    Processstepid = 13,
                    Title = "[ll::installationSteps.ProductConfiguration.All.Title]",
                    Description = "",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successmessage = "",
                    Executor = (ps, session) =>
                    {
                        // Product configuration. Creates the daily backup job, then configures and
                        // starts or restarts the server, the CyraVikServices product and a
                        // licensed autoprofiler, in that order. Each product's outcome sets one
                        // flag, and the three flags together decide Successful.
                        var ic = ps.Configuration;
                        // The nightly backup job is set up only for installations and migrations,
                        // never for updates.
                        if (!ic.Update)
                        {
                            // The ResourceManager supplies the localized name for the job and the
                            // backup, in the session's UI culture.
                            ResourceManager res =
                                  new ResourceManager("cyravik.Admin.Resources.Web", Assembly.GetExecutingAssembly());

                            ps.Message = "[ll::installationSteps.ProductConfiguration.All.Message16]";
                            string backupName = res.GetString("installationSteps.ProductConfiguration.All.DailyBackup", session.UiCulture);
                            Guid jobGuid = Guid.Empty;

                            // The job name is the localized daily-backup name for the session's UI
                            // culture. A job is created only when no job with that name exists
                            // yet.
                            if (!CronJobManager.Instance.CronJobExists(backupName))
                            {
                                // The backup definition from GetBackup(null) is renamed and
                                // retargeted, then stored as JSON in the job's Parameter.
                                dvBackup dvbackup = BackupManager.Instance.GetBackup(null);
                                dvbackup.BackupName = res.GetString("installationSteps.ProductConfiguration.All.DailyBackup", session.UiCulture);
                                // The backup target is the backup folder combined with the
                                // localized backup name.
                                dvbackup.TargetFolder = Path.Combine(ic.BackupFolder, dvbackup.BackupName);
                                // "00 03 * * *" is a standard five-field cron expression (minute,
                                // hour, day, month, weekday), so the job runs every day at 03:00.
                                // RunCount 0 and the empty run fields describe a job that has
                                // never run.
                                CronJobManager.Instance.SetCronJob(new dvCronJob(
                                    new dvCronJobEntry()
                                    {
                                        Guid = jobGuid,
                                        Name = backupName,
                                        RunCount = 0,
                                        Cron = "00 03 * * *",
                                        JobType = dvJobType.Backup,
                                        Parameter = dvbackup.ToJson(),
                                        LastRunSuccessful = false,
                                        LastRunStarted = null,
                                        LastRunEnded = null,
                                        LastSuccessfulRunStarted = null,
                                        LastSuccessfulRunEnded = null,
                                        NextRun = null
                                    }));
                            }
                            System.Threading.Thread.Sleep(1000);
                        }
                        var server = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        var adminProduct = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.Admin);
                        // The three flags start true. They turn false only on a failure or, for
                        // the server and the services product, when the product is missing.
                        bool serverConfigured = true;
                        bool solrifenConfigured = true;
                        bool autoprofilerConfigured = true;
                        if (server != null)
                        {
                            ProductConfiguration config;
                            {
                                if (server.CurrentConfiguration == null)
                                {
                                    config = new ProductConfiguration();
                                }
                                else
                                {
                                    config = server.CurrentConfiguration.Clone();
                                }

                                // The server leaves the maintenance mode that the server
                                // configuration step switched on.
                                config.StartInMaintenanceMode = false;
                                config.RunningInAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure;
                                using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                                {
                                    // wasRunning is assigned again after the product list is
                                    // synced, so the restart-or-start choice uses the service
                                    // state after ConfigureProduct.
                                    bool wasRunning = server.ServiceRunning;
                                    // The folder name is taken before the list is read again and
                                    // is used for the restart or start call.
                                    string folderName = server.FolderName;
                                    ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message1]";
                                    ps.ReportProgress();
                                    System.Threading.Thread.Sleep(2000);
                                    BusinessDP.ConfigureProduct(server, config);
                                    //Update services list
                                    ProductCheckerBackgroundTask.SyncProducts();
                                    // SyncProducts refreshes the list, so the server is looked up
                                    // again to read its current ServiceRunning.
                                    server = BusinessInstalledProducts.CurrentInstalledProductList
                                         .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                                    wasRunning = server.ServiceRunning;
                                    try
                                    {
                                        if (wasRunning)
                                        {
                                            BusinessDP.RestartService(new RestartService { ProductFolderName = folderName });
                                        }
                                        else
                                        {
                                            BusinessDP.StartService(new StartService { ProductFolderName = folderName });
                                        }
                                        ServiceHelper.ChangeRevoveryOption(server.ServiceName, ServiceHelper.RecoverAction.Restart, ServiceHelper.RecoverAction.Restart, ServiceHelper.RecoverAction.None);
                                        int k = 0;
                                        // Five progress messages, one second apart, come before
                                        // the wait for the event connection, about 5 seconds in
                                        // total.
                                        while (k < 5)
                                        {
                                            // The number of dots cycles with k % 3: for k = 0..4
                                            // the dots are "", ".", "..", "", ".".
                                            ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message2::{new String('.', k % 3)}]";
                                            ps.ReportProgress();
                                            System.Threading.Thread.Sleep(1000);
                                            k++;
                                        }
                                        ProductServerClient Psc = server.GetInfoClient();
                                        k = 0;
                                        // The code waits up to 120 seconds for the server's event
                                        // connection. Its result is the server's configured state.
                                        while (!Psc.ServerEventsConnected && k < 120)
                                        {
                                            ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message3::{new String('.', k % 3)}]";
                                            ps.ReportProgress();
                                            System.Threading.Thread.Sleep(1000);
                                            k++;
                                        }
                                        serverConfigured = Psc.ServerEventsConnected;
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception while starting the server or waiting for it
                                        // counts as a server failure.
                                        _log.Error($"Could not configure and start server. Details:", ex);
                                        serverConfigured = false;
                                    }
                                    if (serverConfigured)
                                    {
                                        ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message4]";
                                    }
                                    else
                                    {
                                        ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message5]";
                                    }
                                    ps.ReportProgress();
                                }
                            }
                        }
                        else
                        {
                            // Without a server product serverConfigured is false, which later
                            // aborts the step.
                            serverConfigured = false;
                        }
                        System.Threading.Thread.Sleep(1000);

                        var solrifen = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.CyraVikServices);
                        // The server is read again, because the services product takes its
                        // DatabaseConnectionReference from the server's current configuration.
                        server = BusinessInstalledProducts.CurrentInstalledProductList
                            .FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        // The document services are configured only after the server was
                        // configured successfully.
                        if (serverConfigured && solrifen != null)
                        {
                            ProductConfiguration config;
                            {
                                if (solrifen.CurrentConfiguration == null)
                                {
                                    config = new ProductConfiguration();
                                }
                                else
                                {
                                    config = solrifen.CurrentConfiguration.Clone();
                                }
                                // The document services use the same database connection as the
                                // server.
                                config.DatabaseConnectionReference = server.CurrentConfiguration.DatabaseConnectionReference;
                                config.RunningInAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure;
                                using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                                {
                                    // Here wasRunning is taken before ConfigureProduct and is not
                                    // read again after the sync.
                                    bool wasRunning = solrifen.ServiceRunning;
                                    string folderName = solrifen.FolderName;
                                    ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message6]";
                                    ps.ReportProgress();
                                    System.Threading.Thread.Sleep(2000);
                                    BusinessDP.ConfigureProduct(solrifen, config);
                                    //Update services list
                                    ProductCheckerBackgroundTask.SyncProducts();
                                    // Read again so that the wait below starts from the refreshed
                                    // product entry.
                                    solrifen = BusinessInstalledProducts.CurrentInstalledProductList
                                         .FirstOrDefault(x => x.InstalledProductType == dvProductType.CyraVikServices);
                                    try
                                    {
                                        if (wasRunning)
                                        {
                                            BusinessDP.RestartService(new RestartService { ProductFolderName = folderName });
                                        }
                                        else
                                        {
                                            BusinessDP.StartService(new StartService { ProductFolderName = folderName });
                                        }

                                        ServiceHelper.ChangeRevoveryOption(server.ServiceName, ServiceHelper.RecoverAction.Restart, ServiceHelper.RecoverAction.Restart, ServiceHelper.RecoverAction.None);
                                        int k = 0;
                                        // Five progress messages, one second apart, as for the
                                        // server.
                                        while (k < 5)
                                        {
                                            ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message7::{new String('.', k % 3)}]";
                                            ps.ReportProgress();
                                            System.Threading.Thread.Sleep(1000);
                                            k++;
                                        }
                                        k = 0;
                                        // The product list is re-read every second, for up to 120
                                        // seconds, until the document service is running.
                                        while (!solrifen.ServiceRunning && k < 120)
                                        {
                                            // The product is fetched again on each poll, and the
                                            // ServiceRunning value of the new object decides.
                                            solrifen = BusinessInstalledProducts.CurrentInstalledProductList
                                               .FirstOrDefault(x => x.InstalledProductType == dvProductType.CyraVikServices);
                                            ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message8::{new String('.', k % 3)}]";
                                            ps.ReportProgress();
                                            System.Threading.Thread.Sleep(1000);
                                            k++;
                                        }
                                        // The result is whether the services product is running
                                        // after at most about 120 polls.
                                        solrifenConfigured = solrifen.ServiceRunning;
                                    }
                                    catch (Exception ex)
                                    {
                                        _log.Error($"Could not configure and start documentservices. Details:", ex);
                                        solrifenConfigured = false;
                                    }
                                    if (solrifenConfigured)
                                    {
                                        ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message9]";
                                    }
                                    else
                                    {
                                        ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message10]";
                                    }
                                    ps.ReportProgress();
                                }

                            }
                        }
                        else
                        {
                            // A failed server configuration and a missing services product both
                            // land here and are logged with the same text.
                            solrifenConfigured = false;
                            _log.Error("Producinformation for documentservices could not be found.");
                        }
                        System.Threading.Thread.Sleep(1000);

                        var autoprofiler = BusinessInstalledProducts.CurrentInstalledProductList
                                    .FirstOrDefault(x => x.InstalledProductType == dvProductType.AutoProfiler);
                        // The autoprofiler is configured only when the server is configured and
                        // the autoprofiler is present and licensed.
                        if (serverConfigured && autoprofiler != null && autoprofiler.IsLicensed)
                        {
                            ProductConfiguration config;
                            {
                                if (autoprofiler.CurrentConfiguration == null)
                                {
                                    config = new ProductConfiguration();
                                }
                                else
                                {
                                    config = autoprofiler.CurrentConfiguration.Clone();
                                }
                                // The interval is a fixed value of 5.
                                config.AutoProfilerInterval = 5;
                                // Combines the admin's HTTPS port, the server's alias and the
                                // services segment, the same parts WriteApiConnectionFile uses for
                                // its endpoints. The admin product and the server must both exist
                                // and have configurations.
                                config.AutoProfilerServerUrl = $"https://localhost:{adminProduct.CurrentConfiguration.HttpsPort}/{server.CurrentConfiguration.HttpsAliasName}/services";
                                config.RunningInAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure;
                                using (BusinessInstalledProducts BusinessDP = new BusinessInstalledProducts(session))
                                {
                                    string folderName = autoprofiler.FolderName;
                                    ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message11]";
                                    ps.ReportProgress();
                                    System.Threading.Thread.Sleep(2000);
                                    try
                                    {
                                        // Only ConfigureProduct is guarded. The autoprofiler is
                                        // neither started nor waited for in this step.
                                        BusinessDP.ConfigureProduct(autoprofiler, config);
                                    }
                                    catch (Exception ex)
                                    {

                                        _log.Error($"Could not configure autoprofiler.Details:", ex);
                                        autoprofilerConfigured = false;
                                    }
                                    //Update services list
                                    ProductCheckerBackgroundTask.SyncProducts();
                                    //Special case. We set the recovery after first start to not run into windows start delay
                                    ServiceHelper.ChangeRevoveryOption(server.ServiceName, ServiceHelper.RecoverAction.Restart, ServiceHelper.RecoverAction.Restart, ServiceHelper.RecoverAction.None);
                                    if (autoprofilerConfigured)
                                    {
                                        ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message14]";
                                    }
                                    else
                                    {
                                        ps.Message = $"[ll::installationSteps.ProductConfiguration.All.Message15]";
                                    }
                                    ps.ReportProgress();
                                }

                            }
                        }
                        else
                        {
                            // A missing or unlicensed autoprofiler counts as configured, so it
                            // does not affect the result.
                            autoprofilerConfigured = autoprofiler == null || !autoprofiler.IsLicensed;
                        }
                        System.Threading.Thread.Sleep(1000);

                        // For example, a configured server with a missing services product gives
                        // Successful false without an abort.
                        ps.Successful = serverConfigured && autoprofilerConfigured && solrifenConfigured;

                        // Only a server failure aborts the run. Failures of the document services
                        // or the autoprofiler leave the step unsuccessful but let the run finish.
                        if (!serverConfigured)
                        {
                            // The server failure text goes to Abortmessage, not to Message.
                            ps.Abortmessage = $"[ll::installationSteps.ProductConfiguration.All.Message5]";
                            ps.Abort = true;
                        }
                        if (ps.Successful)
                        {
                            ps.Message = "[ll::installationSteps.ProductConfiguration.All.Message17]";
                            // Finished is stamped only on success.
                            ps.Finished = DateTime.Now;
                        }
                    }
                },
                new ProcessingStep() {
                    Processstepid = 14,
                    Title = "[ll::installationSteps.Finishing.All.Title]",
                    Description = "",
                    Message = null,
                    IsInstallationStep = true,
                    IsMigrationStep = false,
                    IsUpdateStep = false,
                    Errormessage = "",
                    Successful = true,
                    Successmessage = "[ll::installationSteps.Finishing.All.Success]",
                    Executor = (ps, session) =>
                    {
                        // Finishing. Builds the client download URL, writes the encrypted files
                        // when an API connection exists, and counts progress up before finishing.
                        // The admin and server products must both be present, because their
                        // configurations are dereferenced.
                        var adminProduct = BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType == dvProductType.Admin);
                        var server = BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(x => x.InstalledProductType == dvProductType.Server);
                        // Written to the live configuration, which GetInstallationParameter
                        // returns once the state is Finished.
                        Instance.CurrentInstallConfiguration.ClientUrl = $"https://localhost:{adminProduct.CurrentConfiguration.HttpsPort}/{server.CurrentConfiguration.HttpsAliasName}/services/web_getwindowsclient?mode=execute";
                        // The connection key is set only when the database step returned an API
                        // connection.
                        if (Instance.CurrentInstallConfiguration.Result_ApiConnection != null)
                        {
                            // WriteApiConnectionFile also writes the .installConfiguration file,
                            // so without an API connection this step writes no file at all.
                            var connectionkey = Instance.WriteApiConnectionFile();
                            // The encrypted API connection text becomes ConnectionKey on the live
                            // configuration.
                            Instance.CurrentInstallConfiguration.ConnectionKey = connectionkey;
                        }
                        // This loop only ends once Finished is set, and that happens only after
                        // Progress exceeds 100. Starting at 0 and adding 25 each second, Progress
                        // goes 25, 50, 75, 100, 125, so the step finishes on the sixth pass, about
                        // 6 seconds in. ResetInstallation sets Finished back to null so the loop
                        // can run again.
                        while (!ps.Finished.HasValue)
                        {
                            if (ps.Progress > 100)
                            {
                                ps.Successful = true;
                                ps.Finished = DateTime.Now;
                            }
                            ps.ReportProgress();
                            Thread.Sleep(1000);
                            // After the loop Progress is 150: the sixth pass reports 125, sets
                            // Finished and then adds 25 once more before the loop condition is
                            // checked.
                            ps.Progress += 25;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Installs one product as a service under the configured service user and password, then
        /// appends a message. Exceptions from InstallService go to the catch in the service
        /// configuration step.
        /// </summary>
        private static void InstallServiceAndShowProcess(ProcessingStep ps, InstallConfiguration ic, InstalledProduct ip, AdminContract.Dto.dtoInstalledProduct dtoIp, ref string password, BusinessInstalledProducts BusinessDP)
        {
            dtoIp.ServiceUser = ic.ServiceUser;
            // The service password is also handed back to the caller through the ref parameter.
            password = ic.ServicePassword;
            // No progress callback is passed, unlike the database service installation in the
            // installation step.
            BusinessDP.InstallService(
                ip,
                new InstallService() { Password = password, Product = dtoIp },
                true,
                null, true
            );
            // Message1 is appended only after InstallService returns without an exception.
            ps.Message += $"[ll::installationSteps.ServiceConfiguration.All.Message1::{ip.FolderName}]";
        }
    }
}
