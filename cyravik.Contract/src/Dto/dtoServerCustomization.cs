using cyravik.Contract.Common;
using cyravik.Contract.WorkflowModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// This class is used to transfer all system settings between server and client.
    /// </summary>
    public class dtoServerCustomization
    {
        /// <summary>
        /// Product name. e.g. 'cyravik.iX'.
        /// </summary>
        [DataMember(Order = 5)]
        public string ProductName { get; set; }

        /// <summary>
        /// ProductVersion e.g. '17.1.0.791'.
        /// </summary>
        [DataMember(Order = 6)]
        public string ProductVersion { get; set; }

        /// <summary>
        /// List of all object types
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoObjecttypes> ObjecttypeList { get; set; }

        /// <summary>
        /// Full list of object definitions
        /// </summary>
        [DataMember(Order = 11)]
        public IList<dtoObjecttypedefinition> ObjecttypedefinitionList { get; set; }

        /// <summary>
        /// List of all access rules
        /// </summary>
        [DataMember(Order = 20)]
        public IList<dtoConstr> AccessRules { get; set; }

        /// <summary>
        /// Full list of access rules assignments
        /// </summary>
        [DataMember(Order = 21)]
        public IList<dtoGroupsandrules> AccessRuleAssignments { get; set; }

        /// <summary>
        /// Full list of groups and user
        /// </summary>
        [DataMember(Order = 22)]
        public IList<dtoObjectsBase> ReferencedUsersList { get; set; }

        /// <summary>
        /// List of all extended rules
        /// </summary>
        [DataMember(Order = 24)]
        public IList<dvExtendedRule> ExtendedRules { get; set; }

        /// <summary>
        /// Full list of extended rules assignments
        /// </summary>
        [DataMember]
        public IList<dtoGroupsandrules> ExtendedRulesAssignments { get; set; }

        /// <summary>
        /// List of users assigned to batchimport object
        /// </summary>
        [DataMember(Order = 12)]
        public IList<dtoBatchimportusers> BatchimportUsers { get; set; }

        /// <summary>
        /// Full list of registered systems
        /// </summary>
        [DataMember(Order = 13)]
        public IList<dtoRegisteredsystems> RegisteredSystems { get; set; }

        /// <summary>
        /// Full list of users and groups
        /// </summary>
        [DataMember(Order = 14)]
        public IList<dtoObjectsBase> UsersAndGroups { get; set; }

        /// <summary>
        /// All defined users 
        /// </summary>
        [DataMember(Order = 15)]
        public IList<dtoObjects> Users { get; set; }

        /// <summary>
        /// All defined groups
        /// </summary>
        [DataMember(Order = 16)]
        public IList<dtoObjects> Groups { get; set; }

        /// <summary>
        /// All available Lookup plugins
        /// </summary>
        [DataMember(Order = 32)]
        public IList<dtoLookuppluginconfiguration> LookuppluginsList { get; set; }

        /// <summary>
        /// List of authentication methods supported by server
        /// </summary>
        [DataMember(Order = 15)]
        public IList<dtoAuthenticationmoduleconfiguration> AuthenticationmodulesList { get; set; }

        /// <summary>
        /// List ot two factor authentication configuration entries.
        /// </summary>
        [DataMember(Order = 16)]
        public IList<dtoTwofactorauthenticationpluginconfiguration> TwoFactorAuthenticationList { get; set; }

        /// <summary>
        /// List ot cloud service gateway configuration entries.
        /// </summary>
        [DataMember(Order = 35)]
        public IList<dtoCloudservicegatewaypluginconfiguration> CloudServiceGateway { get; set; }

        /// <summary>
        /// List of configured Stamp entries
        /// </summary>
        [DataMember(Order = 36)]
        public IList<dtoStamps> ServerStamps { get; set; }

        /// <summary>
        /// List of Workflow model entries
        /// </summary>
        [DataMember(Order = 30)]
        public IList<dtoServerCustomizationWorkflows> WorkflowModel { get; set; }

        /// <summary>
        /// List of Workflow model registration entries
        /// </summary>
        [DataMember(Order = 33)]
        public IList<dtoWorkflowmodelregistration> WorkflowModelRegistrations { get; set; }

        /// <summary>
        /// Full list of workflow roles
        /// </summary>
        [DataMember(Order = 34)]
        public IList<WorkflowRoleAssignment> WorkflowRole { get; set; }

        /// <summary>
        /// Structure template carried as an XML string without being parsed in this record.
        /// </summary>
        [DataMember(Order = 40)]
        public string StructureXMLTemplate { get; set; }

        /// <summary>
        /// List of all setting entries on the server.
        /// </summary>
        [DataMember(Order = 50)]
        public List<dtoServersettings> ServerSettings { get; set; }
    }
}
