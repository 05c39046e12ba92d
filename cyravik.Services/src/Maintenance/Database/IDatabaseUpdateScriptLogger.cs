/*
 * Logging contract for database update scripts at four levels: info, warning, error and debug.
 * Each level has a plain and a format-string overload, and errors can also carry an exception.
 */
using System;

namespace cyravik.Services.Maintenance.Database
{
    public interface IDatabaseUpdateScriptLogger
    {
        void Info(string message);
        void InfoFormat(string message, params object[] args);
        void Error(string message);
        void Error(string message, Exception ex);
        void ErrorFormat(string message, params object[] args);
        void Warn(string message);
        void WarnFormat(string message, params object[] args);
        void Debug(string message);
        void DebugFormat(string message, params object[] args);
    }
}
