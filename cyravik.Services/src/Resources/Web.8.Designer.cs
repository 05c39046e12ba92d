namespace cyravik.Services.Resources {
    using System;
    
    
    internal partial class Web {
        
        internal static string view_menu_ContextMenuObject_startWorkflow {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.startWorkflow", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_undelete {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.undelete", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuObject_Unlock {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuObject.Unlock", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_actActionObjecttypeAll {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.actActionObjecttypeAll", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_actActionObjecttypeBelow {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.actActionObjecttypeBelow", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_actActionObjecttypeLevel {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.actActionObjecttypeLevel", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_actActionPropertyAll {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.actActionPropertyAll", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_actActionPropertyBelow {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.actActionPropertyBelow", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_actActionPropertyLevel {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.actActionPropertyLevel", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_document {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.document", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuStackImport_folder {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuStackImport.folder", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMenuWorkflow_stop {
            get {
                return ResourceManager.GetString("view.menu.ContextMenuWorkflow.stop", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMoveOrLink_change {
            get {
                return ResourceManager.GetString("view.menu.ContextMoveOrLink.change", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMoveOrLink_checkin {
            get {
                return ResourceManager.GetString("view.menu.ContextMoveOrLink.checkin", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMoveOrLink_create {
            get {
                return ResourceManager.GetString("view.menu.ContextMoveOrLink.create", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMoveOrLink_link {
            get {
                return ResourceManager.GetString("view.menu.ContextMoveOrLink.link", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMoveOrLink_move {
            get {
                return ResourceManager.GetString("view.menu.ContextMoveOrLink.move", resourceCulture);
            }
        }
        
        internal static string view_menu_ContextMoveOrLink_version {
            get {
                return ResourceManager.GetString("view.menu.ContextMoveOrLink.version", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_administration_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.administration.title", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_changePassword_toolTip {
            get {
                return ResourceManager.GetString("view.menu.Menu.changePassword.toolTip", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_group_toolTip {
            get {
                return ResourceManager.GetString("view.menu.Menu.group.toolTip", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_imports_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.imports.title", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_logout_toolTip {
            get {
                return ResourceManager.GetString("view.menu.Menu.logout.toolTip", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_monitoring_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.monitoring.title", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_object_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.object.title", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_start_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.start.title", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.title", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_user_toolTip {
            get {
                return ResourceManager.GetString("view.menu.Menu.user.toolTip", resourceCulture);
            }
        }
        
        internal static string view_menu_Menu_workflow_title {
            get {
                return ResourceManager.GetString("view.menu.Menu.workflow.title", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuAdministration_GetSystemCustomization {
            get {
                return ResourceManager.GetString("view.menu.MenuAdministration.GetSystemCustomization", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuAdministration_SetSystemCustomization {
            get {
                return ResourceManager.GetString("view.menu.MenuAdministration.SetSystemCustomization", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_AddImportUser {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.AddImportUser", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_btnStopWorkflow {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.btnStopWorkflow", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_chooseImportMonitor {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.chooseImportMonitor", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_chooseWorkflowMonitor {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.chooseWorkflowMonitor", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_Comment {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.Comment", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_CurrentlyRunningFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.CurrentlyRunningFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_Download {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.Download", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_DownloadAllErrorSets {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.DownloadAllErrorSets", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_DownloadAutoprofilerErrorSets {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.DownloadAutoprofilerErrorSets", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_DownloadImportErrorSets {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.DownloadImportErrorSets", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_EditImportUser {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.EditImportUser", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_ErrorFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.ErrorFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_grpFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.grpFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_grpImports {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.grpImports", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_grpImportUser {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.grpImportUser", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_grpWFMonitorPredefinedFilters {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.grpWFMonitorPredefinedFilters", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_grpWFMonitorStopStart {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.grpWFMonitorStopStart", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_IncludeLogFiles {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.IncludeLogFiles", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_LastSevenDaysFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.LastSevenDaysFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_LastThirtyDaysFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.LastThirtyDaysFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_MyWorkflowsFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.MyWorkflowsFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_Refresh_Refresh {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.Refresh.Refresh", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_ResetWorkflowFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.ResetWorkflowFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_Resolve {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.Resolve", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_StopWorkflow_multipleMessage {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.StopWorkflow.multipleMessage", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_StopWorkflow_singleMessage {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.StopWorkflow.singleMessage", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_StopWorkflow_title {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.StopWorkflow.title", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_Textfilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.Textfilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_ThisWeekFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.ThisWeekFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_Timespan {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.Timespan", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_TimespanFrom {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.TimespanFrom", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_TimespanTo {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.TimespanTo", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_TodayFilter {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.TodayFilter", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuMonitoring_UnResolve {
            get {
                return ResourceManager.GetString("view.menu.MenuMonitoring.UnResolve", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_AddToFavorites {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.AddToFavorites", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_ChangeType {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.ChangeType", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_CreateDownload {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.CreateDownload", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_CreateLink {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.CreateLink", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_Delete {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.Delete", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_Open {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.Open", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_RemoveFromFavorites {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.RemoveFromFavorites", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_RemoveLink {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.RemoveLink", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_ShowObjectRelations {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.ShowObjectRelations", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Document_Undelete {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Document.Undelete", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_AttachOriginal {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.AttachOriginal", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_AttachPreview {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.AttachPreview", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Checkin {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Checkin", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Checkout {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Checkout", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Copy {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Copy", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Download {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Download", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_DownloadOriginal {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.DownloadOriginal", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_DownloadPreview {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.DownloadPreview", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_NewVersion {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.NewVersion", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Print {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Print", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_ScanNewVersion {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.ScanNewVersion", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Send {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Send", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_SendOriginal {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.SendOriginal", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_SendPreview {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.SendPreview", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_StartWorkflow {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.StartWorkflow", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuObject_Object_Unlock {
            get {
                return ResourceManager.GetString("view.menu.MenuObject.Object.Unlock", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_albanian {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.albanian", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Deletion {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Deletion", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Deletion_OpenDeleteList {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Deletion.OpenDeleteList", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Deletion_RunBatchDelete {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Deletion.RunBatchDelete", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_DownloadManagement {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.DownloadManagement", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_DownloadManagement_OpenDownloadManagementList {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.DownloadManagement.OpenDownloadManagementList", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_english {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.english", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Files {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Files", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Files_Export {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Files.Export", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Files_New {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Files.New", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Files_Scan {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Files.Scan", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_french {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.french", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_german {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.german", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_italian {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.italian", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_language {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.language", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_ListView {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.ListView", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_macedonian {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.macedonian", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_polish {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.polish", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Refresh {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Refresh", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Refresh_Refresh {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Refresh.Refresh", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search_AdvancedSearch {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search.AdvancedSearch", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search_Below {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search.Below", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search_Below_NoFolder {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search.Below.NoFolder", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search_EmptyLoadedSearch {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search.EmptyLoadedSearch", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search_EmptySearchText {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search.EmptySearchText", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Search_EmptySelectSearch {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Search.EmptySelectSearch", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Settings {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Settings", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Settings_ChangePassword {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Settings.ChangePassword", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Settings_Logout {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Settings.Logout", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_spanish {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.spanish", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_switzerland {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.switzerland", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_AutoPreview {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.AutoPreview", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_AutoSwitch {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.AutoSwitch", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_Classic {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.Classic", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_ClientInfo {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.ClientInfo", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_ResetLayout {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.ResetLayout", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_ThreeColumns {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.ThreeColumns", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_View_ViewerWindow {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.View.ViewerWindow", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Workgroup {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Workgroup", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Workgroup_Add {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Workgroup.Add", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Workgroup_EmptySearchText {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Workgroup.EmptySearchText", resourceCulture);
            }
        }
        
        internal static string view_menu_MenuStart_Workgroup_Remove {
            get {
                return ResourceManager.GetString("view.menu.MenuStart.Workgroup.Remove", resourceCulture);
            }
        }
        
        internal static string view_menu_menuStatus_changePassword {
            get {
                return ResourceManager.GetString("view.menu.menuStatus.changePassword", resourceCulture);
            }
        }
        
        internal static string view_menu_menuStatus_help {
            get {
                return ResourceManager.GetString("view.menu.menuStatus.help", resourceCulture);
            }
        }
        
        internal static string view_menu_menuStatus_language {
            get {
                return ResourceManager.GetString("view.menu.menuStatus.language", resourceCulture);
            }
        }
        
        internal static string view_menu_menuStatus_logout {
            get {
                return ResourceManager.GetString("view.menu.menuStatus.logout", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_CreatedDateFrom {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.CreatedDateFrom", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_CreatedDateTo {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.CreatedDateTo", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_Workflowmonitorfilter_WorkflowmonitorExtendedFilter_fieldsetTitle {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.Workflowmonitorfilter.WorkflowmonitorExtendedFilter.fieldsetTitle", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_FilterByAssignedUser {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.F" +
                        "ilterByAssignedUser", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_FilterByCreatedUser {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.F" +
                        "ilterByCreatedUser", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_FilterByLastActivityUser {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.F" +
                        "ilterByLastActivityUser", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_LastActivityDateFrom {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.L" +
                        "astActivityDateFrom", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_LastActivityDateTo {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.L" +
                        "astActivityDateTo", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_TaskDueDateFrom {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.T" +
                        "askDueDateFrom", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorExtendedFilter_TaskDueDateTo {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorExtendedFilter.T" +
                        "askDueDateTo", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_Workflowmonitorfilter_WorkflowmonitorStandardFilter_fieldsetTitle {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.Workflowmonitorfilter.WorkflowmonitorStandardFilter.f" +
                        "ieldsetTitle", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_FilterByCurrentTask {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.F" +
                        "ilterByCurrentTask", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_FilterByErrorEntryExists {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.F" +
                        "ilterByErrorEntryExists", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_FilterByWarnEntryExists {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.F" +
                        "ilterByWarnEntryExists", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_FilterByWorkflowModelId {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.F" +
                        "ilterByWorkflowModelId", resourceCulture);
            }
        }
    }
}
