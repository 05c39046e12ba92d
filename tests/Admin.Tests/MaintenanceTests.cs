using System;
using System.IO;
using System.Linq;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Data;
using cyravik.Admin.Logic.InstalledProducts;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.Maintenance;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// The server test host of Server.Tests (linked in) in an application domain of its own, as ServiceStack
    /// keeps one host per domain: left in maintenance mode after its first start, without a database.
    /// </summary>
    public class MaintenanceServer : IDisposable
    {
        public MaintenanceServer()
        {
            var domain = AppDomain.CreateDomain("server", null, AppDomain.CurrentDomain.SetupInformation);
            Host = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
        }

        public Remote Host { get; }

        public void Dispose()
        {
            // The domain is not unloaded: after an unload, Mono 6.8 crashes the test host in later Npgsql work.
            Host.Dispose();
        }

        public class Remote : MarshalByRefObject, IDisposable
        {
            private readonly Server.Tests.ServerHost _host = new Server.Tests.ServerHost(false);

            public int Port => new Uri(_host.BaseUrl).Port;
            public object Scalar(string sql) => _host.Scalar(sql);
            public override object InitializeLifetimeService() => null;
            public void Dispose() => _host.Dispose();
        }
    }

    /// <summary>
    /// The admin's jobs on the server beside it (cyravik.Server/, where ProductTests also puts one: a server
    /// found there before, on another port, is dropped first).
    /// </summary>
    [Collection("admin")]
    public class MaintenanceTests : IClassFixture<MaintenanceServer>, IDisposable
    {
        private readonly AdminHost _host;
        private readonly MaintenanceServer.Remote _server;
        private readonly string _exe;
        private readonly InstalledProduct _product;

        public MaintenanceTests(AdminHost host, MaintenanceServer server)
        {
            _host = host;
            _server = server.Host;
            File.Delete(Path.Combine(host.BaseFolder, "cyravik.Server", "cyravik.Server.exe"));
            ProductCheckerBackgroundTask.SyncProducts();
            _exe = host.PlaceProduct("cyravik.Server", "cyravik.Server.exe", "{\"HttpPort\":" + _server.Port + ",\"HttpsAliasName\":\"cyravik\",\"MaintenancePassword\":\"" + Server.Tests.ServerHost.MaintenancePassword
                + "\",\"StartInMaintenanceMode\":true,\"RunningInAzure\":false,\"DatabaseConnectionReference\":\"" + Guid.NewGuid() + "\"}");
            ProductCheckerBackgroundTask.SyncProducts();
            _product = BusinessInstalledProducts.CurrentInstalledProductList.Single(p => p.InstalledProductType == dvProductType.Server);
            Server.Tests.ServerHost.WaitFor(() => _product.GetInfoClient().ServerEventsConnected);
        }

        /// <summary>
        /// The installation's database step (11; a whole run here stops before it, at step 5, with no database product beside the admin) creates the
        /// database on the server in maintenance mode, reads the API key the server hands back, and names the first
        /// system with its folders.
        /// </summary>
        [Fact]
        public void DatabaseStepCreatesTheDatabaseAndNamesTheFirstSystem()
        {
            var folder = Path.Combine(_host.BaseFolder, "system");
            var configuration = new InstallConfiguration { DatabaseLanguage = "en", SystemName = "Installed", DocumentsFolder = Path.Combine(folder, "files"), ImportFolder = Path.Combine(folder, "import") };
            InstallManager.Instance.CurrentInstallConfiguration = configuration;
            try
            {
                var step = InstallManager.Instance.InstallationSteps.Single(s => s.Processstepid == 11);
                step.Execute(null, configuration);

                Assert.Equal("[ll::installationSteps.Database.All.Message1]", step.Message);
                Assert.True(Guid.TryParse(configuration.Result_ApiConnection.ApiUserPassword, out _));
            }
            finally
            {
                InstallManager.Instance.CurrentInstallConfiguration = null;
            }
            const string sql = "select systemname || '|' || filestoreaddress || '|' || importstoreaddress from dwadmin.registeredsystems where systemreferenceid = 1";
            Server.Tests.ServerHost.WaitFor(() => _server.Scalar(sql) != null);
            Assert.Equal("Installed|" + configuration.DocumentsFolder + "|" + configuration.ImportFolder, _server.Scalar(sql));
        }

        /// <summary>"Connect to maintenance" logs the admin's disconnected client in to the server again and starts its event stream again.</summary>
        [Fact]
        public void ConnectToMaintenanceLogsTheClientInAndReconnectsTheEventStream()
        {
            _product.GetInfoClient().Disconnect();
            using (var client = _host.Client())
                client.Send<ConnectToMaintenanceResponse>(new ConnectToMaintenance { SessionGuid = _host.Login(), ProductFolderName = _product.FolderName });
            Assert.True(_product.GetInfoClient().Connected);
            Server.Tests.ServerHost.WaitFor(() => _product.GetInfoClient().ServerEventsConnected);
            Assert.True(_product.GetInfoClient().ServerEventsConnected);
        }

        /// <summary>When the server refuses the admin's session (another maintenance login replaced it), the client logs in again.</summary>
        [Fact]
        public void RefusedSessionIsReplacedByANewLogin()
        {
            using (var client = new ServiceStack.JsonServiceClient("http://localhost:" + _server.Port + "/cyravik/services"))
                client.Send<cyravik.Contract.Operations.Maintenance.MaintenanceLoginResponse>(new cyravik.Contract.Operations.Maintenance.MaintenanceLogin { Username = "Administrator", Password = Server.Tests.ServerHost.MaintenancePassword });
            Assert.Null(_product.GetInfoClient().GetDatabaseInformation());
            Server.Tests.ServerHost.WaitFor(() => _product.GetInfoClient().Connected);
            Assert.True(_product.GetInfoClient().Connected);
        }

        public void Dispose()
        {
            File.Delete(_exe);
            ProductCheckerBackgroundTask.SyncProducts();
        }
    }
}
