namespace cyravik.Services.Resources {
    using System;
    
    
    internal partial class Web {

        internal static string view_administration_systems_SystemForm_DefaultPasswordRetype {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.DefaultPasswordRetype", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_DeleteAdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.DeleteAdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_DeleteMode {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.DeleteMode", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_DigitalSignatureConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.DigitalSignatureConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_EqmsConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.EqmsConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ExternaluserGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ExternaluserGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_FileEncryption {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.FileEncryption", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_FileStoreAddress {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.FileStoreAddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_FileSystemConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.FileSystemConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_GeneralSettings {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.GeneralSettings", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Guid {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Guid", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ImportAdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ImportAdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Importlogdbaddress {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Importlogdbaddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_ImportStoreAddress {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.ImportStoreAddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_InitialConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.InitialConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_MailConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.MailConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_MailNewUserPassword {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.MailNewUserPassword", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_MailSendingConfiguration {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.MailSendingConfiguration", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Objectlogdbaddress {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Objectlogdbaddress", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Primarycolor {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Primarycolor", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_RightsAdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.RightsAdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Save {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Save", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Secondarycolor {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Secondarycolor", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Status {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Status", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Systemalias {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Systemalias", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_SystemId {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.SystemId", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Systemname {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Systemname", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_Systemurl {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.Systemurl", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_TemplateUpload {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.TemplateUpload", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_WorkflowAdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.WorkflowAdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systems_SystemForm_WorkflowRolesAdminGroup {
            get {
                return ResourceManager.GetString("view.administration.systems.SystemForm.WorkflowRolesAdminGroup", resourceCulture);
            }
        }

        internal static string view_administration_systemsSystemList_Add {
            get {
                return ResourceManager.GetString("view.administration.systemsSystemList.Add", resourceCulture);
            }
        }

        internal static string view_administration_systemsSystemList_CreateDocumentation {
            get {
                return ResourceManager.GetString("view.administration.systemsSystemList.CreateDocumentation", resourceCulture);
            }
        }

        internal static string view_administration_systemsSystemList_Edit {
            get {
                return ResourceManager.GetString("view.administration.systemsSystemList.Edit", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_Active {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.Active" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_cancel {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.cancel", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_Displayname {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.Displayname" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_generalConfiguration {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.generalConfi" +
                        "guration", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_Plugin {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.Plugin", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_pluginValueConfiguration {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.pluginValueC" +
                        "onfiguration", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_ResetAllUser {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.ResetAllUser" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_ResetSelectedUser {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.ResetSelecte" +
                        "dUser", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_save {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.save", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_System {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.System", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_User {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.User", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationForm_Usermanagement {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationForm.Usermanageme" +
                        "nt", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_Add {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.Add", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colConfigurationId {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colConfigura" +
                        "tionId", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colDisplayname {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colDisplayna" +
                        "me", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colIsactive {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colIsactive" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colPosition {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colPosition" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colSystemalias {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colSystemali" +
                        "as", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colSystemname {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colSystemnam" +
                        "e", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colSystemreference {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colSystemref" +
                        "erence", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colTwoFactorAuthenticationPluginclass {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colTwoFactorA" +
                        "uthenticationPluginclass", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_colTwoFactorAuthenticationPlugindescription {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.colTwoFactorA" +
                        "uthenticationPlugindescription", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_Delete {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.Delete", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_Edit {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.Edit", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_grpHeaderColumn {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.grpHeaderColu" +
                        "mn", resourceCulture);
            }
        }

        internal static string view_administration_twofactor_TwoFactorAuthenticationPluginConfigurationList_Info {
            get {
                return ResourceManager.GetString("view.administration.twofactor.TwoFactorAuthenticationPluginConfigurationList.Info", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowTimeConfiguration_durationTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowTimeConfiguration.durationTitle", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Friday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Friday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Monday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Monday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Saturday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Saturday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Sunday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Sunday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Thursday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Thursday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Tuesday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Tuesday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ActiveWorkDays_Wednesday {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ActiveWorkDays.Wednesday", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_btnExcludeWeekend {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.btnExcludeWeekend", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_ShiftToNextWorkdayFromWeekend {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.ShiftToNextWorkdayFromWeekend" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_testResult {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.testResult", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_testStartDate {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.testStartDate", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_testStartTime {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.testStartTime", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_testTimeconfigTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.testTimeconfigTitle", resourceCulture);
            }
        }

        internal static string view_administration_workflow_component_WorkflowWeekendForm_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.component.WorkflowWeekendForm.title", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_ActionConfig_Cancel {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.ActionConfig.Cancel", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_ActionConfig_Save {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.ActionConfig.Save", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_ActionConfigList_mask {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.ActionConfigList.mask", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_ActionList_Fields_ActionConfig {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.ActionList.Fields.ActionConfig", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_ActionsList_Fields_ActionConfig {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.ActionsList.Fields.ActionConfig", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularHtmlArea_htmlForm {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularHtmlArea.htmlForm", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularHtmlArea_htmlPreview {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularHtmlArea.htmlPreview", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Add", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Delete", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_Category {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.Category", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_ClearBeforeShow {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.ClearBeforeShow", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_CustomFunctions {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.CustomFunctions", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_CustomRenderer {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.CustomRenderer", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldDescription {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldDescription", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldDocumentation {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldDocumentation", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldLookupFilter {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldLookupFilter", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldLookupPluginFilter {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldLookupPluginFilter" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldLookupPluginListener {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldLookupPluginL" +
                        "istener", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldLookupPluginName {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldLookupPluginN" +
                        "ame", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldLookupType {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldLookupType", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldLookupValueMapping {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldLookupValueMapp" +
                        "ing", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldName {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldName", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldPrompt {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldPrompt", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldType {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldType", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_FieldValueString {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.FieldValueString", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_IsListType {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.IsListType", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_ListValuesString {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.ListValuesString", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_LookupValues {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.LookupValues", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_LookupValuesOnly {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.LookupValuesOnly", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_MultiLine {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.MultiLine", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_Position {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.Position", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_ReadOnly {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.ReadOnly", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_Required {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.Required", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_FormularPropertyList_Fields_Visible {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.FormularPropertyList.Fields.Visible", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_actionDetailTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.actionDetailTitle" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_actionGridTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.actionGridTitle", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Add", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_btnCopyFormularField {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.btnCopyFormularFiel" +
                        "d", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_btnCopyWorkflowAction {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.btnCopyWorkflowActi" +
                        "on", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_btnPasteFormularField {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.btnPasteFormularFi" +
                        "eld", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_btnPasteWorkflowAction {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.btnPasteWorkflowAc" +
                        "tion", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Delete", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Fields_ActionClass {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Fields.ActionClass" +
                        "", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Fields_ActionDescription {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Fields.ActionDescri" +
                        "ption", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Fields_Enabled {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Fields.Enabled", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Fields_StartCondition {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Fields.StartCondit" +
                        "ion", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Fields_StartConditionType {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Fields.StartCondit" +
                        "ionType", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_Fields_TaskState {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.Fields.TaskState", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_globalDescriptionLabel {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.globalDescriptionL" +
                        "abel", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_localDescriptionLabel {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.localDescriptionLa" +
                        "bel", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskActions_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskActions.title", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskConfiguration_preTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskConfiguration.preTitle", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_generalTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.generalTitle", resourceCulture);
            }
        }

        internal static string view_administration_workflow_configuration_WorkflowTemplateTaskFormular_generalTitle_Fields_DisplayOptions {
            get {
                return ResourceManager.GetString("view.administration.workflow.configuration.WorkflowTemplateTaskFormular.generalTitle.Field" +
                        "s.DisplayOptions", resourceCulture);
            }
        }
    }
}
