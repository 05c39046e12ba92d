namespace cyravik.Services.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Web {
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Add {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Add", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_btnCopyWorkflowValue {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.btnCopyWorkflowValue", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_btnPasteWorkflowValue {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.btnPasteWorkflowValue", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Delete {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Delete", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_Category {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.Category", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_ClearBeforeShow {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.ClearBeforeShow", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_FieldDescription {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.FieldDescription", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_FieldLookupFilter {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.FieldLookupFilter", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_FieldLookupType {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.FieldLookupType", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_FieldName {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.FieldName", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_FieldPrompt {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.FieldPrompt", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_Fieldtype {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.Fieldtype", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_FieldValueString {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.FieldValueString", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_LookupValues {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.LookupValues", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_LookupValuesOnly {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.LookupValuesOnly", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_MultiLine {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.MultiLine", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_ReadOnly {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.ReadOnly", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_Required {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.Required", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesGrid_Fields_Visible {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesGrid.Fields.Visible", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_column_Name {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.column.Name", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_column_Type {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.column.Type", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_groupHeaderTitle {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.groupHeaderTitle", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_tbar_nameFilterLabel {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.tbar.nameFilterLabel", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_tbar_typeFilterLabel {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.tbar.typeFilterLabel", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_tbar_typeFilterLabel_custom {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.tbar.typeFilterLabel.custom", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_tbar_typeFilterLabel_object {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.tbar.typeFilterLabel.object", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_tbar_typeFilterLabel_task {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.tbar.typeFilterLabel.task", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_tbar_typeFilterLabel_workflow {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.tbar.typeFilterLabel.workflow", resourceCulture);
            }
        }
        
        internal static string view_administration_workflow_WorkflowValuesLogicGrid_title {
            get {
                return ResourceManager.GetString("view.administration.workflow.WorkflowValuesLogicGrid.title", resourceCulture);
            }
        }
        
        internal static string view_administrationworkflow_WorkflowRolesGrid_ConstraintFilter {
            get {
                return ResourceManager.GetString("view.administrationworkflow.WorkflowRolesGrid.ConstraintFilter", resourceCulture);
            }
        }
        
        internal static string view_administrationworkflow_WorkflowRolesGrid_RoleFilter {
            get {
                return ResourceManager.GetString("view.administrationworkflow.WorkflowRolesGrid.RoleFilter", resourceCulture);
            }
        }
        
        internal static string view_ChangePassword_changepasswordfailed {
            get {
                return ResourceManager.GetString("view.ChangePassword.changepasswordfailed", resourceCulture);
            }
        }
        
        internal static string view_ChangePassword_servernotreachable {
            get {
                return ResourceManager.GetString("view.ChangePassword.servernotreachable", resourceCulture);
            }
        }
        
        internal static string view_ChangePassword_successMessage {
            get {
                return ResourceManager.GetString("view.ChangePassword.successMessage", resourceCulture);
            }
        }
        
        internal static string view_clipboard_Clipboard_clearClipboard {
            get {
                return ResourceManager.GetString("view.clipboard.Clipboard.clearClipboard", resourceCulture);
            }
        }
        
        internal static string view_clipboard_Clipboard_export {
            get {
                return ResourceManager.GetString("view.clipboard.Clipboard.export", resourceCulture);
            }
        }
        
        internal static string view_clipboard_Clipboard_sendOriginal {
            get {
                return ResourceManager.GetString("view.clipboard.Clipboard.sendOriginal", resourceCulture);
            }
        }
        
        internal static string view_clipboard_Clipboard_sendPreview {
            get {
                return ResourceManager.GetString("view.clipboard.Clipboard.sendPreview", resourceCulture);
            }
        }
        
        internal static string view_clipboard_Clipboard_toolbar {
            get {
                return ResourceManager.GetString("view.clipboard.Clipboard.toolbar", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard_MyRecentlyEditedDocumentsList_title {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard.MyRecentlyEditedDocumentsList.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard_MyRecentlyEditedObjectsList_title {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard.MyRecentlyEditedObjectsList.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard_MyRecentlySeenDocumentsList_title {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard.MyRecentlySeenDocumentsList.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard_MyRecentlySeenObjectsList_title {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard.MyRecentlySeenObjectsList.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard_RecentlyEditedDocumentsList_title {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard.RecentlyEditedDocumentsList.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_Dashboard_TabDashboard_RecentlyEditedObjectsList_title {
            get {
                return ResourceManager.GetString("view.dashboard.Dashboard.TabDashboard.RecentlyEditedObjectsList.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Newsfeed_morenews {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Newsfeed.morenews", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_newsfeed_RSSFeed_emptyText {
            get {
                return ResourceManager.GetString("view.dashboard.sections.newsfeed.RSSFeed.emptyText", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Newsfeed_subscribe {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Newsfeed.subscribe", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Newsfeed_title {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Newsfeed.title", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Welcome_ImportInfo_fieldsetTitle {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Welcome.ImportInfo.fieldsetTitle", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_ImportInfo_newErrorImportButton {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.ImportInfo.newErrorImportButton", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_ImportInfo_newImportButton {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.ImportInfo.newImportButton", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_RecentlyModifiedDocuments_dashboardDefaultSearch {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.RecentlyModifiedDocuments.dashboardDefaultSearch", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Welcome_RecentlyModifiedDocuments_fieldsetTitle {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Welcome.RecentlyModifiedDocuments.fieldsetTitle", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Welcome_RecentlyModifiedDocuments_fieldsetTitleSavedSearch {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Welcome.RecentlyModifiedDocuments.fieldsetTitleSavedSearch", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_RecentlyModifiedDocuments_toolbarDocumentCounter {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.RecentlyModifiedDocuments.toolbarDocumentCounter", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_TaskInfo_allWorkflowTaskButtonText {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.TaskInfo.allWorkflowTaskButtonText", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Welcome_TaskInfo_fieldsetTitle {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Welcome.TaskInfo.fieldsetTitle", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_TaskInfo_newWorkflowTaskButtonHovertext {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.TaskInfo.newWorkflowTaskButtonHovertext", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_welcome_TaskInfo_newWorkflowTaskButtonText {
            get {
                return ResourceManager.GetString("view.dashboard.sections.welcome.TaskInfo.newWorkflowTaskButtonText", resourceCulture);
            }
        }
        
        internal static string view_dashboard_sections_Welcome_title {
            get {
                return ResourceManager.GetString("view.dashboard.sections.Welcome.title", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_checkin {
            get {
                return ResourceManager.GetString("view.DragIndicator.checkin", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_create {
            get {
                return ResourceManager.GetString("view.DragIndicator.create", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_link {
            get {
                return ResourceManager.GetString("view.DragIndicator.link", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_move {
            get {
                return ResourceManager.GetString("view.DragIndicator.move", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_moveAndChangeType {
            get {
                return ResourceManager.GetString("view.DragIndicator.moveAndChangeType", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_moveOrLinkNotPossible {
            get {
                return ResourceManager.GetString("view.DragIndicator.moveOrLinkNotPossible", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_newVersion {
            get {
                return ResourceManager.GetString("view.DragIndicator.newVersion", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_noActionPossible {
            get {
                return ResourceManager.GetString("view.DragIndicator.noActionPossible", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_object {
            get {
                return ResourceManager.GetString("view.DragIndicator.object", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_objects {
            get {
                return ResourceManager.GetString("view.DragIndicator.objects", resourceCulture);
            }
        }
        
        internal static string view_DragIndicator_or {
            get {
                return ResourceManager.GetString("view.DragIndicator.or", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_btnCancel {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.btnCancel", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_btnChange {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.btnChange", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_newpassword {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.newpassword", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_oldpassword {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.oldpassword", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_passwordDoNotMatch {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.passwordDoNotMatch", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_retypepassword {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.retypepassword", resourceCulture);
            }
        }
        
        internal static string view_form_ChangePassword_success {
            get {
                return ResourceManager.GetString("view.form.ChangePassword.success", resourceCulture);
            }
        }
        
        internal static string view_form_Login_btnLogin {
            get {
                return ResourceManager.GetString("view.form.Login.btnLogin", resourceCulture);
            }
        }
        
        internal static string view_form_Login_integratedSecurity {
            get {
                return ResourceManager.GetString("view.form.Login.integratedSecurity", resourceCulture);
            }
        }
        
        internal static string view_form_Login_passwort {
            get {
                return ResourceManager.GetString("view.form.Login.passwort", resourceCulture);
            }
        }
        
        internal static string view_form_Login_system {
            get {
                return ResourceManager.GetString("view.form.Login.system", resourceCulture);
            }
        }
        
        internal static string view_form_Login_username {
            get {
                return ResourceManager.GetString("view.form.Login.username", resourceCulture);
            }
        }
        
        internal static string view_form_UploadDocument_noFileSelected {
            get {
                return ResourceManager.GetString("view.form.UploadDocument.noFileSelected", resourceCulture);
            }
        }
        
        internal static string view_form_UploadDocument_selectFile {
            get {
                return ResourceManager.GetString("view.form.UploadDocument.selectFile", resourceCulture);
            }
        }
        
        internal static string view_form_UploadDocument_selectFileWidth {
            get {
                return ResourceManager.GetString("view.form.UploadDocument.selectFileWidth", resourceCulture);
            }
        }
        
        internal static string view_general_bool_False {
            get {
                return ResourceManager.GetString("view.general.bool.False", resourceCulture);
            }
        }
        
        internal static string view_general_bool_Null {
            get {
                return ResourceManager.GetString("view.general.bool.Null", resourceCulture);
            }
        }
        
        internal static string view_general_bool_True {
            get {
                return ResourceManager.GetString("view.general.bool.True", resourceCulture);
            }
        }
        
        internal static string view_imports_BatchImportUserTree_BatchImportUserTreeRoot {
            get {
                return ResourceManager.GetString("view.imports.BatchImportUserTree.BatchImportUserTreeRoot", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colComment {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colComment", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colCommentedusername {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colCommentedusername", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colDatecommented {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colDatecommented", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colDateCreated {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colDateCreated", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colDateResolved {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colDateResolved", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colName {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colName", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colOwnername {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colOwnername", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colResolvedusername {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colResolvedusername", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportList_colStatus {
            get {
                return ResourceManager.GetString("view.imports.ImportList.colStatus", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Action {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Action", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Date {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Date", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Exception {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Exception", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Id {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Id", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Message {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Message", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Objectid {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Objectid", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportLogList_Originalfilename {
            get {
                return ResourceManager.GetString("view.imports.ImportLogList.Originalfilename", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportSessionList_Errors {
            get {
                return ResourceManager.GetString("view.imports.ImportSessionList.Errors", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportSessionList_Finished {
            get {
                return ResourceManager.GetString("view.imports.ImportSessionList.Finished", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportSessionList_PercentFinished {
            get {
                return ResourceManager.GetString("view.imports.ImportSessionList.PercentFinished", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportSessionList_Started {
            get {
                return ResourceManager.GetString("view.imports.ImportSessionList.Started", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportSessionList_Warnings {
            get {
                return ResourceManager.GetString("view.imports.ImportSessionList.Warnings", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Abort {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Abort", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Allowednetworks {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Allowednetworks", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Allowlogin {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Allowlogin", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Batchimportuserid {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Batchimportuserid", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Blockednetworks {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Blockednetworks", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Email {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Email", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_fldConfiguration {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.fldConfiguration", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Password {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Password", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Retype {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Retype", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Save {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Save", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserForm_Username {
            get {
                return ResourceManager.GetString("view.imports.ImportUserForm.Username", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserWindow_titleAdd {
            get {
                return ResourceManager.GetString("view.imports.ImportUserWindow.titleAdd", resourceCulture);
            }
        }
        
        internal static string view_imports_ImportUserWindow_titleEdit {
            get {
                return ResourceManager.GetString("view.imports.ImportUserWindow.titleEdit", resourceCulture);
            }
        }
        
        internal static string view_mask_loading {
            get {
                return ResourceManager.GetString("view.mask.loading", resourceCulture);
            }
        }
        
        internal static string view_menu_AdminContextMenuWorkflow_stop {
            get {
                return ResourceManager.GetString("view.menu.AdminContextMenuWorkflow.stop", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_addToClipboard {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.addToClipboard", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_addToFavorites {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.addToFavorites", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_addToWorkspace {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.addToWorkspace", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_attach {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.attach", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_changeType {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.changeType", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_checkIn {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.checkIn", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_createDownload {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.createDownload", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_delete {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.delete", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_download {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.download", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_inboxAddFolder {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.inboxAddFolder", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_inboxDelete {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.inboxDelete", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_inboxOpen {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.inboxOpen", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_inboxOpenWith {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.inboxOpenWith", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_inboxRemoveFolder {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.inboxRemoveFolder", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_inboxStaple {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.inboxStaple", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_newObject {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.newObject", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_newVersion {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.newVersion", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_openInNewTab {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.openInNewTab", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_reloadTreeNode {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.reloadTreeNode", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_removeAllFromFavorites {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.removeAllFromFavorites", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_removeAllFromWorkspace {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.removeAllFromWorkspace", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_removeFromFavorites {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.removeFromFavorites", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_removeFromWorkspace {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.removeFromWorkspace", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_removeLink {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.removeLink", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_resetPassword {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.resetPassword", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_scan {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.scan", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_scanNewVersion {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.scanNewVersion", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_searchBelow {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.searchBelow", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_send {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.send", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_showAllDocuments {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.showAllDocuments", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_showObjectRelations {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.showObjectRelations", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_staple {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.staple", resourceCulture);
            }
        }
    }
}
