/*
 * Defines the admin-side data shapes: a backup run with its per-product instructions, cron job
 * entries and their parameters, file system listing entries, the product being backed up, and
 * event args for progress messages. A dvBackup holds a list of dvProductBackupInstruction. Each
 * instruction points to one dvBackupProduct, so a backup nests as run, then instruction, then
 * product. Only dvBackupProduct's version properties and AdminInformationEventArgs' constructor
 * contain logic; the other members are plain properties.
 */
using System;
using System.Collections.Generic;
using ServiceStack;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Common;

namespace cyravik.AdminContract.Common
{
    public class dvBackup
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public DateTime Started { get; set; }
        public DateTime Ended { get; set; }
        public bool Successful { get; set; }
        public string BackupName { get; set; }
        public string TargetFolder { get; set; }
        public string ArchivFolder { get; set; }
        public string TempFolder { get; set; }
        public string TargetFilename { get; set; }
        public int Parts { get; set; }
        public int PartSize { get; set; }
        /// <summary>
        /// Both retention limits are nullable, so a backup may carry either limit, both or neither.
        /// </summary>
        public int? BackupsToSave { get; set; }
        public int? MaximumBackupAgeInDays { get; set; }
        public List<dvProductBackupInstruction> Instructions { get; set; }
    }
    public class dvCronJobParameter
    {
        public int Id { get; set; }
        public string Guid { get; set; }
        public Dictionary<string, string> Values { get; set; }
    }
    public class dvCronJobEntry
    {
        /// <summary>
        /// The job entry keeps its Guid as a System.Guid value, while dvBackup and
        /// dvCronJobParameter keep theirs as strings.
        /// </summary>
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public int RunCount { get; set; }
        public string Cron { get; set; }
        public dvJobType JobType { get; set; }
        public string Parameter { get; set; }
        /// <summary>
        /// The last-run, last-successful-run and next-run fields are nullable, so an entry can
        /// exist with no run recorded or scheduled.
        /// </summary>
        public bool? LastRunSuccessful { get; set; }
        public DateTime? LastRunStarted { get; set; }
        public DateTime? LastRunEnded { get; set; }
        public DateTime? LastSuccessfulRunStarted { get; set; }
        public DateTime? LastSuccessfulRunEnded { get; set; }
        public DateTime? NextRun { get; set; }
    }
    public class dvFileSystemEntry
    {
        public string Fullpath { get; set; }
        public string Name { get; set; }
        public bool IsFolder { get; set; }
        public DateTime Created { get; set; }
    }
    public class dvProductBackupInstruction
    {
        public int Id { get; set; }
        public int Backupid { get; set; }
        public DateTime Started { get; set; }
        public DateTime Ended { get; set; }
        public bool Successful { get; set; }
        public dvBackupProduct BackupProduct { get; set; }
        public bool IncludeData { get; set; }
        public bool IncludeDocs { get; set; }
        public bool IncludeLicenses { get; set; }
        public bool IncludeConfiguration { get; set; }
        public dtoDatabaseConnection DatabaseConnection { get; set; }
    }

    public class dvBackupProduct
    {
        public dvProductType InstalledProductType { get; set; }
        public string FolderName { get; set; }
        public string FullFolderName { get; set; }
        public string FullExePathName { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Splits Version on dots and converts the first part to an integer, so "5.2.1" gives 5. A
        /// null Version gives -1, and a non-numeric first part makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        public int VersionMajor
        {
            get
            {
                if (Version != null)
                {
                    return Convert.ToInt32(Version.Split('.')[0]);
                }
                return -1;
            }
        }
        /// <summary>
        /// Works like VersionMajor but reads the second part, so "5.2.1" gives 2 and a null Version
        /// gives -1. A Version without a dot, such as "5", splits into one element, so index 1
        /// throws IndexOutOfRangeException.
        /// </summary>
        public int VersionMinor
        {
            get
            {
                if (Version != null)
                {
                    return Convert.ToInt32(Version.Split('.')[1]);
                }
                return -1;
            }
        }
        public bool InstalledAsService { get; set; }
        public string ServiceName { get; set; }
        public string ServiceDisplayName { get; set; }
        public dvProductStartType ServiceStartType { get; set; }
        public dvBackupInstruction ServerBackupInstruction { get; set; }
        public string ServiceUser { get; set; }
    }

    public class AdminInformationEventArgs : EventArgs
    {
        /// <summary>
        /// Stamps the local creation time and starts Progress at 0. MessageType, OperationType and
        /// ProductType stay null until a caller sets them.
        /// </summary>
        public AdminInformationEventArgs() : base()
        {
            Datetime = DateTime.Now;
            Progress = 0;
        }
        public int Progress { get; set; }
        public GlobalInformationEventMessageType? MessageType { get; set; }
        public string Message { get; set; }
        public GlobalInformationEventOperationType? OperationType { get; set; }
        public DateTime Datetime { get; set; }
        public dvProductType? ProductType { get; set; }
        public string ProductFolder { get; set; }
    }
}
