using System;
using System.IO;
using System.Reflection;

namespace cyravik.SystemLink.ODBC
{
    /// <summary>
    /// Appends timestamped lines to log/cyravik.SystemLink.ODBC.log beside the executing assembly.
    /// </summary>
    public static class clsLogger
    {
        /// <summary>
        /// Writes an info message to the log
        /// </summary>
        /// <param name="infoMessage"></param>
        public static void LogInfo(string infoMessage)
        {
            // Level labels are padded to seven characters so messages line up in the log.
            WriteLogMessage("INFO   ", infoMessage);
        }
        /// <summary>
        /// Writes an error message to the log
        /// </summary>
        /// <param name="errorMessage"></param>
        public static void LogError(string errorMessage)
        {
            WriteLogMessage("ERROR  ", errorMessage);
        }
        /// <summary>
        /// Writes a warning to the log
        /// </summary>
        /// <param name="warnMessage"></param>
        public static void LogWarning(string warnMessage)
        {
            WriteLogMessage("WARNING", warnMessage);
        }
        private static void WriteLogMessage(string logMode, string messageText)
        {
            try
            {
                // Uses the executing assembly, not the caller, so the log always sits beside this
                // plug-in.
                string strAssemblyFile = Assembly.GetExecutingAssembly().Location;
                string strDir = Path.GetDirectoryName(strAssemblyFile);
                DirectoryInfo oDir = new DirectoryInfo(Path.Combine(strDir, "log"));
                if (!oDir.Exists) oDir.Create();

                string strLogFile = Path.Combine(oDir.FullName, "cyravik.SystemLink.ODBC.log");
                // The file is opened in append mode and closed after each line, so no handle is
                // held between messages.
                using (StreamWriter objStreamWriter = new StreamWriter(strLogFile, true))
                {
                    // Example line: "05.03.2024 14:07:09 - INFO   : Connection open!".
                    objStreamWriter.WriteLine(string.Format("{0} - {1}: {2}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), logMode, messageText));
                }
            }
            catch (Exception)
            {
                // Logging failures are ignored
            }
        }
    }
}
