/*
 * Provides a time-based one-time password as a second factor, covering enrolment, code checking
 * and workflow audit entries for the configured services. Init must run first, because it resolves
 * the database folder and registered system GUID and creates the DBConnector that every later call
 * uses. Enrolment takes two steps. GetTwoFactorAuthenticationProperties generates a secret and
 * keeps it in an in-memory cache under "systemreference-objectid". Validate then checks a
 * submitted code against that cached secret and writes the secret to the database once it matches.
 * After that, Validate and IsInitializedForUser read the stored record instead of the cache.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using cyravik.Services.Helper.PasswordHelper;
using cyravik.Services.Plugins.TwoFactorAuthenticationPlugin.OTP;
using NHibernate;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using cyravik.Services.BackgroundTasks;
using cyravik.Contract.WorkflowModel;

namespace cyravik.Plugins.TwoFactorAuthentication.OTP
{
    [TwoFactorAuthenticationPluginInfo(TwoFactorAuthenticationPluginClass = "cyravik.Plugins.TwoFactorAuthenticationPlugin.OTP", TwoFactorAuthenticationPluginName = "OTP", TwoFactorAuthenticationPluginDescription = "OTP as second factor")]
    class OTPTwoFactorAuthenticationPlugin : ITwoFactorAuthenticationPlugin
    {
        public class OTPTwoFactorAuthenticationPluginException : Exception
        {
            public OTPTwoFactorAuthenticationPluginException()
            : base()
            {
            }

            public OTPTwoFactorAuthenticationPluginException(string message)
                : base(message)
            {
            }

            public OTPTwoFactorAuthenticationPluginException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected OTPTwoFactorAuthenticationPluginException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }

        #region Private Fields.
        /// <summary>
        /// Source of the localized field prompts and error messages, looked up with the caller's
        /// culture.
        /// </summary>
        private System.Resources.ResourceManager _rm = cyravik.Services.Resources.Plugins.OTPTwoFactorAuthenticationPlugin.ResourceManager;
        private TwoFactorAuthenticationPluginConfig _config;
        private dtoTwofactorauthenticationpluginconfiguration _dtoConfig;
        private DBConnector _dbConn = null;
        /// <summary>
        /// Holds the secrets of enrolments that have started but are not yet confirmed, keyed
        /// "systemreference-objectid". It belongs to this plugin instance and is not shared with
        /// other instances.
        /// </summary>
        private MemoryCache _cache = new MemoryCache("IncompleteInitialisations");
        private string _dbPath;
        #endregion

        #region Properties        

        /// <summary>
        /// When left empty, Init sets it to the LocalAppData folder plus cyravik\otp.
        /// </summary>
        [TwoFactorAuthenticationPluginConfigurationValue(FieldId = 1, FieldName = "DatabaseLocation", FieldDescription = "Path for the database location. Per default it will be %localappdata%\\cyravik\\otp. (Filename is always OTP_{{Guid of First System}}.db)  ", FieldPrompt = "DatabaseLocation", MultiLine = false, FieldType = "S", Position = 1, Required = false,Visible =true)]
        public string DatabaseLocation { get; set; }

        /// <summary>
        /// Read by SupportedRequests, which accepts commas or semicolons as separators.
        /// </summary>
        [TwoFactorAuthenticationPluginConfigurationValue(FieldId = 2, FieldName = "Services", FieldDescription = "Comma separated list of services to protect", FieldPrompt = "Services", FieldType = "S", Position = 1, Required = false, Visible = true)]
        public string Services { get; set; }

        /// <summary>
        /// Parsed by RequestSupported. When it holds at least one entry, CompleteTask requests need
        /// the second factor only for matching workflow/task pairs.
        /// </summary>
        [TwoFactorAuthenticationPluginConfigurationValue(FieldId = 3, FieldName = "WorkflowTasks", FieldDescription = "Json Array with following Syntax: [{\"Workflowname\":\"<Workflowname>\",\"Taskname\":\"<Taskname>\"},{...}]", FieldPrompt = "WorkflowTasks", MultiLine = true, FieldType = "S", Position = 1, Required = false, Visible = true)]
        public string WorkflowTasks { get; set; }

        [TwoFactorAuthenticationPluginConfigurationValue(FieldId = 4, FieldName = "Debug", FieldDescription = "Outputs Debug Information", FieldPrompt = "Debug", FieldType = "B", Position = 0, Required = false, Visible = true)]
        public bool Debug { get; set; }

        #endregion



        #region ITwoFactorAuthenticationPlugin Members

        /// <summary>
        /// Initializes the plugin.
        /// </summary>
        /// <param name="config">TwoFactorAuthenticationPluginConfig for assigning the configured values</param>
        /// <param name="dtoConfig">Configuration dto object from database</param>
        public void Init(TwoFactorAuthenticationPluginConfig config, dtoTwofactorauthenticationpluginconfiguration dtoConfig)
        {
            //init
            _config = config;
            _dtoConfig = dtoConfig;

            #region Check db file location
            // Null and empty both fall back to the default, and the property itself is
            // overwritten, so the chosen folder can be read back afterwards.
            if (string.IsNullOrEmpty(DatabaseLocation))
            {
                DatabaseLocation = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LocalAppData"), "cyravik", "otp");
            }
            #endregion

            #region Get System Guid to use for the db connection

            Guid systemGuid = Guid.Empty;
            // Stays at the all-zero GUID string when no registered system matches the configured
            // Systemreference.
            string systemGuidStr = systemGuid.ToString();
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) => {
                var obj = new cyravik.Services.UserManagement.BusinessRegisteredSystemsManagement(session);
                // Matches on Systemreferenceid; if several systems share it, the first one wins.
                var system = obj.RegisteredSystemsList.Values.FirstOrDefault(s => s.Systemreferenceid == _dtoConfig.Systemreference);
                if (system != null)
                {
                    systemGuidStr = system.Systemguid;
                }
                else
                {
                    systemGuid = Guid.Empty;
                    systemGuidStr = systemGuid.ToString();
                }
            },IsolationLevel.ReadUncommitted);
            #endregion


            // Every later method that reads or writes OTP records goes through this connector, so
            // calling them before Init throws a NullReferenceException.
            _dbConn = new DBConnector(DatabaseLocation, systemGuidStr);


        }

        /// <summary>
        /// Uninitializes the plugin.
        /// </summary>
        public void UnInit()
        {
        }


        /// <summary>
        /// Returnes a list wit TwoFactorAuthenticationProperties for client
        /// </summary>
        /// <param name="userSession"></param>
        /// <returns></returns>
        public List<dvObjectProperty> GetTwoFactorAuthenticationProperties(dtoObjectsBase userObject, dtoUsersessions userSession, object requestDto, bool initialized)
        {
            string key = string.Empty;
            string uiCulture = string.Empty;
            // The session's culture is preferred, then a UserLogin request's. If neither applies,
            // the culture stays empty and CultureInfo("") gives the invariant culture for the
            // resource lookups below.
            if (userSession != null)
                uiCulture = userSession.UiCulture;
            else if (requestDto is Contract.Operations.UserManagement.UserLogin)
                uiCulture = (requestDto as Contract.Operations.UserManagement.UserLogin).UiCulture;

            // Same key format that Validate uses to find a pending secret, so the two must stay in
            // step.
            key = string.Format("{0}-{1}", _dtoConfig.Systemreference, userObject.Objectid);
            var culture = new System.Globalization.CultureInfo(uiCulture);
            var retVal = new List<dvObjectProperty>();


            // The code entry field is always returned; the enrolment fields below are added only
            // for users who are not yet initialized.
            retVal.Add(new dvObjectProperty { FieldId = 1, FieldName = "TOTP", FieldPrompt = _rm.GetString("TotpFieldDescription", culture), FieldType = "S", Visible = true });

            if (!initialized)
            {

                var pwg = new PasswordGenerator(15, 15, 1);
                string password = pwg.Generate();



                //Cache check prevents somebody to do several initilizations
                if (_cache.Contains(key))
                {
                    // A second enrolment request for the same user is refused while an earlier
                    // secret is still cached. This keeps the secret Validate will check the same
                    // as the one already shown to the user.
                    throw new HTOPException(_rm.GetString("TooManyInitialisations", culture));
                }

                // The entry is dropped two minutes after its last access. Once it expires,
                // Validate can no longer find it and a new enrolment may start.
                _cache.Add(key, password, new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(2) });

                // The QR value is built from the plain secret, the user name and an issuer of
                // "cyravik-" plus the system name.
                retVal.Add(new dvObjectProperty { FieldId = 2, FieldName = "BARCODE", FieldPrompt = _rm.GetString("BarcodeFieldDescription", culture), FieldFormat = "QRBARCODE", FieldType = "S", Visible = true, FieldValueString = TOTP.GenerateQRCodeValue(password, userObject.Name, "cyravik-" + _dtoConfig.Systemname) });
                // The same secret shown read-only as grouped Base32 text, formatted by
                // PrepareSecret.
                retVal.Add(new dvObjectProperty { FieldId = 3, FieldName = "KEY", FieldPrompt = _rm.GetString("KeyFieldDescription", culture), ReadOnly = true, FieldType = "S", Visible = true, FieldValueString = PrepareSecret(password) });
            }

            return retVal;
        }

        /// <summary>
        /// Validates the two factor authentication
        /// </summary>
        /// <param name="validationProperties"></param>
        /// <returns></returns>
        public bool Validate(dtoObjectsBase userObject, dtoUsersessions userSession, List<dvObjectProperty> validationProperties, object requestDto, bool initialized)
        {
            bool retVal = false;


            // The field name is matched case-insensitively. If no TOTP field is sent, totp is null
            // and is passed on unchanged.
            var totpProperty = validationProperties.FirstOrDefault(x => x.FieldName.ToUpper() == "TOTP");
            string totp = totpProperty?.FieldValueString;
            string secret = string.Empty;

            //check if we have the secret key in the Database for this user.
            var dbResult = _dbConn.GetOtpRecord(string.Format("{0}-{1}", _dtoConfig.Systemreference, userObject.Objectid));
            // A stored record takes precedence; only users without one fall back to the pending
            // enrolment secret in the cache.
            if (dbResult != null)
            {
                secret = dbResult.Secret;
            }
            else
            {
                //Get secret from cache
                if (!_cache.Contains(string.Format("{0}-{1}", _dtoConfig.Systemreference, userObject.Objectid)))
                    throw new HTOPException("Could not find otp entry for initialisation.");

                // Get counts as an access, so it renews the two-minute sliding expiration.
                secret = (string)_cache.Get(string.Format("{0}-{1}", _dtoConfig.Systemreference, userObject.Objectid));
            }


            // This result is what the method returns; only a successful check can lead to storage
            // below.
            retVal = TOTP.IsValid(secret, totp, 1);




            // The secret is saved only on success and only when the caller reports the user as not
            // initialized. For an initialized user the secret was just read from storage, so
            // nothing needs writing. The cached entry is not removed here and expires on its own.
            if (retVal && !initialized)
            {
                //Save Active Secret Key           
                _dbConn.WriteOtpRecord(userObject.Objectid, _dtoConfig.Systemreference, secret);
            }

            return retVal;

        }
        /// <summary>
        /// Checks if user needs to use TwoFactorAuthentication
        /// </summary>
        /// <param name="userObject">User object</param>
        /// <returns>true if user uses TwoFactorAuthentication</returns>
        public bool IsInitializedForUser(dtoObjectsBase userObject, dtoUsersessions userSession, object requestDto)
        {

            // Builds the key from the user object's Systemreference, while the other methods use
            // the plugin configuration's Systemreference. Both give the same key only when those
            // two values are equal.
            var dbResult = _dbConn.GetOtpRecord(string.Format("{0}-{1}", userObject.Systemreference, userObject.Objectid));
            return dbResult != null;
        }

        /// <summary>
        /// The TwoFactorAuthentication host.
        /// </summary>
        public ITwoFactorAuthenticationPluginHost TwoFactorAuthenticationPluginHost
        {
            get;
            set;
        }


        /// <summary>
        /// List of Types supported by this plugin.
        /// </summary>
        public List<Type> SupportedRequests
        {
            get
            {
                var retVal = new List<Type>();
                // No configured services gives an empty list.
                if (!string.IsNullOrEmpty(this.Services))
                {
                    // Entries are not trimmed, so "UserLogin, CompleteTask" yields only UserLogin.
                    // Unknown names are skipped, and a repeated name adds its type twice.
                    string[] services = this.Services.Split(new char[] { ',', ';' });
                    foreach (string service in services)
                    {
                        switch (service.ToUpper())
                        {
                            case "USERLOGIN":
                                retVal.Add(typeof(Contract.Operations.UserManagement.UserLogin));
                                break;
                            case "COMPLETETASK":
                                retVal.Add(typeof(CompleteTask));
                                break;
                            default:
                                break;
                        }

                    }
                }

                return retVal;
            }
        }
        #endregion
        #region private Methods


        private string PrepareSecret(string secret)
        {
            //Sekret as BASE32 encoding without padding "=". 
            //Minus zwischen jeder 4er Gruppe. (www.ietf.org/rfc/rfc3548.txt) . 
            Base32Encoder b32 = new Base32Encoder();
            // Example: a 15-byte secret is 120 bits, which encode to exactly 24 Base32 characters
            // with no padding. The regex appends "-" after each group of four, giving six groups
            // and a trailing dash that the return trims: XXXX-XXXX-XXXX-XXXX-XXXX-XXXX. The bytes
            // are taken as ASCII, the same encoding HOTP uses for its HMAC key.
            string formattedSecret = Regex.Replace(b32.Encode(System.Text.Encoding.ASCII.GetBytes(secret)).TrimEnd('='), ".{4}", "$0-");
            //trimend minus, damit der Rest aufgehört wird
            return formattedSecret.ToUpper().TrimEnd('-');
        }


        /// <summary>
        /// RequestType der auf den Plugin supported werden muss
        /// </summary>
        /// <param name="requestDto"></param>
        /// <returns></returns>
        public bool RequestSupported(object requestDto)
        {
            // Defaults to requiring the second factor; only a CompleteTask request with a
            // non-empty WorkflowTasks list can turn it off.
            bool retVal = true;

            //Check if CompleteTask and WorkflowTasks configuration

            if (requestDto != null && requestDto.GetType() == typeof(CompleteTask))
            {
                var completeTask = requestDto as CompleteTask;

                if (WorkflowTasks != null && !string.IsNullOrEmpty(WorkflowTasks))
                {
                    try
                    {
                        var workflowTasks = WorkflowTasks.FromJson<OTPWorkflowTask[]>();
                        // An empty JSON array keeps the default of true, so every CompleteTask is
                        // then protected.
                        if (workflowTasks.Count() > 0)
                        {
                            // From here on, the second factor is needed only if the task matches
                            // one of the configured pairs.
                            retVal = false;
                            // Fetches the task through the host API to get its template and
                            // workflow names for the comparison.
                            var getTaskResponse = (GetTaskResponse)TwoFactorAuthenticationPluginHost.RunApiMethod<GetTaskResponse>(new GetTask() { Taskid = completeTask.Taskid }, _dtoConfig.Systemreference);
                            foreach (var item in workflowTasks)
                            {
                                // Both names are compared ignoring case, and the first matching
                                // pair ends the loop.
                                if (getTaskResponse.TaskElement.Tasktemplate.EqualsIgnoreCase(item.TaskName) && getTaskResponse.TaskElement.Workflow_Workflowname.EqualsIgnoreCase(item.WorkflowName))
                                {
                                    retVal = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Invalid JSON or a failed task lookup makes the request need the
                        // second factor instead of breaking the request.
                        this.TwoFactorAuthenticationPluginHost.Log.WarnFormat("Could not compare against WorkflowTasks configuration of 2fa plugin {0}. Details:{1}", _dtoConfig.Displayname, ex);
                        retVal = true;
                    }
                }

            }
            return retVal;
        }

        /// <summary>
        /// Called when the plugin data of users should be removed
        /// </summary>
        /// <param name="userObjectIds">Ids of the user objects, null for all users</param>
        public void UserReset(int[] userObjectIds)
        {
            // Null means every user; an empty array goes to RemoveOtpRecords instead.
            if (userObjectIds == null)
            {
                _dbConn.RemoveAllOtpRecords();
            }
            else
            {
                _dbConn.RemoveOtpRecords(userObjectIds);
            }
        }

        /// <summary>
        /// Called when there was a error at 2fa login
        /// Plugin can handle the error and writes auditlog entry if set up correctly
        /// </summary>
        /// <param name="retriesleft"></param>
        /// <param name="requestDto"></param>
        /// <param name="userObject"></param>
        /// <param name="userSession"></param>
        public void AuthenticationFailed(int retriesleft, object requestDto, dtoObjectsBase userObject, dtoUsersessions userSession)
        {

            // An entry is written only for the final failure, when no retries are left, and only
            // for requests whose type is exactly CompleteTask.
            if (retriesleft == 0)
            {
                if (requestDto != null && requestDto.GetType() == typeof(CompleteTask))
                {
                    var completeTask = requestDto as CompleteTask;
                    try
                    {     
                        var task = (GetTaskResponse)TwoFactorAuthenticationPluginHost.RunApiMethod<GetTaskResponse>(new GetTask() { Taskid = completeTask.Taskid }, _dtoConfig.Systemreference);
                        if (task != null)
                        {
                            // Loads the task entity in its own unit of work so the log entry is
                            // attached to that task's workflow.
                            UnitOfWorkHelpers.Run(new UnitOfWork(), _session =>
                            {
                                var t = _session.Get<Data.Dal.Task>(task.TaskElement.Taskid);
                                // The resource message is filled in with the login name and the
                                // plugin's display name, in the session's UI culture, so
                                // userSession must be set here.
                                WorkflowBackgroundTask.CreateWorkflowLogEntry(_session, t.Workflow, t, dvTaskLogEntryType.Error, _rm.GetString("AuthenticationFailedMsg", new System.Globalization.CultureInfo(userSession.UiCulture)).FormatWith(userSession.Userloginname, _dtoConfig.Displayname), userSession.Userloginname, null);
                            }, System.Data.IsolationLevel.ReadUncommitted);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure to write the entry never changes the authentication outcome;
                        // it is only logged as a warning.
                        this.TwoFactorAuthenticationPluginHost.Log.WarnFormat("Could not create workflow log entry for sucessful authentication with 2fa plugin {0}. Details:{1}", _dtoConfig.Displayname, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Called when authenticatin was sucessful
        /// Plugin writes auditlog entry if set up correctly
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="userObject"></param>
        /// <param name="userSession"></param>
        public void AuthenticationSucceeded(object requestDto, dtoObjectsBase userObject, dtoUsersessions userSession)
        {
            // Same steps as AuthenticationFailed, but it runs on every success and writes an Info
            // entry instead of an Error entry.
            if (requestDto != null && requestDto.GetType() == typeof(CompleteTask))
            {
                var completeTask = requestDto as CompleteTask;
                try
                {
                    var task = (GetTaskResponse)TwoFactorAuthenticationPluginHost.RunApiMethod<GetTaskResponse>(new GetTask() { Taskid = completeTask.Taskid }, _dtoConfig.Systemreference);
                    if (task != null)
                    {
                        UnitOfWorkHelpers.Run(new UnitOfWork(), _session =>
                        {
                            var t = _session.Get<Data.Dal.Task>(task.TaskElement.Taskid);
                            WorkflowBackgroundTask.CreateWorkflowLogEntry(_session, t.Workflow, t, dvTaskLogEntryType.Info, _rm.GetString("AuthenticationSuccededMsg", new System.Globalization.CultureInfo(userSession.UiCulture)).FormatWith(userSession.Userloginname, _dtoConfig.Displayname), userSession.Userloginname, null);
                        }, System.Data.IsolationLevel.ReadUncommitted);
                    }
                }
                catch (Exception ex)
                {
                    this.TwoFactorAuthenticationPluginHost.Log.WarnFormat("Could not create workflow log entry for sucessful authentication with 2fa plugin {0}. Details:{1}", _dtoConfig.Displayname, ex);
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it can be called only through an
        /// ITwoFactorAuthenticationPlugin reference; it returns the user ids reported by the
        /// connector's database.
        /// </summary>
        int[] ITwoFactorAuthenticationPlugin.GetInitializedUsers()
        {
            return _dbConn.GetAllUserIds();
        }
        #endregion


    }
}
