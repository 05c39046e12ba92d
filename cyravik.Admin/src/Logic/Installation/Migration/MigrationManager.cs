/*
 * Detects a previous product installation while it is being constructed. It finds the uninstall
 * entry in the registry and loads that installation's admin configuration from a rewritten
 * temporary copy. It then makes sure the old database service is running and reads the index path,
 * registered system name and document folder from the old database, and it also reads the server
 * service's account. MigrationPossible becomes true only when every one of these steps succeeds
 * and the brand profile supports simple installation. After construction, properties expose the
 * found values and derived target folders, and factory methods prepare pg_dump, createdb and
 * pg_restore processes or stop the old server.
 */
using System;
using System.Data;
using log4net;
using Npgsql;
using System.ServiceProcess;
using cyravik.Admin.Branding;
using cyravik.Admin.Helper.RegistryHelper;


namespace cyravik.Admin.Logic.Installation.Migration
{
    public class MigrationManager
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin.Logic.Installation.Migration");
        /// <summary>
        /// Stays null when the old configuration could not be found or read. DatabaseServiceUser,
        /// DatabaseServicePassword, StopOldServer and InitializeBackupProcess dereference it or
        /// _baseInstallationPath without checking.
        /// </summary>
        private DvInstallConfiguration _configuration = null;
        private Version _version = null;
        /// <summary>
        /// Set only by GetDatabaseInformation from ReadIndexPath's return value. It is null when no
        /// usable index was found.
        /// </summary>
        private String _indexPath = null;
        private String _docPath = null;
        private String _registeredSystemName = null;
        private Boolean _migrationPossible = false;
        private String _serverServiceUser = null;

        /// <summary>
        /// Set to the directory part of the old uninstall command. InitializeBackupProcess locates
        /// the old pg_dump relative to this directory.
        /// </summary>
        private string _baseInstallationPath = null;

        public MigrationManager()
        {
            // All detection runs once, here. The properties afterwards report fixed results and do
            // not search again.
            CheckForOldVersion();
        }

        private void CheckForOldVersion()
        {
            _log.Info("Trying to find old product installation");
            // Looking in Registry
            String registryKeyString = "SOFTWARE\\";
            // On 64-bit Windows, 32-bit programs register under WOW6432Node. The resulting key
            // there is SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\<old sub
            // key>\.
            if (Environment.Is64BitOperatingSystem)
            {
                registryKeyString += @"WOW6432Node\";
            }
            registryKeyString += @"Microsoft\Windows\CurrentVersion\Uninstall";
            registryKeyString += @"\" + AdminBrandManager.AppProfile.OldRegistrySubKey + @"\";
            try
            {
                RegistryHelper regHelp = new RegistryHelper(registryKeyString);
                String uninstallString = regHelp.Read("UninstallString");
                if (!String.IsNullOrEmpty(uninstallString))
                {
                _baseInstallationPath = System.IO.Path.GetDirectoryName(uninstallString);
                }
                if (!String.IsNullOrEmpty(_baseInstallationPath))
                {
                    String pathToConfig = System.IO.Path.Combine(_baseInstallationPath, "dvAdmin", "dvAdmin.exe.config");
                    ReadConfiguration(pathToConfig);
                    if (_configuration != null)
                    {
                        // The && short-circuits, so the service account is only queried after the
                        // database reads have succeeded. Either failure leaves _migrationPossible
                        // false.
                        if (GetDatabaseInformation() && GetServiceInformation())
                        {
                            // Even a complete detection enables migration only when the brand
                            // profile supports simple installation.
                            _migrationPossible = AdminBrandManager.AppProfile.SimpleInstallationSupported;
                            _log.Info("Found old product installation. Migration is possible.");
                        }
                    }
                    else 
                    { 
                        _log.Warn("Could not read old product configuration."); 
                    }
                   
                }
                else 
                { 
                    _log.Debug("Could not find old product."); 
                }
            }
            catch (Exception e)
            {
                // Any exception from the registry or the configuration steps ends detection with
                // _migrationPossible still false.
                _log.Warn("Error while looking for old product.", e);
            }
        }

        /// <summary>
        /// Starts the old database service only when it is not already started. A start result of
        /// success or already-running both count as running, and any exception counts as not
        /// running.
        /// </summary>
        private bool EnsureDatabaseServiceIsRunning()
        {
            bool isRunning = true;
            String databaseServiceName = _configuration.installSection.PostGreData.ServiceName;
            try
            {
                Helpers.Service databaseServiceController = new Helpers.Service(databaseServiceName);
                if (!databaseServiceController.Started)
                {
                    Helpers.ServiceErrorCodes ret = (Helpers.ServiceErrorCodes)databaseServiceController.StartService();
                    isRunning = ret == Helpers.ServiceErrorCodes.ERROR_SUCCESS || ret == Helpers.ServiceErrorCodes.ServiceAlreadyRunning;
                    if (!isRunning)
                    {
                        _log.Error("Could not start old database service.");
                    }
                    else
                    {
                        _log.Debug("Starting old database service successful.");
                    }
                }
                else
                {
                    _log.Debug("Old database already running.");
                }
            }
            catch (Exception)
            {
                _log.Error("Error checking old database.");
                isRunning = false;
            }
            return isRunning;
        }

        /// <summary>
        /// Reads the StartName of the old server service. A null, empty or whitespace value fails
        /// the same way an exception does, because the caller needs this account as
        /// ServerServiceUser.
        /// </summary>
        private bool GetServiceInformation()
        {
            bool serviceInfoAquired = true;
            String serverServiceName = _configuration.installSection.ServiceData.ServiceName;
            try
            {
                Helpers.Service serverServiceController = new Helpers.Service(serverServiceName);

                _serverServiceUser = serverServiceController.StartName;
                if (String.IsNullOrWhiteSpace(_serverServiceUser))
                {
                    _log.Error("Error checking server service. Could not determine service user. (was empty)");
                    serviceInfoAquired = false;
                }
            }
            catch (Exception e)
            {
                _log.Error("Error checking server service. Could not determine service user. Details:" , e);
                serviceInfoAquired = false;
            }
            return serviceInfoAquired;
        }

        /// <summary>
        /// The three reads each open their own connection and are skipped entirely when the service
        /// is not running. The result is true only if the service runs and all three values are
        /// non-empty.
        /// </summary>
        private bool GetDatabaseInformation()
        {
            bool dbInfoAquired = EnsureDatabaseServiceIsRunning();
            if (dbInfoAquired)
            {
                String connectionString = GetConnectionString();
                _indexPath = ReadIndexPath(connectionString);
                _registeredSystemName = ReadRegisteredSystemName(connectionString);
                _docPath = ReadDocPath(connectionString);
            }
            return dbInfoAquired && !String.IsNullOrEmpty(_indexPath) && !String.IsNullOrEmpty(_registeredSystemName) && !String.IsNullOrEmpty(_docPath);
        }

        /// <summary>
        /// Host is fixed to localhost, unlike InstallSection.StandardConnectionString, which uses
        /// the configured Server. For example, port 5432 gives
        /// "Server=localhost;Port=5432;User=...;Database=cyravik;...".
        /// </summary>
        private String GetConnectionString()
        {
            String connectionStringFormat = "Server=localhost;Port={0};User={1};Password={2};Database=cyravik;encoding=UNICODE;MaxPoolSize=75;CommandTimeout=60;";
            int port = _configuration.installSection.PostGreData.Port;
            String userName = _configuration.installSection.UserData.Username;
            String password = _configuration.installSection.UserData.Password;
            return String.Format(connectionStringFormat, port, userName, password);
        }

        private String ReadRegisteredSystemName(string connectionString)
        {
            String rootNodeName = null;

            NpgsqlConnection readConnection = new NpgsqlConnection(connectionString);
            _log.Debug("read index settings from PostgreSQL database");

            try
            {
                _log.Debug("connecting to database:" + readConnection.Database);
                readConnection.Open();
                _log.Debug("reading registered system name");
                NpgsqlCommand readSourceCommand = new NpgsqlCommand("SELECT value " +
                    " FROM dwadmin.\"configuration\" WHERE application='Client' AND section='UserInterface' AND " +
                    " key='RootNodeName'", readConnection);
                // ExecuteScalar returns null when no row matches. ToString then throws, and the
                // catch below turns that into a null result.
                rootNodeName = readSourceCommand.ExecuteScalar().ToString();
                _log.Debug("reading registered system name successful:" + rootNodeName);
                _log.Debug("connection successful");
                readConnection.Close();
                readConnection.Dispose();
            }
            catch (Exception ex)
            {
                // Only closes the connection when it got as far as opening. A failure in the
                // constructor call or in Open leaves nothing to close.
                if (readConnection.State == ConnectionState.Open) readConnection.Close();
                _log.Error("could not read registered system name", ex);
            }

            return rootNodeName;
        }

        /// <summary>
        /// Counts the index rows that match the configured IndexPath. Exactly one match keeps the
        /// configured path. Zero matches fall back to the first row returned, and more than one
        /// match fails. Every failure returns null.
        /// </summary>
        private String ReadIndexPath(string connectionString)
        {

            int indexcount = 0;
            // Clears the field for the duration of the read. GetDatabaseInformation overwrites it
            // with the return value in any case.
            _indexPath = null;
            bool success = true;
            NpgsqlConnection readConnection = null;
            String indexPath = _configuration.installSection.IndexerData.IndexPath;

            _log.Debug("read index settings from PostgreSQL database");
            try
            {
                readConnection = new NpgsqlConnection(connectionString);
                _log.Debug("connecting to database:" + readConnection.Database);
                readConnection.Open();
                NpgsqlCommand readSourceCommand = new NpgsqlCommand("SELECT COUNT(*) " +
                    " FROM dwadmin.\"indexes\" WHERE UPPER(repositorypath)=@path", readConnection);
                // Both sides are upper-cased, so "c:\cyravik\index" in the database matches a
                // configured "C:\Cyravik\INDEX".
                readSourceCommand.Parameters.AddWithValue("path", indexPath.ToUpper());
                // COUNT(*) comes back as a 64-bit value, so it is parsed through its string form
                // into an int.
                indexcount = int.Parse(readSourceCommand.ExecuteScalar().ToString());
                _log.Debug("connection successful");
                if (indexcount == 1)
                {
                    _indexPath = indexPath;
                    _log.Info("Found index path:" + indexPath);
                    
                }
                else if (indexcount == 0)
                {
                    _log.Warn("Could not find configured index path. Trying the first index.");
                    NpgsqlCommand readAnyIndexCmd = new NpgsqlCommand("SELECT repositorypath " +
                        " FROM dwadmin.\"indexes\" LIMIT 1", readConnection);
                    // LIMIT 1 without ORDER BY takes whichever row the server returns first. An
                    // empty table makes ExecuteScalar return null, so ToString throws and the
                    // catch returns null. A NULL column value converts to an empty string and is
                    // handled below.
                    indexPath = readAnyIndexCmd.ExecuteScalar().ToString();
                    if (String.IsNullOrEmpty(indexPath))
                    {
                        _log.Warn("No index found.");
                        _indexPath = null;
                        success = false;
                    }
                    else
                    {
                    }
                }
                else // indexcount > 1
                {
                    // Several matches for the same path are treated as inconsistent data, so no
                    // index path is returned.
                    _log.Warn("Found wrong data in dwadmin.indexes. All documents needs reindexing.");
                    success = false;
                }
                readConnection.Close();
                readConnection.Dispose();
            }
            catch (Exception ex)
            {
                if (readConnection != null && readConnection.State == ConnectionState.Open) readConnection.Close();
                _log.Warn("Could not read settings for index from old database", ex);
                success = false;
            }

            if (success)
            {
                _log.Info("Found old index at " + indexPath);
                // On the zero-match path this returns the fallback row's path, not the configured
                // IndexPath.
                return indexPath;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the file store address of the old server. A missing row makes ToString throw,
        /// which is caught and returned as null, the same as in ReadRegisteredSystemName.
        /// </summary>
        private String ReadDocPath(string connectionString)
        {

            String docPath = null;

            NpgsqlConnection readConnection = new NpgsqlConnection(connectionString);
            _log.Debug("read document path settings from PostgreSQL database");

            try
            {
                _log.Debug("connecting to database:" + readConnection.Database);
                readConnection.Open();
                NpgsqlCommand readSourceCommand = new NpgsqlCommand("SELECT value " +
                    " FROM dwadmin.\"configuration\" WHERE application='Server' AND section='FileStore' AND  key='FileStoreAddress'", readConnection);
                docPath = readSourceCommand.ExecuteScalar().ToString();
                _log.Debug("connection successful");
                readConnection.Close();
                readConnection.Dispose();
            }
            catch (Exception ex)
            {
                if (readConnection.State == ConnectionState.Open) readConnection.Close();
                _log.Warn("Could not read settings for document path from old database", ex);
                docPath = null;
            }

            return docPath;
        }

        private void ReadConfiguration(String cfgFile)
        {
            try
            {
                if (System.IO.File.Exists(cfgFile))
                {

                    // GetTempFileName creates an empty file. WriteAllText overwrites it with the
                    // rewritten configuration.
                    String tmpFile = System.IO.Path.GetTempFileName();

                    String configString = System.IO.File.ReadAllText(cfgFile);

                    // Swaps the old assembly's section type declaration for this assembly's
                    // InstallSection so the configuration system can deserialize the section. The
                    // match is an exact string match, so a declaration with different attribute
                    // order or spacing is left unchanged.
                    configString = configString.Replace(@"type=""DvAdmin.Tools.Install.InstallSection, dvAdminTools, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"" allowLocation=""true"" allowDefinition=""Everywhere"" allowExeDefinition=""MachineToApplication"" overrideModeDefault=""Allow"" restartOnExternalChanges=""true"" requirePermission=""true""", @"type=""cyravik.Admin.Logic.Installation.Migration.InstallSection, cyravik.Admin""");
                    System.IO.File.WriteAllText(tmpFile, configString);

                    _configuration = new DvInstallConfiguration(tmpFile);
                    // When the profile defines an alternative service name, it replaces a
                    // configured ServiceName equal to the old configured name. Otherwise the
                    // configured name is kept.
                    if (!String.IsNullOrEmpty(AdminBrandManager.AppProfile.OldAlternativeServiceName))
                    {
                        if (AdminBrandManager.AppProfile.OldConfigServiceName.Equals(_configuration.installSection.ServiceData.ServiceName))
                        {
                            _configuration.installSection.ServiceData.ServiceName =
                                AdminBrandManager.AppProfile.OldAlternativeServiceName;
                        }
                    }
                    // The section was already read in the DvInstallConfiguration constructor, so
                    // the values stay in memory after the file is deleted.
                    System.IO.File.Delete(tmpFile);
                }
                else
                {
                    _log.ErrorFormat("Could not find {0} in old product.", cfgFile);
                    _configuration = null;
                }
            }
            catch (Exception)
            {
                // Any failure while copying or loading leaves _configuration null, which the
                // caller logs as an unreadable configuration.
                _configuration = null;
            }
        }

        public void ValidateOldVersion()
        {
        }

        /// <summary>
        /// Null unless GetDatabaseInformation ran and found an index.
        /// </summary>
        public String OldIndexFolder
        {
            get
            {
                return _indexPath;
            }
        }

        public String DocumentsFolder
        {
            get
            {
                return _docPath;
            }
        }

        public String SystemName
        {
            get
            {
                return _registeredSystemName;
            }
        }

        public Boolean MigrationPossible
        {
            get
            {
                return _migrationPossible;
            }
        }

        /// <summary>
        /// Depends on _docPath, which is only set once detection reached the database reads.
        /// </summary>
        public String ImportFolder
        {
            get
            {
                return Helpers.StringHelper.GetParallelPath(_docPath, "imports");
            }
        }

        public String BackupFolder
        {
            get
            {
                return Helpers.StringHelper.GetParallelPath(_docPath, "backups");
            }
        }
            
        /// <summary>
        /// Candidate path: the grandparent of the old ClusterPath plus StandardInstallFolder plus
        /// "db". For example, D:\Old\Cyravik\cluster gives D:\Old\&lt;folder&gt;\db. If that
        /// candidate already exists, the default under the system drive is used instead. Any
        /// exception also falls back to the default. This includes a null _configuration, and it
        /// includes a cluster path like C:\Cyravik whose second parent is null, which makes
        /// FullName throw.
        /// </summary>
        public String DatabaseFolder
        {
            get
            {
                // Takes the root of the system folder, so C:\Windows\system32 gives C:\.
                string drive = System.IO.Path.GetPathRoot( Environment.GetFolderPath(Environment.SpecialFolder.System));
                string defaultDbFolder = System.IO.Path.Combine(drive, AdminBrandManager.AppProfile.StandardInstallFolder);

                String databaseFolder = null;
                try
                {
                    databaseFolder = System.IO.Path.Combine(System.IO.Directory.GetParent(System.IO.Directory.GetParent( _configuration.installSection.PostGreData.ClusterPath).FullName).FullName, AdminBrandManager.AppProfile.StandardInstallFolder, "db");
                    if (System.IO.Directory.Exists(databaseFolder))
                    {
                        databaseFolder = System.IO.Path.Combine(defaultDbFolder, "db");
                    }
                    
                }
                catch (Exception)
                {
                    databaseFolder = System.IO.Path.Combine(defaultDbFolder, "db");
                }
                return databaseFolder; 
            }
        }
        /// <summary>
        /// Reads DatabaseFolder again on each access, which repeats that property's directory check
        /// against the disk.
        /// </summary>
        public String NewIndexFolder
        {
            get
            {
                return Helpers.StringHelper.GetParallelPath(DatabaseFolder, "index");
            }
        }

        public String LogFolder
        {
            get
            {
                return Helpers.StringHelper.GetParallelPath(DatabaseFolder, "logs");
            }
        }

        /// <summary>
        /// Throws a NullReferenceException when no old configuration was loaded.
        /// </summary>
        public String DatabaseServiceUser
        {
            get
            {
                return _configuration.installSection.UserData.Username;
            }
        }

        public String DatabaseServicePassword
        {
            get
            {
                return _configuration.installSection.UserData.Password;
            }
        }

        public String ServerServiceUser
        {
            get
            {
                return _serverServiceUser;
            }
        }

        /// <summary>
        /// Prepares the old installation's pg_dump under &lt;base&gt;\dvAdmin\pgsql\bin without
        /// starting it. PGPASSWORD supplies the password so pg_dump does not prompt. The flags are
        /// -v for verbose, -Fc for custom format, -b to include large objects and -f for the output
        /// file. A sample result is -v -Fc -b -f "x.backup" -U "user" -p 5432 cyravik. The caller
        /// starts the process and has to drain the redirected streams.
        /// </summary>
        public System.Diagnostics.Process InitializeBackupProcess(String backupFilename)
        {
            String connectionString = GetConnectionString();
            NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(connectionString);
            String binaryPath = System.IO.Path.Combine(_baseInstallationPath, "dvAdmin", "pgsql", "bin");

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.EnvironmentVariables["PGPASSWORD"] = csb.Password;
            startInfo.FileName = System.IO.Path.Combine(binaryPath, "pg_dump.exe");
            startInfo.WorkingDirectory = binaryPath;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardError = true;
            startInfo.Arguments = "-v -Fc -b -f \"" + backupFilename + "\" -U \"" + csb.Username + "\" -p " + csb.Port + " " + csb.Database;
            proc.StartInfo = startInfo;
            return proc;
        }

        /// <summary>
        /// Prepares createdb from the caller's binary directory for the database named in
        /// connectionString, again without starting it. Copying template0 gives an empty database
        /// that is not affected by objects added to template1. The database has to exist before the
        /// restore process runs.
        /// </summary>
        public System.Diagnostics.Process InitializeCreateProcess(String binaryPath, String connectionString, String backupFilename)
        {
            NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(connectionString);

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.EnvironmentVariables["PGPASSWORD"] = csb.Password;
            startInfo.FileName = System.IO.Path.Combine(binaryPath, "createdb.exe");
            startInfo.WorkingDirectory = binaryPath;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardError = true;
            startInfo.Arguments = "-U \"" + csb.Username + "\" -T template0 -p " + csb.Port + " \"" + csb.Database + "\"";
            proc.StartInfo = startInfo;
            return proc;
        }

        /// <summary>
        /// Prepares pg_restore for a custom-format dump. -w never prompts, and the password comes
        /// from PGPASSWORD. --no-owner and --no-acl skip the original ownership and privileges, so
        /// the restored objects belong to the given role. Run this after the create process has
        /// finished.
        /// </summary>
        public System.Diagnostics.Process InitializeRestoreProcess(String binaryPath, String connectionString, String backupFilename)
        {
            NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder(connectionString);

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.EnvironmentVariables["PGPASSWORD"] = csb.Password;
            startInfo.FileName = System.IO.Path.Combine(binaryPath, "pg_restore.exe");
            startInfo.WorkingDirectory = binaryPath;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardError = true;
            // The two literals join to "-v", so the arguments begin "-w -v -Fc".
            startInfo.Arguments = "-w -" + "v -Fc --no-owner --no-acl --role=" + csb.Username + " -U \"" + csb.Username + "\" -p " + csb.Port
                + " -d " + csb.Database + " \"" + backupFilename + "\"";
            proc.StartInfo = startInfo;
            return proc;
        }

        /// <summary>
        /// Any status other than Running counts as already stopped and returns true. A failed stop
        /// request is only logged, and the method still waits up to 10 seconds.
        /// </summary>
        public Boolean StopOldServer()
        {
            bool success = false;
            _log.Debug("Trying to stop old server");
            String serverServiceName = _configuration.installSection.ServiceData.ServiceName;
            try
            {
                // Looking up Status throws when the service does not exist, and the outer catch
                // turns that into false.
                System.ServiceProcess.ServiceController serverServiceController = new ServiceController(serverServiceName);

                if (serverServiceController.Status == ServiceControllerStatus.Running)
                {
                    try
                    {
                        serverServiceController.Stop();
                    }
                    catch (Exception e)
                    {
                        _log.Warn("Could not stop old Server. Details:", e);
                    }
                    // WaitForStatus throws a timeout exception if the service has not stopped
                    // within 10 seconds. The outer catch then returns false.
                    serverServiceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
                    if (serverServiceController.Status != ServiceControllerStatus.Stopped)
                    {
                        _log.Error("Could not stop old Server. Please try to stop it manually.");
                    }
                    else
                    {
                        success = true;
                    }
                }
                else
                {
                    _log.Debug("Old server already stopped.");
                    success = true;
                }
            }
            catch (Exception)
            {
                _log.Error("Error checking old server service.");
                success = false;
            }
            return success;
        }
    }
}
