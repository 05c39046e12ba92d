using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using cyravik.Admin;
using cyravik.Admin.BackgroundTasks;
using cyravik.Admin.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.UserManagement;
using ServiceStack;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// The admin service as it runs after its start-up checks: Program.Main stops at ServiceStack's
    /// licence registration, so this sets up what StartServer does after it (settings read, AutoMapper
    /// mappings, the real AppListenerHost on a loopback port) and runs the product check once. Base
    /// folder and logs are in a temporary folder; the users, connections and cron job files the service keeps
    /// beside its program start empty.
    /// </summary>
    public class AdminHost : IDisposable
    {
        public const string Password = "Adm1n!Passw0rd";

        private readonly AppListenerHost _appHost;

        public AdminHost()
        {
            BaseFolder = Path.Combine(Path.GetTempPath(), "cyravik-admin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BaseFolder);
            var programFolder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.Delete(Path.Combine(programFolder, "cyravik.Admin.exe.users"));
            File.Delete(Path.Combine(programFolder, "cyravik.Admin.exe.connections"));
            File.Delete(Path.Combine(programFolder, "cyravik.Admin.exe.crons"));

            int port = FreePort();
            Program.CurrentSettings = new clsSettings(new[] { "/basefolder:" + BaseFolder });
            Program.CurrentSettings.CurrentBaseSettings = new dtoProductConfiguration
            {
                HttpPort = port,
                HttpsAliasName = "admin",
                LogBaseDirectory = Path.Combine(BaseFolder, "logs"),
                SuppressPerformanceBackgroundTask = true,
                SuppressHttpsBackgroundTask = true,
                RunningInAzure = false,
                Color1 = "#B9181D",
                Color2 = "#3D3D3D"
            };

            MappingHelper.CreateMappings();
            _appHost = new AppListenerHost();
            _appHost.Init();
            _appHost.Start(new[] { string.Format("http://localhost:{0}/admin/services/", port) });
            BaseUrl = string.Format("http://localhost:{0}/admin/services", port);

            ProductCheckerBackgroundTask.SyncProducts();

            // The first login: the default password must be changed before any login works.
            using (var client = Client())
            {
                InitialLoginNeeded = client.Send<NeedsInitialLoginResponse>(new NeedsInitialLogin()).Result;
                try
                {
                    client.Send<UserLoginResponse>(new UserLogin { UserName = "Administrator", UserPassword = "cyravik" });
                }
                catch (WebServiceException ex)
                {
                    DefaultLoginRefusal = ex;
                }
                client.Send<ChangePasswordResponse>(new ChangePassword { UserName = "Administrator", OldUserPassword = "cyravik", NewUserPassword = Password });
            }
        }

        public string BaseFolder { get; }
        public string BaseUrl { get; }
        public bool InitialLoginNeeded { get; }
        public WebServiceException DefaultLoginRefusal { get; }

        /// <summary>
        /// Logs the administrator in; every login starts a new session.
        /// </summary>
        public Guid Login()
        {
            using (var client = Client())
            {
                return Guid.Parse(client.Send<UserLoginResponse>(new UserLogin { UserName = "Administrator", UserPassword = Password }).UserSession.SessionId);
            }
        }

        public JsonServiceClient Client()
        {
            return new JsonServiceClient(BaseUrl);
        }

        /// <summary>
        /// Puts a product beside the admin, as the product checker finds one: the admin's own assembly under the
        /// product's exe name in its folder, with its settings. Returns the exe's path.
        /// </summary>
        public string PlaceProduct(string folderName, string exeName, string settings)
        {
            var exe = Path.Combine(BaseFolder, folderName, exeName);
            Directory.CreateDirectory(Path.GetDirectoryName(exe));
            File.Copy(typeof(Program).Assembly.Location, exe, true);
            File.WriteAllText(exe + ".dvsettings", settings);
            return exe;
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
            _appHost.Stop();
            _appHost.Dispose();
            try { Directory.Delete(BaseFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("admin")]
    public class AdminCollection : ICollectionFixture<AdminHost>
    {
    }
}
