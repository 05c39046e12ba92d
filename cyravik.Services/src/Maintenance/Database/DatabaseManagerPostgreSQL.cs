using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Index;
using Npgsql;

namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// The database manager for PostgreSQL (Npgsql): connection checks, running the create/update
    /// scripts, creating the database, and pg_dump/pg_restore for backups.
    /// </summary>
    public partial class DatabaseManagerPostgreSQL : DatabaseManager
    {
        public DatabaseManagerPostgreSQL(string connectionString, bool ignoreIndex = false)
            : base(DatabaseEngine.PostgreSQL_Native, connectionString, ignoreIndex)
        {
        }

        /// <summary>
        /// PostgreSQL keeps no full-text index of an older product version to transfer.
        /// </summary>
        public List<OldIndex> GetIndexInformation()
        {
            return new List<OldIndex>();
        }

        /// <summary>
        /// Runs one script on a new connection, using the administrative connection string when the
        /// entry asks for it. It returns true when errors occurred. The exception is thrown again
        /// only when raiseExceptions is set and the execute step failed.
        /// </summary>
        public bool ExecuteScriptEntry(DatabaseScriptEntry s, string apiGuid = null, string password = null, bool raiseExceptions = false)
        {
            bool hasErrors = false;
            Exception storedException = null;
            NpgsqlConnection caller;
            try
            {
                caller = new NpgsqlConnection(s.NeedsAdministrativeConnection
                    ? DatabaseInformation.Administrationconnectionstring
                    : DatabaseInformation.Connectionstring);
            }
            catch (Exception ex)
            {
                _log.Error(@"ExecuteScriptEntry PostgreSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | OPEN | " + s.Name, ex);
                return true;
            }

            try
            {
                caller.Open();
                using (var callerCmd = new NpgsqlCommand(ParseSqlCommand(s.Script, apiGuid, password), caller))
                {
                    //infinite timeout for long running queries (index rebuild)
                    callerCmd.CommandTimeout = 0;
                    callerCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error(@"ExecuteScriptEntry PostgreSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | EXECUTE | " + s.Name, ex);
                storedException = ex;
                hasErrors = true;
            }
            finally
            {
                if (caller.State == ConnectionState.Open)
                {
                    caller.Close();
                }
                caller.Dispose();
            }

            if (raiseExceptions && hasErrors && storedException != null)
            {
                throw storedException;
            }
            return hasErrors;
        }

        /// <summary>
        /// Drops the configured database when it exists and creates it anew, empty, owned by the
        /// configured user; the other sessions on it are ended first. False when this fails.
        /// </summary>
        public new bool CreateOrReplaceDatabase()
        {
            var builder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
            string databaseName = builder.Database;
            string quotedName = "\"" + databaseName.Replace("\"", "\"\"") + "\"";
            try
            {
                using (var cnn = new NpgsqlConnection(DatabaseInformation.Administrationconnectionstring))
                {
                    cnn.Open();
                    using (var cmd = new NpgsqlCommand("SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = @name AND pid <> pg_backend_pid();", cnn))
                    {
                        cmd.Parameters.AddWithValue("name", databaseName);
                        cmd.ExecuteNonQuery();
                    }
                    using (var cmd = new NpgsqlCommand("DROP DATABASE IF EXISTS " + quotedName + ";", cnn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    string owner = string.IsNullOrEmpty(builder.Username) ? string.Empty : " OWNER \"" + builder.Username.Replace("\"", "\"\"") + "\"";
                    using (var cmd = new NpgsqlCommand("CREATE DATABASE " + quotedName + owner + " ENCODING 'UTF8';", cnn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                NpgsqlConnection.ClearAllPools();
                return true;
            }
            catch (Exception ex)
            {
                _log.Error("Could not create database " + databaseName, ex);
                return false;
            }
        }

        /// <summary>
        /// Prepares pg_dump (custom format) for the configured database, without starting it. The
        /// password goes to the tool through PGPASSWORD.
        /// </summary>
        public Process InitializeBackupProcess(string binaryPath, string backupFilename, string backupTempFolder)
        {
            var builder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
            var startInfo = CreateToolStartInfo(binaryPath, "pg_dump", builder);
            startInfo.Arguments = string.Format("--format=custom --no-password --host={0} --port={1} --username={2} --file={3} {4}",
                QuoteArgument(builder.Host), builder.Port, QuoteArgument(builder.Username), QuoteArgument(backupFilename), QuoteArgument(builder.Database));
            return new Process { StartInfo = startInfo };
        }

        /// <summary>
        /// Prepares pg_restore of a pg_dump file into the configured database, without starting it.
        /// </summary>
        public Process InitializeRestoreProcess(string binaryPath, string backupFilename, string backupTempFolder)
        {
            var builder = new NpgsqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
            var startInfo = CreateToolStartInfo(binaryPath, "pg_restore", builder);
            startInfo.Arguments = string.Format("--no-owner --no-password --host={0} --port={1} --username={2} --dbname={3} {4}",
                QuoteArgument(builder.Host), builder.Port, QuoteArgument(builder.Username), QuoteArgument(builder.Database), QuoteArgument(backupFilename));
            return new Process { StartInfo = startInfo };
        }

        /// <summary>
        /// True when pg_dump and pg_restore are found in binaryPath (or on PATH when it is empty).
        /// </summary>
        public bool CheckDatabaseTools(string binaryPath)
        {
            return File.Exists(GetToolPath(binaryPath, "pg_dump")) && File.Exists(GetToolPath(binaryPath, "pg_restore"));
        }

        private static string GetToolPath(string binaryPath, string tool)
        {
            string fileName = PlatformHelper.IsLinux ? tool : tool + ".exe";
            if (string.IsNullOrEmpty(binaryPath))
            {
                return clsHelper.GetFullPath(fileName) ?? fileName;
            }
            return Path.Combine(binaryPath, fileName);
        }

        private static ProcessStartInfo CreateToolStartInfo(string binaryPath, string tool, NpgsqlConnectionStringBuilder builder)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = GetToolPath(binaryPath, tool),
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
            };
            if (!string.IsNullOrEmpty(binaryPath) && Directory.Exists(binaryPath))
            {
                startInfo.WorkingDirectory = binaryPath;
            }
            if (!string.IsNullOrEmpty(builder.Password))
            {
                startInfo.EnvironmentVariables["PGPASSWORD"] = builder.Password;
            }
            return startInfo;
        }

        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
