/*
 * Declares the statistics request and its wide response for the admin statistics route, which
 * accepts GET or POST. The request holds a session guid and an int system selector. The response
 * is a flat set of counters plus a list of background task entries, each pairing a task name with
 * its last run time. Every member has an explicit DataMember Order, so serializers that honour it
 * write ResponseStatus first and then the remaining members in order 10 through 32.
 */
namespace cyravik.Contract.Operations.Configuration
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using cyravik.Contract;
    using cyravik.Contract.Common;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    [Description("Gets statistics about system usage and health")]
    [Route("/admin_getstatistics", "GET,POST")]
    [DataContract()]
    public class Admin_GetStatistics : IRequiresDvSession
    {
        
        /// <summary>
        /// RegisteredSystem is a plain int, so when a caller leaves it out it arrives as 0.
        /// </summary>
        [DataMember(Order=10)]
        public int RegisteredSystem { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }

    [DataContract()]
    public class BackgroundTaskStatusInfo
    {
        [DataMember(Order = 10)]
        public string BackgroundTaskName { get; set; }

        /// <summary>
        /// DateTime is a value type, so an entry whose time is never set holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        [DataMember(Order = 11)]
        public DateTime LastRuntime { get; set; }
    }

    [DataContract()]
    public class Admin_GetStatisticsResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public int TotalObjectsCount { get; set; }
        
        [DataMember(Order=11)]
        public int TotalDocsCount { get; set; }
        
        [DataMember(Order=12)]
        public int ActiveUserSessionsCount { get; set; }
        
        [DataMember(Order=13)]
        public int ObjectMaintenanceQueueCount { get; set; }
        
        [DataMember(Order=14)]
        public int SecurityMaintenanceQueueCount { get; set; }
        
        [DataMember(Order=15)]
        public int IndexMaintenanceQueueCount { get; set; }
        
        [DataMember(Order=16)]
        public int NeedsFulltextIndexingQueueCount { get; set; }
        
        [DataMember(Order=17)]
        public int CurrentlyActiveUploads { get; set; }
        
        [DataMember(Order=18)]
        public int TotalVersionsCount { get; set; }
        
        /// <summary>
        /// Document space is sent as a string, not an int like the other totals, so its unit and
        /// format are whatever the server writes into it.
        /// </summary>
        [DataMember(Order=19)]
        public string TotalDocumentSpace { get; set; }
        
        [DataMember(Order=20)]
        public int MaxConcurrentUsersCount { get; set; }
        
        [DataMember(Order=21)]
        public int MaxConcurrentWorkflowUsersCount { get; set; }
        
        [DataMember(Order=22)]
        public int ActiveWorkflowUserSessionsCount { get; set; }
        
        [DataMember(Order=23)]
        public int MaxSystems { get; set; }
        
        /// <summary>
        /// This is a List, so it is null rather than empty when the server does not assign it, and
        /// readers should test for null before iterating.
        /// </summary>
        [DataMember(Order=24)]
        public List<BackgroundTaskStatusInfo> BackgroundTaskInfo { get; set; }
        
        [DataMember(Order=25)]
        public int WriteLockedObjectsCount { get; set; }
        
        [DataMember(Order=26)]
        public int MaxLicenses { get; set; }
        
        [DataMember(Order=27)]
        public int UsedLicenses { get; set; }
        
        [DataMember(Order=28)]
        public int TotalRunningWorkflows { get; set; }
        
        [DataMember(Order=29)]
        public int TotalWorkflowsWaitingForUserCompletion { get; set; }
        
        [DataMember(Order=30)]
        public int TotalWorkflowsInProcessingQueue { get; set; }
        
        [DataMember(Order=31)]
        public int TotalWorkflowsInProcessingState { get; set; }
        
        [DataMember(Order=32)]
        public int FulltextPropertyWriterQueueCount { get; set; }
        
        /// <summary>
        /// Order 1 keeps the status ahead of the counters; ServiceStack fills it with error details
        /// when the operation throws.
        /// </summary>
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
