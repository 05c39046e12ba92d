using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Common
{
    /// <summary>
    /// The DatabaseManagerOperationState is a defined list values,
    /// used by the hosting environment to determine the current
    /// activity or state of a DatabaseManager.
    /// This list contains currently 5 defind values.
    /// </summary>
    public enum DatabaseManagerOperationState
    {
        /// <summary>
        /// If the DatabaseManagerOperationState.Initializing value
        /// has been used, DatabaseManager is currently in it's
        /// initializing stage. This means the DatabaseManager is
        /// connecting to the destination database and load
        /// all data it currently has to remember.
        /// If the initialization has done, you have to reneting
        /// the DatabaseManager to start the validation or other
        /// scripts methods, otherwise the result can be
        /// unpredictable.
        /// </summary>
        Initializing = 0,

        /// <summary>
        /// If the DatabaseManagerOperationState.Ready value
        /// has been used, DatabaseManager has done all normal
        /// things and statuses checks and has no unfinished
        /// operation or has done no latest checks. But this
        /// value doesn't means that there are no differences
        /// between the master database and the destination
        /// database. You have to run the DatabaseManager
        /// Validation() method to obtain and determine that.
        /// In the head line, the DatabaseManagerOperationState.Ready
        /// value tells that DatabaseManager is ready to run
        /// commands or other methods.
        /// </summary>
        Ready = 1,

        /// <summary>
        /// If the DatabaseManagerOperationState.Checking value
        /// has been returned, DatabaseManager is in it's checking
        /// stage an is waiting to finish this job. Running the
        /// dvDatabaseManager.Checking() method on the same
        /// instance of DatabaseManager will cause the program
        /// to break or will be unpredictable.
        /// </summary>
        Checking = 2,

        /// <summary>
        /// If the DatabaseManagerOperationState.Updating value
        /// has been returned, DatabaseManager is in the proceed
        /// of updating the destination database because the old
        /// version dosen't fit the actual version of the master
        /// database. Any further processes must be finished before
        /// the database update has to be proceed.
        /// If the state has been returned first time, the old
        /// database above the minimum version of the passed
        /// master database. Actually, it should be within a batches
        /// of scripts that updating the tables structure,
        /// procedures, functions, triggers,... and the indexes
        /// along with the MetaData and the version of the 
        /// database. Further checking or validation by the server
        /// or there operations must be paused to have an
        /// updated master database to current version.
        /// </summary>
        Updating = 3,

        /// <summary>
        /// Every member carries an explicit number, so reordering the list leaves the values
        /// unchanged; a new state needs its own unused number.
        /// </summary>
        Transferring = 4
    }

    /// <summary>
    /// The dvSortBatchImports object defined a list of sort table columns for the
    /// sorting data with the dvAPI.
    /// </summary>
    [DataContract]
    public class dvSortBatchImports
    {
        /// <summary>
        /// A empty constructor must be defined otherwise an exception
        /// will be thrown if you try to use this object.
        /// </summary>
        public dvSortBatchImports()
        {
            // DataContractSerializer does not run this constructor when it reads a message. An
            // instance whose SortProperty element is missing therefore ends up with Empty (0), not
            // Import_Batchimportid (100).
            this.SortProperty = dvBatchImportField.Import_Batchimportid;
            this.SortOrder = dvSortOrder.NoOrder;
        }

        /// <summary>
        /// Land sort property of dvSortBatchImports to sort columns
        /// that are part of the system tables.
        /// </summary>
        [DataMember(Order = 1)]
        public dvBatchImportField SortProperty { get; set; }

        /// <summary>
        /// Define the sort order that should be apply to your result list.
        /// </summary>
        [DataMember(Order = 2)]
        public dvSortOrder SortOrder { get; set; }
    }

    /// <summary>
    /// Same shape as dvSortBatchImports, but keyed on dvBatchImportLogField. It defaults to the log
    /// id (100) with NoOrder.
    /// </summary>
    [DataContract]
    public class dvSortBatchImportLogs
    {
        /// <summary>
        /// A empty constructor must be defined otherwise an exception
        /// will be thrown if you try to use this object.
        /// </summary>
        public dvSortBatchImportLogs()
        {
            // As in dvSortBatchImports, these defaults hold only for instances built in code. A
            // deserialized instance missing the element gets Empty.
            this.SortProperty = dvBatchImportLogField.Import_Batchimportlogid;
            this.SortOrder = dvSortOrder.NoOrder;
        }

        /// <summary>
        /// Land sort property of dvSortBatchImportLogs to sort columns
        /// that are part of the system tables.
        /// </summary>
        [DataMember(Order = 1)]
        public dvBatchImportLogField SortProperty { get; set; }

        /// <summary>
        /// Define the sort order that should be apply to your result list.
        /// </summary>
        [DataMember(Order = 2)]
        public dvSortOrder SortOrder { get; set; }
    }

    /// <summary>
    /// Unlike the batch import sorts, this one defaults to Desc rather than NoOrder.
    /// </summary>
    [DataContract]
    public class dvWorkflowSort
    {
        public dvWorkflowSort()
        {
            this.SortProperty = dvWorkflowField.Workflowid;
            this.SortOrder = dvSortOrder.Desc;
        }

        /// <summary>
        /// Order fixes where this element sits in the serialized message. The reader expects that
        /// sequence, so renumbering changes the contract for every client.
        /// </summary>
        [DataMember(Order = 1)]
        public dvWorkflowField SortProperty { get; set; }
        
        [DataMember(Order = 2)]
        public dvSortOrder SortOrder { get; set; }

    }

    /// <summary>
    /// Carries two sort keys from different enums, and both start as Empty. This class only carries
    /// them and does not decide which one applies when both are set.
    /// </summary>
    [DataContract]
    public class dvTaskSort
    {
        public dvTaskSort()
        {
            this.SortProperty = dvTaskField.Empty;
            this.SortPropertyObject = dvStandardField.Empty;
            this.SortOrder = dvSortOrder.Desc;
        }

        [DataMember(Order = 1)]
        public dvTaskField SortProperty { get; set; }

        [DataMember(Order = 2)]
        public dvStandardField SortPropertyObject { get; set; }

        [DataMember(Order = 3)]
        public dvSortOrder SortOrder { get; set; }

    }

    [DataContract]
    public class dvLookupSort
    {
        public dvLookupSort()
        {
            // FieldId is a plain int, so any number is accepted. 0 is both the constructor default
            // and what a deserialized instance gets when the element is missing.
            this.FieldId = 0;
            this.SortOrder = dvSortOrder.Desc;
        }

        [DataMember(Order = 1)]
        public int FieldId { get; set; }

        [DataMember(Order = 2)]
        public dvSortOrder SortOrder { get; set; }

    }

    /// <summary>
    /// There is no constructor, so ObjectId starts at 0, IncludeSubItems at false and
    /// DeleteReasonText at null. The DataMember orders start at 10; only their relative sequence
    /// matters.
    /// </summary>
    [DataContract]
    public class dvDeleteFlagElement
    {
        /// <summary>
        /// Sets the delete reason. The DeleteReason enumeration is used.
        /// </summary>
        [DataMember(Order = 10)]
        public dvDeleteReason DeleteReason { get; set; }

        /// <summary>
        /// Sets the object id to set the delete flag on.
        /// </summary>
        [DataMember(Order = 11)]
        public int ObjectId { get; set; }

        /// <summary>
        /// Sets if the delete flag should be set to all sub items
        /// to the object
        /// </summary>
        [DataMember(Order = 12)]
        public bool IncludeSubItems { get; set; }

        /// <summary>
        /// Sets the user comment.
        /// </summary>
        [DataMember(Order = 13)]
        public string DeleteReasonText { get; set; }
    }
}
