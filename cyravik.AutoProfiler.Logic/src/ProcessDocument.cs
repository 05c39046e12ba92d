/*
 * Turns one source file into one or more target documents and returns the XML snippet produced for
 * each, concatenated. ParseDoc picks a path from the profiler mode: use the source file itself as
 * the target, read fields from its filename only, or read it page by page through the
 * IDocContentParser and start a new target whenever the NewDocIndicator fires or SplitAllPages is
 * set. Each target ends in FinishDocument, which takes the dispatcher's template or its delete or
 * backup decision from ReplaceInXmlString. Instance fields hold the document in progress, and
 * _lastDocFields hands the finished fields on to the next document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using ICSharpCode.SharpZipLib.Zip;

using cyravik.AutoProfiler.Logic.Scripting;
using cyravik.AutoProfiler.Logic.Settings;
using cyravik.AutoProfiler.Logic.Helper;
using cyravik.AutoProfiler.Logic.DataLookup;
using cyravik.AutoProfiler.Logic.Dispatcher;

using cyravik.Contract;
using cyravik.Contract.Configuration.AutoProfiler;
using static cyravik.Contract.Configuration.AutoProfiler.ScriptSettings;

namespace cyravik.AutoProfiler.Logic
{
    /// <summary>
    /// Each instance is built for a single source file, and its fields carry state across the pages
    /// and the target documents of one ParseDoc run.
    /// </summary>
    public class ProcessDocument
    {
        internal const string _NOFIELDSONFIRSTPAGE_ERROR = "NOFIELDSONFIRSTPAGE_ERROR";
        /// <summary>
        /// _BACKUP and _DELETE are sentinel strings that ReplaceInXmlString returns in place of
        /// XML, and FinishDocument compares against them to back up or delete instead of emitting a
        /// snippet.
        /// </summary>
        internal const string _BACKUP = "BACKUP";
        internal const string _DELETE = "DELETE";
        internal const string _APPEND = "APPEND";

        private int _fieldReplacementCounter = 0;
        /// <summary>
        /// Receives every page field through SetValue and is reset per page by StartNewPage inside
        /// ParsePageContents; its IsNewDoc decides where a multi-page source is split.
        /// </summary>
        private NewDocIndicator _newDocIndicator = null;
        private AutoProfilerWorker _apWorker;
        private FileInfo _nSourceFile;
        private Dictionary<string, string> _currentPageFields;
        private Dictionary<string, string> _currentFilenameFields;
        private Dictionary<string, string> _currentDocFields;
        /// <summary>
        /// Copy of the previous target document's fields, null until the first FinishDocument; it
        /// feeds data lookups and becomes the PREVIOUS.-prefixed entries of the next document.
        /// </summary>
        private Dictionary<string, string> _lastDocFields;
        /// <summary>
        /// Stays null unless FilePattern is anchored, in which case ParseDocFilename adds only
        /// FOLDERNAME and FOLDERPATH.
        /// </summary>
        private Regex _rexFilename;
        private string _currentPageText;
        private string _currentDocText;
        /// <summary>
        /// Accumulates the text of the non-skipped pages of the current target document;
        /// ReplaceInXmlString passes it to the placeholder replacement.
        /// </summary>
        private StringBuilder _sbCurrentDocText;
        /// <summary>
        /// Path of the current target document, passed by ref to the parser, the scripts and the
        /// dispatcher, any of which may change it before FinishDocument uses it.
        /// </summary>
        private string _currentDocFilename;
        private clsHelper _myHelper = new clsHelper();
        private IDocContentParser _parser;
        private DataLookupCaller _dataLookupCaller;

        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER");

        public ProcessDocument(AutoProfilerWorker parent, IDocContentParser parser, FileInfo sourceFile)
        {
            _apWorker = parent;
            _nSourceFile = sourceFile;
            _newDocIndicator = new NewDocIndicator(_apWorker.ProfilerSettings);

            // Only a pattern that starts with ^ or ends with $ is compiled for filename parsing;
            // for example "^(?<ID>\d+)_" is used, while "(?<ID>\d+)" leaves _rexFilename null.
            // Matching ignores case.
            if (_apWorker.ProfilerSettings.FilePattern != null && (_apWorker.ProfilerSettings.FilePattern.StartsWith("^") || _apWorker.ProfilerSettings.FilePattern.EndsWith("$")))
            {
                _rexFilename = new Regex(_apWorker.ProfilerSettings.FilePattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }

            _parser = parser;
            _dataLookupCaller = new DataLookupCaller(parent.ProfilerSettings);
        }

        public string ParseDoc()
        {
            log.InfoFormat("Start processing source document file {0}", _nSourceFile.FullName);

            // Without a content parser the content modes are downgraded: ParseContent becomes
            // ParseNothing and ParseAll becomes ParseFilename, so the later branches never call
            // the parser.
            if (_apWorker.ProfilerSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.None)
            {
                if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseContent) _apWorker.ProfilerSettings.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseNothing;
            }

            if (_apWorker.ProfilerSettings.DocContentParser == AutoProfilerSettings.DocContentParsers.None)
            {
                if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseAll) _apWorker.ProfilerSettings.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
            }

            // Pass-through path, also taken when neither a field pattern nor a file pattern is
            // set: the source file itself is the target, and its fields come only from
            // per-document data lookups.
            if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseNothing ||
                (string.IsNullOrEmpty(_apWorker.ProfilerSettings.FieldPattern) && string.IsNullOrEmpty(_apWorker.ProfilerSettings.FilePattern)))
            {
                //no profiling, just complete quickly
                _currentDocFilename = _nSourceFile.FullName;
                _currentDocFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                Dictionary<string, string> dictRslt = _dataLookupCaller.RunDataLookups(_nSourceFile.FullName, _currentDocFilename, _currentDocFields, _lastDocFields, DataLookupSettings.AutoProfilerDataLookupType.PerDocument, false);
                if (dictRslt != null && dictRslt.Count > 0)
                {
                    // Lookup results overwrite fields with the same name, compared
                    // case-insensitively.
                    foreach (KeyValuePair<string, string> pair in dictRslt)
                    {
                        _currentDocFields[pair.Key] = pair.Value;
                    }
                }
                
                return this.FinishDocument();
            }

            // Collects one snippet per finished target document, each followed by a newline;
            // deleted or backed-up documents add an empty string.
            StringBuilder sbCombinedMapXml = new StringBuilder();

            if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseFilename || _apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseAll)
            {
                ParseDocFilename();
            }

            if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseFilename)
            {
                // The document fields are the filename dictionary itself, not a copy, so lookup
                // results written below also land in _currentFilenameFields.
                _currentDocFields = _currentFilenameFields;
                _currentDocFilename = _nSourceFile.FullName;
                
                Dictionary<string, string> dictRslt = _dataLookupCaller.RunDataLookups(_nSourceFile.FullName, _currentDocFilename, _currentDocFields, _lastDocFields, DataLookupSettings.AutoProfilerDataLookupType.PerDocument, false);
                if (dictRslt != null && dictRslt.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in dictRslt)
                    {
                        _currentDocFields[pair.Key] = pair.Value;
                    }
                }

                return this.FinishDocument();
            }
            else
            {
                if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseContent || _apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseAll)
                {
                    try
                    {
                        _parser.LoadSourceFile(_nSourceFile.FullName);
                        int iPageCount = _parser.GetNumberOfPages();
                        // Runs before _currentDocFields is created on the next lines, so a
                        // TargetFilename template is resolved against whatever that field holds at
                        // this point.
                        _currentDocFilename = clsHelper.GetUniqueFileName(_apWorker.ProfilerSettings.TargetFolder, GetBaseFileName(_nSourceFile), _nSourceFile.Extension);
                        _parser.StartNewTargetDocument(ref _currentDocFilename);

                        _currentDocFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                        _currentDocFields.Add("PAGECOUNT", iPageCount.ToString());
                        // Page numbers are zero-padded to the digit count of the page total; for
                        // example, with 120 pages the pad width is 3 and page 7 becomes "007".
                        int padCurrentPage = _currentDocFields["PAGECOUNT"].Length;

                        _sbCurrentDocText = new StringBuilder();

                        // Copies filename fields into the document fields only in ParseAll mode.
                        AddFilenameFieldsToDocFields();

                        for (int i = 0; i < iPageCount; i++)
                        {
                            _currentPageText = _parser.GetPageText(i);
                            // ParsePageContents also resets the NewDocIndicator for this page
                            // before any field is fed to it below.
                            _currentPageFields = ParsePageContents(_currentPageText);
                            _currentPageFields["CURRENTPAGE"] = (i + 1).ToString();
                            _currentPageFields["PADDEDCURRENTPAGE"] = (i + 1).ToString().PadLeft(padCurrentPage, '0');

                            var fFields = new Dictionary<string, object>();
                            var fixedFields = _parser.GetFieldsWithoutPattern(i, out fFields);
                            // Fixed fields from the parser only fill names that the page regexes
                            // did not already produce.
                            AddFixedFieldsToPageFields(fixedFields, _currentPageFields);

                            Dictionary<string, string> allFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                            // Builds the input for the per-page data lookups: filename fields go
                            // in first, then page fields overwrite any with the same name. The
                            // lookup results are written into _currentPageFields, not into
                            // allFields.
                            if ((_currentFilenameFields != null) && (_currentFilenameFields.Count > 0) &&
                                (i == 0 || (_currentPageFields != null && _currentPageFields.Count > 0)))
                            {
                                foreach (KeyValuePair<string, string> pair in _currentFilenameFields)
                                {
                                    allFields[pair.Key] = pair.Value;
                                }
                            }
                            if ((_currentPageFields != null) && (_currentPageFields.Count > 0))
                            {
                                foreach (KeyValuePair<string, string> pair in _currentPageFields)
                                {
                                    allFields[pair.Key] = pair.Value;
                                }
                            }
                            if (allFields.Count > 0)
                            {
                                Dictionary<string, string> dictRslt = _dataLookupCaller.RunDataLookups(_nSourceFile.FullName, _currentDocFilename, allFields, _lastDocFields, DataLookupSettings.AutoProfilerDataLookupType.PerPage, true);
                                if (dictRslt != null && dictRslt.Count > 0)
                                {
                                    foreach (KeyValuePair<string, string> pair in dictRslt)
                                    {
                                        _currentPageFields[pair.Key] = pair.Value;
                                    }
                                }
                            }

                            //Script CALLs for content parsing
                            ScriptCaller.CallScriptsForAutoProfiler(_apWorker.ProfilerSettings, _nSourceFile.FullName, ref _currentDocFilename, _currentPageFields, _currentPageText, AutoProfilerScriptType.PerPage);

                            if (_currentPageFields != null && _currentPageFields.Count > 0)
                            {
                                foreach (KeyValuePair<string, string> field in _currentPageFields)
                                {
                                    string key = field.Key;
                                    string value = field.Value;

                                    // Every page field is offered to the indicator, but only when
                                    // it has indicators configured.
                                    if (_newDocIndicator.IndicatorCount > 0)
                                    {
                                        _newDocIndicator.SetValue(key, value);                                        
                                    }
                                }
                            }

                            // The first page always opens the first target document, so splitting
                            // is only checked from the second page on. The parser finishes its
                            // target file before FinishDocument inspects, deletes or backs it up.
                            if (i > 0)
                            {
                                if (_newDocIndicator.IsNewDoc)
                                {
                                    _parser.FinishDocument();
                                    sbCombinedMapXml.Append(FinishDocument());
                                    sbCombinedMapXml.AppendLine();

                                    // A split on a new-document indicator starts with fresh fields
                                    // and text, keeping only the filename fields, so the
                                    // TargetFilename on the next steps sees no page values.
                                    _currentDocFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                                    _sbCurrentDocText = new StringBuilder();

                                    AddFilenameFieldsToDocFields();

                                    _currentDocFilename = clsHelper.GetUniqueFileName(_apWorker.ProfilerSettings.TargetFolder, GetBaseFileName(_nSourceFile), _nSourceFile.Extension);
                                    _parser.StartNewTargetDocument(ref _currentDocFilename);
                                }
                                else if (_apWorker.ProfilerSettings.SplitAllPages)
                                {
                                    _parser.FinishDocument();
                                    sbCombinedMapXml.Append(FinishDocument());
                                    sbCombinedMapXml.AppendLine();

                                    _currentDocFilename = clsHelper.GetUniqueFileName(_apWorker.ProfilerSettings.TargetFolder, GetBaseFileName(_nSourceFile), _nSourceFile.Extension);
                                    _parser.StartNewTargetDocument(ref _currentDocFilename);
                                    _sbCurrentDocText = new StringBuilder();
                                }
                            }

                            // A skipped page is still parsed and can trigger a split, but it is
                            // not appended, and its fields and text are not added to the document.
                            SkipPageCheckResult skipPageCheckResult = _parser.CheckForSkipPage(i);
                            if (skipPageCheckResult.SkipThisPage)
                            {                            
                            }
                            else
                            {
                                _parser.AppendPage(i);

                                AddPageFieldsToDocFields();

                                if (!string.IsNullOrEmpty(_currentPageText)) _sbCurrentDocText.Append(_currentPageText);
                            }
                            
                        }

                        // Closes the last open target document after the loop.
                        _parser.FinishDocument();
                        sbCombinedMapXml.Append(FinishDocument());
                        sbCombinedMapXml.Append(Environment.NewLine);
                    }
                    finally
                    {
                        // Unloads the source even when parsing throws; the exception then
                        // propagates and the source file is not deleted.
                        _parser.UnloadSourceFile();
                    }
                    
                    // Reached only after every page was processed without an exception.
                    TryOriginalFileDelete(_nSourceFile);
                }

                return sbCombinedMapXml.ToString();
            }
        }

        /// <summary>
        /// Try an orginal file del - in case it is to be deleted after process
        /// some seconds may be needed to have pending windows functions really release 
        /// fileloack
        /// </summary>
        /// <param name="sourceFile"></param>
        private void TryOriginalFileDelete(FileInfo sourceFile)
        {
            // Makes up to ten attempts, 500 ms apart, each retry only on an IOException; the tenth
            // failure rethrows, and any other exception type propagates at once. The longest total
            // wait is 9 × 500 ms = 4.5 s.
            int iLoopCounter = 0;
            while (iLoopCounter < 10)
            {
                try
                {
                    sourceFile.Delete();                    
                }
                catch(IOException)
                {
                    if (iLoopCounter == 9) throw;
                    log.WarnFormat("Trying to delete original file {0} failed. Further attempt follows.", sourceFile.FullName);
                    Thread.Sleep(500);
                    iLoopCounter++;
                    continue;
                }

                break;
            }
        }
        

        private string GetBaseFileName(FileInfo fiOriginalFile)
        {
            // A configured TargetFilename has its placeholders replaced from the current document
            // fields; otherwise the source name without its extension is used, such as "invoice"
            // for "invoice.pdf". GetUniqueFileName then builds the target path from it.
            if (!string.IsNullOrEmpty(_apWorker.ProfilerSettings.TargetFilename))
            {
                return TextReplacementHelper.GetStringReplacementResult(_apWorker.ProfilerSettings.TargetFilename, clsHelper.InternalAnalyzerRegexString, _currentDocFields, null, false);
            }
            else
            {
                return Path.GetFileNameWithoutExtension(fiOriginalFile.Name);
            }
        }

        private void AddFilenameFieldsToDocFields()
        {
            // Filename fields join the document fields only in ParseAll mode, and they overwrite
            // any document field with the same name.
            if (_apWorker.ProfilerSettings.ProfilerMode !=  AutoProfilerSettings.ProfilerOperationMode.ParseAll) return;

            if (_currentFilenameFields != null && _currentFilenameFields.Count > 0 && _currentDocFields != null)
            {
                foreach (KeyValuePair<string, string> pair in _currentFilenameFields)
                {
                    _currentDocFields[pair.Key] = pair.Value;
                }
            }
        }

        private void AddPageFieldsToDocFields()
        {
            // Later pages overwrite earlier ones, so for each name the document keeps the value
            // from the last non-skipped page that set it; for example, INVNO "1" on page 1 and "2"
            // on page 3 leave "2".
            if (_currentPageFields != null && _currentPageFields.Count > 0 && _currentDocFields != null)
            {
                foreach (KeyValuePair<string, string> pair in _currentPageFields)
                {
                    _currentDocFields[pair.Key] = pair.Value;
                }
            }
        }

        private void AddFixedFieldsToPageFields(Dictionary<string, string> htFixedFields, Dictionary<string, string> htPageFields)
        {
            if (htFixedFields != null && htFixedFields.Keys.Count > 0)
            {
                if (htPageFields == null) htPageFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (KeyValuePair<string, string> pair in htFixedFields)
                {
                    // Regex results take priority, so a fixed field never replaces a page field
                    // with the same name.
                    if (htPageFields.ContainsKey(pair.Key))
                    {
                        //Field already exists in page fields - ignore the fixed value
                        continue;
                    }

                    if (string.IsNullOrEmpty(pair.Key) || pair.Value == null)
                    {
                        continue;
                    }

                    string key = pair.Key;
                    string value = pair.Value;

                    // MAILBODY is cut to 800 characters before it is stored, so the longest stored
                    // value is 800 characters.
                    if (key == "MAILBODY" && !string.IsNullOrEmpty(value) && value.Length > 800) value = value.Substring(0, 800);

                    htPageFields[key] = value;

                    string valueToLog = value;
                    if (!string.IsNullOrEmpty(valueToLog))
                    {
                        // Only the log output is shortened: a 250-character value is logged as its
                        // first 100 characters followed by "... (150 chars stripped)".
                        if (valueToLog.Length > 100)
                        {
                            valueToLog = valueToLog.Substring(0, 100)
                                + string.Format("... ({0} chars stripped)", (value.Length - 100));
                        }
                    }

                    log.DebugFormat("Retrieving data field {0}: {1}", key, valueToLog);
                }
            }
        }

        private Dictionary<string, string> ParsePageContents(string pageText)
        {
            _newDocIndicator.StartNewPage();

            Dictionary<string, string> dictFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            if (!string.IsNullOrWhiteSpace(_apWorker.ProfilerSettings.FieldPattern))
            {
                //Read all possible regex for searching in fields
                List<Regex> lstRexesFields = new List<Regex>();
                try
                {
                    // FieldPattern holds several regexes separated by ';', and an escaped "\;"
                    // stays part of a pattern.
                    List<string> piecesIn = this.SplitEscape(_apWorker.ProfilerSettings.FieldPattern, ';');
                    if (piecesIn != null && piecesIn.Count > 0)
                    {
                        foreach (string strPatternSrc in piecesIn)
                        {
                            lstRexesFields.Add(new Regex(strPatternSrc, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
                        }
                    }
                }
                catch { }

                foreach (Regex rex in lstRexesFields)
                {
                    string[] arrFieldNames = rex.GetGroupNames();
                    List<string> lstNumberedGroupnames = new List<string>();
                    foreach (string groupName in arrFieldNames)
                    {
                        lstNumberedGroupnames.Add(groupName);
                    }

                    for (Match m = rex.Match(pageText); m.Success; m = m.NextMatch())
                    {
                        // A pattern with groups named "field" and "value" produces one field per
                        // match, named by the upper-cased "field" text. Otherwise every group name
                        // of the pattern, including numbered groups other than 0, becomes a field
                        // name.
                        if (lstNumberedGroupnames.Contains("field") && lstNumberedGroupnames.Contains("value"))
                        {
                            string fieldName = m.Groups["field"].Value.ToUpper().Trim();
                            string fieldValue = m.Groups["value"].Value.Trim();
                            if (!string.IsNullOrEmpty(fieldName))
                            {
                                // A name already found is overwritten only by a non-empty value;
                                // for example, INVNO "" followed by "123456" keeps "123456", and
                                // "123456" followed by "" also keeps "123456".
                                if (!dictFields.ContainsKey(fieldName) || !string.IsNullOrEmpty(fieldValue))
                                {
                                    dictFields[fieldName.ToUpper()] = fieldValue;
                                    log.DebugFormat("Retrieving data field {0}: {1}", fieldName, fieldValue);
                                }                                
                            }
                        }
                        else
                        {
                            foreach (string strFieldname in lstNumberedGroupnames)
                            {
                                string fieldName = strFieldname.ToUpper();
                                string fieldValue = m.Groups[strFieldname].Value.Trim();
                                if (!string.IsNullOrEmpty(fieldName) && fieldName != "0")
                                {
                                    if (!dictFields.ContainsKey(fieldName) || !string.IsNullOrEmpty(fieldValue))
                                    {
                                        dictFields[fieldName.ToUpper()] = fieldValue;
                                        log.DebugFormat("Retrieving data field {0}: {1}", fieldName, fieldValue);
                                    }
                                    
                                }
                            }
                        }
                    }
                }

                
            }

            return dictFields;
        }

        private void ParseDocFilename()
        {
            // FOLDERNAME and FOLDERPATH are always present, even when no filename regex is set or
            // it does not match.
            _currentFilenameFields = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            _currentFilenameFields.Add("FOLDERNAME", _nSourceFile.Directory.Name);
            _currentFilenameFields.Add("FOLDERPATH", _nSourceFile.Directory.FullName);

            if (_rexFilename != null)
            {
                string[] fieldNames = _rexFilename.GetGroupNames();
                // The regex is matched against the file name only, without its directory. On a
                // match every group, including group "0" holding the whole match, is stored under
                // its upper-cased name, and a group named FOLDERNAME or FOLDERPATH overwrites the
                // folder value.
                Match m = _rexFilename.Match(_nSourceFile.Name);
                if (m.Success)
                {
                    foreach (string strFieldname in fieldNames)
                    {
                        _currentFilenameFields[strFieldname.ToUpper().Trim()] = m.Groups[strFieldname].Value.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// In dieser Methode wird das XML-Snippet über den Dispatcher ermittelt.
        /// Dabei werden die darin enthaltenen Platzhalter durch die Feldwerte ersetzt.
        /// </summary>
        /// <returns></returns>
        private string ReplaceInXmlString()
        {
            Dictionary<string, string> _currentDocFieldsHelp = null;


            if (_currentDocFields != null)
            {
                _currentDocFieldsHelp = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (KeyValuePair<string, string> key in _currentDocFields)
                {
                    _currentDocFieldsHelp[key.Key] = key.Value;
                }

                _currentDocFields.Clear();

                foreach (KeyValuePair<string, string> key in _currentDocFieldsHelp)
                {
                    _currentDocFields[key.Key] = key.Value;
                }
            }


            // Each field of the previous document is added as PREVIOUS.<name>, but names that
            // already start with PREVIOUS. are not prefixed again; for example, INVNO=42 becomes
            // PREVIOUS.INVNO=42.
            if (_currentDocFields != null && _lastDocFields != null)
            {
                foreach (KeyValuePair<string, string> pair in _lastDocFields)
                {
                    if (!pair.Key.ToUpper().StartsWith("PREVIOUS."))
                    {
                        _currentDocFields["PREVIOUS." + pair.Key] = pair.Value;
                    }
                }
            }

            try
            {
                string xmlString = null;
                DispatcherCaller dipatcherCaller = new DispatcherCaller(_apWorker);
                // The dispatcher chooses the template from the fields and may change the target
                // filename; a Delete or Backup action returns the matching sentinel instead of
                // XML.
                DispatcherResult dsResult = dipatcherCaller.GetDispatcherResult(_nSourceFile.FullName, ref _currentDocFilename, _currentDocFields);
                if (dsResult.Action == DispatcherAction.Delete)
                {
                    return _DELETE;
                }

                if (dsResult.Action == DispatcherAction.Backup)
                {
                    return _BACKUP;
                }
                
                xmlString = dsResult.XmlSnippet;

                string currentDocText = _sbCurrentDocText != null ? _sbCurrentDocText.ToString() : null;

                // Placeholders in the XML snippet are filled from the document fields and the
                // accumulated page text.
                return TextReplacementHelper.GetStringReplacementResult(xmlString, clsHelper.InternalAnalyzerRegexString, _currentDocFields, currentDocText, true);
            }
            catch (cyravik.AutoProfiler.Logic.AutoProfilerRuntimeException ex)
            {
                // A missing template is turned into a backup when the source file still exists,
                // and it is logged as an error if templates are configured and as a warning if
                // none are. Every other runtime exception is rethrown.
                if (ex.Message == "MsgNoTemplateFound" && _nSourceFile.Exists)
                {                    
                    if (_apWorker.ProfilerSettings.Templates != null && _apWorker.ProfilerSettings.Templates.Count > 0)
                    {
                        log.Error("No template found.");
                    }
                    else
                    {
                        log.Warn("No templates defined.");
                    }

                    return _BACKUP;

                }
                throw;
            }
        }

        /// <summary>
        /// Finishes a document, moves it to the backup folder (if errors occurred), or returns the XML string for upload
        /// </summary>
        /// <returns></returns>
        private string FinishDocument()
        {
            string strMapXml = this.ReplaceInXmlString();

            // Taken after ReplaceInXmlString, so the copy also holds the PREVIOUS. entries and any
            // changes made while the fields were with the dispatcher.
            _lastDocFields = new Dictionary<string, string>(_currentDocFields);

            FileInfo fiResultDoc = new FileInfo(_currentDocFilename);

            if (strMapXml == _DELETE)
            {
                // In the content modes only the generated target is deleted. Otherwise the target
                // is the source file itself, so the source is deleted with retries, and the target
                // as well when the parser reports that it cannot handle multipage.
                if (_apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseContent || _apWorker.ProfilerSettings.ProfilerMode == AutoProfilerSettings.ProfilerOperationMode.ParseAll)
                {
                    if (fiResultDoc.Exists) fiResultDoc.Delete();
                }
                else
                {
                    string strOriginalFilenameFull = _nSourceFile.FullName;
                    TryOriginalFileDelete(_nSourceFile);

                    if (this._parser != null && !this._parser.CanHandleMultipage)
                    {
                        if (fiResultDoc.Exists) fiResultDoc.Delete();
                    }

                    log.Info(string.Format("Deleted document file {0}", strOriginalFilenameFull));
                }

                return string.Empty;
            }
            else if (strMapXml == _BACKUP)
            {
                // The backup is done only if the target file exists; in both cases an empty string
                // is returned, so no snippet is uploaded.
                if (fiResultDoc.Exists)
                {
                    FileInfo fiBackupFile = _apWorker.SaveErrorFileToBackup(_nSourceFile, fiResultDoc);
                    log.Info(string.Format("Moved document file {0} to backup", _nSourceFile.FullName));
                }

                return string.Empty;
            }

            RegexOptions rxpOptionsPlaceholder = RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
            string fieldPlaceHolderPattern = @"@@Filename@@";
            // The @@Filename@@ placeholder, matched case-insensitively, is replaced by the
            // XML-encoded target path, and the method returns at once, so @@FileDelete@@ in the
            // same snippet is not processed.
            if (Regex.IsMatch(strMapXml, fieldPlaceHolderPattern, rxpOptionsPlaceholder))
            {
                MatchEvaluator matchEvFilename = new MatchEvaluator(FilenameXmlEvaluator);
                string strReturnString = Regex.Replace(strMapXml, fieldPlaceHolderPattern, matchEvFilename, rxpOptionsPlaceholder);
                return strReturnString;
            }


            string fileDeletePlaceHolderPattern = @"@@FileDelete@@";
            // @@FileDelete@@ deletes the target file right away and is then removed from the
            // snippet by replacing it with an empty string.
            if (Regex.IsMatch(strMapXml, fileDeletePlaceHolderPattern, rxpOptionsPlaceholder))
            {
                //Remove target file right away. Maybe necessary in SPLIT mode
                File.Delete(_currentDocFilename);
                log.InfoFormat("Deleted file {0}", _currentDocFilename);

                MatchEvaluator matchEvFilename = new MatchEvaluator(FilenameDeleteXmlEvaluator);
                string strReturnString = Regex.Replace(strMapXml, fileDeletePlaceHolderPattern, matchEvFilename, rxpOptionsPlaceholder);
                return strReturnString;
            }

            return strMapXml;
        }

        /// <summary>
        /// Handle Placeholder @@Filename@@
        /// </summary>
        /// <param name="mPlaceholder"></param>
        /// <returns></returns>
        private string FilenameXmlEvaluator(Match mPlaceholder)
        {
            if (mPlaceholder.Success)
            {
                // Uses _currentDocFilename as it stands after the dispatcher and scripts, not the
                // name first generated.
                return cyravik.AutoProfiler.Logic.clsHelper.XmlEncodeFieldValue(_currentDocFilename);
            }
            else return string.Empty;
        }

        private string FilenameDeleteXmlEvaluator(Match mPlaceholder)
        {
            return string.Empty;
        }

        private List<string> SplitEscape(string value, char delimiter)
        {
            // Escaped delimiters are hidden behind a placeholder character during the split and
            // restored afterwards; for example, "a\;b;c" split on ';' gives "a;b" and "c".
            value = value.Replace("\\" + delimiter, "°");
            string[] pieces = value.Split(delimiter);
            List<string> lstRslt = new List<string>();
            foreach (string piece in pieces)
            {
                lstRslt.Add(piece.Replace("°", delimiter.ToString()));
            }

            return lstRslt;
        }
    }
}
