using cyravik.Contract.Common;
using cyravik.Data.Dal;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Log Helper
    /// </summary>
    public class LogHelper
    {
        private const string LOG_PATTERN = "%d [%t] %-5p %m%n";

        /// <summary>
        /// Erstellt einen neuen Logger.
        /// </summary>
        /// <param name="loggerName">Der Name vom Logger einzigartig.</param>
        /// <param name="logFileName">DER Namen der Logdatei.</param>
        /// <returns>ILog object.</returns>
        public static ILog CreateLogger(string loggerName, string logFileName)
        {
            //Log Layout
            log4net.Layout.SerializedLayout layout = new log4net.Layout.SerializedLayout();
            // log4net options take effect only on ActivateOptions, so each component is activated
            // after all of its properties are set. The appender opens its file there.
            layout.ActivateOptions();

            //the Log-File 
            var appender = new RollingFileAppender();
            appender.Name = loggerName;
            appender.Layout = layout;
            appender.AppendToFile = true;
            // Rolls by size and keeps at most 4 backups.
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
            appender.MaxSizeRollBackups = 4;
            appender.StaticLogFileName = true;
            appender.File = logFileName;
            appender.ActivateOptions();

            // The cast assumes the default repository is a log4net Hierarchy. Calling this twice
            // with one loggerName adds a second appender to the same logger, so every entry is
            // written twice.
            Hierarchy h = (Hierarchy)LogManager.GetRepository();
            Logger logger = (Logger)h.GetLogger(loggerName);
            logger.Level = Level.Debug;
            logger.AddAppender(appender);

            return LogManager.GetLogger(loggerName);
        }

        /// <summary>
        /// Beendet den Logger.
        /// </summary>
        /// <param name="loggerName">Der Name vom Logger einzigartig.</param>
        public static void DisposeLogger(string loggerName)
        {
            // Only the appenders are removed. The named logger stays in the repository, and a
            // later CreateLogger with this name reuses it.
            Hierarchy h = (Hierarchy)LogManager.GetRepository();
            Logger l = (Logger)h.GetLogger(loggerName);
            l.RemoveAllAppenders();
        }

        /// <summary>
        /// Prepares the log folder. Deletes old logs.
        /// </summary>
        /// <param name="log4netConfigFile">The log4net configuration file.</param>
        public static void PrepareLogFolder(string log4netConfigFile)
        {
            //rollover and delete old log files
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(log4netConfigFile);
                
                XmlNode clientNode = xmlDocument.DocumentElement;
                
                //read all loggers
                string xpathQuery = "log4net/appender[@type='log4net.Appender.RollingFileAppender']";
                // When log4net is the root element, the appenders are its direct children.
                // Otherwise they are expected under a log4net child of the root, as in a
                // configuration element.
                if (clientNode.Name.Equals("log4net", StringComparison.CurrentCultureIgnoreCase))
                {
                    xpathQuery = "appender[ @type = 'log4net.Appender.RollingFileAppender']";

                }
                // An appender lacking a file or datePattern element throws, and the outer catch
                // then skips every remaining appender.
                XmlNodeList loggersList = clientNode.SelectNodes(xpathQuery);

                //iterate through entries
                foreach (XmlNode logger in loggersList)
                {
                    //determine filename
                    string fullFilename = logger.SelectNodes("file")[0].Attributes["value"].Value; //eg. logs\\LOG-LOGEXPLORE-SHLOC.log
                    //determine etc) path
                    string path = Path.GetDirectoryName(fullFilename); /// eg.path  = logs
                    //determine filename part
                    string basefilename = Path.GetFileNameWithoutExtension(fullFilename); //eg. LOG-LOGEXPLORE-SHLOC.log
                    //determine the date pattern
                    string datePattern = logger.SelectSingleNode("datePattern/@value").Value; //eg. .yyyy-MM-dd

                    //try to roll the main log file if needed
                    // eg. main logfile: logs\\LOG-LOGEXPLORE-SHLOC.log
                    List<string> filesList = new List<string>();
                    // Per-file failures are ignored so that one locked file does not stop the
                    // others.
                    try
                    {
                        // Number 0 gives the main file no numeric suffix, so app.log becomes
                        // app<date>.log.
                        LogHelper.RollFile(fullFilename, basefilename, datePattern, 0);
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                    //try to roll all archived log files
                    //eg. archived logs: logs\LOG-LOGEXPLORE-SHLOC.log.2016-07-27.1.log 
                    Regex regFiles = new Regex(".*\\\\" + basefilename.Replace(".", @"\.") + @"\.\d{1,5}\.log$");
                    // GetFiles only pre-filters. The regex keeps numbered backups such as
                    // app.3.log (1 to 5 digits) and needs a backslash before the name. A file
                    // value without a directory part gives an empty path, which GetFiles rejects
                    // with an exception.
                    var regFilesQuery = from str in Directory.GetFiles(path, basefilename + "*" + ".log")
                                        where regFiles.IsMatch(str) == true
                                        select str;
                    // The list is built before rolling because RollFile renames files in this same
                    // directory.
                    filesList = regFilesQuery.ToList();
                    foreach (var filename in filesList)
                    {
                        try
                        {
                            LogHelper.RollFile(filename, basefilename, datePattern);
                        }
                        catch (Exception)
                        {
                            //ignore
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //ignore
            }
        }

        /// <summary>
        /// Rolls files eg. logfile.yyyy-mm-dd.log
        /// </summary>
        /// <param name="fullFilename">full filename</param>
        /// <param name="basefilename">filename part without path</param>
        /// <param name="datePattern">eg. .yyyy-mm-dd</param>
        public static void RollFile(string fullFilename, string basefilename, string datePattern, int? number = null)
        {
            if (File.Exists(fullFilename))
            {
                FileInfo fi = new FileInfo(fullFilename);
                string path = fi.DirectoryName;
                string origFilename = Path.GetFileNameWithoutExtension(fullFilename);
                DateTime lastWriteTime = fi.LastWriteTime;

                // A name without the number part leaves the group empty, so Convert.ToInt32 throws
                // FormatException, which the caller swallows.
                if (number == null)
                {
                    //determine the number in filename (..*.log), eg. LOG-LOGEXPLORE-SHLOC.2016-06-05.1.log
                    Regex regFiles = new Regex(".*\\\\" + basefilename.Replace(".", @"\.") + @"\.(\d{0,5})\.log$");
                    number = Convert.ToInt32(regFiles.Match(fullFilename).Groups[1].Value);
                }
                // Uses local time. A file last written today is left alone, so the active log is
                // never renamed.
                if (lastWriteTime.Date < DateTime.Today) //no roll if it is today's file
                {
                    // With basefilename "app", datePattern ".yyyy-MM-dd" and number 3, the target
                    // is app.<date>.3.log. Number 0 gives app.<date>.log.
                    string newFilename = Path.Combine(path, basefilename + lastWriteTime.ToString(datePattern));
                    string origNewsStart = newFilename;
                    if (number != null && number > 0)
                        newFilename += string.Format(".{0}.log", number);
                    else
                        newFilename += ".log";
                    if (!File.Exists(newFilename))
                    {
                        //first try : log.. exists; second one error1...
                        fi.MoveTo(newFilename);
                    }
                    else
                    {
                        int nr = 0;
                        string newFilenameError = origNewsStart;
                        while (File.Exists(newFilenameError)) // if there is no error-1 file -> use now this one
                        {
                            // Counts upward from .error-0.log until a name is free.
                            newFilenameError = origNewsStart + string.Format(".error-{0}.log", nr);
                            nr++;
                        }
                        fi.MoveTo(newFilenameError);
                    }
                }
            }
            return;
        }

    }
}
