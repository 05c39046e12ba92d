using System;
using System.IO;
using System.Linq;
using cyravik.Admin.BackgroundTasks;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.DatabaseConnections;
using cyravik.AdminContract.Operations.InstalledProducts;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class ProductTests
    {
        private readonly AdminHost _host;

        public ProductTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void ServerBesideAdminIsFoundAndItsPortChanged()
        {
            // The reference is a new GUID that matches no connection this test stores. The JSON
            // becomes the product's settings, read back at the end from exe + ".dvsettings".
            var exe = _host.PlaceProduct("cyravik.Server", "cyravik.Server.exe",
                "{\"HttpPort\":38080,\"HttpsAliasName\":\"cyravik\",\"RunningInAzure\":false,\"DatabaseConnectionReference\":\"" + Guid.NewGuid() + "\"}");
            // Products are picked up by this sync, not by the list call, so it has to run before
            // the list is asked for.
            ProductCheckerBackgroundTask.SyncProducts();

            var session = _host.Login();
            using (var client = _host.Client())
            {
                var products = client.Send<GetInstalledProductsResponse>(new GetInstalledProducts { SessionGuid = session });
                Assert.Contains(products.InstalledProducts, p => p.FolderName == "cyravik.Server");

                var stored = client.Send<GetProductConfigurationResponse>(new GetProductConfiguration { FolderName = "cyravik.Server", SessionGuid = session }).StoredConfiguration;
                Assert.Equal(38080, stored.HttpPort);

                stored.HttpPort = 38090;
                client.Send<SetProductConfigurationResponse>(new SetProductConfiguration { FolderName = "cyravik.Server", NewProductConfiguration = stored, SessionGuid = session });
            }

            // Read straight from the file, so the check covers what reached disk and not what the
            // service keeps.
            Assert.Equal(38090, ProductConfigurationHelper.ReadProductConfiguration(exe + ".dvsettings").HttpPort);
        }

        /// <summary>The document services' settings (a database connection, no ports) are saved with the string of the connection they reference.</summary>
        [Fact]
        public void DocumentServicesSettingsAreSavedWithTheirConnection()
        {
            var session = _host.Login();
            dtoDatabaseConnection connection;
            string exe;
            using (var client = _host.Client())
            {
                // The connection is stored first, because the settings placed next reference it by
                // its GUID.
                connection = client.Send<SetDatabaseConnectionResponse>(new SetDatabaseConnection { SessionGuid = session, NewDatabaseConnection = new dtoDatabaseConnection
                    { ConnectionName = "documentservices", ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL, ConnectionString = "Host=127.0.0.1;Database=documentservices" } }).ResultDatabaseConnection;
                exe = _host.PlaceProduct("cyravik.DocumentServices", "cyravik.DocumentServices.exe", "{\"RunningInAzure\":false,\"DatabaseConnectionReference\":\"" + connection.ConnectionGuid + "\"}");
                ProductCheckerBackgroundTask.SyncProducts();

                var stored = client.Send<GetProductConfigurationResponse>(new GetProductConfiguration { FolderName = "cyravik.DocumentServices", SessionGuid = session }).StoredConfiguration;
                stored.SuppressDailyOptimizeBackgroundTask = true;
                client.Send<SetProductConfigurationResponse>(new SetProductConfiguration { FolderName = "cyravik.DocumentServices", NewProductConfiguration = stored, SessionGuid = session });
            }

            var written = ProductConfigurationHelper.ReadProductConfiguration(exe + ".dvsettings");
            Assert.True(written.SuppressDailyOptimizeBackgroundTask);
            // The placed settings hold only the reference, yet the saved file also gets the string
            // of the referenced connection.
            Assert.Equal(connection.ConnectionString, written.ConnectionString);
        }

        [Fact]
        public void ServiceStartAndStopAreRefusedOnLinux()
        {
            // The admin's product folder is the folder its assembly runs from, so this names a
            // product that exists.
            var adminFolder = new DirectoryInfo(Path.GetDirectoryName(typeof(cyravik.Admin.Program).Assembly.Location)).Name;
            var session = _host.Login();
            using (var client = _host.Client())
            {
                // ServiceStack raises the refused request as a WebServiceException, and the
                // message is checked for start and stop alike.
                var start = Assert.Throws<ServiceStack.WebServiceException>(() => client.Send<StartServiceResponse>(new StartService { ProductFolderName = adminFolder, SessionGuid = session }));
                Assert.Contains("not supported", start.Message);
                var stop = Assert.Throws<ServiceStack.WebServiceException>(() => client.Send<StopServiceResponse>(new StopService { ProductFolderName = adminFolder, SessionGuid = session }));
                Assert.Contains("not supported", stop.Message);
            }
        }
    }
}
