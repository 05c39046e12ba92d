using ProductVersion = cyravik.Contract.Common.ProductVersion;
using log4net;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;
using cyravik.Admin.Helpers;
using cyravik.Admin.Licensing;
using static cyravik.Admin.Licensing.LicenseReader;
using cyravik.Admin.Common;
using cyravik.Admin.Events;
using ServiceStack.Text;
using cyravik.Admin.Logic.Packages;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using cyravik.Admin.Logic.ProductClient;
using cyravik.Admin.Logic.InstalledProducts;
namespace cyravik.Admin.Data
{
    public class InstalledProduct : IDisposable
    {
        /// <summary>
        /// Resets every tracked field to its default without touching disk or services. _licenses
        /// stays null, so GetLicenses returns null and IsLicensed is false. No license checker is
        /// created, so CheckLicenses does nothing for an instance built this way.
        /// </summary>
        public InstalledProduct()
        {
            _currentConfiguration = null;
            _folderName = null;
            _fullExePathName = null;
            _fullFolderName = null;
            _installedAsService = false;
            _installedProductType = dvProductType.Undefined;
            _isChanged = false;
            _startTime = null;
            _needsRestart = null;
            _pid = 0;
            _serviceName = null;
            _serviceRunning = false;
            _serviceStartType = dvProductStartType.Undefined;
            _serviceUser = null;
            _runningVersion = null;
            _installedVersion = null;
            _dataVersion = null;
            _activePackage = null;
            _state = dvProductState.Normal;
        }

        /// <summary>
        /// Update runs first so that FolderName, the packages and the service data exist before the
        /// license checker is built. StartNew followed by Wait runs the LicenseChecker construction
        /// on a pool thread and blocks until it ends, so the constructor returns with
        /// _licenseChecker assigned. If that construction throws, Wait rethrows it wrapped in an
        /// AggregateException.
        /// </summary>
        public InstalledProduct(string fullProductPathName)
        {
            Update(fullProductPathName);

            // Programmed this way to protect the lifetime of the classes
            _licenses = new List<LicenseReaderElement>();

            // log this 
            _log.DebugFormat("License check for product {0} started", this.FolderName);
            // The product itself is passed to RunLicenseChecker, and the worker thread assigns
            // _licenseChecker. The Wait on the next line makes that assignment complete before the
            // constructor goes on.
            _licenseCheckerTask = Task.Factory.StartNew(() => RunLicenseChecker(this));
            _licenseCheckerTask.Wait();
            _log.DebugFormat("License check for product {0} finished", this.FolderName);
        }

        #region Fields
        /// <summary>
        /// Guards every backing field below and the license mapping in GetLicense and GetLicenses.
        /// Monitor locks are reentrant, so a method that already holds the lock can still call
        /// these getters.
        /// </summary>
        private object LOCK_PropertyChange = new object();

        private ILog _log = LogManager.GetLogger("cyravik.Admin.Data.InstalledProduct");

        private bool _isChanged;
        /// <summary>
        /// Sticky dirty flag. Each private setter ORs it with "new value differs", so once true it
        /// stays true until an outside caller assigns false. Example: FolderName set from "A" to
        /// "B" sets it to true; a later assignment of "B" leaves it true.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _isChanged;
                }
            }
            set
            {
                lock (LOCK_PropertyChange)
                {
                    _isChanged = value;
                }
            }
        }

        private DateTime? _startTime;
        private DateTime? _needsRestart;
        /// <summary>
        /// Restart request timestamp taken from the configuration. Only the CurrentConfiguration
        /// setter assigns it, and nothing in this class sets it back to null.
        /// </summary>
        public DateTime? NeedsRestart
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _needsRestart;
                }
            }
            private set
            {
                // The old value is read through the getter before the lock is taken for the write,
                // so an equal value keeps IsChanged as it was. Example: null to null leaves it
                // unchanged, and null to a timestamp sets it to true.
                this.IsChanged = this.IsChanged || (this.NeedsRestart != value);

                lock (LOCK_PropertyChange)
                {
                    _needsRestart = value;
                }
            }
        }

        /// <summary>
        /// Start time of the product process as found by GetServiceInformation. It is null when the
        /// service has no positive process id or the process lookup failed.
        /// </summary>
        public DateTime? StartTime
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _startTime;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (this.StartTime != value);

                lock (LOCK_PropertyChange)
                {
                    _startTime = value;
                }
            }
        }

        private dvProductType _installedProductType;
        /// <summary>
        /// Set by GetProductType from the first package, or else from the executable file name.
        /// </summary>
        public dvProductType InstalledProductType
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _installedProductType;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (this.InstalledProductType != value);

                lock (LOCK_PropertyChange)
                {
                    _installedProductType = value;
                }
            }
        }

        private string _folderName;
        /// <summary>
        /// Last path segment of FullFolderName, taken through DirectoryInfo.Name. It is used in log
        /// messages and as the per-product log subfolder.
        /// </summary>
        public string FolderName
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _folderName;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (this.FolderName != value);

                lock (LOCK_PropertyChange)
                {
                    _folderName = value;
                }
            }
        }

        private string _fullFolderName;
        /// <summary>
        /// Result of GetFullProductFolderName for the path given to Update. It is left untouched
        /// when that path is neither an existing file nor an existing directory.
        /// </summary>
        public string FullFolderName
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _fullFolderName;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (this.FullFolderName != value);

                lock (LOCK_PropertyChange)
                {
                    _fullFolderName = value;
                }
            }
        }

        private string _fullExePathName;
        /// <summary>
        /// Update(path) sets this first when the path is a file. GetActivePackage then replaces it
        /// with the active package's executable, and Update falls back to the last package's
        /// executable when it is still empty. The service lookup, the running version and the
        /// .log4net path all depend on it.
        /// </summary>
        public string FullExePathName
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _fullExePathName;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (this.FullExePathName != value);

                lock (LOCK_PropertyChange)
                {
                    _fullExePathName = value;
                }
            }
        }

        /// <summary>
        /// For non-website products the name is the executable path plus ".dvsettings", e.g.
        /// "C:\p\App.exe" gives "C:\p\App.exe.dvsettings". Websites use the active package instead:
        /// its ConfigurationFile when set, otherwise the package Path joined with the executable's
        /// file name plus ".dvsettings".
        /// </summary>
        public string ConfigurationFilename
        {
            get
            {
                var ret = FullExePathName + ".dvsettings";

                if (InstalledProductType == dvProductType.WebSite)
                {
                    if (string.IsNullOrEmpty(_activePackage.ConfigurationFile))
                    {
                        ret = Path.Combine(_activePackage.Path, Path.GetFileName(_activePackage.ExeFile) + ".dvsettings");
                    }
                    else
                    {
                        ret = _activePackage.ConfigurationFile;
                    }
                }

                return ret;
            }
        }

        private ProductVersion _runningVersion;
        /// <summary>
        /// Filled by GetRunningVersion. GetProductPackage uses it to choose a package when no
        /// version is passed.
        /// </summary>
        public ProductVersion RunningVersion
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _runningVersion;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || RunningVersion != value;

                lock (LOCK_PropertyChange)
                {
                    _runningVersion = value;
                }
            }
        }

        private ProductVersion _dataVersion;
        /// <summary>
        /// Set only for websites, from the text of the PG_VERSION file under the database
        /// directory's DATA folder. It is null when that file is missing. HandleDeprecatedProduct
        /// and HandleOutdatedProduct stop when it is null.
        /// </summary>
        public ProductVersion DataVersion
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _dataVersion;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || DataVersion != value;

                lock (LOCK_PropertyChange)
                {
                    _dataVersion = value;
                }
            }
        }

        private ProductVersion _installedVersion;
        /// <summary>
        /// Version of the last non-deprecated package in the order PackageManager returns them, or
        /// the executable's file version when there are no packages.
        /// </summary>
        public ProductVersion InstalledVersion
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _installedVersion;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || InstalledVersion != value;

                lock (LOCK_PropertyChange)
                {
                    _installedVersion = value;
                }
            }
        }

        /// <summary>
        /// True while an administrative operation (service installation, database update,
        /// deployment, upgrade, uninstallation) runs on the product.
        /// </summary>
        public bool IsAdministrativeOperationInProgress()
        {
            // State is read once into a local so that all six comparisons see the same value even
            // if another thread changes State in between.
            var state = State;
            return state == dvProductState.AdminOperation || state == dvProductState.DbUpdate || state == dvProductState.Deploying
                || state == dvProductState.Undeploying || state == dvProductState.Upgrading || state == dvProductState.Uninstalling;
        }

        private dvProductState _state;
        /// <summary>
        /// Unlike the other properties, the setter is public, and a real change also notifies
        /// clients.
        /// </summary>
        public dvProductState State
        {
            get { lock (LOCK_PropertyChange) { return _state; } }
            set
            {
                // The old state is captured before the write, so the notification below fires only
                // on an actual transition. Assigning the current state again sends nothing.
                var oldState = _state;
                IsChanged = IsChanged || State != value;

                lock (LOCK_PropertyChange)
                {
                    _state = value;
                }

                // The product is wrapped in a one-element list, mapped to dtoInstalledProduct,
                // serialized to JSON with ServiceStack and sent as action
                // "actUpdateInstalledProductList". This runs on the caller's thread outside the
                // lock, and the mapping reads the getters, which take the lock again.
                if (oldState != value)
                {
                    // The product state has changed. Send it to client
                    var products = MappingHelper.AutoMapperInstance.Map<List<InstalledProduct>, List<dtoInstalledProduct>>(new List<InstalledProduct>() { this });
                    ServerEventsManager.Instance.SendAction(new dtoInfoAction()
                    {
                        Action = "actUpdateInstalledProductList",
                        Data = JsonSerializer.SerializeToString(products)
                    });
                }
            }
        }

        private bool _installedAsService;
        /// <summary>
        /// True only after GetServiceInformation found a service for FullExePathName. The state
        /// checks in Update use it to end Deploying and Undeploying.
        /// </summary>
        public bool InstalledAsService
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _installedAsService;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (InstalledAsService != value);

                lock (LOCK_PropertyChange)
                {
                    _installedAsService = value;
                }
            }
        }

        private string _serviceName;
        /// <summary>
        /// Name of the service record found for the executable, or null when none exists.
        /// </summary>
        public string ServiceName
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _serviceName;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (ServiceName != value);

                lock (LOCK_PropertyChange)
                {
                    _serviceName = value;
                }
            }
        }

        private string _serviceDisplayName;
        /// <summary>
        /// Display name from the same service record. HandleDeprecatedProduct uses it in its
        /// uninstall log message.
        /// </summary>
        public string ServiceDisplayName
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _serviceDisplayName;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || (ServiceDisplayName != value);

                lock (LOCK_PropertyChange)
                {
                    _serviceDisplayName = value;
                }
            }
        }

        private dvProductStartType _serviceStartType;
        /// <summary>
        /// Mapped from the service StartMode string. Values other than auto, disabled and manual
        /// become Undefined.
        /// </summary>
        public dvProductStartType ServiceStartType
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _serviceStartType;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || _serviceStartType != value;

                lock (LOCK_PropertyChange)
                {
                    _serviceStartType = value;
                }
            }
        }

        private string _serviceUser;
        public string ServiceUser
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _serviceUser;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || ServiceUser != value;

                lock (LOCK_PropertyChange)
                {
                    _serviceUser = value;
                }
            }
        }

        private bool _serviceRunning;
        /// <summary>
        /// True when the service reports Started, or, in debug-folder mode, when a console process
        /// running the same executable path is found. Update uses it to leave transition states,
        /// and HandleDeprecatedProduct and HandleOutdatedProduct act only while it is false.
        /// </summary>
        public bool ServiceRunning
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _serviceRunning;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || ServiceRunning != value;

                lock (LOCK_PropertyChange)
                {
                    _serviceRunning = value;
                }
            }
        }

        private int _pid;
        /// <summary>
        /// Process id of the running product. It is 0 when the service has no process, or when
        /// GetProcessById failed and GetServiceInformation reset it.
        /// </summary>
        public int Pid
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _pid;
                }
            }
            private set
            {
                this.IsChanged = this.IsChanged || Pid != value;

                lock (LOCK_PropertyChange)
                {
                    _pid = value;
                }
            }
        }

        private List<LicenseReaderElement> _licenses;
        /// <summary>
        /// Assigned in the path constructor as an empty list, and afterwards by whoever uses the
        /// public setter.
        /// </summary>
        public List<LicenseReaderElement> Licenses
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _licenses;
                }
            }
            set
            {
                // Lists are compared by reference, so assigning a new list with the same content
                // still sets IsChanged, while assigning the same list instance does not.
                this.IsChanged = this.IsChanged || _licenses != (value);

                lock (LOCK_PropertyChange)
                {
                    _licenses = value;
                }
            }
        }

        private ProductConfiguration _currentConfiguration;
        /// <summary>
        /// Read from disk on every Update through ProductConfiguration.ReadProductConfiguration. It
        /// can be null, and several steps in Update and ChallengeRestart check for that.
        /// </summary>
        public ProductConfiguration CurrentConfiguration
        {
            get
            {
                lock (LOCK_PropertyChange)
                {
                    return _currentConfiguration;
                }
            }
            private set
            {
                // object.Equals treats two nulls as equal and otherwise calls the value's own
                // Equals, so replacing null with a configuration, or the reverse, always sets
                // IsChanged.
                this.IsChanged = this.IsChanged || !object.Equals(value, _currentConfiguration);

                lock (LOCK_PropertyChange)
                {
                    _currentConfiguration = value;
                }


                // Rollfwd needs restart information
                if (CurrentConfiguration != null)
                {
                    // NeedsRestart is raised when the configuration has a timestamp and either
                    // none is recorded yet or that timestamp is later than the process StartTime.
                    // Example: StartTime 10:00 and configuration 10:05 sets 10:05. A configuration
                    // time of 09:55 is taken only if NeedsRestart was null. With a null StartTime
                    // the lifted comparison is false.
                    if (value.NeedsRestart != null && (this.NeedsRestart == null || (value.NeedsRestart > this.StartTime)))
                    {
                        this.NeedsRestart = value.NeedsRestart;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Package list returned by PackageManager, replaced on every Update; it may be null. List
        /// order matters, because First, Last, FirstOrDefault and LastOrDefault pick from it.
        /// </summary>
        private List<ProductPackage> _packages;

        /// <summary>
        /// Assigned only when GetActivePackage finds a package. When none is found the previous
        /// value is kept. ConfigurationFilename, the version lookups and the deprecated/outdated
        /// handling read it.
        /// </summary>
        private ProductPackage _activePackage;

        /// <summary>
        /// Delegates to the license checker, which only the path constructor creates.
        /// </summary>
        public void SyncLicenses()
        {
            _licenseChecker.SyncLicenses();
        }

        #region Methods
        /// <summary>
        /// Refreshes using the current executable path. If FullExePathName is null, both existence
        /// checks in Update(string) are false and the folder names keep their values.
        /// </summary>
        public void Update()
        {
            this.Update(this.FullExePathName);
        }

        /// <summary>
        /// A path to an existing file sets the executable path and the folder names. An existing
        /// directory sets only the folder names. Any other path changes neither, but the rest of
        /// the refresh still runs with the current values.
        /// </summary>
        public void Update(string fullProductPathName)
        {
            if (File.Exists(fullProductPathName))
            {
                this.FullExePathName = fullProductPathName;
                this.FullFolderName = GetFullProductFolderName(fullProductPathName);
                this.FolderName = (new DirectoryInfo(this.FullFolderName)).Name;
            }
            else if (Directory.Exists(fullProductPathName))
            {
                this.FullFolderName = GetFullProductFolderName(fullProductPathName);
                this.FolderName = (new DirectoryInfo(this.FullFolderName)).Name;
            }

            // Order matters: GetProductType and GetActivePackage read the package list loaded
            // first. GetActivePackage may replace FullExePathName, and GetServiceInformation looks
            // the service up by that path, so it must come after.
            GetPackageInformation();
            GetProductType();
            GetActivePackage();
            GetServiceInformation();

            // Correct state by service because service is the fastest way to detect system changes
            if (State == dvProductState.OfflineTransition && ServiceRunning)
                State = dvProductState.Normal;

            // As with the OfflineTransition check above, a transition state ends once the observed
            // service status matches its target: OnlineTransition returns to Normal when the
            // service is no longer running.
            if (State == dvProductState.OnlineTransition && !ServiceRunning)
                State = dvProductState.Normal;

            // Deploying ends once a service is installed for the executable, and Undeploying below
            // ends once none is.
            if (State == dvProductState.Deploying && InstalledAsService)
                State = dvProductState.Normal;

            if (State == dvProductState.Undeploying && !InstalledAsService)
                State = dvProductState.Normal;



            // if we have no FullExePathName set, we should try to set a sane value
            // we do this by choosing the last package
            if (string.IsNullOrEmpty(FullExePathName))
            {
                if (this._packages != null && _packages.Count() > 0)
                {
                    // With no executable path, the last package's executable is used. The
                    // null-conditional keeps a null last element from throwing.
                    FullExePathName = _packages.Last()?.ExeFile;
                }
            }
            // Both version lookups depend on the active package and the service data gathered
            // above, so they run after them.
            GetRunningVersion();
            GetInstalledVersion();

            // update configuration
            CurrentConfiguration = ProductConfiguration.ReadProductConfiguration(this);

            // provide maintenance for log configuration
            MaintainLogConfiguration();

            // If we are installed on a VM and have isRunningInAzure information, we need to let the product know
            // that it runs on azure
            if (InstalledProductType != dvProductType.Undefined && InstalledProductType != dvProductType.WebSite)
            {
                // Applied only to defined non-website products whose configuration exists but has
                // no RunningInAzure value. The installer's own setting, which may be null, is
                // copied in and written back to disk. Once a non-null value is stored, later
                // Updates skip this block; while the installer's value stays null, every Update
                // writes again.
                if (CurrentConfiguration != null && CurrentConfiguration.RunningInAzure == null)
                {
                    // if we do not have that configured, its the fact that we are running in azure installer
                    // in this case we take the installers running in azure setting
                    var isRunningInAzure = Program.CurrentSettings.CurrentBaseSettings.RunningInAzure;
                    CurrentConfiguration.RunningInAzure = isRunningInAzure;                    
                    // RunningInAzure is a nullable bool, so both null and false produce the "not
                    // running in azure" message.
                    if (isRunningInAzure != null && isRunningInAzure == true)
                    {
                        this._log.Info($"Product {this.FolderName} is assuming it is running in azure.");
                    }
                    else
                    {
                        this._log.Info($"Product {this.FolderName} is assuming it is not running in azure.");
                    }
                    // The in-memory configuration was changed directly, so it is persisted here to
                    // keep the file in step with it.
                    ProductConfiguration.WriteProductConfiguration(this, CurrentConfiguration);
                }
            }

            // only the webSite has databases
            if (InstalledProductType == dvProductType.WebSite && CurrentConfiguration != null)
            {
                // update data verion information
                var pgversion = string.IsNullOrEmpty(CurrentConfiguration.DatabaseDirectory) ? null : Path.Combine(CurrentConfiguration.DatabaseDirectory, "DATA", "PG_VERSION");
                // Checking for an empty DatabaseDirectory first covers the case where pgversion is
                // null. Example: DatabaseDirectory "D:\db" reads "D:\db\DATA\PG_VERSION" and
                // parses its text as a ProductVersion.
                if (!string.IsNullOrEmpty(CurrentConfiguration.DatabaseDirectory) && File.Exists(pgversion))
                {
                    DataVersion = new ProductVersion(File.ReadAllText(pgversion));
                }
                else
                {
                    DataVersion = null; // this database is a new one ?
                }
            }

            // handle deprecated product, if we go offline,and detect that we are offline
            // handle outdated product, if we go offline,and detect that we are offline
            if (State == dvProductState.Normal)
            {
                // Runs only in Normal state, so not during transitions or administrative
                // operations. The deprecated check comes first; the outdated check ignores
                // deprecated active packages, so the two apply to different packages.
                HandleDeprecatedProduct();
                HandleOutdatedProduct();
            }

            // Update product info client for products
            if (InstalledProductType == dvProductType.Server)
            {
                // create new
                if (CurrentConfiguration != null)
                {
                    if (_productServerClient == null)
                    {
                        this._log.DebugFormat("Creating client for product {0}", this._folderName);
                        var serviceUrl = string.Format("http://{0}:{1}/{2}/services", "localhost", CurrentConfiguration.HttpPort, CurrentConfiguration.HttpsAliasName);
                        _productServerClient = new ProductServerClient(serviceUrl, "MaintenanceController", this);
                    }

                    // everytime someone calls Update() method we must ensure valid session
                    if (_productServerClient != null)
                    {
                        // Reconnects whenever the client reports no connection or an invalid
                        // session, so each Update restores the session if needed.
                        if (!_productServerClient.Connected || !_productServerClient.SessionIsValid)
                        {
                            _productServerClient.Connect();
                        }
                    }
                }
                else
                {
                    // Handle if there is no valid configuration anymore. This is maybe the case if the product is undeployed
                    // We delete connection.
                    if (_productServerClient != null)
                    {
                        // The client object is kept after disconnecting, so a later Update that
                        // finds a configuration again reuses it and reconnects. A failed
                        // disconnect is only logged.
                        if (_productServerClient.Connected)
                        {
                            try
                            {
                                _productServerClient.Disconnect();
                            }
                            catch (Exception)
                            {
                                _log.Warn("Update: Could not disconnect ProductServerClient. Maybe its not connected");
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Does nothing when no license checker exists. Any exception from the check is logged and
        /// not passed on, so callers such as periodic refreshes keep going.
        /// </summary>
        public void CheckLicenses()
        {
            try
            {
                if (_licenseChecker != null)
                    _licenseChecker.CheckLicenses();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error while checking license for product. Details:{0}", ex);
            }
        }
        #endregion

        #region UI Functions

        /// <summary>
        /// Returns the mapped first license whose ProductLicense.LicenseGuid equals the given Guid,
        /// or null when none matches. Lookup and mapping happen under the property lock.
        /// </summary>
        public dtoLicenseContainer GetLicense(Guid licenseGuid)
        {
            dtoLicenseContainer retLicense = null;
            lock (LOCK_PropertyChange)
            {
                var lic = Licenses.FirstOrDefault(x => x.ProductLicense.LicenseGuid.Equals(licenseGuid));
                if (lic != null)
                    retLicense = MappingHelper.AutoMapperInstance.Map<LicenseReaderElement, dtoLicenseContainer>(lic);
            }
            return retLicense;
        }

        /// <summary>
        /// Returns null both when Licenses is null and when it maps to an empty list, so callers
        /// never receive an empty list. Reading Licenses inside the lock works because the lock is
        /// reentrant.
        /// </summary>
        public List<dtoLicenseContainer> GetLicenses()
        {
            List<dtoLicenseContainer> licenses = null;
            lock (LOCK_PropertyChange)
            {
                if (Licenses != null)
                {
                    licenses = MappingHelper.AutoMapperInstance.Map<List<LicenseReaderElement>, List<dtoLicenseContainer>>(Licenses);
                    if (licenses != null && licenses.Count == 0)
                    {
                        licenses = null;
                    }
                }
            }
            return licenses;
        }

        /// <summary>
        /// With no version passed, the version is taken from the first non-deprecated package that
        /// has a PackageFile and equals RunningVersion. The same filter then picks the package.
        /// Example: packages 1.0 (deprecated) and 2.0 with a file, RunningVersion 2.0, gives the
        /// 2.0 package; RunningVersion 1.0 gives null. Without packages the result is null.
        /// </summary>
        public ProductPackage GetProductPackage(ProductVersion version = null)
        {
            ProductPackage ret = null;

            if (this._packages != null)
            {
                // if no version is supplied we select the version automatically
                if (version == null)
                {
                    version = _packages
                    .Where((ppi) => ppi.Version.Equals(this.RunningVersion) && ppi.Deprecated == false && !string.IsNullOrEmpty(ppi.PackageFile))
                    .FirstOrDefault()?.Version;
                }

                // we ensure we have a valid version
                if (version != null)
                    ret = this._packages
                        .Where((ppi) => ppi.Version.Equals(version) && ppi.Deprecated == false && !string.IsNullOrEmpty(ppi.PackageFile))
                         .FirstOrDefault();
            }

            return ret;
        }

        /// <summary>
        /// Acts only when a configuration exists and the service runs. The configuration is mapped
        /// to a dto and back into a new ProductConfiguration, stamped with the current time as
        /// NeedsRestart and written to disk. CurrentConfiguration is not changed here; the next
        /// Update rereads the file, and its setter then raises NeedsRestart because the stamp is
        /// later than StartTime.
        /// </summary>
        public void ChallengeRestart()
        {
            if (CurrentConfiguration != null)
            {
                if (this.ServiceRunning)
                {
                    // Set the current challenged value as the NeedsRestart date
                    var newConfig = MappingHelper.AutoMapperInstance.Map<ProductConfiguration, dtoProductConfiguration>(CurrentConfiguration);
                    newConfig.NeedsRestart = DateTime.Now;
                    var _CurrentConfiguration = MappingHelper.AutoMapperInstance.Map<dtoProductConfiguration, ProductConfiguration>(newConfig);
                    ProductConfiguration.WriteProductConfiguration(this, _CurrentConfiguration);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns null for non-Server products, and for Server products until Update has found a
        /// configuration.
        /// </summary>
        public ProductServerClient GetInfoClient()
        {
            return _productServerClient;
        }


        #region Helper
        /// <summary>
        /// Builds a mapped license list on each access. It is true only if a license is both
        /// activated and a product license. A null list from GetLicenses counts as unlicensed.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                var licenses = GetLicenses();
                if (licenses != null)
                {
                    return licenses.Exists(l => l.IsActivated && l.IsProductLicense);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The first package decides the type when packages exist. Otherwise the executable's file
        /// name is upper-cased before matching, so the comparison ignores case, and any unknown
        /// name gives Undefined.
        /// </summary>
        private void GetProductType()
        {
            if (this._packages != null && this._packages.Count > 0)
            {
                InstalledProductType = this._packages.First().ProductType;
            }
            else
            {
                // determine by file name
                var exeFileName = Path.GetFileName(this.FullExePathName).ToUpper();
                switch (exeFileName)
                {
                    case "CYRAVIK.SERVER.EXE":
                        InstalledProductType = dvProductType.Server;
                        break;
                    case "CYRAVIK.AUTOPROFILER.EXE":
                        InstalledProductType = dvProductType.AutoProfiler;
                        break;
                    case "CYRAVIK.DOCUMENTSERVICES.EXE":
                        InstalledProductType = dvProductType.CyraVikServices;
                        break;
                    case "CYRAVIK.ADMIN.EXE":
                        InstalledProductType = dvProductType.Admin;
                        break;
                    default:
                        InstalledProductType = dvProductType.Undefined;
                        break;
                }
            }
        }
        #endregion
        #region Handling of deprecated and outdated packages
        /// <summary>
        /// Applies only to websites whose active package is deprecated and whose service is
        /// stopped. It needs a known DataVersion, a non-deprecated target package with Version
        /// &gt;= DataVersion, and an existing configuration file. It then writes
        /// oldProductInformation.json into the target package, uninstalls the service if one is
        /// installed, copies the configuration over and deletes the original. Each failed step logs
        /// and returns.
        /// </summary>
        private void HandleDeprecatedProduct()
        {
            bool uninstallMe = false;
            // check if we have an deprecated package as active product and that its not running
            if (_activePackage != null && _activePackage.Deprecated && !ServiceRunning)
            {
                if (InstalledProductType == dvProductType.WebSite)
                {
                    // here we need to handle the deprecated product

                    if (!string.IsNullOrEmpty(_activePackage.ExistingServiceExeFile))
                    {
                        _log.Warn($"Found deprecated product '{FolderName} {_activePackage.Version}' with installed service. Service will be uninstalled and active configuration will be tranferred to the new corresponding product package if needed.");
                        uninstallMe = true;
                    }
                    else
                    {
                        _log.Warn($"Found deprecated product '{FolderName} {_activePackage.Version}'. Active configuration will be tranferred to the new corresponding product package if needed.");
                    }

                    // get the version that will be after migration
                    if (DataVersion == null)
                    {
                        // normaly this should never be null because we are deploying directbyto a specific path 
                        // with a valid version number  
                        var productDataDirectoryName = this?.CurrentConfiguration?.DatabaseDirectory;
                        if (string.IsNullOrEmpty(productDataDirectoryName))
                        {
                            productDataDirectoryName = "not defined";
                        }
                        _log.Error($"Could not determine current database version for product {FolderName} with data folder name ({productDataDirectoryName}). Please contact administrative stuff before proceeding.");
                        return;
                    }

                    // get the maximum version from an package thats not deprecated
                    var nextVersionForMigration = _packages.FirstOrDefault((pp) => pp.Version >= DataVersion && pp.Deprecated == false);
                    if (nextVersionForMigration == null)
                    {
                        // This case should never happen because deprecated configs are always created for each data version
                        _log.Error($"No matching product was found for {FolderName}. " +
                            $"This only happens if the product installation is corrupted. " +
                            $"Please provide the correct product package for database version {DataVersion} in {FullFolderName} " +
                            $"and restart the administration service. " +
                            $"If this does not solve the problem, please repair this installation (program/features). " +
                            $"If this error persists, uninstall this version and reinstall the previous product version. " +
                            $"Then restore the database and try the regular product update again. " +
                            $"You can also ask your system administrator for help.");
                        return;
                    }

                    // Validate files
                    if (_activePackage.ConfigurationFile == null || !File.Exists(_activePackage.ConfigurationFile))
                    {
                        _log.Error($"Handle deprecated product: Configuration {_activePackage.ConfigurationFile} file for product {FolderName} is missing. This file is important for the migration process. " +
                            $"Please provide the file in the package folder {nextVersionForMigration.Path} and restart the administration service.");
                        return;
                    }

                    try
                    {
                        // Copy existing configuration to the destination folder in debug case (because we need to set dbhost)
                        var destConfig = Path.Combine(nextVersionForMigration.Path, Path.GetFileName(_activePackage.ConfigurationFile));

                        // Write information for us to overwrite during migration
                        var jsonInfo = Path.Combine(nextVersionForMigration.Path, Path.GetFileName("oldProductInformation.json"));

                        // Create information that we may need in future
                        var oldProductInformation = MappingHelper.AutoMapperInstance.Map<InstalledProduct, dtoInstalledProduct>(this);
                        var jsonOldProductInformation = JsonSerializer.SerializeToString(oldProductInformation);
                        // WriteAllText replaces any earlier file, so each run here refreshes the
                        // snapshot. HandleOutdatedProduct, by contrast, writes only when the file
                        // is absent. The snapshot is written before the uninstall and the
                        // configuration move.
                        File.WriteAllText(jsonInfo, jsonOldProductInformation);

                        if (uninstallMe)
                        {
                            try
                            {
                                // A fresh BusinessInstalledProducts with a new AdminUserSession is
                                // used and disposed by the using block. If the uninstall fails,
                                // the method returns before the configuration is moved, so the
                                // configuration file stays where it is.
                                using (var installedProducts = new BusinessInstalledProducts(new cyravik.Admin.Common.AdminUserSession()))
                                {
                                    _log.Info($"HandleDeprecatedProduct: Uninstalling service {this.ServiceDisplayName} for product {this.FolderName}");
                                    installedProducts.UninstallService(this);
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.Error($"Error while handling the deprecated product {FolderName} and its preparation for the migration process. Could not uninstall the service. Please try to restart the system and try again or try to remove the service manually and restart the administrative services. Details:", ex);
                                return;
                            }
                        }

                        // The copy happens before the delete, so if File.Copy throws, the catch
                        // below logs it and the original configuration is not deleted.
                        if (_activePackage.Deprecated)
                        {
                            // after all the config file will be deleted to keep it tidy
                            CopyFileIfNewer(_activePackage.ConfigurationFile, destConfig);
                            this._log.DebugFormat("Deleting confguration file {0}", _activePackage.ConfigurationFile);
                            File.Delete(_activePackage.ConfigurationFile);

                            _log.Info($"The deprecated product {FolderName} was successfully undeployed and prepared for migration.");
                        }
                        else
                        {
                            _log.Info($"The old product {FolderName} was successfully undeployed and prepared for migration.");
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"Error while handling the deprecated product {FolderName} and its preparation for the migration process. Details:", ex);
                    }
                }
            }
        }

        /// <summary>
        /// only uninstal service. keep the old packages
        /// </summary>
        private void HandleOutdatedProduct()
        {
            bool uninstallMe = false;
            if (this._packages != null)
            {
                // get the high version
                var highVersion = _packages.Max(x => x.Version);

                // check if we have an outdated package as active product and that its not running
                if (_activePackage != null &&
                    _activePackage.Version < highVersion &&
                    !ServiceRunning &&
                    _activePackage.Deprecated == false)
                {
                    if (InstalledProductType == dvProductType.WebSite)
                    {
                        // here we need to handle the outdated product

                        if (!string.IsNullOrEmpty(_activePackage.ExistingServiceExeFile))
                        {
                            _log.Warn($"Found outdated product {FolderName} with installed service. Service will be uninstalled.");
                            uninstallMe = true;
                        }

                        // get the version that will be after migration
                        if (DataVersion == null)
                        {
                            var productDataDirectoryName = this?.CurrentConfiguration?.DatabaseDirectory;
                            if (string.IsNullOrEmpty(productDataDirectoryName))
                            {
                                productDataDirectoryName = "not defined";
                            }
                            _log.Error($"Could not determine current database version for product {FolderName} with data folder name ({productDataDirectoryName}). Please contact administrative stuff before proceeding.");
                            return;
                        }

                        // check configuration file to be existing, if not this is an error
                        if (_activePackage.ConfigurationFile == null || !File.Exists(_activePackage.ConfigurationFile))
                        {
                            _log.Error($"Handle outdated product: Configuration {_activePackage.ConfigurationFile} file for product {FolderName} is missing. This file is important for the migration process. " +
                                $"Please provide the file in the package folder {_activePackage.Path} and restart the administration service.");
                            return;
                        }

                        try
                        {
                            // Write information for us to overwrite during migration
                            var jsonInfo = Path.Combine(_activePackage.Path, Path.GetFileName("oldProductInformation.json"));
                            if (!File.Exists(jsonInfo))
                            {
                                // Create information that we may need in future
                                var oldProductInformation = MappingHelper.AutoMapperInstance.Map<InstalledProduct, dtoInstalledProduct>(this);
                                var jsonOldProductInformation = JsonSerializer.SerializeToString(oldProductInformation);
                                File.WriteAllText(jsonInfo, jsonOldProductInformation);
                            }

                            if (uninstallMe)
                            {
                                try
                                {
                                    using (var installedProducts = new BusinessInstalledProducts(new cyravik.Admin.Common.AdminUserSession()))
                                    {
                                        installedProducts.UninstallService(this);
                                    }
                                    _log.Info($"The old product service {FolderName} was successfully uninstalled.");
                                }
                                catch (Exception ex)
                                {
                                    _log.Error($"Error while handling the deprecated product {FolderName} and its preparation for the migration process. Could not uninstall the service. Please try to restart the system and try again or try to remove the service manually and restart the administrative services. Details:", ex);
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error($"Error while handling the deprecated product {FolderName} and its preparation for the migration process. Details:", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies when the destination is missing, and overwrites only when the source's UTC
        /// last-write time is later. Example: source 10:05 and destination 10:00 overwrites; equal
        /// times keep the destination.
        /// </summary>
        private void CopyFileIfNewer(string sourceFile, string destFile)
        {
            if (!File.Exists(destFile))
            {
                _log.DebugFormat("CopyFileIfNewer:Copy {0} to file {1}", sourceFile, destFile);
                File.Copy(sourceFile, destFile);
            }
            else if (File.GetLastWriteTimeUtc(sourceFile) > File.GetLastWriteTimeUtc(destFile))
            {
                _log.DebugFormat("CopyFileIfNewer:Overwriting file {0} with {1}", destFile, sourceFile);
                File.Copy(sourceFile, destFile, true);
            }
            else
            {
                _log.DebugFormat("CopyFileIfNewer:File {0} is newer than {1}. Overwriting aborted.", sourceFile, destFile);
            }
        }
        #endregion
        #region Helpers
        /// <summary>
        /// Hands the configured base folder and the given path to
        /// clsHelper.GetCommonDirectoryPlusNext. The result becomes FullFolderName, and its last
        /// segment becomes FolderName.
        /// </summary>
        private string GetFullProductFolderName(string path)
        {
            return clsHelper.GetCommonDirectoryPlusNext(Program.CurrentSettings.BaseFolder.FullName, path);
        }
        /// <summary>
        /// We generate a unique alias name for the https service.
        /// Using the full product path could end up in a 240 character path.
        /// This was to long for the service alias. We need to shorten it.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private string GetValidHttpsAliasName(string source)
        {
            // replace supid prefix 
            string ret = source.Replace("cyravik.", "");
            // replace all special characters
            ret = new Regex("[^a-zA-Z0-9]").Replace(ret, "");

            // The prefix is removed only in its exact lower-case form, then every character other
            // than an ASCII letter or digit is dropped before lower-casing. Example: "Web-Site 2"
            // becomes "WebSite2", then "website2".
            return ret.ToLower();
        }

        /// <summary>
        /// A service-installed executable without packages takes the executable's file version.
        /// With packages, a deployed active package takes its executable's file version and an
        /// undeployed one takes the package Version. With packages but no active package,
        /// RunningVersion keeps its previous value.
        /// </summary>
        private void GetRunningVersion()
        {
            if (File.Exists(FullExePathName) && InstalledAsService && (_packages == null || _packages.Count == 0))
            {
                // If the product is installed as service and we have no packages we need to take the version of the running service
                // otherwise this should not be possible as we do not find any information about that
                this.RunningVersion = new ProductVersion(FileVersionInfo.GetVersionInfo(FullExePathName).FileVersion);
            }
            else
            {
                if (_packages != null && _packages.Count > 0)
                {
                    if (_activePackage != null)
                    {
                        if (_activePackage.Deployed)
                        {
                            this.RunningVersion = new ProductVersion(FileVersionInfo.GetVersionInfo(_activePackage.ExeFile).FileVersion);
                        }
                        else
                        {
                            this.RunningVersion = _activePackage.Version;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If every package is deprecated, LastOrDefault yields null and the null-conditional makes
        /// the version null.
        /// </summary>
        private void GetInstalledVersion()
        {
            if (_packages != null && _packages.Count() > 0)
            {
                this.InstalledVersion = _packages.LastOrDefault((p) => p.Deprecated == false)?.Version;
            }
            else
            {
                this.InstalledVersion = new ProductVersion(FileVersionInfo.GetVersionInfo(FullExePathName).FileVersion);
            }
        }


        /// <summary>
        /// Picks, in order of priority: the first package with an installed service executable,
        /// else the first with a configuration file, else the last x64 package. Example: [1.0 x64,
        /// 2.0 x64] with neither service nor configuration gives 2.0. The chosen package's
        /// executable becomes FullExePathName.
        /// </summary>
        private void GetActivePackage()
        {
            ProductPackage activePackage = null;

            if (_packages != null && _packages.Count() > 0)
            {
                // check if the product has an installed service
                activePackage = _packages.FirstOrDefault((p) => !string.IsNullOrEmpty(p.ExistingServiceExeFile));
                if (activePackage == null)
                {
                    // Package without service stated as active package, maybe we have the config file inside
                    activePackage = _packages.FirstOrDefault((p) => !string.IsNullOrEmpty(p.ConfigurationFile));

                    if (activePackage == null)
                    {
                        // if we do not have when and configuration file take the highes version current isx64
                        activePackage = _packages.LastOrDefault((p) => p.IsX64 == true);
                    }
                }
            }

            if (activePackage != null)
            {
                _activePackage = activePackage;
                FullExePathName = activePackage.ExeFile;
            }
        }

        private void GetPackageInformation()
        {
            // Passes the whole product, so PackageManager sees the folder names set just before in
            // Update.
            _packages = PackageManager.GetAllPackagesForProduct(this);
        }

        /// <summary>
        /// Only runs off Linux; on Linux every service field keeps its previous value. The service
        /// is looked up by FullExePathName and disposed by the using block.
        /// </summary>
        private void GetServiceInformation()
        {
            bool serviceFound = false;
            bool serviceStarted = false;

            if (!PlatformHelper.IsLinux)
            {
                using (var service = ServiceHelper.GetService(FullExePathName))
                {
                    if (service != null)
                    {
                        serviceFound = true;
                        this.ServiceName = service.Name;
                        this.ServiceDisplayName = service.DisplayName;
                        this.InstalledAsService = true;
                        serviceStarted = service.Started;

                        // StartMode is lower-cased first, so "Auto" maps to Automatic; an unlisted
                        // value such as "Boot" gives Undefined.
                        switch (service.StartMode.ToLower())
                        {
                            case "auto": this.ServiceStartType = dvProductStartType.Automatic; break;
                            case "disabled": this.ServiceStartType = dvProductStartType.Disabled; break;
                            case "manual": this.ServiceStartType = dvProductStartType.Manual; break;
                            default: this.ServiceStartType = dvProductStartType.Undefined; break;
                        }

                        this.ServiceUser = service.StartName;
                        // A positive process id means the service has a process. If GetProcessById
                        // throws because that process has gone, pid becomes 0 and the start time
                        // null, while ServiceRunning still follows service.Started.
                        var pid = Convert.ToInt32(service.ProcessId);
                        DateTime? starttime = null;
                        // only consider for running service service running
                        if (pid > 0)
                        {
                            try
                            {
                                var serviceProcess = Process.GetProcessById(pid);
                                starttime = Process.GetProcessById(pid).StartTime;
                            }
                            catch (Exception ex)
                            {
                                _log.Warn($"Could not get process information for '{service.Name}[PID:{service.ProcessId}]'. Details:", ex);
                                starttime = null;
                                pid = 0;
                            }
                        }
                        else
                        {
                            // This is a special case, when Program.CurrentSettings.UsingDebugFolder is true
                            // That means the combination of services and console debugging is activated and the product
                            // is started as a console application (no service)
                            if (!serviceStarted && Program.CurrentSettings.UsingDebugFolder)
                            {
                                Process productProcess = null;
                                // Finds candidates by executable name without extension, e.g.
                                // "C:\p\App.exe" searches for "App", then keeps the first whose
                                // MainModule path equals FullExePathName ignoring case. Processes
                                // whose MainModule cannot be read are logged at debug level and
                                // skipped.
                                var processesWithSameName = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(this.FullExePathName));
                                foreach (var process in processesWithSameName)
                                {
                                    try
                                    {
                                        if (process.MainModule.FileName.Equals(this.FullExePathName, StringComparison.OrdinalIgnoreCase))
                                        {
                                            productProcess = process;
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Maybe we cannot find the process because the main module file is not the one that we are looking for
                                        // Keep on going
                                        _log.Debug($"Error while serving for running debug product {this._folderName} in processes. Details:", ex);

                                        // some process do not allow to get the main module, this is not important for us because
                                        // we cannot distinguish, so we must ignore     
                                    }
                                }

                                // A matching console process counts as running even though the
                                // service reports stopped, and its id and start time are used.
                                if (productProcess != null)
                                {
                                    serviceStarted = true;
                                    starttime = productProcess.StartTime;
                                    pid = productProcess.Id;
                                }
                            }
                        }

                        // Assigned together after the lookup so that StartTime, Pid and
                        // ServiceRunning describe the same process.
                        this.StartTime = starttime;
                        this.Pid = pid;
                        this.ServiceRunning = serviceStarted;
                    }
                }

                // With no service record, every service field except StartTime goes back to its
                // default.
                if (!serviceFound)
                {
                    this.InstalledAsService = false;
                    this.ServiceName = null;
                    this.ServiceDisplayName = null;
                    this.ServiceStartType = dvProductStartType.Undefined;
                    this.ServiceUser = null;
                    this.Pid = 0;
                    this.ServiceRunning = false;
                }
            }
        }

        /// <summary>
        /// Maintains the log file .
        /// </summary>
        private void MaintainLogConfiguration()
        {
            // Default is true because we migrate the old old log file
            bool autoUpdate = true;
            // produce a very short version that ends everything
            var lastMaitDate = "0.0.0.0";

            var filePath = FullExePathName + ".log4net";
            try
            {

                if (InstalledProductType != dvProductType.Undefined && InstalledProductType != dvProductType.WebSite)
                {
                    if (File.Exists(filePath))
                    {
                        try
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            // With no resolver set, loading does not fetch external resources such
                            // as DTDs.
                            xmlDoc.XmlResolver = null;
                            // load the XML file
                            xmlDoc.Load(filePath);
                            // get the element with specific xpath query
                            XmlNode xnAutoUpdate = xmlDoc.DocumentElement.SelectSingleNode("cyravik/autoUpdate/@value");
                            if (xnAutoUpdate != null)
                            {
                                autoUpdate = Convert.ToBoolean(xnAutoUpdate.Value);
                                if (autoUpdate)
                                {
                                    lastMaitDate = xmlDoc.DocumentElement.SelectSingleNode("cyravik/version/@value").Value;
                                }
                            }
                            else
                            {
                                _log.WarnFormat("Found old log configuration for product {0} which will now be replaced by a maintainable log configuration.", FolderName);
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.WarnFormat("Could not read maintenance information for log configuration for product {0}.Details:{1}", FolderName, ex);
                        }

                        if (autoUpdate && new cyravik.Contract.Common.ProductVersion(lastMaitDate) < new cyravik.Contract.Common.ProductVersion(Assembly.GetExecutingAssembly().GetName().Version.ToString()))
                        {
                            // The output path is the log base folder, then the product folder,
                            // then the executable file name, e.g. "L:\logs" with "Prod" and
                            // "App.exe" gives "L:\logs\Prod\App.exe".
                            var logDir = Program.CurrentSettings.CurrentBaseSettings.LogBaseDirectory;

                            var outputPath = Path.Combine(logDir,  this.FolderName, Path.GetFileName(this.FullExePathName));
                            
                            var productLogDir = Path.Combine(logDir,  this.FolderName);

                            // Create log directory
                            try
                            {
                                // A failure to create the directory is only logged, and writing
                                // the configuration is still attempted below.
                                if (!Directory.Exists(productLogDir))
                                {
                                    Directory.CreateDirectory(productLogDir);
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.ErrorFormat("Could not create log directory {0} for product {1}. Details:{2}", productLogDir, FolderName, ex);
                            }

                            try
                            {
                                // INFO is the default unless the configuration names a level.
                                var logLevel = "INFO";
                                if (CurrentConfiguration != null
                                    && !string.IsNullOrEmpty(CurrentConfiguration.LogLevel))
                                {
                                    logLevel = CurrentConfiguration.LogLevel;
                                }

                                Helpers.Log4NetConfigHelper.WriteLog4NetConfig(filePath,
                                    outputPath,
                                    InstalledProductType,
                                    logLevel);
                                _log.InfoFormat("Sucessfully maintained log configuration for product {0}", FolderName);
                            }
                            catch (Exception ex)
                            {
                                _log.ErrorFormat("Could not write log configuration file {0} for product {1}. Details:{2}", outputPath, FolderName, ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("´Genreal error while maintaining log configuration file for product {0}.Details:{1}", FolderName, ex);
            }
        }
        #endregion

        #region License & Client Stuff


        #region LicenseChecker

        /// <summary>
        /// Created only by the path constructor through RunLicenseChecker; it stays null for
        /// instances built with the parameterless constructor.
        /// </summary>
        LicenseChecker _licenseChecker;
        private Task _licenseCheckerTask;
        /// <summary>
        /// Takes the product as a parameter and runs on the pool thread started by the constructor,
        /// which waits for it to finish.
        /// </summary>
        private void RunLicenseChecker(InstalledProduct p)
        {
            _licenseChecker = new LicenseChecker(p);
        }
        #endregion

        /// <summary>
        /// Created by Update for Server products with a configuration; GetInfoClient hands it out
        /// and Dispose disconnects it.
        /// </summary>
        ProductServerClient _productServerClient;
        #endregion

        /// <summary>
        /// The server client is disconnected and cleared only while the product type is Server; a
        /// failed disconnect is just logged. The license checker is disposed when it exists, but
        /// the field is not cleared.
        /// </summary>
        public void Dispose()
        {
            if (this.InstalledProductType == dvProductType.Server)
            {
                if (_productServerClient != null)
                {
                    try
                    {
                        _productServerClient.Disconnect();
                    }
                    catch (Exception)
                    {
                        _log.Warn("Could not disconnect ProductServerClient. Maybe its disconnected already.");
                    }
                    _productServerClient = null;
                }
            }

            if (_licenseChecker != null)
            {
                _licenseChecker.Dispose();
            }
        }
    }
}
