/*
 * Declares the /getlog request and a streaming response that sends one product log either as
 * colored HTML or as raw bytes. The constructor picks the mode from the file size and reports it
 * through the contentType out value. ServiceStack then calls WriteTo with the response stream.
 * WriteTo reads the log line by line, selects lines by offset and append mode, and hands each one
 * to ParseLogLine. ParseLogLine builds the HTML and returns the level that later untagged lines
 * inherit. The source stream is closed once writing ends, and ContentLength gets its value during
 * WriteTo.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Retrieves the specified log (by foldername)")]
    [Route("/getlog", "POST,GET")]
    public class GetLog : IRequiresAdminSession
    {
        public string ProductFolderName { get; set; }
        public string LogName { get; set; }
        public bool DownloadAsAttachment { get; set; }
        public int LineOffset { get; set; }
        
        public dvLogLevel LogLevelFilter { get; set; }
        public bool Append { get; set; }
        public long LastModifiedDate { get; set; }
        public Guid SessionGuid { get; set; }
    }

    public class GetLogResponse : IDisposable, IStreamWriter, IHasOptions
    {
        /// <summary>
        /// Echoed unchanged in the fileinfo element that is written for the last line.
        /// </summary>
        long _lastModified;
        Stream _fileContentStream = null;
        DvLogParseMode _logParseMode = DvLogParseMode.HTML;       
        /// <summary>
        /// Zero-based index of the line just read. It advances for every line, whether or not that
        /// line is written.
        /// </summary>
        int _cntLine = 0;
        int _lineOffset = 0;
        bool _append = false;
        /// <summary>
        /// Lowest level that is written. Lines are compared with &gt;= on the enum's underlying
        /// values.
        /// </summary>
        dvLogLevel _logLevelFilter = dvLogLevel.DEBUG;
        public GetLogResponse(Stream fileContentStream, int lineOffset, dvLogLevel logLevelFilter, bool append, long lastModifed,  out string contentType)
        {
            _lineOffset = lineOffset;           
            _fileContentStream = fileContentStream;
            _logLevelFilter = logLevelFilter;
            _append = append;
            _lastModified = lastModifed;
            contentType = "HTMLLOG";
            Options = new Dictionary<string, string>();
            // Logs above 10 MB (10,485,760 bytes) skip HTML formatting and are copied raw with
            // content type LOG. A 12 MB log takes that path, while an 8 MB log stays HTML. Length
            // is read here, so the stream must support it.
            if (fileContentStream != null && fileContentStream.Length > 1024 * 1024 * 10)
            {
                _logParseMode = DvLogParseMode.PLAIN;
                contentType = "LOG";
            }
            ContentLength = 0;
        }

        public void WriteTo(Stream responseStream)
        {
            try
            {
                // A null stream writes nothing, and the finally block's null-conditional Close
                // covers that case.
                if (_fileContentStream != null)
                {
                    if (_logParseMode == DvLogParseMode.HTML)
                    {
                        using (StreamWriter streamSw = new StreamWriter(responseStream))
                        {
                            using (StreamReader streamSr = new StreamReader(_fileContentStream, true))
                            {
                                try
                                {
                                    bool isFirstLine = true;
                                    bool isLastLine = false;
                                    // Level of the latest tagged line. Untagged lines reuse it for
                                    // their color and for the filter decision.
                                    dvLogLevel currentLogLevel = dvLogLevel.NONE;
                                    _cntLine = 0;
                                    while (!streamSr.EndOfStream)
                                    {
                                        var line = streamSr.ReadLine();
                                       
                                        // Append mode writes lines from the offset onward.
                                        // Otherwise an offset of 0 writes everything, and a
                                        // positive offset writes only the lines before it. With an
                                        // offset of 100, append writes indexes 100 and up, and
                                        // non-append writes indexes 0 to 99.
                                        bool writeLine = (_append && _cntLine >= _lineOffset) || (!_append && (_lineOffset == 0 || _cntLine < _lineOffset));
                                        if (writeLine)
                                        {
                                            string newLine = String.Empty;
                                            // EndOfStream is checked after ReadLine, so this flags
                                            // the line just read as the final one. The check runs
                                            // only for written lines, so the closing fileinfo
                                            // marker appears only when the last line lies in the
                                            // written range.
                                            if (streamSr.EndOfStream)
                                                isLastLine = true;
                                            currentLogLevel = ParseLogLine(line, currentLogLevel, isFirstLine, isLastLine, _append, _logLevelFilter, _cntLine, out newLine);
                                            if (!String.IsNullOrEmpty(newLine))
                                            {
                                                streamSw.WriteLine(newLine);
                                                // Counts the characters of each emitted line,
                                                // without the terminator that WriteLine adds.
                                                ContentLength = ContentLength + newLine.Length;
                                            }
                                            // isFirstLine stays true across untagged lines, so the
                                            // HTML header comes with the first tagged line.
                                            if (isFirstLine && currentLogLevel != dvLogLevel.NONE)
                                                isFirstLine = false;
                                        }
                                        _cntLine++;
                                    }

                                }
                                catch (HttpListenerException)
                                {
                                    //ignore exceptions during file download
                                }
                                finally
                                {
                                    streamSw.Close();
                                }
                            }
                        }
                    }
                    else if (_logParseMode == DvLogParseMode.PLAIN)
                    {
                        var buffer = new byte[65536];
                        // In plain mode ContentLength is the full file size, set before the raw 64
                        // KB chunk copy.
                        ContentLength = _fileContentStream.Length;
                        int length;
                        using (BinaryWriter w = new BinaryWriter(responseStream))
                        {
                            try
                            {
                                while ((length = _fileContentStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    w.Write(buffer, 0, length);
                                }
                            }
                            catch (HttpListenerException)
                            {
                                //ignore exceptions during file download
                            }
                            finally
                            {
                                w.Close();
                            }
                        }
                    }
                }
            }
            finally
            {
                _fileContentStream?.Close();
            }
        }

        /// <summary>
        /// Turns one log line into its HTML fragment in newLine and returns the level that the next
        /// untagged line should inherit. Lines below the filter leave newLine empty.
        /// </summary>
        dvLogLevel ParseLogLine(string line, dvLogLevel currentLogLevel, bool isFirstLine, bool isLastLine, bool appending, dvLogLevel logLevelFilter, int cntLine, out string newLine)
        {
            Dictionary<dvLogLevel, string> colors = new Dictionary<dvLogLevel, string>() {
                {dvLogLevel.NONE,"black"},
                {dvLogLevel.DEBUG,"blue"},
                {dvLogLevel.WARN,"orange"},
                {dvLogLevel.ERROR,"red"},
                {dvLogLevel.INFO,"green"}
            };
            newLine = "";
            dvLogLevel lineLogLevel = dvLogLevel.NONE;
            // The level comes from text such as "| WARN |", so "12:00 | ERROR | failed" yields
            // ERROR.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\| (\bDEBUG|\bERROR|\bINFO|\bWARN) \|");
            System.Text.RegularExpressions.Match match = regex.Match(line);
            string cssClass = "";
            if (appending)
            {
                cssClass = "newhighlighted";
            }
            // Groups always includes group 0, so this runs for every line. Without a match, group
            // 1 is empty, TryParse fails, and the level stays NONE.
            if (match.Groups != null && match.Groups.Count>0)
            {
                if (!Enum.TryParse(match.Groups[1].Value, out lineLogLevel))
                { lineLogLevel = dvLogLevel.NONE; }
            }
            // The line is HTML-encoded so that angle brackets in the log text show literally
            // instead of being parsed as markup.
            var encodedLine = WebUtility.HtmlEncode(line);
            // The page header is written once, on the first tagged line of a non-append read, and
            // it appears even if that line is then filtered out. Appended chunks get no header and
            // carry the newhighlighted class instead, so their grey background fades over 3
            // seconds.
            if (isFirstLine && !appending && lineLogLevel != dvLogLevel.NONE)
            {
                newLine = "<html><head><style>.newhighlighted {"
                    + "animation: fadeout  3s;"
                    + "-moz-animation: fadeout  3s; /* Firefox */"
                    + "-webkit-animation: fadeout  3s; /* Safari and Chrome */"
                    + "-o-animation: fadeout  3s; /* Opera */"
                    + "}"
                    + "@keyframes fadeout { from { background-color:grey; } to { background-color:transparent; } }"
                    + "@-moz-keyframes fadeout { from { background-color:grey; } to { background-color:transparent; } }"
                    + "@-webkit-keyframes fadeout { from { background-color:grey; } to { background-color:transparent; } }"
                    + "@-o-keyframes fadeout fadeout { from { background-color:grey; } to { background-color:transparent; } }"
                    + "</style></head><body style=\"font-family:'Courier New', Arial;white-space: nowrap;font-weight:bolder;\">";
                if (lineLogLevel >= logLevelFilter)
                {
                    newLine += string.Format(@"<code class=""{1}"" style=""color:{0};"">", colors[lineLogLevel], cssClass) + encodedLine + "</code><br/>";
                }
            }
            else if (lineLogLevel != dvLogLevel.NONE)
            {
                if (lineLogLevel >= logLevelFilter)
                {
                    newLine = string.Format(@"<code class=""{1}"" style=""color:{0};"">", colors[lineLogLevel], cssClass) + encodedLine + "</code><br/>";
                }

            }
            else
            {
                // An untagged line reuses the previous tagged level and is indented 4em. Before
                // any tagged line that level is NONE, which is drawn black.
                lineLogLevel = currentLogLevel;
                if (lineLogLevel >= logLevelFilter)
                {
                    // If colors has no entry for the inherited level, the indexer throws, and the
                    // fallback writes the line indented without a color.
                    try
                    {
                        newLine = string.Format(@"<code class=""{1}"" style=""color:{0};margin-left:4em;"">", colors[lineLogLevel], cssClass) + encodedLine + "</code><br/>";
                    }
                    catch
                    {
                        newLine = @"<code class=""" + cssClass + @""" style=""margin-left:4em;"">" + encodedLine + "</code><br/>";
                    }
                }
            } 
            // On the last written line, newLine is replaced by a fileinfo element holding the
            // zero-based index and the stored modification value. For example, a 42-line file read
            // whole gives linecount="41". A non-append read also closes body and html here.
            if (isLastLine)
            {
                newLine = string.Format(@"<fileinfo linecount=""{0}"" lastmodification=""{1}"" />", cntLine, _lastModified);
                if (!appending)
                {
                    newLine = newLine + "</body></html>";
                }
            }
            return lineLogLevel;
        }
                
        public void Dispose()
        {
            _fileContentStream?.Dispose();
        }

        public IDictionary<string, string> Options { get; set; }
        public long ContentLength { get; set; }
    }
}
