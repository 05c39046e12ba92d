using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using ServiceStack;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Small helpers of the server: application name and version, event log, directories, file
    /// names, strings and lists.
    /// </summary>
    public static class clsHelper
    {
        #region Application Name and Version

        private static readonly string _applicationName;
        private static readonly string _applicationVersion;

        static clsHelper()
        {
            var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(
                Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
            _applicationName = product?.Product ?? Assembly.GetExecutingAssembly().GetName().Name;
            _applicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetApplicationName()
        {
            return _applicationName;
        }

        public static string GetApplicationVersion()
        {
            return _applicationVersion;
        }

        public static string GetApplicationNameAndVersion()
        {
            return string.Format("{0} (Version {1})", GetApplicationName(), GetApplicationVersion());
        }

        #endregion

        /// <summary>
        /// Writes to the system log when the server runs as a service (syslog on Linux, the
        /// Application event log on Windows), otherwise to the console.
        /// </summary>
        public static void WriteEventLogEntry(string logMessage, EventLogEntryType entryType)
        {
            if (StaticObjects.CurrentSettings != null && StaticObjects.CurrentSettings.StartAsService)
            {
                if (PlatformHelper.IsLinux)
                {
                    var sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_INFO;
                    if (entryType == EventLogEntryType.Error) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_ERR;
                    else if (entryType == EventLogEntryType.Warning) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_WARNING;
                    else if (entryType == EventLogEntryType.FailureAudit) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_ALERT;
                    Mono.Unix.Native.Syscall.syslog(Mono.Unix.Native.SyslogFacility.LOG_USER, sysloglevel, logMessage);
                }
                else
                {
                    // Without the rights to create the event source the entry is dropped.
                    try
                    {
                        var source = GetApplicationName();
                        if (!EventLog.SourceExists(source))
                        {
                            EventLog.CreateEventSource(source, "Application");
                        }
                        EventLog.WriteEntry(source, logMessage, entryType);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                Console.WriteLine(string.Format("{0:u} {1}: {2}", DateTime.Now, entryType, logMessage));
            }
        }

        #region Regular expressions

        /// <summary>
        /// Placeholders of the form @@name@@.
        /// </summary>
        public static string InternalAnalyzerRegexString
        {
            get { return "@@((?!@@|$|\").*?)@@"; }
        }

        /// <summary>
        /// The first group of the regular expression's match in the value; empty without a match.
        /// </summary>
        public static string ProcessRegex(string regex, string inputValue)
        {
            var valMatch = new Regex(regex, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Match(inputValue ?? string.Empty);
            return valMatch.Success ? valMatch.Groups[1].Value : string.Empty;
        }

        #endregion

        #region Directories and files

        /// <summary>
        /// The directory, created when it does not exist.
        /// </summary>
        public static DirectoryInfo GetDirectory(string path)
        {
            var di = new DirectoryInfo(path);
            if (!di.Exists)
            {
                di.Create();
            }
            return di;
        }

        /// <summary>
        /// True when the directory exists (it is created if needed) and a file can be written to it.
        /// </summary>
        public static bool GetAndTouchDirectory(string path)
        {
            try
            {
                GetDirectory(path);
                var probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Free bytes on the drive of the directory; false when they cannot be read.
        /// </summary>
        public static bool GetFreeSpaceForDirectory(string path, out ulong freeBytes)
        {
            freeBytes = 0;
            try
            {
                var root = Path.GetPathRoot(Path.GetFullPath(path));
                var drive = DriveInfo.GetDrives()
                    .Where(d => d.IsReady && Path.GetFullPath(path).StartsWith(d.RootDirectory.FullName, StringComparison.Ordinal))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length)
                    .FirstOrDefault() ?? new DriveInfo(root);
                freeBytes = (ulong)drive.AvailableFreeSpace;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Full path of a program found in the directories of PATH (or the file itself when it
        /// exists); null when it is not found.
        /// </summary>
        public static string GetFullPath(string fileName)
        {
            if (File.Exists(fileName))
            {
                return Path.GetFullPath(fileName);
            }

            var values = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            foreach (var path in values.Split(Path.PathSeparator))
            {
                var fullPath = Path.Combine(path, fileName);
                if (File.Exists(fullPath))
                {
                    return fullPath;
                }
            }
            return null;
        }

        /// <summary>
        /// The name with every character that is not allowed in a file name replaced by "_".
        /// </summary>
        public static string GetSanitizedFilename(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return fileName;
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(fileName.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The name with every character that is not allowed in a folder name replaced by "_";
        /// trailing dots and blanks are removed.
        /// </summary>
        public static string GetSanitizedFoldername(string folderName)
        {
            var sanitized = GetSanitizedFilename(folderName);
            return sanitized?.TrimEnd('.', ' ');
        }

        /// <summary>
        /// File name of a downloaded document: the object's name (or its id when it has none) with
        /// the version's file extension.
        /// </summary>
        public static string GetDownloadFileName(int objectId, string name, string fileExtension)
        {
            var baseName = string.IsNullOrWhiteSpace(name) ? objectId.ToString() : GetSanitizedFilename(name.Trim());
            if (string.IsNullOrEmpty(fileExtension))
            {
                return baseName;
            }
            var extension = fileExtension.TrimStart('.');
            return baseName.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase) ? baseName : baseName + "." + extension;
        }

        /// <summary>
        /// Content-Disposition header value with an ASCII file name and the UTF-8 file name
        /// (RFC 6266).
        /// </summary>
        public static string GetContentDisposition(string fileName, string dispositionType)
        {
            var ascii = new string((fileName ?? string.Empty).Select(c => c < 32 || c > 126 || c == '"' || c == '\\' ? '_' : c).ToArray());
            return string.Format("{0}; filename=\"{1}\"; filename*=UTF-8''{2}", dispositionType, ascii, Uri.EscapeDataString(fileName ?? string.Empty));
        }

        /// <summary>
        /// The MIME type of a file extension ("PDF", ".pdf"); application/octet-stream when unknown.
        /// </summary>
        public static string GetContentTypeForFileExtension(string fileExtension)
        {
            if (string.IsNullOrEmpty(fileExtension))
            {
                return MimeTypes.Binary;
            }
            return MimeTypes.GetMimeType("file." + fileExtension.TrimStart('.').ToLowerInvariant());
        }

        #endregion

        #region Strings and lists

        /// <summary>
        /// Replaces every occurrence of oldValue, compared as given.
        /// </summary>
        public static string Replace(string str, string oldValue, string newValue, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(oldValue)) return str;
            var sb = new StringBuilder();
            var previousIndex = 0;
            var index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str, previousIndex, index - previousIndex);
                sb.Append(newValue);
                index += oldValue.Length;
                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str, previousIndex, str.Length - previousIndex);
            return sb.ToString();
        }

        /// <summary>
        /// The value cut to at most maxLength characters.
        /// </summary>
        public static string CutToSize(string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength) return value;
            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// "BatchImportQueue" becomes "Batch Import Queue"; with preserveAcronyms "HTMLPage"
        /// becomes "HTML Page".
        /// </summary>
        public static string AddSpacesToSentence(string text, bool preserveAcronyms)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            var newText = new StringBuilder(text.Length * 2);
            newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]))
                {
                    if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
                        (preserveAcronyms && char.IsUpper(text[i - 1]) && i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                    {
                        newText.Append(' ');
                    }
                }
                newText.Append(text[i]);
            }
            return newText.ToString();
        }

        /// <summary>
        /// A CSV cell: the value in quotes, quotes inside doubled.
        /// </summary>
        public static string StringToCSVCell(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The trimmed, non-empty entries of a comma separated list.
        /// </summary>
        public static IEnumerable<string> GetListFromCommaSeparatedString(string value)
        {
            return (value ?? string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0);
        }

        /// <summary>
        /// The numbers of a comma separated list or of a stored path (".14.15."); entries that are
        /// no numbers are skipped.
        /// </summary>
        public static IEnumerable<int> GetListFromCommaSeparatedStringOfNumbers(string value)
        {
            foreach (var entry in GetListFromCommaSeparatedString((value ?? string.Empty).Replace('.', ',')))
            {
                if (int.TryParse(entry, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                {
                    yield return number;
                }
            }
        }

        /// <summary>
        /// The items in lists of at most chunkSize items.
        /// </summary>
        public static IEnumerable<List<T>> Chunk<T>(IEnumerable<T> source, int chunkSize)
        {
            var chunk = new List<T>(chunkSize);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    chunk = new List<T>(chunkSize);
                }
            }
            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }

        /// <summary>
        /// A number entered in the user's culture (or the invariant culture); the field format is
        /// the display format and does not change the value.
        /// </summary>
        public static double ToDoubleDv(string value, Usersessions session, string fieldFormat)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            if (!string.IsNullOrEmpty(session?.UiCulture))
            {
                try { culture = new CultureInfo(session.UiCulture); } catch (CultureNotFoundException) { }
            }
            var text = (value ?? string.Empty).Trim();
            if (double.TryParse(text, NumberStyles.Any, culture, out var result))
            {
                return result;
            }
            return double.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Documents, users and systems

        /// <summary>
        /// The dated sub-folder (year/month/day) below a file store where new files are archived;
        /// created where missing. Returns the full folder, the relative path in subFolder.
        /// </summary>
        public static DirectoryInfo CheckAndCreateDocumentSubFolder(string baseDirectory, out string subFolder)
        {
            DateTime now = DateTime.Now;
            subFolder = Path.Combine(now.ToString("yyyy"), now.ToString("MM"), now.ToString("dd"));
            DirectoryInfo di = new DirectoryInfo(Path.Combine(baseDirectory, subFolder));
            if (!di.Exists)
            {
                di.Create();
            }
            return di;
        }

        /// <summary>
        /// Pairs "key=value" separated by ';' (or line breaks), e.g. "A=1;B=two".
        /// </summary>
        public static List<KeyValuePair<string, string>> ParseKeyValuePairsFromString(string value)
        {
            var result = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(value)) return result;

            foreach (string pair in value.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                if (i <= 0) continue;
                result.Add(new KeyValuePair<string, string>(pair.Substring(0, i).Trim(), pair.Substring(i + 1).Trim()));
            }
            return result;
        }

        /// <summary>
        /// Documents locked by the system (status System) cannot be edited or deleted, whatever
        /// the access rules grant.
        /// </summary>
        public static void FixAccessRightsForSystemRestrictedDocs(Objects o)
        {
            if (o != null && (o.Status & (int)cyravik.Contract.Common.dvObjectStatus.System) != 0)
            {
                o.AccessRight &= ~(int)(cyravik.Contract.Common.AccessPermission.EditObjectEntry
                    | cyravik.Contract.Common.AccessPermission.EditObjectDetails
                    | cyravik.Contract.Common.AccessPermission.EditDocument
                    | cyravik.Contract.Common.AccessPermission.DeleteObject);
            }
        }

        /// <summary>
        /// The registered systems as shown to users who are not administrators: name, guid, alias,
        /// culture, url and colours, without store addresses, mail, signature and password settings.
        /// </summary>
        public static IList<cyravik.Contract.Dto.dtoRegisteredsystems> MakeSystemsListPublic(IList<cyravik.Contract.Dto.dtoRegisteredsystems> systems)
        {
            if (systems == null) return null;
            return systems.Select(x => new cyravik.Contract.Dto.dtoRegisteredsystems()
            {
                Systemreferenceid = x.Systemreferenceid,
                Systemname = x.Systemname,
                Systemguid = x.Systemguid,
                Systemstatus = x.Systemstatus,
                Systemalias = x.Systemalias,
                Defaultculture = x.Defaultculture,
                Systemurl = x.Systemurl,
                Primarycolor = x.Primarycolor,
                Secondarycolor = x.Secondarycolor,
                Logosmall = x.Logosmall,
                Logomedium = x.Logomedium,
                Logolarge = x.Logolarge,
                Logoxlarge = x.Logoxlarge
            }).ToList();
        }

        /// <summary>
        /// The name a user is shown with: the user object's description (full name), else its
        /// login name.
        /// </summary>
        public static string GetUserDisplayName(int userId, NHibernate.ISession session)
        {
            Objects user = session.Get<Objects>(userId);
            if (user == null) return null;
            return string.IsNullOrEmpty(user.Description) ? user.Name : user.Description;
        }

        #endregion
    }
}
