/*
 * Holds one installed product's settings in memory, with every backing field guarded by a
 * per-instance lock and a sticky IsChanged flag that each property setter raises when the new
 * value differs from the current one. ReadProductConfiguration loads the file an InstalledProduct
 * names, maps the resulting dtoProductConfiguration onto this type through the shared AutoMapper
 * instance, and then clears IsChanged. WriteProductConfiguration maps the other way, checks the
 * settings against rules chosen by the product type, and passes the DTO to
 * ProductConfigurationHelper to be written. Clone runs both mappings as a round trip. Equals, the
 * == operator and GetHashCode cover the same set of fields, so a field added to one of them
 * belongs in all three.
 */
using cyravik.Admin;
using cyravik.Admin.Common;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;
using log4net;
using System;
using System.Xml.Serialization;
using System.IO;
using cyravik.Admin.Exceptions;

namespace cyravik.Admin.Data
{
    public class ProductConfiguration
    {
        private static ILog _log = LogManager.GetLogger(typeof(ProductConfiguration));

        /// <summary>
        /// Guards every underscore field of this instance. Each getter and setter holds it for one
        /// read or one write, while Equals and GetHashCode hold it across the whole comparison or
        /// hash so they see this instance's fields as one snapshot.
        /// </summary>
        private object thisLock = new Object();
        /// <summary>
        /// Taken by Equals before the instance lock, so two instances never wait on each other.
        /// </summary>
        private static readonly object equalsLock = new Object();
        /// <summary>
        /// Backing field for IsChanged. Setters only ever OR a true into it, so it returns to false
        /// only when false is assigned to IsChanged directly, as ReadProductConfiguration does
        /// after mapping.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Nullable, so null is a state of its own: a move between null and any DateTime, in either
        /// direction, counts as a change in the NeedsRestart setter.
        /// </summary>
        private DateTime? _needsRestart;
        private int _httpPort;
        private int _httpInfoPort;
        private int _httpsPort;
        private string _httpsAliasName;
        private Guid _databaseConnectionReference;
        private string _connectionString;
        private string _connectionName;
        private dvDatabaseEngine _connectionDatabaseEngine;
        private string _autoProfilerServerlUrl;
        private int _autoProfilerInterval;
        private string _color1;
        private string _color2;
        private bool _suppressSecurityBackgroundTask;
        private bool _suppressObjectBackgroundTask;
        private bool _suppressHttpsBackgroundTask;
        private bool _suppressIndexerBackgroundTask;
        private bool _suppressWorkflowPollerBackgroundTask;
        private bool _suppressPerformanceBackgroundTask;
        private bool _suppressDailyOptimizeBackgroundTask;
        private bool _suppressDigitalSignatureBackgroundTask;
        private bool _suppressPreviewFileStorage;
        private bool _suppressServerEventsBackgroundTask;
        private bool _startInMaintenenanceMode;
        private string _maintenancePassword;
        private string _logBaseDirectory;
        private string _tempDirectory;
        private string _databaseDirectory;
        private int _databasePort;
        private string _crtFile;
        private string _keyFile;
        private string _logLevel;
        /// <summary>
        /// Nullable, giving three states (null, true, false). Equals, == and GetHashCode treat null
        /// as a value in its own right, and two nulls compare equal.
        /// </summary>
        private bool? _runningInAzure;
        private bool _skipPageRotation;
        private string _serviceDisplayName;
        /// <summary>
        /// This is the only field with a non-default starting value; the others begin at 0, false,
        /// null, Guid.Empty or the zero value of their enum. A mapping that writes false into
        /// SupportDeprecatedTLS therefore raises IsChanged on a fresh instance.
        /// </summary>
        private bool _supportDeprecatedTLS = true;
        private bool _useDeprecatedSpringExpressionEngine;
        private string _forceDatabaseVersion;
        private bool _useBufferedRequestStreams;
        private string _corsOrigins;
        private bool _ignoreClientConnectionIssues;
        private dvConditionEvaluator _selectedExpressionEvaluator;

        /// <summary>
        /// The dirty flag for unsaved edits. Unlike the other setters, this one stores the value as
        /// given without comparing, so assigning false is how a caller marks the instance as
        /// matching its stored form.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                lock (thisLock)
                {
                    return _isChanged;
                }
            }
            set
            {
                lock (thisLock)
                {
                    _isChanged = value;
                }
            }
        }
        public DateTime? NeedsRestart
        {
            get
            {
                lock (thisLock)
                {
                    return _needsRestart;
                }
            }
            set
            {
                // Reads the current value through the getter, which takes and releases the lock,
                // then takes the lock again to store the new value. The |= keeps IsChanged true
                // once any setter has raised it. Every setter below follows this same
                // compare-then-store pattern.
                IsChanged |= NeedsRestart != value;
                lock (thisLock)
                {
                    _needsRestart = value;
                }
            }
        }
        /// <summary>
        /// WriteProductConfiguration requires a value above 0 for IndexingService, Server and Admin
        /// products, and exactly 0 for BackgroundTaskHost, CyraVikServices, AutoProfiler and
        /// Database products.
        /// </summary>
        public Int32 HttpPort
        {
            get
            {
                lock (thisLock)
                {
                    return _httpPort;
                }
            }
            set
            {
                // For example, with HttpPort at 80, setting 80 leaves IsChanged as it was and
                // setting 8080 makes it true. Setting 80 again afterwards keeps it true, since
                // nothing here compares against the last saved value.
                IsChanged |= this.HttpPort != value;
                lock (thisLock)
                {
                    _httpPort = value;
                }
            }
        }
        /// <summary>
        /// Not read by any of WriteProductConfiguration's checks, so any value passes for every
        /// product type.
        /// </summary>
        public Int32 HttpInfoPort
        {
            get
            {
                lock (thisLock)
                {
                    return _httpInfoPort;
                }
            }
            set
            {
                IsChanged |= this.HttpInfoPort != value;
                lock (thisLock)
                {
                    _httpInfoPort = value;
                }
            }
        }
        /// <summary>
        /// WriteProductConfiguration requires a value above 0 for IndexingService and Admin
        /// products, and exactly 0 for Server, BackgroundTaskHost, CyraVikServices, AutoProfiler
        /// and Database products.
        /// </summary>
        public Int32 HttpsPort
        {
            get
            {
                lock (thisLock)
                {
                    return _httpsPort;
                }
            }
            set
            {
                IsChanged |= this.HttpsPort != value;
                lock (thisLock)
                {
                    _httpsPort = value;
                }
            }
        }
        public string HttpsAliasName
        {
            get
            {
                lock (thisLock)
                {
                    return _httpsAliasName;
                }
            }
            set
            {
                // String != compares content ordinally, not references. Null and the empty string
                // are different values here, so replacing null with an empty string raises
                // IsChanged even though string.IsNullOrEmpty treats them alike.
                IsChanged |= HttpsAliasName != value;
                lock (thisLock)
                {
                    _httpsAliasName = value;
                }
            }
        }
        /// <summary>
        /// WriteProductConfiguration uses Guid.Empty as the absence of a connection. Server,
        /// BackgroundTaskHost and CyraVikServices products need a non-empty value, while
        /// IndexingService, Admin, AutoProfiler and Database products need Guid.Empty.
        /// </summary>
        public Guid DatabaseConnectionReference
        {
            get
            {
                lock (thisLock)
                {
                    return _databaseConnectionReference;
                }
            }
            set
            {
                IsChanged |= DatabaseConnectionReference != value;
                lock (thisLock)
                {
                    _databaseConnectionReference = value;
                }
            }
        }
        /// <summary>
        /// This value is compared and hashed with the other settings, but WriteProductConfiguration
        /// does not check it for any product type.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                lock (thisLock)
                {
                    return _connectionString;
                }
            }
            set
            {
                IsChanged |= ConnectionString != value;
                lock (thisLock)
                {
                    _connectionString = value;
                }
            }

        }
        /// <summary>
        /// Raises IsChanged like the others, but Equals, == and GetHashCode do not read it, so two
        /// instances that differ only in ConnectionName compare equal.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                lock (thisLock)
                {
                    return _connectionName;
                }
            }
            set
            {
                IsChanged |= ConnectionName != value;
                lock (thisLock)
                {
                    _connectionName = value;
                }
            }

        }
        /// <summary>
        /// Compared by enum value, both in the change check and in Equals.
        /// </summary>
        public dvDatabaseEngine ConnectionDatabaseEngine
        {
            get
            {
                lock (thisLock)
                {
                    return _connectionDatabaseEngine;
                }
            }
            set
            {
                IsChanged |= ConnectionDatabaseEngine != value;
                lock (thisLock)
                {
                    _connectionDatabaseEngine = value;
                }
            }
        }
        /// <summary>
        /// Backed by _autoProfilerServerlUrl. WriteProductConfiguration requires a non-empty value
        /// for AutoProfiler products and a null or empty one for every other product type it
        /// accepts.
        /// </summary>
        public string AutoProfilerServerUrl
        {
            get
            {
                lock (thisLock)
                {
                    return _autoProfilerServerlUrl;
                }
            }

            set
            {
                IsChanged |= AutoProfilerServerUrl != value;
                lock (thisLock)
                {
                    _autoProfilerServerlUrl = value;
                }
            }


        }
        /// <summary>
        /// AutoProfiler products need a value above 0 and IndexingService products exactly 0.
        /// Server, Admin, BackgroundTaskHost, CyraVikServices and Database products reject only
        /// positive values, so for them 0 or a negative value passes.
        /// </summary>
        public int AutoProfilerInterval
        {
            get
            {
                lock (thisLock)
                {
                    return _autoProfilerInterval;
                }
            }
            set
            {
                IsChanged |= this.AutoProfilerInterval != value;
                lock (thisLock)
                {
                    _autoProfilerInterval = value;
                }
            }

        }
        /// <summary>
        /// Stored as free text; no format check is made here or in WriteProductConfiguration.
        /// </summary>
        public string Color1
        {
            get
            {
                lock (thisLock)
                {
                    return _color1;
                }
            }
            set
            {
                IsChanged |= Color1 != value;
                lock (thisLock)
                {
                    _color1 = value;
                }
            }

        }

        public string Color2
        {
            get
            {
                lock (thisLock)
                {
                    return _color2;
                }
            }

            set
            {
                IsChanged |= Color2 != value;
                lock (thisLock)
                {
                    _color2 = value;
                }
            }


        }

        /// <summary>
        /// This flag and the other Suppress flags below are not checked by
        /// WriteProductConfiguration, so any combination is accepted for every product type.
        /// </summary>
        public bool SuppressHttpsBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressHttpsBackgroundTask;
                }
            }

            set
            {
                IsChanged |= SuppressHttpsBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressHttpsBackgroundTask = value;
                }
            }


        }
        public bool SuppressObjectBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressObjectBackgroundTask;
                }

            }
            set
            {
                IsChanged |= SuppressObjectBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressObjectBackgroundTask = value;
                }
            }
        }
        public bool SuppressSecurityBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressSecurityBackgroundTask;
                }
            }
            set
            {
                IsChanged |= SuppressSecurityBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressSecurityBackgroundTask = value;
                }
            }
        }

        public bool SuppressIndexerBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressIndexerBackgroundTask;
                }

            }
            set
            {
                IsChanged |= SuppressIndexerBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressIndexerBackgroundTask = value;
                }
            }
        }



        public bool SuppressWorkflowPollerBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressWorkflowPollerBackgroundTask;
                }
            }
            set
            {
                IsChanged |= SuppressWorkflowPollerBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressWorkflowPollerBackgroundTask = value;
                }
            }
        }

        public bool SuppressPerformanceBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressPerformanceBackgroundTask;
                }

            }
            set
            {
                IsChanged |= SuppressPerformanceBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressPerformanceBackgroundTask = value;
                }
            }
        }

        public bool SuppressDailyOptimizeBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressDailyOptimizeBackgroundTask;
                }

            }
            set
            {
                IsChanged |= SuppressDailyOptimizeBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressDailyOptimizeBackgroundTask = value;
                }
            }
        }

        public bool SuppressDigitalSignatureBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressDigitalSignatureBackgroundTask;
                }

            }
            set
            {
                IsChanged |= SuppressDigitalSignatureBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressDigitalSignatureBackgroundTask = value;
                }
            }
        }
        public bool SuppressPreviewFileStorage
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressPreviewFileStorage;
                }

            }
            set
            {
                IsChanged |= SuppressPreviewFileStorage != value;
                lock (thisLock)
                {
                    _suppressPreviewFileStorage = value;
                }
            }
        }

        /// <summary>
        /// Like ConnectionName, this flag is not read by Equals, == or GetHashCode.
        /// </summary>
        public bool SuppressServerEventsBackgroundTask
        {
            get
            {
                lock (thisLock)
                {
                    return _suppressServerEventsBackgroundTask;
                }

            }
            set
            {
                IsChanged |= SuppressServerEventsBackgroundTask != value;
                lock (thisLock)
                {
                    _suppressServerEventsBackgroundTask = value;
                }
            }
        }


        /// <summary>
        /// Backed by _startInMaintenenanceMode; WriteProductConfiguration does not check it.
        /// </summary>
        public bool StartInMaintenanceMode
        {
            get
            {
                lock (thisLock)
                {
                    return _startInMaintenenanceMode;
                }

            }
            set
            {
                IsChanged |= StartInMaintenanceMode != value;
                lock (thisLock)
                {
                    _startInMaintenenanceMode = value;
                }
            }
        }
        /// <summary>
        /// Of the product types WriteProductConfiguration accepts, only Server leaves this
        /// unchecked; the others require it to be null or empty. Even when set, it is written only
        /// when writePassword stays true, which holds for every type except IndexingService.
        /// </summary>
        public string MaintenancePassword
        {
            get
            {
                lock (thisLock)
                {
                    return _maintenancePassword;
                }

            }
            set
            {
                IsChanged |= MaintenancePassword != value;
                lock (thisLock)
                {
                    _maintenancePassword = value;
                }
            }
        }


        /// <summary>
        /// Required non-empty for Database products and required null or empty for IndexingService
        /// products; other product types accept any value.
        /// </summary>
        public string DatabaseDirectory
        {
            get
            {
                lock (thisLock)
                {
                    return _databaseDirectory;
                }

            }
            set
            {
                IsChanged |= DatabaseDirectory != value;
                lock (thisLock)
                {
                    _databaseDirectory = value;
                }
            }
        }
        /// <summary>
        /// Database products need a value above 0 and IndexingService products exactly 0; other
        /// product types accept any value.
        /// </summary>
        public Int32 DatabasePort
        {
            get
            {
                lock (thisLock)
                {
                    return _databasePort;
                }

            }
            set
            {
                IsChanged |= this.DatabasePort != value;
                lock (thisLock)
                {
                    _databasePort = value;
                }
            }
        }
        /// <summary>
        /// This path and the other path strings below are stored as given; nothing here checks that
        /// the directories or files exist.
        /// </summary>
        public string LogBaseDirectory
        {
            get
            {
                lock (thisLock)
                {
                    return _logBaseDirectory;
                }

            }
            set
            {
                IsChanged |= LogBaseDirectory != value;
                lock (thisLock)
                {
                    _logBaseDirectory = value;
                }
            }
        }

        public string TempDirectory
        {
            get
            {
                lock (thisLock)
                {
                    return _tempDirectory;
                }

            }
            set
            {
                IsChanged |= TempDirectory != value;
                lock (thisLock)
                {
                    _tempDirectory = value;
                }
            }
        }

        public string CrtFile
        {
            get
            {
                lock (thisLock)
                {
                    return _crtFile;
                }
            }
            set
            {
                IsChanged |= CrtFile != value;
                lock (thisLock)
                {
                    _crtFile = value;
                }
            }
        }

        public string KeyFile
        {
            get
            {
                lock (thisLock)
                {
                    return _keyFile;
                }

            }
            set
            {
                IsChanged |= KeyFile != value;
                lock (thisLock)
                {
                    _keyFile = value;
                }
            }
        }

        /// <summary>
        /// Free text; nothing here checks it against a list of level names.
        /// </summary>
        public string LogLevel
        {
            get
            {
                lock (thisLock)
                {
                    return _logLevel;
                }

            }
            set
            {
                IsChanged |= LogLevel != value;
                lock (thisLock)
                {
                    _logLevel = value;
                }
            }
        }
        /// <summary>
        /// The != here is the lifted nullable comparison. Going from null to false is a change and
        /// raises IsChanged, while null to null is not.
        /// </summary>
        public bool? RunningInAzure
        {
            get
            {
                lock (thisLock)
                {
                    return _runningInAzure;
                }

            }
            set
            {
                IsChanged |= RunningInAzure != value;
                lock (thisLock)
                {
                    _runningInAzure = value;
                }
            }
        }
        public bool SkipPageRotation
        {
            get
            {
                lock (thisLock)
                {
                    return _skipPageRotation;
                }

            }
            set
            {
                IsChanged |= SkipPageRotation != value;
                lock (thisLock)
                {
                    _skipPageRotation = value;
                }
            }
        }
        /// <summary>
        /// Setting true on a fresh instance leaves IsChanged false, since true is already the
        /// starting value.
        /// </summary>
        public bool SupportDeprecatedTLS
        {
            get
            {
                lock (thisLock)
                {
                    return _supportDeprecatedTLS;
                }

            }
            set
            {
                IsChanged |= SupportDeprecatedTLS != value;
                lock (thisLock)
                {
                    _supportDeprecatedTLS = value;
                }
            }
        }
        public bool UseDeprecatedSpringExpressionEngine
        {
            get
            {
                lock (thisLock)
                {
                    return _useDeprecatedSpringExpressionEngine;
                }
            }
            set
            {
                IsChanged |= UseDeprecatedSpringExpressionEngine != value;
                lock (thisLock)
                {
                    _useDeprecatedSpringExpressionEngine = value;
                }
            }
        }
        public string ForceDatabaseVersion
        {
            get
            {
                lock (thisLock)
                {
                    return _forceDatabaseVersion;
                }
            }
            set
            {
                IsChanged |= ForceDatabaseVersion != value;
                lock (thisLock)
                {
                    _forceDatabaseVersion = value;
                }
            }
        }

        public bool UseBufferedRequestStreams
        {
            get
            {
                lock (thisLock)
                {
                    return _useBufferedRequestStreams;
                }
            }
            set
            {
                IsChanged |= this.UseBufferedRequestStreams != value;
                lock (thisLock)
                {
                    _useBufferedRequestStreams = value;
                }
            }
        }
        /// <summary>
        /// Kept as one string; nothing here splits or checks the origins it lists.
        /// </summary>
        public string CorsOrigins
        {
            get
            {
                lock (thisLock)
                {
                    return _corsOrigins;
                }

            }
            set
            {
                IsChanged |= CorsOrigins != value;
                lock (thisLock)
                {
                    _corsOrigins = value;
                }
            }
        }
        public bool IgnoreClientConnectionIssues
        {
            get
            {
                lock (thisLock)
                {
                    return _ignoreClientConnectionIssues;
                }
            }
            set
            {
                IsChanged |= IgnoreClientConnectionIssues != value;
                lock (thisLock)
                {
                    _ignoreClientConnectionIssues = value;
                }
            }
        }
        /// <summary>
        /// Compared by enum value. A fresh instance holds the enum's zero value until a mapping or
        /// a caller sets it.
        /// </summary>
        public dvConditionEvaluator SelectedExpressionEvaluator
        {
            get
            {
                lock (thisLock)
                {
                    return _selectedExpressionEvaluator;
                }
            }
            set
            {
                IsChanged |= SelectedExpressionEvaluator != value;
                lock (thisLock)
                {
                    _selectedExpressionEvaluator = value;
                }
            }
        }

        /// <summary>
        /// Copies the instance by mapping it to a dtoProductConfiguration and back, so the copy
        /// holds whatever the two AutoMapper mappings carry over and has its own lock. Unlike
        /// ReadProductConfiguration, no reset of IsChanged follows the second mapping, so the
        /// copy's flag is whatever the setters leave it at.
        /// </summary>
        internal ProductConfiguration Clone()
        {
            if (this != null)
            {
                var dto = MappingHelper.AutoMapperInstance.Map<ProductConfiguration,dtoProductConfiguration>(this);

                return MappingHelper.AutoMapperInstance.Map<dtoProductConfiguration, ProductConfiguration>(dto);
            }
            return null;
        }
        /// <summary>
        /// Returns the configuration stored in the product's file, or null when that file does not
        /// exist.
        /// </summary>
        internal static ProductConfiguration ReadProductConfiguration(InstalledProduct prod)
        {
            string fileName = null;
            dtoProductConfiguration dto = new dtoProductConfiguration();
            // The null check on prod comes before any file access, so a null product never reaches
            // File.Exists.
            if (prod != null)
            {
                fileName = prod.ConfigurationFilename;
                // File.Exists returns false for a null or empty ConfigurationFilename, so such a
                // product also gets null back.
                if (File.Exists(fileName))
                {
                    // The helper does the file parsing, and its result replaces the empty DTO
                    // created above.
                    dto = ProductConfigurationHelper.ReadProductConfiguration(fileName);
                    var pfConfig = MappingHelper.AutoMapperInstance.Map<dtoProductConfiguration,ProductConfiguration>(dto);
                    pfConfig.IsChanged = false; // the MappingHelper will return the values set in the Data.ProductConfiguration to true
                    return pfConfig;
                }
                else
                {
                    // A missing file is not an error here; the caller gets null rather than an
                    // empty configuration.
                    return null;
                }
            }
            else
            {
                // A null product throws instead of returning null, so this method reports a
                // missing product and a missing file in two different ways.
                throw new ConfigurationNotFoundException();
            }
        }

        /// <summary>
        /// Removes the product's configuration file if it exists. A missing file is a silent no-op,
        /// while a null prod throws ConfigurationNotFoundException, the same exception
        /// ReadProductConfiguration uses.
        /// </summary>
        internal static void DeleteProductConfiguration(InstalledProduct prod)
        {
            string fileName = null;
            dtoProductConfiguration dto = new dtoProductConfiguration();
            if (prod != null)
            {
                fileName = prod.ConfigurationFilename;
                // File.Exists returns false for a null or empty filename, so such a product also
                // takes the no-op path.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            else
            {
                throw new ConfigurationNotFoundException();
            }
        }

        /// <summary>
        /// Validates productConfiguration against the rules of prod's product type and writes it to
        /// prod.ConfigurationFilename. Any broken rule or an unlisted product type throws
        /// InvalidConfigurationException before anything is written, and a null prod throws
        /// FolderNotFoundException.
        /// </summary>
        internal static void WriteProductConfiguration(InstalledProduct prod, ProductConfiguration productConfiguration)
        {

            string fileName = null;
            // The mapping runs before prod is checked for null, so it happens even on calls that
            // end in FolderNotFoundException, and it uses the values as they stand before any of
            // the checks below.
            dtoProductConfiguration dto = MappingHelper.AutoMapperInstance.Map<ProductConfiguration,dtoProductConfiguration>(productConfiguration);
            // Stays true for every product type except IndexingService, and is passed to
            // ProductConfigurationHelper along with the DTO.
            bool writePassword = true;

            if (prod != null)
            {
                fileName = prod.ConfigurationFilename;
                // Each case first checks the settings the product type needs, then rejects
                // settings that belong to other types. The first failed check throws, and only a
                // case that reaches break lets the write happen.
                switch (prod.InstalledProductType)
                {
                    case dvProductType.IndexingService:
                        writePassword = false;
                        // Example: an IndexingService with HttpPort 8080 and HttpsPort 0 fails
                        // here, while 8080 and 8443 pass on to the check below.
                        if (productConfiguration.HttpPort <= 0 ||
                            productConfiguration.HttpsPort <= 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        // Uses != 0 rather than > 0 for the interval and the database port, so
                        // negative values are rejected here as well.
                        if (!string.IsNullOrEmpty(productConfiguration.AutoProfilerServerUrl) ||
                            productConfiguration.AutoProfilerInterval != 0 ||
                            productConfiguration.DatabaseConnectionReference != Guid.Empty ||
                            !string.IsNullOrEmpty(productConfiguration.MaintenancePassword) ||
                            !string.IsNullOrEmpty(productConfiguration.DatabaseDirectory) ||
                            productConfiguration.DatabasePort != 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        break;
                    case dvProductType.Server:
                        // Example: a Server with HttpPort 8080 and a non-empty
                        // DatabaseConnectionReference passes this check. With HttpsPort 443 it
                        // then fails the next one, since Server products must leave HttpsPort at
                        // 0.
                        if (productConfiguration.HttpPort <= 0 ||
                            productConfiguration.DatabaseConnectionReference == Guid.Empty)
                        {
                            throw new InvalidConfigurationException();
                        }
                        if (!string.IsNullOrEmpty(productConfiguration.AutoProfilerServerUrl) ||
                            productConfiguration.AutoProfilerInterval > 0 ||
                            productConfiguration.HttpsPort != 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        break;
                    // Needs the HTTP and HTTPS ports ConfigureProduct gives it, and no profiler
                    // settings, database connection or maintenance password.
                    case dvProductType.Admin:
                        // Unlike IndexingService, DatabaseDirectory and DatabasePort are not
                        // checked here, and a negative AutoProfilerInterval passes the check
                        // below.
                        if (productConfiguration.HttpPort <= 0 ||
                            productConfiguration.HttpsPort <= 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        if (!string.IsNullOrEmpty(productConfiguration.AutoProfilerServerUrl) ||
                            productConfiguration.AutoProfilerInterval > 0 ||
                            productConfiguration.DatabaseConnectionReference != Guid.Empty ||
                            !string.IsNullOrEmpty(productConfiguration.MaintenancePassword))
                        {
                            throw new InvalidConfigurationException();
                        }
                        break;
                    // Needs a database connection and no listening ports, password or profiler
                    // settings; the document services are set up like a background task host.
                    case dvProductType.CyraVikServices:
                    case dvProductType.BackgroundTaskHost:
                        // DatabaseDirectory and DatabasePort are not checked for these types, so
                        // values in them pass and reach the write.
                        if (productConfiguration.DatabaseConnectionReference == Guid.Empty)
                        {
                            throw new InvalidConfigurationException();
                        }
                        if (productConfiguration.HttpPort != 0 ||
                            productConfiguration.HttpsPort != 0 ||
                            !string.IsNullOrEmpty(productConfiguration.MaintenancePassword) ||
                            !string.IsNullOrEmpty(productConfiguration.AutoProfilerServerUrl) ||
                            productConfiguration.AutoProfilerInterval > 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        break;
                    case dvProductType.AutoProfiler:
                        // Example: a set AutoProfilerServerUrl with AutoProfilerInterval 60
                        // passes. An interval of 0 or below, or an empty URL, throws.
                        if (string.IsNullOrEmpty(productConfiguration.AutoProfilerServerUrl) ||
                            productConfiguration.AutoProfilerInterval <= 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        if (productConfiguration.HttpPort != 0 ||
                            productConfiguration.HttpsPort != 0 ||
                            !string.IsNullOrEmpty(productConfiguration.MaintenancePassword) ||
                            productConfiguration.DatabaseConnectionReference != Guid.Empty)
                        {
                            throw new InvalidConfigurationException();
                        }
                        break;
                    case dvProductType.Database:
                        // Example: a set DatabaseDirectory with DatabasePort 5432 passes. A port
                        // of 0 throws here, and a non-empty DatabaseConnectionReference throws in
                        // the check below.
                        if (string.IsNullOrEmpty(productConfiguration.DatabaseDirectory) ||
                            productConfiguration.DatabasePort <= 0)
                        {
                            throw new InvalidConfigurationException();
                        }
                        if (productConfiguration.HttpPort != 0 ||
                            productConfiguration.HttpsPort != 0 ||
                            !string.IsNullOrEmpty(productConfiguration.MaintenancePassword) ||
                            !string.IsNullOrEmpty(productConfiguration.AutoProfilerServerUrl) ||
                            productConfiguration.AutoProfilerInterval > 0 ||
                            productConfiguration.DatabaseConnectionReference != Guid.Empty)
                        {
                            throw new InvalidConfigurationException();
                        }
                        break;
                    default:
                        // Any other dvProductType value cannot be written until a case for it
                        // exists in this switch.
                        throw new InvalidConfigurationException();
                }
                // Reached only after the type's checks pass. The DTO written is the one mapped at
                // the start of the method.
                ProductConfigurationHelper.WriteProductConfiguration(fileName, dto, writePassword);
            }
            else
            {
                // A null prod ends here, with a different exception from the one Read and Delete
                // use.
                throw new FolderNotFoundException();
            }
        }

        /// <summary>
        /// Value equality over the fields listed below. IsChanged and NeedsRestart are not
        /// compared, so an edited copy that is set back to its original values equals the original.
        /// </summary>
        public override bool Equals(object obj)
        {
            // This instance's lock is held for the whole comparison, while obj's values are read
            // through its properties, each of which takes obj's lock only for that one read.
            lock (equalsLock)
            lock (thisLock)
            {
                if (Object.ReferenceEquals(this, obj)) return true;
                if (Object.ReferenceEquals(obj, null)) return false;
                // Requires an exact runtime type match, so an instance of a derived class never
                // equals a base-class instance here, even though == has no such check.
                if (obj.GetType() != this.GetType()) return false;

                // The cast cannot fail, because the runtime type was just checked to be exactly
                // this type.
                ProductConfiguration p = (ProductConfiguration)obj;

                if (p != null)
                {
                    // Every field compared here is also compared by == and hashed by GetHashCode.
                    // Keeping the three lists the same keeps equal instances at equal hash codes.
                    if (this._autoProfilerInterval == p.AutoProfilerInterval
                        && this._autoProfilerServerlUrl == p.AutoProfilerServerUrl
                        && this._databaseConnectionReference == p.DatabaseConnectionReference
                        && this._connectionDatabaseEngine == p.ConnectionDatabaseEngine
                        && this._connectionString == p.ConnectionString
                        && this._httpsAliasName == p.HttpsAliasName
                        && this._httpPort == p.HttpPort
                        && this._httpsPort == p.HttpsPort
                        && this._color1 == p.Color1
                        && this._color2 == p.Color2
                        && this._suppressSecurityBackgroundTask == p.SuppressSecurityBackgroundTask
                        && this._suppressObjectBackgroundTask == p.SuppressObjectBackgroundTask
                        && this._suppressHttpsBackgroundTask == p.SuppressHttpsBackgroundTask
                        && this._suppressIndexerBackgroundTask == p.SuppressIndexerBackgroundTask
                        && this._suppressWorkflowPollerBackgroundTask == p.SuppressWorkflowPollerBackgroundTask
                        && this._suppressDigitalSignatureBackgroundTask == p.SuppressDigitalSignatureBackgroundTask
                        && this._suppressPreviewFileStorage == p.SuppressPreviewFileStorage
                        && this._maintenancePassword == p.MaintenancePassword
                        && this._startInMaintenenanceMode == p.StartInMaintenanceMode
                        && this._suppressDailyOptimizeBackgroundTask == p.SuppressDailyOptimizeBackgroundTask
                        && this._suppressPerformanceBackgroundTask == p.SuppressPerformanceBackgroundTask
                        && this._logBaseDirectory == p.LogBaseDirectory
                        && this._tempDirectory == p.TempDirectory
                        && this._databaseDirectory == p.DatabaseDirectory
                        && this._databasePort == p.DatabasePort
                        && this._crtFile == p.CrtFile
                        && this._keyFile == p.KeyFile
                        && this._logLevel == p.LogLevel
                        && this._runningInAzure == p._runningInAzure
                        && this._skipPageRotation == p._skipPageRotation
                        && this._supportDeprecatedTLS == p._supportDeprecatedTLS
                        && this._useDeprecatedSpringExpressionEngine == p.UseDeprecatedSpringExpressionEngine
                        && this._selectedExpressionEvaluator == p.SelectedExpressionEvaluator
                        && this._useBufferedRequestStreams == p._useBufferedRequestStreams
                        && this._corsOrigins == p._corsOrigins
                        && this._ignoreClientConnectionIssues == p.IgnoreClientConnectionIssues
                        && this._forceDatabaseVersion == p.ForceDatabaseVersion
                        )
                    {
                        return true;
                    }
                }
                // Reached when any single compared field differs.
                return false;
            }
        }

        /// <summary>
        /// Value equality matching Equals, but without the runtime type check. ReferenceEquals and
        /// the casts to object keep the null tests from calling this operator again, which would
        /// recurse without end. The fields of a are read directly without a's lock, while b's go
        /// through its getters.
        /// </summary>
        public static bool operator ==(ProductConfiguration a, ProductConfiguration b)
        {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }
            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // Return true if the fields match:
            return (a._autoProfilerInterval == b.AutoProfilerInterval
                        && a._autoProfilerServerlUrl == b.AutoProfilerServerUrl
                        && a._databaseConnectionReference == b.DatabaseConnectionReference
                        && a._connectionDatabaseEngine == b.ConnectionDatabaseEngine
                        && a._connectionString == b.ConnectionString
                        && a._httpsAliasName == b.HttpsAliasName
                        && a._httpPort == b.HttpPort
                        && a._httpsPort == b.HttpsPort
                        && a._color1 == b.Color1
                        && a._color2 == b.Color2
                        && a._suppressSecurityBackgroundTask == b.SuppressSecurityBackgroundTask
                        && a._suppressObjectBackgroundTask == b.SuppressObjectBackgroundTask
                        && a._suppressHttpsBackgroundTask == b.SuppressHttpsBackgroundTask
                        && a._suppressIndexerBackgroundTask == b.SuppressIndexerBackgroundTask
                        && a._suppressWorkflowPollerBackgroundTask == b.SuppressWorkflowPollerBackgroundTask
                        && a._suppressDigitalSignatureBackgroundTask == b.SuppressDigitalSignatureBackgroundTask
                        && a._suppressPreviewFileStorage == b.SuppressPreviewFileStorage
                        && a._maintenancePassword == b.MaintenancePassword
                        && a._startInMaintenenanceMode == b.StartInMaintenanceMode
                        && a._suppressDailyOptimizeBackgroundTask == b.SuppressDailyOptimizeBackgroundTask
                        && a._suppressPerformanceBackgroundTask == b.SuppressPerformanceBackgroundTask
                        && a._logBaseDirectory == b.LogBaseDirectory
                        && a._tempDirectory == b.TempDirectory
                        && a._databaseDirectory == b.DatabaseDirectory
                        && a._databasePort == b.DatabasePort
                        && a._crtFile == b.CrtFile
                        && a._keyFile == b.KeyFile
                        && a._logLevel == b.LogLevel
                        && a._runningInAzure == b._runningInAzure
                        && a._skipPageRotation == b._skipPageRotation
                        && a._useDeprecatedSpringExpressionEngine == b.UseDeprecatedSpringExpressionEngine
                        && a._selectedExpressionEvaluator == b.SelectedExpressionEvaluator
                        && a._supportDeprecatedTLS == b._supportDeprecatedTLS
                        && a._useBufferedRequestStreams == b._useBufferedRequestStreams
                        && a._corsOrigins == b._corsOrigins
                        && a._ignoreClientConnectionIssues == b._ignoreClientConnectionIssues
                        && a._forceDatabaseVersion == b.ForceDatabaseVersion
                        );

        }

        /// <summary>
        /// Defined as the negation of ==, so it shares that operator's null handling: two nulls are
        /// not unequal, while null against an instance is.
        /// </summary>
        public static bool operator !=(ProductConfiguration a, ProductConfiguration b)
        {
            return !(a == b);
        }
        /// <summary>
        /// Combines every field that Equals compares with XOR, under thisLock so the fields come
        /// from one snapshot. Null strings add 0 instead of calling GetHashCode on null, and a null
        /// RunningInAzure hashes to 0 through Nullable.
        /// </summary>
        public override int GetHashCode()
        {
            lock (thisLock)
            {
                // Multiplication binds tighter than ^, so the first term is 1539 times the
                // interval; an interval of 60 gives 92340, which is then XORed with the URL's hash
                // and the rest. Arithmetic is unchecked by default, so a large interval wraps
                // instead of throwing.
                int iresult =
                    57 * 27 * this._autoProfilerInterval ^ (_autoProfilerServerlUrl == null ? 0 : _autoProfilerServerlUrl.GetHashCode())
                    ^ this._databaseConnectionReference.GetHashCode()
                    ^ this._connectionDatabaseEngine.GetHashCode()
                    ^ (this._connectionString == null ? 0 : this._connectionString.GetHashCode())
                    ^ (this._httpsAliasName == null ? 0 : this._httpsAliasName.GetHashCode())
                    ^ this._httpPort.GetHashCode()
                    ^ this._httpsPort.GetHashCode()
                    ^ (this._color1 == null ? 0 : this._color1.GetHashCode())
                    ^ (this._color2 == null ? 0 : this._color2.GetHashCode())
                    ^ this._suppressSecurityBackgroundTask.GetHashCode()
                    ^ this._suppressObjectBackgroundTask.GetHashCode()
                    ^ this._suppressHttpsBackgroundTask.GetHashCode()
                    ^ this._suppressIndexerBackgroundTask.GetHashCode()
                    ^ this._suppressWorkflowPollerBackgroundTask.GetHashCode()
                    ^ this._suppressDigitalSignatureBackgroundTask.GetHashCode()
                    ^ this._suppressPreviewFileStorage.GetHashCode()
                    ^ (this._maintenancePassword == null ? 0 : this._maintenancePassword.GetHashCode())
                    ^ this._startInMaintenenanceMode.GetHashCode()
                    ^ this._suppressDailyOptimizeBackgroundTask.GetHashCode()
                    ^ this._suppressPerformanceBackgroundTask.GetHashCode()
                    ^ (this._logBaseDirectory == null ? 0 : this._logBaseDirectory.GetHashCode())
                    ^ (this._tempDirectory == null ? 0 : this._tempDirectory.GetHashCode())
                    ^ (this._databaseDirectory == null ? 0 : this._databaseDirectory.GetHashCode())
                    ^ this._databasePort.GetHashCode()
                    ^ (this._crtFile == null ? 0 : this._crtFile.GetHashCode())
                    ^ (this._keyFile == null ? 0 : this._keyFile.GetHashCode())
                    ^ (this._logLevel == null ? 0 : this._logLevel.GetHashCode())
                    ^ this._runningInAzure.GetHashCode()
                    ^ this._skipPageRotation.GetHashCode()
                    ^ this._useDeprecatedSpringExpressionEngine.GetHashCode()
                    ^ this._useBufferedRequestStreams.GetHashCode()
                    ^ (this._corsOrigins == null ? 0 : this._corsOrigins.GetHashCode())
                    ^ this._ignoreClientConnectionIssues.GetHashCode()
                    ^ this._supportDeprecatedTLS.GetHashCode()
                    ^ this._selectedExpressionEvaluator.GetHashCode()
                    ^ (this._forceDatabaseVersion == null ? 0 : this._forceDatabaseVersion.GetHashCode())
                    ;
                // The result follows the current field values, so it changes whenever a hashed
                // property is set. An instance used as a dictionary key or set member must not be
                // edited while it is stored there.
                return iresult;
            }
        }
    }
}
