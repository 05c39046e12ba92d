/*
 * Manages a local PostgreSQL cluster that runs as a Windows service. It creates the data and log
 * folders, sets their access rights, runs pg_ctl initdb and pg_ctl register, starts and stops the
 * service, and backs up, upgrades and analyzes the cluster with pg_dumpall, pg_upgrade and
 * vacuumdb. The public workflows InstallDatabaseService, BackupOldDatabaseCluster,
 * UpgradeDatabaseService and the public OptimizeCluster chain these helpers as guarded steps, and
 * each step runs only while a shared boolean is still true. Progress goes out through an
 * AdminInformationEventArgs callback, which falls back to ServerEventsManager when none is given.
 * Tools that need the database account's identity run under a token from
 * ImpersonationHelper.LogonUser, and the password reaches them through a temporary file that a
 * finally block deletes or through an environment variable. The only state shared between methods
 * is the static logger; everything else travels in parameters and on disk.
 */
using AdminInformationEventMessageType = cyravik.Contract.Common.GlobalInformationEventMessageType;
using AdminInformationEventOperationType = cyravik.Contract.Common.GlobalInformationEventOperationType;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using log4net;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Security.AccessControl;
using cyravik.Admin.Data;
using cyravik.Admin.Logic.DatabaseConnections;
using cyravik.AdminContract.Common;
using cyravik.Admin.Common;
using cyravik.Admin.Events;

namespace cyravik.Admin.Helpers
{
    public static class PostgresHelper
    {
        #region private vars

        /// <summary>
        /// Single logger that every method here uses under the name cyravik.Admin. It is the only
        /// static state the class holds, so when a workflow reports just true or false, the log is
        /// the main record of how far a step got and why it stopped.
        /// </summary>
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");

        #endregion

        #region service-functions

        /// <summary>
        /// Deletes the named Windows service through the Service wrapper. It returns false only for
        /// a null or empty name. Every other outcome is either true or an exception, because a
        /// ServiceErrorCodes value other than Success becomes a ServiceControlException that the
        /// catch below logs and rethrows. Callers that must go on after a failed delete, as
        /// UpgradeDatabaseService does, wrap the call in their own try.
        /// </summary>
        private static bool UninstallService(string serviceName)
        {
            bool b_Ret = false;

            if (!string.IsNullOrEmpty(serviceName))
            {
                try
                {
                    ServiceErrorCodes enuErrorCodes;

                    // The wrapper is disposed before its result is inspected, so the service
                    // handle is released even when the next line turns a failure code into an
                    // exception.
                    using (Service ob = new Service(serviceName))
                        enuErrorCodes = ob.Delete();

                    // Both the numeric code and its enum name go into the exception, so the log
                    // entry written by the catch below records the exact failure value.
                    if (enuErrorCodes != ServiceErrorCodes.Success)
                        throw new Exceptions.ServiceControlException("UninstallService", Exceptions.MessagesResources.ServiceControlException_StartService, (int)enuErrorCodes, enuErrorCodes.ToString());

                    b_Ret = true;

                    _log.Info("Service " + serviceName + " was uninstalled successfully.");
                }
                catch (Exception exc)
                {
                    _log.Error("Error while uninstalling servcie  " + serviceName + ". Details:", exc);
                    // A bare throw keeps the original stack trace. The log line above is the only
                    // record this method makes of the failure before the caller receives it.
                    throw;
                }
            }

            return b_Ret;
        }

        /// <summary>
        /// Installs a fresh cluster as a service on a background Task and returns that Task already
        /// started. The caller gets no boolean; success and failure are reported only through
        /// information events. Steps run in a fixed order: Windows account, folders, rights,
        /// initdb, service registration, service start, and finally storing a connection string
        /// named Default. Once a step returns false, every later step is skipped and a single error
        /// event is sent.
        /// </summary>
        public static Task InstallDatabaseService(string pathToPgCtl, string serviceName, string username, string password, string directory, int port, Action<AdminInformationEventArgs> informationAction, AdminUserSession userSession)
        {
            #region Event handling

            // When no callback is supplied, this fallback fills in ProductType, MessageType and
            // OperationType only where the sender left them empty, then forwards the event to
            // ServerEventsManager. Explicit values, such as an ERROR message type, therefore
            // survive.
            if (informationAction == null)
            {
                informationAction = (info) =>
                {
                    if (!info.ProductType.HasValue)
                    {
                        info.ProductType = dvProductType.Database;
                    }
                    if (!info.MessageType.HasValue)
                    {
                        info.MessageType = AdminInformationEventMessageType.INFO;
                    }
                    if (!info.OperationType.HasValue)
                    {
                        info.OperationType = AdminInformationEventOperationType.INSTALL;
                    }
                    ServerEventsManager.Instance.SendInformation(info);
                };
            }

            // Every event in this method passes through this wrapper. It stamps INSTALL when no
            // operation type is set, writes the message key to the debug log and hands the event
            // to informationAction, which is either the supplied callback or the fallback above.
            Action<AdminInformationEventArgs> sendInformation = (info) =>
            {
                if (!info.OperationType.HasValue)
                {
                    info.OperationType = AdminInformationEventOperationType.INSTALL;
                }
                _log.Debug(info.Message);
                informationAction(info);
            };
            #endregion

            // info: this is needed to create a new thread so win-form does not stop responding
            Task task = new Task(() =>
            {
                #region Installation
                bool result = true;

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_STEP_SET_ACCOUNT" });
                    // Creates the local Windows account that later receives rights on the cluster
                    // folder, runs initdb under impersonation and serves as the service logon.
                    // Every later step assumes this account and its password exist.
                    result &= AccountManagementHelper.CreateLocalWindowsAccount(username, password, username, "Superuser for cyravik.DatabaseService", false, true);
                }

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_STEP_CREATE_DIRECTORIES" });
                    // DATA and LOGS are fixed subfolder names that SetClusterDirectoryRights,
                    // CreateCluster and RegisterService below also use. Changing one here without
                    // the others would point initdb and the service at different folders.
                    result &= MakeClusterDirectory(directory, "DATA", "LOGS");
                }

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_STEP_SET_RIGHTS" });
                    // Rights are applied to the parent of the path passed in. Passing
                    // directory\DATA therefore covers the whole cluster folder, LOGS included.
                    result &= SetClusterDirectoryRights(Path.Combine(directory, "DATA"), username, "nobody");
                }

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_STEP_CREATE_DATABASE" });
                    // The same password serves initdb for the database superuser and the Windows
                    // logon for impersonation, so the Windows account and the PostgreSQL role
                    // share one password. If postgresql.conf already exists, this step only
                    // rewrites the port.
                    result &= CreateCluster(pathToPgCtl, username, password, directory, "DATA", "LOGS", port);
                }

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_STEP_REGISTER_SERVICE" });
                    // Registers pg_ctl as a Windows service named serviceName that points at DATA
                    // and runs as the new account. If a service with that exact ServiceName
                    // already exists, it returns true without changing anything.
                    result &= RegisterService(pathToPgCtl, serviceName, username, password, directory, "DATA");
                }

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_STEP_START_SERVICE" });
                    // StartService looks the service up by DisplayName, not ServiceName, so this
                    // succeeds only when a service shows serviceName as its display name. With no
                    // match it returns false, and the install ends with the error event.
                    result &= StartService(serviceName);
                }

                if (result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_MESSAGE_INSTALL_SUCCESSFUL" });
                    result &= StartService(serviceName);

                    // Build connection string
                    string connectionString = $"SERVER=localhost;" +
                        $"PORT={port};" +
                        "PROTOCOL=3;" +
                        "DATABASE=cyravik;" +
                        $"USER ID={username};" +
                        $"PASSWORD={password};" +
                        "SSLMODE=Disable;" +
                        "TIMEOUT=15;" +
                        "SEARCHPATH=;" +
                        "POOLING=True;" +
                        "MINPOOLSIZE=1;" +
                        "MAXPOOLSIZE=75;" +
                        "COMMANDTIMEOUT=60;" +
                        "ENLIST=False;" +
                        "INTEGRATED SECURITY=False";

                    // Check if there is already a database connection
                    var currentDbConnection = BusinessDatabaseConnections.GetDatabaseConnections().ToList().FirstOrDefault(c => c.ConnectionName.Equals("Default", StringComparison.InvariantCultureIgnoreCase));

                    // If a Default entry exists, its engine and connection string are first saved
                    // as a new entry named Backup_Default_ plus a local timestamp. The Default
                    // entry is then edited in place to the PostgreSQL string, so it keeps its
                    // GUID. Without a Default entry, a new one is added. The string built above
                    // targets localhost on the install port and database cyravik with the new
                    // account's credentials, and pools between 1 and 75 connections.
                    if (currentDbConnection != null)
                    {
                        _log.WarnFormat("Found existing connectionstring. Create Backup of connection string.");
                        BusinessDatabaseConnections.AddDatabaseConnection(
                            new DatabaseConnection()
                            {
                                ConnectionDatabaseEngine = currentDbConnection.ConnectionDatabaseEngine,
                                ConnectionGuid = Guid.NewGuid(),
                                ConnectionName = $"Backup_Default_{DateTime.Now.ToString("yyyyMMddhhmmss")}",
                                ConnectionString = currentDbConnection.ConnectionString
                            }
                        );

                        // The backup entry is added before these assignments, so the old values
                        // are stored under the backup name before the Default entry is
                        // overwritten. Only the edit takes the userSession passed to
                        // InstallDatabaseService; both add calls take no session.
                        currentDbConnection.ConnectionString = connectionString;
                        currentDbConnection.ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL;
                        BusinessDatabaseConnections.EditDatabaseConnection(currentDbConnection, userSession);
                    }
                    else
                    {
                        BusinessDatabaseConnections.AddDatabaseConnection(
                            new DatabaseConnection()
                            {
                                ConnectionDatabaseEngine = dvDatabaseEngine.PostgreSQL,
                                ConnectionGuid = Guid.NewGuid(),
                                ConnectionName = "Default",
                                ConnectionString = connectionString
                            }
                        );
                    }
                }
                else
                {
                    // The same error key is sent whichever step failed. The failing step is
                    // recorded only in the log that step's helper wrote.
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_INSTALL_ERROR_INSTALL_DATABASE_SERVICE" });
                }
                #endregion
            });

            // The Task was created without being started, so this call is what runs the
            // installation on a thread-pool thread. Exceptions thrown inside it, for example by
            // the connection store, are captured on the returned Task and do not reach this caller
            // directly.
            task.Start();

            return task;
        }


        /// <summary>
        /// make cluster structure
        /// </summary>
        public static bool MakeClusterDirectory(string clusterDirectory, string clusterRelDataDirectory, string clusterRelLogDirectory)
        {
            // Makes sure clusterDirectory and its data and log subfolders exist, and returns false
            // only when a file-system call throws. If the main folder is new, all three folders
            // are created. If it exists, a missing data folder is created and an empty one is
            // accepted. A non-empty data folder is taken as an existing cluster and the method
            // returns true at once, without checking the log folder.
            try
            {

                // The subfolder arguments are relative names: Path.Combine("C:\DB", "DATA") gives
                // C:\DB\DATA. If the second argument were a rooted path, Path.Combine would return
                // it unchanged and the folders would land outside clusterDirectory.
                string _dataSubDirectory = Path.Combine(clusterDirectory, clusterRelDataDirectory);
                string _logSubDirectory = Path.Combine(clusterDirectory, clusterRelLogDirectory);
                if (!Directory.Exists(clusterDirectory))
                {
                    Directory.CreateDirectory(clusterDirectory);
                    _log.Info("clustermaindirectory (" + clusterDirectory + ") created.");

                    Directory.CreateDirectory(_dataSubDirectory);
                    _log.Info("clusterdatadirectory (" + _dataSubDirectory + ") created.");

                    Directory.CreateDirectory(_logSubDirectory);
                    _log.Info("clusterlogdirectory (" + _logSubDirectory + ") created.");
                }
                else
                {
                    _log.Info("clustermaindirectory already exists:" + _dataSubDirectory);
                    _log.Info("checking clusterdatadirectory:" + _dataSubDirectory);
                    if (!Directory.Exists(_dataSubDirectory))
                    {
                        Directory.CreateDirectory(_dataSubDirectory);
                        _log.Info("clusterdatadirectory (" + _dataSubDirectory + ") created.");
                    }
                    else
                    {
                        _log.Warn("clusterdatadirectory already exists");
                        // DirectoryIsEmpty also returns false when counting fails, so a data
                        // folder that cannot be read takes the non-empty branch and is accepted as
                        // an existing cluster.
                        if (DirectoryIsEmpty(_dataSubDirectory))
                            _log.Info("clusterdatadirectory is empty");
                        else
                        {
                            _log.Warn("clusterdatadirectory not empty: " + _dataSubDirectory);
                            _log.Info("creating cluster using existing datadirectory");
                            // Early return: the log folder is not checked or created on this path,
                            // whether it exists or not.
                            return true;
                        }
                    }
                    _log.Info("checking clusterlogdirectory:" + _logSubDirectory);
                    if (!Directory.Exists(_logSubDirectory))
                    {
                        Directory.CreateDirectory(_logSubDirectory);
                        _log.Info("clusterlogdirectory (" + _logSubDirectory + ") created.");
                    }
                    else
                    {
                        _log.Info("clusterlogdirectory already exists");
                    }

                }
            }
            catch (Exception e)
            {
                _log.Error("error creating clusterdirectories...", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves a cluster folder to a new path, optionally while impersonating the given Windows
        /// account, then repoints the write-ahead log link inside DATA to the moved LOGS folder. If
        /// either path is null or empty, or the source folder does not exist, it touches nothing
        /// and returns false. Any exception during the move or relinking is logged and also gives
        /// false.
        /// </summary>
        public static bool RenameClusterDirectory(string clusterDirectory, string newClusterDirectory, bool impersonate = false, string username = null, string password = null)
        {
            bool result = false;



            if (!String.IsNullOrEmpty(clusterDirectory) && !String.IsNullOrEmpty(newClusterDirectory) && Directory.Exists(clusterDirectory))
            {
                try
                {
                    if (impersonate)
                    {
                        SafeTokenHandle handle;
                        // usage of username, domain ("."="current domain) and password
                        ImpersonationHelper.LogonUser(username, ".", password, (int)ImpersonationHelper.LogonType.LOGON32_LOGON_INTERACTIVE, (int)ImpersonationHelper.LogonProvider.LOGON32_PROVIDER_DEFAULT, out handle);
                        _log.Info("Impersonating cluster renaming with user:" + username);
                        // The impersonation context is undone when the using block ends, so only
                        // the move and relink run as the given account. The token comes from
                        // LogonUser with "." as the domain, meaning the local machine.
                        using (System.Security.Principal.WindowsIdentity.Impersonate(handle.DangerousGetHandle()))
                        {
                            // Extrahiere Verzeichnis-Umbenennungslogik in interne Funktion
                            InternalRenameClusterDirectory(clusterDirectory, newClusterDirectory);
                        }
                    }
                    else
                    {
                        // Extrahiere Verzeichnis-Umbenennungslogik in interne Funktion
                        InternalRenameClusterDirectory(clusterDirectory, newClusterDirectory);
                    }
                    result = true;
                }
                catch (Exception e)
                {
                    result = false;
                    // When the move fails, the case where the target already exists is logged on
                    // its own line before the exception, which helps tell a leftover folder apart
                    // from other causes.
                    if (Directory.Exists(newClusterDirectory))
                    {
                        _log.Error("error  (" + newClusterDirectory + ") already exists");
                    }
                    _log.Error("error renaming clusterdirectory...", e);
                }
            }
            return result;

            // Local function. It works on its own parameters but logs the captured
            // clusterDirectory and newClusterDirectory; both callers above pass the same values,
            // so the log matches what was moved.
            void InternalRenameClusterDirectory(string _clusterDirectory, string _newClusterDirectory)
            {
                Directory.Move(_clusterDirectory, _newClusterDirectory);
                _log.Info("clustermaindirectory (" + clusterDirectory + ") renamed to " +
                                        newClusterDirectory + ".");

                // We need to support a new PostgreSql directory naming convention

                // PostgreSql <10.x
                string linkToXlog = Path.Combine(_newClusterDirectory, "DATA", "pg_xlog");
                // PostgreSql >=10.x
                string linkToWal = Path.Combine(_newClusterDirectory, "DATA", "pg_wal");

                // On some linked volumes we detected an error. Following workaround should prevent that error.
                if (Directory.Exists(linkToXlog))
                {
                    // Directory.Exists is also true for a junction or symbolic link to a folder,
                    // and a non-recursive Directory.Delete removes the link itself, not the log
                    // files it points to. A new junction to LOGS under the new path then replaces
                    // it. For example, after moving C:\DB to C:\DB_11, C:\DB_11\DATA\pg_xlog
                    // becomes a junction to C:\DB_11\LOGS. Only one name is handled: pg_xlog is
                    // checked first, and pg_wal only when pg_xlog is absent.
                    string targetDirectory = Path.Combine(_newClusterDirectory, "LOGS");

                    Directory.Delete(linkToXlog);
                    _log.Info("clustermaindirectory (" + newClusterDirectory + ") deleted old log directory link.");

                    JunctionPointHelper.Create(linkToXlog, targetDirectory, true);
                    _log.Info("clustermaindirectory (" + newClusterDirectory + ") created new log directory link.");
                }
                else if (Directory.Exists(linkToWal))
                {
                    // The same relinking for the pg_wal name. This branch is reached only when no
                    // pg_xlog folder or link exists under DATA.
                    string targetDirectory = Path.Combine(_newClusterDirectory, "LOGS");

                    Directory.Delete(linkToWal);
                    _log.Info("clustermaindirectory (" + newClusterDirectory + ") deleted old log directory link.");

                    JunctionPointHelper.Create(linkToWal, targetDirectory, true);
                    _log.Info("clustermaindirectory (" + newClusterDirectory + ") created new log directory link.");
                }
            }
        }

        /// <summary>
        /// create database-cluster
        /// </summary>
        /// <param name="binaryPath">
        /// directory of binaries (executables)
        /// </param>
        /// <param name="username">
        /// username for pgdba
        /// </param>
        /// <param name="password">
        /// password for pgdba
        /// </param>
        /// <param name="clusterPath">
        /// directory of cluster
        /// </param>
        /// <param name="clusterRelDataPath">
        /// directory-name of data to be stored in cluster
        /// </param>
        /// <param name="clusterRelLogPath">
        /// directory-name of logfiles to be stored in cluster
        /// </param>
        /// <param name="port">
        /// port for the service
        /// </param>
        public static bool CreateCluster(string binaryPath, string username, string password, string clusterPath, string clusterRelDataPath, string clusterRelLogPath, int port)
        {
            // Runs pg_ctl initdb as the database account to create a cluster in
            // clusterPath\clusterRelDataPath with its write-ahead logs in the log folder, then
            // writes the port into postgresql.conf. If that file already exists, initdb is skipped
            // and only the port is written. result becomes true once the pg_ctl process has
            // exited, whatever its exit code. It stays false only when preparing or launching
            // throws, and a failed port write also makes it false.
            string _dataSubDirectory = Path.Combine(clusterPath, clusterRelDataPath);
            string _logSubDirectory = Path.Combine(clusterPath, clusterRelLogPath);
            bool result = false;

            //write password to tempfile
            string _passwordFile = Path.Combine(clusterPath, new Guid().ToString() + ".tmp");
            // The outer try only guarantees that the password file is deleted. It has no catch, so
            // the inner try is what turns preparation errors into a logged false.
            try
            {
                try
                {
                    // The password file is written as ASCII with no trailing newline, so initdb's
                    // --pwfile option reads exactly the password. The file sits directly inside
                    // clusterPath, which must already exist at this point.
                    using (var passwordWriter = new StreamWriter(_passwordFile, false, System.Text.Encoding.ASCII))
                    {
                        passwordWriter.Write(password);
                        passwordWriter.Flush();
                        passwordWriter.Close();
                    }

                    // We check if database has been created
                    if (File.Exists(Path.Combine(_dataSubDirectory, "postgresql.conf")))
                    {
                        _log.Info("PostgreSQL cluster directory and config file found. Skip creating cluster.");
                        // Returning here still runs the outer finally, so the password file is
                        // removed. The access rule and the admin-group membership below are never
                        // applied on this path.
                        return WritePGConfigPort(clusterPath, clusterRelDataPath, port);
                    }


                    //set permissions for password-file
                    FileSecurity fi = File.GetAccessControl(_passwordFile);

                    // Set the new access settings.
                    FileSystemAccessRule _filerule = new FileSystemAccessRule(username,
                                                                                FileSystemRights.FullControl,
                                                                                AccessControlType.Allow);
                    // Adds an explicit FullControl allow rule for the database account to the
                    // file's ACL. initdb runs as that account and has to read the file while
                    // impersonated.
                    fi.AddAccessRule(_filerule);
                    File.SetAccessControl(_passwordFile, fi);

                    try
                    {

                        // The account joins the local Administrators group only for the initdb
                        // run. The finally below removes it again even when initdb throws, and
                        // also attempts removal if this add call itself throws.
                        AccountManagementHelper.AddAccountToLocalAdminGroup(username);
                        string pathToExe = binaryPath + "\\pg_ctl.exe";
                        // pg_ctl passes the -o string on to initdb. -A md5 sets password
                        // authentication, -E UNICODE sets the encoding, -X puts the write-ahead
                        // logs in the log folder, -U names the superuser after the Windows
                        // account, and --pwfile reads its password. The inner quotes are doubled
                        // so paths with spaces survive both levels of parsing: for C:\DB the
                        // string contains -D "C:\DB\DATA" and -X ""C:\DB\LOGS"".
                        string parms = " initdb -D \"" + _dataSubDirectory + "\" -o \"-A md5 -E UNICODE -X \"\"" + _logSubDirectory + "\"\" -U " + username + " --pwfile=\"\"" + _passwordFile + "\"\" \"";

                        _log.Info("Trying to initialize cluster with following command:" + pathToExe + parms);

                        SafeTokenHandle handle;

                        ImpersonationHelper.LogonUser(username, ".", password,
                          (int)ImpersonationHelper.LogonType.LOGON32_LOGON_INTERACTIVE, (int)ImpersonationHelper.LogonProvider.LOGON32_PROVIDER_DEFAULT, out handle);

                        _log.Info("Impersonating cluster creation with user:" + username);

                        // Everything inside this block runs under the database account's token.
                        // LoadUserProfile makes the started process load that account's user
                        // profile.
                        using (WindowsIdentity.Impersonate(handle.DangerousGetHandle()))
                        {
                            ProcessStartInfo startInfo = new ProcessStartInfo();
                            startInfo.FileName = pathToExe;
                            startInfo.WorkingDirectory = binaryPath;
                            startInfo.CreateNoWindow = true;
                            startInfo.LoadUserProfile = true;
                            startInfo.UseShellExecute = false;
                            startInfo.RedirectStandardOutput = true;
                            startInfo.RedirectStandardInput = true;
                            startInfo.RedirectStandardError = true;
                            startInfo.Arguments = parms;
                            _log.Info("Starting Initialization:" + startInfo.FileName + startInfo.Arguments);

                            using (Process process = Process.Start(startInfo))
                            {

                                // Error output is logged at Error level only when it contains
                                // visible text. Standard output is always logged at Info, even
                                // when empty.
                                using (StreamReader stderror = process.StandardError)
                                {
                                    string result_text = stderror.ReadToEnd();
                                    if (!string.IsNullOrWhiteSpace(result_text))
                                    {
                                        _log.Error(result_text);
                                    }
                                }

                                using (StreamReader reader = process.StandardOutput)
                                {
                                    string result_text = reader.ReadToEnd();
                                    _log.Info(result_text);
                                }

                                process.WaitForExit();

                                // The exit code is logged but not tested; result is set to true on
                                // the next line whatever its value.
                                _log.Info("Database cluster initialization completed with code:" + process.ExitCode.ToString());
                            }


                            result = true;
                        }

                    }
                    catch (Exception e)
                    {

                        _log.Error("error creating cluster", e);
                    }

                    finally
                    {
                        AccountManagementHelper.RemoveAccountFromLocalAdminGroup(username);
                    }
                }
                catch (Exception e)
                {

                    _log.Error("error while preparing cluster creation", e);
                }
            }
            finally
            {
                // Delete temporary file regardless of result
                if (File.Exists(_passwordFile)) File.Delete(_passwordFile);
            }

            if (result)
            {
                // The port is written only after an initdb launch that did not throw. If this
                // write fails, the whole result becomes false even though the cluster now exists
                // on disk.
                result = WritePGConfigPort(clusterPath, clusterRelDataPath, port);
            }

            return result;

        }


        /// <summary>
        /// check, if service is installed
        /// </summary>
        /// <param name="serviceName">
        /// (display-)name of the service
        /// </param>
        /// <returns>
        /// result as a boolean-value
        /// </returns>
        public static bool IsServiceInstalled(string serviceName)
        {
            // Compares ServiceName, the service's key name, using exact, case-sensitive ordinal
            // comparison; display names are not considered. StartService, EnsureRunningService and
            // RestartService, by contrast, match on DisplayName. A null name never matches, so it
            // returns false.
            ServiceController[] services = ServiceController.GetServices();

            foreach (ServiceController service in services)
            {
                if (service.ServiceName == serviceName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// check, if service is running
        /// </summary>
        /// <param name="servicename">
        /// (display-)name of the service
        /// </param>
        /// <returns>
        /// result as a boolean-value
        /// </returns>
        public static bool EnsureRunningService(string servicename)
        {
            // Returns the status test for the first service whose display name matches exactly. A
            // name that matches nothing also returns false, the same as a stopped service, so
            // callers cannot tell the two cases apart.
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                if (sc.DisplayName == servicename)
                    return sc.Status == ServiceControllerStatus.Running;
            }
            return false;

        }
        /// <summary>
        /// restart a windows-service
        /// </summary>
        /// <param name="servicename">
        /// (display-)name of the service
        /// </param>
        /// <returns>
        /// void
        /// </returns>
        public static void RestartService(string servicename)
        {
            // Restarts every service with the given display name, one after another. WaitForStatus
            // has no timeout here, so the call blocks until each service reaches Stopped.
            // Exceptions from Stop or Start are not caught and reach the caller.
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                if (sc.DisplayName == servicename)
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    sc.Start();
                }
            }
        }

        public static void TerminateService(string servicename, bool wait = false)
        {
            // The controller is built directly from the name and disposed at the end. A stop is
            // requested only when the service is not already Stopped. Without wait, the method
            // returns as soon as the request is sent, so the service may still be stopping. A
            // missing service or a timeout is swallowed, so callers get no sign of failure.
            using (ServiceController sc = new ServiceController(servicename))
            {
                try
                {
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {
                        sc.Stop();
                        if (wait) // only wait when it's required
                        {
                            sc.WaitForStatus(ServiceControllerStatus.Stopped);
                        }
                    }
                }
                catch (System.ServiceProcess.TimeoutException) { } // TimeoutException might occur if service is not responding. In this case you need to kill process using Taskmanager.
                catch (System.InvalidOperationException) { } // InvalidOperationException might occur if service not be found
            }
        }

        /// <summary>
        /// start a windows-service
        /// </summary>
        /// <param name="serviceName">
        /// (display-)name of the service
        /// </param>
        /// <returns>
        /// result as a boolean-value
        /// </returns>
        public static bool StartService(string serviceName)
        {
            // Finds the first service by display name and starts it, unless it is already Running,
            // in which case it returns true at once. After Start it waits up to 20 seconds for
            // Running; a timeout or other wait error is only logged, and the status check that
            // follows decides the result. A Running service gets a further fixed 3-second pause
            // before true is returned. No matching service, a Start exception or any status other
            // than Running all give false.
            try
            {
                foreach (ServiceController sc in ServiceController.GetServices())
                {
                    if (sc.DisplayName == serviceName)
                    {
                        // Check if service already started
                        if (sc.Status == ServiceControllerStatus.Running)
                        {
                            _log.Info("Service is running already. Skip service startup");
                            return true;
                        }

                        sc.Start();

                        _log.Info("service: " + serviceName + " started.");

                        // Starting database usually takes 3-5 seconds.
                        sc.Refresh();
                        _log.Info("service start pending");

                        try
                        {
                            // TimeSpan(0, 0, 20) is 20 seconds. The error message below states the
                            // same number as text, so both must change together.
                            sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 20));
                        }
                        catch (System.ServiceProcess.TimeoutException toex)
                        {
                            _log.Debug("timeout while waiting for service '" + serviceName + "' to start. details:", toex);
                        }
                        catch (Exception exc)
                        {
                            _log.Error("unexpected error while starting service '" + serviceName + "'", exc);
                        }


                        // Status reads the controller's cached value, which WaitForStatus
                        // refreshes while it polls. After a timeout it may show StartPending, and
                        // that also counts as failure here.
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            _log.Error("service could not be started after 20 seconds");
                            return false;
                        }

                        _log.Info("service is running");

                        // Wait 3 seconds to allow database to start safely
                        Thread.Sleep(3000);

                        return true;

                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("service could not be started", e);
                return false;
            }
            return false;
        }


        /// <summary>
        /// register service to be installed as a windows-service
        /// </summary>
        /// <param name="binaryPath">
        /// directory of binaries (executables)
        /// </param>
        /// <param name="serviceName">
        /// (display-)name of the service
        /// </param>
        /// <param name="username">
        /// username for pgdba
        /// </param>
        /// <param name="password">
        /// password for pgdba
        /// </param>
        /// <param name="clusterPath">
        /// directory of cluster
        /// </param>
        /// <param name="clusterRelDataPath">
        /// directory-name of data to be stored in cluster
        /// </param>
        /// <returns>
        /// result as a boolean-value
        /// </returns>
        public static bool RegisterService(string binaryPath, string serviceName, string username, string password, string clusterPath, string clusterRelDataPath)
        {

            // Registers clusterPath\clusterRelDataPath as a Windows service through pg_ctl
            // register, running as username with password. If a service with that exact
            // ServiceName already exists, it logs an error, leaves the service untouched and
            // returns true. Otherwise it returns true once pg_ctl has exited, whatever its exit
            // code. Only an exception gives false, and that exception is logged at Info level.
            if (!IsServiceInstalled(serviceName))
            {
                Process process = new Process();
                try
                {
                    string _clusterPath = System.IO.Path.Combine(clusterPath, clusterRelDataPath);
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = Path.Combine(binaryPath, "pg_ctl.exe");
                    startInfo.WorkingDirectory = binaryPath;
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardInput = true;
                    startInfo.RedirectStandardError = true;
                    // The logged command masks the password. The real argument line built two
                    // lines below is identical except for the -P value, which carries the password
                    // itself.
                    var noPasswordArgument = " register -N \"" + serviceName + "\" -D \"" + _clusterPath + "\" -U " + username + " -P XXXXXXXX";
                    _log.Info("registering service:" + startInfo.FileName + noPasswordArgument);
                    startInfo.Arguments = " register -N \"" + serviceName + "\" -D \"" + _clusterPath + "\" -U " + username + " -P " + password;

                    using (Process proc = Process.Start(startInfo))
                    {
                        // Output is handled as in CreateCluster: stderr is read in full and logged
                        // as an error if it is not blank, then stdout is read and logged, then the
                        // method waits for the process to exit.
                        using (StreamReader stderror = proc.StandardError)
                        {
                            string result_text = stderror.ReadToEnd();
                            if (!string.IsNullOrWhiteSpace(result_text))
                            {
                                _log.Error(result_text);
                            }
                        }

                        using (StreamReader reader = proc.StandardOutput)
                        {
                            string result_text = reader.ReadToEnd();
                            _log.Info(result_text);
                        }

                        proc.WaitForExit();

                        _log.Info("Database service registration completed with code:" + proc.ExitCode.ToString());
                    }

                }
                catch (Exception e)
                {
                    _log.Info("Error registering service", e);
                    return false;
                }
                finally
                {
                    process.Dispose();
                }

                return true;
            }
            else
            {
                _log.Error("Service already installed");
                return true;
            }

        }
        #endregion


        /// <summary>
        /// Backs up an existing cluster with pg_dumpall and then removes its service. It sets the
        /// DATA folder rights, registers and starts the service with the given binaries, runs
        /// BackupCluster on the given port, and, if the service was started here, stops it, deletes
        /// it and checks that it is gone. Each of the first steps runs only if all earlier steps
        /// succeeded. Removal depends only on a successful start, so it also runs after a failed
        /// backup. The backup and removal events carry progress values 13 and 25.
        /// </summary>
        internal static bool BackupOldDatabaseCluster(string serviceName, string dbServiceUsername, string dbServicePassword, string binDirectory, string databaseDirectory, int databasePort, Action<AdminInformationEventArgs> informationAction)
        {
            bool upgradeSuccess = true;

            #region Event handling
            // The same fallback as in InstallDatabaseService, except that the default operation
            // type is BACKUP.
            if (informationAction == null)
            {
                informationAction = (info) =>
                {
                    if (!info.ProductType.HasValue)
                    {
                        info.ProductType = dvProductType.Database;
                    }
                    if (!info.MessageType.HasValue)
                    {
                        info.MessageType = AdminInformationEventMessageType.INFO;
                    }
                    if (!info.OperationType.HasValue)
                    {
                        info.OperationType = AdminInformationEventOperationType.BACKUP;
                    }
                    ServerEventsManager.Instance.SendInformation(info);
                };
            }
            Action<AdminInformationEventArgs> sendInformation = (info) =>
            {
                if (!info.OperationType.HasValue)
                {
                    info.OperationType = AdminInformationEventOperationType.BACKUP;
                }
                _log.Debug(info.Message);
                informationAction(info);
            };
            #endregion

            // Only a successful start sets this flag, and the flag alone decides whether the
            // removal step runs. A service that was already running before this call still counts,
            // because StartService returns true for it.
            bool databaseServiceStarted = false;

            #region Ensure that all environment are matching
            // Take care, that older databases has no permissions for locating themselves
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_SET_CLUSTER_DIRECTORY_RIGHTS" });
                // The folder rights on the existing cluster are set first, before any service is
                // registered or started against it.
                upgradeSuccess &= PostgresHelper.SetClusterDirectoryRights(Path.Combine(databaseDirectory, "DATA"), dbServiceUsername, "nobody");
            }
            #endregion

            #region Service requirements
            // Register service.
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_REGISTER_SERVICE" });
                upgradeSuccess &= PostgresHelper.RegisterService(binDirectory, serviceName, dbServiceUsername, dbServicePassword, databaseDirectory, "DATA");
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_REGISTER_SERVICE_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            // Start Service.
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_START_SERVICE" });
                upgradeSuccess &= PostgresHelper.StartService(serviceName);
                databaseServiceStarted = upgradeSuccess;
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_START_SERVICE_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            #endregion

            #region Cluster backup
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_BACKUP_SERVICE", Progress = 13 });
                upgradeSuccess &= PostgresHelper.BackupCluster(databaseDirectory, binDirectory, dbServiceUsername, dbServicePassword, databasePort);
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_BACKUP_SERVICE_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            #endregion

            #region Remove Database Service
            if (databaseServiceStarted)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_REMOVE_SERVICE", Progress = 25 });
                // wait: true blocks until the service reports Stopped, so the delete below acts on
                // a stopped service. UninstallService throws on any failed delete and is not
                // wrapped here, so that exception leaves this method instead of turning into
                // false.
                PostgresHelper.TerminateService(serviceName, wait: true);
                PostgresHelper.UninstallService(serviceName);
                // Removal is judged by checking again whether a service with this ServiceName
                // exists, not by UninstallService's return value.
                bool servicesRemoved = !PostgresHelper.IsServiceInstalled(serviceName);

                upgradeSuccess &= servicesRemoved;
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_BACKUP_CLUSTER_STEP_REMOVE_SERVICE_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }

            }
            #endregion

            return upgradeSuccess;
        }

        /// <summary>
        /// Moves a cluster from oldBinaryPath to newBinaryPath and returns whether every step
        /// succeeded. When oldVersion and newVersion have different major numbers, the old cluster
        /// is renamed aside, a new one is created with the new binaries, pg_upgrade checks and then
        /// migrates it in link mode, and the old folder is deleted. When the major numbers match,
        /// only the service is replaced. Both paths remove the old service, move the settings file,
        /// register the service against the new binaries and start it.
        /// </summary>
        public static bool UpgradeDatabaseService(string serviceName, string username, string password, string oldBinaryPath, string newBinaryPath, string oldVersion, string newVersion, string clusterPath, string logPath, int port, bool isMajorUpgrade, Action<AdminInformationEventArgs> informationAction)
        {
            bool upgradeSuccess = true;

            #region Event handling
            // The same fallback as in the other workflows, except that the default operation type
            // is UPGRADE.
            if (informationAction == null)
            {
                informationAction = (info) =>
                {
                    if (!info.ProductType.HasValue)
                    {
                        info.ProductType = dvProductType.Database;
                    }
                    if (!info.MessageType.HasValue)
                    {
                        info.MessageType = AdminInformationEventMessageType.INFO;
                    }
                    if (!info.OperationType.HasValue)
                    {
                        info.OperationType = AdminInformationEventOperationType.UPGRADE;
                    }
                    ServerEventsManager.Instance.SendInformation(info);
                };
            }
            Action<AdminInformationEventArgs> sendInformation = (info) =>
            {
                if (!info.OperationType.HasValue)
                {
                    info.OperationType = AdminInformationEventOperationType.UPGRADE;
                }
                _log.Debug(info.Message);
                informationAction(info);
            };
            #endregion

            #region Determine Upgrade Steps
            /*Upgrade-Steps
                 * 
                 * Refer to Confluence Documentation for more details
                 */
            bool isMajorUpdate = new cyravik.Contract.Common.ProductVersion(oldVersion).Major == new cyravik.Contract.Common.ProductVersion(newVersion).Major;
            // isMajorUpdate is true when both versions share a major number, which is the opposite
            // of what isMajorUpgrade states, so the caller's flag is valid only when the two
            // values differ. For example, 11.5 to 12.2 with isMajorUpgrade true gives
            // isMajorUpdate false and passes. The same versions with isMajorUpgrade false compare
            // false == false, which sets upgradeSuccess to false and skips every later step.
            if (isMajorUpdate == isMajorUpgrade)
            {
                upgradeSuccess = false;
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_INVALID_UPGRADE_INFORMATION" });
            }

            clusterPath = StringHelper.TrimPathBacktrail(clusterPath);
            // The old cluster is renamed to a sibling path with the old version appended:
            // clusterPath C:\DB and oldVersion 11.5 give C:\DB_11.5, so the old data is in
            // C:\DB_11.5\DATA while the new cluster reuses C:\DB\DATA.
            string oldClusterPath = clusterPath + "_" + oldVersion;
            string oldClusterDataPath = Path.Combine(oldClusterPath, "DATA");
            string newClusterDataPath = Path.Combine(clusterPath, "DATA");

            if (!isMajorUpdate) // Direct upgrade is equal a major version change like from 11.x to 12.x
            {
                #region Simple Return
                // Step 1: Data Directory backup and relcoation
                if (upgradeSuccess)
                {
                    // From the rename onward, the old cluster is no longer at its usual path, and
                    // nothing later in this method moves it back if a step fails. The warning
                    // logged next records what has to be restored by hand.
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_POINT_OF_NO_SIMPLE_RETURN" });
                    _log.Warn("WARNING: If the database upgrade fails after this point, the old cluster (" + oldClusterPath + ") must be manually restored. This includes renaming the folder, restoring the symbolic links, and/or more complex steps. For detailed instructions on how to proceed, see the Database Service Update troubleshooting guide or contact a product specialist.");
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_RELOCATE_DATA_DIRECTORY" });
                    // The rename runs without impersonation, so the current process itself needs
                    // the rights to move the cluster folder.
                    upgradeSuccess = PostgresHelper.RenameClusterDirectory(clusterPath, oldClusterPath);
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_RELOCATE_DATA_DIRECTORY", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
                if (upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_RECREATE_DATA_DIRECTORY" });
                    // Recreates the original cluster path with DATA and LOGS, giving initdb below
                    // an empty data folder to work in.
                    upgradeSuccess &= PostgresHelper.MakeClusterDirectory(clusterPath, "DATA", "LOGS");
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_RECREATE_DATA_DIRECTORY", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
                // Step 2: Rebuild Database directory acces restrictions
                if (upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_SET_CLUSTER_DIRECTORY_RIGHTS" });
                    upgradeSuccess &= PostgresHelper.SetClusterDirectoryRights(Path.Combine(clusterPath, "DATA"), username, "nobody");
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_SET_CLUSTER_DIRECTORY_RIGHTS", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
                // Step 3: Create new Database
                if (upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_CREATE_CLUSTER" });
                    // CreateCluster uses the new binaries with the old cluster's port, so the new
                    // postgresql.conf ends up with the port the service used before.
                    upgradeSuccess &= PostgresHelper.CreateCluster(newBinaryPath, username, password, clusterPath, "DATA", "LOGS", port);
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_CREATE_CLUSTER", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
                // Step 4.1: Check Upgrade Check for cluster if same major
                if (upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_CHECK_CLUSTER_UPGRADE" });
                    // The first pg_upgrade pass keeps check at its default of true, which adds
                    // --check: both clusters are compared without any data being changed. The
                    // working directory is the parent of the cluster path, so C:\DB gives C:\.
                    upgradeSuccess &= PostgresHelper.UpgradeCluster(Directory.GetParent(clusterPath).FullName, oldBinaryPath, newBinaryPath, oldClusterDataPath, newClusterDataPath, username, password, port);
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_CHECK_CLUSTER_UPGRADE", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
                #endregion
            }

            #region Step 5: Remove Database Service
            // Step : Remove old service
            if (upgradeSuccess)
            {
                // The service is stopped and deleted only if it still exists. A failed delete is
                // swallowed because UninstallService has already logged it; the IsServiceInstalled
                // check that follows decides whether this step succeeded.
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_REMOVE_SERVICE" });
                // After a major upgrade's backup the service is already gone.
                if (PostgresHelper.IsServiceInstalled(serviceName))
                {
                    PostgresHelper.TerminateService(serviceName, wait: true);
                    try
                    {
                        PostgresHelper.UninstallService(serviceName);
                    }
                    catch (Exception)
                    {
                        // UninstallService has already logged the details.
                    }
                }
                upgradeSuccess &= !PostgresHelper.IsServiceInstalled(serviceName);
                // find "free" servicename
                var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceName, StringComparison.CurrentCultureIgnoreCase));
                int i = 0;
                string baseServiceName = serviceName;
                while (service != null)
                {
                    i++;
                    serviceName = baseServiceName + "(" + i + ")";
                    service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceName, StringComparison.CurrentCultureIgnoreCase));
                }

                // IsServiceInstalled compares case-sensitively, whereas the loop above compared
                // case-insensitively, so a name the loop found free is also free by this check.
                upgradeSuccess &= !PostgresHelper.IsServiceInstalled(serviceName);
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_REMOVE_SERVICE", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            #endregion

            // For different versions we need to do the cluster migration later
            if (!isMajorUpdate)
            {
                #region Step 4.2: Upgrade Cluster for Minor Upgrades
                if (upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_UPGRADE_CLUSTER" });
                    // The second pg_upgrade pass sets check to false, which adds --link: the new
                    // data folder gets hard links to the old cluster's files instead of copies.
                    // Because of the hard links, deleting the old folder in Step 7 removes only
                    // the old names and leaves the data in place. This pass runs only after the
                    // old service has been removed.
                    upgradeSuccess &= PostgresHelper.UpgradeCluster(Directory.GetParent(clusterPath).FullName, oldBinaryPath, newBinaryPath, oldClusterDataPath, newClusterDataPath, username, password, port, false);
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_UPGRADE_CLUSTER", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
                #endregion
            }

            // Step 6: Move settings file
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_COPY_SETTINGS" });

                // The settings file sits in the parent of the bin folder: for C:\pg11\bin it is
                // C:\pg11\pg_ctl.exe.dvsettings. It is moved to the new location only if no file
                // exists there, and when both files exist afterwards the old one is deleted. File
                // exceptions here are not caught and leave the method.
                string oldSettingsFile = Path.Combine(Directory.GetParent(oldBinaryPath).FullName, "pg_ctl.exe.dvsettings");
                string newSettingsFile = Path.Combine(Directory.GetParent(newBinaryPath).FullName, "pg_ctl.exe.dvsettings");
                if (!File.Exists(newSettingsFile)) File.Move(oldSettingsFile, newSettingsFile);
                if (File.Exists(newSettingsFile) && File.Exists(oldSettingsFile)) File.Delete(oldSettingsFile);
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_COPY_SETTINGS", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            // For simple database upgrade only
            if (!isMajorUpdate)
            {
                // Step 7: Clean old files
                if (upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_DELETE_OLD_PATH" });
                    try
                    {
                        // Deletes the renamed old cluster recursively. If that fails and the
                        // folder still exists, one more attempt is made; a second failure is only
                        // logged as a warning and leaves upgradeSuccess unchanged, so an undeleted
                        // old folder never fails the upgrade.
                        Directory.Delete(oldClusterPath, true);
                    }
                    catch (Exception)
                    {
                        if (Directory.Exists(oldClusterPath))
                        {
                            try
                            {
                                Directory.Delete(oldClusterPath, true);
                            }
                            catch (Exception ex)
                            {
                                _log.Warn("Could not delete old database directory. " + oldClusterPath + " Details:", ex);
                            }

                        }
                    }
                    if (!upgradeSuccess)
                    {
                        sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_DELETE_OLD_PATH", MessageType = AdminInformationEventMessageType.ERROR });
                    }
                }
            }

            // Step 8: Register new service
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_REGISTER_SERVICE" });
                // Registers the service with the new binaries against the same cluster path. After
                // a major upgrade that path holds the newly created and migrated cluster; after a
                // same-major upgrade it holds the existing, untouched one.
                upgradeSuccess &= PostgresHelper.RegisterService(newBinaryPath, serviceName, username, password, clusterPath, "DATA");
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_ERROR_REGISTER_SERVICE", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            // Step 9: Start new service
            if (upgradeSuccess)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_START_SERVICE" });
                // The service is looked up by display name using serviceName as chosen in Step 5,
                // which may carry a numeric suffix.
                upgradeSuccess &= PostgresHelper.StartService(serviceName);
                if (!upgradeSuccess)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_UPGRADE_STEP_START_SERVICE_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            #endregion

            #region Upgrade Steps Finalization

            bool result = upgradeSuccess;
            #endregion

            return result;
        }

        /// <summary>
        /// After any data upgrade of the Database Cluster we need to tell the (immutable) Database Cluster to re-optimize the Database for optimal usage
        /// </summary>
        public static bool OptimizeCluster(string serviceName, string username, string password, string binaryPath, string clusterPath, int port, Action<AdminInformationEventArgs> informationAction)
        {
            // Starts the service, then runs the private OptimizeCluster overload against it, and
            // returns false at the first step that fails. The service is left running afterwards.
            bool result = true;

            #region Event handling
            if (informationAction == null)
            {
                informationAction = (info) =>
                {
                    if (!info.ProductType.HasValue)
                    {
                        info.ProductType = dvProductType.Database;
                    }
                    if (!info.MessageType.HasValue)
                    {
                        info.MessageType = AdminInformationEventMessageType.INFO;
                    }
                    if (!info.OperationType.HasValue)
                    {
                        info.OperationType = AdminInformationEventOperationType.UPGRADE;
                    }
                    ServerEventsManager.Instance.SendInformation(info);
                };
            }
            // This wrapper stamps INSTALL, not UPGRADE, on events that have no operation type, and
            // it runs before the fallback action, so events from this method carry INSTALL. It
            // also logs before that check, the reverse of the other wrappers, which leaves the log
            // output unchanged.
            Action<AdminInformationEventArgs> sendInformation = (info) =>
            {
                _log.Debug(info.Message);
                if (!info.OperationType.HasValue)
                {
                    info.OperationType = AdminInformationEventOperationType.INSTALL;
                }
                informationAction(info);
            };
            #endregion
            #region Service requirements
            // Start Service.
            if (result)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_OPTIMIZE_CLUSTER_STEP_START_SERVICE" });
                result &= PostgresHelper.StartService(serviceName);
                if (!result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_OPTIMIZE_CLUSTER_STEP_START_SERVICE_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            #endregion
            #region Cluster optimize
            if (result)
            {
                sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_OPTIMIZE_CLUSTER_STEP_OPTIMIZE_CLUSTER" });
                // This call binds to the private overload because it passes five arguments ending
                // in an int, not seven ending in a callback.
                result &= PostgresHelper.OptimizeCluster(clusterPath, binaryPath, username, password, port);
                if (!result)
                {
                    sendInformation(new AdminInformationEventArgs() { Message = "PGSQL_OPTIMIZE_CLUSTER_STEP_OPTIMIZE_CLUSTER_ERROR", MessageType = AdminInformationEventMessageType.ERROR });
                }
            }
            #endregion


            return result;
        }

        /// <summary>
        /// Runs vacuumdb --all --analyze-in-stages against the local server on the given port, as
        /// the database account. That analyzes every database in several passes, so basic planner
        /// statistics are in place early. The password reaches vacuumdb through the PGPASSWORD
        /// variable in its environment. It returns true only for exit code 0; any exception gives
        /// false, and the finally block logs the summary in both cases.
        /// </summary>
        private static bool OptimizeCluster(string baseDirectory, string binaryPath, string username, string password, int port)
        {
            bool result = false;
            bool success = false;
            _log.Info("Cluster optimimze started");
            try
            {
                var directory = new DirectoryInfo(baseDirectory).Parent;
                var pathToExe = System.IO.Path.Combine(binaryPath, "vacuumdb.exe");

                string parameters = $" --all --analyze-in-stages --host=\"localhost\" --port=\"{port}\" --username=\"{username}\" ";
                _log.Info("Trying to optimize complete cluster with following command:" + pathToExe + parameters);

                SafeTokenHandle handle;

                // usage of username, domain ("."="current domain) and password
                ImpersonationHelper.LogonUser(username, ".", password, (int)ImpersonationHelper.LogonType.LOGON32_LOGON_INTERACTIVE, (int)ImpersonationHelper.LogonProvider.LOGON32_PROVIDER_DEFAULT, out handle);

                _log.Info("Impersonating cluster optimization with user:" + username);

                using (WindowsIdentity.Impersonate(handle.DangerousGetHandle()))
                {
                    try
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = pathToExe;
                        startInfo.WorkingDirectory = baseDirectory;
                        // EnvironmentVariables starts as a copy of this process's environment, so
                        // setting PGPASSWORD affects only the child process.
                        startInfo.EnvironmentVariables["PGPASSWORD"] = password;
                        startInfo.CreateNoWindow = true;
                        startInfo.UseShellExecute = false;
                        startInfo.RedirectStandardOutput = true;
                        startInfo.RedirectStandardInput = true;
                        startInfo.RedirectStandardError = true;
                        startInfo.Arguments = parameters;
                        _log.Info("Starting optimization process:" + startInfo.FileName + startInfo.Arguments);

                        using (Process process = Process.Start(startInfo))
                        {
                            // Both output streams are read line by line in the background by
                            // AsyncStreamReader, with handlers attached before Start, while this
                            // thread waits for exit. Lines from stdout go to Info and lines from
                            // stderr go to Error; empty lines are skipped.
                            using (var outputAsyncReader = new AsyncStreamReader(process.StandardOutput))
                            using (var errorAsyncReader = new AsyncStreamReader(process.StandardError))
                            {
                                outputAsyncReader.LineReceived += (object sender, string line) =>
                                {
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        _log.Info(line);
                                    }
                                };
                                errorAsyncReader.LineReceived += (object sender, string line) =>
                                {
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        _log.Error(line);
                                    }
                                };
                                outputAsyncReader.Start();
                                errorAsyncReader.Start();

                                process.WaitForExit();

                                // Only exit code 0 counts as success; the two branches log the
                                // same text at different levels.
                                success = process.ExitCode == 0;
                                if (success)
                                {
                                    _log.Info("Database cluster optimization completed with error code:" + process.ExitCode.ToString());
                                }
                                else
                                {
                                    _log.Error("Database cluster optimization completed with error code:" + process.ExitCode.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Unkown error during cluster optimization. Details:", e);
                    }
                    // This line also runs after the inner catch, so an exception around the
                    // process leaves success, and therefore result, false, and the method still
                    // reaches the final return rather than the outer catch.
                    result = success;
                }
            }
            catch (Exception e)
            {
                _log.Error("Error during cluster optimization. Details:", e);
                return false;
            }
            finally
            {
                if (result)
                {
                    _log.Info("Cluster optimization finished successfully.");
                }
                else
                {
                    _log.Error("Cluster optimization finished with errors. Please see log entries above. ");
                }
                _log.Info("Cluster optimization ended");
            }
            return result;
        }

        /// <summary>
        /// Runs pg_upgrade from the new binaries between the old and new data folders, as the
        /// database account. With check true it is a dry run using --check; with check false it is
        /// the real migration in --link mode. A pgpass file with the password for both ports is
        /// written to a temp folder inside the old data folder and removed afterwards. It returns
        /// true only when pg_upgrade exits with 0; if the pgpass file cannot be written, the run is
        /// skipped and false is returned.
        /// </summary>
        private static bool UpgradeCluster(string baseDirectory, string oldBinaryPath, string newBinaryPath, string oldDataPath, string newDataPath, string username, string password, int port, bool check = true)
        {
            bool result = false;
            bool success = false;
            string pgPassFile = null;
            bool canWritePgPassFile = false;

            try
            {
                var pathToExe = System.IO.Path.Combine(newBinaryPath, "pg_upgrade.exe");

                string parameters;
                string upgradeParm = "--check";
                if (!check)
                {
                    upgradeParm = "--link";
                }
                // A second port comes from PortHelper.FreeTcpPort, called with port + 1, and is
                // passed as --new-port, while the old cluster keeps its own port as --old-port.
                int tmpPort = PortHelper.FreeTcpPort(port + 1, null);


                // --old-port and --new-port set the ports of the two servers pg_upgrade works
                // with. With port 5432 and 5433 as the free port, the line reads --old-port=5432
                // --new-port=5433, and the mode flag comes last.
                parameters = $" --old-port={port} --new-port={tmpPort} --old-bindir=\"{oldBinaryPath}\" --new-bindir=\"{newBinaryPath}\" --old-datadir=\"{oldDataPath}\" --new-datadir=\"{newDataPath}\" --username={username} {upgradeParm}";

                _log.Info("Trying to upgrade" + upgradeParm + " cluster with following command:" + pathToExe + parameters);

                SafeTokenHandle handle;

                // usage of username, domain ("."="current domain) and password
                ImpersonationHelper.LogonUser(username, ".", password, (int)ImpersonationHelper.LogonType.LOGON32_LOGON_INTERACTIVE, (int)ImpersonationHelper.LogonProvider.LOGON32_PROVIDER_DEFAULT, out handle);

                _log.Info("Impersonating cluster creation with user:" + username);

                using (WindowsIdentity.Impersonate(handle.DangerousGetHandle()))
                {
                    // The temp folder is created as the database account, inside the old data
                    // folder.
                    string tempfilepath = System.IO.Path.Combine(oldDataPath, "temp");
                    pgPassFile = System.IO.Path.Combine(tempfilepath, "pgpass.conf");
                    // pgpass fields are separated by colons, so colons and backslashes in the
                    // values are escaped with a backslash. Backslashes are doubled first; doing
                    // colons first would double the backslash just added before each colon. For
                    // example, a:b\c becomes a\:b\\c.
                    var escapedPgUser = username.Replace("\\", "\\\\").Replace(":", "\\:");
                    var escapedPgPassword = password.Replace("\\", "\\\\").Replace(":", "\\:");

                    try
                    {
                        // Two entries in the form host:port:database:user:password, with *
                        // matching every database: one for the old port and one for the temporary
                        // new port, since pg_upgrade connects to both servers.
                        var pgpass = $"localhost:{port}:*:{escapedPgUser}:{escapedPgPassword}\nlocalhost:{tmpPort}:*:{escapedPgUser}:{escapedPgPassword}";
                        Directory.CreateDirectory(tempfilepath);
                        if (File.Exists(pgPassFile))
                        {
                            _log.Warn(pgPassFile + " will be overwritten.");
                        }
                        // WriteAllText replaces any existing file, which the warning above
                        // records.
                        File.WriteAllText(pgPassFile, pgpass);
                        canWritePgPassFile = true;
                    }
                    catch (Exception e)
                    {
                        _log.Error("Error creating password file for cluster upgrade. Details:", e);
                    }

                    if (canWritePgPassFile)
                    {
                        try
                        {
                            ProcessStartInfo startInfo = new ProcessStartInfo();
                            startInfo.FileName = pathToExe;
                            startInfo.WorkingDirectory = baseDirectory;
                            startInfo.CreateNoWindow = true;
                            // PGPASSFILE points pg_upgrade at this file instead of the account's
                            // default pgpass location.
                            startInfo.EnvironmentVariables["PGPASSFILE"] = pgPassFile;
                            startInfo.UseShellExecute = false;
                            startInfo.RedirectStandardOutput = true;
                            startInfo.RedirectStandardInput = true;
                            startInfo.RedirectStandardError = true;
                            startInfo.Arguments = parameters;
                            _log.Info("Starting process:" + startInfo.FileName + startInfo.Arguments);

                            using (Process process = Process.Start(startInfo))
                            {
                                using (var outputAsyncReader = new AsyncStreamReader(process.StandardOutput))
                                using (var errorAsyncReader = new AsyncStreamReader(process.StandardError))
                                {
                                    outputAsyncReader.LineReceived += (Object sender, string line) =>
                                    {
                                        if (!string.IsNullOrEmpty(line))
                                        {
                                            _log.Info(line);
                                        }
                                    };
                                    errorAsyncReader.LineReceived += (Object sender, string line) =>
                                    {
                                        if (!string.IsNullOrEmpty(line))
                                        {
                                            // Messages caused by User Account Control (UAC) are not logged as errors
                                            if (!line.Equals("pg_upgrade: error: could not open process token: error code 5") && !line.Equals("pg_upgrade: error: could not re-execute with restricted token: error code 5"))
                                            {
                                                _log.Error(line);
                                            }
                                        }
                                    };
                                    outputAsyncReader.Start();
                                    errorAsyncReader.Start();

                                    process.WaitForExit();

                                    success = process.ExitCode == 0;
                                    if (success)
                                    {
                                        _log.Info("Database cluster upgrade completed with error code:" + process.ExitCode.ToString());
                                    }
                                    else
                                    {
                                        _log.Error("Database cluster upgrade completed with error code:" + process.ExitCode.ToString());
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _log.Error("Unkown error during upgrade. Details:", e);
                        }
                        finally
                        {
                            // Inner cleanup: once pg_upgrade has finished or failed, the pgpass
                            // file and the whole temp folder are deleted, before result is copied
                            // from success.
                            if (File.Exists(pgPassFile))
                            {
                                File.Delete(pgPassFile);
                            }
                            if (Directory.Exists(tempfilepath)) Directory.Delete(tempfilepath, recursive: true);
                        }
                        result = success;
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error("error creating cluster", e);
                return false;
            }
            finally
            {
                // Outer cleanup covers the case where the file was written but the inner finally
                // was never reached. pgPassFile is still null if the exception came before its
                // path was built.
                if (!string.IsNullOrEmpty(pgPassFile) && File.Exists(pgPassFile)) File.Delete(pgPassFile);
            }

            return result;
        }

        /// <summary>
        /// Dumps every database of the running local server on the given port into a .bak file next
        /// to the cluster folder, using pg_dumpall as the database account. --clean makes the dump
        /// start with DROP statements, so restoring it replaces existing objects. The password
        /// comes from a one-line pgpass file in clusterDirectory\temp, which is deleted along with
        /// that folder afterwards. It returns true only when pg_dumpall exits with 0.
        /// </summary>
        private static bool BackupCluster(string clusterDirectory, string binaryPath, string username, string password, int port)
        {
            bool result = false;
            bool success = false;
            string pgPassFile = null;
            _log.Info("Cluster backup started");
            try
            {
                // For a drive root such as C:\, Parent is null, so the next line throws and the
                // outer catch returns false.
                var directory = new DirectoryInfo(clusterDirectory).Parent;
                // The dump is placed beside the cluster folder, in its parent. For example, C:\DB
                // gives C:\cyravik_dumpall_upgrade_2024-01-31-14-05-09.bak, so repeated runs
                // never overwrite each other unless they start in the same second.
                var backupFile = Path.Combine(directory.FullName, "cyravik_dumpall_upgrade_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".bak");
                var pathToExe = System.IO.Path.Combine(binaryPath, "pg_dumpall.exe");

                string parameters = $" --file=\"{backupFile}\" --clean --host=\"localhost\" --port=\"{port}\" --username=\"{username}\" ";
                _log.Info("Trying to backup complete cluster with following command:" + pathToExe + parameters);

                SafeTokenHandle handle;

                // usage of username, domain ("."="current domain) and password
                ImpersonationHelper.LogonUser(username, ".", password, (int)ImpersonationHelper.LogonType.LOGON32_LOGON_INTERACTIVE, (int)ImpersonationHelper.LogonProvider.LOGON32_PROVIDER_DEFAULT, out handle);

                _log.Info("Impersonating cluster backup with user:" + username);

                using (WindowsIdentity.Impersonate(handle.DangerousGetHandle()))
                {
                    string tempfilepath = System.IO.Path.Combine(clusterDirectory, "temp");
                    pgPassFile = System.IO.Path.Combine(tempfilepath, "pgpass.conf");
                    var escapedPgUser = username.Replace("\\", "\\\\").Replace(":", "\\:");
                    var escapedPgPassword = password.Replace("\\", "\\\\").Replace(":", "\\:");

                    // A single entry is enough because pg_dumpall connects only to this one
                    // server; user and password are escaped the same way as in UpgradeCluster.
                    var pgpass = $@"localhost:{port}:*:{escapedPgUser}:{escapedPgPassword}";
                    try
                    {
                        Directory.CreateDirectory(tempfilepath);
                        if (File.Exists(pgPassFile))
                        {
                            _log.Warn(pgPassFile + " will be overwritten.");
                        }
                        File.WriteAllText(pgPassFile, pgpass);

                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = pathToExe;
                        startInfo.WorkingDirectory = clusterDirectory;
                        startInfo.EnvironmentVariables["PGPASSFILE"] = pgPassFile;
                        startInfo.CreateNoWindow = true;
                        startInfo.UseShellExecute = false;
                        startInfo.RedirectStandardOutput = true;
                        startInfo.RedirectStandardInput = true;
                        startInfo.RedirectStandardError = true;
                        startInfo.Arguments = parameters;
                        _log.Info("Starting backup process:" + startInfo.FileName + startInfo.Arguments);

                        using (Process process = Process.Start(startInfo))
                        {
                            using (var outputAsyncReader = new AsyncStreamReader(process.StandardOutput))
                            using (var errorAsyncReader = new AsyncStreamReader(process.StandardError))
                            {
                                outputAsyncReader.LineReceived += (Object sender, string line) =>
                                {
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        _log.Info(line);
                                    }
                                };
                                errorAsyncReader.LineReceived += (Object sender, string line) =>
                                {
                                    if (!string.IsNullOrEmpty(line))
                                    {
                                        _log.Error(line);
                                    }
                                };
                                outputAsyncReader.Start();
                                errorAsyncReader.Start();

                                process.WaitForExit();

                                success = process.ExitCode == 0;
                                if (success)
                                {
                                    _log.Info("Database cluster backup completed with exit code:" + process.ExitCode.ToString());
                                }
                                else
                                {
                                    _log.Error("Database cluster backup completed with exit code:" + process.ExitCode.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Unkown error during backup. Details:", e);
                    }
                    finally
                    {
                        if (File.Exists(pgPassFile))
                            File.Delete(pgPassFile);
                        // The temp folder is deleted recursively, so any other files that happened
                        // to be in clusterDirectory\temp are deleted too.
                        if (Directory.Exists(tempfilepath)) Directory.Delete(tempfilepath, recursive: true);
                    }
                    result = success;
                }
            }
            catch (Exception e)
            {
                _log.Error("Error during cluster backup. Details:", e);
                return false;
            }
            finally
            {
                // The summary is logged on both the normal and the exception path; after an
                // exception, result is still false at this point.
                if (result)
                {
                    _log.Info("Cluster backup finished successfully.");
                }
                else
                {
                    _log.Error("Cluster backup finsehd with errors. Please see log entries above. ");
                }
                _log.Info("Cluster backup ended");
            }
            return result;
        }

        /// <summary>
        /// Counts files first and subfolders second, neither recursively, and only two zeros mean
        /// empty. Each counter returns -1 on error, which fails the test, so a folder that cannot
        /// be read is reported as not empty. The catch here handles anything the counters
        /// themselves do not.
        /// </summary>
        private static bool DirectoryIsEmpty(string directory)
        {
            try
            {
                if (CountFiles(directory) == 0 &&
                    CountSubDirectories(directory) == 0)
                {
                    _log.Info(directory + "' is empty.");
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                _log.Error("error checking directory:" + directory, e);
                return false;
            }
        }


        /// <summary>
        /// count files in directory (not recursive)
        /// </summary>
        /// <param name="directory">
        /// directory to check
        /// </param>
        /// <returns>
        /// number of files in directory (not recursive)
        /// </returns>
        private static int CountFiles(string directory)
        {
            // Returns -1 instead of throwing when the folder is missing or unreadable, so callers
            // must treat a negative value as unknown rather than as a count.
            try
            {
                _log.Info("counting files in directory:" + directory);
                DirectoryInfo di = new DirectoryInfo(directory);
                FileInfo[] fis = di.GetFiles();
                _log.Info("found " + fis.Count().ToString() + " in directory");
                return fis.Count();
            }
            catch (Exception e)
            {
                _log.Error("error counting files in directory:" + directory, e);
                return -1;
            }
        }

        /// <summary>
        /// count subdirectories in a given directory (not recursive)
        /// </summary>
        /// <param name="directory">
        /// directory to check
        /// </param>
        private static int CountSubDirectories(string directory)
        {
            // Same contract as CountFiles: the number of direct subfolders, or -1 if listing them
            // fails.
            try
            {
                _log.Info("counting subdirectories in :" + directory);
                DirectoryInfo di = new DirectoryInfo(directory);
                DirectoryInfo[] dis = di.GetDirectories();
                _log.Info("found " + dis.Count().ToString() + " subdirectories.");
                return dis.Count();
            }
            catch (Exception e)
            {
                _log.Error("error counting subdirectories in:" + directory, e);
                return -1;
            }
        }

        private static System.Security.SecureString StringToSecureString(string input)
        {
            System.Security.SecureString _Out = new System.Security.SecureString();
            int _Len = input.Length;
            char[] _InPut = input.ToCharArray(0, _Len);

            foreach (char item in _InPut)
            {
                _Out.AppendChar(item);
            }

            return _Out;
        }

        /// <summary>
        /// modify postgresql.conf to represent the right port
        /// </summary>
        /// <param name="clusterPath">
        /// cluster-directory
        /// </param>
        /// <param name="clusterRelDataPath">
        /// cluster-data-subdirectory
        /// </param>
        /// <param name="port">
        /// port
        /// </param>
        /// <returns>
        /// result as a boolean-value
        /// </returns>
        private static bool WritePGConfigPort(string clusterPath, string clusterRelDataPath, int port)
        {
            // Rewrites postgresql.conf so every active port setting holds the given port. A line
            // counts when, after any leading spaces and tabs, it starts with exactly "port = ".
            // Commented lines such as #port = 5432 and differently spaced lines such as port=5432
            // are left alone. If no line matched, a port line is appended at the end. The whole
            // file is rewritten with CRLF line endings, and any read or write error returns false.
            _log.Info("writing port [" + port.ToString() + "] into configfile");
            string _cluster_subpath = System.IO.Path.Combine(clusterPath, clusterRelDataPath);
            string _fileName = System.IO.Path.Combine(_cluster_subpath, "postgresql.conf");
            System.Text.StringBuilder _content = new System.Text.StringBuilder();
            // Counts the matched lines. If several active port lines exist, all of them are
            // replaced and the count is logged.
            uint portWrittenFlag = 0;
            string newline = "";
            try
            {
                _log.Info("reading configfile: " + _fileName);

                string[] _readlines = System.IO.File.ReadAllLines(_fileName);
                foreach (string item in _readlines)
                {
                    if (item.TrimStart(new char[] { ' ', '\t' }).StartsWith("port = "))
                    {
                        _log.Info("found active line with port-information:" + newline);
                        // newline already ends in CRLF and another CRLF is appended after it, so
                        // each replaced line is followed by a blank line. For port 5433, "  port =
                        // 5432" becomes "port = 5433" followed by tabs and the restart note; the
                        // original indentation and any trailing comment are dropped.
                        newline = "port = " + port.ToString() + "\t\t\t\t# (change requires restart)\r\n";
                        portWrittenFlag++;
                        _content.Append(newline + "\r\n");
                        _log.Info("port changed to:" + port.ToString());
                    }
                    else
                        _content.Append(item + "\r\n");
                }
                if (portWrittenFlag == 0)
                {
                    _log.WarnFormat("Could not find port information in postgres.conf. Add line at the end of the configuration file.");
                    newline = "port = " + port.ToString() + "\t\t\t\t# (change requires restart)\r\n";
                    _content.Append(newline + "\r\n");
                    _log.Info("port changed to:" + port.ToString());
                }
                else
                {
                    _log.InfoFormat("Found and write {0} lines with port information.", portWrittenFlag);
                }
                // WriteAllText writes UTF-8 without a byte order mark, whatever encoding the file
                // was read in.
                System.IO.File.WriteAllText(_fileName, _content.ToString());
                _log.Info("configuration successfully written");
            }
            catch (Exception e)
            {
                _log.Error("could not open or write to configfile", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// set userrights for postgresql-cluster
        /// </summary>
        /// <param name="clusterPath">
        /// cluster-directory
        /// </param>
        /// <returns>
        /// result as a boolean-value
        /// </returns>

        public static bool SetClusterDirectoryRights(string clusterPath, string userName, string fullAccessUser)
        {
            // Gives a fixed set of accounts rights on the parent of clusterPath and returns true
            // unless a step failed. The list is built in order: current process user, LocalSystem,
            // NetworkService, the database service account, then the accounts
            // SecurityHelper.LoadFullAccessUserList returns for fullAccessUser, with duplicates
            // skipped. If SecurityHelper.CheckRights finds the rights not yet in place, they are
            // set account by account; an error for one account is logged and makes the result
            // false, and the loop continues with the others.
            _log.Info("setting userrights for clusterdirectories");
            bool _fso_level_set_done = false;
            bool _error_in_rights_req = false;


            try
            {
                // The parent is used, so a DATA path covers the whole cluster folder: C:\DB\DATA
                // gives C:\DB. A clusterPath that is a drive root has no parent, which leaves null
                // for the calls below.
                var oDirectoryInfo = new DirectoryInfo(clusterPath).Parent;

                // define users to be set with rights

                _log.Info("filling userSidList");
                List<SecurityIdentifier> userSidList = new List<SecurityIdentifier>();
                _log.Info("adding currentusersid to userlist");


                WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
                // The current user is always the first entry; the loop below depends on that
                // position.
                userSidList.Add(currentIdentity.User);


                //System-User

                _log.Info("adding system to userlist");

                SecurityIdentifier sic = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                // List.Contains compares SecurityIdentifier values, so a duplicate SID is not
                // added again and is only logged.
                if (!userSidList.Contains(sic))
                    userSidList.Add(sic);
                else
                    _log.Warn("user already in list");



                _log.Info("adding networkservice to userlist");
                //Network Service
                sic = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
                if (!userSidList.Contains(sic))
                    userSidList.Add(sic);
                else
                    _log.Warn("user already in list");



                _log.Info("adding database-service-account to userlist");
                // database-service-account

                try
                {
                    _log.Info("resolve databaseserviceaccount:" + userName);
                    // Only the part after the last backslash is resolved: HOST\pgsvc becomes
                    // pgsvc, and a name without a backslash is used whole because LastIndexOf
                    // returns -1 and the substring starts at 0. If the account cannot be resolved,
                    // the failure is logged and the account is simply left out, without making the
                    // result false.
                    var temp = userName.Substring(userName.LastIndexOf('\\') + 1);

                    var sid = SecurityHelper.GetDomainOrLocalUser(temp);
                    if (!SecurityHelper.IsNullSid(sid))
                    {
                        var si = (NTAccount)sid.Translate(typeof(NTAccount));
                        _log.Info("resolved databaseserviceaccount to:" + si.ToString() + "[" +
                                              sid + "]");
                        if (!userSidList.Contains(sid))
                            userSidList.Add(sid);
                        else
                            _log.Warn("user already in list");
                    }
                    else
                        _log.Error("could not resolve databaseserviceaccount");
                }
                catch (Exception e)
                {
                    _log.Error("error while resolving databaseserviceaccount", e);
                }


                _log.Info("adding fullaccessuser to userlist");

                try
                {
                    // Each full-access SID is handled in its own try, so one account that cannot
                    // be resolved does not stop the others. If loading the list fails as a whole,
                    // all of them are skipped. Neither case sets the error flag.
                    var userlist = SecurityHelper.LoadFullAccessUserList(fullAccessUser);
                    // every user in userlist
                    foreach (var u in userlist)
                    {
                        try
                        {
                            if (!SecurityHelper.IsNullSid(u))
                            {
                                var si = (NTAccount)u.Translate(typeof(NTAccount));
                                _log.Info("resolved fullaccessuser account to:" + si.ToString() + "[" +
                                                     u.Value + "]");

                                if (!userSidList.Contains(u))
                                    userSidList.Add(u);
                                else
                                    _log.Warn("user already in list");
                            }
                        }
                        catch (Exception e)
                        {
                            _log.Error("error while adding fullaccessuser" + u.Value, e);
                        }

                    }
                }
                catch (Exception e)
                {
                    _log.Error("error while translating fullaccessuserlist--no accounts will be added", e);
                }

                // When CheckRights reports the rights already in place, nothing is written and the
                // method returns true.
                if (!SecurityHelper.CheckRights(userSidList, oDirectoryInfo))
                {
                    // Detailed rights-check

                    foreach (var item in userSidList)
                    {
                        // Translate runs outside the per-account try, so a SID that cannot be
                        // mapped to an account name throws to the outer catch, which ends the loop
                        // early and sets the error flag.
                        var acc = (NTAccount)item.Translate(typeof(NTAccount));
                        try
                        {
                            _log.InfoFormat("setting userrights for {0}[{1}]",
                                                     acc.ToString(), item.Value);
                            SecurityHelper.SetDirectoryRights(oDirectoryInfo, item,
                                                                      false);
                            _log.InfoFormat("setting userrights successful for {0}[{1}]",
                                                     acc.ToString(), item.Value);
                            // RemoveAllFSORights runs once on the folder, right after the first
                            // account's rights are set; the remaining accounts are set after it.
                            // If setting the first account fails, this call is skipped for the
                            // whole run, because duplicates were excluded and no later item equals
                            // userSidList[0].
                            if (item == userSidList[0])
                            {
                                if (!_fso_level_set_done)
                                { 
                                // remove all rights at file-level ("the folder") regardless of resolved accounts
                                    SecurityHelper.RemoveAllFSORights(oDirectoryInfo, true);
                                    _fso_level_set_done = true;
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            _log.Error(
                                string.Format("could not set userrights for {0}[{1}]", acc.ToString(), item.Value),
                                e);
                            _error_in_rights_req = true;
                        }
                    }
                    _log.Info("setting all userrights finished");
                }
                else
                {
                    _log.Info("rights are already set");

                }

            }
            catch (Exception e)
            {
                _log.Error("could not set all rights for clusterdirectory:" + clusterPath, e);
                _error_in_rights_req = true;

            }

            if (_error_in_rights_req)
            {
                _log.Warn("some errors occured while setting userrights:" + clusterPath);
            }
            else
            {
                _log.Info("setting of rights for clusterdirectory was succesful");
            }
            return !_error_in_rights_req;
        }
    }
}
