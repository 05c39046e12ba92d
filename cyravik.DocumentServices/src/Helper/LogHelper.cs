/*
 * Renames leftover rolling log files at startup so log4net begins fresh files while the old ones
 * stay on disk under dated names. PrepareLogFolder reads the log4net XML config. For each
 * RollingFileAppender it rolls the configured file, then its numbered siblings, through RollFile.
 * RollFile moves a file only when its last write was before today, building the new name from the
 * appender's date pattern and the file's number. PrepareLogFolder catches and drops every failure,
 * so a bad config or a locked file never stops the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace cyravik.DocumentServices.Helper
{
    public class LogHelper
    {
        //Collects any existing log files and renames them so that they can be used as fallback solution afterwards.
        //Supported appendertype: log4net.Appender.RollingFileAppender
        public static void PrepareLogFolder(string log4netConfigFile)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(log4netConfigFile);
                XmlNode docNode = doc.DocumentElement;
                string xpath = "log4net/appender[@type='log4net.Appender.RollingFileAppender']";
                // The config may have log4net as its root, with appenders as direct children, or
                // hold log4net one level below the root.
                if (docNode.Name.Equals("log4net", StringComparison.CurrentCultureIgnoreCase))
                {
                    xpath = "appender[ @type = 'log4net.Appender.RollingFileAppender']";
                }

                XmlNodeList appenders = docNode.SelectNodes(xpath);
                foreach (XmlNode appNode in appenders)
                {
                    // Only the first file element is read, and its value attribute is the log
                    // path. If the element is missing, the exception reaches the outer catch,
                    // which ends the loop over the remaining appenders.
                    string filename = appNode.SelectNodes("file")[0].Attributes["value"].Value;
                    string logFilefullname = filename;
                    string logFileBaseName = Path.GetFileNameWithoutExtension(logFilefullname);
                    string logFilenameDatePattern = appNode.SelectSingleNode("datePattern/@value")?.Value;

                    try
                    {
                        // Number 0 renames the main file without a counter, e.g. base "app" gives
                        // "app<date>.log".
                        RollFile(logFilefullname, logFileBaseName, logFilenameDatePattern, 0);
                    }
                    catch (Exception) { }
                    //try to get all additional logfiles and roll tem as well.
                    Regex regFiles = new Regex(@".*\\" + logFileBaseName.Replace(".", "\\.") + "\\.\\d{1,5}\\.log$");
                    // The wildcard is coarse, so the regex keeps only names like "app.3.log", with
                    // one to five digits between base name and extension; the main "app.log" is
                    // excluded.
                    List<string> files = Directory.GetFiles(Path.GetDirectoryName(logFilefullname), logFileBaseName + "*.log").
                        Where(path => regFiles.IsMatch(path)).ToList();

                    foreach (string fullname in files)
                    {
                        try
                        {
                            RollFile(fullname, logFileBaseName, logFilenameDatePattern);
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        
        //Renames the fullfilename if its date is older than today
        //Method is called twice (1. with fallback to the filename without number, 2. with the counter)
        public static void RollFile(string fullFilename, string basefilename, string datePattern, int? number = null)
        {

            if (File.Exists(fullFilename))
            {
                FileInfo fiLogFileLastWriteTime = new FileInfo(fullFilename);
                String logFilePath = fiLogFileLastWriteTime.DirectoryName;
                string logFilename = Path.GetFileNameWithoutExtension(fullFilename);
                DateTime lastWriteTime = fiLogFileLastWriteTime.LastWriteTime;

                //"Extract" number from filename
                if (number == null)
                {
                    Regex regFilenameNumber = new Regex(@".*\\" + basefilename.Replace(".", "\\.") + @"\.(\d{0,5})\.log$");
                    // For "app.12.log" the group captures "12", giving number 12.
                    number = Convert.ToInt32(regFilenameNumber.Match(fullFilename).Groups[1].Value);
                }

                //Rename outdated file
                if (lastWriteTime.Date < DateTime.Today)
                {
                    // The date part is the file's own last write time formatted with the
                    // appender's datePattern, not today's date.
                    var newFileName = Path.Combine(logFilePath, basefilename + lastWriteTime.ToString(datePattern));

                    string origNewFileName = newFileName;

                    if (number > 0)
                        newFileName += string.Format(".{0}.log", number);
                    else
                        newFileName += ".log";

                    if (!File.Exists(newFileName))
                    {
                        fiLogFileLastWriteTime.MoveTo(newFileName);
                    }
                    else
                    {
                        // If the dated name is taken, the first free name among "<dated
                        // name>.error-0.log", ".error-1.log" and so on is used; these names drop
                        // the counter.
                        var cnt = 0; var tmpNewFile = origNewFileName;
                        do
                        {
                            tmpNewFile = origNewFileName + string.Format(".error-{0}.log", cnt);
                            cnt++;
                        } while (File.Exists(tmpNewFile));
                        fiLogFileLastWriteTime.MoveTo(tmpNewFile);
                    }
                }
            }
        }

    }
}
