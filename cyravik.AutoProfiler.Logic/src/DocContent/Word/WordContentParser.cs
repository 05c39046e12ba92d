/*
 * Reads Word documents for the profiler by running a separate helper executable instead of opening
 * the file in-process. The helper is expected in a subfolder beside this assembly. Init selects
 * the Word settings, or defaults that turn on both full text and metadata. LoadSourceFile only
 * records the path. GetFieldsWithoutPattern and GetPageText each start the helper in a mode, wait
 * up to a minute, and read back the temporary file it wrote. Metadata output is parsed as a JSON
 * object of string pairs, while full text is returned as written. Init and LoadSourceFile must run
 * first, because the extraction methods read the settings and the path they set.
 */
using cyravik.Contract.Configuration.AutoProfiler;

using IDispatcher;

using log4net;

using ServiceStack.Text;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace cyravik.AutoProfiler.Logic.DocContent.Word {
    public class WordContentParser : IDocContentParser {
        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_WORD");

        private WordParserSettings _wordSettings = null;
        private AutoProfilerSettings _apSettings = null;
        /// <summary>
        /// Shared by all instances and set once by the static constructor, so the helper location
        /// cannot vary per parser.
        /// </summary>
        private static string _wordHelperExe = null;
        private string _sourceFile = null;

        /// <summary>
        /// Helper is expected in a "cyravik.AutoProfiler.WordHelper" subfolder next to this
        /// assembly.
        /// </summary>
        static WordContentParser() {
            // Builds the path from the folder of the assembly file. For an assembly in <dir>, the
            // result is <dir>\cyravik.AutoProfiler.WordHelper\cyravik.AutoProfiler.WordHelper.exe.
            _wordHelperExe = null;

            //get same path as executing assembly path
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);

            //get wordhelper executable path
            _wordHelperExe = Path.Combine(
                                 Path.Combine(
                                     fi.Directory.FullName,
                                     "cyravik.AutoProfiler.WordHelper"),
                                 "cyravik.AutoProfiler.WordHelper.exe");
        }

        public WordContentParser() : base() { }

        public void Init(AutoProfilerSettings settings) {
            _apSettings = settings;
            // The "as" cast yields null when the configured parser settings are of another type or
            // absent, which triggers the defaults below.
            _wordSettings = _apSettings.DocContentParserSettings as WordParserSettings;

            if (_wordSettings == null) {
                _wordSettings = new WordParserSettings
                {
                    ExtractFulltext = true,
                    ExtractMetadata = true
                };
            }
        }

        public void UnInit() {
        }
        public void LoadSourceFile(string fileName) {
            _sourceFile = fileName;
            // no code needed here, we will call wordHelperExe
        }

        public void UnloadSourceFile() {
            //no code needed here, we will call wordHelperExe
        }

        /// <summary>
        /// The document counts as one page, so the pageIndex arguments of the other members are
        /// ignored.
        /// </summary>
        public int GetNumberOfPages() {
            //will only analyze first section
            return 1;
        }

        /// <summary>
        /// testResults is always null here. Whether the helper exists is checked on every call, not
        /// once at startup.
        /// </summary>
        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults) {
            testResults = null;
            string result = "";

            Dictionary<string, string> dRet;
            if (_wordSettings.ExtractMetadata) {
                if (File.Exists(_wordHelperExe)) {
                    result = RunWordHelperProcess(WordHelperOperationMode.Metadata);

                    // An empty result gives an empty dictionary rather than an error. This happens
                    // when the helper timed out or wrote no output file.
                    if (string.IsNullOrEmpty(result)) {
                        dRet = new Dictionary<string, string>();
                    } else {
                        try {
                            // The helper output must be a flat JSON object of string values.
                            // Anything unparsable is logged and rethrown as
                            // AutoProfilerRuntimeException with the original exception text.
                            var jSer = new JsonSerializer<Dictionary<string, string>>();
                            Dictionary<string, string> dMetaData = jSer.DeserializeFromString(result);
                            dRet = dMetaData; ;
                        } catch (Exception ex) {
                            string errMsg = string.Format("Could not read metadata output from WordHelper program. Details: {0}", ex.ToString());
                            log.Error(errMsg);
                            throw new AutoProfilerRuntimeException(errMsg);
                        }
                    }
                } else {
                    string errMsg = string.Format("Could not find WordHelper program. Search path is: {0}", _wordHelperExe);
                    log.Error(errMsg);
                    throw new AutoProfilerRuntimeException(errMsg);

                }
            } else {
                dRet = new Dictionary<string, string>();
            }

            return dRet;
        }

        /// <summary>
        /// Returns the helper's full-text output unchanged. It returns an empty string when
        /// full-text extraction is disabled or the helper produced no file.
        /// </summary>
        public string GetPageText(int pageIndex) {
            if (_wordSettings.ExtractFulltext) {
                if (File.Exists(_wordHelperExe)) {
                    return RunWordHelperProcess(WordHelperOperationMode.FULLTEXT);
                } else {
                    string errMsg = string.Format("Could not find WordHelper program. Search path is: {0}", _wordHelperExe);
                    log.Error(errMsg);
                    throw new AutoProfilerRuntimeException(errMsg);

                }
            } else {
                return string.Empty;
            }
        }

        public bool CanHandleMultipage {
            get {
                return false;
            }
        }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex) {
            return new SkipPageCheckResult {
                IsBlankPage = false,
                SkipThisPage = false
            };
        }

        /// <summary>
        /// The target is a plain copy of the source file, and targetDocName is not changed.
        /// FileInfo.CopyTo without overwrite throws if the target already exists.
        /// </summary>
        public void StartNewTargetDocument(ref string targetDocName) {
            FileInfo srcFile = new FileInfo(_sourceFile);
            srcFile.CopyTo(targetDocName);
        }

        public void AppendPage(int pageIndex) {
            //will only analyze first section, do nothing
        }

        public void FinishDocument() {
        }

        /// <summary>
        /// Each call starts a new helper process and leaves behind no output file. The result is
        /// whatever text the helper wrote, or an empty string when no file appeared.
        /// </summary>
        private string RunWordHelperProcess(WordHelperOperationMode operationMode) {
            string workDir = Path.GetTempPath();
            // The output file sits in the user's temp folder, with a name derived by clsHelper
            // from the current time to the second.
            string wordHelperOutputFile = clsHelper.GetUniqueFileName(workDir, DateTime.Now.ToString("yyyyMMddHHmmss"), ".txt");

            // Paths are wrapped in quotes so spaces survive. A metadata run looks like:
            // /sourcefile:"<src>" /metadatafile:"<out>.txt" /mode:metadata.
            string argStr = string.Format("/sourcefile:\"{0}\"",
                _sourceFile);
            switch (operationMode) {
                case WordHelperOperationMode.FULLTEXT:
                    argStr += string.Format(" /outputtextfile:\"{0}\" /mode:fulltext", wordHelperOutputFile);
                    break;
                case WordHelperOperationMode.Metadata:
                    argStr += string.Format(" /metadatafile:\"{0}\" /mode:metadata", wordHelperOutputFile);
                    break;
                default:
                    throw new AutoProfilerRuntimeException("Wrong word helper operation mode specified!");
            }

            Process pOcr = new Process();
            pOcr.StartInfo.FileName = _wordHelperExe;
            pOcr.StartInfo.Arguments = argStr;
            pOcr.StartInfo.CreateNoWindow = true;
            pOcr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            pOcr.StartInfo.UseShellExecute = false;
            // Standard error is redirected and read asynchronously, so each line the helper prints
            // there is logged. BeginErrorReadLine only works after Start.
            pOcr.StartInfo.RedirectStandardError = true;
            pOcr.ErrorDataReceived += new DataReceivedEventHandler(pOcr_ErrorDataReceived);
            pOcr.Start();
            pOcr.BeginErrorReadLine();


            //wait max 1 minute for process...
            pOcr.WaitForExit(1000 * 60);
            // WaitForExit waits at most 60000 ms. A helper still running is killed and logged, and
            // any output file it managed to write is still read below.
            if (!pOcr.HasExited) {
                //error in running process
                pOcr.Kill();
                log.Error("WordHelper timeout.");
            } else {
                // The exit code is only logged. GeneralError is logged as an error, but the output
                // file is read whatever the code was.
                OcrRunnerResult wordHelperResult = (OcrRunnerResult)pOcr.ExitCode;
                switch (wordHelperResult) {
                    case OcrRunnerResult.GeneralError:
                        log.Error("WordHelper terminated with error");
                        break;
                    default:
                        log.DebugFormat("WordHelper terminated with exit code: {0}", wordHelperResult);
                        break;
                }
            }

            // The finally block deletes the file even when reading it throws, so temp files do not
            // pile up.
            if (File.Exists(wordHelperOutputFile)) {
                try {
                    //read output file
                    string outText = File.ReadAllText(wordHelperOutputFile);
                    return outText;
                } finally {
                    File.Delete(wordHelperOutputFile);
                }
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs on a background thread for each stderr line. Blank lines and the null data that
        /// marks the end of the stream are skipped.
        /// </summary>
        private void pOcr_ErrorDataReceived(object sender, DataReceivedEventArgs e) {
            if (!string.IsNullOrWhiteSpace(e.Data)) {
                log.Error(e.Data);
            }
        }
    }
}
