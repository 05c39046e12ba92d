using System;
using System.IO;
namespace cyravik.Client.OfficeAddin
{
    /// <summary>
    /// Classifies the active document from its full path. IsInInbox means it sits directly in the
    /// import folder. IsInOpen means it sits in the open folder or any folder below it. IsReadOnly
    /// reflects the file's read-only attribute.
    /// </summary>
    class AddinDocument
    {
        #region Properties
        /// <summary>
        /// These are computed once per process. Both folders are created on first use.
        /// </summary>
        private static String _dvImportPath = clsHelper.GetDVIMPORTFolder();
        private static String _dvOpenPath = clsHelper.GetOpenFolder();
        internal AddinDocument(String fullPathFileName, String docName, Boolean isNewDocument)
        {
            this.FullPathFileName = fullPathFileName;
            this.DocumentName = docName;
            this.IsNewDocument = isNewDocument;
            
            Uri uri = null;
            // An unsaved document has no absolute path, so the Uri constructor throws. The
            // exception is swallowed and the document is then treated as new.
            if (!String.IsNullOrEmpty(fullPathFileName))
            {
                try
                {
                    uri = new Uri(fullPathFileName);
                }
                catch (Exception)
                {
                }
            }

            if (uri != null && uri.IsFile)
            {
                FileInfo fileInfo = new FileInfo(fullPathFileName);
                if (fileInfo.Exists)
                {
                    //Check if the file is read only
                    if ((File.GetAttributes(fileInfo.FullName) & FileAttributes.ReadOnly) > 0)
                    {
                        this.IsReadOnly = true;
                    }
                    //Check how the cumpoter knows about the file
                    if (!isNewDocument)
                    {
                        // The inbox check is an exact folder match, so subfolders of the import
                        // folder do not count. The open check uses StartsWith, so any subfolder
                        // does count.
                        if (fileInfo.DirectoryName.Equals(_dvImportPath, StringComparison.CurrentCultureIgnoreCase)) this.IsInInbox = true;
                        if (fileInfo.DirectoryName.StartsWith(_dvOpenPath, StringComparison.CurrentCultureIgnoreCase)) this.IsInOpen = true;
                    }
                }
                else
                {
                    // A path that no longer exists on disk is treated like an unsaved document,
                    // with every flag cleared.
                    this.IsNewDocument = true;
                    this.IsInInbox = false;
                    this.IsInOpen = false;
                    this.IsReadOnly = false;
                }
            }
            else
            {
                this.IsNewDocument = true;
                this.IsInInbox = false;
                this.IsInOpen = false;
                this.IsReadOnly = false;
            }

        }
        public Boolean IsNewDocument { get; set; }
        /// <summary>
        /// Returns if true if the document was opened from the inbox
        /// </summary>
        public Boolean IsInInbox { get; set; }
        /// <summary>
        /// Returns true if the document was opened trough viewOrEdit
        /// </summary>
        public Boolean IsInOpen { get; set; }
        /// <summary>
        /// Indicates if the document is read only
        /// </summary>
        public Boolean IsReadOnly { get; set; }
        /// <summary>
        /// The document as displayed in the ms office program
        /// </summary>
        public String DocumentName { get; set; }
        /// <summary>
        /// The full name with path to the document
        /// </summary>
        public String FullPathFileName { get; set; }
        #endregion
    }
}
