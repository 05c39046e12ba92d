/*
 * Describes one installed product as reported to the admin side: its folders and executable, its
 * running, installed and data versions, its state, service details, process id and start time, its
 * current configuration and its licenses. The DataMember orders leave gaps at 18–19 and 29 between
 * these groups.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoInstalledProduct
    {
        [DataMember(Order = 10)]
        public Common.dvProductType InstalledProductType { get; set; }

        [DataMember(Order = 11)]
        public string FolderName { get; set; }

        [DataMember(Order = 12)]
        public string FullFolderName { get; set; }

        [DataMember(Order = 13)]
        public string FullExePathName { get; set; }

        /// <summary>
        /// Keeps three separate version strings; this class neither parses nor compares them.
        /// </summary>
        [DataMember(Order = 14)]
        public string RunningVersion { get; set; }

        [DataMember(Order = 15)]
        public string InstalledVersion { get; set; }

        [DataMember(Order = 16)]
        public string DataVersion { get; set; }

        [DataMember(Order = 17)]
        public Common.dvProductState State { get; set; }

        [DataMember(Order = 20)]
        public bool InstalledAsService { get; set; }

        [DataMember(Order = 21)]
        public string ServiceName { get; set; }

        [DataMember(Order = 22)]
        public string ServiceDisplayName { get; set; }

        [DataMember(Order = 23)]
        public Common.dvProductStartType ServiceStartType { get; set; }

        [DataMember(Order = 24)]
        public string ServiceUser { get; set; }

        [DataMember(Order = 25)]
        public bool ServiceRunning { get; set; }

        [DataMember(Order = 26)]
        public int Pid { get; set; }

        [DataMember(Order = 27)]
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// NeedsRestart has the same name and nullable DateTime type as
        /// dtoProductConfiguration.NeedsRestart.
        /// </summary>
        [DataMember(Order = 28)]
        public DateTime? NeedsRestart { get; set; }

        /// <summary>
        /// Nests a full dtoProductConfiguration, so serializing this object also serializes that
        /// configuration, including its ConnectionString and MaintenancePassword.
        /// </summary>
        [DataMember(Order = 30)]
        public dtoProductConfiguration CurrentConfiguration { get; set; }

        [DataMember(Order = 31)]
        public List<dtoLicenseContainer> Licenses { get; set; }
    }
}
