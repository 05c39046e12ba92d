/*
 * Builds an export of repository objects, either as one combined PDF or as a ZIP archive holding
 * document files and an optional metadata index. Callers must run Initialize, then ExportLevel
 * with root 0 for the top level, then Finish and Cleanup. Initialize fixes the sort order, creates
 * the metadata generator and resets the per-folder name registry, which GetExportFileName shares
 * across the whole run. ExportLevel pages through the selection, list or query source and
 * downloads each document's chosen version into a temp file. It then appends that file to the PDF
 * or streams it into the ZIP through AddFileToZipStream, writes a metadata row per object and
 * recurses into containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;

namespace cyravik.Services.Export {
    /// <summary>
    /// An instance carries the state of one export run: the request, both output targets, the
    /// metadata generator with its temp file, and the file name registry.
    /// </summary>
    internal class BusinessExport : Common.BusinessBase {
        private cyravik.Contract.Operations.ExportFunctions.GetExportSet _request;
        private Mivoza.Pdf.PdfFixedDocument _pdfOutput;
        private Ionic.Zip.ZipOutputStream _zipOutput;
        /// <summary>
        /// Stays null when printing to PDF, or when the metadata format matches none of the three
        /// handled cases; every later metadata step checks it for null.
        /// </summary>
        private IExportMetadataGenerator _metadataGenerator = null;
        /// <summary>
        /// Temp file the generator writes into; Finish adds it to the ZIP as
        /// index.&lt;extension&gt; and Cleanup deletes it.
        /// </summary>
        private string _metadataFile = null;
        private List<cyravik.Contract.Common.dvSort> _exportSortConditions = null;
        /// <summary>
        /// Maps each relative folder inside the ZIP to the file names already handed out there, so
        /// GetExportFileName can keep names unique per folder.
        /// </summary>
        private Dictionary<string, List<string>> _pathFilenameList = null;
        private Plugins.PluginApiGateway _pluginGateway = null;

        internal BusinessExport(Common.BusinessContext context) : base(context) {
            // The gateway is bound to the active session, and all document downloads in
            // ExportLevel go through it.
            _pluginGateway = new Plugins.PluginApiGateway(ActiveUserSession);
        }
        /// <summary>
        /// Must run before ExportLevel: it stores the outputs, prepares metadata output for ZIP
        /// exports, resolves the sort order used for every page request and resets the name
        /// registry.
        /// </summary>
        internal void Initialize(cyravik.Contract.Operations.ExportFunctions.GetExportSet request, Mivoza.Pdf.PdfFixedDocument pdfOutput, Ionic.Zip.ZipOutputStream zipOutput) {
            _request = request;
            _zipOutput = zipOutput;
            _pdfOutput = pdfOutput;

            // PDF output has no metadata index, so neither a temp file nor a generator is created
            // in that mode.
            if(!_request.PrintToPdf) {
                // GetTempFileName creates an empty file on disk right away, and Cleanup removes
                // it.
                _metadataFile = System.IO.Path.GetTempFileName();
                switch(_request.MetadataFormat) {
                    case cyravik.Contract.Common.dvExportMetadataFormat.Html:
                        _metadataGenerator = new HtmlMetadataGenerator();
                        break;
                    case cyravik.Contract.Common.dvExportMetadataFormat.Csv:
                        _metadataGenerator = new CsvMetadataGenerator();
                        break;
                    case cyravik.Contract.Common.dvExportMetadataFormat.DvImport:
                        _metadataGenerator = new DvImportMetadataGenerator();
                        break;
                }
                // An unmatched format leaves the generator null, so the export runs without
                // metadata even though the temp file exists.
                if(_metadataGenerator != null) {
                    _metadataGenerator.InitMetadataFile(ActiveUserSession,
                                                        _request,
                                                        _metadataFile);
                }
            }

            cyravik.Contract.Operations.Browsing.GetList getList = null;
            cyravik.Contract.Operations.Search.GetQueryResultSet getQuList = null;
            // ServiceStack's FromJson turns the serialized source requests back into typed
            // objects; here they are only read for their sort conditions.
            if(_request.ListExportSource != null) getList = _request.ListExportSource.FromJson<cyravik.Contract.Operations.Browsing.GetList>();
            if(_request.QueryExportSource != null) getQuList = _request.QueryExportSource.FromJson<cyravik.Contract.Operations.Search.GetQueryResultSet>();
            // The list source's sort conditions win over the query source's. If neither carries
            // any, the default below applies.
            if(getList != null && getList.ResultSortConditions != null)
                _exportSortConditions = getList.ResultSortConditions;
            else if(_request.QueryExportSource != null && getQuList.ResultSortConditions != null)
                _exportSortConditions = getQuList.ResultSortConditions;


            // Default is ascending by object name, so every page request uses the same order and
            // paging stays consistent.
            if(_exportSortConditions == null) {
                _exportSortConditions = new List<cyravik.Contract.Common.dvSort>(new[]
                                                                                  {
                                                                                      new cyravik.Contract.Common.dvSort {
                                                                                                                              SortProperty = cyravik.Contract.Common.dvStandardField.Object_Name,
                                                                                                                              SortOrder = cyravik.Contract.Common.dvSortOrder.Asc
                                                                                                                          }
                                                                                  });
            }
            // A fresh registry per run means names only need to be unique within this export.
            _pathFilenameList = new Dictionary<string, List<string>>();
        }
        /// <summary>
        /// Exports one level. rootObjectId 0 means the top level, taken from the request's selected
        /// items, list or query source in that order of precedence; any other value lists that
        /// container's children. path is the ZIP folder for this level, and depth is handed to the
        /// metadata rows; containers recurse with depth + 1.
        /// </summary>
        internal void ExportLevel(int rootObjectId, string path, int depth) {
            // Filled from the data source, either through the out parameters or from the selection
            // count, and it ends the paging loop.
            Int32 totalNumber = 0;
            // Objects visited so far across all pages; compared with totalNumber to decide whether
            // another page is requested.
            Int32 numberReleased = 0;
            // Example: 25 selected IDs give pages 0, 1 and 2 with 10, 10 and 5 items; after the
            // third page numberReleased is 25 and the loop stops.
            const int pageSize = 10;;
            int currentPageNumber = 0;
            // The container contents are retrieved in pages
            do {
                
                IList<int> results = null;
                if(rootObjectId == 0) { // Selektion
                    if(_request.SelectedItemsExportSource != null) {
                        // The selection JSON is parsed again on every page, and the current page
                        // is cut from it with Skip/Take without any service call.
                        List<int> objectIdList = _request.SelectedItemsExportSource.FromJson<List<int>>();
                        if(totalNumber == 0) totalNumber = objectIdList.Count;
                        results = objectIdList.Skip(currentPageNumber * pageSize).Take(pageSize).ToList();
                    } else if(_request.ListExportSource != null) {
                        var source = _request.ListExportSource.FromJson<cyravik.Contract.Operations.Browsing.GetList>();
                        var req = new cyravik.Contract.Operations.Browsing.GetList {
                                                                                    Root = source.Root, // note that IObjectTree requires requestSource == search
                                                                                    ResultSortConditions = _exportSortConditions,
                                                                                    PageNumber = currentPageNumber,
                                                                                    PageSize = pageSize,
                                                                                    BrowseMode = rootObjectId == 0 ? source.BrowseMode : cyravik.Contract.Common.dvBrowseMode.Search  // if we have the children of a child object go down the complete tree...
                        };
                        // GetList reports the overall number of matches through totalNumber, and
                        // that number drives the paging loop.
                        var objectList = this.Business.Browsing.GetList(req, out totalNumber);
                        // The AutoMapper mapping reduces the returned objects to their IDs; each
                        // object is loaded again with its access rights below.
                        results = Common.StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objects>, IList<int>>(objectList);
                    } else if(_request.QueryExportSource != null) {
                        var source = _request.QueryExportSource.FromJson<cyravik.Contract.Operations.Search.GetQueryResultSet>();
                        var req = new cyravik.Contract.Operations.Search.GetQueryResultSet {
                                                                                    PageNumber = currentPageNumber,
                                                                                    PageSize = pageSize,
                                                                                    ResultSortConditions = _exportSortConditions,
                                                                                    QueryDetails = source.QueryDetails
                        };
                        var objectList = this.Business.Search.GetQueryResultSet(req, out totalNumber);
                        results = Common.StaticObjects.AutoMapperInstance.Map<IList<cyravik.Contract.Dto.dtoObjectsBase>, IList<int>>(objectList);
                    }
                } else {
                    // Children of a container are listed in Search mode, with the same sort
                    // conditions and page size as the top level.
                    var req = new cyravik.Contract.Operations.Browsing.GetList {
                                                                                    Root = rootObjectId, // note that IObjectTree requires requestSource == search
                                                                                    ResultSortConditions = _exportSortConditions,
                                                                                    PageNumber = currentPageNumber,
                                                                                    PageSize = pageSize,
                                                                                    BrowseMode = cyravik.Contract.Common.dvBrowseMode.Search
                                                                                };
                    var objectList = this.Business.Browsing.GetList(req, out totalNumber);
                    results = Common.StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Objects>, IList<int>>(objectList);
                }
                // If no source is set at the top level, results stays null and totalNumber stays
                // 0, so the loop ends after one pass.
                if(results != null)
                    foreach(int objectId in results) {
                        // Counted before the try block, so objects that fail still advance the
                        // paging condition.
                        numberReleased++;
                        try {
                            cyravik.Data.Dal.Objects anObject;
                            // Loads the object together with the user's rights. Any exception from
                            // here on for this object is caught at the end and logged, and the
                            // loop moves to the next ID.
                            var accessRights = this.Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out anObject);
                            cyravik.Data.Dal.Versions currentVersion = null;
                            // Files are fetched only for objects whose type identifier is "d"
                            // (ignoring case) and whose rights include ExportDocument; other
                            // objects get only metadata and recursion.
                            if(accessRights.ExportDocument && this.Business.ObjectTypes.GetObjectType(anObject.Objecttype).Typeidentifier.Equals("d",
                                                                                                                                               StringComparison.CurrentCultureIgnoreCase)) {
                                // hole den "download file" nach folgenden Kriterien: 1. genehmigte Version 2. letzte Version
                                int currentVersionId = 0;
                                // A file is needed only for PDF output or when document files are
                                // requested. Otherwise currentVersion stays null and only metadata
                                // is written.
                                if(_request.PrintToPdf || _request.ExportDocumentFiles) {
                                    // The approved version is preferred over the latest one; the
                                    // "is > 0" pattern also treats null as absent.
                                    if(anObject.Approvedversion is > 0) currentVersionId = anObject.Approvedversion.Value;
                                    else if(anObject.Latestversion is > 0) currentVersionId = anObject.Latestversion.Value;

                                    IList<cyravik.Data.Dal.Versions> versions = null;
                                    int totalVersions = 0;
                                    // With a known version ID the list is filtered to that
                                    // version; otherwise the latest version of the object is
                                    // requested directly.
                                    if(currentVersionId > 0) {
                                        versions = this.Business.Versions.GetVersionList(new cyravik.Contract.Operations.Documents.GetVersionList { FilterByVersionId = currentVersionId },
                                                                                         out totalVersions);
                                    } else {
                                        versions = this.Business.Versions.GetVersionList(new cyravik.Contract.Operations.Documents.GetVersionList {
                                                                                                                                                        FilterByObjectId = anObject.Objectid,
                                                                                                                                                        LatestOnly = true
                                                                                                                                                    },
                                                                                         out totalVersions);
                                    }

                                    // The first entry is used; a null or empty list leaves the
                                    // object without a file.
                                    if(versions != null && versions.Count > 0) currentVersion = versions[0];
                                }
                            }
                            string exportFile = null;
                            // A negative version status skips the download, so exportFile stays
                            // null and the metadata row carries no file reference.
                            if(currentVersion != null && currentVersion.Versionstatus >= 0) {
                                string fileExt = currentVersion.Fileextension.ToLower();
                                // Preview export switches to the preview's extension only when a
                                // preview file name exists, which matches the
                                // DownloadPreviewDocument flag sent below.
                                if(_request.ExportPreviewFiles && !string.IsNullOrEmpty(currentVersion.Previewfilename)) fileExt = currentVersion.Previewfileextension.ToLower();
                                // A null path becomes empty so that Path.Combine and the registry
                                // key both work.
                                if(string.IsNullOrEmpty(path)) path = string.Empty;
                                string fileName = null;
                                // Uses the original filename if requested and present, else the
                                // object name; GetExportFileName then sanitizes it and makes it
                                // unique.
                                if(_request.UseOriginalFilename && !string.IsNullOrEmpty(currentVersion.Originalfilename)) {
                                    fileName = currentVersion.Originalfilename;
                                } else {
                                    fileName = anObject.Name;
                                }
                                exportFile = GetExportFileName(path, fileName, "." + fileExt);
                                // The document is staged in a temp file, and the finally block
                                // deletes it whether or not the export of this object succeeds.
                                string tempFileName = System.IO.Path.GetTempFileName();
                                try {
                                    var req = new cyravik.Contract.Operations.Documents.GetDocument {
                                                                                                         VersionId = currentVersion.Versionid,
                                                                                                         CheckOut = false,
                                                                                                         DownloadAsAttachment = true,
                                                                                                         DownloadPreviewDocument = _request.ExportPreviewFiles,
                                                                                                         DownloadPurpose = cyravik.Contract.Common.dvGetDocumentPurpose.Conversion
                                                                                                     };
                                    // Response, stream and reader are nested in using blocks, so
                                    // they are released even if the copy throws.
                                    using(var resp = _pluginGateway.GetDocument(req)) {
                                        using(var stream = resp.GetResponseStream()) {
                                            using(var binStream = new System.IO.BinaryReader(stream)) {
                                                                                // A non-OK status throws before anything is written.
                                                                                // The outer catch logs it, and the remaining steps
                                                                                // for this object, including its metadata row and
                                                                                // recursion, are skipped.
                                                                                if(resp.StatusCode !=  System.Net.HttpStatusCode.OK) throw new System.Net.WebException("Got response status code: " + resp.StatusCode);
                                                using(var fs = new System.IO.FileStream(tempFileName,
                                                                                        System.IO.FileMode.Create,
                                                                                        System.IO.FileAccess.Write,
                                                                                        System.IO.FileShare.None)) {
                                                    // Copies in 64 KB chunks until Read returns 0.
                                                    var buf = new byte[65536];
                                                    int rc;
                                                    while((rc = binStream.Read(buf,
                                                                               0,
                                                                               buf.Length)) > 0) {
                                                        fs.Write(buf,
                                                                 0,
                                                                 rc);
                                                        fs.Flush();
                                                    }
                                                    fs.Close();
                                                    resp.Close();
                                                }
                                            }
                                        }

                                    }     

                                    // PDF mode appends to the shared output document; only the pdf
                                    // and tif extensions contribute pages there.
                                    if(_request.PrintToPdf) {
                                        if(fileExt == "pdf") {
                                            // The pdf is written to memory and appended to the output document
                                            using(var fs = new System.IO.FileStream(tempFileName,
                                                                                    System.IO.FileMode.Open,
                                                                                    System.IO.FileAccess.Read,
                                                                                    System.IO.FileShare.ReadWrite)) {
                                                // Each page is extracted from the downloaded file
                                                // and added to the output in its original order.
                                                var pdfFile = new Mivoza.Pdf.Core.PdfFile(fs);
                                                for(int pageIndex = 0; pageIndex < pdfFile.PageCount; pageIndex++) {
                                                    Mivoza.Pdf.PdfPage added = pdfFile.ExtractPage(pageIndex);
                                                    _pdfOutput.Pages.Add(added);
                                                }
                                                fs.Close();
                                            }
                                        } else if(fileExt == "tif") {
                                            // The TIFF file is reopened for every frame, and
                                            // frameNumber counts up until it reaches the frame
                                            // count reported by the frame just loaded. Example: a
                                            // 3-frame file yields frames 0, 1 and 2, and
                                            // moreFrames turns false after the third.
                                            bool moreFrames = true;
                                            int frameNumber = 0;
                                            while(moreFrames) {
                                                using(var fs = new System.IO.FileStream(tempFileName,
                                                                                        System.IO.FileMode.Open,
                                                                                        System.IO.FileAccess.Read,
                                                                                        System.IO.FileShare.ReadWrite)) {
                                                    var tifFrame = new Mivoza.Pdf.Graphics.PdfTiffImage(fs,
                                                                                                         frameNumber);
                                                    // Each frame is stretched over a whole new page,
                                                    // from (0,0) to the page's width and height.
                                                    var page = _pdfOutput.Pages.Add();
                                                    page.Graphics.DrawImage(tifFrame,
                                                                            0,
                                                                            0,
                                                                            page.Width,
                                                                            page.Height);
                                                    frameNumber++;
                                                    moreFrames = frameNumber < tifFrame.FrameCount;
                                                }
                                            }
                                        }
                                    } else {
                                        // In ZIP mode the file is stored at the unique path
                                        // computed above.
                                        AddFileToZipStream(_zipOutput,
                                                           exportFile,
                                                           tempFileName);
                                    }
                                } finally {
                                    // Deleting in finally keeps temp files from piling up when a
                                    // download or conversion fails.
                                    if(System.IO.File.Exists(tempFileName)) {
                                        System.IO.File.Delete(tempFileName);
                                    }
                                }
                            }
                            // The row is opened before recursion and closed after it, so a
                            // generator that nests its output, as the XML one does, places the
                            // children inside the parent's row.
                            if(_metadataGenerator != null) {
                                var properties = this.Business.Browsing.GetObjectPropertyList(anObject,
                                                                                              cyravik.Contract.Operations.Browsing.GetObjectProperties.RequestPurpose.Export);
                                // exportFile is null when no file was exported, so in that case
                                // the row has no file reference.
                                _metadataGenerator.AddMetadataRow(depth,
                                                                  properties,
                                                                  exportFile);
                                // The event is logged only for objects exported as metadata
                                // without a file version.
                                if(currentVersion == null) {
                                    History.EventLogger.LogEvent(Session,
                                                                 anObject,
                                                                 0,
                                                                 null,
                                                                 null,
                                                                 ActiveUserSession,
                                                                 cyravik.Contract.Common.dvEvent.MetadataExported);
                                }
                            }

                            if(_request.Recursive) {
                                if(this.Business.ObjectTypes.IsContainerType(anObject.Objecttype)) {
                                    // Folder names are sanitized, cut to 16 characters and trimmed
                                    // before being joined onto the current path. Two containers
                                    // whose names match after this share one folder, while the
                                    // registry still keeps file names unique within it.
                                    var subDir = Helper.clsHelper.CutToSize(Helper.clsHelper.GetSanitizedFoldername(anObject.Name),
                                                                            16).Trim();
                                    if(!string.IsNullOrEmpty(path)) subDir = System.IO.Path.Combine(path, subDir);
                                    // Recursion reuses the same registry, sort conditions and
                                    // outputs, and passes depth + 1 to the child rows.
                                    ExportLevel(anObject.Objectid,
                                                subDir,
                                                depth + 1);
                                }
                            }
                            if(_metadataGenerator != null) {
                                _metadataGenerator.FinishMetadataRow();
                            }
                        } catch(System.Exception ex) {
                            // Errors are logged as warnings and not rethrown, so one failing
                            // object does not stop the export.
                            aku.WarnFormat("Error during export. Details: {0}",
                                           ex);
                        }
                    }
                // Another page is requested while fewer objects have been visited than totalNumber
                // reports.
                currentPageNumber++;
            } while(numberReleased < totalNumber);
        }
        /// <summary>
        /// Must run after the last ExportLevel and before Cleanup. It closes the metadata document,
        /// adds it to the ZIP as index.&lt;extension&gt; (for example index.dvImport) and disposes
        /// the generator; setting the generator to null makes a second call do nothing.
        /// </summary>
        internal void Finish() {
            if(_metadataGenerator != null) {
                _metadataGenerator.FinishMetadataFile();
                AddFileToZipStream(_zipOutput,
                                   string.Format("index.{0}",
                                                 _metadataGenerator.MetadataFileExtension),
                                   _metadataFile);
                _metadataGenerator.Dispose();
                _metadataGenerator = null;
            }
        }
        /// <summary>
        /// Removes the metadata temp file. File.Exists returns false for a null path, so this does
        /// nothing after a PDF export, where no file was created.
        /// </summary>
        internal void Cleanup() {
            if(System.IO.File.Exists(_metadataFile)) {
                System.IO.File.Delete(_metadataFile);
            }
        }

        /// <summary>
        /// Returns relativePath joined with a sanitized, length-limited name that is unique within
        /// that folder for this run, and records the name in the registry.
        /// </summary>
        private string GetExportFileName(string relativePath,
                                         string baseName,
                                         string extension) {
            string sanitizedName = Helper.clsHelper.GetSanitizedFilename(baseName);
            // Strips an extension already present in the name, ignoring case: "Report.PDF" with
            // ".pdf" becomes "Report" and finally "Report.pdf" rather than "Report.PDF.pdf".
            if(sanitizedName.ToUpper().EndsWith(extension.ToUpper())) sanitizedName = sanitizedName.Substring(0,
                                                                                                              sanitizedName.Length - extension.Length);
            string newFullname = System.IO.Path.Combine(relativePath,
                                                        sanitizedName + extension);
            // Trims one character at a time until the combined path is at most 240 characters, but
            // stops once the name is shorter than 3 characters, so a very long folder path can
            // still give a longer result.
            while(newFullname.Length > 240) {
                if(sanitizedName.Length < 3) {
                    break;
                }
                sanitizedName = sanitizedName.Substring(0,
                                                        sanitizedName.Length - 1);
                newFullname = System.IO.Path.Combine(relativePath,
                                                     sanitizedName + extension);
            }


            if(!_pathFilenameList.ContainsKey(relativePath)) _pathFilenameList[relativePath] = new List<string>();
            var resultFileName = sanitizedName + extension;
            var seqNum = 1;
            // A candidate counts as taken when any name already recorded for the folder contains
            // it, ignoring case. Example: with "Report.pdf" recorded, a second "Report.pdf"
            // becomes "Report(1).pdf"; a third one finds both taken and becomes "Report(2).pdf".
            while(_pathFilenameList[relativePath].FindAll(s => s.IndexOf(resultFileName,
                                                                         StringComparison.CurrentCultureIgnoreCase) >= 0).Count > 0) {
                resultFileName = string.Format("{0}({1}){2}",
                                               sanitizedName,
                                               seqNum++,
                                               extension);
            }
            _pathFilenameList[relativePath].Add(resultFileName);

            return System.IO.Path.Combine(relativePath,
                                          resultFileName);
        }
        /// <summary>
        /// Starts a ZIP entry named by the in-archive path and streams the whole source file into
        /// it in 64 KB chunks.
        /// </summary>
        private void AddFileToZipStream(Ionic.Zip.ZipOutputStream zs,
                                        string pathAndFileNameInZip,
                                        string fullPathFileName) {
            const int bufferSize = 65536;
            byte[] buffer = new byte[bufferSize]; // conversion copy buffer
            Ionic.Zip.ZipEntry ze = zs.PutNextEntry(pathAndFileNameInZip); // create zip entry
            using(var inputFile = System.IO.File.OpenRead(fullPathFileName)) {
                int bytesread;
                while((bytesread = inputFile.Read(buffer,
                                                  0,
                                                  buffer.Length)) > 0) {
                    zs.Write(buffer,
                             0,
                             bytesread);
                }
                inputFile.Close();
            }
            zs.Flush(); // make current thread wait that everything is written to stream.
        }
    }
}
