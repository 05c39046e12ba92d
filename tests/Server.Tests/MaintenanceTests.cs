using System;
using System.IO;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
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
        /// <summary>
        /// A backup (pg_dump into the code's zip) is restored (pg_restore) while the server runs in
        /// maintenance mode: the database is replaced by an empty one and the backup restored into
        /// it, so the objects are back as they were.
        /// </summary>
        [Fact]
        public void BackupIsRestoredIntoAnEmptyDatabase()
        {
            string folder = Path.Combine(_host.BaseFolder, "backup");
            object objects = _host.Scalar("select count(*) from dwadmin.objects");
            using (var client = _host.Client())
            {
                var session = client.Send<MaintenanceLoginResponse>(new MaintenanceLogin { Username = "Administrator", Password = ServerHost.MaintenancePassword, Language = "en" }).MaintenanceSession.SessionGuid;
                client.Send<StartBackupResponse>(new StartBackup { SessionGuid = session, BackupInstruction = new dvBackupInstruction { Name = "h10backup", BackupFolder = folder, BackupStoreFolder = folder, TempFolder = Path.Combine(_host.BaseFolder, "backuptemp"), PartSize = 100 } });
                WaitUntilReady(client, session);
                string file = Path.Combine(folder, "h10backup.dvServerBackup");
                Assert.True(File.Exists(file));

                // Changes after the backup; the admin restarts the server in maintenance mode to restore.
                _host.Scalar("update dwadmin.objects set name = 'changed after backup'");
                _host.Scalar("create table public.h10_after_backup (id int)");
                Restore(client, session, file);
            }
            Assert.Equal(objects, _host.Scalar("select count(*) from dwadmin.objects"));
            Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.objects where name = 'changed after backup'"));
            Assert.Null(_host.Scalar("select to_regclass('public.h10_after_backup')"));
        }

        /// <summary>A backup with the files is written although one batch import has no file location: that import is skipped.</summary>
        [Fact]
        public void FileBackupSkipsABatchImportWithoutFileLocation()
        {
            string folder = Path.Combine(_host.BaseFolder, "filebackup");
            object import = _host.Scalar("insert into dwadmin.batchimports (batchimportguid, systemreference, name, status) values (@p0, 1, 'h4 no location', 0) returning batchimportid", Guid.NewGuid());
            try
            {
                using (var client = _host.Client())
                {
                    var session = client.Send<MaintenanceLoginResponse>(new MaintenanceLogin { Username = "Administrator", Password = ServerHost.MaintenancePassword, Language = "en" }).MaintenanceSession.SessionGuid;
                    client.Send<StartBackupResponse>(new StartBackup { SessionGuid = session, BackupInstruction = new dvBackupInstruction { Name = "h4files", BackupFolder = folder, BackupStoreFolder = folder, TempFolder = Path.Combine(_host.BaseFolder, "filebackuptemp"), PartSize = 100, IncludeFilesytem = true } });
                    WaitUntilReady(client, session);
                }
                Assert.True(File.Exists(Path.Combine(folder, "h4files.dvServerBackup")));
            }
            finally
            {
                _host.Scalar("delete from dwadmin.batchimports where batchimportid = @p0", import);
            }
        }

        /// <summary>
        /// The statistics of one registered system count its objects and its running workflows
        /// (read from the database before and after, as workflows may end meanwhile).
        /// </summary>
        [Fact]
        public void StatisticsOfOneSystemCountItsWorkflows()
        {
            Func<int> running = () => Convert.ToInt32(_host.Scalar("select count(*) from dwadmin.workflow where isrunning = 1 and systemreference = 1"));
            int before = running();
            using (var client = _host.Client())
            {
                var statistics = client.Send<Admin_GetStatisticsResponse>(new Admin_GetStatistics { SessionGuid = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid), RegisteredSystem = 1 });
                Assert.True(statistics.TotalObjectsCount > 0);
                Assert.InRange(statistics.TotalRunningWorkflows, running(), before);
            }
        }

        /// <summary>Restores a backup file as the admin does: with the server restarted in maintenance mode, and back.</summary>
        private static void Restore(ServiceStack.JsonServiceClient client, Guid session, string file)
        {
            var settings = StaticObjects.CurrentSettings.CurrentBaseSettings;
            settings.StartInMaintenanceMode = true;
            try
            {
                var instruction = client.Send<ReadBackupFileResponse>(new ReadBackupFile { SessionGuid = session, BackupFile = file }).BackupInstruction;
                client.Send<StartBackupResponse>(new StartRestore { SessionGuid = session, BackupInstruction = instruction });
                WaitUntilReady(client, session);
            }
            finally
            {
                settings.StartInMaintenanceMode = false;
                StaticObjects.GlobalDatabaseManager.CheckDatabase(true);
            }
        }

        private static void WaitUntilReady(ServiceStack.JsonServiceClient client, Guid session)
        {
            for (int i = 0; i < 600; i++)
            {
                Thread.Sleep(100);
                if (client.Send<GetBackupInformationResponse>(new GetBackupInformation { SessionGuid = session }).BackupManagerState == BackupManagerOperationState.Ready)
                    return;
            }
        }

        /// <summary>
        /// A backup file renamed after it was made holds no database dump under its new name: its
        /// restore ends without touching the database, which keeps what was changed meanwhile.
        /// </summary>
        [Fact]
        public void RestoreOfARenamedBackupFileLeavesTheDatabase()
        {
            string folder = Path.Combine(_host.BaseFolder, "renamedbackup");
            using (var client = _host.Client())
            {
                var session = client.Send<MaintenanceLoginResponse>(new MaintenanceLogin { Username = "Administrator", Password = ServerHost.MaintenancePassword, Language = "en" }).MaintenanceSession.SessionGuid;
                client.Send<StartBackupResponse>(new StartBackup { SessionGuid = session, BackupInstruction = new dvBackupInstruction { Name = "h10monday", BackupFolder = folder, BackupStoreFolder = folder, TempFolder = Path.Combine(_host.BaseFolder, "renamedbackuptemp"), PartSize = 100 } });
                WaitUntilReady(client, session);
                string renamed = Path.Combine(folder, "h10monday-copy.dvServerBackup");
                File.Copy(Path.Combine(folder, "h10monday.dvServerBackup"), renamed);

                _host.Scalar("create table public.h10_kept_after_restore (id int)");
                object objects = _host.Scalar("select count(*) from dwadmin.objects");
                Restore(client, session, renamed);
                Assert.Equal(objects, _host.Scalar("select count(*) from dwadmin.objects"));
                Assert.NotNull(_host.Scalar("select to_regclass('public.h10_kept_after_restore')::text"));
            }
        }
    }
}
