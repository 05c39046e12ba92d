using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Services.Branding;
using cyravik.Services.Common;
using cyravik.Services.Licensing;
using Npgsql;
using ServiceStack;
using ServiceStack.Host.HttpListener;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// The server as it runs once its licence check has passed. cyravik.Server.exe stops at the
    /// product licence (no licence exists, none is made), so this sets what a passed check leaves
    /// (LicenseChecker's figures) and then does what ServiceHost.StartServer does after it: brand
    /// and licence restrictions, AutoMapper mappings, the real AppListenerHost on a loopback port.
    /// The first start finds no database and runs in maintenance mode; the database is then created
    /// over HTTP as the admin service does it (maintenance login, UpdateDatabase, first registered
    /// system), and the server is started again out of maintenance mode with its plug-ins.
    /// </summary>
    public class ServerHost : IDisposable
    {
        public const string MaintenancePassword = "Maint3nance!";
        /// <summary>The administrator's first password: the script's default, as the first commit ships it.</summary>
        public const string DefaultAdminPassword = "<DEFAULT_ADMIN_PASSWORD>";
        public const string AdminPassword = "Adm1n!Passw0rd#";

        private readonly string _databaseName;
        private AppListenerHost _appHost;

        public ServerHost() : this(true)
        {
        }

        /// <summary>Without <paramref name="createDatabase"/> the host stays as its first start leaves it: in maintenance mode, without a database.</summary>
        internal ServerHost(bool createDatabase)
        {
            BaseFolder = Path.Combine(Path.GetTempPath(), "cyravik-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BaseFolder);
            _databaseName = "cyravik_server_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            int port = FreePort();

            StaticObjects.CurrentSettings = new ServerSettings
            {
                CurrentBaseSettings = new dtoProductConfiguration
                {
                    HttpPort = port,
                    HttpsAliasName = "cyravik",
                    ConnectionName = "cyravik",
                    ConnectionString = "Host=127.0.0.1;Port=5432;Database=" + _databaseName + ";Username=cyravik;Password=cyravik",
                    ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL,
                    MaintenancePassword = MaintenancePassword,
                    StartInMaintenanceMode = true,
                    LogBaseDirectory = Path.Combine(BaseFolder, "logs"),
                    TempDirectory = Path.Combine(BaseFolder, "temp"),
                    SuppressHttpsBackgroundTask = true,
                    SuppressPerformanceBackgroundTask = true,
                    // What ConfigReader leaves when no evaluator is chosen and the deprecated Spring flag is off.
                    SelectedExpressionEvaluator = dvConditionEvaluator.DynamicExpressoEvaluator,
                    RunningInAzure = false
                }
            };
            // Background tasks the jobs here do not need, kept off through the settings the server offers.
            StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressWorkflowPollerBackgroundTask = true;
            StaticObjects.CurrentSettings.CurrentBaseSettings.SuppressDigitalSignatureBackgroundTask = true;
            BaseUrl = string.Format("http://localhost:{0}/cyravik/services", port);

            // What LicenseReader.ReadLicenses leaves when it has found a valid, activated licence
            // file (none exists here, none is made); LicenseChecker then derives its figures from it.
            var licence = new cyravik.Licensing.License
            {
                LicenseHolderName = "Test",
                LicensePositions = new List<cyravik.Licensing.LicensePosition>
                {
                    new cyravik.Licensing.LicensePosition { ProductCode = "DVSERVER", ProductEdition = "STANDARD", Quantity = 1 },
                    new cyravik.Licensing.LicensePosition { ProductCode = "DVCLIENT", Quantity = 5 },
                    new cyravik.Licensing.LicensePosition { ProductCode = "DVWORKFLOWSERVER", ProductEdition = "STANDARD", Quantity = 1 },
                    new cyravik.Licensing.LicensePosition { ProductCode = "DVWORKFLOWCLIENT", Quantity = 5 },
                    new cyravik.Licensing.LicensePosition { ProductCode = "DVLOOKUPPROVIDER", Quantity = 1 }
                }
            };
            typeof(LicenseReader).GetProperty(nameof(LicenseReader.AvailableProductLicenses)).SetValue(null, new List<LicenseReader.LicenseReaderElement>
            {
                new LicenseReader.LicenseReaderElement { ProductLicense = licence, LicenseFile = "test.pdf", IsValid = true, IsActivated = true }
            });
            LicenseChecker.CheckLicenses();

            StaticObjects.Restrictions = new Dictionary<string, dvRestriction>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var restriction in ServerBrandManager.AppProfile.GetRestrictions())
                StaticObjects.Restrictions[restriction.Key] = restriction.Value;
            foreach (var restriction in LicenseChecker.Restrictions)
                if (!StaticObjects.Restrictions.ContainsKey(restriction.Key))
                    StaticObjects.Restrictions.Add(restriction.Key, restriction.Value);
            MappingHelper.CreateMappings();

            Start();
            if (!createDatabase)
                return;
            CreateDatabase();

            // As after the admin's restart: out of maintenance mode, with the plug-ins.
            Stop();
            StaticObjects.GlobalDatabaseManager.CheckDatabase(true);
            StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode = false;
            Start();
            WriteFibudocSettings();
            _serviceHost = new cyravik.Server.ServiceHost();
            _serviceHost.LoadPlugins();
            ServerBrandManager.AppProfile.Initialisation();

            // The server events of the restarted host (the manager keeps the first host's once resolved).
            typeof(cyravik.Services.ServerEvents.ServerEventsManager).GetField("_serverEvents", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The background tasks as ServiceHost.StartServer's caller registers them in the app host's
            // container and runs them through BackgroundTaskComposite.
            typeof(cyravik.Server.ServiceHost).GetField("_appHost", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_serviceHost, _appHost);
            _serviceHost.StartBackgroundServices();
        }

        private cyravik.Server.ServiceHost _serviceHost;

        /// <summary>Transfer folder of system 1 in the fibu-doc service extension's settings.</summary>
        public string FibudocTransferPath => Path.Combine(BaseFolder, "fibudoc");

        private static string FibudocSettingsFile => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServerHost).Assembly.Location), "..", "dratelor.AutoProfiler", "Dispatchers", "dratelor.fibudoc.settings.xml"));

        /// <summary>
        /// The fibu-doc settings file the 003 service extension reads at its start from the
        /// AutoProfiler's Dispatchers folder two levels above plugins/ (written by 001's admin tool).
        /// </summary>
        private void WriteFibudocSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FibudocSettingsFile));
            File.WriteAllText(FibudocSettingsFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?><FibudocSettings><ServerUrl>" + BaseUrl + "</ServerUrl><SystemSettings><FibudocSystemSettings><DratelorSystemId>1</DratelorSystemId><SystemName>Test</SystemName><TransferPath>" + FibudocTransferPath + "</TransferPath></FibudocSystemSettings></SystemSettings></FibudocSettings>");
        }

        public string BaseFolder { get; }
        public string BaseUrl { get; }
        public string DatabaseName => _databaseName;
        public UpdateDatabaseResponse DatabaseCreation { get; private set; }

        public JsonServiceClient Client()
        {
            return new JsonServiceClient(BaseUrl);
        }

        /// <summary>
        /// Logs the administrator of system 1 in through the standard module; the first call changes
        /// the expired default password.
        /// </summary>
        public UserLoginResponse LoginAdministrator()
        {
            using (var client = Client())
            {
                if (!_passwordChanged)
                {
                    client.Send<ChangePasswordResponse>(new ChangePassword { SystemReferenceId = 1, UserName = "Administrator", OldUserPassword = DefaultAdminPassword, NewUserPassword = AdminPassword, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB" });
                    _passwordChanged = true;
                }
                return client.Send<UserLoginResponse>(new UserLogin { SystemReferenceId = 1, UserName = "Administrator", UserPassword = AdminPassword, AuthenticationModuleConfigurationId = 1, UiCulture = "en-GB", LogoutExistingSession = true });
            }
        }

        private bool _passwordChanged;

        private void Start()
        {
            StaticObjects.BaseUrl = BaseUrl + "/";
            StaticObjects.LocalhostBaseUrl = BaseUrl + "/";
            _appHost = new AppListenerHost();
            _appHost.Init();
            _appHost.Start(new List<string> { BaseUrl + "/" });
        }

        private void Stop()
        {
            _appHost.Stop();
            _appHost.Dispose();
        }

        private void CreateDatabase()
        {
            using (var client = Client())
            {
                var login = client.Send<MaintenanceLoginResponse>(new MaintenanceLogin { Username = "Administrator", Password = MaintenancePassword, Language = "en" });
                Guid session = login.MaintenanceSession.SessionGuid;
                DatabaseCreation = client.Send<UpdateDatabaseResponse>(new UpdateDatabase { SessionGuid = session, Language = "en" });
                WaitFor(() =>
                {
                    var info = client.Send<GetDatabaseInformationResponse>(new GetDatabaseInformation { SessionGuid = session });
                    return info.DatabaseManagerState == DatabaseManagerOperationState.Ready && info.DatabaseInformation.Iscyravikdatabase;
                });
                client.Send<SetFirstRegisteredSystemResponse>(new SetFirstRegisteredSystem { SessionGuid = session, Systemname = "Test", FileStoreAddress = Path.Combine(BaseFolder, "files"), ImportStoreAddress = Path.Combine(BaseFolder, "import") });
                // The search index of this test database in its own folder, as the admin sets it in maintenance mode.
                client.Send<SetIndexDirectoryResponse>(new SetIndexDirectory { SessionGuid = session, IndexDirectory = Path.Combine(BaseFolder, "index") });
            }
            WaitFor(() => Scalar("select filestoreaddress from dwadmin.registeredsystems where systemreferenceid = 1") != null);
            WaitFor(() => Scalar("select value from dwadmin.configuration where upper(key) = 'INDEXREPOSITORY'") != null);
        }

        /// <summary>Reads one value straight from the test database; the values are its parameters @p0, @p1, ….</summary>
        public object Scalar(string sql, params object[] values)
        {
            using (var conn = new NpgsqlConnection(StaticObjects.CurrentSettings.CurrentBaseSettings.ConnectionString))
            {
                conn.Open();
                var command = new NpgsqlCommand(sql, conn);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                var value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        internal static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
                Thread.Sleep(100);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _serviceHost?.StopBackgroundServices();
            _serviceHost?.UnloadPlugins();
            try { File.Delete(FibudocSettingsFile); } catch (IOException) { }
            Stop();
            NpgsqlConnection.ClearAllPools();
            try
            {
                using (var admin = new NpgsqlConnection(ConfigurationManager.AppSettings["PostgresAdminConnection"]))
                {
                    admin.Open();
                    new NpgsqlCommand("DROP DATABASE IF EXISTS " + _databaseName, admin).ExecuteNonQuery();
                }
            }
            catch (NpgsqlException) { }
            try { Directory.Delete(BaseFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerHost>
    {
    }
}
