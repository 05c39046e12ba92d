using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace cyravik.Admin.Helpers
{
	/// <summary>
	/// Represents helper class for Logging
	/// </summary>
	public class LogHelper
	{
		/// <summary>
		/// Log pattern: date threadID level message
		/// </summary>
		private const string LOG_PATTERN = "%d [%t] %-5p %m%n";

		/// <summary>
		/// Creates a logger with the given name and logfile name. Configures Layout as well.
		/// </summary>
		/// <param name="loggerName">Name of the logger</param>
		/// <param name="logFileName">Log file name</param>
		/// <returns>An ILog none typed logger object.</returns>
		public static ILog CreateLogger(string loggerName, string logFileName)
		{
			// log4net components read their settings only in ActivateOptions, so the layout is
			// activated before the appender uses it.
			log4net.Layout.SerializedLayout layout = new SerializedLayout();
			layout.ActivateOptions();

			RollingFileAppender logfileAppender = new RollingFileAppender() { Name = loggerName, Layout = layout };
			logfileAppender.AppendToFile = true;
			logfileAppender.RollingStyle = RollingFileAppender.RollingMode.Date;
			logfileAppender.MaxSizeRollBackups = 4;
			logfileAppender.StaticLogFileName = true;
			logfileAppender.File = logFileName;

			// Must run after every property above is set, because the file is opened with these
			// settings.
			logfileAppender.ActivateOptions();

			Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
			Logger logger = (Logger)hierarchy.GetLogger(loggerName);
			logger.Level = log4net.Core.Level.Debug;
			// Each call adds another appender to the same named logger. DisposeLogger removes all
			// of them.
			logger.AddAppender(logfileAppender);

			return LogManager.GetLogger(loggerName);
		}

		/// <summary>
		/// Disposes the logger and its appenders
		/// </summary>
		/// <param name="loggerName">Name of the logger to be disposed</param>
		public static void DisposeLogger(string loggerName)
		{
			Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
			Logger logger = (Logger)hierarchy.GetLogger(loggerName);
			// The logger itself stays in the repository; only its appenders are detached.
			logger.RemoveAllAppenders();
		}

		#region RollFile due to existing files from previous loggers

		/// <summary>
		/// Load log4net config file and rolls older files to older naming scheme
		/// </summary>
		/// <param name="log4netConfigFile"></param>
		public static void PrepareLogFolder(string log4netConfigFile)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(log4netConfigFile);
				XmlNode root = doc.DocumentElement;
				string selectionString = "log4net/appender[@type='log4net.Appender.RollingFileAppender']";
				// When the config file's root is <log4net> itself, appenders are direct children.
				// Otherwise log4net must be a child of the root element.
				if (root.Name.Equals("log4net", StringComparison.CurrentCultureIgnoreCase))
				{
					selectionString = "appender[ @type = 'log4net.Appender.RollingFileAppender']";
				}

				XmlNodeList rollingFileAppenders = root.SelectNodes(selectionString);
				foreach (XmlNode rollingFileAppender in rollingFileAppenders)
				{
					// An appender without a file or datePattern element throws here. The outer
					// catch then skips every remaining appender.
					string logfilePath = rollingFileAppender.SelectNodes("file")[0].Attributes["value"].Value;
					string directory = Path.GetDirectoryName(logfilePath);
					string basefilename = Path.GetFileNameWithoutExtension(logfilePath);

					string datePattern = rollingFileAppender.SelectSingleNode("datePattern/@value").Value;

					try
					{
						// The active file gets number 0, so it is renamed without a roll number.
						RollFile(logfilePath, basefilename, datePattern, 0);
					}
					catch (Exception ex)
					{
						//no use writing to log, since it might be locked any time
					}

					// Matches numbered backups such as "name.3.log" (1 to 5 digits). The backslash
					// before the name means only Windows-style paths match.
					Regex regFiles = new Regex(@".*\\" + basefilename.Replace(".", "\\.") + @"\.\d{1,5}\.log$");
					List<string> lstFiles = Directory.GetFiles(directory, basefilename + "*.log").Where(path => regFiles.IsMatch(path)).ToList();

					foreach (string filename in lstFiles)
					{
						try
						{
							// Each file has its own try, so one locked file does not stop the
							// rest.
							RollFile(filename, basefilename, datePattern);
						}
						catch (Exception ex)
						{
							//no use writing to log, since it might be locked any time
						}
					}
				}
			}
			catch (Exception)
			{
				//ignore, no use to log
			}
		}

		/// <summary>
		/// Roll a file name to the target name with <paramref name="datePattern"/> and (optionally) a roll <paramref name="number"/>. If <paramref name="number"/> is <c>null</c> the number will be extracted from the file name
		/// </summary>
		/// <param name="fullFilename">The full file name (path and filename)</param>
		/// <param name="basefilename">The base file name (filename only; without path or file extension; might include dots inside the filename)</param>
		/// <param name="datePattern">Date pattern for renaming</param>
		/// <param name="number">The roll number (optional)</param>
		public static void RollFile(string fullFilename, string basefilename, string datePattern, int? number = null)
		{
			if (File.Exists(fullFilename))
			{
				FileInfo logfile = new FileInfo(fullFilename);
				string directory = logfile.DirectoryName;
				string originalFilename = Path.GetFileNameWithoutExtension(fullFilename);
				DateTime lastWriteTime = logfile.LastWriteTime;

				if (!number.HasValue)
				{
					Regex regFiles = new Regex(@".*\\" + basefilename.Replace(".", "\\.") + @"\.(\d{0,5})\.log$");
					// A path that does not match, or has no digits, yields an empty group, and
					// Convert.ToInt32 then throws FormatException.
					number = Convert.ToInt32(regFiles.Match(fullFilename).Groups[1].Value);
				}

				// Only files last written before today are renamed; today's files stay in place.
				if (lastWriteTime.Date < DateTime.Today)
				{
					// The date pattern is appended directly to the base name, so the pattern must
					// include its own separator.
					string renamedLogFilename = Path.Combine(directory, basefilename + lastWriteTime.ToString(datePattern));
					string targetFilename = renamedLogFilename;

					if (number > 0)
					{
						// A number above 0 gives "<base><date>.N.log"; 0 gives "<base><date>.log".
						renamedLogFilename = renamedLogFilename + string.Format(".{0}.log", number);
					}
					else
					{
						renamedLogFilename = renamedLogFilename + ".log";
					}

					if (!File.Exists(renamedLogFilename))
					{
						logfile.MoveTo(renamedLogFilename);
					}
					else
					{
						// On a name clash the counter keeps increasing until a probed name is
						// absent on disk.
						int tries = 0;
						string errorFilename = targetFilename;
						while (File.Exists(errorFilename))
						{
							errorFilename = targetFilename + string.Format(".error-{0}.log", tries);
							tries++;
						}
						logfile.MoveTo(errorFilename);
					}
				}
			}
		}

		#endregion
	}
}
