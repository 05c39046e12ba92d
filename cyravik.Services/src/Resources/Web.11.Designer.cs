namespace cyravik.Services.Resources {
    internal partial class Web {
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Description {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Description", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_File {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.File", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Heading {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Heading", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Headings {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Headings", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_ImageURL {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.ImageURL", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Indent {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Indent", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_InsertCodeBlock {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.InsertCodeBlock", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_InsertImage {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.InsertImage", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_InsertLink {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.InsertLink", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_InsertTable {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.InsertTable", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Italic {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Italic", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Line {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Line", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_LinkText {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.LinkText", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Markdown {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Markdown", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_More {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.More", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_NoFile {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.NoFile", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_OK {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.OK", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_OrderedList {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.OrderedList", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Outdent {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Outdent", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Paragraph {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Paragraph", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Preview {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Preview", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_RemoveColumn {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.RemoveColumn", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_RemoveRow {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.RemoveRow", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_RemoveTable {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.RemoveTable", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_SelectImageFile {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.SelectImageFile", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Strike {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Strike", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Task {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Task", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_TextColor {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.TextColor", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_UnorderedList {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.UnorderedList", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_URL {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.URL", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_WouldYouLikeToPasteAsTable {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.WouldYouLikeToPasteAsTable", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_Write {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.Write", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_editor_WYSIWYG {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.editor.WYSIWYG", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_latestAutosave {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.latestAutosave", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_loadError {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.loadError", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidClass {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidClass", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidER {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidER", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidError {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidError", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidFlowchart {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidFlowchart", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidGantt {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidGantt", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidGit {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidGit", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidMindmap {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidMindmap", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidPie {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidPie", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidRenderFailed {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidRenderFailed", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidSequence {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidSequence", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_mermaidState {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.mermaidState", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_originalDocumentLoaded {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.originalDocumentLoaded", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_printError {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.printError", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_renderError {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.renderError", resourceCulture);
            }
        }
        
        internal static string view_objectviewer_viewer_MarkdownViewer_tooltipMermaid {
            get {
                return ResourceManager.GetString("view.objectviewer.viewer.MarkdownViewer.tooltipMermaid", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_AddToWorkspace_add {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.AddToWorkspace.add", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_AddToWorkspace_cancel {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.AddToWorkspace.cancel", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_AddToWorkspace_title {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.AddToWorkspace.title", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_Search_title {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.Search.title", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_tabAdvancedSearch {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.tabAdvancedSearch", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_tabAttributeSearch {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.tabAttributeSearch", resourceCulture);
            }
        }
        
        internal static string view_window_addtoworkspace_tabQuickSearch {
            get {
                return ResourceManager.GetString("view.window.addtoworkspace.tabQuickSearch", resourceCulture);
            }
        }
        
        internal static string view_window_ChangePassword_title {
            get {
                return ResourceManager.GetString("view.window.ChangePassword.title", resourceCulture);
            }
        }
        
        internal static string view_window_changetype_ChangeType_btnCancel {
            get {
                return ResourceManager.GetString("view.window.changetype.ChangeType.btnCancel", resourceCulture);
            }
        }
        
        internal static string view_window_changetype_ChangeType_btnChangeType {
            get {
                return ResourceManager.GetString("view.window.changetype.ChangeType.btnChangeType", resourceCulture);
            }
        }
        
        internal static string view_window_changetype_ChangeType_comment {
            get {
                return ResourceManager.GetString("view.window.changetype.ChangeType.comment", resourceCulture);
            }
        }
        
        internal static string view_window_changetype_ChangeType_newType {
            get {
                return ResourceManager.GetString("view.window.changetype.ChangeType.newType", resourceCulture);
            }
        }
        
        internal static string view_window_changetype_ChangeType_oldType {
            get {
                return ResourceManager.GetString("view.window.changetype.ChangeType.oldType", resourceCulture);
            }
        }
        
        internal static string view_window_changetype_ChangeType_title {
            get {
                return ResourceManager.GetString("view.window.changetype.ChangeType.title", resourceCulture);
            }
        }
        
        internal static string view_window_deletelist_DeleteList_btnCancel {
            get {
                return ResourceManager.GetString("view.window.deletelist.DeleteList.btnCancel", resourceCulture);
            }
        }
        
        internal static string view_window_deletelist_DeleteList_btnDelete {
            get {
                return ResourceManager.GetString("view.window.deletelist.DeleteList.btnDelete", resourceCulture);
            }
        }
        
        internal static string view_window_deletelist_DeleteList_title {
            get {
                return ResourceManager.GetString("view.window.deletelist.DeleteList.title", resourceCulture);
            }
        }
        
        internal static string view_window_deletelist_DeleteListGrid_btnSetSubitems {
            get {
                return ResourceManager.GetString("view.window.deletelist.DeleteListGrid.btnSetSubitems", resourceCulture);
            }
        }
        
        internal static string view_window_deletelist_DeleteListGrid_deletereason {
            get {
                return ResourceManager.GetString("view.window.deletelist.DeleteListGrid.deletereason", resourceCulture);
            }
        }
        
        internal static string view_window_deletelist_DeleteListGrid_setAll {
            get {
                return ResourceManager.GetString("view.window.deletelist.DeleteListGrid.setAll", resourceCulture);
            }
        }
        
        internal static string view_window_documentupload_DocumentMultiUploadWindow_abort {
            get {
                return ResourceManager.GetString("view.window.documentupload.DocumentMultiUploadWindow.abort", resourceCulture);
            }
        }
        
        internal static string view_window_documentupload_DocumentMultiUploadWindow_title {
            get {
                return ResourceManager.GetString("view.window.documentupload.DocumentMultiUploadWindow.title", resourceCulture);
            }
        }
        
        internal static string view_window_documentupload_DocumentUploadWindow_abort {
            get {
                return ResourceManager.GetString("view.window.documentupload.DocumentUploadWindow.abort", resourceCulture);
            }
        }
        
        internal static string view_window_documentupload_DocumentUploadWindow_title {
            get {
                return ResourceManager.GetString("view.window.documentupload.DocumentUploadWindow.title", resourceCulture);
            }
        }
        
        internal static string view_window_documentupload_DocumentUploadWindow_waiting {
            get {
                return ResourceManager.GetString("view.window.documentupload.DocumentUploadWindow.waiting", resourceCulture);
            }
        }
        
        internal static string view_window_download_Download_btnClose {
            get {
                return ResourceManager.GetString("view.window.download.Download.btnClose", resourceCulture);
            }
        }
        
        internal static string view_window_download_Download_btnCreate {
            get {
                return ResourceManager.GetString("view.window.download.Download.btnCreate", resourceCulture);
            }
        }
        
        internal static string view_window_download_Download_title {
            get {
                return ResourceManager.GetString("view.window.download.Download.title", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_Alloweddlqty {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.Alloweddlqty", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_Dltype {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.Dltype", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_ExtendedConfigurationGroup {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.ExtendedConfigurationGroup", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_GeneralConfiguration_Description {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.GeneralConfiguration.Description", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_GeneralConfiguration_Mailbody {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.GeneralConfiguration.Mailbody", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_GeneralConfiguration_Mailbody_regex {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.GeneralConfiguration.Mailbody.regex", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_GeneralConfiguration_Mailsubject {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.GeneralConfiguration.Mailsubject", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_GeneralConfiguration_Name {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.GeneralConfiguration.Name", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_GeneralConfigurationGroup {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.GeneralConfigurationGroup", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_Password {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.Password", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_ReadableUrl {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.ReadableUrl", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_RecipientsGroup {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.RecipientsGroup", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_SelectDltype {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.SelectDltype", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadForm_Validuntil {
            get {
                return ResourceManager.GetString("view.window.download.DownloadForm.Validuntil", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_btnAdd {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.btnAdd", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_btnDelete {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.btnDelete", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colLastname {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colLastname", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colLastnameEmpty {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colLastnameEmpty", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colMailaddress {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colMailaddress", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colMailaddressEmpty {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colMailaddressEmpty", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colRecipientuser {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colRecipientuser", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colRecipientuserEmpty {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colRecipientuserEmpty", resourceCulture);
            }
        }
        
        internal static string view_window_download_DownloadRecipientsGrid_colSalutation {
            get {
                return ResourceManager.GetString("view.window.download.DownloadRecipientsGrid.colSalutation", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_alloweddlqty {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.alloweddlqty", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_alloweddlqty_unlimited {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.alloweddlqty.unlimited", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_createdusername {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.createdusername", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_datecreated {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.datecreated", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_description {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.description", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_dltype {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.dltype", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_downloadid {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.downloadid", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_DownloadManagementListTab {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.DownloadManagementListTab", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_downloadstatus {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.downloadstatus", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_mailbody {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.mailbody", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_mailsubject {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.mailsubject", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_name {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.name", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_object {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.object", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_password {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.password", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_removeRule {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.removeRule", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_usercreated {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.usercreated", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_validuntil {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.validuntil", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_validuntil_unlimited {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.validuntil.unlimited", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadManagementListGrid_version {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadManagementListGrid.version", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_empty {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.empty", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadOperationstatus_DownloadCanceled {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadOperationstatus_Download" +
                        "Canceled", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadOperationstatus_DownloadCompleted {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadOperationstatus_Download" +
                        "Completed", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadOperationstatus_DownloadStarted {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadOperationstatus_Download" +
                        "Started", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadstatus_Closed {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadstatus_Closed", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadstatus_Completed {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadstatus_Completed", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadstatus_Created {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadstatus_Created", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadstatus_Error {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadstatus_Error", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadOperations_ExternalDownloadstatus_Sent {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadOperations.ExternalDownloadstatus_Sent", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadRecipientListGrid_downloadquantity {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadRecipientListGrid.downloadquantity", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadRecipientListGrid_lastname {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadRecipientListGrid.lastname", resourceCulture);
            }
        }
        
        internal static string view_window_downloadManagement_DownloadRecipientListGrid_mailaddress {
            get {
                return ResourceManager.GetString("view.window.downloadManagement.DownloadRecipientListGrid.mailaddress", resourceCulture);
            }
        }
        
        internal static string view_window_fulltext_FullTextWindow_cancel {
            get {
                return ResourceManager.GetString("view.window.fulltext.FullTextWindow.cancel", resourceCulture);
            }
        }
        
        internal static string view_window_fulltext_FullTextWindow_save {
            get {
                return ResourceManager.GetString("view.window.fulltext.FullTextWindow.save", resourceCulture);
            }
        }
        
        internal static string view_window_fulltext_FullTextWindow_title {
            get {
                return ResourceManager.GetString("view.window.fulltext.FullTextWindow.title", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_btnCancel {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.btnCancel", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_btnExport {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.btnExport", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportCsv {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportCsv", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportDvImport {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportDvImport", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportHtml {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportHtml", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportmetadataonly {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportmetadataonly", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportoriginals {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportoriginals", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportpreviews {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportpreviews", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportPrintToPdf {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportPrintToPdf", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportRecursive {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportRecursive", resourceCulture);
            }
        }
        
        internal static string view_window_getexportset_ExportWindow_exportSkipObjectId {
            get {
                return ResourceManager.GetString("view.window.getexportset.ExportWindow.exportSkipObjectId", resourceCulture);
            }
        }
    }
}
