/*
 * Sets up log4net for the program and passes each log event on to a binary file and to
 * subscribers. StartLogging first renames log files from earlier days that are named in the
 * .log4net file beside the entry assembly, then loads that configuration. It then replaces its own
 * named appenders: a memory appender that raises an event on every append and, when a log path is
 * given, a size-rolling log file and error file. Each append drains the memory appender, turns
 * every event into LogMessageEventArgs, writes it length-prefixed with protobuf when a binary file
 * is open, and raises LogMessageReceived. StopBinaryLogging closes that file and returns it;
 * StopLogging also deletes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using cyravik.Contract.Dto;
using ProtoBuf;

namespace cyravik.AutoProfiler.Logic.Logger
{
    public class LogHelper
    {
        public delegate void LogMessageReceivedEventHandler(object sender, LogMessageEventArgs e);
        public event LogMessageReceivedEventHandler LogMessageReceived;

        /// <summary>
        /// Static, so one memory appender is shared by all LogHelper instances. Its Updated handler
        /// belongs to whichever instance called StartLogging last.
        /// </summary>
        private static MemoryAppenderWithEvents _logger;

        private string _protoBufLogFile;
        private FileStream _fsBinaryLog;
        /// <summary>
        /// Turns true once the first record is written to the binary log and is never reset.
        /// </summary>
        private bool _binaryLogWasUsed;

        public LogHelper(string protoBufLogFile)
        {
            _protoBufLogFile = protoBufLogFile;
        }

        public bool BinaryLogWasUsed
        {
            get { return _binaryLogWasUsed; }
        }
        /// <summary>
        /// Starts the logging.
        /// </summary>
        /// <param name="logPath"></param>
        public void StartLogging(string logPath)
        {
            // GetEntryAssembly can return null, for example when the process was started from
            // unmanaged code, hence the fallback. The configuration is then expected at the
            // assembly path plus .log4net, e.g. App.exe.log4net.
            string entryAssemblyFile = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
            string log4netConfigFile = entryAssemblyFile + ".log4net";

            var log4netCfg = new FileInfo(log4netConfigFile);

            // Renaming runs before ConfigureAndWatch so that the configured rolling appenders
            // start new files instead of appending to files from earlier days.
            PrepareLogFolder(log4netConfigFile);
            log4net.Config.XmlConfigurator.ConfigureAndWatch(log4netCfg);

            //Prepare the simple memory appender that contains the log messages after logging
            var ptnLayout = new PatternLayout();
            // Renders a line such as "14:03:27 INFO  cyravik.AutoProfiler - message".
            ptnLayout.ConversionPattern = "%date{HH:mm:ss} %-5p %c - %m%n";
            ptnLayout.ActivateOptions();

            string memAppName = "dvInternalMemoryAppender";
            string defAppName = "dvInternalDefaultAppender";
            string errAppName = "dvInternalErrorAppender";

            //Get the current appenders
            var log4netHierarchy = (LogManager.GetRepository() as Hierarchy);

            log4net.Appender.IAppender defAppender = null;
            log4net.Appender.IAppender errAppender = null;
            log4net.Appender.IAppender memAppender = null;

            // Appenders are matched by name, so a second StartLogging call removes the appenders
            // added by the first call instead of doubling them.
            foreach (log4net.Appender.IAppender appender in log4netHierarchy.Root.Appenders)
            {
                if (appender.Name.Equals(defAppName))
                    defAppender = appender;
                if (appender.Name.Equals(errAppName))
                    errAppender = appender;
                if (appender.Name.Equals(memAppName))
                    memAppender = appender;
            }

            //Clean up old appenders
            if (defAppender != null)
                log4netHierarchy.Root.RemoveAppender(defAppender);
            if (errAppender != null)
                log4netHierarchy.Root.RemoveAppender(errAppender);
            
            if (memAppender != null)
            {
                // The handler is unsubscribed before removal, so the old appender no longer drives
                // this instance. The cast assumes that an appender with this name is a
                // MemoryAppenderWithEvents.
                MemoryAppenderWithEvents mswea = (MemoryAppenderWithEvents)memAppender;
                mswea.Updated -= _logger_Updated;
                log4netHierarchy.Root.RemoveAppender(memAppender);
            }

            //Create new memory appender
            _logger = new MemoryAppenderWithEvents();
            _logger.Name = memAppName;
            _logger.Layout = ptnLayout;
            // Level.All lets every event reach the memory appender, and through it the binary log
            // and subscribers, whatever the file appenders filter out.
            _logger.Threshold = log4net.Core.Level.All;
            _logger.Updated += new EventHandler(_logger_Updated);

            _logger.ActivateOptions();

            //Add a rolling file messages
            if (!string.IsNullOrEmpty(logPath))
            {
                var di = new DirectoryInfo(logPath);
                if (!di.Exists)
                {
                    di.Create();
                }
                log4net.Appender.RollingFileAppender rfapp = new log4net.Appender.RollingFileAppender();
                rfapp.Name = defAppName;
                rfapp.AppendToFile = true;
                rfapp.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                rfapp.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
                // Each file rolls at 100 MB. With MaxSizeRollBackups at Int32.MaxValue, no backup
                // is ever deleted.
                rfapp.MaxFileSize = 100 * 1024 * 1024;
                rfapp.MaxSizeRollBackups = Int32.MaxValue;
                // Keeps .log as the last extension when rolling, e.g. yyyyMMdd.1.log rather than
                // yyyyMMdd.log.1.
                rfapp.PreserveLogFileNameExtension = true;
                // The name is fixed from the date at start time. Rolling is by size only, so a
                // long run keeps writing under the start day's name.
                rfapp.File = Path.Combine(logPath, DateTime.Now.ToString("yyyyMMdd") + ".log");
                rfapp.ImmediateFlush = true;
                rfapp.Layout = ptnLayout;
                rfapp.ActivateOptions();

                log4netHierarchy.Root.AddAppender(rfapp);

                log4net.Appender.RollingFileAppender rferr = new log4net.Appender.RollingFileAppender();
                rferr.Name = errAppName;
                rferr.AppendToFile = true;
                rferr.LockingModel = new log4net.Appender.FileAppender.MinimalLock();
                rferr.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
                rferr.MaxFileSize = 100 * 1024 * 1024;
                rferr.MaxSizeRollBackups = Int32.MaxValue;
                // This appender does not set PreserveLogFileNameExtension, so its backups put the
                // number after .log.
                rferr.File = Path.Combine(logPath, DateTime.Now.ToString("yyyyMMdd") + "_error.log");
                rferr.ImmediateFlush = true;
                rferr.Layout = ptnLayout;
                // Only Error and Fatal events reach the error file.
                rferr.Threshold = log4net.Core.Level.Error;
                rferr.ActivateOptions();

                log4netHierarchy.Root.AddAppender(rferr);
            }

            //Add the logger
            log4netHierarchy.Root.AddAppender(_logger);
            // Marks the repository as configured after these manual changes, so log4net does not
            // treat it as unconfigured.
            log4netHierarchy.Configured = true;

            //Start writing binary version of log file
            if (!string.IsNullOrEmpty(_protoBufLogFile))
            {
                // Create truncates an existing file, so no leftover bytes remain past the new
                // records.
                _fsBinaryLog = new FileStream(
                       _protoBufLogFile,
                       FileMode.Create,
                       FileAccess.Write,
                       FileShare.ReadWrite);
            }
        }

        /// <summary>
        /// Stops binary logging and deletes the binary log file, if one was specified.
        /// </summary>
        public void StopLogging()
        {
            // The stream is closed before the delete below, so this process no longer holds the
            // file open.
            StopBinaryLogging();

            if (!string.IsNullOrEmpty(_protoBufLogFile) && File.Exists(_protoBufLogFile))
                File.Delete(_protoBufLogFile);
        }

        /// <summary>
        /// Returns the closed binary log file, or null when no binary log is open, for example on a
        /// second call.
        /// </summary>
        public FileInfo StopBinaryLogging()
        {
            if (_fsBinaryLog != null)
            {
                _fsBinaryLog.Close();
                _fsBinaryLog.Dispose();
                _fsBinaryLog = null;

                return new FileInfo(_protoBufLogFile);
            }
            return null;
        }

        #region Console Logging
        /// <summary>
        /// Runs on every append, so evt usually holds a single event. Clear empties the buffer
        /// before the events are handled, so no event is delivered twice.
        /// </summary>
        private void _logger_Updated(object sender, EventArgs e)
        {
            log4net.Core.LoggingEvent[] evt = _logger.GetEvents();
            if (evt != null && evt.Length > 0)
            {
                _logger.Clear();

                foreach (log4net.Core.LoggingEvent l in evt)
                {
                    // Originalfilename is taken from the event properties only when that property
                    // is present; otherwise it is null.
                    var lea = new LogMessageEventArgs()
                    {
                        Level = l.Level.Name,
                        Logger = l.LoggerName,
                        LogMessage = l.RenderedMessage,
                        TimeStamp = l.TimeStamp,
                        Exception = l.GetExceptionString(),
                        Originalfilename = l.Properties.Contains("Originalfilename") ? l.Properties["Originalfilename"].ToString() : null
                    };
                    
                    if (_fsBinaryLog != null)
                    {
                        var l1 = new dtoBatchimportlog()
                        {
                            Action = lea.Logger,
                            Eventdate = lea.TimeStamp,
                            Exception = lea.Exception,
                            Level = lea.Level,
                            Message = lea.LogMessage,
                            Originalfilename = lea.Originalfilename,
                        };
                        // A Base128 length prefix with field number 1 lets a reader take records
                        // back one at a time with DeserializeWithLengthPrefix.
                        Serializer.SerializeWithLengthPrefix(_fsBinaryLog, l1, PrefixStyle.Base128, 1);

                        _binaryLogWasUsed = true;
                    }

                    if (LogMessageReceived != null)
                    {
                        LogMessageReceived(this, lea);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Prepares the log folder by renaming log files written on previous days to names containing their date.
        /// </summary>
        /// <param name="log4netConfigFile">The log4net configuration file.</param>
        public void PrepareLogFolder(string log4netConfigFile)
        {
            // Every failure, including a missing or malformed configuration file, is swallowed, so
            // logging start-up continues without renaming.
            try
            {
                //read log4net log file
                System.Xml.XmlDocument log4xml = new System.Xml.XmlDocument();
                // With no resolver, external entities or DTDs that the configuration file refers
                // to are not fetched.
                log4xml.XmlResolver = null;
                log4xml.Load(log4netConfigFile);

                //get xml document node
                System.Xml.XmlNode rootNode = log4xml.DocumentElement;

                //setup xpath-
                string selectQuery = "log4net/appender[@type='log4net.Appender.RollingFileAppender']";
                // When the root element is log4net itself, the appenders are its direct children.
                // Otherwise they sit under a log4net child of the root, such as a configuration
                // element.
                if (rootNode.Name.Equals("log4net", StringComparison.CurrentCultureIgnoreCase))
                {
                    selectQuery = "appender[ @type = 'log4net.Appender.RollingFileAppender']";
                }
                //get list of rolling file appenders
                System.Xml.XmlNodeList rootNodes = rootNode.SelectNodes(selectQuery);

                foreach (System.Xml.XmlNode n in rootNodes)
                {
                    //Get the important values
                    string fullFilename = n.SelectNodes("file")[0].Attributes["value"].Value;
                    string path = Path.GetDirectoryName(fullFilename);
                    string filename = Path.GetFileNameWithoutExtension(fullFilename);
                    // An appender without a datePattern element throws here. The outer catch then
                    // ends the loop, so the remaining appenders are not handled.
                    string datePattern = n.SelectSingleNode("datePattern/@value").Value;

                    //Handle well-named log files (created on other days)
                    try
                    {
                        // Number 0 stands for the base file itself, which gets no counter in its
                        // new name.
                        RollFile(fullFilename, filename, datePattern, 0);
                    }
                    catch (Exception)
                    {
                    }

                    //We need to find all sub-files that now have the same filename from previous days
                    System.Text.RegularExpressions.Regex regFiles = new System.Text.RegularExpressions.Regex(@".*\\" + filename.Replace(".", @"\.") + @"\.\d{1,5}\.log$");

                    // The wildcard finds candidates, and the regex keeps only numbered backups
                    // such as \app.3.log, with one to five digits after a backslash path
                    // separator.
                    var matchingFiles = Directory.GetFiles(path, filename + "*.log").Where(candidate => regFiles.IsMatch(candidate)).ToList();
                    foreach (string file in matchingFiles)
                    {
                        try
                        {
                            RollFile(file, filename, datePattern);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Rolls the given file into a new one with date and number at the end.
        /// </summary>
        /// <param name="fullFilename">The full filename.</param>
        /// <param name="number">The number.</param>
        /// <param name="basefilename"></param>
        /// <param name="datePattern"></param>
        public void RollFile(string fullFilename, string basefilename, string datePattern, int? number = null)
        {
            // A file that does not exist is left alone, and so is a file last written today.
            if (File.Exists(fullFilename))
            {
                FileInfo fi = new FileInfo(fullFilename);
                string path = fi.DirectoryName;
                string filenameWoExtension = Path.GetFileNameWithoutExtension(fullFilename);

                DateTime lastWriteTime = fi.LastWriteTime;
                if (!number.HasValue)
                {
                    //get the number from filename
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@".*\\" + basefilename.Replace(".", @"\.") + @"\.(\d{0,5})\.log$");

                    // Reads the backup number, e.g. 3 from ...\app.3.log. A path that does not
                    // match gives an empty group, Convert.ToInt32 then throws, and the callers
                    // catch that.
                    number = Convert.ToInt32(reg.Match(fullFilename).Groups[1].Value);
                }

                if (lastWriteTime.Date < DateTime.Today)
                {
                    //check if file can be moved or has to be renamed
                    string destname = Path.Combine(path, basefilename + lastWriteTime.ToString(datePattern));
                    // For example, base app, pattern _yyyyMMdd and number 3 give app_ plus the
                    // last-write date plus .3.log. Number 0 gives the same name without the .3.
                    string destnameWoNum = destname;

                    //Fix with number, if needed 
                    if (number > 0)
                        destname += string.Format(".{0}.log", number);
                    else
                        destname += ".log";

                    //Check if file already exists
                    if (!File.Exists(destname))
                    {
                        fi.MoveTo(destname);
                    }
                    else
                    {
                        int counter = 0;
                        string destnameWoNumIFF = destname;

                        //Create filename that does not exist
                        while (File.Exists(destnameWoNumIFF))
                        {
                            // On a name clash the number is dropped, and .error-0.log,
                            // .error-1.log and so on are tried until a free name is found.
                            destnameWoNumIFF = destnameWoNum + string.Format(".error-{0}.log", counter);
                            counter++;
                        }

                        fi.MoveTo(destnameWoNumIFF);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries one log event for LogHelper's own delegate type. It does not derive from EventArgs.
    /// </summary>
    public class LogMessageEventArgs
    {
        public string Logger { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Level { get; set; }
        public string LogMessage { get; set; }
        public string Exception { get; set; }
        public string Originalfilename { get; set; }
    }

    public class MemoryAppenderWithEvents : log4net.Appender.MemoryAppender
    {
        public event EventHandler Updated;

        /// <summary>
        /// Updated is raised synchronously inside log4net's append call, so handlers run on the
        /// thread that logged.
        /// </summary>
        protected override void Append(log4net.Core.LoggingEvent loggingEvent)
        {
            base.Append(loggingEvent);
            if (Updated != null)
            {
                Updated(this, new EventArgs());
            }
        }
    }
}
