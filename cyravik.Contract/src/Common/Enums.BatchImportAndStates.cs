using System;

namespace cyravik.Contract.Common
{
    /// <summary>
    /// This enumeration is used to define the type of a message
    /// that is transmitted via the GlobalInformationEvent.
    /// </summary>
    public enum GlobalInformationEventMessageType
    {
        /// <summary>
        /// If GlogalInformationEventMessageType.INFO is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that a general
        /// informational message is transmitted via
        /// GlobalInformationEventMessage class
        /// </summary>
        INFO,
        /// <summary>
        /// If GlogalInformationEventMessageType.STEP is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that a general
        /// information about progress step is transmitted via
        /// GlobalInformationEventMessage class
        /// </summary>
        STEP,

        /// <summary>
        /// If GlogalInformationEventMessageType.PROGRESS is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that a general
        /// about progress message is transmitted via
        /// GlobalInformationEventMessage class
        /// </summary>
        PROGRESS,
        /// <summary>
        /// If GlogalInformationEventMessageType.WARN is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that a general
        /// warning is transmitted via
        /// GlobalInformationEventMessage class
        /// </summary>
        WARN,
        /// <summary>
        /// If GlogalInformationEventMessageType.ERROR is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that a general
        /// error occurrs and is transmitted via
        /// GlobalInformationEventMessage class
        /// </summary>
        ERROR,
        /// <summary>
        /// If GlogalInformationEventMessageType.Debug is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that a general
        /// debug message is transmitted via
        /// GlobalInformationEventMessage class
        /// </summary>
        DEBUG,
        /// <summary>
        /// If GlogalInformationEventMessageType.CONNECTION_STATE is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that
        /// the connection status changed
        /// </summary>
        CONNECTION_STATE,
        /// <summary>
        /// If GlogalInformationEventMessageType.DATABASE_MANAGER_OPERATION_STATE is
        /// added to the enumeration, the GlogalInformationEvent
        /// SomethingHappend function tells the host that
        /// the internal DatabaseManager operation status changed
        /// </summary>
        DATABASE_MANAGER_OPERATION_STATE,
        /// <summary>
        /// If GlogalInformationEventMessageType.INSTALL_MANAGER_STATE
        /// has been used the global information event has been triggerd
        /// to inform about a event in the InstallManager.
        /// The message contains a InstallManagerOperationState value
        /// </summary>
        INSTALL_MANAGER_STATE,
        /// <summary>
        /// If GlobalInformationEventMessageType.BACKUP_MANAGER_STATE has been used the
        /// global information event has been triggered to inform about an event in the
        /// BackupManager.
        /// </summary>
        BACKUP_MANAGER_STATE,

        /// <summary>
        /// Will be sent by the end of a running operation.
        /// Data has to contain the GlobalInformationEventOperationType of the operation.
        /// </summary>
        FINISH
    }

    /// <summary>
    /// This enumeration is used by GlobalInformationEvent
    /// to send information about the operation the message
    /// belong to. It can be used like:
    /// GlogalInformationEvent.SomethingHappend(new GlobalInformationEventMessage("Operation started", GlobalInformationEventOperationType.UPGRADE);
    /// </summary>
    public enum GlobalInformationEventOperationType
    {
        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Upgrade process.
        /// </summary>
        UPGRADE,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Installation process.
        /// </summary>
        INSTALL,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Backup process.
        /// </summary>
        BACKUP,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Database Backup process.
        /// </summary>
        BACKUP_DATABASE,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Restore process.
        /// </summary>
        RESTORE,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Database Restore process.
        /// </summary>
        RESTORE_DATABASE,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Database Update process.
        /// </summary>
        UPDATE_DATABASE,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Installation Assistant process
        /// </summary>
        INSTALL_ASSISTANT,
        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Cluster Backup process.
        /// </summary>
        CLUSTER_BACKUP,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Database status get process.
        /// </summary>
        STATUS,

        /// <summary>
        /// If this element of
        /// GlobalInformationEventOperationType has been used
        /// to create a new GlogalInformationEventMessage object,
        /// the host application can determine then that the message
        /// belongs to the Index Transfer process.
        /// </summary>
        TRANSFER_INDEX

    }

    /// <summary>
    /// From Import_Name (103) on, the member names differ from their StringValue texts; for
    /// example, Import_Name carries "Level" and Import_Owner carries "Exception". Anything reading
    /// the attribute gets the string, not the member name.
    /// </summary>
    public enum dvBatchImportLogField
    {
        /// <summary>
        /// Empty is 0, the value a missing or uninitialized field takes; the real fields start at
        /// 100.
        /// </summary>
        [StringValue("")]
        Empty = 0,
        [StringValue( "Batchimportlogid" )]
        Import_Batchimportlogid = 100,
        [StringValue( "Batchimportsession" )]
        Import_Batchimportsession = 101,
        [StringValue( "Eventdate" )]
        Import_Eventdate = 102,
        [StringValue( "Level" )]
        Import_Name = 103,
        [StringValue( "Action" )]
        Import_Tagname = 104,
        [StringValue( "Message" )]
        Import_Datecreated = 105,
        [StringValue( "Exception" )]
        Import_Owner = 106,
        [StringValue( "Originalfilename" )]
        Import_Ownername = 107,
        [StringValue( "Objectid" )]
        Import_Server = 108,
    }

    /// <summary>
    /// Values run from 100 to 118 without gaps. Each StringValue matches the member name minus the
    /// Import_ prefix.
    /// </summary>
    public enum dvBatchImportField
    {
        [StringValue( "" )]
        Empty = 0,
        [StringValue( "Batchimportid" )]
        Import_Batchimportid = 100,
        [StringValue( "Batchimportguid" )]
        Import_Batchimportguid = 101,
        [StringValue( "Systemreference" )]
        Import_Systemreference = 102,
        [StringValue( "Name" )]
        Import_Name = 103,
        [StringValue( "Tagname" )]
        Import_Tagname = 104,
        [StringValue( "Datecreated" )]
        Import_Datecreated = 105,
        [StringValue( "Owner" )]
        Import_Owner = 106,
        [StringValue( "Ownername" )]
        Import_Ownername = 107,
        [StringValue( "Server" )]
        Import_Server = 108,
        [StringValue( "Path" )]
        Import_Path = 109,
        [StringValue( "Filename" )]
        Import_Filename = 110,
        [StringValue( "Status" )]
        Import_Status = 111,
        [StringValue( "Comment" )]
        Import_Comment = 112,
        [StringValue( "Usercommented" )]
        Import_Usercommented = 113,
        [StringValue( "Commentedusername" )]
        Import_Commentedusername = 114,
        [StringValue("Datecommented")]
        Import_Datecommented = 115,
        [StringValue( "Userresolved" )]
        Import_Userresolved = 116,
        [StringValue( "Resolvedusername" )]
        Import_Resolvedusername = 117,
        [StringValue("Dateresolved")]
        Import_Dateresolved = 118,
    }

    /// <summary>
    /// Import state flags
    /// </summary>
    [Flags]
    public enum dvBatchImportStatusEnum
    {
        /// <summary>
        /// CREATED is 0, so (status &amp; CREATED) == CREATED and HasFlag(CREATED) are true for
        /// every status. Test it with == instead.
        /// </summary>
        CREATED = 0,
        /// <summary>
        /// UPLOADED (2) is listed before UPLOAD_RUNNING (1); the numbers, not the listing order,
        /// define the bits.
        /// </summary>
        UPLOADED = 2,
        UPLOAD_RUNNING = 1,
        UPLOAD_ABORTED = 4,
        EXTRACTION_STARTED = 8,
        EXTRACTION_SUCCESSFUL = 16,
        EXTRACTION_ABORTED = 32,
        IMPORT_RUNNING = 64,
        IMPORT_SUCCESSFUL = 128,
        IMPORT_ERROR = 256,
        IMPORT_ABORTED = 512,
        IMPORT_RESOLVED = 1024,
        IMPORT_WARNING = 2048,
        AUTOPROFILER_WARNING = 4096,
        AUTOPROFILER_ERROR = 8192,
        FINISHED = 16384,

        /// <summary>
        /// 32767 is bits 0 to 14, covering every single flag above. A new flag needs this value
        /// raised.
        /// </summary>
        GROUP_ALL = 32767,
        /// <summary>
        /// GROUP_SUCCESSFUL and GROUP_RESOLVED share their numbers with IMPORT_SUCCESSFUL and
        /// IMPORT_RESOLVED. ToString or Enum.GetName may therefore return either name for 128 or
        /// 1024.
        /// </summary>
        GROUP_SUCCESSFUL = 128,
        /// <summary>
        /// 73 = UPLOAD_RUNNING (1) + EXTRACTION_STARTED (8) + IMPORT_RUNNING (64).
        /// </summary>
        GROUP_PROGRESS = 73,
        GROUP_RESOLVED = 1024,
        /// <summary>
        /// 8996 = UPLOAD_ABORTED (4) + EXTRACTION_ABORTED (32) + IMPORT_ERROR (256) +
        /// IMPORT_ABORTED (512) + AUTOPROFILER_ERROR (8192).
        /// </summary>
        GROUP_ERROR = 8996,
        /// <summary>
        /// 6144 = IMPORT_WARNING (2048) + AUTOPROFILER_WARNING (4096). HasFlag on a group requires
        /// all of its bits; an any-of test needs (status &amp; group) != 0.
        /// </summary>
        GROUP_WARNING = 6144,
    }

    public enum dvBatchImportUserType
    {
        /// <summary>
        /// Normal is 0, so an unset value reads as Normal.
        /// </summary>
        Normal = 0,
        Global = 1
    }

    public enum dvBatchimportSetDownloadType
    {
        /// <summary>
        /// Original is 0, so an unset value reads as Original.
        /// </summary>
        Original = 0,
        ImportErrors = 1,
        AutoprofilerErrors = 2,
        /// <summary>
        /// 3 equals ImportErrors + AutoprofilerErrors, but without [Flags] it is a value of its
        /// own, not a combination.
        /// </summary>
        AllErrors = 3
    }

    /// <summary>
    /// This enumeration defines which objects should be returned when
    /// using the BrowseObjects or BrowseFolder method.
    /// </summary>
    [Flags]
    public enum dvBrowseMode
    {
        /// <summary>
        /// Returns all object types that exist in the repository
        /// </summary>
        Default = 0,

        /// <summary>
        /// Returns all object types that are not within the root folder
        /// and are not users or predefined groups
        /// </summary>
        ExcludeUsersAndGroupsInRoot = 0x1,

        /// <summary>
        /// Returns only users and predefined groups that are direct childs
        /// of the root folder 
        /// </summary>
        OnlyUsersAndGroupsInRoot = 0x2,

        /// <summary>
        /// The results will be enhanced with the set of deleted items
        /// since this items are normally filtered in there
        /// flag them for deletion
        /// </summary>
        ExcludeItemsWithDeleteFlag = 0x4,

        /// <summary>
        /// Only displays documents
        /// </summary>
        DocumentsOnly = 0x8,
        
        /// <summary>
        /// Only shows published documents
        /// </summary>
        ApprovedOnly = 0x10,
        FilteredOnesAreLinks = 0x20,
        IncludeSystemContainers = 0x40,
        Recycle = 0x80,
        ShowDeleted = 0x100,
        ShowFolders = 0x200,
        ConcatRootFolders = 0x400,
        ShowObjects = 0x800,
        InitialBrowse = 0x1000,
        Children = 0x2000,
        Search = 0x4000

    }

    /// <summary>
    /// The DatabaseEngine enumeration defines different types of DatabaseEngines that can be
    /// used to create a DatabaseManager object that can do different things during different
    /// actions
    /// </summary>
    public enum DatabaseEngine
    { 
        /// <summary>
        /// No specific DataManagerType has been set
        /// </summary>
        None,

        /// <summary>
        /// MSSQL as database/data source
        /// </summary>
        MSSQL,

        /// <summary>
        /// Create a database manager for the Postgresql and let it
        /// use Npgsql.
        /// </summary>
        PostgreSQL_Native
    }

    /// <summary>
    /// BackupOperationState is a enumeration o different types of
    /// operation states that can describe what the BackupManager
    /// is doing by the time.
    /// </summary>
    public enum BackupManagerOperationState
    {
        /// <summary>
        /// BackupManager is ready and can do a process.
        /// All necessary files are loaded.
        /// </summary>
        Ready = 0,
        /// <summary>
        /// Backup is currently in proceed
        /// </summary>
        Backup = 1,
        /// <summary>
        /// Restore is currently in proceed
        /// </summary>
        Restore = 2,
        /// <summary>
        /// The backup manager operation has been broken and an error occurred
        /// </summary>
        Error = 3
    }

    /// <summary>
    /// User workflow setting!
    /// </summary>
    public enum WorkflowUserStatus
    {
        /// <summary>
        /// No user workflow setting
        /// </summary>
        None = 0,

        /// <summary>
        /// Licensed workflow user
        /// </summary>
        LicensedWorkflowUser = 1,

        /// <summary>
        /// Not licensed workflow user
        /// </summary>
        NotLicensedWorkflowUser = 2

    }

    /// <summary>
    /// The dvConstraintStatus values are used internally
    /// to flag unique constraint identifier names in the
    /// staging process.
    /// </summary>
    public enum dvConstraintStatus
    {
        /// <summary>
        /// Values are not contiguous. Casting an unused number such as 5 to this enum succeeds
        /// silently and yields an unnamed value.
        /// </summary>
        Normal = 0,
        UpdateTriggered = 1,
        DeleteTriggered = 2,
        /// <summary>
        /// Each Pending value is its Triggered counterpart plus 10 (1 becomes 11, 2 becomes 12). 13
        /// and 14 have no Triggered counterpart.
        /// </summary>
        UpdatePending = 11,
        DeletePending = 12,
        HashUserCalculationPending = 13,
        HealthCheckPending = 14,
        Error = 99,
        AclDuplicateRemovalInProgress = 15
    }

}
