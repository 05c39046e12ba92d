using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using cyravik.Admin.BackgroundTasks;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.Backup;
using cyravik.AdminContract.Operations.DatabaseConnections;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// Tests sharing the admin collection run one after another against the one admin host.
    /// </summary>
    [Collection("admin")]
    public class BackupTests
    {
        private readonly AdminHost _host;

        public BackupTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void BackupOfProductsIsWrittenReadBackAndRestored()
        {
            // An auto-profiler with a licence activation file and the document services installed beside the admin.
            var exe = _host.PlaceProduct("cyravik.AutoProfiler", "cyravik.AutoProfiler.exe", "{\"HttpPort\":38100,\"RunningInAzure\":false}");
            var productFolder = Path.GetDirectoryName(exe);
            var licence = Path.Combine(productFolder, "license", "licence.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(licence));
            File.WriteAllText(licence, "activation");
            _host.PlaceProduct("cyravik.DocumentServices", "cyravik.DocumentServices.exe", "{\"RunningInAzure\":false}");
            // The sync follows the placements so the admin knows the new products before the
            // backup template is fetched.
            ProductCheckerBackgroundTask.SyncProducts();
            // The admin's folder name is read from where its assembly runs, because it is not
            // fixed.
            var adminFolder = new DirectoryInfo(Path.GetDirectoryName(typeof(cyravik.Admin.Program).Assembly.Location)).Name;
            var folders = new[] { "cyravik.AutoProfiler", adminFolder, "cyravik.DocumentServices" };
            var target = Path.Combine(_host.BaseFolder, "backups");

            var session = _host.Login();
            using (var client = _host.Client())
            {
                // The admin keeps a database connection; a new backup's template has an instruction for each installed product.
                client.Send<SetDatabaseConnectionResponse>(new SetDatabaseConnection { SessionGuid = session, NewDatabaseConnection = new dtoDatabaseConnection
                    { ConnectionName = "backup", ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL, ConnectionString = "Host=127.0.0.1;Database=backup" } });
                // The template offers an instruction per installed product; only the three listed
                // folders are kept, so other installed products stay out of this backup.
                var template = client.Send<GetBackupResponse>(new GetBackup { SessionGuid = session }).Backup;
                client.Send<StartBackupResponse>(new StartBackup
                {
                    SessionGuid = session,
                    Backup = new dvBackup
                    {
                        Id = 1,
                        BackupName = "test",
                        TargetFolder = target,
                        ArchivFolder = Path.Combine(_host.BaseFolder, "archive"),
                        PartSize = 100,
                        Instructions = template.Instructions.FindAll(i => folders.Contains(i.BackupProduct.FolderName))
                    }
                });

                // The backup is written under a folder named from its name and id: "test" and 1
                // give test-1/test-1.dvBackup.
                var file = Path.Combine(target, "test-1", "test-1.dvBackup");
                dvBackup information = null;
                var watch = Stopwatch.StartNew();
                // Polls every half second for up to 60 seconds; the file can exist before it is
                // complete, so a failed read is retried.
                while (information == null && watch.Elapsed < TimeSpan.FromSeconds(60))
                {
                    Thread.Sleep(500);
                    if (File.Exists(file))
                    {
                        try
                        {
                            information = client.Send<GetBackupFileResponse>(new GetBackupFile { SessionGuid = session, PathToBackupFile = file }).Backup;
                        }
                        catch (ServiceStack.WebServiceException)
                        {
                            // the archive is still being written
                        }
                    }
                }

                Assert.NotNull(information);
                Assert.True(information.Successful);
                // Compared sorted, because the order of the instructions in the result is not
                // asserted.
                Assert.Equal(folders.OrderBy(f => f), information.Instructions.Select(i => i.BackupProduct.FolderName).OrderBy(f => f));

                // The archive holds the admin's own connections and the document services' settings.
                using (var archive = Ionic.Zip.ZipFile.Read(file))
                {
                    // Entry names use forward slashes, with the product folder as the first
                    // segment.
                    Assert.Contains(adminFolder + "/cyravik.Admin.exe.connections", archive.EntryFileNames);
                    Assert.Contains("cyravik.DocumentServices/cyravik.DocumentServices.exe.dvsettings", archive.EntryFileNames);
                }

                // The auto-profiler's licence file is lost and comes back from the backup.
                File.Delete(licence);
                // Keeping only the auto-profiler instruction limits the restore to that product.
                information.Instructions.RemoveAll(i => i.BackupProduct.FolderName != "cyravik.AutoProfiler");
                client.Send<RestoreBackupResponse>(new RestoreBackup { SessionGuid = session, Backup = information });
                watch.Restart();
                // The restore runs in the background; waits up to 30 seconds for it to recreate
                // the file.
                while (!File.Exists(licence) && watch.Elapsed < TimeSpan.FromSeconds(30))
                    Thread.Sleep(500);
                Assert.Equal("activation", File.ReadAllText(licence));
            }
        }

        [Fact]
        public void CronJobIsSetListedAndRemoved()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                // An empty instruction list is enough to set, list and remove a job.
                var backup = new dvBackup { BackupName = "nightly", TargetFolder = Path.Combine(_host.BaseFolder, "nightly"), PartSize = 100, Instructions = new List<dvProductBackupInstruction>() };
                // "00 03 * * *" is a five-field cron expression: minute 0, hour 3, every day.
                var added = client.Send<SetCronJobResponse>(new SetCronJob
                {
                    SessionGuid = session,
                    CronJob = new dvCronJobEntry { Name = "nightly", JobType = dvJobType.Backup, Cron = "00 03 * * *", Parameter = ServiceStack.StringExtensions.ToJson(backup) }
                }).AddedCronJob;
                // The server assigns the Guid; a non-empty one shows the job was stored.
                Assert.NotEqual(Guid.Empty, added.Guid);

                var jobs = client.Send<GetCronJobsResponse>(new GetCronJobs { SessionGuid = session }).ResultList;
                var listed = Assert.Single(jobs, j => j.Guid == added.Guid);
                Assert.Equal("00 03 * * *", listed.Cron);

                client.Send<RemoveCronJobResponse>(new RemoveCronJob { SessionGuid = session, CronJobGuid = added.Guid });
                jobs = client.Send<GetCronJobsResponse>(new GetCronJobs { SessionGuid = session }).ResultList;
                Assert.DoesNotContain(jobs, j => j.Guid == added.Guid);
            }
        }

        /// <summary>A new cron job is refused while the cron jobs file cannot be read, and the file with the jobs it holds stays.</summary>
        [Fact]
        public void NewCronJobKeepsAnUnreadableJobsFile()
        {
            var session = _host.Login();
            // The jobs file sits beside the admin executable.
            var file = Path.Combine(Path.GetDirectoryName(typeof(cyravik.Admin.Program).Assembly.Location), "cyravik.Admin.exe.crons");
            using (var client = _host.Client())
            {
                // The built-in licence reactivation job has recorded its first run, so no run writes the file meanwhile.
                Server.Tests.ServerHost.WaitFor(() => client.Send<GetCronJobsResponse>(new GetCronJobs { SessionGuid = session }).ResultList.Find(j => j.Name == "LicenseReactivation")?.LastRunEnded != null);
                // The original bytes are kept so the finally block puts them back even when an
                // assertion fails, because other tests use this file.
                var stored = File.ReadAllBytes(file);
                try
                {
                    File.WriteAllText(file, "unreadable");
                    var backup = new dvBackup { BackupName = "weekly", TargetFolder = Path.Combine(_host.BaseFolder, "weekly"), PartSize = 100, Instructions = new List<dvProductBackupInstruction>() };
                    // "00 04 * * 0" is minute 0, hour 4, on Sundays.
                    Assert.Throws<ServiceStack.WebServiceException>(() => client.Send<SetCronJobResponse>(new SetCronJob
                    {
                        SessionGuid = session,
                        CronJob = new dvCronJobEntry { Name = "weekly", JobType = dvJobType.Backup, Cron = "00 04 * * 0", Parameter = ServiceStack.StringExtensions.ToJson(backup) }
                    }));
                    // The refused request must not overwrite the unreadable file.
                    Assert.Equal("unreadable", File.ReadAllText(file));
                }
                finally
                {
                    File.WriteAllBytes(file, stored);
                }
            }
        }

        /// <summary>The built-in licence reactivation job, started when the cron jobs are first read, runs and records its run.</summary>
        [Fact]
        public void LicenceReactivationJobRuns()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                dvCronJobEntry job = null;
                // The assignment inside the lambda keeps the last job read, so it is still there
                // after the wait ends.
                Server.Tests.ServerHost.WaitFor(() => (job = client.Send<GetCronJobsResponse>(new GetCronJobs { SessionGuid = session }).ResultList.Find(j => j.Name == "LicenseReactivation"))?.LastRunEnded != null);
                Assert.Equal(dvJobType.LicenseReactivation, job.JobType);
                Assert.NotNull(job.LastRunEnded);
            }
        }
    }
}
