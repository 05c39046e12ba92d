/*
 * Describes the shape of one registered system's configuration for generated server documentation.
 * ServerDocumentationSystemConfiguration declares titled regions 2 to 10 and ties each list
 * property to one of them by the matching Region value in its Documentation attribute. The
 * registered system itself is marked as the header. ServerDocumentationWorkflow lists one workflow
 * model's fields, each with a DataMember order and Documentation settings, and nests its
 * registrations and templates as hidden lists.
 */
namespace cyravik.Services.Documentation.Server
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using cyravik.Contract.Documentation;   

    /// <summary>
    /// IDs 2 to 10 pair with the Region values on the properties below. This class declares no
    /// region 1, while ServerDocumentationObject uses IDs 1 to 3 for its own top-level regions.
    /// </summary>
    [DocumentationRegion(ID = 2, CreateIndex = true, Title = ("Groups"))]
    [DocumentationRegion(ID = 3, CreateIndex = true, Title = ("Users"))]
    [DocumentationRegion(ID = 4, CreateIndex = true, Title = ("AuthenticationConfiguration"))]
    [DocumentationRegion(ID = 5, CreateIndex = true, Title = ("TwoFactorAuthenticationConfiguration"))]
    [DocumentationRegion(ID = 6, CreateIndex = true, Title = ("LookUpPlugin"))]
    [DocumentationRegion(ID = 7, CreateIndex = true, Title = ("CloudServiceGateway"))]
    [DocumentationRegion(ID = 8, CreateIndex = true, Title = ("Stamps"))]
    [DocumentationRegion(ID = 9, CreateIndex = true, Title = ("Workflow"))]
    [DocumentationRegion( ID = 10, CreateIndex = true, Title = ("Rules"))]
    public class ServerDocumentationSystemConfiguration
    {
		/// <summary>
		/// The registered system is marked as a Header and carries no Region.
		/// </summary>
		[Documentation(ContentType = DocumentationContentType.Header)]
		public ServerDocumentationRegisteredsystem currentRegisteredsystem { get; set; }

		[Documentation(DocumentationHideList = true, Region = 2)]
        public List<ServerDocumentationGroups> currentGroups { get; set; }
        
        [Documentation(DocumentationHideList = true, Region = 3)]
        public List<ServerDocumentationUsers> currentUsers { get; set; }

        [Documentation(DocumentationHideList = true, Region = 4)]
        
        public IList<ServerDocumentationAuthentication> currentAuthenticationmoduleconfiguration { get; set; }

        [Documentation(DocumentationHideList = true, Region = 5)]

        public IList<ServerDocumentationTwoFactorAuthentication> currentTwoFactorAuthenticationconfiguration { get; set; }

        [Documentation(DocumentationHideList = true, Region = 6)]
        public IList<ServerDocumentationLookup> currentLookupplugin { get; set; }

        [Documentation(DocumentationHideList = true, Region = 7)]
        public IList<ServerDocumentationCloudServiceGateway> currentCloudServiceGateway { get; set; }

        [Documentation(DocumentationHideList = true, Region = 8)]
        public List<ServerDocumentationStamp> currentStamps { get; set; }

        [Documentation(DocumentationHideList = true, Region = 9)]
        public List<ServerDocumentationWorkflow> currentWorkflow { get; set; }

        /// <summary>
        /// currentRights fills region 10, the one titled Rules.
        /// </summary>
        [Documentation(DocumentationHideList = true, Region = 10)]
        public List<ServerDocumentationConstr> currentRights { get; set; }
    }

    /// <summary>
    /// DataMember Order values don't follow declaration order. Sorted by Order, the members run
    /// RegionHead (1), Workflowmodelid (10), Workflowmodelguid (11), Workflowmodelversion (13),
    /// Enabled (14), Name (15), Displayname (16), Description (17), Datecreated (19), Dateedited
    /// (20), TitleHeadForTemplates (21), Createdusername (23) and Editedusername (24). The two list
    /// properties have no DataMember.
    /// </summary>
    public class ServerDocumentationWorkflow
    {
        /// <summary>
        /// Header of each workflow entry, given the Workflowmodel head string and flagged SubIndex.
        /// </summary>
        [DataMember(Order = 1)]
        [Documentation(ContentType = DocumentationContentType.Header, HeadStringBeforeValue ="Workflowmodel", SubIndex = true)]
        public string RegionHead { get; set; }
        /// <summary>
        /// Every scalar here uses ValueType String, including this int and the Guid, bool and
        /// DateTime members below.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public int Workflowmodelid { get; set; }

        [DataMember(Order = 11)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public System.Guid Workflowmodelguid { get; set; }

        [DataMember(Order = 15)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public string Name { get; set; }

        [DataMember(Order = 16)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public string Displayname { get; set; }

        [DataMember(Order = 17)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public string Description { get; set; }

        [DataMember(Order = 14)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public bool Enabled { get; set; }

        [DataMember(Order = 13)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public int Workflowmodelversion { get; set; }

        [DataMember(Order = 23)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public string Createdusername { get; set; }

        [DataMember(Order = 19)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public System.DateTime Datecreated { get; set; }

        [DataMember(Order = 24)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public string Editedusername { get; set; }

        /// <summary>
        /// Nullable, unlike Datecreated.
        /// </summary>
        [DataMember(Order = 20)]
        [Documentation(ContentType = DocumentationContentType.HeadAndValue, ValueType = DocumentationValueType.String)]
        public System.DateTime? Dateedited { get; set; }

        /// <summary>
        /// Registrations are nested with DocumentationHideList and no DataMember.
        /// </summary>
        [Documentation(DocumentationHideList = true)]
        public List<ServerDocumentationWorkflowmodelregistration> Workflowmodelregistration { get; set; }

        /// <summary>
        /// A header one level deeper (AddLvl = 1), placed by its Order between the dates and the
        /// user names.
        /// </summary>
        [DataMember(Order = 21)]
        [Documentation(ContentType = DocumentationContentType.Header, SubIndex = true, AddLvl = 1)]
        public string TitleHeadForTemplates { get; set; }

        /// <summary>
        /// The templates list is itself marked as a header, hidden as a list and sub-indexed.
        /// </summary>
        [Documentation(ContentType = DocumentationContentType.Header, DocumentationHideList = true, SubIndex = true)]
        public List<ServerDocumentationWorkflowTemplate> WorkflowTemplate { get; set; }

    }
}
