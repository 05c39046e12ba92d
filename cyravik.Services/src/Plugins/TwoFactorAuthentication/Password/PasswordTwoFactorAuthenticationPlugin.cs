/*
 * Second-factor plugin that asks the user to re-enter their password. It offers one masked
 * Password field and checks the typed value by hashing it and comparing the hash with the user's
 * stored password value. It also rejects accounts whose expiredate has passed. The Services
 * setting picks which requests it guards, user login and task completion, and the WorkflowTasks
 * setting narrows task completions to chosen workflow tasks. On task completion it writes an info
 * entry to the workflow log after each success and an error entry after the last failed retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using dtat = cyravik.Contract.Plugins.AuthenticationModulePlugin;
using dt = cyravik.Contract.Dto;
using dw = cyravik.Contract.Common;
using df = cyravik.Data.Dal;
using dvc = cyravik.Services.Common;
using cyravik.Services.Helper;
using dvo = cyravik.Contract.Operations;
using System.Resources;
using cyravik.Services.UserManagement;
using NHibernate;
using ServiceStack;
using ISession = NHibernate.ISession;
using cyravik.Services.BackgroundTasks;
using dvp = cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;

namespace cyravik.Services.Plugins.TwoFactorAuthentication.Password
{

    [dvp.TwoFactorAuthenticationPluginInfo(TwoFactorAuthenticationPluginClass = "cyravik.Plugins.TwoFactorAuthenticationPlugin.Password",
                                    TwoFactorAuthenticationPluginName = "Password",
                                    TwoFactorAuthenticationPluginDescription = "Provides password as second factor")]
    internal class PasswordTwoFactorAuthenticationPlugin : dvp.ITwoFactorAuthenticationPlugin
    {

        //Plugin Settings
        //Set Default values for new installations etc.
        [dvp.TwoFactorAuthenticationPluginConfigurationValue(FieldId = 1, FieldName = "Debug", FieldDescription = "Outputs Debug Information", FieldPrompt = "Debug", FieldType = "B",
                    Position = 0, Required = false, Visible = true)]
        public bool Debug { get; set; }

        /// <summary>
        /// Read by SupportedRequests; if left empty, the plugin supports no request types.
        /// </summary>
        [dvp.TwoFactorAuthenticationPluginConfigurationValue(FieldId = 2, FieldName = "Services", FieldDescription = "Comma separated list of services to protect", FieldPrompt = "Services", FieldType = "S",
                    Position = 1, Required = false, Visible = true)]
        public string Services { get; set; }

        /// <summary>
        /// Read by RequestSupported as a JSON array of workflow and task names; when it is unset or
        /// empty, every CompleteTask request is supported.
        /// </summary>
        [dvp.TwoFactorAuthenticationPluginConfigurationValue(FieldId = 3, FieldName = "WorkflowTasks", FieldDescription = "Json Array with following Syntax: [{\"Workflowname\":\"<Workflowname>\",\"Taskname\":\"<Taskname>\"},{...}]",
            FieldPrompt = "WorkflowTasks", MultiLine = true, FieldType = "S",
                    Position = 1, Required = false, Visible = true)]
        public string WorkflowTasks { get; set; }




        /// <summary>
        /// Both fields are set by Init. _dtoConfig supplies the system reference for task lookups
        /// and the display name for log messages, so Init must run before RequestSupported,
        /// AuthenticationFailed or AuthenticationSucceeded.
        /// </summary>
        private dvp.TwoFactorAuthenticationPluginConfig _config;
        private dt.dtoTwofactorauthenticationpluginconfiguration _dtoConfig;

        public void Init(dvp.TwoFactorAuthenticationPluginConfig config, dt.dtoTwofactorauthenticationpluginconfiguration dtoConfig)
        {
            _config = config;
            _dtoConfig = dtoConfig;
        }

        public void UnInit()
        {
        }

        /// <summary>
        /// The prompt culture comes from the session. During login there is no session, so the
        /// culture is taken from the UserLogin request instead. If neither gives one, the culture
        /// is built from an empty name.
        /// </summary>
        public List<dw.dvObjectProperty> GetTwoFactorAuthenticationProperties(dt.dtoObjectsBase userObject, dt.dtoUsersessions userSession, object requestDto, bool initialized)
        {



            var plist = new List<dw.dvObjectProperty>();


            string uiCulture = string.Empty;


            if (userSession != null)
            {
                uiCulture = userSession.UiCulture;
            }
            else
            {
                //Special DocuPort Case, uiculture of client needs to be extracted from request.
                if (requestDto is dvo.UserManagement.UserLogin)
                {
                    uiCulture = (requestDto as dvo.UserManagement.UserLogin).UiCulture;
                }
            }

            var culture = new System.Globalization.CultureInfo(uiCulture);

            // Only the single Password field is returned; its prompt text is read from the
            // plugin's resources in that culture.
            plist.Add(new dw.dvObjectProperty()
            {
                FieldId = 1,
                FieldName = "Password",
                FieldPrompt = _rm.GetString("Password", culture),
                Masked = true,
                FieldType = "S",
                Visible = true, //Userobject will be submitted just for this property
            });

            return plist;
        }

        /// <summary>
        /// The password is found by field name, ignoring case, and is null when absent. Login
        /// requests are checked against the user named in the request; any other request is checked
        /// against the session's user.
        /// </summary>
        public bool Validate(dt.dtoObjectsBase userObject, dt.dtoUsersessions userSession, List<dw.dvObjectProperty> validationProperties, object requestDto, bool initialized)
        {

            var retVal = false;
            var password = validationProperties.FirstOrDefault(x => x.FieldName.ToUpper() == "PASSWORD");
            var passwordValue = password?.FieldValueString;

            if (requestDto is dvo.UserManagement.UserLogin)
            {
                retVal = ValidateUserLogin(passwordValue, requestDto as dvo.UserManagement.UserLogin);
            }
            else
            {
                retVal = ValidateOther(userSession, passwordValue,requestDto);
            }

            return retVal;

        }

        private bool ValidateUserLogin(string password, dvo.UserManagement.UserLogin request)
        {
            var retVal = false;

            // During login no session exists yet, so the user name comes from the request's
            // USERNAME field, or from its UserName where it has no fields.
            var username = request.AuthenticationInformation?.FirstOrDefault(x => x.FieldName.ToUpper() == "USERNAME")?.FieldValueString ?? request.UserName;

            // The system comes from the request's SystemReferenceId, since no session exists yet.
            retVal = Validate(username, password, request.SystemReferenceId);

            return retVal;
        }

        private bool ValidateOther(dt.dtoUsersessions userSession, string password, object request)
        {

            var retVal = false;

            // Needs a non-null session, because both the login name and the system reference are
            // read from it.
            var username = userSession.Userloginname;
            retVal = Validate(username, password, userSession.Systemreference);


            return retVal;
        }

        /// <summary>
        /// Looks up the user in its own unit of work at ReadUncommitted isolation. Returns true
        /// only if the password matches and the account has not expired. A user name containing a
        /// backslash is refused without touching the database, and so is a name with no matching
        /// user.
        /// </summary>
        private bool Validate(string username, string password, int systemreference)
        {
            bool validated = false;
            if (username.IndexOf("\\") >= 0)
            {
                validated = false;
            }
            else
            {

                var unit = new dvc.UnitOfWork();

                dvc.UnitOfWorkHelpers.Run(unit,
                    session =>
                    {
                        var bp = new BusinessUserManagement(session);
                        var bs = new BusinessSessionManagement(session);

                        // Finds the user by login name within the given system.
                        var user = bp.GetUser(systemreference, username)

                        ;
                        if (user != null)
                        {
                            var group = session.Get<df.Objects>(user.Parentobject);

                            bool validatedUser = false;
                            // The default lies far in the past, so a user with no expiredate value
                            // never validates: the current time is always later than it.
                            DateTime expires = new DateTime(1900, 1, 1);

                            //password
                            foreach (var item in user.ExSA.Values)
                            {
                                // Only values that belong to the user object itself and sit in the
                                // field named password, in any case, count. The stored value must
                                // equal CryptoHelper's hash of the typed password.
                                if (item.Object.Objectid == user.Objectid && item.Objecttypedefinition.Fieldname.ToLower() == "password" && item.Value.ToString() == CryptoHelper.ConvertPasswordToHash(password))
                                {
                                        validatedUser = true;
                       
                                }
                            }

                            //expiredate
                            foreach (var item in user.ExDA.Values)
                            {
                                // If several expiredate values match, the last one enumerated
                                // wins.
                                if (item.Object.Objectid == user.Objectid && item.Objecttypedefinition.Fieldname.ToLower() == "expiredate")
                                {
                                        expires = (DateTime)item.Value;
                                }
                            }

                            if (validatedUser)
                            {
                                validated = true;
                                // Expiry is inclusive: with an expiredate of noon, a check at
                                // exactly noon or later fails.
                                if (validatedUser && System.DateTime.Now >= expires)
                                {
                                    validated = false;
                                }

                            }
                            else
                            {
                                validated = false;
                            }
                        }
                    }, System.Data.IsolationLevel.ReadUncommitted);

            }

            return validated;
        }


        public bool IsInitializedForUser(dt.dtoObjectsBase userObject, dt.dtoUsersessions userSession, object requestDto)
        {
            return true;
        }

        /// <summary>
        /// Only CompleteTask requests are filtered; every other request, including null, is
        /// reported as supported.
        /// </summary>
        public bool RequestSupported(object requestDto)
        {
            var retVal = true;

            if (requestDto != null && requestDto.GetType() == typeof(dvo.Workflow.CompleteTask))
            {
                //We need to filter tasks
                var origRequest = requestDto as dvo.Workflow.CompleteTask;
                // The JSON is parsed only when the setting has text; a value that cannot be parsed
                // or compared is handled by the catch below.
                if (WorkflowTasks != null && !string.IsNullOrEmpty(WorkflowTasks))
                {
                    try
                    {

                        //Default ist FALSE --> If Configuration is set, then task needs to match.
                        TwoFAWorkflowTask[] settings = WorkflowTasks.FromJson<TwoFAWorkflowTask[]>();
                        // An empty array keeps the default of true. With entries, the task is
                        // fetched through the host and matches only if both its template and its
                        // workflow name equal one entry, ignoring case. For example, an entry with
                        // WorkflowName Invoice and TaskName Approve accepts a task with template
                        // APPROVE in workflow invoice and rejects one with template Review.
                        if (settings.Count() > 0)
                        {
                            retVal = false;

                            dvo.Workflow.GetTask taskRequest = new dvo.Workflow.GetTask() { Taskid = origRequest.Taskid };

                            // The task is read under the configured system reference, not through
                            // the requesting user's session.
                            dvo.Workflow.GetTaskResponse taskResponse = (dvo.Workflow.GetTaskResponse)TwoFactorAuthenticationPluginHost.RunApiMethod<dvo.Workflow.GetTaskResponse>(taskRequest, _dtoConfig.Systemreference);

                            foreach (var setting in settings)
                            {
                                if (taskResponse.TaskElement.Tasktemplate.EqualsIgnoreCase(setting.TaskName) &&
                                    taskResponse.TaskElement.Workflow_Workflowname.EqualsIgnoreCase(setting.WorkflowName))
                                {
                                    retVal = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TwoFactorAuthenticationPluginHost.Log.WarnFormat("Could not compare against WorkflowTasks configuration of 2fa plugin {0}. Details:{1}", _dtoConfig.Displayname, ex);
                        // A configuration that cannot be read or compared makes the task need
                        // the second factor, and a warning is logged.
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        public void UserReset(int[] userIds)
        {
            throw new NotImplementedException();
        }

        public int[] GetInitializedUsers()
        {
            return null;
        }

        /// <summary>
        /// Writes an error entry to the task's workflow log only when no retries are left and the
        /// request completes a task; other failures are ignored here. The message comes from the
        /// AuthenticationFailedMsg resource in the user's culture, filled with the login name and
        /// the plugin display name. Any exception is logged as a warning and does not propagate out
        /// of this method.
        /// </summary>
        public void AuthenticationFailed(int retriesleft, object requestDto, dt.dtoObjectsBase userObject, dt.dtoUsersessions userSession)
        {

            if (retriesleft == 0 && requestDto != null && requestDto.GetType() == typeof(dvo.Workflow.CompleteTask))
            {
                var origRequest = requestDto as dvo.Workflow.CompleteTask;
                try
                {

                    dvo.Workflow.GetTask taskRequest = new dvo.Workflow.GetTask() { Taskid = origRequest.Taskid };

                    dvo.Workflow.GetTaskResponse taskResponse = (dvo.Workflow.GetTaskResponse)TwoFactorAuthenticationPluginHost.RunApiMethod<dvo.Workflow.GetTaskResponse>(taskRequest, _dtoConfig.Systemreference);

                    // A null task response skips the log entry without a warning.
                    if (taskResponse != null)
                    {
                        Common.UnitOfWorkHelpers.Run(new Common.UnitOfWork(),
                            (ISession _session) =>
                            {
                                // The task is reloaded in a new unit of work so the log entry can
                                // be attached to it and to its workflow.
                                var workflow = _session.Get<df.Task>(taskResponse.TaskElement.Taskid);
                                WorkflowBackgroundTask.CreateWorkflowLogEntry(_session, workflow.Workflow, workflow, Contract.WorkflowModel.dvTaskLogEntryType.Error, _rm.GetString("AuthenticationFailedMsg", new System.Globalization.CultureInfo(userSession.UiCulture)).FormatWith(userSession.Userloginname,_dtoConfig.Displayname), userSession.Userloginname, null);

                            }, System.Data.IsolationLevel.ReadUncommitted);
                    }
                }
                catch (Exception ex)
                {
                    TwoFactorAuthenticationPluginHost.Log.WarnFormat("Could not create workflow log entry for sucessful authentication with 2fa plugin {0}. Details:{1}",  _dtoConfig.Displayname, ex);
                }
            }
        }

        /// <summary>
        /// Mirrors AuthenticationFailed for successes: every successful CompleteTask authentication
        /// gets an Info entry built from the AuthenticationSuccededMsg resource. Exceptions are
        /// likewise logged as warnings and not rethrown.
        /// </summary>
        public void AuthenticationSucceeded(object requestDto, dt.dtoObjectsBase userObject, dt.dtoUsersessions userSession)
        {
            if ( requestDto != null && requestDto.GetType() == typeof(dvo.Workflow.CompleteTask))
            {
                var origRequest = requestDto as dvo.Workflow.CompleteTask;
                try
                {

                    dvo.Workflow.GetTask taskRequest = new dvo.Workflow.GetTask() { Taskid = origRequest.Taskid };

                    dvo.Workflow.GetTaskResponse taskResponse = (dvo.Workflow.GetTaskResponse)TwoFactorAuthenticationPluginHost.RunApiMethod<dvo.Workflow.GetTaskResponse>(taskRequest, _dtoConfig.Systemreference);

                    if (taskResponse != null)
                    {
                        Common.UnitOfWorkHelpers.Run(new Common.UnitOfWork(),
                            (ISession _session) =>
                            {
                                var workflow = _session.Get<df.Task>(taskResponse.TaskElement.Taskid);
                                WorkflowBackgroundTask.CreateWorkflowLogEntry(_session, workflow.Workflow, workflow, Contract.WorkflowModel.dvTaskLogEntryType.Info, _rm.GetString("AuthenticationSuccededMsg", new System.Globalization.CultureInfo(userSession.UiCulture)).FormatWith(userSession.Userloginname, _dtoConfig.Displayname), userSession.Userloginname, null);

                            }, System.Data.IsolationLevel.ReadUncommitted);
                    }
                }
                catch (Exception ex)
                {
                    TwoFactorAuthenticationPluginHost.Log.WarnFormat("Could not create workflow log entry for sucessful authentication with 2fa plugin {0}. Details:{1}",  _dtoConfig.Displayname, ex);
                }
            }

        }

        /// <summary>
        /// Must be assigned before RequestSupported or either Authentication callback runs, because
        /// they use it for the task lookup and for warnings.
        /// </summary>
        public dvp.ITwoFactorAuthenticationPluginHost TwoFactorAuthenticationPluginHost { get; set; }

        /// <summary>
        /// Rebuilt from Services on every read. Entries may be separated by commas or semicolons
        /// and are matched ignoring case but without trimming, so they must be written with no
        /// surrounding spaces. For example, UserLogin;CompleteTask yields both types, while an
        /// unknown entry adds nothing.
        /// </summary>
        public List<Type> SupportedRequests
        {
            get
            {
                List<Type> retVal = new List<Type>();

                if (!string.IsNullOrEmpty(Services)) { 
                    string[] services = Services.Split(new char[] { ',', ';' });

                    foreach(var service in services)
                    {
                        switch(service.ToUpper())
                        {
                            case "USERLOGIN":
                                retVal.Add(typeof(dvo.UserManagement.UserLogin));
                                break;
                            case "COMPLETETASK":
                                retVal.Add(typeof(dvo.Workflow.CompleteTask));
                                break;
                        }
                    }
                };

                return retVal;
            }
        }

        /// <summary>
        /// Supplies the prompt text and the workflow log messages.
        /// </summary>
        private ResourceManager _rm = cyravik.Services.Resources.Plugins.PasswordTwoFactorAuthenticationPlugin.ResourceManager;

        /// <summary>
        /// Exception type with the four usual constructors, including the protected one used for
        /// serialization.
        /// </summary>
        public class PasswordTwoFactorAuthenticationPluginException : Exception
        {
            public PasswordTwoFactorAuthenticationPluginException()
            {
            }

            public PasswordTwoFactorAuthenticationPluginException(string message)
                : base(message)
            {

            }

            public PasswordTwoFactorAuthenticationPluginException(string message, Exception inner)
                : base(message, inner)
            {
            }

            protected PasswordTwoFactorAuthenticationPluginException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context) : base(info, context)
            { }
        }
    }
}
