/*
 * Holds a product's runtime configuration: ports, database connection, switches that suppress
 * background tasks, maintenance settings, directories, certificate files, logging and the
 * expression-evaluator choice. ProductConfigurationHelper stores it as JSON in the settings file,
 * optionally encrypted. Members carry DataMember orders from 10 to 52, with 42 and 44 unused.
 * SupportDeprecatedTLS is declared last but has Order 46, so in ordered formats it sits between
 * SkipPageRotation (45) and UseDeprecatedSpringExpressionEngine (47).
 */
using System;
using System.Runtime.Serialization;
using SymCryptoProvider = cyravik.AdminContract.Configuration.SymmetricCryptoProvider;
using SymCryptoHelper = cyravik.AdminContract.Configuration.SymmetricCryptoHelper;
using cyravik.AdminContract.Common;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoProductConfiguration
    {
        [DataMember(Order = 10)]
        public int HttpPort { get; set; }

        [DataMember(Order = 11)]
        public int HttpInfoPort { get; set; }

        [DataMember(Order = 12)]
        public int HttpsPort { get; set; }

        [DataMember(Order = 13)]
        public string HttpsAliasName { get; set; }

        /// <summary>
        /// DatabaseConnectionReference is a Guid value, so it holds Guid.Empty when unset.
        /// </summary>
        [DataMember(Order = 14)]
        public Guid DatabaseConnectionReference { get; set; }

        [DataMember(Order = 15)]
        public string ConnectionName { get; set; }

        [DataMember(Order = 16)]
        public string ConnectionString { get; set; }

        [DataMember(Order = 17)]
        public dvDatabaseEngine ConnectionDatabaseEngine { get; set; }

        [DataMember(Order = 18)]
        public string AutoProfilerServerUrl { get; set; }

        [DataMember(Order = 19)]
        public int AutoProfilerInterval { get; set; }

        [DataMember(Order = 20)]
        public DateTime? NeedsRestart { get; set; }

        [DataMember(Order = 21)]
        public string Color1 { get; set; }

        [DataMember(Order = 22)]
        public string Color2 { get; set; }

        /// <summary>
        /// Every Suppress* boolean defaults to false on a new instance. It stays false when the
        /// stored JSON leaves it out.
        /// </summary>
        [DataMember(Order = 23)]
        public bool SuppressHttpsBackgroundTask { get; set; }

        [DataMember(Order = 24)]
        public bool SuppressObjectBackgroundTask { get; set; }

        [DataMember(Order = 25)]
        public bool SuppressSecurityBackgroundTask { get; set; }

        [DataMember(Order = 26)]
        public bool SuppressIndexerBackgroundTask { get; set; }

        [DataMember(Order = 27)]
        public bool SuppressWorkflowPollerBackgroundTask { get; set; }

        [DataMember(Order = 28)]
        public bool SuppressPerformanceBackgroundTask { get; set; }

        [DataMember(Order = 29)]
        public bool SuppressDailyOptimizeBackgroundTask { get; set; }

        [DataMember(Order = 30)]
        public bool StartInMaintenanceMode { get; set; }

        /// <summary>
        /// MaintenancePassword is a plain string in this object. Only the whole-file encryption in
        /// ProductConfigurationHelper covers it on disk.
        /// </summary>
        [DataMember(Order = 31)]
        public string MaintenancePassword { get; set; }

        [DataMember(Order = 32)]
        public string LogBaseDirectory { get; set; }

        [DataMember(Order = 33)]
        public string TempDirectory { get; set; }

        [DataMember(Order = 34)]
        public string DatabaseDirectory { get; set; }

        [DataMember(Order = 35)]
        public int DatabasePort { get; set; }

        [DataMember(Order = 36)]
        public string CrtFile { get; set; }

        [DataMember(Order = 37)]
        public string KeyFile { get; set; }

        [DataMember(Order = 38)]
        public bool SuppressDigitalSignatureBackgroundTask { get; set; }

        [DataMember(Order = 39)]
        public bool SuppressServerEventsBackgroundTask { get; set; }

        [DataMember(Order = 40)]
        public bool SuppressPreviewFileStorage { get; set; }
        
        [DataMember(Order = 41)]
        public string LogLevel { get; set; }

        /// <summary>
        /// RunningInAzure is nullable, so a stored configuration can leave it unset, which is
        /// distinct from false.
        /// </summary>
        [DataMember(Order = 43)]
        public bool? RunningInAzure { get; set; }

        [DataMember(Order = 45)]
        public bool SkipPageRotation { get; set; }

        /// <summary>
        /// This setting is deprecated and will be removed in the future.
        /// </summary>
        [Obsolete("Use new setting 'SelectedExpressionEvaluator' instead. This setting is deprecated and will be removed in the future.")]
        [DataMember(Order = 47)]
        public bool UseDeprecatedSpringExpressionEngine { get; set; }
        
        [DataMember(Order = 48)]
        public string ForceDatabaseVersion { get; set; }

        [DataMember(Order = 49)]
        public bool UseBufferedRequestStreams { get; set; }

        [DataMember(Order = 50)]
        public string CorsOrigins { get; set; }

        [DataMember(Order = 51)]
        public bool IgnoreClientConnectionIssues { get; set; }

        /// <summary>
        /// SelectedExpressionEvaluator holds the evaluator choice as a dvConditionEvaluator enum
        /// value.
        /// </summary>
        [DataMember(Order = 52)]
        public dvConditionEvaluator SelectedExpressionEvaluator { get; set; }

        /// <summary>
        /// Unlike the other booleans, SupportDeprecatedTLS starts at true through its initializer.
        /// It keeps true after deserialization when the input lacks the field and the deserializer
        /// leaves absent members untouched.
        /// </summary>
        [DataMember(Order = 46)]
        public bool SupportDeprecatedTLS { get; set; } = true;
    }
}
