namespace cyravik.Services.Resources {
    
    
    internal partial class Web {
        
        internal static string view_object_Versions_colFileSize {
            get {
                return ResourceManager.GetString("view.object.Versions.colFileSize", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colOriginalFilename {
            get {
                return ResourceManager.GetString("view.object.Versions.colOriginalFilename", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colPageCount {
            get {
                return ResourceManager.GetString("view.object.Versions.colPageCount", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colUserCreated {
            get {
                return ResourceManager.GetString("view.object.Versions.colUserCreated", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colVersionComment {
            get {
                return ResourceManager.GetString("view.object.Versions.colVersionComment", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colVersionId {
            get {
                return ResourceManager.GetString("view.object.Versions.colVersionId", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colVersionName {
            get {
                return ResourceManager.GetString("view.object.Versions.colVersionName", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colVersionNumber {
            get {
                return ResourceManager.GetString("view.object.Versions.colVersionNumber", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_colVersionStatus {
            get {
                return ResourceManager.GetString("view.object.Versions.colVersionStatus", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_AfterPageText {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.AfterPageText", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_BeforePageText {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.BeforePageText", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_Displaying {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.Displaying", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_Empty {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.Empty", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_FirstPage {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.FirstPage", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_LastPage {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.LastPage", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_NextPage {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.NextPage", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_PreviousPage {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.PreviousPage", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_Pager_Refresh {
            get {
                return ResourceManager.GetString("view.object.Versions.Pager.Refresh", resourceCulture);
            }
        }
        
        internal static string view_object_Versions_title {
            get {
                return ResourceManager.GetString("view.object.Versions.title", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Metadata_btnClose {
            get {
                return ResourceManager.GetString("view.object.workflow.Metadata.btnClose", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Metadata_title {
            get {
                return ResourceManager.GetString("view.object.workflow.Metadata.title", resourceCulture);
            }
        }
        
        internal static string view_object_Workflow_title {
            get {
                return ResourceManager.GetString("view.object.Workflow.title", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colCreatedusername {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colCreatedusername", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colCurrenttask {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colCurrenttask", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colDatecreated {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colDatecreated", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colDatelastactivity {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colDatelastactivity", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colLastactivityusername {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colLastactivityusername", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colWorkflowdescription {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colWorkflowdescription", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_Workflow_colWorkflowdisplayname {
            get {
                return ResourceManager.GetString("view.object.workflow.Workflow.colWorkflowdisplayname", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowList_title {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowList.title", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowLogList_title {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowLogList.title", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowLogLost_colCurrenttaskdisplayname {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowLogLost.colCurrenttaskdisplayname", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowLogLost_colLogmessage {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowLogLost.colLogmessage", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowLogLost_colLogtimestamp {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowLogLost.colLogtimestamp", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowLogLost_colLogusername {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowLogLost.colLogusername", resourceCulture);
            }
        }
        
        internal static string view_object_workflow_WorkflowLogLost_colTaskresult {
            get {
                return ResourceManager.GetString("view.object.workflow.WorkflowLogLost.colTaskresult", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colBasicInformation {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colBasicInformation", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colDeleteInformation {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colDeleteInformation", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colDocument {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colDocument", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colEmail {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colEmail", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colGeneralInformation {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colGeneralInformation", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colStatus {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colStatus", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colThumbnail {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colThumbnail", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colTransaction {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colTransaction", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colValidity {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colValidity", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_colVoucher {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.colVoucher", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_no {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.no", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_noObjectsMarked {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.noObjectsMarked", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_permanentDeletion {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.permanentDeletion", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_startedSuccessfully {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.startedSuccessfully", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_systemError {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.systemError", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_title {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.title", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_virtuellDeletion {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.virtuellDeletion", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DeleteRunDialog_yes {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DeleteRunDialog.yes", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_dragInHelper {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.dragInHelper", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_DragOutText {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.DragOutText", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldBarcode {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldBarcode", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldBy {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldBy", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldBy1 {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldBy1", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldCreated {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldCreated", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldCreatedusername {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldCreatedusername", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDatecreated {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDatecreated", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDateedited {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDateedited", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDeleteReason {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDeleteReason", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDeleteSubItems {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDeleteSubItems", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDescription {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDescription", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDocumentdate {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDocumentdate", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldDocumenttype {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldDocumenttype", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldEdited {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldEdited", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldEditedusername {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldEditedusername", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldFileextension {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldFileextension", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldFilesize {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldFilesize", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailBcc {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailBcc", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailCc {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailCc", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailDate {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailDate", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailFrom {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailFrom", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailmessageid {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailmessageid", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailparentmailid {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailparentmailid", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailSubject {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailSubject", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldMailTo {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldMailTo", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldName {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldName", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldNotecount {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldNotecount", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldObjectId {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldObjectId", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldObjectType {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldObjectType", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldValidfrom {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldValidfrom", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldValiduntil {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldValiduntil", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVersioncount {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVersioncount", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVoucherDate {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVoucherDate", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVoucherExternalNumber {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVoucherExternalNumber", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVoucherNumber {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVoucherNumber", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVoucherTransKey {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVoucherTransKey", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVoucherTransType {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVoucherTransType", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_fldVoucherType {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.fldVoucherType", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_AfterPageText {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.AfterPageText", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_BeforePageText {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.BeforePageText", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_Displaying {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.Displaying", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_Empty {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.Empty", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_FirstPage {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.FirstPage", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_LastPage {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.LastPage", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_NextPage {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.NextPage", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_PreviousPage {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.PreviousPage", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_Pager_Refresh {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.Pager.Refresh", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_StopWorkflow_message {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.StopWorkflow.message", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_StopWorkflow_title {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.StopWorkflow.title", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_TabDeleteList {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.TabDeleteList", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_TabDocument {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.TabDocument", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_TabNavigation {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.TabNavigation", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_TabSearch {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.TabSearch", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_ViewOneLine {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.ViewOneLine", resourceCulture);
            }
        }
        
        internal static string view_objectlist_ObjectList_ViewThreeLines {
            get {
                return ResourceManager.GetString("view.objectlist.ObjectList.ViewThreeLines", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_ObjectViewer_NoViewerFoundToSave {
            get {
                return ResourceManager.GetString("view.objectviewer.ObjectViewer.NoViewerFoundToSave", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_DefaultViewer_CheckOut {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.DefaultViewer.CheckOut", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_DefaultViewer_Download {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.DefaultViewer.Download", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_DefaultViewer_lblFileSize {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.DefaultViewer.lblFileSize", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_DefaultViewer_lblTip {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.DefaultViewer.lblTip", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_DefaultViewer_TitleNoPreviewAvailable {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.DefaultViewer.TitleNoPreviewAvailable", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_rotateAntiClockwise {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.rotateAntiClockwise", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_rotateClockwise {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.rotateClockwise", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_stretchHorizontally {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.stretchHorizontally", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_stretchOptimally {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.stretchOptimally", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_stretchVertically {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.stretchVertically", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_zoomIn {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.zoomIn", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_ImgViewer_zoomOut {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.ImgViewer.zoomOut", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_autosaveLoaded {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.autosaveLoaded", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_autosaveRestoreMessage {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.autosaveRestoreMessage", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_autosaveRestoreTitle {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.autosaveRestoreTitle", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_autosavesClearedMessage {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.autosavesClearedMessage", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonAutosave {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonAutosave", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonCancel {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonCancel", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonDiscard {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonDiscard", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonEdit {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonEdit", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonOriginal {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonOriginal", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonPreview {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonPreview", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonPrint {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonPrint", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_buttonSave {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.buttonSave", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_clearAllAutosaves {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.clearAllAutosaves", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_clearAutosavesConfirmMessage {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.clearAutosavesConfirmMessage", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_clearAutosavesConfirmTitle {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.clearAutosavesConfirmTitle", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_diagramRenderError {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.diagramRenderError", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_discardChangesMessage {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.discardChangesMessage", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_discardChangesTitle {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.discardChangesTitle", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AddColumnToLeft {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AddColumnToLeft", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AddColumnToRight {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AddColumnToRight", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AddRowToDown {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AddRowToDown", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AddRowToUp {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AddRowToUp", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AlignColumnToCenter {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AlignColumnToCenter", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AlignColumnToLeft {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AlignColumnToLeft", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AlignColumnToRight {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AlignColumnToRight", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AutoScrollDisabled {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AutoScrollDisabled", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_AutoScrollEnabled {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.AutoScrollEnabled", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Blockquote {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Blockquote", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Bold {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Bold", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Cancel {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Cancel", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_ChooseAFile {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.ChooseAFile", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_ChooseLanguage {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.ChooseLanguage", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Code {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Code", resourceCulture);
            }
        }
    }
}
