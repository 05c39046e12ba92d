/*
 * Holds admin server settings as a data contract so that a DataContractSerializer can write them
 * out and read them back. It covers ports, the HTTPS alias, the database link, auto-profiler
 * values, colors, flags that suppress background tasks, maintenance-mode values, directories and
 * certificate file names. It has no logic, and every member is an auto-property. The DataMember
 * Order values set the order in which elements are written, ascending from 10 to 38.
 */
namespace cyravik.SetupUI
{
    using cyravik.Branding;
    using System;

    /// <summary>
    /// Only members marked DataMember take part in serialization. With no access modifier the class
    /// is internal, so only code in this assembly can name it.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    class AdminConfiguration
    {
        /// <summary>
        /// DataContractSerializer does not run a constructor on read, so an int or bool member that
        /// is absent from the input stays at 0 or false.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 10)]
        public int HttpPort { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 11)]
        public int HttpInfoPort { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 12)]
        public int HttpsPort { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 13)]
        public string HttpsAliasName { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 14)]
        public Guid DatabaseConnectionReference { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 15)]
        public string ConnectionName { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 16)]
        public string ConnectionString { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 18)]
        public string AutoProfilerServerUrl { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 19)]
        public int AutoProfilerInterval { get; set; }
        /// <summary>
        /// Being nullable, this can hold null, which is distinct from every real DateTime including
        /// MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 20)]
        public DateTime? NeedsRestart { get; set; }
        /// <summary>
        /// Color1 and Color2 are plain strings, and nothing in this class parses or checks their
        /// format.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 21)]
        public string Color1 { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 22)]
        public string Color2 { get; set; }
        /// <summary>
        /// Each Suppress flag is false unless set, and false is also what a read yields when the
        /// element is absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 23)]
        public bool SuppressHttpsBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 24)]
        public bool SuppressObjectBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 25)]
        public bool SuppressSecurityBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 26)]
        public bool SuppressIndexerBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 27)]
        public bool SuppressWorkflowPollerBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 28)]
        public bool SuppressPerformanceBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 29)]
        public bool SuppressDailyOptimizeBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 30)]
        public bool StartInMaintenanceMode { get; set; }
        /// <summary>
        /// MaintenancePassword is an ordinary string member and is serialized the same way as the
        /// others.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 31)]
        public string MaintenancePassword { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 32)]
        public string LogBaseDirectory { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 33)]
        public string DatabaseDirectory { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 34)]
        public int DatabasePort { get; set; }
        /// <summary>
        /// CrtFile and KeyFile are plain strings with no checks here.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Order = 35)]
        public string CrtFile { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 36)]
        public string KeyFile { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 37)]
        public bool SuppressDigitalSignatureBackgroundTask { get; set; }
        [System.Runtime.Serialization.DataMember(Order = 38)]
        public bool SuppressServerEventsBackgroundTask { get; set; }
    }
}
