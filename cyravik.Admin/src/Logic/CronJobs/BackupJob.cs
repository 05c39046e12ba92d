/*
 * Runs a configured backup as a cron job and then prunes older backups that share its name. Each
 * trigger deserializes the job's config into a dvBackup. It starts a BackupInstance through
 * BackupManager only when the manager is Ready, then blocks the worker by polling a flag until the
 * instance raises its finished event. The finished handler stores the result, then deletes backups
 * beyond a count or older than an age, depending on BackupsToSave and MaximumBackupAgeInDays.
 * Backups are found through their JSON report files in the backup archive path and are handled
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ServiceStack;

using cyravik.AdminContract.Common;
using cyravik.Admin.Logic.Backup;

namespace cyravik.Admin.Logic.CronJobs
{
    public class BackupJob : CronJobInstance
    {
        #region private members

        /// <summary>
        /// Set from Config at the start of each run. OnBackupFinished later reads its name and
        /// retention settings to choose which backups to prune.
        /// </summary>
        private cyravik.AdminContract.Common.dvBackup _backup;
        /// <summary>
        /// Volatile because DoWork polls it in a loop while OnBackupFinished sets it, so the loop
        /// reads the latest value even if the handler runs on another thread.
        /// </summary>
        private volatile bool _finished = false;
        /// <summary>
        /// Copied into e.Result once the polling loop in BackupJob_DoWork ends.
        /// </summary>
        private bool _successful = false;

        /// <summary>
        /// Logging object.
        /// </summary>
        protected log4net.ILog _log = log4net.LogManager.GetLogger(typeof(CronJobManager));

        #endregion

        #region construction

        public BackupJob(string config, dvCronJobEntry entry) : base(config, entry)
        {
            // All work happens in this handler, which is subscribed once per job object.
            DoWork += BackupJob_DoWork;
        }

        #endregion

        #region private methods

        private void BackupJob_DoWork(object sender, CronJobDoWorkEventArgs e)
        {
            // Config is parsed again on every run, so a changed job parameter takes effect at the
            // next trigger.
            _backup = Config.FromJson<dvBackup>();
            // The backup Id is the number of runs CronJobManager has recorded so far, because
            // CronJobExecuted increments RunCount after each run. A job with RunCount 4 produces a
            // backup with Id 4.
            _backup.Id = Entry.RunCount;

            // In any other state the run is skipped: e.Result stays unset and nothing is queued
            // for later.
            if (BackupManager.Instance.OperationState == Contract.Common.BackupManagerOperationState.Ready)
            {
                BackupInstance bInstance = BackupManager.Instance
                    .GenerateBackupInstance(_backup);
                // Both handlers are attached before Start, so no progress or finish event is
                // missed.
                bInstance.BackupFinishedEvent += OnBackupFinished;
                bInstance.BackupInformationEvent += OnBackupProgress;

                // Reset just before Start, so a true value left by an earlier run on this object
                // cannot end the wait at once.
                _finished = false;
                bInstance.Start();

                // Blocks this worker and checks once a second. The wait ends only when
                // OnBackupFinished sets _finished, so the result can arrive up to a second after
                // the backup ends.
                while (!_finished)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                e.Result = _successful;
            }
        }

        void OnBackupProgress(object sender, cyravik.AdminContract.Common.AdminInformationEventArgs e)
        {
            // Forwards the backup's progress value unchanged to the cron job's own progress
            // reporting.
            ReportProgress(e.Progress);
        }


        /// <summary>
        /// Marks the run as finished and then applies retention to all backups with this job's
        /// backup name. When both MaximumBackupAgeInDays and BackupsToSave are 0, nothing is
        /// deleted.
        /// </summary>
        void OnBackupFinished(object sender, BackupFinishedEventArgs e)
        {
            _finished = true;
            _successful = e.Successful;
            // The list is sorted by Started, newest first, or is null if the archive directory
            // could not be read.
            List<KeyValuePair<string, dvBackup>> allBackUps = GetAllBackups(this._backup, this.Entry);
            string lastSuccessfulBackupKey = null;
            if (allBackUps != null && allBackUps.Count > 0)
            {
                if (allBackUps.Exists(b => b.Value.Successful))
                {
                    // Because the list is newest first, this key is the newest successful backup,
                    // which count-based pruning keeps.
                    lastSuccessfulBackupKey = allBackUps.First(b=>b.Value.Successful).Key;
                }
            }

            // Both settings are nullable, so a null value is not 0 here and leads into one of the
            // pruning branches below.
            if (this._backup.MaximumBackupAgeInDays == 0 && this._backup.BackupsToSave == 0)
            {
                return;
            }
            //Each Key is the filename of the dvBackup(json). To delete the backup files e.g. the .z* and .dvBackup files we have to cleanup the
                //files in the backup directory
                if (this._backup.MaximumBackupAgeInDays == null || this._backup.MaximumBackupAgeInDays <= 0)
                {

                    // Count mode applies when the age is null or not positive. With BackupsToSave
                    // null it keeps 7 backups. With BackupsToSave 0 (and age null) every backup
                    // except the newest successful one is deleted.
                    int backupsToSave = 7;
                    if (this._backup.BackupsToSave != null)
                    {
                        backupsToSave = (int)this._backup.BackupsToSave;
                    }

                    if (allBackUps != null && allBackUps.Count > 0)
                    {

                        // Skip keeps the newest backupsToSave entries. With 10 backups and
                        // backupsToSave 7, the 3 oldest are deleted.
                        foreach (var backupFile in allBackUps.Skip(backupsToSave))
                        {
                            try
                            {
                                //do not delete the last successful backup.
                                if (!lastSuccessfulBackupKey.EndsWithIgnoreCase(backupFile.Key))
                                {
                                    // Deletes the archive files in the backup's target folder and
                                    // then the folder itself.
                                    CleanupBackupDirectory(backupFile.Value.TargetFolder);
                                    //Delete the .json files with the backup reports
                                    string backupNamePrefix = Path.GetFileNameWithoutExtension(backupFile.Key);
                                    // Report files share the key's file name as a prefix. A key of
                                    // Daily.json matches Daily.json and Daily_log.json in the same
                                    // folder.
                                    var reportFiles = Directory.GetFiles(Path.GetDirectoryName(backupFile.Key), backupNamePrefix + "*.json");
                                    foreach (var reportFile in reportFiles)
                                    {
                                    File.Delete(reportFile);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure on one backup is logged and the loop moves on to the
                                // next one.
                                _log.Error("Error while cleaning old backup files. Details:",ex);
                            }
                        }
                    }
                }
                else
                {
                    // Age mode: 14 days gives a span of 14 days. A backup started 15 days ago
                    // gives Started + 14 days, which is earlier than now, so it is deleted.
                    var maximumAge = new TimeSpan((int)this._backup.MaximumBackupAgeInDays, 0, 0, 0);
                    if (allBackUps != null && allBackUps.Count > 0)
                    {
                        foreach (var backupFile in allBackUps)
                        {
                            try
                            {
                                // Every matching backup is checked here, the newest successful one
                                // included. Only the key JSON file is removed alongside the
                                // folder.
                                if ((backupFile.Value.Started.Add(maximumAge)) < DateTime.Now)
                                {
                                    CleanupBackupDirectory(backupFile.Value.TargetFolder);
                                    File.Delete(backupFile.Key);
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.Error("Error while cleaning old backup directory. Details:", ex);
                            }
                        }
                    }
                }
            
        }
        /// <returns>KeyValuePairs: key = filename, value= dvBackup .</returns>
        private List<KeyValuePair<string, dvBackup>> GetAllBackups(dvBackup backup, dvCronJobEntry entry)
        {
            // Reads every .json file in the archive path except those whose name ends in _log. It
            // keeps a file when its name ends with the backup name plus .json, or when its
            // deserialized BackupName matches, both compared case-insensitively. A file that
            // cannot be read or parsed is skipped silently.
            try
            {
                DirectoryInfo backupArchivePathInfo = new DirectoryInfo(BackupManager.GetBackupArchivePath());
                var keyValuePairs = new List<KeyValuePair<string, dvBackup>>();
                // Files ending in _log hold run logs rather than dvBackup data, so they are
                // excluded before parsing.
                var jsonFiles = backupArchivePathInfo.GetFiles("*.json").Where(f=> !Path.GetFileNameWithoutExtension(f.FullName).EndsWithIgnoreCase("_log")).ToList();

                foreach (var jsonFile in jsonFiles)
                {
                    try
                    {
                        var backupString = jsonFile.FullName.ReadAllText();
                        var isMatch = false;
                        var deserializedBackup = backupString.FromJson<cyravik.AdminContract.Common.dvBackup>();
                        isMatch = jsonFile.FullName.EndsWithIgnoreCase(backup.BackupName + ".json");
                        isMatch = isMatch || deserializedBackup.BackupName.EqualsIgnoreCase(backup.BackupName);
                        if (isMatch)
                        {
                            keyValuePairs.Add(new KeyValuePair<string, dvBackup>(jsonFile.FullName, deserializedBackup));
                        }
                    }
                    catch(Exception)
                    { }
                }
                // Newest first: OnBackupFinished relies on this order for Skip and for finding the
                // newest successful backup.
                return keyValuePairs.OrderByDescending(x => x.Value.Started).ToList();
            }
            catch (Exception)
            {}
            // Null is returned only when listing the archive directory fails, and callers check
            // for it.
            return null;
        }
        /// <summary>
        /// Deletes archive, temp and log files, recurses into subfolders, then deletes the folder.
        /// DirectoryInfo.Delete without arguments needs an empty folder, so leftover files of other
        /// types make it throw. The method then returns false, as it does for a folder that does
        /// not exist.
        /// </summary>
        private bool CleanupBackupDirectory(string targetDiretory)
        {
            bool cleanupSuccessful = true;
            // The pattern *.z* matches any extension starting with z, such as .zip or .z01.
            string[] filesTypesToDelete = { "*.z*", "*.dvBackup", "*.dvServerBackup", "*.tmp", "*.log" };
            var backupDir = new DirectoryInfo(targetDiretory);
            try
            {
                if (backupDir.Exists)
                {
                    foreach (var fileType in filesTypesToDelete)
                    {
                        // ExecAll is a ServiceStack extension that runs the delete on each
                        // matching file.
                        backupDir.GetFiles(fileType).ExecAll(f => f.Delete());
                    }

                    foreach (var dir in backupDir.GetDirectories())
                    {
                        cleanupSuccessful &= CleanupBackupDirectory(dir.FullName);
                    }
                    backupDir.Delete();
                    return true;
                }
            }
            catch (Exception)
            { }
            return false;
        }
        #endregion

    }
}
