namespace cyravik.Services.Resources {
    using System;
    
    
    internal partial class Web {
        
        internal static string controller_TwoFactorAuthenticationPluginConfiguration_NewConfiguration {
            get {
                return ResourceManager.GetString("controller.TwoFactorAuthenticationPluginConfiguration.NewConfiguration", resourceCulture);
            }
        }
        
        internal static string controller_TwoFactorAuthenticationPluginConfiguration_TwoFactorAuthenticationPluginConfiguration {
            get {
                return ResourceManager.GetString("controller.TwoFactorAuthenticationPluginConfiguration.TwoFactorAuthenticationPluginConfiguration", resourceCulture);
            }
        }
        
        internal static string controller_TwoFactorAuthenticationPluginConfiguration_TwoFactorAuthenticationPluginConfigurationList {
            get {
                return ResourceManager.GetString("controller.TwoFactorAuthenticationPluginConfiguration.TwoFactorAuthenticationPluginConfigurationList", resourceCulture);
            }
        }
        
        internal static string controller_Workflow_NoValidAction_message {
            get {
                return ResourceManager.GetString("controller.Workflow.NoValidAction.message", resourceCulture);
            }
        }
        
        internal static string controller_Workflow_NoValidAction_title {
            get {
                return ResourceManager.GetString("controller.Workflow.NoValidAction.title", resourceCulture);
            }
        }
        
        internal static string controller_Workflow_waitingForAction {
            get {
                return ResourceManager.GetString("controller.Workflow.waitingForAction", resourceCulture);
            }
        }
        
        internal static string controller_WorkflowDesigner_taskConfigMask {
            get {
                return ResourceManager.GetString("controller.WorkflowDesigner.taskConfigMask", resourceCulture);
            }
        }
        
        internal static string core_applicationName {
            get {
                return ResourceManager.GetString("core.applicationName", resourceCulture);
            }
        }

        internal static string core_CONNECTION_ERROR {
            get {
                return ResourceManager.GetString("core.CONNECTION_ERROR", resourceCulture);
            }
        }

        internal static string core_CONNECTION_ERROR_message {
            get {
                return ResourceManager.GetString("core.CONNECTION_ERROR.message", resourceCulture);
            }
        }

        internal static string core_CONNECTION_ERROR_title {
            get {
                return ResourceManager.GetString("core.CONNECTION_ERROR.title", resourceCulture);
            }
        }
        
        internal static string core_INVALID_USER_LOGIN_EXCEPTION {
            get {
                return ResourceManager.GetString("core.INVALID_USER_LOGIN_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string core_OAUTH_ERROR {
            get {
                return ResourceManager.GetString("core.OAUTH_ERROR", resourceCulture);
            }
        }
        
        internal static string core_OAUTH_ERROR_MESSAGE {
            get {
                return ResourceManager.GetString("core.OAUTH_ERROR_MESSAGE", resourceCulture);
            }
        }
        
        internal static string core_SESSION_INVALID {
            get {
                return ResourceManager.GetString("core.SESSION_INVALID", resourceCulture);
            }
        }
        
        internal static string core_SESSION_INVALID_message {
            get {
                return ResourceManager.GetString("core.SESSION_INVALID.message", resourceCulture);
            }
        }
        
        internal static string deletereason_DataPrivacyProtection {
            get {
                return ResourceManager.GetString("deletereason-DataPrivacyProtection", resourceCulture);
            }
        }
        
        internal static string deletereason_Duplicate {
            get {
                return ResourceManager.GetString("deletereason-Duplicate", resourceCulture);
            }
        }
        
        internal static string deletereason_Expired {
            get {
                return ResourceManager.GetString("deletereason-Expired", resourceCulture);
            }
        }
        
        internal static string deletereason_Invalid {
            get {
                return ResourceManager.GetString("deletereason-Invalid", resourceCulture);
            }
        }
        
        internal static string deletereason_Other {
            get {
                return ResourceManager.GetString("deletereason-Other", resourceCulture);
            }
        }
        
        internal static string deletereason_Test {
            get {
                return ResourceManager.GetString("deletereason-Test", resourceCulture);
            }
        }

        internal static string desktop_message_CheckinError_message {
            get {
                return ResourceManager.GetString("desktop.message.CheckinError.message", resourceCulture);
            }
        }

        internal static string desktop_message_CheckinError_title {
            get {
                return ResourceManager.GetString("desktop.message.CheckinError.title", resourceCulture);
            }
        }
        
        internal static string desktop_message_ExportFinished_message {
            get {
                return ResourceManager.GetString("desktop.message.ExportFinished.message", resourceCulture);
            }
        }
        
        internal static string desktop_message_ExportFinished_title {
            get {
                return ResourceManager.GetString("desktop.message.ExportFinished.title", resourceCulture);
            }
        }
        
        internal static string desktop_message_NewVersionError_message {
            get {
                return ResourceManager.GetString("desktop.message.NewVersionError.message", resourceCulture);
            }
        }
        
        internal static string desktop_message_NewVersionError_title {
            get {
                return ResourceManager.GetString("desktop.message.NewVersionError.title", resourceCulture);
            }
        }
        
        internal static string desktopConnector_dvRunQuery_ChangeSystem_invalidSystemMessage {
            get {
                return ResourceManager.GetString("desktopConnector.dvRunQuery.ChangeSystem.invalidSystemMessage", resourceCulture);
            }
        }
        
        internal static string desktopConnector_dvRunQuery_ChangeSystem_invalidSystemTitle {
            get {
                return ResourceManager.GetString("desktopConnector.dvRunQuery.ChangeSystem.invalidSystemTitle", resourceCulture);
            }
        }
        
        internal static string desktopConnector_dvRunQuery_ChangeSystem_message {
            get {
                return ResourceManager.GetString("desktopConnector.dvRunQuery.ChangeSystem.message", resourceCulture);
            }
        }
        
        internal static string desktopConnector_dvRunQuery_ChangeSystem_title {
            get {
                return ResourceManager.GetString("desktopConnector.dvRunQuery.ChangeSystem.title", resourceCulture);
            }
        }
        
        internal static string desktopConnector_dvRunQuery_FileImport_noImportPossibleMessage {
            get {
                return ResourceManager.GetString("desktopConnector.dvRunQuery.FileImport.noImportPossibleMessage", resourceCulture);
            }
        }
        
        internal static string desktopConnector_dvRunQuery_FileImport_noImportPossibleTitle {
            get {
                return ResourceManager.GetString("desktopConnector.dvRunQuery.FileImport.noImportPossibleTitle", resourceCulture);
            }
        }
        
        internal static string desktopConnector_showScanWindow_OpeningScanDialog {
            get {
                return ResourceManager.GetString("desktopConnector.showScanWindow.OpeningScanDialog", resourceCulture);
            }
        }
        
        internal static string displayController_SaveObjectPropertyGridDialog_message {
            get {
                return ResourceManager.GetString("displayController.SaveObjectPropertyGridDialog.message", resourceCulture);
            }
        }
        
        internal static string displayController_SaveObjectPropertyGridDialog_title {
            get {
                return ResourceManager.GetString("displayController.SaveObjectPropertyGridDialog.title", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_ActionController_OpenSupport_ticketBody {
            get {
                return ResourceManager.GetString("cyravik.logic.ActionController.OpenSupport.ticketBody", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_ActionController_OpenSupport_ticketSubject {
            get {
                return ResourceManager.GetString("cyravik.logic.ActionController.OpenSupport.ticketSubject", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_ActionController_OpenTicket_ticketBody {
            get {
                return ResourceManager.GetString("cyravik.logic.ActionController.OpenTicket.ticketBody", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_ActionController_OpenTicket_ticketSubject {
            get {
                return ResourceManager.GetString("cyravik.logic.ActionController.OpenTicket.ticketSubject", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_ActionController_undeleteDialog_restoreSubElements_message {
            get {
                return ResourceManager.GetString("cyravik.logic.ActionController.undeleteDialog.restoreSubElements.message", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_ActionController_undeleteDialog_restoreSubElements_title {
            get {
                return ResourceManager.GetString("cyravik.logic.ActionController.undeleteDialog.restoreSubElements.title", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_Core_ProductTypeDisplayText_DEMO {
            get {
                return ResourceManager.GetString("cyravik.logic.Core.ProductTypeDisplayText.DEMO", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_Core_ProductTypeDisplayText_DEVELOPER {
            get {
                return ResourceManager.GetString("cyravik.logic.Core.ProductTypeDisplayText.DEVELOPER", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_Core_ProductTypeDisplayText_NFR {
            get {
                return ResourceManager.GetString("cyravik.logic.Core.ProductTypeDisplayText.NFR", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_Core_ProductTypeDisplayText_RENT {
            get {
                return ResourceManager.GetString("cyravik.logic.Core.ProductTypeDisplayText.RENT", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_Core_ProductTypeDisplayText_STANDARD {
            get {
                return ResourceManager.GetString("cyravik.logic.Core.ProductTypeDisplayText.STANDARD", resourceCulture);
            }
        }
        
        internal static string cyravik_logic_Core_ProductTypeDisplayText_UNKNOWN {
            get {
                return ResourceManager.GetString("cyravik.logic.Core.ProductTypeDisplayText.UNKNOWN", resourceCulture);
            }
        }
        
        internal static string cyravik_statics_Arrays_AutoCalcMode_AutoCalcForNew {
            get {
                return ResourceManager.GetString("cyravik.statics.Arrays.AutoCalcMode.AutoCalcForNew", resourceCulture);
            }
        }
        
        internal static string cyravik_statics_Arrays_AutoCalcMode_AutoCalcForObjectMaintenance {
            get {
                return ResourceManager.GetString("cyravik.statics.Arrays.AutoCalcMode.AutoCalcForObjectMaintenance", resourceCulture);
            }
        }
        
        internal static string cyravik_statics_Arrays_AutoCalcMode_AutoCalcForProposal {
            get {
                return ResourceManager.GetString("cyravik.statics.Arrays.AutoCalcMode.AutoCalcForProposal", resourceCulture);
            }
        }
        
        internal static string cyravik_statics_Arrays_AutoCalcMode_AutoCalcForRelocation {
            get {
                return ResourceManager.GetString("cyravik.statics.Arrays.AutoCalcMode.AutoCalcForRelocation", resourceCulture);
            }
        }
        
        internal static string cyravik_statics_Arrays_AutoCalcMode_AutoCalcForUpdate {
            get {
                return ResourceManager.GetString("cyravik.statics.Arrays.AutoCalcMode.AutoCalcForUpdate", resourceCulture);
            }
        }
        
        internal static string cyravik_statics_Arrays_AutoCalcMode_None {
            get {
                return ResourceManager.GetString("cyravik.statics.Arrays.AutoCalcMode.None", resourceCulture);
            }
        }
        
        internal static string cyravik_view_monitoring_workflowmonitor_sections_workflowmonitorlist_WorkflowmonitorWorkflowlist_colObjectDescription {
            get {
                return ResourceManager.GetString("cyravik.view.monitoring.workflowmonitor.sections.workflowmonitorlist.WorkflowmonitorWorkflowlist.colObjectDescription", resourceCulture);
            }
        }
        
        internal static string cyravik_view_monitoring_workflowmonitor_sections_workflowmonitorlist_WorkflowmonitorWorkflowlist_colObjectid {
            get {
                return ResourceManager.GetString("cyravik.view.monitoring.workflowmonitor.sections.workflowmonitorlist.WorkflowmonitorWorkflowlist.colObjectid", resourceCulture);
            }
        }
        
        internal static string cyravik_view_monitoring_workflowmonitor_sections_workflowmonitorlist_WorkflowmonitorWorkflowlist_colObjectName {
            get {
                return ResourceManager.GetString("cyravik.view.monitoring.workflowmonitor.sections.workflowmonitorlist.WorkflowmonitorWorkflowlist.colObjectName", resourceCulture);
            }
        }
        
        internal static string cyravik_view_monitoring_workflowmonitor_sections_workflowmonitorlist_WorkflowmonitorWorkflowlist_colObjectType {
            get {
                return ResourceManager.GetString("cyravik.view.monitoring.workflowmonitor.sections.workflowmonitorlist.WorkflowmonitorWorkflowlist.colObjectType", resourceCulture);
            }
        }
        
        internal static string cyravik_view_monitoring_workflowmonitor_sections_workflowmonitorlist_WorkflowmonitorWorkflowlist_insufficientAccessRights {
            get {
                return ResourceManager.GetString("cyravik.view.monitoring.workflowmonitor.sections.workflowmonitorlist.WorkflowmonitorWorkflowlist.insufficientAccessRights", resourceCulture);
            }
        }
        
        internal static string cyravik_view_window_downloadManagement_DownloadRecipientListGrid_download {
            get {
                return ResourceManager.GetString("cyravik.view.window.downloadManagement.DownloadRecipientListGrid.download", resourceCulture);
            }
        }
        
        internal static string cyravik_view_window_downloadManagement_DownloadRecipientListGrid_downloadrecipientid {
            get {
                return ResourceManager.GetString("cyravik.view.window.downloadManagement.DownloadRecipientListGrid.downloadrecipientid", resourceCulture);
            }
        }
        
        internal static string cyravik_view_window_downloadManagement_DownloadRecipientListGrid_lastname {
            get {
                return ResourceManager.GetString("cyravik.view.window.downloadManagement.DownloadRecipientListGrid.lastname", resourceCulture);
            }
        }
        
        internal static string cyravik_view_window_downloadManagement_DownloadRecipientListGrid_mailaddress {
            get {
                return ResourceManager.GetString("cyravik.view.window.downloadManagement.DownloadRecipientListGrid.mailaddress", resourceCulture);
            }
        }
        
        internal static string cyravik_view_window_downloadManagement_DownloadRecipientListGrid_url {
            get {
                return ResourceManager.GetString("cyravik.view.window.downloadManagement.DownloadRecipientListGrid.url", resourceCulture);
            }
        }
        
        internal static string downloadtype_file {
            get {
                return ResourceManager.GetString("downloadtype-file", resourceCulture);
            }
        }
        
        internal static string downloadtype_private {
            get {
                return ResourceManager.GetString("downloadtype-private", resourceCulture);
            }
        }
        
        internal static string downloadtype_public {
            get {
                return ResourceManager.GetString("downloadtype-public", resourceCulture);
            }
        }
        
        internal static string downloadtype_site {
            get {
                return ResourceManager.GetString("downloadtype-site", resourceCulture);
            }
        }
        
        internal static string fieldlookuptype_AuthenticationConfigurationList {
            get {
                return ResourceManager.GetString("fieldlookuptype-AuthenticationConfigurationList", resourceCulture);
            }
        }

        internal static string fieldlookuptype_EmbeddedContent {
            get {
                return ResourceManager.GetString("fieldlookuptype-EmbeddedContent", resourceCulture);
            }
        }
        
        internal static string fieldlookuptype_LookupPlugin {
            get {
                return ResourceManager.GetString("fieldlookuptype-LookupPlugin", resourceCulture);
            }
        }
        
        internal static string fieldlookuptype_None {
            get {
                return ResourceManager.GetString("fieldlookuptype-None", resourceCulture);
            }
        }

        internal static string fieldlookuptype_SecuredContent {
            get {
                return ResourceManager.GetString("fieldlookuptype-SecuredContent", resourceCulture);
            }
        }

        internal static string fieldlookuptype_SubmitButton {
            get {
                return ResourceManager.GetString("fieldlookuptype-SubmitButton", resourceCulture);
            }
        }
        
        internal static string fieldlookuptype_UserList {
            get {
                return ResourceManager.GetString("fieldlookuptype-UserList", resourceCulture);
            }
        }
        
        internal static string fieldlookuptype_UserListForCurrentWorkflow {
            get {
                return ResourceManager.GetString("fieldlookuptype-UserListForCurrentWorkflow", resourceCulture);
            }
        }
        
        internal static string fieldlookuptype_UserListForWorkflowRole {
            get {
                return ResourceManager.GetString("fieldlookuptype-UserListForWorkflowRole", resourceCulture);
            }
        }
        
        internal static string importList_Batchimportid {
            get {
                return ResourceManager.GetString("importList.Batchimportid", resourceCulture);
            }
        }
        
        internal static string importList_Comment {
            get {
                return ResourceManager.GetString("importList.Comment", resourceCulture);
            }
        }
        
        internal static string importList_Commentedusername {
            get {
                return ResourceManager.GetString("importList.Commentedusername", resourceCulture);
            }
        }
        
        internal static string importList_Datecommented {
            get {
                return ResourceManager.GetString("importList.Datecommented", resourceCulture);
            }
        }
        
        internal static string importList_Datecreated {
            get {
                return ResourceManager.GetString("importList.Datecreated", resourceCulture);
            }
        }
        
        internal static string importList_Dateresolved {
            get {
                return ResourceManager.GetString("importList.Dateresolved", resourceCulture);
            }
        }
        
        internal static string importList_Empty {
            get {
                return ResourceManager.GetString("importList.Empty", resourceCulture);
            }
        }
        
        internal static string importList_Name {
            get {
                return ResourceManager.GetString("importList.Name", resourceCulture);
            }
        }
        
        internal static string importList_Ownername {
            get {
                return ResourceManager.GetString("importList.Ownername", resourceCulture);
            }
        }
        
        internal static string importList_Resolvedusername {
            get {
                return ResourceManager.GetString("importList.Resolvedusername", resourceCulture);
            }
        }
        
        internal static string importList_Status {
            get {
                return ResourceManager.GetString("importList.Status", resourceCulture);
            }
        }
        
        internal static string importstatus_extractionAborted {
            get {
                return ResourceManager.GetString("importstatus.extractionAborted", resourceCulture);
            }
        }
        
        internal static string importstatus_extractionStarted {
            get {
                return ResourceManager.GetString("importstatus.extractionStarted", resourceCulture);
            }
        }
        
        internal static string importstatus_extractionSuccessful {
            get {
                return ResourceManager.GetString("importstatus.extractionSuccessful", resourceCulture);
            }
        }
        
        internal static string importstatus_importAborted {
            get {
                return ResourceManager.GetString("importstatus.importAborted", resourceCulture);
            }
        }
        
        internal static string importstatus_importError {
            get {
                return ResourceManager.GetString("importstatus.importError", resourceCulture);
            }
        }
        
        internal static string importstatus_importResolved {
            get {
                return ResourceManager.GetString("importstatus.importResolved", resourceCulture);
            }
        }
        
        internal static string importstatus_importRunning {
            get {
                return ResourceManager.GetString("importstatus.importRunning", resourceCulture);
            }
        }
        
        internal static string importstatus_importSuccessful {
            get {
                return ResourceManager.GetString("importstatus.importSuccessful", resourceCulture);
            }
        }
        
        internal static string importstatus_uploadAborted {
            get {
                return ResourceManager.GetString("importstatus.uploadAborted", resourceCulture);
            }
        }
        
        internal static string importstatus_uploadFinshed {
            get {
                return ResourceManager.GetString("importstatus.uploadFinshed", resourceCulture);
            }
        }
        
        internal static string importstatus_uploadRunning {
            get {
                return ResourceManager.GetString("importstatus.uploadRunning", resourceCulture);
            }
        }
        
        internal static string lockstate_alwaysopen {
            get {
                return ResourceManager.GetString("lockstate-alwaysopen", resourceCulture);
            }
        }

        internal static string lockstate_locked {
            get {
                return ResourceManager.GetString("lockstate-locked", resourceCulture);
            }
        }
        
        internal static string lockstate_lockedaftercreation {
            get {
                return ResourceManager.GetString("lockstate-lockedaftercreation", resourceCulture);
            }
        }
        
        internal static string logic_ActionController_RemoveFromFavorites_dialog_removeAllMessage {
            get {
                return ResourceManager.GetString("logic.ActionController.RemoveFromFavorites.dialog.removeAllMessage", resourceCulture);
            }
        }
        
        internal static string logic_ActionController_RemoveFromFavorites_dialog_removeAllTitle {
            get {
                return ResourceManager.GetString("logic.ActionController.RemoveFromFavorites.dialog.removeAllTitle", resourceCulture);
            }
        }
        
        internal static string logic_ActionController_RemoveFromWorkspace_dialog_removeAllMessage {
            get {
                return ResourceManager.GetString("logic.ActionController.RemoveFromWorkspace.dialog.removeAllMessage", resourceCulture);
            }
        }
        
        internal static string logic_ActionController_RemoveFromWorkspace_dialog_removeAllTitle {
            get {
                return ResourceManager.GetString("logic.ActionController.RemoveFromWorkspace.dialog.removeAllTitle", resourceCulture);
            }
        }
        
        internal static string logic_AutoLogin_AutomaticUserChangeDlg_message {
            get {
                return ResourceManager.GetString("logic.AutoLogin.AutomaticUserChangeDlg.message", resourceCulture);
            }
        }
        
        internal static string logic_AutoLogin_AutomaticUserChangeDlg_title {
            get {
                return ResourceManager.GetString("logic.AutoLogin.AutomaticUserChangeDlg.title", resourceCulture);
            }
        }
        
        internal static string logic_component_extendedobjectpropertylist_ExtendedObjectPropertyList_add {
            get {
                return ResourceManager.GetString("logic.component.extendedobjectpropertylist.ExtendedObjectPropertyList.add", resourceCulture);
            }
        }
        
        internal static string logic_component_extendedobjectpropertylist_ExtendedObjectPropertyList_delete {
            get {
                return ResourceManager.GetString("logic.component.extendedobjectpropertylist.ExtendedObjectPropertyList.delete", resourceCulture);
            }
        }
        
        internal static string logic_Core_DisplayControlUnit_Favorites {
            get {
                return ResourceManager.GetString("logic.Core.DisplayControlUnit.Favorites", resourceCulture);
            }
        }
        
        internal static string logic_Core_DisplayControlUnit_Inbox {
            get {
                return ResourceManager.GetString("logic.Core.DisplayControlUnit.Inbox", resourceCulture);
            }
        }
        
        internal static string logic_Core_DisplayControlUnit_Users {
            get {
                return ResourceManager.GetString("logic.Core.DisplayControlUnit.Users", resourceCulture);
            }
        }
        
        internal static string logic_Core_DisplayControlUnit_Workspace {
            get {
                return ResourceManager.GetString("logic.Core.DisplayControlUnit.Workspace", resourceCulture);
            }
        }
        
        internal static string logic_Core_licenseText {
            get {
                return ResourceManager.GetString("logic.Core.licenseText", resourceCulture);
            }
        }
        
        internal static string logic_Core_licenseText_productType_DEMO {
            get {
                return ResourceManager.GetString("logic.Core.licenseText.productType.DEMO", resourceCulture);
            }
        }
        
        internal static string logic_Core_licenseText_productType_NFR {
            get {
                return ResourceManager.GetString("logic.Core.licenseText.productType.NFR", resourceCulture);
            }
        }
        
        internal static string logic_Core_licenseText_productType_RENT {
            get {
                return ResourceManager.GetString("logic.Core.licenseText.productType.RENT", resourceCulture);
            }
        }
        
        internal static string logic_Core_licenseText_productType_STANDARD {
            get {
                return ResourceManager.GetString("logic.Core.licenseText.productType.STANDARD", resourceCulture);
            }
        }
        
        internal static string logic_Core_msgDemoMessage {
            get {
                return ResourceManager.GetString("logic.Core.msgDemoMessage", resourceCulture);
            }
        }
        
        internal static string logic_Core_msgDemoTitle {
            get {
                return ResourceManager.GetString("logic.Core.msgDemoTitle", resourceCulture);
            }
        }
        
        internal static string logic_Core_msgLicenseExpireMessage {
            get {
                return ResourceManager.GetString("logic.Core.msgLicenseExpireMessage", resourceCulture);
            }
        }
        
        internal static string logic_Core_msgLicenseExpireTitle {
            get {
                return ResourceManager.GetString("logic.Core.msgLicenseExpireTitle", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateBeforeAMinute {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateBeforeAMinute", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateBeforeAnHour {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateBeforeAnHour", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateBeforeDays {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateBeforeDays", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateBeforeHours {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateBeforeHours", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateBeforeMinutes {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateBeforeMinutes", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateJustNow {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateJustNow", resourceCulture);
            }
        }
        
        internal static string logic_Core_relativeDateYesterday {
            get {
                return ResourceManager.GetString("logic.Core.relativeDateYesterday", resourceCulture);
            }
        }
        
        internal static string logic_DesktopConnector_documentCheckedOutTitle {
            get {
                return ResourceManager.GetString("logic.DesktopConnector.documentCheckedOutTitle", resourceCulture);
            }
        }
        
        internal static string logic_dragdrop_clipboard_ClipboardOverflow_more {
            get {
                return ResourceManager.GetString("logic.dragdrop.clipboard.ClipboardOverflow.more", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginPicker_NoPlugin {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginPicker.NoPlugin", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_AfterPageText {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.AfterPageText", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_BeforePageText {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.BeforePageText", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_Displaying {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.Displaying", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_Empty {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.Empty", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_FirstPage {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.FirstPage", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_LastPage {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.LastPage", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_NextPage {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.NextPage", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_PreviousPage {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.PreviousPage", resourceCulture);
            }
        }
        
        internal static string logic_editors_LookupPluginValuePicker_Pager_Refresh {
            get {
                return ResourceManager.GetString("logic.editors.LookupPluginValuePicker.Pager.Refresh", resourceCulture);
            }
        }
        
        internal static string logic_editors_RightsPicker_Cancel {
            get {
                return ResourceManager.GetString("logic.editors.RightsPicker.Cancel", resourceCulture);
            }
        }
        
        internal static string logic_editors_RightsPicker_CustomRights {
            get {
                return ResourceManager.GetString("logic.editors.RightsPicker.CustomRights", resourceCulture);
            }
        }
        
        internal static string logic_editors_RightsPicker_Save {
            get {
                return ResourceManager.GetString("logic.editors.RightsPicker.Save", resourceCulture);
            }
        }
        
        internal static string logic_editors_RightsPicker_StandardRights {
            get {
                return ResourceManager.GetString("logic.editors.RightsPicker.StandardRights", resourceCulture);
            }
        }
        
        internal static string logic_editors_RightsPicker_UpdatingRights {
            get {
                return ResourceManager.GetString("logic.editors.RightsPicker.UpdatingRights", resourceCulture);
            }
        }
        
        internal static string logic_editors_UserGroupPicker_NoUser {
            get {
                return ResourceManager.GetString("logic.editors.UserGroupPicker.NoUser", resourceCulture);
            }
        }
        
        internal static string logic_editors_WorkflowRolePicker_Assigned {
            get {
                return ResourceManager.GetString("logic.editors.WorkflowRolePicker.Assigned", resourceCulture);
            }
        }
        
        internal static string logic_editors_WorkflowRolePicker_Cancel {
            get {
                return ResourceManager.GetString("logic.editors.WorkflowRolePicker.Cancel", resourceCulture);
            }
        }
        
        internal static string logic_editors_WorkflowRolePicker_NotAssigned {
            get {
                return ResourceManager.GetString("logic.editors.WorkflowRolePicker.NotAssigned", resourceCulture);
            }
        }
        
        internal static string logic_editors_WorkflowRolePicker_Save {
            get {
                return ResourceManager.GetString("logic.editors.WorkflowRolePicker.Save", resourceCulture);
            }
        }
        
        internal static string logic_editors_WorkflowRolePicker_Title {
            get {
                return ResourceManager.GetString("logic.editors.WorkflowRolePicker.Title", resourceCulture);
            }
        }
        
        internal static string logic_fields_ObjecttypeSearcher_emptyText {
            get {
                return ResourceManager.GetString("logic.fields.ObjecttypeSearcher.emptyText", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_Error_Message {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.Error.Message", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_Error_SessionInvalid {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.Error.SessionInvalid", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_Message {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.Message", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_Progress {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.Progress", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_SessionInvalid_login {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.SessionInvalid.login", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_SessionInvalid_msg {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.SessionInvalid.msg", resourceCulture);
            }
        }
        
        internal static string logic_InformationController_Reconnecting_SessionInvalid_retry {
            get {
                return ResourceManager.GetString("logic.InformationController.Reconnecting.SessionInvalid.retry", resourceCulture);
            }
        }
        
        internal static string logic_ObjectController_AddObjectToMyWorkspaceErrorTitle {
            get {
                return ResourceManager.GetString("logic.ObjectController.AddObjectToMyWorkspaceErrorTitle", resourceCulture);
            }
        }
        
        internal static string logic_ObjecttypeController_AllDocumenttypes {
            get {
                return ResourceManager.GetString("logic.ObjecttypeController.AllDocumenttypes", resourceCulture);
            }
        }
    }
}
