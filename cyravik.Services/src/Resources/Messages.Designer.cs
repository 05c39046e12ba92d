namespace cyravik.Services.Resources {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("cyravik.Services.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AccountExpiredException {
            get {
                return ResourceManager.GetString("AccountExpiredException", resourceCulture);
            }
        }
        
        public static string AddExternalObjectToMyWorkspace_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("AddExternalObjectToMyWorkspace_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string AddExternalObjectToMyWorkspace_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("AddExternalObjectToMyWorkspace_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string AddExternalObjectToMyWorkspace_ObjecttypeNotFoundException_NoExternalType {
            get {
                return ResourceManager.GetString("AddExternalObjectToMyWorkspace_ObjecttypeNotFoundException_NoExternalType", resourceCulture);
            }
        }
        
        public static string AddToFavorites_InsufficientAccessRightsException_NoAccess {
            get {
                return ResourceManager.GetString("AddToFavorites_InsufficientAccessRightsException_NoAccess", resourceCulture);
            }
        }
        
        public static string AddToFavorites_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("AddToFavorites_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string AddToMyWorkspace_InsufficientAccessRightsException_NoAccessToObject {
            get {
                return ResourceManager.GetString("AddToMyWorkspace_InsufficientAccessRightsException_NoAccessToObject", resourceCulture);
            }
        }
        
        public static string AddToMyWorkspace_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("AddToMyWorkspace_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string AuthenticationUsermanagementList_InvalidOperationException {
            get {
                return ResourceManager.GetString("AuthenticationUsermanagementList_InvalidOperationException", resourceCulture);
            }
        }
        
        public static string AuthenticationUsermanagementPath_InvalidOperationException {
            get {
                return ResourceManager.GetString("AuthenticationUsermanagementPath_InvalidOperationException", resourceCulture);
            }
        }
        
        public static string ChangePassword_InvalidUserLoginException {
            get {
                return ResourceManager.GetString("ChangePassword_InvalidUserLoginException", resourceCulture);
            }
        }
        
        public static string ChangePassword_PasswordIdentException {
            get {
                return ResourceManager.GetString("ChangePassword_PasswordIdentException", resourceCulture);
            }
        }
        
        public static string ChangePassword_PasswordTooShortException {
            get {
                return ResourceManager.GetString("ChangePassword_PasswordTooShortException", resourceCulture);
            }
        }
        
        public static string ChangeType_InvalidOperationException_ChangeBetweenDocAndHierarchyType {
            get {
                return ResourceManager.GetString("ChangeType_InvalidOperationException_ChangeBetweenDocAndHierarchyType", resourceCulture);
            }
        }
        
        public static string ChangeType_InvalidOperationException_ObjectTypeNotChanged {
            get {
                return ResourceManager.GetString("ChangeType_InvalidOperationException_ObjectTypeNotChanged", resourceCulture);
            }
        }
        
        public static string ChangeType_ObjectCreationNotAllowedException_TypeNotAllowed {
            get {
                return ResourceManager.GetString("ChangeType_ObjectCreationNotAllowedException_TypeNotAllowed", resourceCulture);
            }
        }
        
        public static string ChangeType_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("ChangeType_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string CleanDuplicates_DuplicateComment {
            get {
                return ResourceManager.GetString("CleanDuplicates_DuplicateComment", resourceCulture);
            }
        }
        
        public static string ClearFavorites_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("ClearFavorites_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string ClearMyWorkspace_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("ClearMyWorkspace_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string CloudServiceGatewayPluginConfigurationNotFoundException {
            get {
                return ResourceManager.GetString("CloudServiceGatewayPluginConfigurationNotFoundException", resourceCulture);
            }
        }
        
        public static string CloudServiceGatewayPluginLicenseNotFoundException {
            get {
                return ResourceManager.GetString("CloudServiceGatewayPluginLicenseNotFoundException", resourceCulture);
            }
        }
        
        public static string CloudServiceGatewayPluginTransactionException {
            get {
                return ResourceManager.GetString("CloudServiceGatewayPluginTransactionException", resourceCulture);
            }
        }
        
        public static string CloudServiceGatewayPluginTransactionException_Duplicate_1_ {
            get {
                return ResourceManager.GetString("CloudServiceGatewayPluginTransactionException_Duplicate[1]", resourceCulture);
            }
        }
        
        public static string CloudServiceGatewayPluginWorkflowLicenseNotFoundException {
            get {
                return ResourceManager.GetString("CloudServiceGatewayPluginWorkflowLicenseNotFoundException", resourceCulture);
            }
        }
        
        public static string CommentTask_LogMessage {
            get {
                return ResourceManager.GetString("CommentTask_LogMessage", resourceCulture);
            }
        }
        
        public static string CompleteTask_FileNotFoundException {
            get {
                return ResourceManager.GetString("CompleteTask_FileNotFoundException", resourceCulture);
            }
        }
        
        public static string CompleteTask_InvalidDataFormatException_ValidationFailed {
            get {
                return ResourceManager.GetString("CompleteTask_InvalidDataFormatException_ValidationFailed", resourceCulture);
            }
        }
        
        public static string CompleteTask_LogMessageEmptyTaskresult {
            get {
                return ResourceManager.GetString("CompleteTask_LogMessageEmptyTaskresult", resourceCulture);
            }
        }
        
        public static string CompleteTask_RequiredFieldMissingException {
            get {
                return ResourceManager.GetString("CompleteTask_RequiredFieldMissingException", resourceCulture);
            }
        }
        
        public static string CompleteTask_WorkflowUserLicenseException_NotLicensedWorkflowUser {
            get {
                return ResourceManager.GetString("CompleteTask_WorkflowUserLicenseException_NotLicensedWorkflowUser", resourceCulture);
            }
        }
        
        public static string CompleteTask_WorkflowUserLicenseException_SetWorkflowUserField {
            get {
                return ResourceManager.GetString("CompleteTask_WorkflowUserLicenseException_SetWorkflowUserField", resourceCulture);
            }
        }
        
        public static string CopyImageResourceContent_ResourceNameMissing {
            get {
                return ResourceManager.GetString("CopyImageResourceContent_ResourceNameMissing", resourceCulture);
            }
        }
        
        public static string CreateNewObject_InsufficientAccessRightsException_LockedOrSystem {
            get {
                return ResourceManager.GetString("CreateNewObject_InsufficientAccessRightsException_LockedOrSystem", resourceCulture);
            }
        }
        
        public static string CreateNewObject_ObjectCreationNotAllowedException_InvalidParent {
            get {
                return ResourceManager.GetString("CreateNewObject_ObjectCreationNotAllowedException_InvalidParent", resourceCulture);
            }
        }
        
        public static string CreateNewObject_ObjectCreationNotAllowedException_InvalidParentSystem {
            get {
                return ResourceManager.GetString("CreateNewObject_ObjectCreationNotAllowedException_InvalidParentSystem", resourceCulture);
            }
        }
        
        public static string CreateNewObject_ObjectCreationNotAllowedException_TypeNotAllowed {
            get {
                return ResourceManager.GetString("CreateNewObject_ObjectCreationNotAllowedException_TypeNotAllowed", resourceCulture);
            }
        }
        
        public static string CreateNewVersionForObject_NoDocumentStreamException {
            get {
                return ResourceManager.GetString("CreateNewVersionForObject_NoDocumentStreamException", resourceCulture);
            }
        }
        
        public static string CreateSession_LoginRejectedException_TooManySessions {
            get {
                return ResourceManager.GetString("CreateSession_LoginRejectedException_TooManySessions", resourceCulture);
            }
        }
        
        public static string CreateSession_LoginRejectedException_TooManySessionsForSystem {
            get {
                return ResourceManager.GetString("CreateSession_LoginRejectedException_TooManySessionsForSystem", resourceCulture);
            }
        }
        
        public static string CreateSession_LoginRejectedException_UserBlocked {
            get {
                return ResourceManager.GetString("CreateSession_LoginRejectedException_UserBlocked", resourceCulture);
            }
        }
        
        public static string CreateTask_InvalidTaskDefinition_InvalidTaskTemplate {
            get {
                return ResourceManager.GetString("CreateTask_InvalidTaskDefinition_InvalidTaskTemplate", resourceCulture);
            }
        }
        
        public static string CreateTask_InvalidTaskDefinition_MultipleWorkflowsFound {
            get {
                return ResourceManager.GetString("CreateTask_InvalidTaskDefinition_MultipleWorkflowsFound", resourceCulture);
            }
        }
        
        public static string CreateTask_TasktemplateNotFoundException {
            get {
                return ResourceManager.GetString("CreateTask_TasktemplateNotFoundException", resourceCulture);
            }
        }
        
        public static string DeleteAccessRuleAssignments_AccessRuleException_UserOrGroupNotFound {
            get {
                return ResourceManager.GetString("DeleteAccessRuleAssignments_AccessRuleException_UserOrGroupNotFound", resourceCulture);
            }
        }
        
        public static string DeleteAccessRuleAssignments_AccessRuleException_WrongSystemReference {
            get {
                return ResourceManager.GetString("DeleteAccessRuleAssignments_AccessRuleException_WrongSystemReference", resourceCulture);
            }
        }
        
        public static string DeleteAccessRules_AccessRuleException_RuleIsAssigned {
            get {
                return ResourceManager.GetString("DeleteAccessRules_AccessRuleException_RuleIsAssigned", resourceCulture);
            }
        }
        
        public static string DeleteAccessRules_AccessRuleException_WrongConstraintType {
            get {
                return ResourceManager.GetString("DeleteAccessRules_AccessRuleException_WrongConstraintType", resourceCulture);
            }
        }
        
        public static string DeleteAccessRules_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("DeleteAccessRules_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string DeleteAcls_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("DeleteAcls_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string DeleteAcls_InsufficientAccessRightsException_WrongSecType {
            get {
                return ResourceManager.GetString("DeleteAcls_InsufficientAccessRightsException_WrongSecType", resourceCulture);
            }
        }
        
        public static string DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException {
            get {
                return ResourceManager.GetString("DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException", resourceCulture);
            }
        }
        
        public static string DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException_OneOrMoreRegisteredUsersExist {
            get {
                return ResourceManager.GetString("DeleteAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException_On" +
                        "eOrMoreRegisteredUsersExist", resourceCulture);
            }
        }
        
        public static string DeleteExtendedRules_AccessRuleException {
            get {
                return ResourceManager.GetString("DeleteExtendedRules_AccessRuleException", resourceCulture);
            }
        }
        
        public static string DeleteImageResourceEntry_ResourceNameMissing {
            get {
                return ResourceManager.GetString("DeleteImageResourceEntry_ResourceNameMissing", resourceCulture);
            }
        }
        
        public static string DeleteImageResourceEntry_ResourceNotFound {
            get {
                return ResourceManager.GetString("DeleteImageResourceEntry_ResourceNotFound", resourceCulture);
            }
        }
        
        public static string DeleteLookupPluginConfiguration_InvalidLookupPluginConfigurationException {
            get {
                return ResourceManager.GetString("DeleteLookupPluginConfiguration_InvalidLookupPluginConfigurationException", resourceCulture);
            }
        }
        
        public static string DeleteNote_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("DeleteNote_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string DeleteNote_InvalidOperationOnNoteException_NoteLocked {
            get {
                return ResourceManager.GetString("DeleteNote_InvalidOperationOnNoteException_NoteLocked", resourceCulture);
            }
        }
        
        public static string DeleteNote_InvalidOperationOnNoteException_NoteNotFound {
            get {
                return ResourceManager.GetString("DeleteNote_InvalidOperationOnNoteException_NoteNotFound", resourceCulture);
            }
        }
        
        public static string DeleteObjectRelations_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("DeleteObjectRelations_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string DeleteObjectRelations_InsufficientAccessRightsException_Users {
            get {
                return ResourceManager.GetString("DeleteObjectRelations_InsufficientAccessRightsException_Users", resourceCulture);
            }
        }
        
        public static string DeleteObjectRelations_InsufficientAdminRightsException {
            get {
                return ResourceManager.GetString("DeleteObjectRelations_InsufficientAdminRightsException", resourceCulture);
            }
        }
        
        public static string DeleteObjectRelations_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("DeleteObjectRelations_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string DeleteObjectType_DeleteObjecttypeException_FieldsFound {
            get {
                return ResourceManager.GetString("DeleteObjectType_DeleteObjecttypeException_FieldsFound", resourceCulture);
            }
        }
        
        public static string DeleteObjectType_DeleteObjecttypeException_ItemsFound {
            get {
                return ResourceManager.GetString("DeleteObjectType_DeleteObjecttypeException_ItemsFound", resourceCulture);
            }
        }
        
        public static string DeleteObjectType_DeleteObjecttypeException_SystemType {
            get {
                return ResourceManager.GetString("DeleteObjectType_DeleteObjecttypeException_SystemType", resourceCulture);
            }
        }
        
        public static string DeleteObjectType_DeleteObjecttypeException_WorkflowRegistrationsFound {
            get {
                return ResourceManager.GetString("DeleteObjectType_DeleteObjecttypeException_WorkflowRegistrationsFound", resourceCulture);
            }
        }
        
        public static string DeleteObjectType_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("DeleteObjectType_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string DeleteObjectTypeDefinition_ObjecttypedefinitionNotFoundException {
            get {
                return ResourceManager.GetString("DeleteObjectTypeDefinition_ObjecttypedefinitionNotFoundException", resourceCulture);
            }
        }
        
        public static string DeleteObjectTypeDefinition_SystemObjectTypeDefinitionException {
            get {
                return ResourceManager.GetString("DeleteObjectTypeDefinition_SystemObjectTypeDefinitionException", resourceCulture);
            }
        }
        
        public static string DeleteOperationPluginConfiguration_InvalidOperationPluginConfigurationException {
            get {
                return ResourceManager.GetString("DeleteOperationPluginConfiguration_InvalidOperationPluginConfigurationException", resourceCulture);
            }
        }
        
        public static string DeleteSavedQueries_InvalidUserException {
            get {
                return ResourceManager.GetString("DeleteSavedQueries_InvalidUserException", resourceCulture);
            }
        }
        
        public static string DeleteTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException {
            get {
                return ResourceManager.GetString("DeleteTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginCo" +
                        "nfigurationException", resourceCulture);
            }
        }
        
        public static string DeleteWorkflowModel_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("DeleteWorkflowModel_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string DeleteWorkflowModel_WorkflowConfigurationException_CannotDeleteSystemWorkflow {
            get {
                return ResourceManager.GetString("DeleteWorkflowModel_WorkflowConfigurationException_CannotDeleteSystemWorkflow", resourceCulture);
            }
        }
        
        public static string DeleteWorkflowModel_WorkflowConfigurationException_ExistingWorkflowsFound {
            get {
                return ResourceManager.GetString("DeleteWorkflowModel_WorkflowConfigurationException_ExistingWorkflowsFound", resourceCulture);
            }
        }
        
        public static string DeleteWorkflowModel_WorkflowConfigurationException_WorkflowModelNotFound {
            get {
                return ResourceManager.GetString("DeleteWorkflowModel_WorkflowConfigurationException_WorkflowModelNotFound", resourceCulture);
            }
        }
        
        public static string DeleteWorkflowModelRegistrations_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("DeleteWorkflowModelRegistrations_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string DocumentationGenerationException {
            get {
                return ResourceManager.GetString("DocumentationGenerationException", resourceCulture);
            }
        }
        
        public static string DocumentationGeneratorProcessFailed_DocumentationGenerationException {
            get {
                return ResourceManager.GetString("DocumentationGeneratorProcessFailed_DocumentationGenerationException", resourceCulture);
            }
        }
        
        public static string DocumentationGeneratorUploadFailed_DocumentationGenerationException {
            get {
                return ResourceManager.GetString("DocumentationGeneratorUploadFailed_DocumentationGenerationException", resourceCulture);
            }
        }
        
        public static string DownloadDoc_ExpiredException {
            get {
                return ResourceManager.GetString("DownloadDoc_ExpiredException", resourceCulture);
            }
        }
        
        public static string EditNote_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("EditNote_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string EditNote_InvalidOperationOnNoteException_NoteLocked {
            get {
                return ResourceManager.GetString("EditNote_InvalidOperationOnNoteException_NoteLocked", resourceCulture);
            }
        }
        
        public static string EditNote_InvalidOperationOnNoteException_NoteNotFound {
            get {
                return ResourceManager.GetString("EditNote_InvalidOperationOnNoteException_NoteNotFound", resourceCulture);
            }
        }
        
        public static string EditObject_DuplicateUserOrGroupException {
            get {
                return ResourceManager.GetString("EditObject_DuplicateUserOrGroupException", resourceCulture);
            }
        }
        
        public static string EditObject_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("EditObject_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string EditObject_InsufficientAccessRightsException_LockedOrSystem {
            get {
                return ResourceManager.GetString("EditObject_InsufficientAccessRightsException_LockedOrSystem", resourceCulture);
            }
        }
        
        public static string EditObject_InvalidChangeOfObjectTypeException {
            get {
                return ResourceManager.GetString("EditObject_InvalidChangeOfObjectTypeException", resourceCulture);
            }
        }
        
        public static string EditObject_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("EditObject_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string EditObject_ObjectModifiedException {
            get {
                return ResourceManager.GetString("EditObject_ObjectModifiedException", resourceCulture);
            }
        }
        
        public static string EditObject_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("EditObject_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string EditObject_RequiredFieldMissingException {
            get {
                return ResourceManager.GetString("EditObject_RequiredFieldMissingException", resourceCulture);
            }
        }
        
        public static string ExtractWorkflowGuid_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("ExtractWorkflowGuid_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string GetAdvancedQueryResults_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetAdvancedQueryResults_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetAdvancedQueryResults_PluginNotFoundException {
            get {
                return ResourceManager.GetString("GetAdvancedQueryResults_PluginNotFoundException", resourceCulture);
            }
        }
        
        public static string GetAdvancedQueryResults_QueryException {
            get {
                return ResourceManager.GetString("GetAdvancedQueryResults_QueryException", resourceCulture);
            }
        }
        
        public static string GetAuthenticationInformation_AuthenticationConfigurationNotFoundException {
            get {
                return ResourceManager.GetString("GetAuthenticationInformation_AuthenticationConfigurationNotFoundException", resourceCulture);
            }
        }
        
        public static string GetAuthenticationModules_InvalidClientTypeException {
            get {
                return ResourceManager.GetString("GetAuthenticationModules_InvalidClientTypeException", resourceCulture);
            }
        }
        
        public static string GetAuthenticationModules_InvalidFilterException {
            get {
                return ResourceManager.GetString("GetAuthenticationModules_InvalidFilterException", resourceCulture);
            }
        }
        
        public static string GetAuthenticationModules_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("GetAuthenticationModules_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string GetConstraintRules_AccessRuleException_FieldNotFound {
            get {
                return ResourceManager.GetString("GetConstraintRules_AccessRuleException_FieldNotFound", resourceCulture);
            }
        }
        
        public static string GetConstraintRules_ObjectNotFoundException_UserNotFound {
            get {
                return ResourceManager.GetString("GetConstraintRules_ObjectNotFoundException_UserNotFound", resourceCulture);
            }
        }
        
        public static string GetDocument_FileNotFoundException {
            get {
                return ResourceManager.GetString("GetDocument_FileNotFoundException", resourceCulture);
            }
        }
        
        public static string GetDocument_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetDocument_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetDocument_InsufficientAccessRightsException_CheckOut {
            get {
                return ResourceManager.GetString("GetDocument_InsufficientAccessRightsException_CheckOut", resourceCulture);
            }
        }
        
        public static string GetDocument_InvalidDocumentOperationException_CheckOut {
            get {
                return ResourceManager.GetString("GetDocument_InvalidDocumentOperationException_CheckOut", resourceCulture);
            }
        }
        
        public static string GetDocument_VersionNotFoundException {
            get {
                return ResourceManager.GetString("GetDocument_VersionNotFoundException", resourceCulture);
            }
        }
        
        public static string GetDownloads_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetDownloads_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetDummyObjectForExternalObject_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("GetDummyObjectForExternalObject_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string GetExternalObjectByReference_ExternalReferenceNotFoundException {
            get {
                return ResourceManager.GetString("GetExternalObjectByReference_ExternalReferenceNotFoundException", resourceCulture);
            }
        }
        
        public static string GetExternalObjectByReference_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("GetExternalObjectByReference_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string GetExternalQueryResult_LookupPluginNotFoundException {
            get {
                return ResourceManager.GetString("GetExternalQueryResult_LookupPluginNotFoundException", resourceCulture);
            }
        }
        
        public static string GetExternalQueryResult_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("GetExternalQueryResult_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string GetFavorites_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetFavorites_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetFieldNameForObjectTypeDefinitionId_ObjecttypedefinitionNotFoundException {
            get {
                return ResourceManager.GetString("GetFieldNameForObjectTypeDefinitionId_ObjecttypedefinitionNotFoundException", resourceCulture);
            }
        }
        
        public static string GetFieldNameForObjectTypeDefinitionId_ObjecttypedefinitionNotFoundException_FieldIdNotFound {
            get {
                return ResourceManager.GetString("GetFieldNameForObjectTypeDefinitionId_ObjecttypedefinitionNotFoundException_FieldIdNotFo" +
                        "und", resourceCulture);
            }
        }
        
        public static string GetFieldNameForObjectTypeDefinitionId_ObjecttypedefinitionNotFoundException_WrongType {
            get {
                return ResourceManager.GetString("GetFieldNameForObjectTypeDefinitionId_ObjecttypedefinitionNotFoundException_WrongType", resourceCulture);
            }
        }
        
        public static string GetFieldNameForObjectTypeDefinitionId_QueryException {
            get {
                return ResourceManager.GetString("GetFieldNameForObjectTypeDefinitionId_QueryException", resourceCulture);
            }
        }
        
        public static string GetHistoryMetadata_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetHistoryMetadata_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetHistoryMetadata_MetadataInvalid {
            get {
                return ResourceManager.GetString("GetHistoryMetadata_MetadataInvalid", resourceCulture);
            }
        }
        
        public static string GetHistoryMetadata_MetadataNotFoundException {
            get {
                return ResourceManager.GetString("GetHistoryMetadata_MetadataNotFoundException", resourceCulture);
            }
        }
        
        public static string GetHistoryObjectList_InvalidObjectTypeClassesException {
            get {
                return ResourceManager.GetString("GetHistoryObjectList_InvalidObjectTypeClassesException", resourceCulture);
            }
        }
        
        public static string GetImportLog_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("GetImportLog_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string GetImportSessions_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("GetImportSessions_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string GetLoggings_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetLoggings_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetLookupPluginResultSet_LookupPluginNotFoundException {
            get {
                return ResourceManager.GetString("GetLookupPluginResultSet_LookupPluginNotFoundException", resourceCulture);
            }
        }
        
        public static string GetLookupPluginResultSet_LookupPluginRequestFailedException {
            get {
                return ResourceManager.GetString("GetLookupPluginResultSet_LookupPluginRequestFailedException", resourceCulture);
            }
        }
        
        public static string GetMailAttachment_AttachmentNotFound {
            get {
                return ResourceManager.GetString("GetMailAttachment_AttachmentNotFound", resourceCulture);
            }
        }
        
        public static string GetMailPreviewResponse_InvalidDocumentFormatException {
            get {
                return ResourceManager.GetString("GetMailPreviewResponse_InvalidDocumentFormatException", resourceCulture);
            }
        }
        
        public static string GetMailPreviewResponse_VersionNotFoundException {
            get {
                return ResourceManager.GetString("GetMailPreviewResponse_VersionNotFoundException", resourceCulture);
            }
        }
        
        public static string GetNotes_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetNotes_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetObject_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetObject_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetObject_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("GetObject_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string GetObjectRelations_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("GetObjectRelations_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string GetObjectTypeDefinitionByName_ObjecttypedefinitionNotFoundException {
            get {
                return ResourceManager.GetString("GetObjectTypeDefinitionByName_ObjecttypedefinitionNotFoundException", resourceCulture);
            }
        }
        
        public static string GetRightsForUser_AccessRuleException_MultipleAssignmentsFound {
            get {
                return ResourceManager.GetString("GetRightsForUser_AccessRuleException_MultipleAssignmentsFound", resourceCulture);
            }
        }
        
        public static string GetSavedQueries_InvalidDataFormatException_InvalidQueryFilter {
            get {
                return ResourceManager.GetString("GetSavedQueries_InvalidDataFormatException_InvalidQueryFilter", resourceCulture);
            }
        }
        
        public static string GetTask_TaskNotFoundException {
            get {
                return ResourceManager.GetString("GetTask_TaskNotFoundException", resourceCulture);
            }
        }
        
        public static string GetTasks_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("GetTasks_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string GetTasks_MissingWorkflowRoleException {
            get {
                return ResourceManager.GetString("GetTasks_MissingWorkflowRoleException", resourceCulture);
            }
        }
        
        public static string GetTaskTemplateRegistrations_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("GetTaskTemplateRegistrations_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string GetVersionList_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetVersionList_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetWorkflowActionConfiguration_WorkflowConfigurationException_WorkflowActionNotFound {
            get {
                return ResourceManager.GetString("GetWorkflowActionConfiguration_WorkflowConfigurationException_WorkflowActionNotFound", resourceCulture);
            }
        }
        
        public static string GetWorkflowObjects_WorkflowNotFoundException {
            get {
                return ResourceManager.GetString("GetWorkflowObjects_WorkflowNotFoundException", resourceCulture);
            }
        }
        
        public static string GetWorkflowRolesForUser_AccessRuleException_MultipleAssignmentsFound {
            get {
                return ResourceManager.GetString("GetWorkflowRolesForUser_AccessRuleException_MultipleAssignmentsFound", resourceCulture);
            }
        }
        
        public static string GetWorkflows_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("GetWorkflows_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string GetWorkflows_MissingWorkflowRoleException {
            get {
                return ResourceManager.GetString("GetWorkflows_MissingWorkflowRoleException", resourceCulture);
            }
        }
        
        public static string GetWorkflowTemplate_InvalidWorkflowTemplate {
            get {
                return ResourceManager.GetString("GetWorkflowTemplate_InvalidWorkflowTemplate", resourceCulture);
            }
        }
        
        public static string GetWorkflowTemplate_WorkflowModelNotFound {
            get {
                return ResourceManager.GetString("GetWorkflowTemplate_WorkflowModelNotFound", resourceCulture);
            }
        }
        
        public static string ImportFile_InvalidDocumentOperationException_DocumentIsLocked {
            get {
                return ResourceManager.GetString("ImportFile_InvalidDocumentOperationException_DocumentIsLocked", resourceCulture);
            }
        }
        
        public static string ImportFilter_AllImports {
            get {
                return ResourceManager.GetString("ImportFilter_AllImports", resourceCulture);
            }
        }
        
        public static string ImportFilter_AllUsers {
            get {
                return ResourceManager.GetString("ImportFilter_AllUsers", resourceCulture);
            }
        }
        
        public static string ImportFilter_ImportsInProgress {
            get {
                return ResourceManager.GetString("ImportFilter_ImportsInProgress", resourceCulture);
            }
        }
        
        public static string ImportFilter_ImportsWithErrors {
            get {
                return ResourceManager.GetString("ImportFilter_ImportsWithErrors", resourceCulture);
            }
        }
        
        public static string ImportFilter_ImportsWithWarnings {
            get {
                return ResourceManager.GetString("ImportFilter_ImportsWithWarnings", resourceCulture);
            }
        }
        
        public static string ImportFilter_ResolvedImports {
            get {
                return ResourceManager.GetString("ImportFilter_ResolvedImports", resourceCulture);
            }
        }
        
        public static string ImportFilter_SuccessfulImports {
            get {
                return ResourceManager.GetString("ImportFilter_SuccessfulImports", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_ExistingSessionFoundException {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_ExistingSessionFoundException", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidLoginMethodException_InvalidUserName {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidLoginMethodException_InvalidUserName", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidLoginMethodException_MissingUserName {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidLoginMethodException_MissingUserName", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidSystemReferenceException_SystemLocked {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidSystemReferenceException_SystemLocked", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidSystemReferenceException_SystemNotFound {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidSystemReferenceException_SystemNotFound", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidUserLoginException_LoginDenied {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidUserLoginException_LoginDenied", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidUserLoginException_NoADGroups {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidUserLoginException_NoADGroups", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidUserLoginException_NoPrimaryGroup {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidUserLoginException_NoPrimaryGroup", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidUserLoginException_UserNotFound {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidUserLoginException_UserNotFound", resourceCulture);
            }
        }
        
        public static string IntegratedSecurityLogin_InvalidUserLoginException_UserOrGroupNotFound {
            get {
                return ResourceManager.GetString("IntegratedSecurityLogin_InvalidUserLoginException_UserOrGroupNotFound", resourceCulture);
            }
        }
        
        public static string InvalidCloudServiceGatewayPluginConfigurationException {
            get {
                return ResourceManager.GetString("InvalidCloudServiceGatewayPluginConfigurationException", resourceCulture);
            }
        }
        
        public static string InvalidOperationException {
            get {
                return ResourceManager.GetString("InvalidOperationException", resourceCulture);
            }
        }
        
        public static string InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string InvalidTwoFactorAuthenticationPluginConfigurationException {
            get {
                return ResourceManager.GetString("InvalidTwoFactorAuthenticationPluginConfigurationException", resourceCulture);
            }
        }
        
        public static string IsObjectCreationAllowed_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("IsObjectCreationAllowed_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string LicenseException_MaximalNumberOfSystemsExceeded {
            get {
                return ResourceManager.GetString("LicenseException_MaximalNumberOfSystemsExceeded", resourceCulture);
            }
        }
        
        public static string LogOutUser_AdminRequiredException {
            get {
                return ResourceManager.GetString("LogOutUser_AdminRequiredException", resourceCulture);
            }
        }
        
        public static string LogOutUser_SessionNotFoundException {
            get {
                return ResourceManager.GetString("LogOutUser_SessionNotFoundException", resourceCulture);
            }
        }
        
        public static string MailNewUserPassword_Body {
            get {
                return ResourceManager.GetString("MailNewUserPassword_Body", resourceCulture);
            }
        }
        
        public static string MailNewUserPassword_Subject {
            get {
                return ResourceManager.GetString("MailNewUserPassword_Subject", resourceCulture);
            }
        }
        
        public static string ObjectNotFoundException {
            get {
                return ResourceManager.GetString("ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string ObjectNotFoundException_AdminGroupNotFound {
            get {
                return ResourceManager.GetString("ObjectNotFoundException_AdminGroupNotFound", resourceCulture);
            }
        }
        
        public static string ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string PrepareServiceExtensionUpload_ServiceExtensionNotFound {
            get {
                return ResourceManager.GetString("PrepareServiceExtensionUpload_ServiceExtensionNotFound", resourceCulture);
            }
        }
        
        public static string RemoveDeleteFlag_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("RemoveDeleteFlag_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string RemoveFromFavorites_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("RemoveFromFavorites_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string RemoveFromMyWorkspace_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("RemoveFromMyWorkspace_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string ResetUserPassword_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("ResetUserPassword_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string ResetUserPassword_InsufficientAdminRightsException {
            get {
                return ResourceManager.GetString("ResetUserPassword_InsufficientAdminRightsException", resourceCulture);
            }
        }
        
        public static string ResetUserPassword_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("ResetUserPassword_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string ResetUserPassword_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("ResetUserPassword_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string RestoreBackup_IvalidBackupInstructionException {
            get {
                return ResourceManager.GetString("RestoreBackup_IvalidBackupInstructionException", resourceCulture);
            }
        }
        
        public static string RestoreBackup_WrongMaintenanceOperationModeException {
            get {
                return ResourceManager.GetString("RestoreBackup_WrongMaintenanceOperationModeException", resourceCulture);
            }
        }
        
        public static string SaveAdvancedQuery_InvalidDataFormatException_InvalidQueryType {
            get {
                return ResourceManager.GetString("SaveAdvancedQuery_InvalidDataFormatException_InvalidQueryType", resourceCulture);
            }
        }
        
        public static string SaveAdvancedQuery_InvalidDataFormatException_MissingQuery {
            get {
                return ResourceManager.GetString("SaveAdvancedQuery_InvalidDataFormatException_MissingQuery", resourceCulture);
            }
        }
        
        public static string SaveAdvancedQuery_InvalidDataFormatException_NoQueryDefinitionSubmitted {
            get {
                return ResourceManager.GetString("SaveAdvancedQuery_InvalidDataFormatException_NoQueryDefinitionSubmitted", resourceCulture);
            }
        }
        
        public static string SaveAdvancedQuery_InvalidUserException {
            get {
                return ResourceManager.GetString("SaveAdvancedQuery_InvalidUserException", resourceCulture);
            }
        }
        
        public static string SaveSimpleQuery_InvalidDataFormatException_InvalidQueryFilter {
            get {
                return ResourceManager.GetString("SaveSimpleQuery_InvalidDataFormatException_InvalidQueryFilter", resourceCulture);
            }
        }
        
        public static string SaveSimpleQuery_InvalidDataFormatException_MissingQuery {
            get {
                return ResourceManager.GetString("SaveSimpleQuery_InvalidDataFormatException_MissingQuery", resourceCulture);
            }
        }
        
        public static string SaveSimpleQuery_InvalidDataFormatException_NoSearchText {
            get {
                return ResourceManager.GetString("SaveSimpleQuery_InvalidDataFormatException_NoSearchText", resourceCulture);
            }
        }
        
        public static string SaveSimpleQuery_InvalidUserException {
            get {
                return ResourceManager.GetString("SaveSimpleQuery_InvalidUserException", resourceCulture);
            }
        }
        
        public static string SearchDeniedInvalidExecutionContext {
            get {
                return ResourceManager.GetString("SearchDeniedInvalidExecutionContext", resourceCulture);
            }
        }
        
        public static string SearchQueryParseError {
            get {
                return ResourceManager.GetString("SearchQueryParseError", resourceCulture);
            }
        }
        
        public static string SearchQueryTimeExceeded {
            get {
                return ResourceManager.GetString("SearchQueryTimeExceeded", resourceCulture);
            }
        }
        
        public static string SearchQueryTooComplex {
            get {
                return ResourceManager.GetString("SearchQueryTooComplex", resourceCulture);
            }
        }
        
        public static string SearchQueryUnexpectedError {
            get {
                return ResourceManager.GetString("SearchQueryUnexpectedError", resourceCulture);
            }
        }
        
        public static string SecuredContent_RuntimePasswordNotSet {
            get {
                return ResourceManager.GetString("SecuredContent_RuntimePasswordNotSet", resourceCulture);
            }
        }
        
        public static string SecuredContent_WrongPasswordOrPassphrase {
            get {
                return ResourceManager.GetString("SecuredContent_WrongPasswordOrPassphrase", resourceCulture);
            }
        }
        
        public static string SendTestEMail_Body {
            get {
                return ResourceManager.GetString("SendTestEMail_Body", resourceCulture);
            }
        }
        
        public static string SendTestEMail_InvalidOperationException {
            get {
                return ResourceManager.GetString("SendTestEMail_InvalidOperationException", resourceCulture);
            }
        }
        
        public static string SendTestEMail_Subject {
            get {
                return ResourceManager.GetString("SendTestEMail_Subject", resourceCulture);
            }
        }
        
        public static string ServerCustomizationException_ServerCustomizationObjecttypeIdMissing {
            get {
                return ResourceManager.GetString("ServerCustomizationException_ServerCustomizationObjecttypeIdMissing", resourceCulture);
            }
        }
        
        public static string ServerCustomizationException_ServerCustomizationRegistredSystemIdIsNull {
            get {
                return ResourceManager.GetString("ServerCustomizationException_ServerCustomizationRegistredSystemIdIsNull", resourceCulture);
            }
        }
        
        public static string SetAccessRuleAssignments_AccessRuleException_AccessRuleNotFound {
            get {
                return ResourceManager.GetString("SetAccessRuleAssignments_AccessRuleException_AccessRuleNotFound", resourceCulture);
            }
        }
        
        public static string SetAccessRuleAssignments_AccessRuleException_InvalidAccessRight {
            get {
                return ResourceManager.GetString("SetAccessRuleAssignments_AccessRuleException_InvalidAccessRight", resourceCulture);
            }
        }
        
        public static string SetAccessRuleAssignments_AccessRuleException_UserOrGroupNotFound {
            get {
                return ResourceManager.GetString("SetAccessRuleAssignments_AccessRuleException_UserOrGroupNotFound", resourceCulture);
            }
        }
        
        public static string SetAccessRuleAssignments_AccessRuleException_WrongQueryType {
            get {
                return ResourceManager.GetString("SetAccessRuleAssignments_AccessRuleException_WrongQueryType", resourceCulture);
            }
        }
        
        public static string SetAccessRules_AccessRuleException_ConstraintMismatch {
            get {
                return ResourceManager.GetString("SetAccessRules_AccessRuleException_ConstraintMismatch", resourceCulture);
            }
        }
        
        public static string SetAccessRules_AccessRuleException_ConstraintNotFound {
            get {
                return ResourceManager.GetString("SetAccessRules_AccessRuleException_ConstraintNotFound", resourceCulture);
            }
        }
        
        public static string SetAccessRules_AccessRuleException_NoRuleDetails {
            get {
                return ResourceManager.GetString("SetAccessRules_AccessRuleException_NoRuleDetails", resourceCulture);
            }
        }
        
        public static string SetAccessRules_AccessRuleException_NoUpdateDuringHealthCheck {
            get {
                return ResourceManager.GetString("SetAccessRules_AccessRuleException_NoUpdateDuringHealthCheck", resourceCulture);
            }
        }
        
        public static string SetAccessRules_AccessRuleException_WrongConstraintType {
            get {
                return ResourceManager.GetString("SetAccessRules_AccessRuleException_WrongConstraintType", resourceCulture);
            }
        }
        
        public static string SetAccessRules_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetAccessRules_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetAcls_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("SetAcls_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string SetAcls_InvalidDataFormatException_WrongSecTypeOrSecRule {
            get {
                return ResourceManager.GetString("SetAcls_InvalidDataFormatException_WrongSecTypeOrSecRule", resourceCulture);
            }
        }
        
        public static string SetAcls_InvalidUserException_UserNotFound {
            get {
                return ResourceManager.GetString("SetAcls_InvalidUserException_UserNotFound", resourceCulture);
            }
        }
        
        public static string SetAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException {
            get {
                return ResourceManager.GetString("SetAuthenticationModuleConfiguration_InvalidAuthenticationConfigurationException", resourceCulture);
            }
        }
        
        public static string SetAuthenticationModuleConfiguration_InvalidSubnetListException {
            get {
                return ResourceManager.GetString("SetAuthenticationModuleConfiguration_InvalidSubnetListException", resourceCulture);
            }
        }
        
        public static string SetDeleteFlag_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("SetDeleteFlag_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string SetDownload_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("SetDownload_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string SetDownload_InvalidConfigurationException {
            get {
                return ResourceManager.GetString("SetDownload_InvalidConfigurationException", resourceCulture);
            }
        }
        
        public static string SetDownload_InvalidDataFormatException_NoMailAddress {
            get {
                return ResourceManager.GetString("SetDownload_InvalidDataFormatException_NoMailAddress", resourceCulture);
            }
        }
        
        public static string SetDownload_InvalidDataFormatException_NoMailUserName {
            get {
                return ResourceManager.GetString("SetDownload_InvalidDataFormatException_NoMailUserName", resourceCulture);
            }
        }
        
        public static string SetDownload_InvalidDataFormatException_NoRecipients {
            get {
                return ResourceManager.GetString("SetDownload_InvalidDataFormatException_NoRecipients", resourceCulture);
            }
        }
        
        public static string SetDownload_InvalidDataFormatException_ValidUntilInPast {
            get {
                return ResourceManager.GetString("SetDownload_InvalidDataFormatException_ValidUntilInPast", resourceCulture);
            }
        }
        
        public static string SetDownload_MissingLinkException {
            get {
                return ResourceManager.GetString("SetDownload_MissingLinkException", resourceCulture);
            }
        }
        
        public static string SetDownload_NoExternalUserException {
            get {
                return ResourceManager.GetString("SetDownload_NoExternalUserException", resourceCulture);
            }
        }
        
        public static string SetDownload_UserNotFoundException {
            get {
                return ResourceManager.GetString("SetDownload_UserNotFoundException", resourceCulture);
            }
        }
        
        public static string SetExtendedAccessRule_AccessRuleException_AND_OR_NoSubItems {
            get {
                return ResourceManager.GetString("SetExtendedAccessRule_AccessRuleException_AND_OR_NoSubItems", resourceCulture);
            }
        }
        
        public static string SetExtendedAccessRule_AccessRuleException_FieldOperatorValue {
            get {
                return ResourceManager.GetString("SetExtendedAccessRule_AccessRuleException_FieldOperatorValue", resourceCulture);
            }
        }
        
        public static string SetExtendedAccessRule_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("SetExtendedAccessRule_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string SetExtendedAccessRule_InvalidUserException {
            get {
                return ResourceManager.GetString("SetExtendedAccessRule_InvalidUserException", resourceCulture);
            }
        }
        
        public static string SetFirstRegisteredSystem_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetFirstRegisteredSystem_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetFirstRegisteredSystem_WrongMaintenanceOperationModeException {
            get {
                return ResourceManager.GetString("SetFirstRegisteredSystem_WrongMaintenanceOperationModeException", resourceCulture);
            }
        }
        
        public static string SetFirstRegisteredSystem_WrongVersionOperationModeException {
            get {
                return ResourceManager.GetString("SetFirstRegisteredSystem_WrongVersionOperationModeException", resourceCulture);
            }
        }
        
        public static string SetImageResourceContent_InvalidIconImageContent {
            get {
                return ResourceManager.GetString("SetImageResourceContent_InvalidIconImageContent", resourceCulture);
            }
        }
        
        public static string SetImageResourceEntry_InvalidImageResourceType {
            get {
                return ResourceManager.GetString("SetImageResourceEntry_InvalidImageResourceType", resourceCulture);
            }
        }
        
        public static string SetImageResourceEntry_ResourceNameInvalid {
            get {
                return ResourceManager.GetString("SetImageResourceEntry_ResourceNameInvalid", resourceCulture);
            }
        }
        
        public static string SetImageResourceEntry_ResourceNameMissing {
            get {
                return ResourceManager.GetString("SetImageResourceEntry_ResourceNameMissing", resourceCulture);
            }
        }
        
        public static string SetImportUser_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("SetImportUser_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string SetImportUser_InvalidSubnetListException {
            get {
                return ResourceManager.GetString("SetImportUser_InvalidSubnetListException", resourceCulture);
            }
        }
        
        public static string SetImportUser_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetImportUser_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetImportUser_UserAlreadyExistsException {
            get {
                return ResourceManager.GetString("SetImportUser_UserAlreadyExistsException", resourceCulture);
            }
        }
        
        public static string SetIndexDirectory_WrongMaintenanceOperationModeException {
            get {
                return ResourceManager.GetString("SetIndexDirectory_WrongMaintenanceOperationModeException", resourceCulture);
            }
        }
        
        public static string SetIndexDirectory_WrongVersionOperationModeException {
            get {
                return ResourceManager.GetString("SetIndexDirectory_WrongVersionOperationModeException", resourceCulture);
            }
        }
        
        public static string SetLookupPluginConfiguration_InvalidLookupPluginConfigurationException {
            get {
                return ResourceManager.GetString("SetLookupPluginConfiguration_InvalidLookupPluginConfigurationException", resourceCulture);
            }
        }
        
        public static string SetLookupPluginConfiguration_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetLookupPluginConfiguration_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetNote_NoMetadataException {
            get {
                return ResourceManager.GetString("SetNote_NoMetadataException", resourceCulture);
            }
        }
        
        public static string SetNoteState_InvalidOperationOnNoteException_InvalidNoteState {
            get {
                return ResourceManager.GetString("SetNoteState_InvalidOperationOnNoteException_InvalidNoteState", resourceCulture);
            }
        }
        
        public static string SetNoteState_InvalidOperationOnNoteException_WrongUser {
            get {
                return ResourceManager.GetString("SetNoteState_InvalidOperationOnNoteException_WrongUser", resourceCulture);
            }
        }
        
        public static string SetObject_DuplicateUserOrGroupException {
            get {
                return ResourceManager.GetString("SetObject_DuplicateUserOrGroupException", resourceCulture);
            }
        }
        
        public static string SetObject_InsufficientAdminRightsException {
            get {
                return ResourceManager.GetString("SetObject_InsufficientAdminRightsException", resourceCulture);
            }
        }
        
        public static string SetObject_InvalidDocumentOperationException_NoDocumentType {
            get {
                return ResourceManager.GetString("SetObject_InvalidDocumentOperationException_NoDocumentType", resourceCulture);
            }
        }
        
        public static string SetObject_InvalidDocumentOperationException_NoVersionFileNameForDocument {
            get {
                return ResourceManager.GetString("SetObject_InvalidDocumentOperationException_NoVersionFileNameForDocument", resourceCulture);
            }
        }
        
        public static string SetObject_InvalidOperationException_ExternalObject {
            get {
                return ResourceManager.GetString("SetObject_InvalidOperationException_ExternalObject", resourceCulture);
            }
        }
        
        public static string SetObject_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetObject_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetObject_KeyValidationException {
            get {
                return ResourceManager.GetString("SetObject_KeyValidationException", resourceCulture);
            }
        }
        
        public static string SetObject_NoMetadataException {
            get {
                return ResourceManager.GetString("SetObject_NoMetadataException", resourceCulture);
            }
        }
        
        public static string SetObject_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("SetObject_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string SetObject_RequiredFieldMissingException_Name {
            get {
                return ResourceManager.GetString("SetObject_RequiredFieldMissingException_Name", resourceCulture);
            }
        }
        
        public static string SetObject_SecuredContentException_CannotChangeCollection {
            get {
                return ResourceManager.GetString("SetObject_SecuredContentException_CannotChangeCollection", resourceCulture);
            }
        }
        
        public static string SetObject_SecuredContentException_CollectionNotFound {
            get {
                return ResourceManager.GetString("SetObject_SecuredContentException_CollectionNotFound", resourceCulture);
            }
        }
        
        public static string SetObjectProperties_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("SetObjectProperties_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string SetObjectProperties_InvalidDataFormatException_NoData {
            get {
                return ResourceManager.GetString("SetObjectProperties_InvalidDataFormatException_NoData", resourceCulture);
            }
        }
        
        public static string SetObjectProperties_InvalidOperationException {
            get {
                return ResourceManager.GetString("SetObjectProperties_InvalidOperationException", resourceCulture);
            }
        }
        
        public static string SetObjectProperties_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("SetObjectProperties_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string SetObjectRelations_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("SetObjectRelations_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string SetObjectRelations_InsufficientAccessRightsException_Users {
            get {
                return ResourceManager.GetString("SetObjectRelations_InsufficientAccessRightsException_Users", resourceCulture);
            }
        }
        
        public static string SetObjectRelations_InsufficientAdminRightsException {
            get {
                return ResourceManager.GetString("SetObjectRelations_InsufficientAdminRightsException", resourceCulture);
            }
        }
        
        public static string SetObjectRelations_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("SetObjectRelations_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string SetObjectType_InvalidDataFormatException_CannotUseUserOrGroupTypeIdentifierOnOtherTypes {
            get {
                return ResourceManager.GetString("SetObjectType_InvalidDataFormatException_CannotUseUserOrGroupTypeIdentifierOnOtherTypes", resourceCulture);
            }
        }
        
        public static string SetObjectType_InvalidDataFormatException_InvalidXmlTemplate {
            get {
                return ResourceManager.GetString("SetObjectType_InvalidDataFormatException_InvalidXmlTemplate", resourceCulture);
            }
        }
        
        public static string SetObjectType_InvalidDataFormatException_WrongAllowedParenttypesSpecified {
            get {
                return ResourceManager.GetString("SetObjectType_InvalidDataFormatException_WrongAllowedParenttypesSpecified", resourceCulture);
            }
        }
        
        public static string SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForDocument {
            get {
                return ResourceManager.GetString("SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForDocument", resourceCulture);
            }
        }
        
        public static string SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForGroup {
            get {
                return ResourceManager.GetString("SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForGroup", resourceCulture);
            }
        }
        
        public static string SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForUser {
            get {
                return ResourceManager.GetString("SetObjectType_InvalidDataFormatException_WrongTypeIdentifierForUser", resourceCulture);
            }
        }
        
        public static string SetObjectType_ObjectTypeExistException {
            get {
                return ResourceManager.GetString("SetObjectType_ObjectTypeExistException", resourceCulture);
            }
        }
        
        public static string SetObjectType_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("SetObjectType_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string SetObjectType_RequiredFieldMissingException_IconMissing {
            get {
                return ResourceManager.GetString("SetObjectType_RequiredFieldMissingException_IconMissing", resourceCulture);
            }
        }
        
        public static string SetObjectType_RequiredFieldMissingException_Name {
            get {
                return ResourceManager.GetString("SetObjectType_RequiredFieldMissingException_Name", resourceCulture);
            }
        }
        
        public static string SetObjectType_RequiredFieldMissingException_WrongTypeIdentifier {
            get {
                return ResourceManager.GetString("SetObjectType_RequiredFieldMissingException_WrongTypeIdentifier", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_ObjectTypeDefinitionExistException {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_ObjectTypeDefinitionExistException", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_ObjecttypedefinitionNotFoundException {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_ObjecttypedefinitionNotFoundException", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_RequiredFieldMissingException {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_RequiredFieldMissingException", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_SecuredContentNotString {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_SecuredContentNotString", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_SystemObjectTypeDefinitionException {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_SystemObjectTypeDefinitionException", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_SystemObjectTypeDefinitionException_CloudServiceGateway {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_SystemObjectTypeDefinitionException_CloudServiceGateway", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_UserListForCurrentWorkflowNotAllowed {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_UserListForCurrentWorkflowNotAllowed", resourceCulture);
            }
        }
        
        public static string SetObjectTypeDefinition_UserListNonNumeric {
            get {
                return ResourceManager.GetString("SetObjectTypeDefinition_UserListNonNumeric", resourceCulture);
            }
        }
        
        public static string SetOperationPluginConfiguration_InvalidOperationPluginConfigurationException {
            get {
                return ResourceManager.GetString("SetOperationPluginConfiguration_InvalidOperationPluginConfigurationException", resourceCulture);
            }
        }
        
        public static string SetParent_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("SetParent_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string SetParent_InsufficientAdminRightsException {
            get {
                return ResourceManager.GetString("SetParent_InsufficientAdminRightsException", resourceCulture);
            }
        }
        
        public static string SetParent_InvalidObjectOperationException_BelowItself {
            get {
                return ResourceManager.GetString("SetParent_InvalidObjectOperationException_BelowItself", resourceCulture);
            }
        }
        
        public static string SetParent_InvalidObjectOperationException_MaintenanceMode {
            get {
                return ResourceManager.GetString("SetParent_InvalidObjectOperationException_MaintenanceMode", resourceCulture);
            }
        }
        
        public static string SetParent_InvalidObjectOperationException_SubTypeNotAllowed {
            get {
                return ResourceManager.GetString("SetParent_InvalidObjectOperationException_SubTypeNotAllowed", resourceCulture);
            }
        }
        
        public static string SetParent_ObjectNotFoundException {
            get {
                return ResourceManager.GetString("SetParent_ObjectNotFoundException", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_CannotLockFirstRegisteredSystemException {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_CannotLockFirstRegisteredSystemException", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_DuplicateRegisteredSystemException {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_DuplicateRegisteredSystemException", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_ExternalGroupMustNotEqualAdminGroupException {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_ExternalGroupMustNotEqualAdminGroupException", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_InvalidCulture {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_InvalidCulture", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_NoMetadataException {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_NoMetadataException", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_RequiredFieldMissingException {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_RequiredFieldMissingException", resourceCulture);
            }
        }
        
        public static string SetRegisteredSystem_RequiredFieldMissingException_MailConfig {
            get {
                return ResourceManager.GetString("SetRegisteredSystem_RequiredFieldMissingException_MailConfig", resourceCulture);
            }
        }
        
        public static string SetServerSetting_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetServerSetting_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfigurationException {
            get {
                return ResourceManager.GetString("SetTwoFactorAuthenticationPluginConfiguration_InvalidTwoFactorAuthenticationPluginConfig" +
                        "urationException", resourceCulture);
            }
        }
        
        public static string SetUserSetting_InvalidUserException {
            get {
                return ResourceManager.GetString("SetUserSetting_InvalidUserException", resourceCulture);
            }
        }
        
        public static string SetUserSetting_NoMetadataException {
            get {
                return ResourceManager.GetString("SetUserSetting_NoMetadataException", resourceCulture);
            }
        }
        
        public static string SetUserSetting_NoMetadataException_InvalidCharacters {
            get {
                return ResourceManager.GetString("SetUserSetting_NoMetadataException_InvalidCharacters", resourceCulture);
            }
        }
        
        public static string SetVersion_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("SetVersion_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string SetVersion_InvalidDocumentOperationException_CheckedOutByDifferentUser {
            get {
                return ResourceManager.GetString("SetVersion_InvalidDocumentOperationException_CheckedOutByDifferentUser", resourceCulture);
            }
        }
        
        public static string SetVersion_InvalidDocumentOperationException_CheckInWithoutCheckOut {
            get {
                return ResourceManager.GetString("SetVersion_InvalidDocumentOperationException_CheckInWithoutCheckOut", resourceCulture);
            }
        }
        
        public static string SetVersion_InvalidDocumentOperationException_DocFileNameMissing {
            get {
                return ResourceManager.GetString("SetVersion_InvalidDocumentOperationException_DocFileNameMissing", resourceCulture);
            }
        }
        
        public static string SetVersion_InvalidDocumentOperationException_NonDocType {
            get {
                return ResourceManager.GetString("SetVersion_InvalidDocumentOperationException_NonDocType", resourceCulture);
            }
        }
        
        public static string SetVersion_InvalidDocumentOperationException_SystemLockedDocument {
            get {
                return ResourceManager.GetString("SetVersion_InvalidDocumentOperationException_SystemLockedDocument", resourceCulture);
            }
        }
        
        public static string SetVersion_InvalidDocumentOperationException_WrongFileExtension {
            get {
                return ResourceManager.GetString("SetVersion_InvalidDocumentOperationException_WrongFileExtension", resourceCulture);
            }
        }
        
        public static string SetVersionNumber_VersionNotFoundException {
            get {
                return ResourceManager.GetString("SetVersionNumber_VersionNotFoundException", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetWorkflowModel_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_ActionClassNotFound {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_ActionClassNotFound", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_AssignmentsOnNonUserTask {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_AssignmentsOnNonUserTask", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_CannotUpdateSystemWorkflow {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_CannotUpdateSystemWorkflow", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_DefaultTransitionContainsResult {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_DefaultTransitionContainsResult", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_EndTaskTemplateWithTransition {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_EndTaskTemplateWithTransition", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_GeneralValidationError {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_GeneralValidationError", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_InvalidTaskTemplateName {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_InvalidTaskTemplateName", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_InvalidWorkflowModel {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_InvalidWorkflowModel", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_MissingTransitionDestination {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_MissingTransitionDestination", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_MultipleDefaultTransitions {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_MultipleDefaultTransitions", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_MultipleStartTaskTemplates {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_MultipleStartTaskTemplates", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_NeedIdAndVersionForUpdate {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_NeedIdAndVersionForUpdate", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_NoAssignmentsOnUserTask {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_NoAssignmentsOnUserTask", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_RequiredFieldNotVisible {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_RequiredFieldNotVisible", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TaskActionCannotBeBoundToState {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TaskActionCannotBeBoundToState", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TaskActionClassNotFound {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TaskActionClassNotFound", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TaskTemplateIllegalAccessRights {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TaskTemplateIllegalAccessRights", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TaskTemplateNameNotUnique {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TaskTemplateNameNotUnique", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TaskTemplateWithoutTransitions {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TaskTemplateWithoutTransitions", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TextFormatInvalid {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TextFormatInvalid", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_TransitionDestinationNotFound {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_TransitionDestinationNotFound", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_UserListNonNumeric {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_UserListNonNumeric", resourceCulture);
            }
        }
        
        public static string SetWorkflowModel_WorkflowConfigurationException_WorkflowModelNotFound {
            get {
                return ResourceManager.GetString("SetWorkflowModel_WorkflowConfigurationException_WorkflowModelNotFound", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_InvalidRegistrationType {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_InvalidRegistrationType", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_ObjectNotFoundException_UserOrGroupNotFound {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_ObjectNotFoundException_UserOrGroupNotFound", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_ObjecttypeNotFoundException {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_ObjecttypeNotFoundException", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_WorkflowConfigurationException_ExistingRegistrationFound {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_WorkflowConfigurationException_ExistingRegistrationFound", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_WorkflowConfigurationException_OnlyOneRegistrationAllowed {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_WorkflowConfigurationException_OnlyOneRegistrationAllowed", resourceCulture);
            }
        }
        
        public static string SetWorkflowModelRegistrations_WorkflowModelNotFoundException {
            get {
                return ResourceManager.GetString("SetWorkflowModelRegistrations_WorkflowModelNotFoundException", resourceCulture);
            }
        }
        
        public static string SetWorkflowRoleAssignments_MultipleUsersForAssignments {
            get {
                return ResourceManager.GetString("SetWorkflowRoleAssignments_MultipleUsersForAssignments", resourceCulture);
            }
        }
        
        public static string StartWorkflow_FileNotFoundException {
            get {
                return ResourceManager.GetString("StartWorkflow_FileNotFoundException", resourceCulture);
            }
        }
        
        public static string StartWorkflow_InvalidDataFormatException_ValidationFailed {
            get {
                return ResourceManager.GetString("StartWorkflow_InvalidDataFormatException_ValidationFailed", resourceCulture);
            }
        }
        
        public static string StartWorkflow_RequiredFieldMissingException {
            get {
                return ResourceManager.GetString("StartWorkflow_RequiredFieldMissingException", resourceCulture);
            }
        }
        
        public static string StartWorkflow_WorkflowRuntimeException_MissingObjectsForWorkflow {
            get {
                return ResourceManager.GetString("StartWorkflow_WorkflowRuntimeException_MissingObjectsForWorkflow", resourceCulture);
            }
        }
        
        public static string StartWorkflow_WorkflowRuntimeException_MissingWorkflowModel {
            get {
                return ResourceManager.GetString("StartWorkflow_WorkflowRuntimeException_MissingWorkflowModel", resourceCulture);
            }
        }
        
        public static string StartWorkflow_WorkflowRuntimeException_NoAccessOnObject {
            get {
                return ResourceManager.GetString("StartWorkflow_WorkflowRuntimeException_NoAccessOnObject", resourceCulture);
            }
        }
        
        public static string StartWorkflow_WorkflowRuntimeException_WorkflowStartNotAllowed {
            get {
                return ResourceManager.GetString("StartWorkflow_WorkflowRuntimeException_WorkflowStartNotAllowed", resourceCulture);
            }
        }
        
        public static string StartWorkflow_WorkflowUserLicenseException_NoWorkflowServerLicense {
            get {
                return ResourceManager.GetString("StartWorkflow_WorkflowUserLicenseException_NoWorkflowServerLicense", resourceCulture);
            }
        }
        
        public static string StopWorkflow_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("StopWorkflow_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string StopWorkflow_InvalidSystemReferenceException {
            get {
                return ResourceManager.GetString("StopWorkflow_InvalidSystemReferenceException", resourceCulture);
            }
        }
        
        public static string StopWorkflow_LogMessage {
            get {
                return ResourceManager.GetString("StopWorkflow_LogMessage", resourceCulture);
            }
        }
        
        public static string StopWorkflow_WorkflowNotFoundException {
            get {
                return ResourceManager.GetString("StopWorkflow_WorkflowNotFoundException", resourceCulture);
            }
        }
        
        public static string Stylesheet_InvalidColorCodesException {
            get {
                return ResourceManager.GetString("Stylesheet_InvalidColorCodesException", resourceCulture);
            }
        }
        
        public static string Supports2FAAttribute_TwoFactorAuthenticationRequiredException {
            get {
                return ResourceManager.GetString("Supports2FAAttribute_TwoFactorAuthenticationRequiredException", resourceCulture);
            }
        }
        
        public static string ToggleVersionDeleteFlag_DeleteVersionException_AtLeastOneVersionNeeded {
            get {
                return ResourceManager.GetString("ToggleVersionDeleteFlag_DeleteVersionException_AtLeastOneVersionNeeded", resourceCulture);
            }
        }
        
        public static string ToggleVersionDeleteFlag_InsufficientAccessRightsException {
            get {
                return ResourceManager.GetString("ToggleVersionDeleteFlag_InsufficientAccessRightsException", resourceCulture);
            }
        }
        
        public static string ToggleVersionDeleteFlag_VersionNotFoundException {
            get {
                return ResourceManager.GetString("ToggleVersionDeleteFlag_VersionNotFoundException", resourceCulture);
            }
        }
        
        public static string TransferOldIndex_WrongMaintenanceOperationModeException {
            get {
                return ResourceManager.GetString("TransferOldIndex_WrongMaintenanceOperationModeException", resourceCulture);
            }
        }
        
        public static string TransferOldIndex_WrongWrongDatabaseVersionException {
            get {
                return ResourceManager.GetString("TransferOldIndex_WrongWrongDatabaseVersionException", resourceCulture);
            }
        }
        
        public static string Unlock_InsufficientAccessRightsException_MissingPermissions {
            get {
                return ResourceManager.GetString("Unlock_InsufficientAccessRightsException_MissingPermissions", resourceCulture);
            }
        }
        
        public static string Unlock_InsufficientAccessRightsException_WrongUser {
            get {
                return ResourceManager.GetString("Unlock_InsufficientAccessRightsException_WrongUser", resourceCulture);
            }
        }
        
        public static string Unlock_UnlockException {
            get {
                return ResourceManager.GetString("Unlock_UnlockException", resourceCulture);
            }
        }
        
        public static string UpdateDatabase_WrongMaintenanceOperationModeException {
            get {
                return ResourceManager.GetString("UpdateDatabase_WrongMaintenanceOperationModeException", resourceCulture);
            }
        }
        
        public static string UpdateInternalObjectForId_ExternalReferenceNotFoundException {
            get {
                return ResourceManager.GetString("UpdateInternalObjectForId_ExternalReferenceNotFoundException", resourceCulture);
            }
        }
        
        public static string UserLogin_AccountExpiredException {
            get {
                return ResourceManager.GetString("UserLogin_AccountExpiredException", resourceCulture);
            }
        }
        
        public static string UserLogin_ContinueWithExternalLogin {
            get {
                return ResourceManager.GetString("UserLogin_ContinueWithExternalLogin", resourceCulture);
            }
        }
        
        public static string UserLogin_ExistingSessionFoundException {
            get {
                return ResourceManager.GetString("UserLogin_ExistingSessionFoundException", resourceCulture);
            }
        }
        
        public static string UserLogin_ExternalLoginSuccessful {
            get {
                return ResourceManager.GetString("UserLogin_ExternalLoginSuccessful", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidSystemReferenceException_SystemLocked {
            get {
                return ResourceManager.GetString("UserLogin_InvalidSystemReferenceException_SystemLocked", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidSystemReferenceException_SystemNotFound {
            get {
                return ResourceManager.GetString("UserLogin_InvalidSystemReferenceException_SystemNotFound", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidUserLoginException {
            get {
                return ResourceManager.GetString("UserLogin_InvalidUserLoginException", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidUserLoginException_BlockedFor {
            get {
                return ResourceManager.GetString("UserLogin_InvalidUserLoginException_BlockedFor", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidUserLoginException_IntegratedSecurityLogin {
            get {
                return ResourceManager.GetString("UserLogin_InvalidUserLoginException_IntegratedSecurityLogin", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidUserLoginException_LoginDenied {
            get {
                return ResourceManager.GetString("UserLogin_InvalidUserLoginException_LoginDenied", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidUserLoginException_NoDirectLoginAllowed {
            get {
                return ResourceManager.GetString("UserLogin_InvalidUserLoginException_NoDirectLoginAllowed", resourceCulture);
            }
        }
        
        public static string UserLogin_InvalidUserLoginException_SessionInvalid {
            get {
                return ResourceManager.GetString("UserLogin_InvalidUserLoginException_SessionInvalid", resourceCulture);
            }
        }
        
        public static string UserLogin_MaintenanceLoginException {
            get {
                return ResourceManager.GetString("UserLogin_MaintenanceLoginException", resourceCulture);
            }
        }
        
        public static string UserLogout_InvalidOperationException_LogoutApiUserNotAllowed {
            get {
                return ResourceManager.GetString("UserLogout_InvalidOperationException_LogoutApiUserNotAllowed", resourceCulture);
            }
        }
        
        public static string Validate2FARequest_TwoFactorAuthenticationRejectedException {
            get {
                return ResourceManager.GetString("Validate2FARequest_TwoFactorAuthenticationRejectedException", resourceCulture);
            }
        }
        
        public static string Validate2FARequest_TwoFactorAuthenticationValidationException {
            get {
                return ResourceManager.GetString("Validate2FARequest_TwoFactorAuthenticationValidationException", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_AutoTask {
            get {
                return ResourceManager.GetString("WorkflowEngine_AutoTask", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_EndTask {
            get {
                return ResourceManager.GetString("WorkflowEngine_EndTask", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_MultiUserTask {
            get {
                return ResourceManager.GetString("WorkflowEngine_MultiUserTask", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_MultiUserTaskAssignedTo {
            get {
                return ResourceManager.GetString("WorkflowEngine_MultiUserTaskAssignedTo", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_NewTask {
            get {
                return ResourceManager.GetString("WorkflowEngine_NewTask", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_NewTaskAssignedTo {
            get {
                return ResourceManager.GetString("WorkflowEngine_NewTaskAssignedTo", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_NoTaskAssignment {
            get {
                return ResourceManager.GetString("WorkflowEngine_NoTaskAssignment", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_NoTransitionFound {
            get {
                return ResourceManager.GetString("WorkflowEngine_NoTransitionFound", resourceCulture);
            }
        }
        
        public static string WorkflowEngine_StartTask {
            get {
                return ResourceManager.GetString("WorkflowEngine_StartTask", resourceCulture);
            }
        }
        
        public static string WorkflowProcessImport_InvalidDataFormatException {
            get {
                return ResourceManager.GetString("WorkflowProcessImport_InvalidDataFormatException", resourceCulture);
            }
        }
        
        public static string WorkflowProcessImportException_FailedProcessingTemplate {
            get {
                return ResourceManager.GetString("WorkflowProcessImportException_FailedProcessingTemplate", resourceCulture);
            }
        }
        
        public static string WorkflowProcessImportException_NoTemplate {
            get {
                return ResourceManager.GetString("WorkflowProcessImportException_NoTemplate", resourceCulture);
            }
        }
        
        public static string WorkflowSetApprovalStatusException_NoWorkflowObjects {
            get {
                return ResourceManager.GetString("WorkflowSetApprovalStatusException_NoWorkflowObjects", resourceCulture);
            }
        }
        
        public static string WorkflowSetApprovalStatusException_ObjectDoesNotBelongToWorkflow {
            get {
                return ResourceManager.GetString("WorkflowSetApprovalStatusException_ObjectDoesNotBelongToWorkflow", resourceCulture);
            }
        }
    }
}
