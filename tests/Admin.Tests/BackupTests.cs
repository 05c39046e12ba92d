using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Operations.Backup;
using Xunit;

namespace Admin.Tests
{
    [Collection("admin")]
    public class BackupTests
    {
        private readonly AdminHost _host;

        public BackupTests(AdminHost host)
        {
            _host = host;
        }

        [Fact]
        public void BackupOfAProductIsWrittenAndItsInformationReadBack()
        {
            var productFolder = Path.Combine(_host.BaseFolder, "Backup.Product");
            Directory.CreateDirectory(Path.Combine(productFolder, "license"));
            File.WriteAllText(Path.Combine(productFolder, "license", "licence.txt"), "activation");
            var target = Path.Combine(_host.BaseFolder, "backups");

            var session = _host.Login();
            using (var client = _host.Client())
            {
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
                        Instructions = new List<dvProductBackupInstruction>
                        {
                            new dvProductBackupInstruction
                            {
                                IncludeLicenses = true,
                                BackupProduct = new dvBackupProduct { FolderName = "Backup.Product", FullFolderName = productFolder }
                            }
                        }
                    }
                });

                var file = Path.Combine(target, "test-1", "test-1.dvBackup");
                dvBackup information = null;
                var watch = Stopwatch.StartNew();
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
                Assert.Equal("Backup.Product", Assert.Single(information.Instructions).BackupProduct.FolderName);
            }
        }

        [Fact]
        public void CronJobIsSetListedAndRemoved()
        {
            var session = _host.Login();
            using (var client = _host.Client())
            {
                var backup = new dvBackup { BackupName = "nightly", TargetFolder = Path.Combine(_host.BaseFolder, "nightly"), PartSize = 100, Instructions = new List<dvProductBackupInstruction>() };
                var added = client.Send<SetCronJobResponse>(new SetCronJob
                {
                    SessionGuid = session,
                    CronJob = new dvCronJobEntry { Name = "nightly", JobType = dvJobType.Backup, Cron = "00 03 * * *", Parameter = ServiceStack.StringExtensions.ToJson(backup) }
                }).AddedCronJob;
                Assert.NotEqual(Guid.Empty, added.Guid);

                var jobs = client.Send<GetCronJobsResponse>(new GetCronJobs { SessionGuid = session }).ResultList;
                var listed = Assert.Single(jobs, j => j.Guid == added.Guid);
                Assert.Equal("00 03 * * *", listed.Cron);

                client.Send<RemoveCronJobResponse>(new RemoveCronJob { SessionGuid = session, CronJobGuid = added.Guid });
                jobs = client.Send<GetCronJobsResponse>(new GetCronJobs { SessionGuid = session }).ResultList;
                Assert.DoesNotContain(jobs, j => j.Guid == added.Guid);
            }
        }
    }
}
