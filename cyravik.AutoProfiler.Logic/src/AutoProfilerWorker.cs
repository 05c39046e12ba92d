#region using
using cyravik.Contract.Operations.Import;
using cyravik.Contract.Configuration.AutoProfiler;
using IDispatcher;
using log4net;
using System.Net;
using cyravik.AutoProfiler.Logic.UploadHelper;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

#endregion

namespace cyravik.AutoProfiler.Logic
{
	public class AutoProfilerWorker
	{
        #region private members

        private static readonly ILog _log = LogManager.GetLogger("AUTOPROFILER");
		private List<FileInfo> _fileList;
		private List<FileInfo> _targetFileList;
		private List<FileInfo> _backupFileList;
        private List<FileInfo> _logFileList;
		private AutoProfilerConfiguration _cfg = null;
		private AutoProfilerSettings _apSettings = null;
		private IDocContentParser _parser = null;
		private int _currentDoc = 0;

		#endregion


		public AutoProfilerWorker(AutoProfilerConfiguration cfg,AutoProfilerSettings apSettings,IDocContentParser parser)
		{
			_cfg = cfg;
			_apSettings = apSettings;
			_parser = parser;
			_targetFileList = new List<FileInfo>();
			_backupFileList = new List<FileInfo>();
            _logFileList    = new List<FileInfo>();
        }

        #region public members

        public AutoProfilerSettings ProfilerSettings {
			get { return _apSettings; }
		}

		public List<FileInfo> TargetFileList
		{
			get { return _targetFileList; }
		}

		public List<FileInfo> BackupFileList
		{
			get { return _backupFileList; }
		}

        public List<FileInfo> LogFileList {
            get { return _logFileList; }
        }

        /// <summary>
        /// Builds the ordered work list for one run and rewinds the cursor, so it must run before
        /// GetNextDocXml. Returns the number of eligible files; a missing source folder throws.
        /// </summary>
        public int PrepareDocParsing()
		{
			DirectoryInfo di = new DirectoryInfo(_apSettings.SourceFolder);
			if (di.Exists)
			{
				SearchOption so = _apSettings.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
				FileInfo[] fileArray = new FileInfo[0];
				// 2020-06-11: Support multiple include wildcards for file pattern
				bool haveRegEx = false;
				if (_apSettings.FilePattern != null && _apSettings.FilePattern.Length > 0)
				{
					// A pattern starting with ^ or ending with $ is a regular expression matched
					// against the file name only; anything else is a comma or semicolon separated
					// list of wildcards.
					if (_apSettings.FilePattern.StartsWith("^") || _apSettings.FilePattern.EndsWith("$"))
					{
                        // 2025-10-27: Load all files first here,
                        // to support multiple includes in a single search string
                        // [TD:33388 fileuploader migrate container image job does not pick up all files]
						fileArray = di.GetFiles("*.*", so);
						haveRegEx = true;
					}
					else
					{
						fileArray = GetImportFiles(di, _apSettings.FilePattern, _apSettings.Recursive);
					}
				}
				else
				{
					fileArray = di.GetFiles("*.*", so);
				}
				_fileList = new List<FileInfo>();
				// Stays null unless haveRegEx is set, so the Match call below is only reached when
				// the expression was compiled.
				Regex rexp = null;
				if (haveRegEx)
					rexp = new Regex(_apSettings.FilePattern, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
				foreach (FileInfo fi in fileArray)
				{
					// 2025-10-27: ignore hidden files (for example Azure *.lastmodified)
					if ((fi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
					{
						continue;
					}
					// 2024-11-08: Allow empty files [TD:32031 Prevent implosion of fileuploader when facing empty files.]
					if (!_apSettings.AllowEmptyFiles && fi.Length == 0)
					{
                        // Do not log anything for empty files !!!
						continue;
					}

					// 2024-12-30: Ignore files that are younger than the configured minimum age [TD:32394: fileuploader] Ignore young files in discovery logic
					if (_apSettings.MinAgeOfFile > 0)
					{
						// MinAgeOfFile is in seconds. With 60, a file last written 30 seconds ago
						// is skipped until a later scan; zero or less disables the check.
						if (fi.LastWriteTime.AddSeconds(_apSettings.MinAgeOfFile) > DateTime.Now)
						{
							continue;
						}
					}

					// 2022-03-22: Do not even look at files that we do not have permission to read
					try
					{
						// An exclusive read open drops files that are still being written or that
						// can't be read. The stream closes at once, so nothing is locked
						// afterwards.
						using (FileStream fs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.None)) {}
					}
					catch (Exception)
					{
						// ignore that file
						continue;
					}

					// 2020-06-11: Support multiple include wildcards for file pattern
					if (haveRegEx)
					{
						if (rexp.Match(fi.Name).Success)
						{
							_fileList.Add(fi);
						}
					}
					else
						_fileList.Add(fi);
				}
				// Sort the file list by last write time (oldest file first!)
				_fileList.Sort((FileInfo a, FileInfo b) => DateTime.Compare(a.LastWriteTime, b.LastWriteTime));
				// Resetting the cursor here means a rescan always starts again at the oldest file.
				_currentDoc = 0;
				return _fileList.Count;
			}
			else
				throw new Exception("Error: Source directory not found.");
		}

        /// <summary>
        /// Investigates the directory and returns a unique collection of existing files
        /// </summary>
        /// <param name="di"></param>
        /// <param name="includePattern"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        private FileInfo[] GetImportFiles(DirectoryInfo di, string includePattern, bool recursive)
        {
            // Keyed by full path, so a file matched by several wildcards ("*.pdf;*.PDF" on
            // Windows) appears only once. Order afterwards doesn't matter because the caller sorts
            // by write time.
            var files = new Dictionary<string, FileInfo>();
            var stringArray = includePattern.Split(new char[] { ',', ';' });

            // since we wanna work with a uniqe collection, we will do a .NET DirectoryInfo GetFiles method for each pattern, and store the result in a Dictionary where mapping is based upon the FileInfo.FullName.
            foreach (var filePattern in stringArray)
            {
                SearchOption searchOptionParameterValue = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // Entries are trimmed, so "*.pdf, *.tif" works, but an empty entry from a trailing
                // separator is still passed to GetFiles.
                var currentFiles = di.GetFiles(searchPattern: filePattern.Trim(), searchOption: searchOptionParameterValue);
                foreach (var fileInfo in currentFiles)
                    files[fileInfo.FullName] = fileInfo;
            }
            List<FileInfo> fileList = new List<FileInfo>();

            foreach (FileInfo file in files.Values)
            {
                fileList.Add(file);
            }
            return fileList.ToArray();
        }

        /// <summary>
        /// Get FileInfo for next document to parse
        /// usable to extract values from the file name
        /// </summary>
        /// <returns></returns>
        public FileInfo GetNextDocFileInfo()
		{
			FileInfo fi = null;
			try
			{
				// Past the end of the list, or before PrepareDocParsing, the indexer throws and
				// this returns null, which is the end-of-list signal. The cursor is not moved.
				fi = _fileList[_currentDoc];
				return fi;
			}
			catch
			{
				return null;
			}
		}

        /// <summary>
        /// Returns the XML for the current file and always advances the cursor, even on failure. A
        /// failed file is moved to the error folder and an empty string is returned, so callers
        /// must treat empty as skipped, not as the end.
        /// </summary>
        public string GetNextDocXml()
		{
            FileInfo fi = null;
            try
			{
				fi = _fileList[_currentDoc];

                // create instance of the ProcessDocument class
                ProcessDocument cProcessDocument = new ProcessDocument(
                    parent: this,
                    parser: _parser,
                    sourceFile: fi
                    );

                // get XML string representation of processed document
                string SingleDocXml = cProcessDocument.ParseDoc();

                return SingleDocXml;
			}
			catch (Exception ex)
			{
				// The full stack trace is logged only at debug level; otherwise only the message.
				if (_log.IsDebugEnabled)
				{
					_log.Error(ex.ToString());
				}
				else
				{
					_log.Error(ex.Message);
				}
                FileInfo bkup_fi = null;
                // The file is moved only if it still exists, so a parse failure caused by a
                // vanished file doesn't also throw here.
                if (fi != null && fi.Exists)
                    bkup_fi = SaveErrorFileToBackup(fi, fi);

                return string.Empty;
            }
            finally
            {
				_currentDoc += 1;
			}
		}

		/// <summary>
		/// Moves a file into the error folder and records it for the ZIP. Returns null and moves
		/// nothing when no error folder is configured. The first argument gives the relative
		/// subfolder; the second is the file actually moved.
		/// </summary>
		internal FileInfo SaveErrorFileToBackup(FileInfo fiOriginalFileForReference, FileInfo file)
		{
			#region save backup file
			// move file to error folder
			if (!string.IsNullOrEmpty(_apSettings.ErrorBackupFolder))
			{
                string destFilename = null;

                DirectoryInfo diErrorBackup = new DirectoryInfo(_apSettings.ErrorBackupFolder);
                if (!diErrorBackup.Exists) diErrorBackup.Create();

                // 2022-12-16: Save the original folder-structure from the source folder to the backup folder, if there is any folder structure available
                char[] trimChars = new char[] { Path.DirectorySeparatorChar };
                // Files directly in the source folder go to the error root. Files from subfolders
                // keep their relative path, e.g. source C:\in and file C:\in\a\b\x.pdf gives
                // ErrorBackupFolder\a\b\x.pdf.
                if (String.Compare(_apSettings.SourceFolder.TrimEnd(trimChars), fiOriginalFileForReference.Directory.FullName.TrimEnd(trimChars), StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					if (fiOriginalFileForReference.FullName.StartsWith(_apSettings.SourceFolder, StringComparison.CurrentCultureIgnoreCase))
					{
                        var target_folder = fiOriginalFileForReference.Directory.FullName.TrimEnd(trimChars).Substring(_apSettings.SourceFolder.TrimEnd(trimChars).Length).Trim(trimChars);
                        diErrorBackup = new DirectoryInfo(System.IO.Path.Combine(_apSettings.ErrorBackupFolder, target_folder));
                        if (!diErrorBackup.Exists) diErrorBackup.Create();
                    }
                }

                destFilename = System.IO.Path.Combine(diErrorBackup.FullName, file.Name);
				int intIndex = 0;
				string filenameWithOutExt = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
				// Name clashes get a counter before the extension: x.pdf, x(1).pdf, x(2).pdf, so
				// earlier error files are never overwritten.
				while (File.Exists(destFilename))
				{
					destFilename = System.IO.Path.Combine(diErrorBackup.FullName, String.Format("{0}({1}){2}", filenameWithOutExt, ++intIndex, file.Extension));
				}
				File.Move(file.FullName, destFilename);

                // remove file from current processed list
                FileInfo movedFile = _targetFileList.Where(x => x.FullName.Equals(file.FullName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
				if (movedFile != null) _targetFileList.Remove(movedFile);

                // change permission of target file
                try
				{
					// Turns inheritance back on so the moved file takes the error folder's
					// permissions. Failures are ignored because the move has already happened.
					System.Security.AccessControl.FileSecurity sec = File.GetAccessControl(destFilename);
					sec.SetAccessRuleProtection(false, false);
					File.SetAccessControl(destFilename, sec);
				}
				catch
				{
					// nothing to do here
				}

                // Add backup file to backup list for inclusion in ZIP file
                FileInfo backupFileInfo = new FileInfo(destFilename);
                _log.Info($"Moved document file {file.FullName} to backup file {backupFileInfo.FullName}");
                _backupFileList.Add(backupFileInfo);
                return backupFileInfo;
            }
            else
                return null;
            #endregion save backup file
        }

        /// <summary>
        /// The ZIP holds the target, error backup and log file lists as they are at this moment.
        /// </summary>
        internal void CreateZipFile(string zipFile)
        {
            _log.DebugFormat("Create ZIP file {0} for upload", zipFile);
            ZipHelper zipHelper = new ZipHelper(ProfilerSettings);
            zipHelper.CreateZipFile(zipFile,_targetFileList,_backupFileList,_logFileList);
            _log.DebugFormat("ZIP file {0} created successfully.",zipFile);
        }

        internal void UploadZipToServer(string zipFile,Guid guid)
        {
            _log.DebugFormat("Uploading ZIP file {0} to server (URL: {1})",
                    zipFile, StaticConfiguration.CurrentBaseSettings.ServerUrl);

            _log.DebugFormat("ZIP file size: {0}",
                    clsHelper.GetFileSizeString(zipFile));

            // Two calls: the first creates the batch import and returns an upload guid, the second
            // streams the ZIP to the file upload endpoint under that guid.
            using (ServiceStack.JsonServiceClient client = new ServiceStack.JsonServiceClient(StaticConfiguration.CurrentBaseSettings.ServerUrl))
            {
                // 2024-04-21: reactivate NTLM authentication for cyravik TD:32106 fileuploader: Remove obsolete code for removed Windows credentials
                ImportAPI_UploadImportSet cmd = new ImportAPI_UploadImportSet
                {
                    ImportName = ProfilerSettings.Name,
                    StartImportAfterUpload = true,
                    BatchImportGuid = guid.ToString(),
                    SystemReference = _cfg.SystemReference
                };

                // 2024-04-18: New configuration option
                if (_cfg.IsNtlmUserAccount)
                {
                    // NTLM sends the service account's own credentials plus a header naming the
                    // provider; otherwise the configured user name and password travel in the
                    // request body.
                    client.Credentials = CredentialCache.DefaultCredentials;
                    client.Headers.Add("securityprovider", "ntlm");
                }
                else
                {
                    cmd.UserName = _cfg.UserName;
                    cmd.Password = _cfg.UserPassword;
                }

                // create batch import
                ImportAPI_UploadImportSetResponse x = client.Send<ImportAPI_UploadImportSetResponse>(cmd);
                if (x != null)
                {
                    _log.DebugFormat("Server created batch import {0}",
                        x.BatchImport.Batchimportguid.ToString());

                    // upload zip file to file upload service
					string url = $"{StaticConfiguration.CurrentBaseSettings.ServerUrl}/fileupload?guid={x.UploadGuid}";
					
					UploadFile file = new UploadFile(zipFile);
					NameValueCollection nvc = new NameValueCollection();

					// Unbuffered writes keep a large ZIP from being held in memory, and the 30
					// minute timeout allows slow transfers.
					HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
					
					// Use persistent connection
					httpWebRequest.KeepAlive = true;

					// Timeout here means the timeout of receiving any data in a request/response
					httpWebRequest.Timeout = 1800000; // 30 Minutes.

					// Upload stresses the system quite a bit. Better be strict with system resources.
					httpWebRequest.AllowWriteStreamBuffering = false;

					HttpWebResponse webResponse = HttpUploadHelper.Upload(httpWebRequest, new[] { file }, nvc);

					// Read stream from HTTP response to complete the HTTP call; closing it frees the connection.
					using (Stream responseStream = webResponse.GetResponseStream()) responseStream.ReadFully();

					// Only a successful upload removes the local ZIP file
					if (webResponse.StatusCode == HttpStatusCode.OK)
					{
						// The ZIP is deleted only after an HTTP 200. Any other status leaves it on
						// disk and only logs.
						_log.DebugFormat("ZIP file {0} uploaded.", zipFile);
						
						// delete zip file locally
						File.Delete(zipFile);
					}
					else
					{
						_log.ErrorFormat("ZIP file could not be uploaded. HTTP error: {0} - {1}", webResponse.StatusCode, webResponse.StatusDescription);
					}
                }
            }
        }
        #endregion
    }
}
