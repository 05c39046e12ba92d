/*
 * Defines the request and response messages for object maintenance endpoints: batch field and type
 * changes, duplicate cleanup, setting object properties, delete-flag handling, type changes and
 * reparenting. Each request class is bound by ServiceStack to a path and HTTP verbs through its
 * Route attribute. Each request also carries a SessionGuid at DataMember Order 1, ahead of its
 * payload members. Each response implements IHasResponseStatus, so ServiceStack can fill its
 * ResponseStatus with error details when the handler throws. The two plain classes at the top are
 * nested payload items of LocalAdmin_BatchObjectChanger and carry no contract attributes.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.ObjectFunctions
{
    /// <summary>
    /// One entry of BatchObjectChangeOperations, pairing source and destination object type ids and
    /// system reference ids with a list of definition mappings. Without [DataContract],
    /// DataContractSerializer treats it as a plain type and serializes each public read/write
    /// property.
    /// </summary>
    public class BatchObjectChangeOperation
    {
        public int SourceObjectTypeId { get; set; }
        public int DestinationObjectTypeId { get; set; }
        /// <summary>
        /// Each item maps one source definition id to one destination definition id; null and an
        /// empty list arrive as different values.
        /// </summary>
        public List<BatchObjectTypeDefinitionChangeOperation> ObjectTypeDefinitionChangeOperations { get; set; }
        public int SourceSystemReferenceId { get; set; }
        public int DestinationSystemReferenceId { get; set; }
        public int OnlyProcessSubElementsOf { get; set; }
    }

    /// <summary>
    /// Maps one source object type definition id to one destination id; like its parent it has no
    /// contract attributes and is serialized through its public properties.
    /// </summary>
    public class BatchObjectTypeDefinitionChangeOperation
    {
        public int SourceObjectTypeDefinitionId { get; set; }
        public int DestinationObjectTypeDefinitionId { get; set; }
    }

    /// <summary>
    /// DataMember Order values fix the element order in the data contract. SessionGuid, at Order 1,
    /// is written before the payload at 10 to 15 even though it is declared last. The Order
    /// numbers, not the position in the source, must stay stable for clients that already use the
    /// contract.
    /// </summary>
    [Description("Performs batch changes of fields and object types")]
    [DataContract]
    [Route("/localadmin_batchobjectchanger", "POST")]
    public class LocalAdmin_BatchObjectChanger : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public bool Simulation { get; set; }

        [DataMember(Order = 11)]
        public List<BatchObjectChangeOperation> BatchObjectChangeOperations { get; set; }

        /// <summary>
        /// Null when the client omits it, which differs from an empty list; both reach the handler
        /// as sent.
        /// </summary>
        [DataMember(Order = 12)]
        public List<int> RestrictToObjectIds { get; set; }

        [DataMember(Order = 13)]
        public string LoggerName { get; set; }

        [DataMember(Order = 14)]
        public string LogComment { get; set; }

        /// <summary>
        /// An int, so a client that omits it sends 0, and that cannot be told apart from an
        /// explicit 0.
        /// </summary>
        [DataMember(Order = 15)]
        public int Limit { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// Holds only the status, so the contract returns no data beyond success or error details.
    /// </summary>
    [DataContract]
    public class LocalAdmin_BatchObjectChangerResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Same session-first layout as the batch changer, with Simulation at Order 10, the object type
    /// ids at 11 and the logger name at 12.
    /// </summary>
    [Description("Searches for key field duplicates and repairs data structures")]
    [DataContract]
    [Route("/localadmin_cleanduplicates", "POST")]
    public class LocalAdmin_CleanDuplicates : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public bool Simulation { get; set; }

        [DataMember(Order = 11)]
        public List<int> ObjectTypeIds { get; set; }

        [DataMember(Order = 12)]
        public string LoggerName { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class LocalAdmin_CleanDuplicatesResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Also implements ISupportsDvRequestContext, which pairs with the Context member at Order 2.
    /// Context sits right after SessionGuid and before the property list and version fields at 10
    /// to 14.
    /// </summary>
    [Description("Creates or edits an object using a list of object properties, as received via GetObjectProperties")]
    [DataContract]
    [Route("/setobjectproperties", "POST")]
    public class SetObjectProperties : Interfaces.IRequiresDvSession, Interfaces.ISupportsDvRequestContext
    {
        [DataMember(Order = 10)]
        public IList<dvObjectProperty> ObjectPropertyList { get; set; }

        [DataMember(Order = 11)]
        public string VersionOriginalFilename { get; set; }

        [DataMember(Order = 12)]
        public string VersionComment { get; set; }

        [DataMember(Order = 13)]
        public string VersionExternalMetadata { get; set; }

        [DataMember(Order = 14)]
        public dvVersionNumber VersionNumber { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        [DataMember(Order = 2)]
        public dvRequestContext Context { get; set; }
    }

    /// <summary>
    /// Returns a property list of the same dvObjectProperty type as the request, together with the
    /// object path elements. DocUploadGuid is typed as a string, not a Guid.
    /// </summary>
    [DataContract]
    public class SetObjectPropertiesResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dvObjectProperty> ObjectPropertyList { get; set; }

        [DataMember(Order = 11)]
        public String DocUploadGuid { get; set; }

        [DataMember(Order = 12)]
        public IList<dtoObjectsBase> ObjectPathElements { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Routed for both GET and POST, so on GET ServiceStack binds PageNumber and PageSize from the
    /// query string. Both are ints and arrive as 0 when absent.
    /// </summary>
    [Description("Retrieves the list objects with a delete flag")]
    [DataContract]
    [Route("/batchdeletionadmin_getdeletelist", "GET,POST")]
    public class BatchDeletionAdmin_GetDeleteList : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 11)]
        public List<dvSort> ResultSortConditions { get; set; }

        [DataMember(Order = 201)]
        public int PageNumber { get; set; }

        [DataMember(Order = 202)]
        public int PageSize { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// The paging members use Orders 201 to 203, the same as the other paged responses in these
    /// contracts. TotalPageCount is sent by the server next to TotalItemCount and is not derived in
    /// this class.
    /// </summary>
    [DataContract]
    public class BatchDeletionAdmin_GetDeleteListResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public IList<dtoObjectsBase> ResultList { get; set; }

        [DataMember(Order = 201)]
        public int TotalItemCount { get; set; }

        [DataMember(Order = 202)]
        public int TotalPageCount { get; set; }

        [DataMember(Order = 203)]
        public int PageSize { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Changes the type of a single object, a list of objects or all objects of the specified type")]
    [DataContract]
    [Route("/changetype", "POST")]
    public class ChangeType : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public IList<dvObjectProperty> ObjectPropertyList { get; set; }

        /// <summary>
        /// Orders 11 to 13 are unused here; gaps are allowed because only the relative Order
        /// matters for serialization.
        /// </summary>
        [DataMember(Order = 14)]
        public string TypeChangeComment { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// Returns a single object element, not a list.
    /// </summary>
    [DataContract]
    public class ChangeTypeResponse : IHasResponseStatus
    {
        [DataMember(Order = 12)]
        public dtoObjectsBase ObjectsElement { get; set; }

        [DataMember(Order = 1)]
            public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Runs the server-side batch deletion process")]
    [DataContract]
    [Route("/batchdeletionadmin_runbatchdelete", "POST")]
    public class BatchDeletionAdmin_RunBatchDelete : Interfaces.IRequiresDvSession
    {
        /// <summary>
        /// A bool, so it is false when the client omits it.
        /// </summary>
        [DataMember(Order = 10)]
        public bool SkipFilesystemErrors { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class BatchDeletionAdmin_RunBatchDeleteResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Has the same shape as SetDeleteFlag, a dvDeleteFlagElement list at Order 20; the two differ
    /// only in route.
    /// </summary>
    [Description("Removes the delete flag on the specified objects")]
    [DataContract]
    [Route("/removedeleteflag", "POST")]
    public class RemoveDeleteFlag : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 20)]
        public List<dvDeleteFlagElement> DeleteFlagElements { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RemoveDeleteFlagResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Sets the delete flag on the specified objects")]
    [DataContract]
    [Route("/setdeleteflag", "POST")]
    public class SetDeleteFlag : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 20)]
        public List<dvDeleteFlagElement> DeleteFlagElements { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetDeleteFlagResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    [Description("Relocates objects to a new parent id")]
    [DataContract]
    [Route("/setparent", "POST")]
    public class SetParent : Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public List<int> ObjectIds { get; set; }

        /// <summary>
        /// An int id, so an omitted value arrives as 0.
        /// </summary>
        [DataMember(Order = 11)]
        public int NewParentObject { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetParentResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
