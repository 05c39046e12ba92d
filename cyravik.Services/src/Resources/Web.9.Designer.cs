#pragma warning disable 1591

namespace cyravik.Services.Resources {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    internal partial class Web {
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_workflowStatus {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.workflowStatus", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_WorkflowStatus_all {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.WorkflowStatus.all", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_WorkflowStatus_complete {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.WorkflowStatus.complete", resourceCulture);
            }
        }
        
        internal static string view_monitoring_workflowmonitor_sections_workflowmonitorfilter_WorkflowmonitorStandardFilter_WorkflowStatus_running {
            get {
                return ResourceManager.GetString("view.monitoring.workflowmonitor.sections.workflowmonitorfilter.WorkflowmonitorStandardFilter.WorkflowStatus.running", resourceCulture);
            }
        }
        
        internal static string view_navigation_navigation_Navigation_tabBrowse {
            get {
                return ResourceManager.GetString("view.navigation.navigation.Navigation.tabBrowse", resourceCulture);
            }
        }
        
        internal static string view_navigation_navigation_Navigation_tabFavorites {
            get {
                return ResourceManager.GetString("view.navigation.navigation.Navigation.tabFavorites", resourceCulture);
            }
        }
        
        internal static string view_navigation_navigation_Navigation_tabInbox {
            get {
                return ResourceManager.GetString("view.navigation.navigation.Navigation.tabInbox", resourceCulture);
            }
        }
        
        internal static string view_navigation_navigation_Navigation_tabUsermanagement {
            get {
                return ResourceManager.GetString("view.navigation.navigation.Navigation.tabUsermanagement", resourceCulture);
            }
        }
        
        internal static string view_navigation_navigation_Navigation_tabWorkspace {
            get {
                return ResourceManager.GetString("view.navigation.navigation.Navigation.tabWorkspace", resourceCulture);
            }
        }
        
        internal static string view_navigation_navigation_Navigation_title {
            get {
                return ResourceManager.GetString("view.navigation.navigation.Navigation.title", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_EmptySearchText {
            get {
                return ResourceManager.GetString("view.navigation.search.EmptySearchText", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_LoadSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.LoadSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_NewAdvancedSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.NewAdvancedSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_NewAttributeSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.NewAttributeSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_NewQuickSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.NewQuickSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_QuickSearch_AdvancedOptions {
            get {
                return ResourceManager.GetString("view.navigation.search.QuickSearch.AdvancedOptions", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_QuickSearch_SearchDocumentsOnly {
            get {
                return ResourceManager.GetString("view.navigation.search.QuickSearch.SearchDocumentsOnly", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_QuickSearch_SearchFullText {
            get {
                return ResourceManager.GetString("view.navigation.search.QuickSearch.SearchFullText", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SaveSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.SaveSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_Search_title {
            get {
                return ResourceManager.GetString("view.navigation.search.Search.title", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchFooter_btnReset {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchFooter.btnReset", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchFooter_btnSave {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchFooter.btnSave", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchHeader_btnLoadSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchHeader.btnLoadSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchHeader_btnNewAdvancedSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchHeader.btnNewAdvancedSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchHeader_btnNewAttributeSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchHeader.btnNewAttributeSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchHeader_btnNewQuickSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchHeader.btnNewQuickSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchHeader_btnSaveSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchHeader.btnSaveSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_SearchType {
            get {
                return ResourceManager.GetString("view.navigation.search.SearchType", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_tabAdvancedSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.tabAdvancedSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_tabAttributeSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.tabAttributeSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_tabQuickSearch {
            get {
                return ResourceManager.GetString("view.navigation.search.tabQuickSearch", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_tree_allSearches {
            get {
                return ResourceManager.GetString("view.navigation.search.tree.allSearches", resourceCulture);
            }
        }
        
        internal static string view_navigation_search_tree_savedSearches {
            get {
                return ResourceManager.GetString("view.navigation.search.tree.savedSearches", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_completetask_CompleteTask_btnClose {
            get {
                return ResourceManager.GetString("view.navigation.tasks.completetask.CompleteTask.btnClose", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_completetask_CompleteTask_btnMenu {
            get {
                return ResourceManager.GetString("view.navigation.tasks.completetask.CompleteTask.btnMenu", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_completetask_CompleteTask_btnSave {
            get {
                return ResourceManager.GetString("view.navigation.tasks.completetask.CompleteTask.btnSave", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_completetask_CompleteTask_title {
            get {
                return ResourceManager.GetString("view.navigation.tasks.completetask.CompleteTask.title", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_fromFilter {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.fromFilter", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_fromFilter_empty {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.fromFilter.empty", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_textFilter {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.textFilter", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_textFilter_empty {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.textFilter.empty", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_title {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.title", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_toFilter {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.toFilter", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskFilter_toFilter_empty {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskFilter.toFilter.empty", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_colThumbnailSmall {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.colThumbnailSmall", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Datelastactivity {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Datelastactivity", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Duedate {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Duedate", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Lastactivityusername {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Lastactivityusername", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Taskcomment {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Taskcomment", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Taskdescription {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Taskdescription", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Taskdisplayname {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Taskdisplayname", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldTask_Taskid {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldTask_Taskid", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldWorkflow_Firstobjectelement_Barcode {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldWorkflow_Firstobjectelement_Barcode", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldWorkflow_Firstobjectelement_Name {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldWorkflow_Firstobjectelement_Name", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldWorkflow_Firstobjectid {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldWorkflow_Firstobjectid", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldWorkflow_Icon {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldWorkflow_Icon", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldWorkflow_Workflowdisplayname {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldWorkflow_Workflowdisplayname", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_fldWorkflow_Workflowid {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.fldWorkflow_Workflowid", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_AfterPageText {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.AfterPageText", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_BeforePageText {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.BeforePageText", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_Displaying {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.Displaying", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_Empty {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.Empty", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_FirstPage {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.FirstPage", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_LastPage {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.LastPage", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_NextPage {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.NextPage", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_PreviousPage {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.PreviousPage", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_Pager_Refresh {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.Pager.Refresh", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Datestarted {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Datestarted", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Duedate {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Duedate", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Task_Comment {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Task_Comment", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Task_Comment_change {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Task_Comment.change", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Task_Comment_empty {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Task_Comment.empty", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Task_Description {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Task_Description", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Workflow_Datelastactivity {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Workflow_Datelastactivity", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Workflow_Documents {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Workflow_Documents", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Workflow_Lastactivityusername {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Workflow_Lastactivityusername", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_TaskTemplate_Workflowdisplayname {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.TaskTemplate.Workflowdisplayname", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_TaskList_title {
            get {
                return ResourceManager.GetString("view.navigation.tasks.TaskList.title", resourceCulture);
            }
        }
        
        internal static string view_navigation_tasks_Tasks_title {
            get {
                return ResourceManager.GetString("view.navigation.tasks.Tasks.title", resourceCulture);
            }
        }
        
        internal static string view_NewDocument_createdocumentnotpossible {
            get {
                return ResourceManager.GetString("view.NewDocument.createdocumentnotpossible", resourceCulture);
            }
        }
        
        internal static string view_NewDocument_notavalidplace {
            get {
                return ResourceManager.GetString("view.NewDocument.notavalidplace", resourceCulture);
            }
        }
        
        internal static string view_NewDocument_uploadfailed {
            get {
                return ResourceManager.GetString("view.NewDocument.uploadfailed", resourceCulture);
            }
        }
        
        internal static string view_NewDocument_uploadserverfailed {
            get {
                return ResourceManager.GetString("view.NewDocument.uploadserverfailed", resourceCulture);
            }
        }
        
        internal static string view_object_history_btnCompareHistoryEntries {
            get {
                return ResourceManager.GetString("view.object.history.btnCompareHistoryEntries", resourceCulture);
            }
        }
        
        internal static string view_object_history_chkToggleShowOnlyChanges {
            get {
                return ResourceManager.GetString("view.object.history.chkToggleShowOnlyChanges", resourceCulture);
            }
        }
        
        internal static string view_object_History_colActingusername {
            get {
                return ResourceManager.GetString("view.object.History.colActingusername", resourceCulture);
            }
        }
        
        internal static string view_object_History_colEventcomment {
            get {
                return ResourceManager.GetString("view.object.History.colEventcomment", resourceCulture);
            }
        }
        
        internal static string view_object_History_colEventraisedtimestamp {
            get {
                return ResourceManager.GetString("view.object.History.colEventraisedtimestamp", resourceCulture);
            }
        }
        
        internal static string view_object_History_colLoggingevent {
            get {
                return ResourceManager.GetString("view.object.History.colLoggingevent", resourceCulture);
            }
        }
        
        internal static string view_object_History_colLoggingid {
            get {
                return ResourceManager.GetString("view.object.History.colLoggingid", resourceCulture);
            }
        }
        
        internal static string view_object_History_colVersion {
            get {
                return ResourceManager.GetString("view.object.History.colVersion", resourceCulture);
            }
        }
        
        internal static string view_object_history_Metadata_btnClose {
            get {
                return ResourceManager.GetString("view.object.history.Metadata.btnClose", resourceCulture);
            }
        }
        
        internal static string view_object_history_Metadata_btnClose1 {
            get {
                return ResourceManager.GetString("view.object.history.Metadata.btnClose1", resourceCulture);
            }
        }
        
        internal static string view_object_history_Metadata_btnClose11 {
            get {
                return ResourceManager.GetString("view.object.history.Metadata.btnClose11", resourceCulture);
            }
        }
        
        internal static string view_object_history_Metadata_title {
            get {
                return ResourceManager.GetString("view.object.history.Metadata.title", resourceCulture);
            }
        }
        
        internal static string view_object_history_PropertyGrid_title {
            get {
                return ResourceManager.GetString("view.object.history.PropertyGrid.title", resourceCulture);
            }
        }
        
        internal static string view_object_History_title {
            get {
                return ResourceManager.GetString("view.object.History.title", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_at {
            get {
                return ResourceManager.GetString("view.object.notes.Note.at", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_created {
            get {
                return ResourceManager.GetString("view.object.notes.Note.created", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_Delete_message {
            get {
                return ResourceManager.GetString("view.object.notes.Note.Delete.message", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_Delete_no {
            get {
                return ResourceManager.GetString("view.object.notes.Note.Delete.no", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_Delete_title {
            get {
                return ResourceManager.GetString("view.object.notes.Note.Delete.title", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_Delete_yes {
            get {
                return ResourceManager.GetString("view.object.notes.Note.Delete.yes", resourceCulture);
            }
        }
        
        internal static string view_object_notes_Note_edited {
            get {
                return ResourceManager.GetString("view.object.notes.Note.edited", resourceCulture);
            }
        }
        
        internal static string view_object_notes_NoteList_newNote {
            get {
                return ResourceManager.GetString("view.object.notes.NoteList.newNote", resourceCulture);
            }
        }
        
        internal static string view_object_Notes_title {
            get {
                return ResourceManager.GetString("view.object.Notes.title", resourceCulture);
            }
        }
        
        internal static string view_object_object_Preview_title {
            get {
                return ResourceManager.GetString("view.object.object.Preview.title", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_AfterPageText {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.AfterPageText", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_BeforePageText {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.BeforePageText", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_Displaying {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.Displaying", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_Empty {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.Empty", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_FirstPage {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.FirstPage", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_LastPage {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.LastPage", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_NextPage {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.NextPage", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_PreviousPage {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.PreviousPage", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabHistory_Pager_Refresh {
            get {
                return ResourceManager.GetString("view.object.Object.tabHistory.Pager.Refresh", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabNotes {
            get {
                return ResourceManager.GetString("view.object.Object.tabNotes", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabPreview {
            get {
                return ResourceManager.GetString("view.object.Object.tabPreview", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabProperties {
            get {
                return ResourceManager.GetString("view.object.Object.tabProperties", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabVersions {
            get {
                return ResourceManager.GetString("view.object.Object.tabVersions", resourceCulture);
            }
        }
        
        internal static string view_object_Object_tabWorkflow {
            get {
                return ResourceManager.GetString("view.object.Object.tabWorkflow", resourceCulture);
            }
        }
        
        internal static string view_object_property_Grid_btnCancel {
            get {
                return ResourceManager.GetString("view.object.property.Grid.btnCancel", resourceCulture);
            }
        }
        
        internal static string view_object_property_Grid_btnSave {
            get {
                return ResourceManager.GetString("view.object.property.Grid.btnSave", resourceCulture);
            }
        }
        
        internal static string view_object_property_Grid_grpHeader {
            get {
                return ResourceManager.GetString("view.object.property.Grid.grpHeader", resourceCulture);
            }
        }
        
        internal static string view_object_property_Grid_lblMaintenance {
            get {
                return ResourceManager.GetString("view.object.property.Grid.lblMaintenance", resourceCulture);
            }
        }
        
        internal static string view_object_property_Rights {
            get {
                return ResourceManager.GetString("view.object.property.Rights", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_aclBy {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.aclBy", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_addButton {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.addButton", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_customeAcl {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.customeAcl", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_deleteButton {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.deleteButton", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_permanentWorkflowAcl {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.permanentWorkflowAcl", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleAccessRightColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleAccessRightColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleCreatedusernameColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleCreatedusernameColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleDatecreatedColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleDatecreatedColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleDateeditedColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleDateeditedColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleEditedusernameColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleEditedusernameColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleTypeColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleTypeColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleValidfromColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleValidfromColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_ruleValidtoColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.ruleValidtoColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_temporaryWorkflowAcl {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.temporaryWorkflowAcl", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_userIdColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.userIdColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_AclList_usernameColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.AclList.usernameColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsAndAclWindow_abortButton {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsAndAclWindow.abortButton", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsAndAclWindow_saveButton {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsAndAclWindow.saveButton", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsAndAclWindow_title {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsAndAclWindow.title", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsList_extendedRule {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsList.extendedRule", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsList_ruleAccessRightColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsList.ruleAccessRightColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsList_ruleNameColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsList.ruleNameColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsList_ruleTypeColumn {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsList.ruleTypeColumn", resourceCulture);
            }
        }
        
        internal static string view_object_property_rights_RightsList_standardRule {
            get {
                return ResourceManager.GetString("view.object.property.rights.RightsList.standardRule", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnCheckout {
            get {
                return ResourceManager.GetString("view.object.versions.btnCheckout", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnDelete {
            get {
                return ResourceManager.GetString("view.object.versions.btnDelete", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnDownload {
            get {
                return ResourceManager.GetString("view.object.versions.btnDownload", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnDownloadOriginal {
            get {
                return ResourceManager.GetString("view.object.versions.btnDownloadOriginal", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnDownloadPreview {
            get {
                return ResourceManager.GetString("view.object.versions.btnDownloadPreview", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnExport {
            get {
                return ResourceManager.GetString("view.object.versions.btnExport", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnFullText {
            get {
                return ResourceManager.GetString("view.object.versions.btnFullText", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnMail {
            get {
                return ResourceManager.GetString("view.object.versions.btnMail", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnPreview {
            get {
                return ResourceManager.GetString("view.object.versions.btnPreview", resourceCulture);
            }
        }
        
        internal static string view_object_versions_btnUndelete {
            get {
                return ResourceManager.GetString("view.object.versions.btnUndelete", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colDateCreated {
            get {
                return ResourceManager.GetString("view.object.Versions.colDateCreated", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colFileExtension {
            get {
                return ResourceManager.GetString("view.object.Versions.colFileExtension", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
