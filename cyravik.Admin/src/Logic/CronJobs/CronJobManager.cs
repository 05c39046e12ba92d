/*
 * Keeps scheduled jobs in an encrypted JSON file beside the executable and mirrors them in a
 * Trigger.NET Scheduler, using each entry's Guid as the scheduler job id. Public operations read
 * the whole file through GetCronJobs, change the list, and write it all back through
 * WriteCronJobs, so the file is the source of truth between calls. A Cron string that parses as a
 * date becomes a one-time trigger through RunAtDateWaitSource; anything else is used as a cron
 * expression. The constructor registers the stored jobs, makes sure a licence reactivation job
 * exists and schedules it to run shortly after start. CronJobExecuted records each run and its
 * next run time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

using ServiceStack;
using ServiceStack.Text;

using NCrontab;

using Trigger.NET;
using Trigger.NET.Cron;
using Trigger.NET.FluentAPI;
using Trigger.NET.WaitSources;

using cyravik.AdminContract.Common;
using cyravik.AdminContract.Configuration;
using cyravik.Admin.Logic.Backup;
using System.Threading;
using System.ComponentModel;

namespace cyravik.Admin.Logic.CronJobs
{
    /// <summary>
    /// One-time trigger for a fixed date, used when a job's Cron string parses as a date.
    /// </summary>
    public class RunAtDateWaitSource : IWaitSource
    {
        private readonly DateTimeOffset _runDate;

        public RunAtDateWaitSource(DateTimeOffset runDate)
        {
            this._runDate = runDate;
        }

        public IEnumerable<IWait> GetWaits()
        {
            // A date that is not in the future yields no wait at all, so the job never fires from
            // this source.
            if (this._runDate > DateTime.Now)
            {
                yield return new WaitUnitDate(this._runDate);
            }
        }
    }

    public class CronJobManager
    {
        #region singleton

        /// <summary>
        /// Lazy with its default thread-safe mode runs the constructor only once, even when
        /// Instance is first read by several threads.
        /// </summary>
        private static readonly Lazy<CronJobManager> _CronJobManager =
            new Lazy<CronJobManager>(() => GetInstance());

        private static CronJobManager GetInstance()
        {
            return new CronJobManager();
        }

        public static CronJobManager Instance
        {
            get
            {
                return _CronJobManager.Value;
            }
        }
        #endregion
        #region private members

        /// <summary>
        /// Logging object.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly object lockCJM = new object();

        /// <summary>
        /// Holds every registered job under its entry Guid. Registration code removes an id before
        /// setting it up again.
        /// </summary>
        private Scheduler _scheduler = new Scheduler();

        #endregion

        #region usefull methods for working with cyravik cron jobs

        protected CronJobManager()
        {
            List<dvCronJob> jobs;
            try
            {
                // Reads in update mode, so an unreadable file throws here and is replaced by an
                // empty one in the catch.
                jobs = this.GetCronJobs(true);
            }
            catch (Exception)
            {
                // An unreadable file is replaced at start, so the licence reactivation job below
                // is written and runs.
                jobs = new List<dvCronJob>();
                WriteCronJobs(jobs);
            }
            // Read again, because the catch may have just rewritten the file.
            var initJobs = this.GetCronJobs();
            foreach (dvCronJob cronJob in initJobs)
            {
                this.AddCronJob(cronJob);
            }
            dvCronJob licenceJob = null;
            // Checked against the first read. When there is none, SetCronJob sees an empty Guid,
            // so CreateCronJob assigns one and the job is written to the file.
            if (!jobs.Exists(j=>j.Entry.JobType==dvJobType.LicenseReactivation))
            {
                this._log.Debug("Createlicense reaction job.");
                // The cron expression 00 01 * * * fires every day at 01:00.
                licenceJob = this.SetCronJob(new dvCronJob(
                    new dvCronJobEntry()
                    {
                        Name = "LicenseReactivation",
                        JobType = dvJobType.LicenseReactivation,
                        Cron = "00 01 * * *",
                        Parameter = new dvCronJobParameter().ToJson()
                    }));
            }
            else
            {
                licenceJob = jobs.First(j => j.Entry.JobType == dvJobType.LicenseReactivation);
            }
            // Also schedules one run 3 seconds from now, so the licence check runs at every start
            // as well as daily.
            StartCronJob(licenceJob.Entry.Guid);
        }

        /// <summary>
        /// Registers a job that already has a Guid, replacing any scheduler entry with that id.
        /// Only Backup and LicenseReactivation jobs are scheduled; other types are returned
        /// unchanged. Both branches configure the job the same way.
        /// </summary>
        private dvCronJob AddCronJob(dvCronJob job)
        {
            if (job.Entry.JobType == dvJobType.Backup)
            {
                var jobSetup = new JobSetup();
                var jobConfiguration = new JobConfiguration<dvCronJob>();

                jobConfiguration.Setup(cfg =>
                {
                    cfg.JobId = job.Entry.Guid;
                    cfg.Parameter = job.Entry.Parameter;
                });

                DateTime oneTimeDate;
                // A Cron value such as 0 2 * * * fails DateTime.TryParse and is treated as a cron
                // expression. A date-and-time string parses and becomes a one-time run.
                var isOneTimeBackup = DateTime.TryParse(job.Entry.Cron, out oneTimeDate);
                if (isOneTimeBackup)
                {
                    jobConfiguration.UseWaitSource(new RunAtDateWaitSource(new DateTimeOffset(oneTimeDate)));
                }
                else
                {
                    jobConfiguration.UseCron(job.Entry.Cron);
                }
                // May write the file through SaveCronJob, but only when NextRun changes.
                UpdateNextRun(job);
                try
                {
                    // Any exception from removing the id is ignored, so registration still goes
                    // ahead.
                    _scheduler.RemoveJob(job.Entry.Guid);
                }
                catch(Exception)
                { }
                jobConfiguration.SetupJob(_scheduler);

            }
            else if (job.Entry.JobType == dvJobType.LicenseReactivation)
            {
                JobSetup jsLicense = new JobSetup();
                var jobConfLicense = new JobConfiguration<dvCronJob>();

                jobConfLicense.Setup(cfg =>
                {
                    cfg.JobId = job.Entry.Guid;
                    cfg.Parameter = job.Entry.Parameter;
                });

                DateTime oneTimeDateLicense;
                var oneTimeLicense = DateTime.TryParse(job.Entry.Cron, out oneTimeDateLicense);
                if (oneTimeLicense)
                {
                    jobConfLicense.UseWaitSource(new RunAtDateWaitSource(new DateTimeOffset(oneTimeDateLicense)));
                }
                else
                {
                    jobConfLicense.UseCron(job.Entry.Cron);
                }
                UpdateNextRun(job);
                try
                {
                    _scheduler.RemoveJob(job.Entry.Guid);
                }
                catch (Exception)
                { }
                jobConfLicense.SetupJob(_scheduler);
            }
            return job;
        }
        private void UpdateNextRun(dvCronJob job)
        {
            var oldNextRun = job.Entry.NextRun;
            var isRunAtDate = DateTime.TryParse(job.Entry.Cron,out DateTime runAtDate);
            // A date string is used as is; otherwise NCrontab gives the next occurrence after now.
            // An invalid cron string makes Parse throw to the caller.
            var nextRun = isRunAtDate ? runAtDate: CrontabSchedule.Parse(job.Entry.Cron).GetNextOccurrence(DateTime.Now);
            
            // A one-time date already in the past leaves NextRun null, which matches
            // RunAtDateWaitSource never firing for it.
            if (nextRun < DateTime.Now)
            {
                job.Entry.NextRun = null;
            }
            else
            {
                job.Entry.NextRun = nextRun;
            }

            // Persist if changed.
            if (job.Entry.NextRun != oldNextRun)
            {
                // Writing only on change avoids rewriting the file every time a job is registered.
                SaveCronJob(job);
            }
        }
        private void SaveCronJob(dvCronJob job)
        {
            // Reads in non-update mode: if the file is unreadable the list is empty, no match is
            // found and nothing is written.
            var allJobs = this.GetCronJobs();
            // An unknown Guid leaves the file untouched. The replaced job is appended, so it moves
            // to the end of the stored list.
            var matchingJob = allJobs.FirstOrDefault(j=>j.Entry.Guid.Equals(job.Entry.Guid));
            if(matchingJob != null)
            {
                //remove job. 
                allJobs.Remove(matchingJob);
                // add new job with changed parameters
                allJobs.Add(job);
                //update cronjob json in cron file.
                WriteCronJobs(allJobs);
            }
        }
        /// <summary>
        /// This function registers a new dvCronJob at the scheduler and assigns its guid.
        /// </summary>
        /// <param name="cronJob">The cron job to register</param>
        private dvCronJob CreateCronJob(dvCronJob cronJob)
        {
            // Registers a new job; the id returned by AddJob becomes the entry Guid used
            // everywhere else. The parameter JSON then gets its own Guid if it has none, which is
            // a separate value from the entry Guid.
            var jobEntry = cronJob.Entry;
            if (jobEntry.JobType == dvJobType.Backup)
            {
                //check if Cron string contains a valid date. Then dont use cron but use a one time trigger.
                DateTime oneTimeDate;
                if (DateTime.TryParse(jobEntry.Cron, out oneTimeDate))
                {
                    jobEntry.Guid = _scheduler.AddJob<dvCronJob>(cfg => cfg
                        .WithParameter(jobEntry.Parameter)
                         .UseWaitSource(new RunAtDateWaitSource(new DateTimeOffset(oneTimeDate)))
                        );
                }
                else
                {
                    jobEntry.Guid = _scheduler.AddJob<dvCronJob>(cfg => cfg
                        .WithParameter(jobEntry.Parameter)
                         .UseCron(jobEntry.Cron));
                }

                // Backup parameters are dvBackup JSON, and BackupJob reads the same JSON as its
                // Config.
                var jobParameter = jobEntry.Parameter.FromJson<dvBackup>();

                if (string.IsNullOrEmpty(jobParameter.Guid))
                {
                    jobParameter.Guid = Guid.NewGuid().ToString();
                    jobEntry.Parameter = jobParameter.ToJson();
                }
            }
            else
            {
                //check if Cron string contains a valid date. Then dont use cron but use a one time trigger.
                if (DateTime.TryParse(jobEntry.Cron, out DateTime oneTimeDate))
                {
                    jobEntry.Guid = _scheduler.AddJob<dvCronJob>(cfg => cfg
                        .WithParameter(jobEntry.Parameter)
                         .UseWaitSource(new RunAtDateWaitSource(new DateTimeOffset(oneTimeDate)))
                        );
                }
                else
                {
                    jobEntry.Guid = _scheduler.AddJob<dvCronJob>(cfg => cfg
                        .WithParameter(jobEntry.Parameter)
                         .UseCron(jobEntry.Cron));
                }

                // Other job types carry a dvCronJobParameter as their parameter JSON.
                var jobParameter = jobEntry.Parameter.FromJson<dvCronJobParameter>();

                if (string.IsNullOrEmpty(jobParameter.Guid))
                {
                    jobParameter.Guid = Guid.NewGuid().ToString();
                    jobEntry.Parameter = jobParameter.ToJson();
                }
            }
            return cronJob;
        }

        /// <summary>
        /// Description This function marks the dvCronjobs that it was executed.
        /// </summary>
        public dvCronJob CronJobExecuted(Guid cronJobGuid, DateTime started, bool success)
        {
            // Records one finished run for the job with this Guid. An unknown Guid, or an
            // unreadable file that gives an empty list, returns null and writes nothing.
            IList<dvCronJob> jobs = this.GetCronJobs();

            var job = jobs.Where(x => x.Entry.Guid == cronJobGuid).FirstOrDefault();
            if (job != null)
            {
                job.Entry.LastRunSuccessful = success;
                job.Entry.LastRunStarted = started;
                // The end time is taken when this method is called, not when the job's work
                // stopped.
                job.Entry.LastRunEnded = DateTime.Now;
                if (success)
                {
                    job.Entry.LastSuccessfulRunStarted = started;
                    job.Entry.LastSuccessfulRunEnded = DateTime.Now;
                }
                // BackupJob uses this count as the Id of its next backup.
                job.Entry.RunCount++;
                //Calulate and set the next run timestamp for this job.
                UpdateNextRun(job);

                // UpdateNextRun may already have saved once. This write stores the run fields and
                // NextRun together.
                WriteCronJobs(jobs);

                return job;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Description This function returns the dvCronjobs file in the
        /// program directory.
        /// </summary>
        private FileInfo GetCronJobsFilePath()
        {
            // Fixed file name in the folder of the executing assembly, so every instance of the
            // program shares one file.
            string fileName = "cyravik.Admin.exe.crons";

            var assemblyFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
            var fullName = Path.Combine(assemblyFile.DirectoryName, fileName);
            return new FileInfo(fullName);
        }

        /// <summary>
        /// Description
        /// This function get the dvCronjobs of the specified file.
        /// </summary>
        private List<dvCronJobEntry> ReadCronJobs()
        {

            // Returns null when the file is missing. A decryption or JSON failure throws, and
            // GetCronJobs decides whether to swallow it.
            FileInfo fileInfo = this.GetCronJobsFilePath();
            if (fileInfo.Exists)
            {
                var cronstring = File.ReadAllText(fileInfo.FullName, Encoding.UTF8);
                var decryptedString = SymmetricCryptoHelper.Decrypt(cronstring, "CRON_FILE_PASSWORD", "CRON_FILE_SALT");

                var jobEntries = decryptedString.FromJson<List<dvCronJobEntry>>();

                return jobEntries;
            }
            else
                return null;
        }
        /// <summary>
        /// Description
        /// This function writes the given dvCronjob objects.
        /// The contents of dvCronjobs will be written to the dvCronjobs file.
        /// </summary>
        /// <param name="jobs"></param>
        public void WriteCronJobs(IList<dvCronJob> jobs)
        {
            // Only the entries are stored, so dvCronJob objects are rebuilt from them on the next
            // read. jobs must not be null, because it is enumerated and encrypted before the try.
            var cronJobsFileInfo = this.GetCronJobsFilePath();
            var cronJobEntries = jobs.Select(j => j.Entry).ToList();
            var cronConfigJsonString = cronJobEntries.ToJson();
            var encrytedString = SymmetricCryptoHelper.Encrypt(cronConfigJsonString, "CRON_FILE_PASSWORD", "CRON_FILE_SALT");
            try
            {
                if (cronJobsFileInfo.Exists)
                {
                    var isLoockedAndLoaded = false;
                    var tryLoadCount = 0;
                    // Tries up to 10 times, 100 ms apart (about one second), to open the file with
                    // no sharing, as a check that no other handle holds it. The write below goes
                    // ahead even if every try fails.
                    while (!isLoockedAndLoaded && tryLoadCount<10)
                    {
                        try
                        {
                            var lockTest = new System.IO.FileStream(cronJobsFileInfo.FullName,
                                             System.IO.FileMode.Open,
                                                System.IO.FileAccess.Read,
                                                System.IO.FileShare.None);
                            lockTest.Close();
                            isLoockedAndLoaded = true;
                        }
                        catch (Exception)
                        {
                            System.Threading.Thread.Sleep(100);
                        }

                        tryLoadCount += 1;
                    }

                }
                var fileWritten = false;
                var retryCount = 0;
                Exception lastException = null;

                // Up to 10 write attempts, 250 ms apart, so about 2.5 seconds before giving up.
                while (retryCount < 10 && !fileWritten)
                {
                    try
                    {
                        File.WriteAllText(cronJobsFileInfo.FullName, encrytedString, Encoding.UTF8);
                        fileWritten = true;
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                        // retryCount is logged before it is incremented, so the first failure
                        // shows as 0/10.
                        this._log.DebugFormat("Fehler beim Schreiben der Datei: {0} Versuch:{2}/10 Details:{1}", cronJobsFileInfo, ex,retryCount);
                        retryCount += 1;
                        Thread.Sleep(250);
                    }
                }
                // After the last failed try the error is only logged; the caller gets no exception
                // and cannot tell the write failed.
                if (!fileWritten)
                {
                    this._log.ErrorFormat("Fehler beim Schreiben der Datei: {0} konnte auch nach mehrmaligen versuchen nicht beschrieben werden. Details:{1}", cronJobsFileInfo, lastException);

                }


            }
            catch (Exception ex)
            {
                // Catches failures outside the retry loop and logs the affected job names joined
                // by commas.
                var jobNames = string.Empty;
                if (jobs != null && jobs.Count > 0)
                {
                    jobNames = jobs.Select(j => j.Entry.Name).Join(",");
                }
                this._log.ErrorFormat("Could not write cronjobs[{0}] to file {1}. Details:{2}", jobNames, cronJobsFileInfo.FullName, ex);
            }
        }
        /// <summary>
        /// Description
        /// This function retrieves all dvCronJob from a file in the program
        /// directory.
        /// </summary>
        public List<dvCronJob> GetCronJobs()
        {
            // Non-update mode: a file that cannot be decrypted or parsed gives an empty list.
            return GetCronJobs(false);
        }

        /// <summary>
        /// An unreadable file gives an empty list; for an update it throws instead, so the list
        /// written back does not drop the jobs the file holds.
        /// </summary>
        private List<dvCronJob> GetCronJobs(bool forUpdate)
        {
            var jobs = new List<dvCronJob>();
            try
            {
                // A missing file counts as no jobs, not as an error.
                var cronJobEntries = this.ReadCronJobs() ?? new List<dvCronJobEntry>();

                foreach (dvCronJobEntry cronJobEntry in cronJobEntries)
                {
                    jobs.Add(new dvCronJob(cronJobEntry));
                }
            }
            catch (Exception ex)
            {
                this._log.Error($"Error while reading cron jobs file 'cyravik.Admin.exe.crons' in program directory. Try to delete it and recreate your cron jobs/backups. Details:{ex}");
                if (forUpdate)
                {
                    // A bare throw keeps the original stack trace for callers such as SetCronJob
                    // and the constructor.
                    throw;
                }
            }

            return jobs;
        }

        /// <summary>
        /// Description This function starts a cron job by its ID.
        /// </summary>
        /// <param name="cronJobGuid"></param>
        /// <returns>Returns Cronjob object for this guid.</returns>
        internal dvCronJob StartCronJob(Guid cronJobGuid)
        {
            // Schedules a single extra run 3 seconds from now for a Backup or LicenseReactivation
            // job with this Guid, reusing its Guid and parameter. The stored entry is not changed.
            // An unknown Guid returns null and other types are returned without scheduling.
            IList<dvCronJob> jobs = this.GetCronJobs();

            var job = jobs.FirstOrDefault(j => j.Entry.Guid.Equals(cronJobGuid));
            if (job != null && (job.Entry.JobType == dvJobType.Backup || job.Entry.JobType == dvJobType.LicenseReactivation))
            {
                var jobSetup = new JobSetup();
                var jobConfiguration = new JobConfiguration<dvCronJob>();

                jobConfiguration.Setup(cfg =>
                {
                    cfg.JobId = job.Entry.Guid;
                    cfg.Parameter = job.Entry.Parameter;
                });

                // A time a few seconds ahead keeps the date in the future, so RunAtDateWaitSource
                // yields a wait.
                jobConfiguration.UseWaitSource(new RunAtDateWaitSource(DateTime.Now.AddSeconds(3)));

                jobConfiguration.SetupJob(_scheduler);
            }
            return job;
        }
        /// <summary>
        ///Description This function works like ChangeServerJob. 
        /// Adds a new job it if its new or changes an existing one, if the guid matches one.
        /// </summary>
        /// <param name="cronJob"></param>
        /// <returns></returns>
        public dvCronJob SetCronJob(dvCronJob cronJob)
        {
            // Update mode throws on an unreadable file, so the list written at the end cannot wipe
            // out jobs that only failed to load.
            IList<dvCronJob> jobs = this.GetCronJobs(true);

            dvCronJob newjob = null;
            dvCronJob oldjob = null;
            if (cronJob.Entry.Guid == Guid.Empty)
            {
                // CreateCronJob changes cronJob in place and returns it, so adding cronJob adds
                // the registered job with its new Guid.
                newjob = CreateCronJob(cronJob);
                jobs.Add(cronJob);
            }
            else
            {
                
                // Read before removal to keep the run history of the stored entry.
                oldjob = Instance.GetCronJobs(true).FirstOrDefault(j => j.Entry.Guid.Equals(cronJob.Entry.Guid));
                // Removes the old entry from the scheduler and rewrites the file without it. When
                // AddCronJob then runs UpdateNextRun, SaveCronJob finds no entry, and NextRun is
                // stored by the final write instead.
                RemoveCronJob(cronJob.Entry.Guid);

                newjob = AddCronJob(cronJob);

                // Run statistics come from the stored entry, so values sent with cronJob for these
                // fields are overwritten.
                newjob.Entry.RunCount = oldjob.Entry.RunCount;
                newjob.Entry.LastRunSuccessful = oldjob.Entry.LastRunSuccessful;
                newjob.Entry.LastRunStarted = oldjob.Entry.LastRunStarted;
                newjob.Entry.LastRunEnded = oldjob.Entry.LastRunEnded;
                newjob.Entry.LastSuccessfulRunStarted = oldjob.Entry.LastSuccessfulRunStarted;
                newjob.Entry.LastSuccessfulRunEnded = oldjob.Entry.LastSuccessfulRunEnded;

                // Read again because RemoveCronJob rewrote the file. The list from the first read
                // still holds the old entry and would store it twice.
                jobs = Instance.GetCronJobs(true);
                jobs.Add(newjob);
            }
            WriteCronJobs(jobs);
            // Both branches return the same object they changed, so this equals newjob.
            return cronJob;
        }
        /// <summary>
        /// Description This function removes a dvCronjobs with the specified ID.
        /// </summary>
        /// <param name="cronJobGuid"></param>
        /// <returns></returns>
        public dvCronJob RemoveCronJob(Guid cronJobGuid)
        {
            IList<dvCronJob> jobs = this.GetCronJobs();
            // First throws InvalidOperationException when no stored job has this Guid, so callers
            // must pass an existing id.
            var removedJob = jobs.Where(x => x.Entry.Guid == cronJobGuid).First();
            jobs.Remove(removedJob);
            try
            {
                // Scheduler errors are ignored, so the file is still rewritten without the job.
                _scheduler.RemoveJob(cronJobGuid);
            }
            catch (Exception)
            { }

            WriteCronJobs(jobs);
            return removedJob;
        }

        /// <summary>
        /// Compares names with current-culture, case-insensitive rules against the jobs read from
        /// the file.
        /// </summary>
        public bool CronJobExists(string name)
        {
            
            bool exists = false;
            List<dvCronJob> jobs = this.GetCronJobs();
            exists = jobs.Exists(x => x.Entry.Name.Equals(name,StringComparison.CurrentCultureIgnoreCase));
            return exists;
        }

        public dvCronJob GetCronJob(string name)
        {
            // Returns the first job whose name matches case-insensitively, or null when none does.
            return this.GetCronJobs().FirstOrDefault(j => j.Entry.Name.EqualsIgnoreCase(name));
        }
        #endregion
    }
}
