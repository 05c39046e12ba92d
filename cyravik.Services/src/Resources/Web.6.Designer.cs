namespace cyravik.Services.Resources {
    internal partial class Web {
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_generalTitle_Fields_TaskFormValidationScript {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.generalTitle.Fields.TaskFormValidationScript", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_generalTitle_Fields_TaskFormValidationScriptEmptyText {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.generalTitle.Fields.TaskFor" +
                        "mValidationScriptEmptyText", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_htmlFormTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.htmlFormTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_MultiUserTaskAbortResults_Fields_MultiUserTaskAbortResult {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.MultiUserTaskAbortResult" +
                        "s.Fields.MultiUserTaskAbortResult", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_MultiUserTaskAbortResults_Fields_MultiUserTaskAbortResultEmptyText {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.MultiUserTaskAbortResult" +
                        "s.Fields.MultiUserTaskAbortResultEmptyText", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_MultiUserTaskAbortResultsTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.MultiUserTaskAbortResult" +
                        "sTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_propertyFormTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.propertyFormTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle_LogTaskAssignmentToRoles {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle.LogTask" +
                        "AssignmentToRoles", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle_LogTaskAssignmentToUsersAndGroups {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle.LogTask" +
                        "AssignmentToUsersAndGroups", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle_TaskAssignedToRoles {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle.TaskAssi" +
                        "gnedToRoles", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle_TaskAssignedToRolesEmptyText {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle.TaskAssi" +
                        "gnedToRolesEmptyText", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle_TaskAssignedToUsersAndGroups {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle.TaskAssi" +
                        "gnedToUsersAndGroups", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_assignmentTitle_TaskAssignedToUsersAndGroupsEmptyText {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.assignmentTitle.TaskAssi" +
                        "gnedToUsersAndGroupsEmptyText", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_generalTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.generalTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_generalTitle_IsAutoTaskWaitForCompleteTask {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.generalTitle.IsAutoTask" +
                        "WaitForCompleteTask", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_generalTitle_TaskTemplateDescription {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.generalTitle.TaskTempla" +
                        "teDescription", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_generalTitle_TaskTemplateDisplayName {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.generalTitle.TaskTempla" +
                        "teDisplayName", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_generalTitle_TaskTemplateName {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.generalTitle.TaskTempla" +
                        "teName", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_generalTitle_TaskTemplateType {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.generalTitle.TaskTempla" +
                        "teType", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_securityTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.securityTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_securityTitle_PermanentAccessRights {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.securityTitle.Permanent" +
                        "AccessRights", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_securityTitle_TemporaryAccessRights {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.securityTitle.Temporary" +
                        "AccessRights", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_days {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.days", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_hours {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.hours", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_minutes {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.minutes", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_TaskDelay {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.TaskDelay", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_TaskDue {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.TaskDue", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_TaskReminder {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.TaskReminder", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_timeTitle_TaskTimeout {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.timeTitle.TaskTimeout", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskProperties_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskProperties.title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskTransitions_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskTransitions.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskTransitions_Delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskTransitions.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskTransitions_Fields_DestinationTask {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskTransitions.Fields.DestinationTask", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskTransitions_Fields_IsDefaultTransition {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskTransitions.Fields.IsDefaultTransit" +
                        "ion", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskTransitions_Fields_TaskResult {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskTransitions.Fields.TaskResult", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskTransitions_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskTransitions.title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionForm {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionForm", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionForm_Abort {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionForm.Abort", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionForm_Save {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionForm.Save", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionForm_TasktemplateactionDetails {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionForm.TasktemplateactionDetails", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionList {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionList", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionList_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionList.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateactionList_Delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateactionList.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateForm {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateForm", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateForm_Abort {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateForm.Abort", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateForm_Save {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateForm.Save", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateForm_TasktemplateDetails {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateForm.TasktemplateDetails", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateList {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateList", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateList_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateList.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_TasktemplateList_Delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.TasktemplateList.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_cancel {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.cancel", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Category {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Category", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Description {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Description", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Displayname {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Displayname", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_edit {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.edit", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Enabled {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Enabled", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_importAndExport {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.importAndExport", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Name {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Name", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_newVersion {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.newVersion", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_WorkflowDesigner {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.WorkflowDesigner", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_WorkflowExpertMode {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.WorkflowExpertMode", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_workflowModelConfiguration {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.workflowModelConfiguration", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_workflowModelCreation {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.workflowModelCreation", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Workflowmodelguid {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Workflowmodelguid", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Workflowmodelid {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Workflowmodelid", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelForm_Workflowmodelversion {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelForm.Workflowmodelversion", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelImport_Cancel {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelImport.Cancel", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelImport_Export {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelImport.Export", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelImport_ExportDlg_download {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelImport.ExportDlg.download", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelImport_ExportDlg_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelImport.ExportDlg.title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelImport_Save {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelImport.Save", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelImport_Title {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelImport.Title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationForm_cancel {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationForm.cancel", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationForm_save {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationForm.save", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrations_add {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrations.add", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrations_delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrations.delete", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrations_edit {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrations.edit", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrations_empty {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrations.empty", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_combogroup {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.combogroup", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_comborole {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.comborole", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_combouser {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.combouser", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_objecttype {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.objecttype", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_radgroup {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.radgroup", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_radrole {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.radrole", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_radtypeboth {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.radtypeboth", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_radtypeowner {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.radtypeowner", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_radtypestarter {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.radtypestarter", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_raduser {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.raduser", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_registrationtarget {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.registrationtarget", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_registrationtype {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.registrationtype", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModelRegistrationWindow_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModelRegistrationWindow.title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Category {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Category", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Createdusername {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Createdusername", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Datecreated {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Datecreated", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Dateedited {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Dateedited", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Description {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Description", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Displayname {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Displayname", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Editedusername {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Editedusername", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Enabled {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Enabled", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Name {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Name", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Usercreated {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Usercreated", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Useredited {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Useredited", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_columns_Workflowmodelversion {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.columns.Workflowmodelversion", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowModels_Edit {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowModels.Edit", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowRolesGrid_btnAdd {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowRolesGrid.btnAdd", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowRolesGrid_btnRefresh {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowRolesGrid.btnRefresh", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowRolesGrid_btnSave {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowRolesGrid.btnSave", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowRolesGrid_UserAndGroupsFilter {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowRolesGrid.UserAndGroupsFilter", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowRolesGrid_UserFilter {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowRolesGrid.UserFilter", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_btnAddWorkflowTask {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.btnAddWorkflowTask", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_btnCopyWorkflowTask {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.btnCopyWorkflowTask", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_btnDeleteWorkflowTask {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.btnDeleteWorkflowTask", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_btnPasteWorkflowTask {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.btnPasteWorkflowTask", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_cancelWorkflowTemplate {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.cancelWorkflowTemplate", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_GlobalWorkflowActionsTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.GlobalWorkflowActionsTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_saveWorkflowTemplate {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.saveWorkflowTemplate", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.title", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_WorkflowDiagramAndValuesTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.WorkflowDiagramAndValuesTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_workflowDiagramTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.workflowDiagramTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_WorkflowValidationScript {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.WorkflowValidationScript", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_WorkflowValidationScriptEmptyText {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.WorkflowValidationScriptEmptyText", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_WorkflowValuesTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.WorkflowValuesTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_WorkflowWeekendFormTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.WorkflowWeekendFormTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_ZoomIn {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.ZoomIn", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowTemplateWindow_ZoomOut {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowTemplateWindow.ZoomOut", resourceCulture);
            }
        }
    }
}
