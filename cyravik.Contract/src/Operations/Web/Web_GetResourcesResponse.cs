/*
 * Collects web-client request and response contracts in one namespace. It covers login and logout
 * pages, language resources, images, a rights grid, a search tree, access-rule assignments, and a
 * workflow-roles grid response. ServiceStack matches each request DTO to one or more route
 * templates and fills properties whose names appear in braces from the matching path segments.
 * Most requests implement IRequiresDvSession and carry SessionGuid at Order 1. Web_GetResources is
 * the exception, since it carries no SessionGuid. Every response implements IHasResponseStatus, so
 * failures surface in ResponseStatus.
 */
using cyravik.Contract.Interfaces;
using ServiceStack;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Web
{
    /// <summary>
    /// The three lists make up one grid: column definitions, field definitions and values. The grid
    /// is read from all three lists together.
    /// </summary>
    [DataContract]
    public class WorkflowAdmin_GetWorkflowRolesGridResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public IList<Common.WorkflowRolesGridColumnDefinition> ColumnData { get; set; }
        [DataMember(Order = 11)] public IList<Common.WorkflowRolesGridFieldDefinition> FieldData { get; set; }
        [DataMember(Order = 12)] public IList<Common.WorkflowRolesGridValue> Values { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// The Size values named in the Description are BIG and SMALL. Size is a free string here, so
    /// the contract itself checks no value.
    /// </summary>
    [Description("Retrieves image of task template by given workflow model id and task template name, and size[BIG|SMALL]")]
    [Route("/web_gettasktemplateimage", Verbs = "GET,POST")]
    [DataContract]
    public class Web_GetTaskTemplateImage : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// The member names keep their lower-case spelling. ServiceStack matches query and form
        /// keys by property name, so clients must use these names.
        /// </summary>
        [DataMember(Order = 10)] public int Workflowmodelid { get; set; }
        [DataMember(Order = 11)] public string Tasktemplate { get; set; }
        [DataMember(Order = 12)] public string Size { get; set; }
    }

    [DataContract]
    public class Web_GetTaskTemplateImageResponse : IHasResponseStatus
    {
        /// <summary>
        /// Only ResponseStatus is declared here, so no image payload is part of this serialized
        /// DTO.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_Logout class.
    /// </summary>
    [Description("Retrieve the logout page for web client")]
    [Route("/logout", Verbs = "GET,POST")]
    [Route("/logout/{FilterByRegisteredSystem}", Verbs = "GET,POST")]
    [DataContract]
    public class Web_Logout : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// The second logout route fills FilterByRegisteredSystem from the last path segment; the
        /// bare /logout route leaves it null.
        /// </summary>
        [DataMember(Order = 10)] public string FilterByRegisteredSystem { get; set; }
        [DataMember(Order = 11)] public string Language { get; set; }
    }

    /// <summary>
    /// Web_LogoutResponse class.
    /// </summary>
    [DataContract]
    public class Web_LogoutResponse : IHasResponseStatus
    {
        /// <summary>
        /// This holds a single registered system, while Web_LoginResponse returns lists of them.
        /// </summary>
        [DataMember(Order = 10)] public Dto.dtoRegisteredsystems System { get; set; }
        [DataMember(Order = 11)] public string MessageHeader { get; set; }
        [DataMember(Order = 12)] public string MessageText { get; set; }
        [DataMember(Order = 13)] public string UrlPrefix { get; set; }
        [DataMember(Order = 14)] public string LoginUrl { get; set; }
        [DataMember(Order = 15)] public string Color1 { get; set; }
        [DataMember(Order = 16)] public string Color2 { get; set; }
        [DataMember(Order = 17)] public string Title { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_Login class.
    /// </summary>
    [Description("Retrieve the login page for web client")]
    [Route("/web", Verbs = "GET")]
    [Route("/index", Verbs = "GET")]
    [Route("/web/{FilterByRegisteredSystem}", Verbs = "GET")]
    [Route("/web/{FilterByRegisteredSystem}/{ObjectId}", Verbs = "GET")]
    [Route("/web/{FilterByRegisteredSystem}/Task/{TaskId}", Verbs = "GET")]
    [Route("/web/{FilterByRegisteredSystem}/Workflow/{WorkflowId}", Verbs = "GET")]
    [Route("/debug", Verbs = "GET")]
    [Route("/debug/{FilterByRegisteredSystem}", Verbs = "GET")]
    [Route("/debug/{FilterByRegisteredSystem}/{ObjectId}", Verbs = "GET")]
    [Route("/debug/{FilterByRegisteredSystem}/Task/{TaskId}", Verbs = "GET")]
    [Route("/debug/{FilterByRegisteredSystem}/Workflow/{WorkflowId}", Verbs = "GET")]
    [DataContract]
    public class Web_Login : IRequiresDvSession
    {
        /// <summary>
        /// The /web and /debug families mirror each other segment for segment. For example,
        /// /web/sysA/Task/42 binds FilterByRegisteredSystem to "sysA" and TaskId to "42".
        /// /web/sysA/99 binds ObjectId instead, because that template has one segment fewer. All
        /// three ids are strings because they come from path text.
        /// </summary>
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        [DataMember(Order = 10)] public string FilterByRegisteredSystem { get; set; }
        [DataMember(Order = 11)] public string ObjectId { get; set; }
        [DataMember(Order = 13)] public string TaskId { get; set; }
        [DataMember(Order = 14)] public string WorkflowId { get; set; }
        /// <summary>
        /// Language has Order 12 but is declared last. The wire order is therefore ObjectId (11),
        /// Language (12), TaskId (13), WorkflowId (14).
        /// </summary>
        [DataMember(Order = 12)] public string Language { get; set; } // language to use for webclient login and system messages
    }

    /// <summary>
    /// Web_LoginResponse class.
    /// </summary>
    [DataContract]
    public class Web_LoginResponse : IHasResponseStatus
    {
        /// <summary>
        /// SystemsList and AllSystemsList share one element type, dtoRegisteredsystems, and are
        /// serialized as separate members.
        /// </summary>
        [DataMember(Order = 10)] public IList<Dto.dtoRegisteredsystems> SystemsList { get; set; }
        [DataMember(Order = 11)] public string MessageHeader { get; set; }
        [DataMember(Order = 12)] public string ObjectId { get; set; }
        [DataMember(Order = 13)] public string MessageText { get; set; }
        [DataMember(Order = 14)] public string UrlPrefix { get; set; }
        [DataMember(Order = 15)] public string Version { get; set; }
        [DataMember(Order = 16)] public string Color1 { get; set; }
        [DataMember(Order = 17)] public string Color2 { get; set; }
        [DataMember(Order = 18)] public string Title { get; set; }
        [DataMember(Order = 19)] public string Culture { get; set; }
        [DataMember(Order = 20)] public IList<Dto.dtoRegisteredsystems> AllSystemsList { get; set; }
        [DataMember(Order = 21)] public string ExternalDownload { get; set; }
        [DataMember(Order = 22)] public string TaskId { get; set; }
        [DataMember(Order = 23)] public string WorkflowId { get; set; }

        /// <summary>
        /// This is a nullable int, so null here is distinct from any system id, including 0.
        /// </summary>
        [DataMember(Order = 24)]
        public int? ReactivationPossibleForSystem { get; set; }

        /// <summary>
        /// ResponseStatus is declared last but has Order 1, so it is written before all the page
        /// fields.
        /// </summary>
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_GetObjectTypeImage class.
    /// </summary>
    [Description("Retrieves Objecttypeimage by given Objecttypeid and Size[SMALL|LARGE|MEDIUM|SELECTED]")]
    [Route("/web_getobjecttypeimage", Verbs = "GET,POST")]
    [DataContract]
    public class Web_GetObjectTypeImage : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// The Description lists SMALL, LARGE, MEDIUM and SELECTED for Size.
        /// </summary>
        [DataMember(Order = 10)] public int Objecttypeid { get; set; }
        [DataMember(Order = 11)] public string Size { get; set; }
        /// <summary>
        /// Size and AsLink both have Order 11. DataContractSerializer breaks equal Order values
        /// alphabetically, so AsLink is written before Size.
        /// </summary>
        [DataMember(Order = 11)] public bool AsLink { get; set; }
    }

    /// <summary>
    /// Web_GetObjectTypeImageResponse class.
    /// </summary>
    [DataContract]
    public class Web_GetObjectTypeImageResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_GetResources class.
    /// </summary>
    [Description("Retrieves all language resources for the webclient in the given language")]
    [Route("/web_getresources", Verbs = "GET,POST")]
    [DataContract]
    public class Web_GetResources
    {
        /// <summary>
        /// This request does not implement IRequiresDvSession and has no SessionGuid, unlike the
        /// other requests in this namespace.
        /// </summary>
        [DataMember(Order = 1)] public string Language { get; set; }
        /// <summary>
        /// Both flags start as false when the object is constructed.
        /// </summary>
        [DataMember(Order = 2)] public bool IsMobile { get; set; } = false;
        [DataMember(Order = 3)] public bool Refresh { get; set; } = false;
    }

    /// <summary>
    /// Web_GetResourcesResponse class.
    /// </summary>
    [DataContract]
    public class Web_GetResourcesResponse : IHasResponseStatus
    {
        /// <summary>
        /// The dictionary maps string keys to string values for the requested language, as the
        /// Description states.
        /// </summary>
        [DataMember(Order = 10)] public Dictionary<string, string> ResourceDictionary { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_GetRightsGrid class.
    /// </summary>
    [Description("Allows browsing and navigation in favorites")]
    [Route("/web_getrightsgrid", Verbs = "GET,POST")]
    [DataContract]
    public class Web_GetRightsGrid : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// ColumnFilter and RowFilter are free strings, and this contract gives their content no
        /// fixed format.
        /// </summary>
        [DataMember(Order = 10)] public string ColumnFilter { get; set; }
        [DataMember(Order = 11)] public string RowFilter { get; set; }
    }

    [DataContract]
    public class Web_GetRightsGridResponse : IHasResponseStatus
    {
        /// <summary>
        /// The response mirrors WorkflowAdmin_GetWorkflowRolesGridResponse, with the rights-grid
        /// definition and value types in place of the workflow-roles types.
        /// </summary>
        [DataMember(Order = 10)] public IList<Common.RightsGridColumnDefinition> ColumnData { get; set; }
        [DataMember(Order = 11)] public IList<Common.RightsGridFieldDefinition> FieldData { get; set; }
        [DataMember(Order = 12)] public IList<Common.RightsGridValue> Values { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_GetSearchTree class.
    /// </summary>
    [Description("Displaying saved searches in a tree")]
    [Route("/web_getsearchtree", Verbs = "GET,POST")]
    [DataContract]
    public class Web_GetSearchTree : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// UsersAndQueryItemId is a string id, not an int like the ids in the other requests here.
        /// </summary>
        [DataMember(Order = 10)] public string UsersAndQueryItemId { get; set; }
        /// <summary>
        /// ResultSortConditions may be null or empty, and the contract leaves the order of the
        /// results to the handler.
        /// </summary>
        [DataMember(Order = 11)] public List<Common.dvSort> ResultSortConditions { get; set; }
    }

    /// <summary>
    /// Web_GetSearchTreeResponse class.
    /// </summary>
    [DataContract]
    public class Web_GetSearchTreeResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public IList<Dto.dtoUsersandqueries> UsersAndQueriesList { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// Web_UpdateAccessRuleAssignments class.
    /// </summary>
    [Description("Updates ")]
    [Route("/web_updateaccessruleassignments", Verbs = "POST")]
    [DataContract]
    public class Web_UpdateAccessRuleAssignments : IRequiresDvSession
    {
        [DataMember(Order = 1)] public System.Guid SessionGuid { get; set; }
        /// <summary>
        /// The request and response both carry a List of dtoGroupsandrules, so the response returns
        /// an assignment list in the same shape as the one sent.
        /// </summary>
        [DataMember(Order = 10)] public List<Dto.dtoGroupsandrules> AssignmentList { get; set; }
    }

    /// <summary>
    /// Web_UpdateAccessRuleAssignmentsResponse class.
    /// </summary>
    [DataContract]
    public class Web_UpdateAccessRuleAssignmentsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public List<Dto.dtoGroupsandrules> AssignmentList { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
