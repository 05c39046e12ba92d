/*
 * Central list of restriction names as string constants, grouped under the comment headings. Most
 * are built with nameof, so each such value is exactly its identifier text, and renaming the
 * constant also changes the string it carries. As compile-time constants they can also serve as
 * switch cases and attribute arguments.
 */
namespace cyravik.Services.Common
{
    internal static class ProductRestrictions
    {
        // NOTE: Do NOT use string values with special chars ('\', ';', ...)!!
        // Restrictions to configure: See IDeployActionContext 'DvWebclientParam' in dvProcess

        // General commands
        internal const string GenerateUniquePassword = nameof(GenerateUniquePassword);
        /// <summary>
        /// The value is "DefaultUsersettings", with a lowercase s in settings, exactly as in the
        /// identifier.
        /// </summary>
        internal const string DefaultUsersettings = nameof(DefaultUsersettings);
        internal const string DvRunQuerySingleResult = nameof(DvRunQuerySingleResult);
        /// <summary>
        /// The value is "ForbidNewRegisteredSystems", taken from the identifier by nameof.
        /// </summary>
        internal const string ForbidNewRegisteredSystems = nameof(ForbidNewRegisteredSystems);

        // Import Management
        internal const string ManageImportUser = nameof(ManageImportUser);
        /// <summary>
        /// Import management restriction; like the other nameof constants here, its value equals
        /// its name, so ImportRegion is "ImportRegion".
        /// </summary>
        internal const string ImportRegion = nameof(ImportRegion);

        // Login
        internal const string AllowMultipleSessions = nameof(AllowMultipleSessions);

        // Workflow Model Management
        internal const string CreateNewWorkflowRules = nameof(CreateNewWorkflowRules);
        /// <summary>
        /// Grouped with workflow model management; the value is the identifier text
        /// "EqmsConfiguration".
        /// </summary>
        internal const string EqmsConfiguration = nameof(EqmsConfiguration);

        // Local Admin Stuff
        internal const string ForbiddenObjecttypes = nameof(ForbiddenObjecttypes);

        // Import Field Mapping Configuration Dialog
        internal const string ImportFieldMappingReplacement = nameof(ImportFieldMappingReplacement);

        // Clients together
        internal const string AllowedClientTypeCombinationsForSingleSession = nameof(AllowedClientTypeCombinationsForSingleSession);

        // Cleanup My Workspace
        internal const string DailyCleanupMyWorkspace = nameof(DailyCleanupMyWorkspace);
        internal const string LicenseLookupPluginAvailable = nameof(LicenseLookupPluginAvailable);

        // Allowed actions on the system's webservices
        internal const string WorkflowAdmin_SetWorkflowModel = nameof(WorkflowAdmin_SetWorkflowModel);
        /// <summary>
        /// Workflow-admin service restrictions follow an Area_Operation naming pattern, and each
        /// value equals its identifier.
        /// </summary>
        internal const string WorkflowAdmin_GetWorkflowTemplate = nameof(WorkflowAdmin_GetWorkflowTemplate);
        internal const string WorkflowAdmin_GetWorkflowActionConfiguration = nameof(WorkflowAdmin_GetWorkflowActionConfiguration);
        internal const string WorkflowAdmin_GetAvailableWorkflowActions = nameof(WorkflowAdmin_GetAvailableWorkflowActions);
        /// <summary>
        /// Unlike its neighbours, this value is an explicit literal ending in Service. The string
        /// is therefore WorkflowAdmin_DeleteWorkflowModelService, and callers must use the constant
        /// rather than its name.
        /// </summary>
        internal const string WorkflowAdmin_DeleteWorkflowModel = "WorkflowAdmin_DeleteWorkflowModelService";
        internal const string WorkflowAdmin_GetWorkflowRolesGrid = nameof(WorkflowAdmin_GetWorkflowRolesGrid);
        internal const string WorkflowAdmin_SetWorkflowRoleAssignments = nameof(WorkflowAdmin_SetWorkflowRoleAssignments);

        /// <summary>
        /// Local admin access-rule operations: delete, get and set, each a separate restriction
        /// string.
        /// </summary>
        internal const string LocalAdmin_DeleteAccessRules = nameof(LocalAdmin_DeleteAccessRules);
        internal const string LocalAdmin_GetAccessRules = nameof(LocalAdmin_GetAccessRules);
        internal const string LocalAdmin_SetAccessRules = nameof(LocalAdmin_SetAccessRules);

        // ImageResource wcf Service
        internal const string Admin_SetImageResourceEntry = nameof(Admin_SetImageResourceEntry);
        /// <summary>
        /// Image-resource operations carry the Admin_ prefix of the admin service area.
        /// </summary>
        internal const string Admin_SetImageResourceContent = nameof(Admin_SetImageResourceContent);
        internal const string Admin_GetImageResources = nameof(Admin_GetImageResources);
        internal const string Admin_CopyImageResourceContent = nameof(Admin_CopyImageResourceContent);
        internal const string Admin_DeleteImageResourceEntry = nameof(Admin_DeleteImageResourceEntry);
        internal const string Admin_DeletAdmin_CopyImageResourceContenteImageResourceEntry = nameof(Admin_CopyImageResourceContent);

        /// <summary>
        /// Single restriction for setting object types, in the same Admin_ area.
        /// </summary>
        internal const string Admin_SetObjecttype = nameof(Admin_SetObjecttype);

        //Import management Service
        internal const string ImportAdmin_GetImportList = nameof(ImportAdmin_GetImportList);
        /// <summary>
        /// Import-admin get and set operations share the ImportAdmin_ prefix with the first entry
        /// of this group.
        /// </summary>
        internal const string ImportAdmin_GetImportLog = nameof(ImportAdmin_GetImportLog);
        internal const string ImportAdmin_GetImportSessions = nameof(ImportAdmin_GetImportSessions);
        internal const string ImportAdmin_GetImportSet = nameof(ImportAdmin_GetImportSet);
        internal const string ImportAdmin_GetImportUsersTree = nameof(ImportAdmin_GetImportUsersTree);
        internal const string ImportAdmin_GetImportUsers = nameof(ImportAdmin_GetImportUsers);
        internal const string ImportAdmin_SetImportComment = nameof(ImportAdmin_SetImportComment);
        internal const string ImportAdmin_SetImportResolvedFlag = nameof(ImportAdmin_SetImportResolvedFlag);
        internal const string ImportAdmin_SetImportUser = nameof(ImportAdmin_SetImportUser);

        // Local Access Rules Service
        internal const string LocalAdmin_SetExtendedAccessRule = nameof(LocalAdmin_SetExtendedAccessRule);
        /// <summary>
        /// Extended access rules form their own group, separate from the LocalAdmin_ access rules
        /// above despite the shared prefix.
        /// </summary>
        internal const string LocalAdmin_DeleteExtendedAccessRules = nameof(LocalAdmin_DeleteExtendedAccessRules);
        internal const string LocalAdmin_GetExtendedAccessRules = nameof(LocalAdmin_GetExtendedAccessRules);

        // Export and download
        internal const string DeleteDownloads = nameof(DeleteDownloads);
        /// <summary>
        /// Export and download restrictions have no area prefix, so their values are bare operation
        /// names such as GetDocument.
        /// </summary>
        internal const string GetDownloadOperations = nameof(GetDownloadOperations);
        internal const string GetDownloadRecipients = nameof(GetDownloadRecipients);
        internal const string GetDownloads = nameof(GetDownloads);
        internal const string SetDownload = nameof(SetDownload);
        internal const string GetDocument = nameof(GetDocument);
        internal const string GetExportSet = nameof(GetExportSet);
        internal const string DownloadDoc = nameof(DownloadDoc);

        /// <summary>
        /// Cloud service gateway plugin configuration: one set, three get and one delete
        /// restriction.
        /// </summary>
        internal const string Admin_SetCloudServiceGatewayPluginConfiguration = nameof(Admin_SetCloudServiceGatewayPluginConfiguration);
        internal const string Admin_GetCloudServiceGatewayPlugins = nameof(Admin_GetCloudServiceGatewayPlugins);
        internal const string Admin_GetCloudServiceGatewayPluginConfigurations = nameof(Admin_GetCloudServiceGatewayPluginConfigurations);
        internal const string Admin_GetCloudServiceGatewayPluginConfigurationProperties = nameof(Admin_GetCloudServiceGatewayPluginConfigurationProperties);
        internal const string Admin_DeleteCloudServiceGatewayPluginConfiguration = nameof(Admin_DeleteCloudServiceGatewayPluginConfiguration);

        // Lookup
        internal const string Admin_SetLookupPluginConfiguration = nameof(Admin_SetLookupPluginConfiguration);
        /// <summary>
        /// The value is "Admin_GetLookupPluginsService"; the Service suffix is part of the
        /// identifier itself.
        /// </summary>
        internal const string Admin_GetLookupPluginsService = nameof(Admin_GetLookupPluginsService);
        internal const string Admin_DeleteLookupPluginConfiguration = nameof(Admin_DeleteLookupPluginConfiguration);

        //Gateway - LookupPlugin Configuration
        internal const string LocalAdmin_GetLookupPluginConfigurations = nameof(LocalAdmin_GetLookupPluginConfigurations);
        /// <summary>
        /// Lookup plugin reads for local admins, kept separate from the Admin_ lookup group above.
        /// </summary>
        internal const string LocalAdmin_GetLookupPluginConfigurationProperties = nameof(LocalAdmin_GetLookupPluginConfigurationProperties);
    }
}
