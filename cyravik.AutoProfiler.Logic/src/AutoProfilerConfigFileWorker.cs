using System;
using System.Collections.Generic;
using System.Text;
using cyravik.AutoProfiler.Logic.Logger;
using cyravik.Contract.Configuration.AutoProfiler;
using System.IO;
using System.Xml;
using ServiceStack;
using log4net;
using cyravik.AutoProfiler.Logic.DocContent.DvImport;

namespace cyravik.AutoProfiler.Logic
{
    /// <summary>
    /// Auto profiler configuration file worker
    /// </summary>
    public class AutoProfilerConfigFileWorker
    {
        

        private static readonly ILog _log = LogManager.GetLogger("AUTOPROFILER");
        
        
        /// <summary>
        /// Runs every enabled profile once. An error in one profile is logged and the loop moves on
        /// to the next profile. The parser and the logging are always released in the finally
        /// block.
        /// </summary>
        internal void RunAutoProfilers()
        {
            foreach (AutoProfilerSettings apSettings in _cfg.AutoProfilers)
            {
                if (apSettings == null || !apSettings.Enabled)
                    continue;

                IDocContentParser docContentParser = null;
                LogHelper logHelper = null;

                try
                {
                    //---------------------------------------------------------------
                    //VALIDATE SETTINGS
                    //---------------------------------------------------------------
                    #region validate APSETTINGS

                    bool isValid = true;
                    string configExceptionMessage = string.Empty;

                    //folders
                    List<string> missingFolders = new List<string>();

                    // Missing folders are created if possible. An empty or null path makes
                    // CreateDirectory throw, so the folder is reported as missing.
                    if (string.IsNullOrEmpty(apSettings.SourceFolder) || !Directory.Exists(apSettings.SourceFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(apSettings.SourceFolder);
                        }
                        catch
                        {
                            missingFolders.Add(string.Format("source folder \"{0}\"", apSettings.SourceFolder));
                        }
                    }

                    if (string.IsNullOrEmpty(apSettings.TargetFolder) || !Directory.Exists(apSettings.TargetFolder))
                    {

                        try
                        {
                            Directory.CreateDirectory(apSettings.TargetFolder);
                        }
                        catch
                        {
                            missingFolders.Add(string.Format("target folder \"{0}\"", apSettings.TargetFolder));
                        }
                    }

                    if (string.IsNullOrEmpty(apSettings.ErrorBackupFolder) || !Directory.Exists(apSettings.ErrorBackupFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(apSettings.ErrorBackupFolder);
                        }
                        catch
                        {
                            missingFolders.Add(string.Format("error backup folder \"{0}\"", apSettings.ErrorBackupFolder));
                        }
                    }


                    if (string.IsNullOrEmpty(apSettings.LogFolder) || !Directory.Exists(apSettings.LogFolder))
                    {
                        try

                        {
                            Directory.CreateDirectory(apSettings.LogFolder);
                        }
                        catch
                        {
                            missingFolders.Add(string.Format("log folder \"{0}\"", apSettings.LogFolder));
                        }
                    }

                    if (missingFolders.Count > 0)
                    {
                        isValid = false;
                        configExceptionMessage += string.Format("Validation failed for autoprofiler {0}. Folders are missing or undefined: {1}",
                            apSettings.Name, string.Join(", ", missingFolders));
                    }

                    if (string.IsNullOrEmpty(apSettings.FilePattern))
                    {
                        isValid = false;
                        configExceptionMessage += string.Format("File pattern not defined for autoprofiler {0}", apSettings.Name);
                    }

                    // This GUID names both the binary log and the upload zip for the current
                    // batch. A new GUID is made for every batch of 1000 documents.
                    Guid newGuid = Guid.NewGuid();

                    // logHelper stays null in test mode or when there is no log folder. In that
                    // case the later non-simulation path skips the binary log.
                    if (!_cfg.Runtime_IsInConfiguratorTestMode && 
                        !string.IsNullOrEmpty(apSettings.LogFolder) && Directory.Exists(apSettings.LogFolder))
                    {
                        string binaryLogFile = isValid ? Path.Combine(apSettings.TargetFolder, newGuid.ToString() + ".dvlogdata") : null;

                        logHelper = new LogHelper(binaryLogFile);
                        logHelper.StartLogging(apSettings.LogFolder);
                    }


                    // Failing validation goes to the configuration catch below, which logs only on
                    // the first failing cycle after a success, to avoid repeating the same error.
                    if (isValid)
                    {

                        apSettings.Runtime_IterationWithLastSuccessfulValidation = _cfg.Runtime_CycleCount;
                    }
                    else
                        throw new AutoProfilerConfigurationException(configExceptionMessage);
                    #endregion

                    //---------------------------------------------------------------
                    //CHOOSE DOC CONTENT PARSER
                    //---------------------------------------------------------------
                    #region choose DOC CONTENT PARSER

                    switch (apSettings.DocContentParser)
                    {
#if MIVOZA_PARSERS // set when the project builds with WithPdfParts (Mivoza.Pdf whole and Mivoza.Pdf.Render), which the barcode and PDF parsers need
                        case AutoProfilerSettings.DocContentParsers.BarcodeContentParser:
                            BarcodeParserSettings barcodeParserSettings = apSettings.DocContentParserSettings as BarcodeParserSettings;
                            docContentParser = new DocContent.Barcode.BarcodeContentParser();
                            break;
#endif
                        case AutoProfilerSettings.DocContentParsers.MailContentParser:
                            MailParserSettings mailParserSettings = apSettings.DocContentParserSettings as MailParserSettings;
                            docContentParser = new DocContent.Mail.MailContentParser();
                            break;
#if MIVOZA_PARSERS // set when the project builds with WithPdfParts (Mivoza.Pdf whole and Mivoza.Pdf.Render), which the barcode and PDF parsers need
                        case AutoProfilerSettings.DocContentParsers.PdfContentParser:
                            PdfParserSettings pdfParserSettins = apSettings.DocContentParserSettings as PdfParserSettings;
                            docContentParser = new DocContent.Pdf.PdfContentParser();
                            break;

                        case AutoProfilerSettings.DocContentParsers.ZUGFeRDContentParser:
                            PdfParserSettings zugferdParserSettings = apSettings.DocContentParserSettings as PdfParserSettings;
                            docContentParser = new DocContent.Pdf.PdfContentParser();
                            break;

#endif
                        case AutoProfilerSettings.DocContentParsers.WordContentParser:
                            docContentParser = new DocContent.Word.WordContentParser();
                            break;
                        case AutoProfilerSettings.DocContentParsers.XmlContentParser:
                            docContentParser = new DocContent.Xml.XmlContentParser();
                            break;
                        case AutoProfilerSettings.DocContentParsers.DvImportContentParser:
                            docContentParser = new DocContent.DvImport.DvImportContentParser();
                            break;

                        case AutoProfilerSettings.DocContentParsers.CsvContentParser:
                            CsvParserSettings parserSettings = apSettings.DocContentParserSettings as CsvParserSettings;
                            docContentParser = new DocContent.Csv.CsvContentParser();
                            // Forced to true for every CSV profile, and this changes the settings
                            // object that is shared across cycles.
                            apSettings.SplitAllPages = true; // no documents allowed for csv parser
                            break;

                        case AutoProfilerSettings.DocContentParsers.XRechnungContentParser:
                            XRechnungParserSettings xrechnungParserSettings = apSettings.DocContentParserSettings as XRechnungParserSettings;
                            docContentParser = new DocContent.XRechnung.XRechnungContentParser();
                            break;


                    }
                    // Any parser value not handled above leaves the parser null, so
                    // AutoProfilerWorker gets no parser.
                    if (docContentParser != null)
                    {
                        docContentParser.Init(apSettings);
                    }
                    #endregion

                    // DvImport content is already a full document. Other parsers return fragments,
                    // which are wrapped in <import><data> with an XML declaration.
                    bool appendRegexExtractContent = apSettings.DocContentParser != AutoProfilerSettings.DocContentParsers.DvImportContentParser;

                    AutoProfilerWorker apWorker = new AutoProfilerWorker(_cfg, apSettings, docContentParser);


                    //Get number of documents to parse
                    int cntDocResults = apWorker.PrepareDocParsing();

                    //First, retry uploading failed/incomplete uploads from the upload directory.
                    if (apSettings.RetryFailedUploads && Directory.Exists(apSettings.TargetFolder))
                    {
                        string[] uploadFiles = Directory.GetFiles(apSettings.TargetFolder, "*.zip");
                        foreach (var file in uploadFiles)
                        {
                            Guid fileGuid = Guid.Empty;
                            string guidNameWithoutExt = Path.GetFileNameWithoutExtension(file);

                            // Only zips named with a GUID are retried, because the file name is
                            // passed to the server as the batch id.
                            if (Guid.TryParse(guidNameWithoutExt, out fileGuid))
                            {
                                try
                                {
                                    apWorker.UploadZipToServer(file, fileGuid);
                                }
                                catch (Exception ex3)
                                {
                                    string msgToLog = ex3.Message;
                                    ResponseStatus status = ex3.GetResponseStatus();

                                    if (status != null && !string.IsNullOrEmpty(status.Message))
                                    {
                                        msgToLog = msgToLog + " " + status.Message;

                                        // When the server rejects the batch id, the zip is moved
                                        // to the error backup folder so it is not retried in every
                                        // cycle.
                                        if (status.Message.StartsWith("Cannot update batch import ID", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            FileInfo targetfi = new FileInfo(file);
                                            apWorker.SaveErrorFileToBackup(targetfi, targetfi);
                                        }
                                    }

                                    _log.ErrorFormat("Uploading old / existing ZIP file to server failed. Details: {0}", msgToLog);
                                }
                            }
                        }
                    }

                    if (cntDocResults == 0)
                    {
                        // Moves on to the next profile. The finally block still releases the
                        // parser and the logging.
                        continue;
                    }

                    _log.Info("******************** Start ********************");
                    _log.Info(string.Format("AutoProfiler found {0} documents in folder {1}", cntDocResults, apSettings.SourceFolder));


                    // For PDF with SplitAllPages, only one document is done per cycle, and the
                    // rest wait for later cycles.
                    if (cntDocResults > 1 && apSettings.SplitAllPages && apSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.PdfContentParser)
                    {
                        cntDocResults = 1;
                        _log.Info(string.Format("SplitAllPages: Processing only one document per batch."));
                    }

                    for (int i = 0; i < cntDocResults; i++)
                    {
                        FileInfo fi = apWorker.GetNextDocFileInfo();

                        if (!fi.Exists)
                        {
                            _log.ErrorFormat("Source file {0} not found!", fi.Name);
                            continue;
                        }

                        //important: new file must be written to target folder

                        string docBaseName = Path.GetFileNameWithoutExtension(fi.Name);
                        string targetDir = fi.DirectoryName;

                        if (!string.IsNullOrEmpty(apSettings.TargetFolder))
                            targetDir = apSettings.TargetFolder;

                        // The name is made unique so an existing .dvImport with the same name in
                        // the target folder is not overwritten.
                        string uniqueFileName = clsHelper.GetUniqueFileName(targetDir, docBaseName, ".dvImport");

                        FileInfo targetDvImportFile = new FileInfo(uniqueFileName);
                       

                        bool targetFileCreated = false;
                        bool contentCopyFailed = false;
                        //Apply matching content parsers

                        //NEW with dvImport support
                        //------------------------------------------
                        XmlWriterSettings encodingSettings = new XmlWriterSettings
                        {
                            Encoding = Encoding.UTF8,
                            NewLineHandling = NewLineHandling.None,
                            Indent = true
                        };
                       
                        using (FileStream ohFS = new FileStream(uniqueFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            using (XmlWriter ohXW = XmlWriter.Create(ohFS, encodingSettings))
                            {
                                try
                                {
                                    if (appendRegexExtractContent)
                                    {
                                        ohXW.WriteStartDocument();
                                    }
                                    try
                                    {
                                        string dummyContent = apWorker.GetNextDocXml();

                                        targetFileCreated = !string.IsNullOrWhiteSpace(dummyContent);

                                        if (targetFileCreated)
                                        {
                                            string startNode = appendRegexExtractContent ? "<import><data>" : "";
                                            string endNode = appendRegexExtractContent ? "</data></import>" : "";

                                            dummyContent = string.Format("{0}{1}{2}", startNode, dummyContent, endNode);

                                            using (StringReader sreader = new StringReader(dummyContent))
                                            {
                                                using (XmlTextReader reader = new XmlTextReader(sreader))
                                                {
                                                    // A null resolver means no external entities or DTDs
                                                    // are loaded while the extracted content is read.
                                                    reader.XmlResolver = null;

                                                    while (reader.Read())
                                                    {
                                                        WriteShallowNode(apWorker, reader, ohXW);
                                                    }
                                                }
                                            }
                                        }

                                        if (targetFileCreated & appendRegexExtractContent)
                                        {
                                            ohXW.WriteEndDocument();
                                        }

                                    }
                                    catch (Exception ex1)
                                    {
                                        contentCopyFailed = true;
                                        _log.Error(ex1.Message);
                                    }        
                                }
                                finally
                                {
                                    // The write state must be read before Close. Closing the
                                    // writer flushes it before the stream itself is closed.
                                    bool dvImportWritingFailed = contentCopyFailed || ohXW.WriteState == WriteState.Error;
                                    //Important to close this frist!
                                    ohXW.Close();
                                    ohFS.Close();

                                    if (dvImportWritingFailed)
                                    {
                                        apWorker.SaveErrorFileToBackup(targetDvImportFile, targetDvImportFile);
                                    }
                                    else
                                    {
                                        if (targetFileCreated)
                                        {
                                            apWorker.TargetFileList.Add(targetDvImportFile); // this is a .dvImport file
                                        }
                                        else
                                        {
                                            //Delete empty dvImport of barcode not found
                                            targetDvImportFile.Delete();
                                        }
                                    }
                                }
                            }
                        }
                        //------------------------------------------
                        //End of dvImport

                        //now append to dvImport if 1000 or if last file
                        bool lastDocResult = (i + 1) == cntDocResults;
                        if (((i > 0 && i % 1000 == 0)) | lastDocResult)
                        {

                            if (apSettings.Simulation)
                            {
                                string batchMsg = lastDocResult ? "" : " batch of 1000 documents ";
                                _log.InfoFormat("Autoprofiler finished {0}in simulation mode. Documents moved to target folder {1}, skipping import", batchMsg, apSettings.TargetFolder);
                            }
                            else
                            {

                                FileInfo binaryLogZipFile = logHelper != null ? logHelper.StopBinaryLogging() : null;

                                if (logHelper != null && logHelper.BinaryLogWasUsed)
                                {
                                    apWorker.LogFileList.Add(binaryLogZipFile);
                                }


                                //Zip everything up and move to AS server
                                string uploadDir = Path.Combine(apSettings.TargetFolder, newGuid.ToString() + ".zip");

                                apWorker.CreateZipFile(uploadDir);

                                // Upload failures are logged only. The zip stays in the target
                                // folder so the retry step can send it again later.
                                try
                                {
                                    apWorker.UploadZipToServer(uploadDir, newGuid);
                                }
                                catch (System.Net.WebException ex2)
                                {
                                    _log.ErrorFormat("Uploading ZIP file to server failed. Server not found, check URL and server status. Details: {0}", ex2.Message);
                                }
                                catch (Exception ex3)
                                {
                                    _log.ErrorFormat("Uploading ZIP file to server failed. Details: {0}", ex3.Message);
                                }


                                // Once a batch is uploaded, the lists are cleared and a new GUID
                                // and binary log are started so the next batch starts empty.
                                if (!lastDocResult)
                                {
                                    apWorker.BackupFileList.Clear();
                                    apWorker.TargetFileList.Clear();
                                    apWorker.LogFileList.Clear();

                                    newGuid = Guid.NewGuid();
                                    if (!_cfg.Runtime_IsInConfiguratorTestMode && !string.IsNullOrEmpty(apSettings.LogFolder) && Directory.Exists(apSettings.LogFolder))
                                    {
                                        string binaryLogFile = isValid ? Path.Combine(apSettings.TargetFolder, newGuid.ToString() + ".dvlogdata") : null;

                                        logHelper = new LogHelper(binaryLogFile);
                                        logHelper.StartLogging(apSettings.LogFolder);
                                    }
                                }
                            }
                            
                        }
                    }
                }
                catch (AutoProfilerConfigurationException confEx)
                {
                    // This is true only when the previous cycle passed validation, so a lasting
                    // error is logged once and not in every cycle.
                    bool consoleErrorIndicated = apSettings.Runtime_IterationWithLastSuccessfulValidation == _cfg.Runtime_CycleCount -1;

                    if (consoleErrorIndicated)
                    {
                        _log.Error(confEx);
                    }
                }
                catch (AutoProfilerRuntimeException)
                {
                }
                catch (Exception otherEx)
                {
                    _log.Error("Error in auto profiler", otherEx);
                }
                finally
                {
                    if (docContentParser != null)
                    {
                        docContentParser.UnInit();
                    }

                        
                    if(logHelper != null)
                        logHelper.StopLogging();
                }
            }
        }


        AutoProfilerConfiguration _cfg;
        
        
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="cfg"></param>
        public AutoProfilerConfigFileWorker(AutoProfilerConfiguration cfg)
        {
            _cfg = cfg;
        }


        /// <summary>
        /// Copies one reader node to the writer. DOC.FILENAME and DOC.FILEBACKUP attributes move
        /// the files they name as a side effect, and DOC.FILEDELETE attributes are dropped.
        /// </summary>
        internal void WriteShallowNode(AutoProfilerWorker apWorker, XmlReader reader, XmlWriter writer)
        {


            bool isEmptyElement;
            string x;

            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    writer.WriteStartElement(
                        reader.Prefix, reader.LocalName, reader.NamespaceURI);
                    isEmptyElement = reader.IsEmptyElement;

                    // Attributes.
                    if (reader.HasAttributes)
                    {
                        for (int i = 0; i < reader.AttributeCount; i++)
                        {
                            reader.MoveToAttribute(i);

                            string attrName = reader.Name;
                            string attrValue = reader.Value;


                            //------------------------------
                            //Hard filter to avoid unexpected content
                            if (attrName.ToUpper() == "DOC.FILENAME" && ! apWorker.ProfilerSettings.IgnoreDocReferences)
                            {
                                if (!string.IsNullOrEmpty(attrValue))
                                {

                                    //File must be moved to target file here, since no .dvImport is created anymore.
                                    FileInfo relFi = new FileInfo(attrValue);

                                    //if content provider returned a relative file path
                                    if (!relFi.Exists)
                                    {
                                        relFi = new FileInfo(Path.Combine(apWorker.ProfilerSettings.SourceFolder, attrValue));
                                    }

                                    // Only files inside the source, target or error backup folder
                                    // are moved, so a path given by the content cannot move files
                                    // from anywhere else.
                                    if (relFi != null && relFi.Exists && IsInProfilerFolder(apWorker, relFi))
                                    {

                                        // Folders are compared without case, and a file that is
                                        // already in the target folder is not moved.
                                        if (relFi.DirectoryName.ToLower() != apWorker.ProfilerSettings.TargetFolder.ToLower())
                                        {
                                            //Target folder must be set
                                            string uniqueFileName = clsHelper.GetUniqueFileName(apWorker.ProfilerSettings.TargetFolder, Path.GetFileNameWithoutExtension(relFi.Name), relFi.Extension);

                                            relFi.MoveTo(uniqueFileName);
                                            relFi.Refresh();

                                        }
                                        apWorker.TargetFileList.Add(relFi);
                                    }
                                    else
                                    {
                                        _log.ErrorFormat("Error moving file {0} to target folder: File not found", attrValue);
                                    }

                                    writer.WriteAttributeString(attrName, relFi.Name);
                                }
                            }
                            else if (attrName.ToUpper() == "DOC.FILEDELETE")
                            {
                                continue;
                            }
                            else if (attrName.ToUpper() == "DOC.FILEBACKUP")
                            {
                                if (!string.IsNullOrEmpty(attrValue))
                                {
                                    //File must be moved to the error backup folder here.
                                    FileInfo relFi = new FileInfo(attrValue);

                                    //if content provider returned a relative file path
                                    if (!relFi.Exists)
                                    {
                                        relFi = new FileInfo(Path.Combine(apWorker.ProfilerSettings.SourceFolder, attrValue));
                                    }

                                    if (relFi != null && relFi.Exists && IsInProfilerFolder(apWorker, relFi))
                                    {

                                        if (relFi.DirectoryName.ToLower() != apWorker.ProfilerSettings.ErrorBackupFolder.ToLower())
                                        {
                                            //Backup folder must be set
                                            string uniqueFileName = clsHelper.GetUniqueFileName(apWorker.ProfilerSettings.ErrorBackupFolder, Path.GetFileNameWithoutExtension(relFi.Name), relFi.Extension);

                                            relFi.MoveTo(uniqueFileName);
                                            relFi.Refresh();

                                            _log.InfoFormat("Moved file to backup file {0}", uniqueFileName);
                                        }

                                        // With KeepErrorBackupLocal, the backup copy stays in the
                                        // folder and is not added to the upload.
                                        if (!apWorker.ProfilerSettings.KeepErrorBackupLocal)
                                        {
                                            apWorker.BackupFileList.Add(relFi);
                                        }
                                    }



                                }
                            }
                            //---------------
                            else
                            {

                                // Other attribute values have invalid XML characters removed
                                // before they are written. DOC.FILEBACKUP attributes are not
                                // written at all.
                                attrValue = CleanXmlString(attrValue);
                                writer.WriteAttributeString(attrName, attrValue);
                            }


                        }
                    }
                    if (isEmptyElement)
                    {
                        writer.WriteEndElement();

                    }
                    break;
                case XmlNodeType.Text:
                    writer.WriteString(reader.Value);

                    break;
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    writer.WriteWhitespace(reader.Value);
                    break;
                case XmlNodeType.CDATA:
                    writer.WriteCData(reader.Value);
                    break;
                case XmlNodeType.EntityReference:
                    writer.WriteEntityRef(reader.Name);
                    break;
                case XmlNodeType.ProcessingInstruction:
                case XmlNodeType.XmlDeclaration:
                    writer.WriteProcessingInstruction(reader.Name, reader.Value);
                    break;
                case XmlNodeType.DocumentType:
                    writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
                    break;
                case XmlNodeType.Comment:
                    writer.WriteComment(reader.Value);
                    break;
                case XmlNodeType.EndElement:
                    writer.WriteFullEndElement();
                    break;
                default:
                    x = reader.NodeType.ToString();
                    break;
            }
        }


        private string CleanXmlString(string attrValue)
        {
            string checkString = attrValue;

            bool stringIsValid = false;

            int removedCount = 0;
            do
            {
                try
                {
                    //XmlTextWriter automatically does this...
                    checkString = XmlConvert.VerifyXmlChars(checkString);

                    stringIsValid = true;
                }
                catch (XmlException xmlEx)
                {
                    //Delete wrong character
                    checkString = checkString.Remove(xmlEx.LinePosition - 1, 1);

                    removedCount++;
                    
                    _log.WarnFormat("Removed illegal characters at position {0} of value \"{1}\": {2}",
                        xmlEx.LinePosition - 1 + removedCount, attrValue, xmlEx.Message);
                }
            }
            while (!stringIsValid);

            return checkString;
        }

        private static bool IsInProfilerFolder(AutoProfilerWorker apWorker, FileInfo fi)
        {
            return IsInsideFolder(fi, apWorker.ProfilerSettings.SourceFolder)
                || IsInsideFolder(fi, apWorker.ProfilerSettings.TargetFolder)
                || IsInsideFolder(fi, apWorker.ProfilerSettings.ErrorBackupFolder);
        }

        private static bool IsInsideFolder(FileInfo fi, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return false;

            // The trailing separator stops the prefix match on sibling folders: C:\in\ matches
            // C:\in\a.pdf but does not match C:\inbox\a.pdf.
            string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fi.FullName.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        


    }



}
