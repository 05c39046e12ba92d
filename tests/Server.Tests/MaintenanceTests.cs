using System;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Maintenance;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class MaintenanceTests
    {
        private readonly ServerHost _host;

        public MaintenanceTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>The maintenance login opens a session that reads the database information: the created database, its version and languages.</summary>
        [Fact]
        public void MaintenanceLoginReadsTheDatabaseInformation()
        {
            using (var client = _host.Client())
            {
                var login = client.Send<MaintenanceLoginResponse>(new MaintenanceLogin { Username = "administrator", Password = ServerHost.MaintenancePassword, Language = "en" });
                var info = client.Send<GetDatabaseInformationResponse>(new GetDatabaseInformation { SessionGuid = login.MaintenanceSession.SessionGuid });

                Assert.Equal(DatabaseManagerOperationState.Ready, info.DatabaseManagerState);
                Assert.True(info.DatabaseInformation.Databaseexists);
                Assert.True(info.DatabaseInformation.Iscyravikdatabase);
                Assert.False(info.DatabaseInformation.Isemptydatabase);
                Assert.Equal(2, info.DatabaseInformation.Version.Major);
                Assert.NotEmpty(info.DatabaseLanguages);
            }
        }

        /// <summary>A wrong maintenance password is refused, and a made-up session reads nothing.</summary>
        [Fact]
        public void WrongMaintenancePasswordIsRefused()
        {
            using (var client = _host.Client())
            {
                var refused = Assert.Throws<WebServiceException>(() => client.Send<MaintenanceLoginResponse>(new MaintenanceLogin { Username = "Administrator", Password = "wrong", Language = "en" }));
                Assert.Equal("InvalidUserLoginException", refused.ErrorCode);

                Assert.Throws<WebServiceException>(() => client.Send<GetDatabaseInformationResponse>(new GetDatabaseInformation { SessionGuid = Guid.NewGuid() }));
            }
        }
    }
}
