/*
 * Manages a Microsoft SQL Server database for the maintenance services. It derives connection
 * details from DatabaseInformation, checks whether the server and the database can be reached,
 * runs update script entries, and prepares sqlcmd processes for backup and restore. Both
 * reachability checks work the same way: a worker thread tries up to the given number of times,
 * pausing between tries, and writes its results into captured locals. The calling thread polls
 * Join until that worker has stopped, then reads those locals. The database check also reads
 * version, brand and language from dwadmin.configuration, and it writes defaults back when brand
 * or language is missing. The backup and restore builders write a one-statement T-SQL file into a
 * temp folder and return an unstarted Process whose arguments point sqlcmd at that file, escaping
 * names, literals and arguments with the private helpers at the end.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Diagnostics;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Index;
using cyravik.Contract.Common;
using log4net;
using System.Collections.Generic;
using System.Linq;


namespace cyravik.Services.Maintenance.Database
{
    /// <summary>
    /// SQL Server implementation of DatabaseManager; the methods read connection details from the
    /// inherited DatabaseInformation and log through the inherited _log.
    /// </summary>
    public class DatabaseManagerMSSQL : DatabaseManager
    {

        /// <summary>
        /// Fixes the engine to DatabaseEngine.MSSQL and passes the connection string and
        /// ignoreIndex flag to the base class unchanged.
        /// </summary>
        public DatabaseManagerMSSQL(string connectionString, bool ignoreIndex = false)
            : base(DatabaseEngine.MSSQL, connectionString, ignoreIndex)
        {

        }

		/// <summary>
		/// Returns the configured connection string with its initial catalog replaced by master,
		/// keeping server and credentials, so a connection made with it targets the server's master
		/// database even when the target database does not exist yet. A malformed string makes the
		/// builder throw; the error is logged and rethrown, so the empty default is never returned
		/// on failure.
		/// </summary>
		public string GetAdministrativeConnectionString()
		{
			string administrativeConnectionString = "";
			try
			{
				SqlConnectionStringBuilder tmpBuilder = new SqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
				tmpBuilder.InitialCatalog = "master";
				administrativeConnectionString = tmpBuilder.ConnectionString;
			}
			catch (Exception ex)
			{
				_log.Error("Could not check database due to an error in the connectionsstring.", ex);
				throw ex;
			}
			return administrativeConnectionString;
		}

		/// <summary>
		/// Reads the initial catalog from the configured connection string, giving an empty string
		/// when none is named; a string that cannot be parsed is logged and the exception rethrown.
		/// </summary>
		public string GetDatabaseName()
		{
			string databaseName = "";
			try
			{
				SqlConnectionStringBuilder tmpBuilder = new SqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
				databaseName = tmpBuilder.InitialCatalog;
			}
			catch (Exception ex)
			{
				_log.Error("Could not check database name due to an error in the connectionsstring.", ex);
				throw ex;
			}
			return databaseName;
		}

		/// <summary>
		/// Reports whether a connection can be opened with the administrative connection string,
		/// trying up to attempts times. Attempts below 1 are raised to 1 and pauses below 100 ms
		/// are raised to 100 ms; for example attempts 3 with sleep 50 gives up to three tries with
		/// 100 ms pauses, so a server that never answers costs three open timeouts plus 300 ms.
		/// </summary>
		public bool TestServerConnection(int attempts, int sleepMsBetweenAttempts)
		{
			// Written only by the worker lambda; the caller reads it after the wait loop has seen
			// the thread stop.
			bool connected = false;//errornous initialization 
			Thread connectionThread = new Thread(new ThreadStart(() =>
			{
				int tmpCounter = 1;

				if (attempts < 1)
				{
					attempts = 1;
				}
				if (sleepMsBetweenAttempts < 100)
				{
					sleepMsBetweenAttempts = 100;
				}

                SqlConnection openConnection;
                try
                {
                    // A malformed connection string throws here; the worker then ends with
                    // connected still false, and the caller returns false without any retry.
                    openConnection = new SqlConnection(DatabaseInformation.Administrationconnectionstring);
                }
                catch (Exception fatalException)
                {
                    _log.Warn("Fehler im ConnectionString", fatalException);
                    connected = false;
                    return;
                }

				// The same SqlConnection object is reopened on each attempt; the loop ends on the
				// first success or once tmpCounter passes attempts.
				while ((tmpCounter <= attempts) && (!connected))
				{

					_log.Debug("connection attempt:" + tmpCounter + " of " + attempts);
					try
					{
						//Open Connection
						_log.Debug("connecting to database [administrative]:" + DatabaseInformation.Name);
						// Opening and closing only proves the server accepts the login; no query
						// is run.
						openConnection.Open();
						//Close Connection
						openConnection.Close();
						_log.Debug("connection successful");

						connected = true;
					}
					catch (Exception ex)
					{
						// Closes the connection if it is still open after the failure, so the next
						// attempt can call Open on it again.
						if (openConnection.State == ConnectionState.Open)
							openConnection.Close();
						_log.Debug("could not connect to database cyravik" + Environment.NewLine + ex.Message);
						connected = false;

					}
					// A failed attempt pauses even when it was the last one, so a complete failure
					// always ends with one extra sleep.
					if (!connected)
					{
						_log.Debug("next attempt in " + sleepMsBetweenAttempts + " milliseconds");
						tmpCounter++;
						Thread.Sleep(sleepMsBetweenAttempts);
					}
				}

				try
				{
					// Runs after the loop whether or not a connection succeeded; a failure here is
					// only logged and does not change the result.
					openConnection.Dispose();
				}
				catch (Exception fatalException)
				{
					_log.Warn("could not dispose connection", fatalException);
				}

			}));

			connectionThread.Start();
			while ((connectionThread.ThreadState & (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Stopped)) == 0)
			{
				// Blocks the caller in 100 ms Join slices until the worker's state includes
				// Stopped, so connected is read only after the worker's final write.
				connectionThread.Join(100);
			}

			return connected;
		}

		/// <summary>
		/// Connects with the normal connection string and reports what it finds: whether the
		/// database exists, whether it is empty, whether it holds the configuration version, and
		/// its brand and language. A missing or unparsable brand or language is written back to
		/// dwadmin.configuration, so calling this method can change the database. It returns false
		/// when the connection string cannot be parsed, when the last attempt throws, or when
		/// disposing the connection fails.
		/// </summary>
		public bool TestDatabaseConnection(int attempts, int sleepMsBetweenAttempts, out bool isCyravikDatabase, out bool isEmptyDatabase, out bool databaseExists, out ProductVersion version, out OemBrand brand, out string language)
		{
			bool returnValue = true; //get an errornous positive even if error occured
			bool connected = false;//errornous initialization 
			string tmpVersion;
            string tmpBrand = null;
            string tmpLanguage = null;
            ProductVersion _version = new ProductVersion(0, 0, 0, 0);
			bool _isCyravikDatabase = false;
			bool _isEmptyDatabase = false;
			bool _databaseExists = false;
            OemBrand _brand = OemBrand.ALL;
            string _language = null;

            // The worker writes only these captured locals; the out parameters are assigned from
            // them after the wait, because a lambda cannot capture out parameters.
            Thread connectionThread = new Thread(new ThreadStart(() =>
			{
				int tmpCounter = 1;

				if (attempts < 1)
                {
					attempts = 1;
                }
				if (sleepMsBetweenAttempts < 100)
                {
					sleepMsBetweenAttempts = 100;
                }

                SqlConnection openConnection;
                try
                {
                    // Uses the normal connection string rather than the administrative one, so
                    // Open fails when the target database is missing; a parse failure sets
                    // returnValue false and skips all attempts.
                    openConnection = new SqlConnection(DatabaseInformation.Connectionstring);
                }
                catch (Exception ex)
                {
                    _log.Error("Fehler im ConnectionString \"" + DatabaseInformation.Name + "\"", ex);
                    returnValue = false;
                    return;
                }

				while ((tmpCounter <= attempts) && (!connected))
				{
						
					_log.Debug("connection attempt:" + tmpCounter + " of " + attempts);
					try
					{
						//Open Connection
						_log.Debug("connecting to database:" + DatabaseInformation.Name);
						openConnection.Open();
						// connected becomes true as soon as Open succeeds, so an exception in any
						// query below still ends the loop after this attempt, with returnValue set
						// false by the catch.
						connected = true;
						// Resets a false left behind by an earlier failed attempt.
						returnValue = true;
						_databaseExists = true; // keep in mind connections can only exist to existing databases
                        SqlCommand cmd = new SqlCommand(@"SELECT COUNT(*) FROM [sysobjects] WHERE [type] = 'U'", openConnection);
                        if ((int)cmd.ExecuteScalar() == 0)
                        {
                            _log.Debug("Database is empty" + DatabaseInformation.Name);
                            _isEmptyDatabase = true; 
                            _version = new ProductVersion(0,0,0,1);
                        }
                        else
                        {
                            cmd = new SqlCommand("SELECT [value] FROM dwadmin.configuration WHERE [application]='Database' AND [section]='Model' AND [key]='Version'", openConnection);
                            try
                            {
                                tmpVersion = (string)cmd.ExecuteScalar();
                                //Die Extension-Version muß immer 4-stellig sein. Falls darin eine Revision vergessen worden ist, muß diese ergänzt werden.
                                if (tmpVersion.Split('.').Length == 3)
                                {
                                    tmpVersion = tmpVersion + ".0";
                                }

                                _version = new ProductVersion(tmpVersion);
                                // Set only after the version parsed, so the brand and language
                                // checks below run only for databases with a readable version.
                                _isCyravikDatabase = true; 
                                _log.Debug("Found cyravik database [" + returnValue.ToString() + "]");
                            }
                            catch (Exception ex)
                            {
                                _log.Warn("Database is not empty. Please Check Connectionstring", ex);
                            }

                            //check for database brand (oem version)
                            if (_isCyravikDatabase)
                            {
                                cmd = new SqlCommand("SELECT [value] FROM dwadmin.configuration WHERE [application]='Database' AND [section]='Model' AND [key]='Brand'", openConnection);
                                try
                                {
                                    using (var reader = cmd.ExecuteReader())
                                    {
                                        //if config is available 
                                        if (reader.HasRows)
                                        {
                                            if (reader.Read())
                                            {
                                                // A NULL value makes GetString throw; that reaches
                                                // the outer catch, which only logs, leaving _brand
                                                // at ALL.
                                                tmpBrand = reader.GetString(0);
                                                try
                                                {
                                                    // The second Read only detects duplicates. The
                                                    // reader is closed so the connection is free for the
                                                    // UPDATE below, since a SqlConnection cannot run
                                                    // another command while a reader is open unless
                                                    // multiple active result sets are enabled.
                                                    if (reader.Read())
                                                    {
                                                        _log.WarnFormat("Found more than one brand configuration in database! First occurence will be used.");
                                                    }
                                                    reader.Close();
                                                }
                                                catch (Exception exReader)
                                                {
                                                    _log.WarnFormat("Following unknown error raises while checking for brand. Details:{0}", exReader);
                                                }

                                                // Parsing ignores case, and Enum.TryParse also
                                                // accepts numeric strings; a failed parse falls
                                                // through to the configured brand.
                                                if (!string.IsNullOrEmpty(tmpBrand) && Enum.TryParse(tmpBrand, ignoreCase: true, out _brand))
                                                {
                                                    _log.DebugFormat("Found brand [{0}] for cyravik database", _brand);
                                                }
                                                else
                                                {
                                                    _log.WarnFormat("Unknown brand [{0}] defined in database configuration.", tmpBrand);
                                                    // An empty or unknown brand is replaced by
                                                    // DatabaseInformation.OemBrand and written back; the
                                                    // UPDATE compares the keys through UPPER, so rows
                                                    // whose keys differ only in case are also matched.
                                                    _brand = DatabaseInformation.OemBrand;
                                                    cmd = new SqlCommand(string.Format("UPDATE dwadmin.configuration SET [value]='{0}' WHERE UPPER([application])='DATABASE' AND UPPER([section])='MODEL' AND UPPER([key])='BRAND';", _brand), openConnection);
                                                    try
                                                    {
                                                        cmd.ExecuteNonQuery();
                                                        _log.InfoFormat("Successfully update brand to [{0}]", _brand);
                                                    }
                                                    catch (Exception exConfigSet)
                                                    {
                                                        // A failed write is only logged; _brand still
                                                        // reports the configured brand, so the result and
                                                        // the database can disagree.
                                                        _log.Error(string.Format("Could not update brand to [{0}]", _brand), exConfigSet);
                                                    }
                                                }
                                            }
                                        }
                                        else // No Reader entries. No config for Brand available
                                        {
                                            try
                                            {
                                                reader.Close();
                                            }
                                            catch (Exception exReader)
                                            {
                                                // A close failure is logged at debug level only, and
                                                // the insert below still runs on the same
                                                // connection.
                                                _log.DebugFormat("Error closing DataReader while checking for brand. Details:{0}", exReader);
                                            }
                                            // With no Brand row at all, the configured brand is
                                            // inserted as a new row; if the insert fails, the
                                            // error is logged and the configured brand is still
                                            // returned.
                                            _brand = DatabaseInformation.OemBrand;
                                            _log.WarnFormat("No brand found in database configuration. Trying to set brand to {0}", _brand);
                                            cmd = new SqlCommand(string.Format("INSERT INTO dwadmin.[configuration] ([application], [section], [key], [value], [description]) VALUES('Database', 'Model', 'Brand', '{0}', '[string] OEM Bezeichnung der Datenbankversion')", _brand), openConnection);
                                            try
                                            {
                                                cmd.ExecuteNonQuery();
                                                _log.InfoFormat("Successfully set brand to [{0}]", _brand);
                                            }
                                            catch (Exception exConfigSet)
                                            {
                                                _log.Error(string.Format("Could not set brand to [{0}]", _brand), exConfigSet);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Reader and query failures during the brand check only log
                                    // here; returnValue is not set false.
                                    _log.Warn("Error checking for brand in database configuration.");
                                }
                            }

                            // check for database language
						    if (_isCyravikDatabase)
						    {
							    // Runs only for a database with a readable version, like the brand
							    // check, and independently of whether the brand check succeeded.
							    cmd = new SqlCommand("SELECT [value] FROM dwadmin.configuration WHERE [application]='Database' AND [section]='Model' AND [key]='Language'", openConnection);
							    try
							    {
								    using (var reader = cmd.ExecuteReader())
								    {
									    //if config is available 
									    if (reader.HasRows)
									    {
										    if (reader.Read())
										    {
											    tmpLanguage = reader.GetString(0);
                                                try
                                                {
                                                    if (reader.Read())
                                                    {
                                                        _log.WarnFormat("Found more than one language configuration in database! First occurence will be used.");
                                                    }
                                                    reader.Close();
                                                }
                                                catch (Exception ex)
                                                {
                                                    _log.WarnFormat("Following unknown error raises while checking for database language. Details:{0}", ex);
                                                }

                                                // Any non-empty language string is accepted as it
                                                // is, unlike the brand, which must parse; an empty
                                                // value is overwritten with
                                                // DEFAULT_DATABASE_LANGUAGE.
                                                if (!string.IsNullOrEmpty(tmpLanguage))
                                                {
                                                    _language = tmpLanguage;
                                                    _log.DebugFormat("Found language [{0}] for cyravik database", _language);
                                                }
                                                else
                                                {
                                                    _log.WarnFormat("Unknown [{0}] or no language defined in database configuration.", tmpLanguage);
                                                    cmd = new SqlCommand(string.Format("UPDATE dwadmin.configuration SET [value]='{0}' WHERE UPPER([application])='DATABASE' AND UPPER([section])='MODEL' AND UPPER([key])='LANGUAGE';", DEFAULT_DATABASE_LANGUAGE), openConnection);
                                                    try
                                                    {
                                                        cmd.ExecuteNonQuery();
                                                        // _language is set only after the UPDATE succeeds,
                                                        // so a failed write leaves it null.
                                                        _language = DEFAULT_DATABASE_LANGUAGE;
                                                        _log.InfoFormat("Successfully language brand to [{0}]", _language);
                                                    }
                                                    catch (Exception exConfigSet)
                                                    {
                                                        _log.Error(string.Format("Could not language brand to [{0}]", _language), exConfigSet);
                                                    }
                                                }
										    }
									    }
									    else
									    {
                                            try
                                            {
                                                reader.Close();
                                            }
                                            catch (Exception ex)
                                            {
                                                _log.DebugFormat("Error closing DataReader while checking for language. Details:{0}", ex);
                                            }
                                            _log.WarnFormat("No language found in database configuration. Trying to set brand to {0}", _language);
										    // A missing Language row is inserted with
										    // DEFAULT_DATABASE_LANGUAGE; as with the update,
										    // _language stays null if the insert fails.
										    cmd = new SqlCommand(string.Format("INSERT INTO dwadmin.[configuration] ([application], [section], [key], [value], [description]) VALUES('Database', 'Model', 'Language', '{0}', '[string] Sprache in der die Datenbank initialisiert wurde')", DEFAULT_DATABASE_LANGUAGE), openConnection);
										    try
										    {
											    cmd.ExecuteNonQuery();
                                                _language = DEFAULT_DATABASE_LANGUAGE;
                                                _log.InfoFormat("Successfully set language to [{0}]", _language);
										    }
										    catch (Exception exConfigSet)
										    {
											    _log.Error(string.Format("Could not set language to [{0}]", _language), exConfigSet);
										    }
									    }
								    }
							    }
							    catch (Exception)
							    {
								    // Language check failures only log here and do not change
								    // returnValue.
								    _log.Warn("Error checking for language in database configuration.");
							    }
						    }
                        }

					    //Close Connection
					    openConnection.Close();
					    _log.Debug("Closing Connection");
					}
					catch (Exception ex)
					{
						// Closes a connection left open by a query failure. Because a query
						// failure happens after Open has already set connected, no further attempt
						// follows it.
						if (openConnection.State == ConnectionState.Open)
							openConnection.Close();
						_log.Warn("could not connect to database cyravik" + Environment.NewLine + ex.Message);
						returnValue = false;

					}
					// Only a failed Open leads to another try; as in TestServerConnection, the
					// pause also follows the last failed attempt.
					if (!connected)
					{
						_log.Debug("next attempt in " + sleepMsBetweenAttempts + " milliseconds");
						tmpCounter++;
						Thread.Sleep(sleepMsBetweenAttempts);
					}
				}

				try
				{
					openConnection.Dispose();
				}
				catch (Exception ex)
				{
					_log.Warn("could not dispose connection", ex);
					// A dispose failure turns an otherwise successful check into a false result.
					returnValue = false;
				}

			}));

			connectionThread.Start();
            //keep joining
			while ((connectionThread.ThreadState & (System.Threading.ThreadState.Unstarted | System.Threading.ThreadState.Stopped)) == 0)
			{
				connectionThread.Join(100);
			}
            //Clean up and end the method with single exit
            isCyravikDatabase = _isCyravikDatabase;
            isEmptyDatabase = _isEmptyDatabase;
            databaseExists = _databaseExists;
            version = _version;
            brand = _brand;
            language = _language;
			return returnValue;
		}

		/// <summary>
		/// Returns a new empty list on each call; no database is queried.
		/// </summary>
		public List<OldIndex> GetIndexInformation(){
			var oldIndices = new List<OldIndex>();
         return oldIndices;
		}

		/// <summary>
		/// Runs one script entry on a new connection, using the administrative connection string
		/// when the entry asks for it, and returns true when it failed. The script text first
		/// passes through ParseSqlCommand with apiGuid and password; each failure is logged with
		/// the entry's version, position, brand, culture and name.
		/// </summary>
		public bool ExecuteScriptEntry(DatabaseScriptEntry s, string apiGuid = null, string password = null, bool raiseExceptions = false)
		{
			bool hasErrors = false;
			SqlConnection caller;
			Exception storedException = null;
			try
			{
				if(s.NeedsAdministrativeConnection)
				{
					caller = new SqlConnection(DatabaseInformation.Administrationconnectionstring);
				}
				else{
					caller = new SqlConnection(DatabaseInformation.Connectionstring);
				}

			}
			catch (Exception ex)
			{
				_log.Error(@"ExecuteScriptEntry MicrosoftSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | OPEN | " + s.Name, ex);
				storedException = ex;
				// A connection string that cannot be parsed returns true (failed) at once, without
				// throwing even when raiseExceptions is set.
				return true;
			}
			try
			{
				caller.Open();
				SqlCommand callerCmd = new SqlCommand(ParseSqlCommand(s.Script, apiGuid, password), caller);
				//infinite timeout for long running queries (index rebuild)
				callerCmd.CommandTimeout = 0;
				// The whole parsed script is sent to the server in one ExecuteNonQuery call.
				callerCmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				_log.Error(@"ExecuteScriptEntry MicrosoftSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | EXECUTE | " + s.Name, ex);
				storedException = ex;
				// hasErrors and storedException are set together only here, so the rethrow below
				// covers open and execute failures but not dispose failures.
				hasErrors = true;
			}
			finally
			{
				if (caller != null)
				{
					if (caller.State == ConnectionState.Open)
					{
						caller.Close();
					}
				}
				// The 100 ms pause follows every entry, successful or not, so running 50 entries
				// adds at least 5 seconds.
				Thread.Sleep(100);
			}
			try
			{
				// A dispose failure is logged but does not count as an error for the return value.
				caller.Dispose();
			}
			catch (Exception ex)
			{
				_log.Error(@"ExecuteScriptEntry MicrosoftSQL| " + s.Version + ":" + s.Position + "[" + s.Brand + "|" + s.Culture + "] | CLOSE | " + s.Name, ex);
			}

            // Rethrows the stored exception only when the caller asked for it; otherwise the
            // caller gets true back and must check it.
            if (raiseExceptions & hasErrors & storedException != null)
            {
                throw storedException;
            }
			return hasErrors;

		}

		/// <summary>
		/// Writes a BACKUP DATABASE script into backupTempFolder, named after the backup file with
		/// the extension .sql, so nightly.bak in folder tmp gives tmp\nightly.sql. It returns a
		/// configured but unstarted sqlcmd Process that runs this script; the caller starts it and
		/// reads the redirected streams.
		/// </summary>
		public Process InitializeBackupProcess(string binaryPath, string backupFilename, string backupTempFolder)
		{
			SqlConnectionStringBuilder tmpBuilder = new SqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
			string processCommandFile = Path.Combine(backupTempFolder, Path.GetFileNameWithoutExtension(backupFilename) + ".sql");
			// create batch file
			using (var streamWriter = new System.IO.StreamWriter(File.Open(processCommandFile, FileMode.Create), Encoding.Unicode))
			{
				// The database name is bracket-quoted and quotes in the backup path are doubled,
				// so a ] or ' stays inside one identifier or literal. The path is resolved by the
				// SQL Server service, and the script file is written as UTF-16.
				streamWriter.WriteLine(string.Format("BACKUP DATABASE {0} TO DISK = '{1}'", QuoteSqlName(tmpBuilder.InitialCatalog), EscapeSqlLiteral(backupFilename)));
				// GO ends the batch for sqlcmd.
				streamWriter.WriteLine(string.Format("GO"));
			}
			// -E signs in with the Windows identity of this process; the second form passes user
			// name and password from the connection string as -U and -P.
			string integratedSecurityCmd = @"-S {0} -E -d {1} -i {2}";
			string userSecurityCmd = @"-S {0} -U {1} -P {2} -d {3} -i {4}";
			Process processCommand = new Process();
			ProcessStartInfo processCommandStartInfo = new ProcessStartInfo();

			// An empty binaryPath leaves sqlcmd.exe to be found through the search path; otherwise
			// binaryPath is used as the full path of the executable.
			if (string.IsNullOrEmpty(binaryPath))
			{
				processCommandStartInfo.FileName = "sqlcmd.exe";
			}
			else
			{
				processCommandStartInfo.FileName = binaryPath;
				//initialize working directory if binaryPath was filenamed
				if (File.Exists(processCommandStartInfo.FileName))
				{
					// The working directory is set only when binaryPath names an existing file;
					// otherwise the process starts in the current directory.
					processCommandStartInfo.WorkingDirectory = Path.GetDirectoryName(binaryPath);
				}
			}
			// Shell execution must be off for the standard streams to be redirected.
			processCommandStartInfo.UseShellExecute = false;
			processCommandStartInfo.CreateNoWindow = true;
			processCommandStartInfo.RedirectStandardOutput = true;
			processCommandStartInfo.RedirectStandardInput = true;
			processCommandStartInfo.RedirectStandardError = true;
			// Integrated security selects -E; in every other case UserID and Password are passed,
			// even when empty, and QuoteArgument then turns them into empty quoted arguments.
			if (tmpBuilder.IntegratedSecurity == true)
			{
				processCommandStartInfo.Arguments = string.Format(integratedSecurityCmd, QuoteArgument(tmpBuilder.DataSource), QuoteArgument(tmpBuilder.InitialCatalog), QuoteArgument(processCommandFile));
			}
			else
			{
				processCommandStartInfo.Arguments = string.Format(userSecurityCmd, new object[] { QuoteArgument(tmpBuilder.DataSource), QuoteArgument(tmpBuilder.UserID), QuoteArgument(tmpBuilder.Password), QuoteArgument(tmpBuilder.InitialCatalog), QuoteArgument(processCommandFile) });
			}
			processCommand.StartInfo = processCommandStartInfo;
			return processCommand;
		}

		/// <summary>
		/// Builds a restore process like the backup builder, but the script runs RESTORE with
		/// REPLACE, which overwrites the existing database. Spaces are also stripped from the
		/// script name, and binaryPath is treated as the folder holding sqlcmd.exe rather than the
		/// executable itself.
		/// </summary>
		public Process InitializeRestoreProcess(string binaryPath, string backupFilename, string backupTempFolder)
		{
			SqlConnectionStringBuilder tmpBuilder = new SqlConnectionStringBuilder(DatabaseInformation.Connectionstring);
			// Spaces are removed from the script file name only, so the script file stays in
			// backupTempFolder.
			string processCommandFile = Path.Combine(backupTempFolder, Path.GetFileNameWithoutExtension(backupFilename).Replace(" ","") + ".sql");
			// create batch file
			StreamWriter streamWriter = File.CreateText(processCommandFile);
			streamWriter.WriteLine(string.Format("RESTORE DATABASE {0} FROM DISK = '{1}' WITH REPLACE", QuoteSqlName(tmpBuilder.InitialCatalog), EscapeSqlLiteral(backupFilename)));
			streamWriter.WriteLine(string.Format("GO"));
			// Closing flushes the text written by File.CreateText, which is UTF-8, before sqlcmd
			// reads the file.
			streamWriter.Close();
			string integratedSecurityCmd = @"-S {0} -E -d {1} -i {2}";
			string userSecurityCmd = @"-S {0} -U {1} -P {2} -d {3} -i {4}";
			Process processCommand = new Process();
			ProcessStartInfo processCommandStartInfo = new ProcessStartInfo();
			if (string.IsNullOrEmpty(binaryPath))
			{
				processCommandStartInfo.FileName = "sqlcmd.exe";
			}
			else
			{
				// sqlcmd.exe is appended here, so binaryPath must name a folder, whereas the
				// backup builder expects the executable's own path.
				processCommandStartInfo.FileName = Path.Combine(binaryPath, "sqlcmd.exe");
			}
			// Set unconditionally; with an empty binaryPath it is empty, and the process starts in
			// the current directory.
			processCommandStartInfo.WorkingDirectory = binaryPath;
			processCommandStartInfo.UseShellExecute = false;
			processCommandStartInfo.CreateNoWindow = true;
			processCommandStartInfo.RedirectStandardOutput = true;
			processCommandStartInfo.RedirectStandardInput = true;
			processCommandStartInfo.RedirectStandardError = true;
			if (tmpBuilder.IntegratedSecurity == true)
			{
				// Same argument layout as the backup process; only the script file differs.
				processCommandStartInfo.Arguments = string.Format(integratedSecurityCmd, QuoteArgument(tmpBuilder.DataSource), QuoteArgument(tmpBuilder.InitialCatalog), QuoteArgument(processCommandFile));
			}
			else
			{
				processCommandStartInfo.Arguments = string.Format(userSecurityCmd, new object[] { QuoteArgument(tmpBuilder.DataSource), QuoteArgument(tmpBuilder.UserID), QuoteArgument(tmpBuilder.Password), QuoteArgument(tmpBuilder.InitialCatalog), QuoteArgument(processCommandFile) });
			}
            
			processCommand.StartInfo = processCommandStartInfo;
			return processCommand;
		}

		/// <summary>
		/// Reports whether sqlcmd.exe exists: at the path clsHelper.GetFullPath returns when no
		/// folder is given, otherwise inside binaryPath, which matches the folder form the restore
		/// builder uses.
		/// </summary>
		public bool CheckDatabaseTools(string binaryPath)
		{
            string file = string.Empty;
			if (string.IsNullOrEmpty(binaryPath))
			{
				file = clsHelper.GetFullPath("sqlcmd.exe");
			}
			else
			{
                file = Path.Combine(binaryPath,"sqlcmd.exe");
			}

            return File.Exists(file);
		}

		/// <summary>
		/// Wraps a name in brackets and doubles each ], so db]x becomes [db]]x]; null becomes [].
		/// </summary>
		private static string QuoteSqlName(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		/// <summary>
		/// Doubles each single quote for use inside a T-SQL string literal, so a'b becomes a''b;
		/// null becomes an empty string.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return (value ?? string.Empty).Replace("'", "''");
		}

		/// <summary>
		/// Quotes one command-line argument by the Windows parsing rules, where backslashes are
		/// literal except before a double quote or the closing quote. For example the value a,
		/// backslash, quote, b becomes quote, a, three backslashes, quote, b, quote: the pending
		/// backslash is doubled and one more escapes the quote.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				// A null or empty value still yields an explicit empty argument, so later
				// positional arguments keep their places.
				return "\"\"";
			}
			StringBuilder quoted = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char ch in value)
			{
				// Backslashes are held back until the next character decides how many to emit.
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}
				if (ch == '"')
				{
					// Before a quote, each pending backslash is doubled and one more escapes the
					// quote itself.
					quoted.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					// Before any other character, pending backslashes are emitted unchanged.
					quoted.Append('\\', backslashes);
				}
				backslashes = 0;
				quoted.Append(ch);
			}
			// Trailing backslashes are doubled so the closing quote is not escaped; a value ending
			// in one backslash ends in two before the closing quote.
			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		}
    }
}
