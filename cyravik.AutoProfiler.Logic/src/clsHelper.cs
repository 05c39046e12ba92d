#region using
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
#endregion

namespace cyravik.AutoProfiler.Logic
{
    public class clsHelper
    {
        #region Application Name and Version
        private static String _applicationName;
        private static String _applicationVersion;
        private static Int32 _versionMajor;
        private static Int32 _versionMinor;

        // Standard and prefered format of a field:value
        public const string StandardFieldPatternRegex = "~~(?<field>[^~~]+)~~(?<value>[^~~]+)~~";

        // Extended format (required when value of the field contains one or more tildes)
        public const string ExtendedFieldPatternRegex = "~~(?<field>.+?(?<!~~))~~(?<value>.+?(?<!~~))~~";

        static clsHelper()
        {
            AssemblyProductAttribute myProduct = (AssemblyProductAttribute)Attribute.GetCustomAttribute(
                Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
            _applicationName = myProduct.Product;
            _applicationVersion =
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            _versionMajor = v.Major;
            _versionMinor = v.Minor;
        }

        public static String GetApplicationName()
        {
            return _applicationName;
        }

        public static String GetApplicationVersion()
        {
            return _applicationVersion;
        }

        public static String GetApplicationNameAndVersion()
        {
            return String.Format("{0} (Version {1})", GetApplicationName(), GetApplicationVersion());
        }

        public static Int32 VersionMajor
        {
            get { return _versionMajor; }
        }

        public static Int32 VersionMinor
        {
            get { return _versionMinor; }
        }

        public static bool IsLinux
        {
            get
            {
                // Under Mono, Platform reports Unix, MacOSX or 128 on Unix-like systems, so a
                // macOS host also counts as Linux here.
                int platformValue = (int)Environment.OSVersion.Platform;
                // RunningOnMono
                // See https://stackoverflow.com/a/55703057
                return platformValue == 4 || platformValue == 6 || platformValue == 128;
            }
        }

        #endregion

        /// <summary>
        /// Reeds a embedded binary resource from this assembly.
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public static byte[] GetEmbeddedByteaResource(string res)
        {
            // 2013-05-06: Migration to Android using the MonoForAndroid Product =>
            // Use more general code with Assembly.GetExecutingAssembly()
            var asmx = Assembly.GetExecutingAssembly();
            string[] rn = asmx.GetManifestResourceNames();
            foreach (string n in rn)
            {
                // EndsWith lets callers pass a bare file name without the namespace prefix. The
                // first match wins, so ambiguous suffixes pick whichever name the assembly lists
                // first.
                if (n.EndsWith(res))
                {
                    // read resource stream
                    var br = new BinaryReader(asmx.GetManifestResourceStream(n));
                    // read all bytes from stream, return read bytes
                    return br.ReadBytes((int)asmx.GetManifestResourceStream(n).Length);
                }
            }

            // Resource not found: return a one-byte array
            return new byte[1];
        }

        /// <summary>
        /// Get string content of embedded resource files
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public static string GetEmbeddedTextResource(string res)
        {
            // 2013-05-06: Migration to Android using the MonoForAndroid Product =>
            // Use more general code with Assembly.GetExecutingAssembly()
            var asmx = Assembly.GetExecutingAssembly();
            string[] rn = asmx.GetManifestResourceNames();
            foreach (string n in rn)
            {
                if (n.EndsWith(res))
                {
                    // read resource stream
                    using (System.IO.TextReader tr = new StreamReader(asmx.GetManifestResourceStream(n), Encoding.UTF8))
                    {
                        return tr.ReadToEnd();
                    }
                }
            }

            // Unlike the binary variant, a missing text resource yields null.
            return null;
        }

        /// <summary>
        /// The base name has second resolution; two calls in the same second rely on the (n)
        /// counter below.
        /// </summary>
        public static String GetUniqueFileName(String folder, String fileExtension)
        {
            // By default, we use only the current date and time as the base for the file name
            return GetUniqueFileName(folder, DateTime.Now.ToString("yyyyMMddHHmmss"), fileExtension);
        }
        public static String GetUniqueFileName(String folder, String baseFileName, String fileExtension)
        {
            /*
             * This function get already existing files into account.
             * That might perhaps not be necessary, but it works, anyway.
             */
            int c = 0;
            FileInfo fileInfo = new FileInfo(Path.Combine(folder, baseFileName + fileExtension));

            DirectoryInfo folderInfo = new DirectoryInfo(folder);

            // Only checks existence and doesn't create the file, so two callers can still receive
            // the same name.
            while (fileInfo.Exists)
            {
                c++;
                fileInfo = new FileInfo(Path.Combine(folder, baseFileName + String.Format("({0}){1}", c, fileExtension)));
            }
            return fileInfo.FullName;
        }

        /// <summary>
        /// Merge operator for two case-insensitive dictionaries (Values of the second Dictionary has higher priority)
        /// </summary>
        /// <param name="dic1"></param>
        /// <param name="dic2"></param>
        /// <returns></returns>
        public static Dictionary<String, String> MergeDictionaries(Dictionary<String, String> dic1, Dictionary<String, String> dic2)
        {
            // 1) Cross Ref: https://stackoverflow.com/a/13103598
            // 2) It is important here to use StringComparer.InvariantCultureIgnoreCase, otherwise the group-by will throw an exception:
            //    "System.ArgumentException: An item with the same key has already been added."

            // Also, there might be dictionaries with lower/uppercase letters (for example from image properties of import files).
            if (dic1 == null || dic1.Count == 0) return dic2;
            else if (dic2 == null || dic2.Count == 0) return dic1;
            else
                return dic1.Concat(dic2)
                        .GroupBy(kv => kv.Key, StringComparer.InvariantCultureIgnoreCase)
                        .ToDictionary(k => k.Key, v => v.Last().Value, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Encodes an value for usage in an XML field item value by escaping non-xml characters
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public static string XmlEncodeFieldValue(string inputString)
        {
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            {
                var xmlWriter = new System.Xml.XmlTextWriter(sw);
                // WriteString escapes &, < and >, but not double quotes, hence the added &quot;
                // replacement. Trim also removes leading and trailing whitespace from the value.
                xmlWriter.WriteString(inputString);
                xmlWriter.Close();
                sw.Close();
            }
            return sb.ToString().Trim().Replace("\"", "&quot;");
        }

        public static string ProcessRegex(String regex, String inputValue)
        {
            Regex _regex = new Regex(regex, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return ProcessRegex(_regex, inputValue);
        }

        public static string ProcessRegex(Regex regex, string inputValue)
        {
            var valMatch = regex.Match(inputValue);
            if (valMatch.Success)
            {
                // Returns the first capture group, so a processing regex must contain one group;
                // with none, Groups[1] is an empty failed group and yields an empty string.
                return valMatch.Groups[1].Value;
            }
            else
            {
                return string.Empty;
            }
        }

        public static string InternalAnalyzerRegexString
        {
            // 2016-07-08: For the record: Matching " characters breaks the BinaryResultAnalyzer
            get { return "@@((?!@@|$|\").*?)@@"; }
        }

        // 2016-02-04: Regular expression format for placeholders
        public static string InternalValueReplacerRegexString
        {
            // Same shape as the analyzer pattern, using ## as the placeholder delimiter.
            get { return "##((?!##|$|\").*?)##"; }
        }


        /// <summary>
        /// Removes multiple blanks (more than 2 spaces in row)
        /// Currently used for automatically extracted address line (company address in invoices)
        /// </summary>
        /// <param name="fValue"></param>
        /// <returns></returns>
        public static String FixMultipleBlanks(String fValue)
        {
            if (String.IsNullOrEmpty(fValue)) return "";
            // Any run of two or more spaces becomes one; tabs are left alone.
            return System.Text.RegularExpressions.Regex.Replace(fValue, @" {2,}", " ");
        }

        /// <summary>
        /// Since Spring.NET's own CloneWithSerialization method is slower than
        /// the ServiceStack JSON serialization, the latter has been implemented instead.
        /// https://github.com/ServiceStack/ServiceStack.Text
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T CloneWithServiceStackText<T>(T source)
        {
            // JSON round trip copies only what the serializer handles; members it skips come back
            // at their defaults.
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            string serializedObject = ServiceStack.Text.JsonSerializer.SerializeToString(source);
            return ServiceStack.Text.JsonSerializer.DeserializeFromString<T>(serializedObject);
        }

        #region BeautifyXml
        /// <summary>
        /// Just to make log output and autoprofiler output XML strings look nicer.
        /// </summary>
        /// <param name="inputXml"></param>
        /// <returns></returns>
        public static string BeautifyXml(string inputXml)
        {
            string indentString = "    "; // 4 spaces
            // Extract configuration node and build useful content string
            XmlDocument xmlDoc = new XmlDocument();

            // Create string containing content to load
            System.Text.StringBuilder sbBuilder = new System.Text.StringBuilder();
            // The wrapper allows several top-level elements or bare text to be loaded as one
            // document.
            sbBuilder.Append("<root>");
            sbBuilder.Append(inputXml);
            sbBuilder.Append("</root>");

            // Load it
            xmlDoc.LoadXml(sbBuilder.ToString());
            if (!xmlDoc.DocumentElement.HasChildNodes) return String.Empty;

            // Write formatted content into string buffer
            using (StringWriter sw = new StringWriter())
            {
                System.Xml.XmlWriterSettings xws = new System.Xml.XmlWriterSettings();
                xws.NewLineOnAttributes = true;
                xws.NewLineHandling = System.Xml.NewLineHandling.Replace;
                xws.Indent = true;
                xws.IndentChars = indentString;
                xws.OmitXmlDeclaration = true;

                string returnString;

                using (System.Xml.XmlWriter xwEntry = System.Xml.XmlWriter.Create(sw, xws))
                {
                    xmlDoc.WriteContentTo(xwEntry);
                }

                returnString = sw.ToString();
                // Removes the one indent level the wrapper added to every line.
                returnString = returnString.Replace(System.Environment.NewLine + indentString, System.Environment.NewLine);
                // Removes the 6 characters of "<root>" and, below, the 8 of "</root>". This relies
                // on the writer emitting exactly those tags at the ends.
                returnString = returnString.Remove(0, 6);
                returnString = returnString.Remove(returnString.Length - 8);
                returnString = returnString.Trim(System.Environment.NewLine.ToCharArray());

                return returnString;

            }
        }
        #endregion

        /// <summary>
        /// 2020-07-01: Just a compilation of what we are doing everywhere
        /// </summary>
        /// <param name="logMessage"></param>
        /// <param name="entryType"></param>
        public static void WriteEventLogEntry(string logMessage, EventLogEntryType entryType)
        {
            // Outside service mode, entries go only to the console.
            if (StaticConfiguration.RunsAsService)
            {
                // 2012-07-18: The system log is required by administrators
                if (IsLinux)
                {
                    // 2018-01-30: Write events to the standard Linux syslog...
                    // https://www.mono-project.com/docs/getting-started/application-guidelines/#the-unix-way
                    var sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_INFO;
                    if (entryType == EventLogEntryType.Error) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_ERR;
                    else if (entryType == EventLogEntryType.Warning) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_WARNING;
                    else if (entryType == EventLogEntryType.FailureAudit) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_ALERT;
                    else if (entryType == EventLogEntryType.SuccessAudit) sysloglevel = Mono.Unix.Native.SyslogLevel.LOG_INFO;
                    Mono.Unix.Native.Syscall.syslog(Mono.Unix.Native.SyslogFacility.LOG_USER, sysloglevel, logMessage);
                }
                else
                {
                    string EventSourceName = "cyravik.AutoProfiler";
                    // 2012-07-03: Try to write to system log - in case the service does not run under
                    // necessary permissions and cant create event source - just ignore log output.
                    try
                    {
                        // create to event source if not yet available
                        if (!EventLog.SourceExists(EventSourceName))
                        {
                            // Creating a source needs administrative rights; any failure,
                            // including this one, silently drops the entry.
                            EventLog.CreateEventSource(EventSourceName, "Application");
                        }
                        EventLog.WriteEntry(EventSourceName, logMessage, entryType);
                    }
                    catch (Exception)
                    {
                        // ignore log entries...
                    }
                }
            }
            else
            {
                // 2017-12-05: Standard Console.WriteLine fallback output... - just copied from the log creating funtions
                Console.WriteLine(String.Format("{0:u} {1}: {2}", System.DateTime.Now, entryType, logMessage));
            }
        }

        internal static string GetFileSizeString(string filename)
        {
            String[] sizes = { "B", "KB", "MB", "GB" };
            double len = new FileInfo(filename).Length;
            int order = 0;
            // Stops at GB, so 5 TB shows as "5120 GB". 1536 bytes gives "1.5 KB".
            while (len >= 1024 && order + 1 < sizes.Length)
            {
                order++;
                len = len / 1024;
            }

            string result = String.Format("{0:0.##} {1}", len, sizes[order]);
            return result;
        }
    }

}
