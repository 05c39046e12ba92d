/*
 * Links a document server to a remote invoice recognition service as a host plugin. Init reads the
 * Installed check, which renames legacy types, then installs or trims a structure template of
 * object types, access rules, field layouts and root folders, refreshes two system workflow models
 * and starts a background collector. InitiateTransaction zips the latest PDF version of each
 * listed object and uploads them as one batch. The collector later fetches results, turns each
 * ZUGFeRD XML into task properties and completes the waiting auto task. The auto task id travels
 * inside each zipped file name, so upload and collection depend on one naming pattern.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.CloudServiceGatewayPlugin;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.Search;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Configuration;
using cyravik.Services.Helper;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin.CyravikCloud;
using cyravik.Services.SearchFunctions;
using cyravik.Services.WorkflowConfiguration;
using s2industries.ZUGFeRD;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace cyravik.Services.CloudServicGateWayPlugin.CyravikCloud
{
    /// <summary>
    /// The class attribute gives the host a class key, a display name and a description for this
    /// gateway. Each property below that carries the configuration value attribute describes one
    /// settings field by id, prompt, type, position and visibility. Init and the cloud calls then
    /// read the property values, for example the service URL, the credentials and the Debug flag.
    /// </summary>
    [CloudServiceGatewayPluginInfo(CloudServiceGatewayPluginClass = "cyravik.Plugins.CloudServiceGatewayPlugin.Cyravik",
        CloudServiceGatewayPluginName = "cyravik Cloud Services",
        CloudServiceGatewayPluginDescription = "Gateway to cyravik cloud services.")]
    public class CloudServiceGatewayPlugin : ICloudServiceGatewayPlugin
    {
        /// <summary>
        /// Nothing is prepared here. The field initializers give an empty translation key list and
        /// an empty retry dictionary, while configuration, definition, language and the collector
        /// task stay unset until Init runs. CloudServiceGatewayPluginHost is not set here either,
        /// so every log helper depends on it being assigned from outside.
        /// </summary>
        public CloudServiceGatewayPlugin()
        {
 
        }

        #region consts

        /// <summary>
        /// Written into the server setting CyravikCloudServiceGatewayConfigurationVersion near the
        /// end of the install path, so the stored value tells which template a system last
        /// received. The template built by SetSystemCustomizationConfiguration can change while
        /// this constant stays the same, in which case systems keep reporting the same value.
        /// </summary>
        private const string _VERSION = "22.1.1623.8094";


        #endregion consts

        #region privates

        private CloudServiceGatewayPluginConfig _config = null;
        /// <summary>
        /// Identifies the target system. Systemreference selects the system that receives the
        /// structure in InstallPlugin and scopes the root folder lookups in RepairCloudRecognition.
        /// Configurationid and Systemalias appear only in the collector's error log. A null
        /// definition makes InstallPlugin fail inside its own try, which logs the error and
        /// returns.
        /// </summary>
        private dtoCloudservicegatewaypluginconfiguration _definition = null;
        /// <summary>
        /// Holds the task returned by RunBatchCollector. It is null before the first
        /// RestartBatchCollector. CancelBatchCollectorTask sets it back to null only when it finds
        /// the task running or waiting; in any other state it keeps pointing at the finished task.
        /// </summary>
        private Task _batchCollectorTask = null;
        /// <summary>
        /// Paired one to one with _batchCollectorTask. Each restart creates a new source because a
        /// cancelled source stays cancelled. The old source is disposed only together with the task
        /// in CancelBatchCollectorTask.
        /// </summary>
        private CancellationTokenSource _batchCollectorCTS = null;
        /// <summary>
        /// Culture name of system 1, copied in InstallPlugin before any translation.
        /// GetTranslatedString and GetServerFieldString build a CultureInfo from it on every call,
        /// and GetDummyUserSession passes it to the workflow API session. Before the first Init it
        /// is the empty string, which CultureInfo reads as the invariant culture.
        /// </summary>
        private string _language = "";
        /// <summary>
        /// Starts empty, so until InstallPlugin fills it, every GetTranslatedString call returns
        /// its key unchanged. It is a list, not a set, so membership tests walk it from the start.
        /// </summary>
        private List<string> _keys = new List<string>();
        /// <summary>
        /// Cleared by Init and UnInit. The ServiceToken getter treats null, or a value older than
        /// five minutes, as a reason to ask for a new token.
        /// </summary>
        private DateTime? _tokenCreatedTime = null;
        /// <summary>
        /// Last bearer token received from the token endpoint. A failed refresh does not clear it;
        /// only Init and UnInit do. After a refresh error the previous token is therefore still
        /// handed out.
        /// </summary>
        private string _currentServiceToken = null;
        // Results whose auto task could not be completed, by auto task id. The service does not
        // deliver a collected result again, so they are completed on the following passes.
        private Dictionary<int, List<dvObjectProperty>> _uncompletedAutoTasks = new Dictionary<int, List<dvObjectProperty>>();

        
        #endregion privates

        
        #region properties 

        /// <summary>
        /// Read only by LogDebug, which switches debug messages to Info level when this is true. It
        /// has no effect on what is uploaded, collected or completed.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(FieldId = 1, 
            FieldName = "Debug", 
            FieldDescription = "Enables output of debug information to cyravik.Server-Log",
            FieldPrompt = "Enable Debug", 
            FieldType = "B", 
            Position = 0, 
            Required = false, 
            Visible = true)]
        public bool Debug { get; set; } 

        /// <summary>
        /// FieldId and Position are independent. This field has id 6 but position 1, so ids
        /// identify fields while positions order them. The stored values and the display labels are
        /// listed in the same order, three of each, and this is the only field here with IsListType
        /// and LookupValuesOnly set.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(FieldId = 6,
            FieldName = "AttachZUGFeRDOption",
            FieldDescription = "Attach ZUGFeRD from recognition data to PDF / " +
            "Create a validated basic ZUGFeRD from the DV_CLOUDVALIDATION-Workflow. / " +
            "Create a validated extended ZUGFeRD from the DV_CLOUDVALIDATION-Workflow and use the (not validated) positions from the recognition data. ",
            FieldPrompt = "Select ZUGFeRD attaching option",
            FieldType = "S",
            Position = 1,
            ListValuesString = new string[] { "deactivated", "basic", "extended" },
            IsListType = true,
            LookupValues = new string[] { "Deactivated", "Attach validated ZUGFeRD basic", "Attach validated ZUGFeRD extended" },
            LookupValuesOnly = true,
            Required = false,
            Visible = true)]
        public string AttachZUGFeRDOption { get; set; }

        /// <summary>
        /// Base address for every JsonServiceClient created in this class: the token request, the
        /// batch upload, the batch listing and each batch collection. Clients are built per call,
        /// so a changed value is used by the next request without restarting the collector.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(FieldId = 2,
            FieldName = "CloudServicesUrl",
            FieldDescription = "URL to cyravik Cloud-Services (see registration mail)",
            FieldPrompt = "Cloud-Service URL",
            FieldType = "S",
            Position = 4,
            FieldValueString = "https://cds.example",
            Required = false,
            Visible = true)]
        public string CloudServicesUrl { get; set; } 

        /// <summary>
        /// Sent together with the password in every GetServiceToken request that the ServiceToken
        /// getter makes. No other request carries it.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(FieldId = 3, 
            FieldName = "CloudServicesUsername", 
            FieldDescription = "Your username to access cyravik Cloud-Services (see registration mail)", 
            FieldPrompt = "Username", 
            FieldType = "S", 
            Position = 5,
            Required = false,
            Visible = true)]
        public string CloudServicesUsername { get; set; }

        /// <summary>
        /// The only field with Masked set. Its value goes unchanged into the GetServiceToken
        /// request next to the username.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(FieldId = 4, 
            FieldName = "CloudServicesPassword", 
            FieldDescription = "Your password to access cyravik Cloud-Services (see registration mail)", 
            FieldPrompt = "Password", 
            FieldType = "S", 
            Position = 6, 
            Required = false,
            Visible = true,
            Masked = true)]
        public string CloudServicesPassword { get; set; }


        /// <summary>
        /// This field and the two after it are optional text fields at positions 7, 8 and 9,
        /// following the credentials, with field ids 5, 7 and 8.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(FieldId = 5,
            FieldName = "FollowupWorkflowName",
            FieldDescription = "Technical workflowname which will be started after validation task is finished (optional)",
            FieldPrompt = "Followup-Workflow",
            FieldType = "S",
            Position = 7,
            Required = false,
            Visible = true,
            Masked = false)]
        public string FollowupWorkflowName { get; set; }


        [CloudServiceGatewayPluginConfigurationValue(FieldId = 7,
            FieldName = "CustomValidationWorkflowName",
            FieldDescription = "Technical workflowname which will be started after recognition task is finished (optional). Replaces standard validation if configured and will ignore Followup-Workflow field.",
            FieldPrompt = "Custom Validation-Workflow",
            FieldType = "S",
            Position = 8,
            Required = false,
            Visible = true,
            Masked = false)]
        public string CustomValidationWorkflowName { get; set; }

        [CloudServiceGatewayPluginConfigurationValue(FieldId = 8,
            FieldName = "CustomTechnicalTaskName",
            FieldDescription = "Technical taskname of the custom validation workflow (optional). If not specified the name will be \"CLOUDVALIDATION_WAIT_FOR_EXTERNAL_FEEDBACK\".",
            FieldPrompt = "Custom Technical Taskname",
            FieldType = "S",
            Position = 9,
            Required = false,
            Visible = true,
            Masked = false)]
        public string CustomTechnicalTaskName { get; set; }



        /// <summary>
        /// Every cloud call reads this property to obtain the bearer token, so each read may cause
        /// a network round trip to the token endpoint.
        /// </summary>
        public string ServiceToken
        {
            // The whole refresh runs inside one try. A bad URL in the client constructor, a
            // rejected login and a network error are therefore all logged the same way, and none
            // of them reaches the caller.
            get
            {
                
                try
                {
                    JsonServiceClient cloudServicesClient = new JsonServiceClient(this.CloudServicesUrl);

                    // A fresh token is requested whenever no creation time is recorded or the
                    // recorded time is more than five minutes old. Each request builds its own
                    // JsonServiceClient against CloudServicesUrl.
                    if (this._tokenCreatedTime == null || (DateTime.Now.AddMinutes(-5)) > _tokenCreatedTime)
                    {

                        using (cloudServicesClient) {
                            // The request carries only the configured username and password. Both
                            // are read at this moment, so credentials changed on the instance
                            // after Init take effect on the next refresh.
                            GetServiceToken request = new GetServiceToken()
                            {
                                UserLoginName = CloudServicesUsername,
                                UserPassword = CloudServicesPassword
                            };

                            // Send posts the DTO and deserializes the reply. ServiceStack reports
                            // a failed HTTP status as an exception, which the catch below turns
                            // into a log entry.
                            GetServiceTokenResponse response = cloudServicesClient.Send<GetServiceTokenResponse>(request);
                            // Only BearerToken is taken from the reply. A reply without a token
                            // overwrites the previous value with null instead of keeping it.
                            this._currentServiceToken = response.BearerToken;

                        };
                    }
                }
                catch (Exception ex)
                {
                    // A failed token request is logged and not rethrown. The getter then returns
                    // whatever token value was held before, which is null after Init or UnInit.
                    LogError($"Error while aquireing valid service token. Details:{ex}");
                }
                // The value lands unchanged in the BearerToken field of the SendBatch,
                // GetCollectableBatches and CollectBatch requests. A null here means those
                // requests are sent without a token.
                return this._currentServiceToken;
            }
            
            
        }

        /// <summary>
        /// Builds a workflow API session for the first assignee of the task. CompleteTask is run in
        /// the name of that user or group, not the system admin. A task with no assignments throws
        /// on index 0.
        /// </summary>
        private dtoUsersessions GetDummyUserSession(int taskId)
        {
            // Declared outside the lambda because the session and its entities live only inside
            // UnitOfWorkHelpers.Run. The result is mapped after the run has ended.
            Usersessions us = null;
            // A fresh unit of work is opened per call. Every CompleteAutoTask, including retries
            // from _uncompletedAutoTasks, loads its task in its own session.
            UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
            {
                BusinessConnector bc = new BusinessConnector(session);
                // session.Get returns null for an unknown id, and the index access on the next
                // line then throws. The exception reaches CompleteAutoTask's caller, where
                // CollectBatches logs it.
                var task = session.Get<cyravik.Data.Dal.Task>(taskId);
                // Only the first assignment is used. Tasks with several assignees are completed
                // under the first one's rights.
                var assignment = task.TaskAssignments[0];
                // The assignee's Parentobject is loaded as the parent for the session.
                // InitiateTransaction does this only for containers of object type 1; here the
                // parent is taken without checking the assignee's type.
                var parentObject = session.Get<Objects>(assignment.Assignedtogrouporuser.Parentobject);
                // The culture argument is _language, the default culture of system 1 set during
                // Init, not the target system's own culture.
                us = bc.SessionManagement.CreateSessionForWorkflowApi(assignment.Assignedtogrouporuser, parentObject, null, _language);
            });

            // The NHibernate entity is mapped to a DTO because RunApiMethod expects
            // dtoUsersessions and the unit of work that loaded the entity has ended.
            return StaticObjects.AutoMapperInstance.Map<Usersessions, dtoUsersessions>(us);

        }

        /// <summary>
        /// Reading Installed has a side effect. It first renames legacy object types to their DV_
        /// names, so the existence check below also finds older installations.
        /// </summary>
        public bool Installed
        {
            get {
                bool res = false;
                try
                {
                    // Runs in its own unit of work, separate from the one InstallPlugin opens
                    // afterwards. Init reads this property first, so the renames happen before
                    // InstallPlugin's session loads any type.
                    cyravik.Services.Common.UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
                    {
                        // Built from the bare session, without the synthetic SYSTEM admin context
                        // that InstallPlugin creates for the install.
                        var bc = new BusinessConnector(session);
                        CheckAndCorrectOldObjecttypeNames(bc);
                        // Either of the two folder types is enough to count as installed. A
                        // half-installed system is therefore passed to RepairCloudRecognition.
                        if (bc.ObjectTypes.GetObjectTypes().ToList().Exists(ot => ot.Name.EqualsIgnoreCase("DV_CloudRecognition")) ||
                        bc.ObjectTypes.GetObjectTypes().ToList().Exists(ot => ot.Name.EqualsIgnoreCase("DV_CloudValidation")))
                        {
                            res = true;
                        }
                    });
                }
                catch (Exception ex)
                {
                    // A failure leaves res false. Init then applies the full template instead of
                    // the trimmed repair template.
                    LogError($"Error while checking if invoice cloud recognition has been installed already. Details:{ex}");
                } 
                return res;
            }
        }

        /// <summary>
        /// Supplies the logger behind LogInfo, LogError, LogWarn and LogDebug, the direct warning
        /// in RepairCloudRecognition, and RunApiMethod used by CompleteAutoTask. It has to be
        /// assigned before Init, because both the install path and the collector log through it.
        /// </summary>
        public ICloudServiceGatewayPluginHost CloudServiceGatewayPluginHost { get; set; }
        #endregion properties
        #region method

        
        /// <summary>
        /// Init resets the token state and installs or repairs the structure before starting the
        /// collector. If InstallPlugin throws, the collector is not started for this configuration.
        /// </summary>
        public void Init(CloudServiceGatewayPluginConfig config, dtoCloudservicegatewaypluginconfiguration definition)
        {
            this._config = config;
            this._definition = definition;
            // Clearing both token fields makes the next ServiceToken read request a new token with
            // the current username and password.
            this._tokenCreatedTime = null;
            this._currentServiceToken = null;
            // abortInstall reacts only to exceptions that escape InstallPlugin. That method logs
            // and swallows failures inside its own try, so the collector usually starts even after
            // a failed install. Only an exception raised while logging the error would stop it.
            var abortInstall = false;
            try
            {
                // Installed is evaluated before InstallPlugin runs, so the legacy renaming happens
                // first and the repair branch sees the corrected names.
                InstallPlugin(Installed, this.CloudServicesUrl, this.CloudServicesUsername, this.CloudServicesPassword);
            }
            catch (Exception)
            {
                abortInstall = true;
            }
            if (!abortInstall)
            {
                // RestartBatchCollector cancels a collector left from a previous Init before
                // starting the new one. The first collect pass runs synchronously inside this
                // call.
                RestartBatchCollector();
            }
            
        }

        

        /// <summary>
        /// One unit of work covers the whole install. Language loading, legacy rule renaming,
        /// customization, workflow models, folder locking, the version setting and the definition
        /// cleanup all share a single session.
        /// </summary>
        private void InstallPlugin(bool installed, string cloudServicesUrl, string cloudServicesUsername, string cloudServicesPassword)
        {
            try
            {
                cyravik.Services.Common.UnitOfWorkHelpers.Run(new UnitOfWork(), session =>
                {
                    BusinessConnector bc = null;




                    // Both are created only for an active target system. bc below gates the whole
                    // install, and us stays null on the skip path.
                    Usersessions us = null;
                    dvValidatedRequestContext dvrc = null;

                    
                        // The global system (id 1) supplies the language for all translated names
                        // and prompts, whatever system this configuration belongs to.
                        var systemReference = session.Get<cyravik.Data.Dal.Registeredsystems>(1);

                        // Overwritten on every Init. All names, prompts and folder names produced
                        // later in this call use this culture.
                        _language = systemReference.Defaultculture;

                        // The two true arguments ask the manager to load the set if it is not
                        // cached and to fall back through parent cultures. Keys from a neutral or
                        // invariant resource therefore count as translatable too.
                        var resourceSet = _docResourceManager.GetResourceSet(
                            new CultureInfo(_language),
                            true,
                            true);

                        // _keys records which names the resource set can translate.
                        // GetTranslatedString returns the key itself for anything missing, so an
                        // absent resource shows the raw key and does not throw.
                        foreach (System.Collections.DictionaryEntry entry in resourceSet)
                        {
                            // Each Init appends to _keys again, so the list can hold duplicates.
                            // This does not matter, because only Contains is used on it.
                            _keys.Add((string)entry.Key);
                        }
                    


                    // The target system is loaded separately from system 1. session.Get gives null
                    // for an unknown id.
                    var rs = session.Get<Registeredsystems>(_definition.Systemreference);

                    // Status values 1 and 3 are treated as inactive. For those systems no session
                    // is built and bc stays null, so nothing is installed and a warning is written
                    // instead.
                    if (rs != null && rs.Systemstatus != 1 && rs.Systemstatus != 3)
                    {


                        // A synthetic SYSTEM admin session is built from the target system's admin
                        // group, so the customization and rights checks run with import-admin and
                        // admin flags set.
                        us = new Usersessions
                        {
                            CurrentExecutionContext = cyravik.Data.Dal.ExecutionContext.DvImportContext,
                            UiCulture = rs.Defaultculture,
                            Systemreference = rs.Systemreferenceid,
                            User = rs.Admingroup,
                            Userloginname = "SYSTEM",
                            Usergroup = rs.Admingroup,
                            Usergroupname = "SYSTEM",
                            IsImportAdmin = 1,
                            IsAdmin = 1 
                        };


                        // IsGlobal is true only when the target itself is system 1. UserId and the
                        // user session both use the system's admin group id.
                        dvrc = new dvValidatedRequestContext
                        {
                            UserSession = us,
                            SystemReference = rs,
                            UserId = rs.Admingroup,
                            SystemReferenceId = rs.Systemreferenceid,
                            IsApiUser = false,
                            IsGlobal = rs.Systemreferenceid == 1
                        };

                        // Every structure call below goes either through this connector or through
                        // the same session and user session, passed explicitly to the helper
                        // methods.
                        bc = new BusinessConnector(new cyravik.Services.Common.BusinessContext(session, us, dvrc));
                    }
                    if (bc != null)
                    {
                        // Legacy access rule names are corrected before the customization is
                        // applied. RepairCloudRecognition matches on the new names only.
                        CheckOldRulesAndCorrect(bc);
                        // The full template is built for the target system id, which also becomes
                        // Systemreference on each access rule.
                        var serverCustomization = SetSystemCustomizationConfiguration(us.Systemreference);
                        // installed comes from the Installed read in Init. When it is false, the
                        // full template goes out unchanged: all settings, four types, four rules
                        // with rights, all field definitions and both root folders.
                        if (installed)
                        {
                            // On an existing installation the template is trimmed so that
                            // settings, rules and folders already present are not applied a second
                            // time.
                            serverCustomization = RepairCloudRecognition(serverCustomization, bc);
                        }

                        if (serverCustomization != null)
                        {
                            try
                            {
                                // A failed customization is logged and not rethrown. Workflows,
                                // folder locking and the version setting below still run against
                                // whatever structure exists.
                                bc.Customization.SetSystemCustomization(new Admin_SetSystemCustomization { ServerCustomization = serverCustomization, SystemReferenceId = us.Systemreference }, isSystemContext: false, cloudRecognitionContext: true);

                            }
                            catch (Exception ex)
                            {
                                LogError($"Error while installing DV_CloudRecognition structure. [SetSystemCustomization] Details:{ex}");
                            }

                        }
                        // Workflow models are created or refreshed after the customization,
                        // because registration needs the DV_CloudRecognition object type that the
                        // customization creates.
                        CreateSystemWorkflowsForCloudRecognition(rs.Systemreferenceid, session, us);
                        // Locking runs after the customization, so root folders created in this
                        // same session can be found by the search.
                        LockCloudRecognitionObjectInTree(session, us, rs.Systemreferenceid);

                        // Releases the cached resource sets. Later translation calls reload them
                        // from the assembly.
                        _docResourceManager.ReleaseAllResources();

                        // Records which structure version was installed for this system. The value
                        // is the _VERSION constant.
                        bc.ServerSettings.SetServerSetting(new Serversettings { Settingkey = "CyravikCloudServiceGatewayConfigurationVersion", Settingtext = _VERSION, Systemreference = us.Systemreference });
                        // Runs last, after the customization, so that field definitions a previous
                        // layout left on DV_CloudValidationDocument are removed. The current
                        // layout replaced them with numbered and renamed fields.
                        DeleteUnnecessaryObjectTypeDefinitions(bc);
                    }
                    else
                    {
                        // Inside this branch rs may be null when the configured system id does not
                        // exist. The interpolation then throws, and the outer catch logs it as an
                        // install error.
                        LogWarn($"The system with the id {rs.Systemreferenceid} is deactivated.");
                    }
                });
            }
            catch (Exception ex)
            {
                LogError($"Error while installing DV_CloudRecognition structure. Details:{ex}");
            }
        }


        /// <summary>
        /// Removes the un-numbered field definitions such as NET, TAXRATE and INVOICENUMBER. The
        /// template now defines NET1 to NET3, TAXRATE1 to TAXRATE3 and so on instead.
        /// </summary>
        private void DeleteUnnecessaryObjectTypeDefinitions(BusinessConnector bc)
        {
            var objectType = bc.ObjectTypes.GetObjectTypeByName("DV_CloudValidationDocument");
            // objectType is dereferenced without a check, so this requires
            // DV_CloudValidationDocument to exist, which the customization applied just before
            // provides.
            var objectTypedefinitions = bc.ObjecttypeDefinition.GetObjectTypeDefinitionForType(objectType.Objecttypeid);
            // Matches are gathered first and deleted afterwards, so the collection being iterated
            // is not changed while iterating.
            IList<Objecttypedefinition> otdsTodelete = new List<Objecttypedefinition>(); ;
            if (objectTypedefinitions != null && objectTypedefinitions.Count > 0)
            {
                foreach (var otd in objectTypedefinitions)
                {
                    // The names are compared exactly and case-sensitively. The numbered
                    // replacements such as NET1 or TAXRATE2 are not listed, so they are kept.
                    if (otd.Fieldname == "NET" || otd.Fieldname == "TAXRATE" || otd.Fieldname == "TAXAMOUNT" ||
                        otd.Fieldname == "ZUGFERDDATA" || otd.Fieldname == "RECEIPTTYPE" || otd.Fieldname == "INVOICENUMBER" ||
                        otd.Fieldname == "DATEOFISSUE")
                    {
                        otdsTodelete.Add(otd);
                    }
                }
            }
            if (otdsTodelete.Count > 0)
            {
                foreach (var otd in otdsTodelete)
                {
                    // One delete call per match, by id, through the definition service.
                    bc.ObjecttypeDefinition.DeleteObjectTypeDefinition(otd.Objecttypedefinitionid);
                }
            }
        }

        /// <summary>
        /// Maps the legacy German access rule names to the current DV_ names. Only the loaded
        /// entities are changed; no explicit save is made here.
        /// </summary>
        private void CheckOldRulesAndCorrect(BusinessConnector bc)
        {
            IList<Constr> accessRules = null;

            // Each rule is tested against all four legacy names in turn. No new name equals a
            // later legacy name, so a rule changes at most once per call. A null list skips the
            // loop.
            accessRules = bc.AccessRuleSecurity.GetAccessRules(new LocalAdmin_GetAccessRules());

            if (accessRules != null)
            {
                foreach (var rule in accessRules)
                {
                    if (rule.Constraintname == "DV_Belegerkennung")
                    {
                        rule.Constraintname = "DV_CloudRecognition";
                    }

                    if (rule.Constraintname == "DV_Belegerkennungsdokument")
                    {
                        rule.Constraintname = "DV_CloudRecognitionDocument";
                    }

                    if (rule.Constraintname == "DV_Eingangsrechnung")
                    {
                        rule.Constraintname = "DV_CloudValidation";
                    }

                    if (rule.Constraintname == "DV_Eingangsrechnungsdokument")
                    {
                        rule.Constraintname = "DV_CloudValidationDocument";
                    }
                }
            }
        }

        
        /// <summary>
        /// Each legacy or unprefixed object type name is renamed to its DV_ form. Both older
        /// spellings map onto the same target, so running this more than once has no further
        /// effect.
        /// </summary>
        private void CheckAndCorrectOldObjecttypeNames(BusinessConnector bc)
        {
            Objecttypes objectType = null;

            // Each block acts only when the lookup finds the name; a name that is not found leaves
            // that type untouched. The renames run recognition before validation, and folder types
            // before document types.
            objectType = bc.ObjectTypes.GetObjectTypeByName("DV_Belegerkennung");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudRecognition";
                this.UpdateCorrectedObjectType(bc, objectType);
            }


            objectType = bc.ObjectTypes.GetObjectTypeByName("CloudRecognition");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudRecognition";
                this.UpdateCorrectedObjectType(bc, objectType);
            }


            objectType = bc.ObjectTypes.GetObjectTypeByName("DV_Belegerkennungsdokument");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudRecognitionDocument";
                this.UpdateCorrectedObjectType(bc, objectType);
            }


            objectType = bc.ObjectTypes.GetObjectTypeByName("CloudRecognitionDocument");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudRecognitionDocument";
                this.UpdateCorrectedObjectType(bc, objectType);
            }



            objectType = bc.ObjectTypes.GetObjectTypeByName("DV_Eingangsrechnung");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudValidation";
                this.UpdateCorrectedObjectType(bc, objectType);
            }


            objectType = bc.ObjectTypes.GetObjectTypeByName("CloudValidation");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudValidation";
                this.UpdateCorrectedObjectType(bc, objectType);
            }


            objectType = bc.ObjectTypes.GetObjectTypeByName("DV_Eingangsrechnungsdokument");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudValidationDocument";
                this.UpdateCorrectedObjectType(bc, objectType);
            }


            objectType = bc.ObjectTypes.GetObjectTypeByName("CloudValidationDocument");
            if (objectType != null)
            {
                objectType.Name = "DV_CloudValidationDocument";
                this.UpdateCorrectedObjectType(bc, objectType);
            }
        }
        /// <summary>
        /// The renamed type is passed both to the object type service and to the NHibernate
        /// session, so the new name is persisted within the caller's unit of work.
        /// </summary>
        private void UpdateCorrectedObjectType(BusinessConnector bc, Objecttypes ot)
        {
            // Every caller in this class checks for null before calling. The guard keeps a direct
            // call with null from failing.
            if (ot != null)
            {
                bc.ObjectTypes.SetObjectType(ot, null);

                bc.CurrentSession.Update(ot);

            }
        }

        /// <summary>
        /// Trims the full template down to what is missing. Settings equal in key and text are
        /// dropped; rules that already exist are dropped together with all assignments; folders are
        /// left out when they already exist.
        /// </summary>
        private dtoServerCustomization RepairCloudRecognition(dtoServerCustomization serverCustomization, BusinessConnector bc)
        {
            // All settings visible to the connector are loaded once. The lambda below calls ToList
            // on them again for each template setting.
            var serverSettingsRes = bc.ServerSettings.GetServerSettings(null);

            // A setting is skipped only when both key and text match. A changed script text is
            // therefore written again on repair.
            var serverSettingsCheck = serverCustomization.ServerSettings.Where(tmp2SS => serverSettingsRes.ToList()
            .Exists(tmp3SS => tmp3SS.Settingkey.Equals(tmp2SS.Settingkey) && tmp3SS.Settingtext.Equals(tmp2SS.Settingtext)));

            // Except compares the template settings by reference. This works because
            // serverSettingsCheck yields the same instances taken from the template list. Example:
            // of the three script settings, two unchanged ones are dropped and only the edited one
            // is applied again.
            serverCustomization.ServerSettings = serverCustomization.ServerSettings.Except(serverSettingsCheck).ToList();

            try
            {
                // The rule lookup and every Single call share this try. A template mismatch for
                // one rule stops the rule pass there, while trimming already done on settings and
                // earlier rules is kept.
                var accessRulesRes = bc.AccessRuleSecurity.GetAccessRules(new LocalAdmin_GetAccessRules());

                foreach (var rule in accessRulesRes)
                {
                    if (rule.Constraintname == "DV_CloudRecognition" || rule.Constraintname == "DV_CloudValidation" || rule.Constraintname == "DV_CloudValidationDocument" || rule.Constraintname == "DV_CloudRecognitionDocument")
                    {
                        // Single expects exactly one template rule per name. The exception it
                        // throws on zero or several matches is caught below and only logged as a
                        // warning.
                        var accessRuleCheck = serverCustomization.AccessRules.Single(r => r.Constraintname == rule.Constraintname);
                        // Removing from the template list inside the loop is safe, because the
                        // loop walks the loaded rules and not the template list.
                        serverCustomization.AccessRules.Remove(accessRuleCheck);
                        // Once any DV_ rule exists, all template assignments are dropped, so
                        // existing rights for group 1 are never changed on repair.
                        serverCustomization.AccessRuleAssignments = null;
                    }
                }
            }
            catch (Exception ex)
            {
                CloudServiceGatewayPluginHost.Log.WarnFormat("Error while checking access rules. Details:{0}", ex);
            }

            // Both types are looked up by their current DV_ names, which the Installed check has
            // already renamed. A type that is not found skips its folder query and counts as an
            // absent folder.
            var cloudRecognition = bc.ObjectTypes.GetObjectTypeByName("DV_CloudRecognition");
            var cloudValidation = bc.ObjectTypes.GetObjectTypeByName("DV_CloudValidation");
            Objects wfFolderRes = null;
            Objects inFolderRes = null;
            if (cloudRecognition != null)
            {
                // A root folder is identified by its type, its translated name, the configured
                // system and parent 0. A renamed folder or a changed language is therefore not
                // recognised and leads to a new folder.
                wfFolderRes = bc.CurrentSession.CreateCriteria(typeof(Objects))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Objecttype", cloudRecognition.Objecttypeid))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Name", GetTranslatedString("CloudRecognitionFolderName")))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Systemreference", _definition.Systemreference))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Parentobject", 0))
                      .UniqueResult<Objects>();

            }
            // Same lookup for the validation folder, keyed by its own translated folder name and
            // the same system and parent.
            if (cloudValidation != null)
            {
                inFolderRes = bc.CurrentSession.CreateCriteria(typeof(Objects))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Objecttype", cloudValidation.Objecttypeid))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Name", GetTranslatedString("CloudValidationFolderName")))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Systemreference", _definition.Systemreference))
                      .Add(NHibernate.Criterion.Restrictions.Eq("Parentobject", 0))
                      .UniqueResult<Objects>();

            }

            // When both folders exist, no structure is created. When only one exists, the template
            // is replaced below by the XML for the missing one alone.
            if (wfFolderRes != null || inFolderRes != null)
            {
                serverCustomization.StructureXMLTemplate = null;
            }


            // Example: the recognition folder exists and the validation folder does not, so only
            // the validation folder XML is applied. If neither folder is found, both branches are
            // skipped and the two-folder template from SetSystemCustomizationConfiguration stays
            // as built.
            if (wfFolderRes != null && inFolderRes == null)
            {
                serverCustomization.StructureXMLTemplate = "<object type = \"DV_CloudValidation\" obj.Name = \"" + GetTranslatedString("CloudValidationFolderName") + "\" obj.description = \"\" />";
            }

            if (inFolderRes != null && wfFolderRes == null)
            {
                serverCustomization.StructureXMLTemplate = "<object type = \"DV_CloudRecognition\" obj.Name = \"" + GetTranslatedString("CloudRecognitionFolderName") + "\" obj.description = \"\" />";
            }

            // The instance passed in is returned, trimmed in place, and InstallPlugin keeps using
            // that same object.
            return serverCustomization;
        }

        /// <summary>
        /// Creates or refreshes the two system workflow models, identified by fixed GUIDs. Existing
        /// models are updated in place, so their ids and registrations are kept.
        /// </summary>
        private void CreateSystemWorkflowsForCloudRecognition(int systemreferenceid, NHibernate.ISession session, Usersessions userSessions)
        {
            // These business objects get no request context, unlike the connector that
            // InstallPlugin built.
            var bot = new BusinessObjectTypes(new cyravik.Services.Common.BusinessContext(session, userSessions, null));
            cyravik.Data.Dal.Objecttypes objectType = null;
            try
            {
                // Only an exception is logged. If the lookup returns null without throwing,
                // objectType stays null as well and the registration is skipped without any log
                // entry.
                objectType = bot.GetObjectTypeByName("DV_CloudRecognition");
            }
            catch (Exception ex)
            {
                // When the type is missing the models are still created, but the recognition model
                // is not registered to any object type.
                LogError($"Could not find Objecttype {GetTranslatedString("CloudRecognitionFolder")}. The Workflowregistration will be skipped. Details:{ex}");
            }

            var bc = new BusinessWorkflowConfiguration(new cyravik.Services.Common.BusinessContext(session, userSessions, null));

            // Models are found by their fixed GUID, not by name, so a renamed model is refreshed
            // rather than duplicated.
            IList<Workflowmodel> session_workflows = bc.GetWorkflowModels(new GetWorkflowModelEntries
            {
                FilterByWorkflowModelGuid = "EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3",
            });
            // A model is reused only when exactly one row matches the GUID. Zero or several
            // matches lead to a new model with the same GUID.
            var workflowmodel = session_workflows != null && session_workflows.Count == 1
                ? bc.Session.Get<Workflowmodelfull>(session_workflows[0].Workflowmodelid)
                : null;

            if (workflowmodel != null)
            {
                // Every descriptive field is overwritten on refresh, including Enabled and
                // Systemreference. A model disabled or edited by hand is reset to these values on
                // the next Init.
                workflowmodel.Category = "SYSTEM";
                workflowmodel.Description = "WF_SYS_CLOUDRECOGNITION";
                workflowmodel.Displayname = GetTranslatedString("WF_SYS_CLOUDRECOGNITION");
                workflowmodel.Enabled = true;
                workflowmodel.Name = "WF_SYS_CLOUDRECOGNITION";
                workflowmodel.Systemreference = systemreferenceid;
                workflowmodel.Workflowmodeltype = 1;
                workflowmodel.Workflowmodelversion = 1;
                // Both branches reset the workflow definition to an empty string on every install,
                // so whatever is stored there is overwritten each time.
                workflowmodel.Workflowdefinition = string.Empty;
                workflowmodel.Dateedited = DateTime.Now;
                workflowmodel.Useredited = userSessions.User;
                workflowmodel.Editedusername = userSessions.Userloginname;


                session.Update(workflowmodel);
            }
            else
            {
                // A new model records user 0 and the creator name SYSTEM. The refresh branch
                // instead writes the current session's user into the edit fields.
                workflowmodel = new Workflowmodelfull
                {
                    Category = "SYSTEM",
                    Createdusername = "SYSTEM",
                    Datecreated = DateTime.Now,
                    Description = "WF_SYS_CLOUDRECOGNITION",
                    Displayname = GetTranslatedString("WF_SYS_CLOUDRECOGNITION"),
                    Enabled = true,
                    Name = "WF_SYS_CLOUDRECOGNITION",
                    Systemreference = systemreferenceid,
                    Usercreated = 0,
                    Workflowmodelguid = Guid.Parse("EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3"),
                    Workflowmodeltype = 1,
                    Workflowmodelversion = 1,
                    Workflowdefinition = string.Empty,
                };



                // Saving first gives the model its Workflowmodelid, which the registration below
                // needs to load the matching Workflowmodel entity.
                session.Save(workflowmodel);

                // Only a newly created recognition model gets a registration ("*" lets any role
                // start it). Refreshed models keep whatever registration they already have.
                if (objectType != null)
                {
                    var workflowmodelregistration = new Workflowmodelregistration
                    {
                        Objecttype = objectType.Objecttypeid,
                        Startbyrole = "*",
                        Workflowmodel = session.Get<Workflowmodel>(workflowmodel.Workflowmodelid),
                        Registrationtype = 1
                    };

                    session.Save(workflowmodelregistration);
                }
            }


            // The validation model follows the same find-or-create steps under its own fixed GUID.
            IList<Workflowmodel> session_workflows2 = bc.GetWorkflowModels(new GetWorkflowModelEntries
            {
                FilterByWorkflowModelGuid = "415E389E-B22A-47FD-81B7-7DC0BBF1F791",
            });
            var workflowmodel2 = session_workflows2 != null && session_workflows2.Count == 1
                ? bc.Session.Get<Workflowmodelfull>(session_workflows2[0].Workflowmodelid)
                : null;

            if (workflowmodel2 != null)
            {
                workflowmodel2.Category = "SYSTEM";
                workflowmodel2.Description = "WF_SYS_CLOUDVALIDATION";
                workflowmodel2.Displayname = GetTranslatedString("WF_SYS_CLOUDVALIDATION");
                workflowmodel2.Enabled = true;
                workflowmodel2.Name = "WF_SYS_CLOUDVALIDATION";
                workflowmodel2.Systemreference = systemreferenceid;
                workflowmodel2.Workflowmodeltype = 1;
                workflowmodel2.Workflowmodelversion = 1;
                workflowmodel2.Workflowdefinition = string.Empty;
                workflowmodel2.Dateedited = DateTime.Now;
                workflowmodel2.Useredited = userSessions.User;
                workflowmodel2.Editedusername = userSessions.Userloginname;

                session.Update(workflowmodel2);
            }
            else
            {
                // The validation model is created without any object type registration.
                workflowmodel2 = new Workflowmodelfull
                {
                    Category = "SYSTEM",
                    Createdusername = "SYSTEM",
                    Datecreated = DateTime.Now,
                    Description = "WF_SYS_CLOUDVALIDATION",
                    Displayname = GetTranslatedString("WF_SYS_CLOUDVALIDATION"),
                    Enabled = true,
                    Name = "WF_SYS_CLOUDVALIDATION",
                    Systemreference = systemreferenceid,
                    Usercreated = 0,
                    Workflowmodelguid = Guid.Parse("415E389E-B22A-47FD-81B7-7DC0BBF1F791"),
                    Workflowmodeltype = 1,
                    Workflowmodelversion = 1,
                    Workflowdefinition = string.Empty,
                };

                session.Save(workflowmodel2);
            }
        }

        /// <summary>
        /// Builds the full customization template: the validation grid scripts, four object types
        /// with ids 5 to 8, their access rules and rights for group 1, the field layouts and the
        /// two root folders.
        /// </summary>
        private dtoServerCustomization SetSystemCustomizationConfiguration(int systemReferenceId)
        {

            // A new template is built on each call, so trimming done by RepairCloudRecognition
            // never carries over to a later Init.
            var serverCustomization = new dtoServerCustomization();

            // A worked block in the VAT script: net 100, rate 19 and tax 19 give add(100, 19) =
            // 119 and mult(100, 19) = round(100 × 119) / 100 = 119, so the block is CORRECT and
            // green. Net with only the rate or only the tax is INCOMPLETE and yellow; any other
            // partial block is INCORRECT and red. The block grosses are summed and compared with
            // Gross. When Gross changes colour, ArithmeticalValidation is set to LookupValues[1]
            // on a match or LookupValues[2] otherwise. The second script colours
            // ArithmeticalValidation by its value, the third Taskresult.
            serverCustomization.ServerSettings = new List<dtoServersettings>
            {
                new dtoServersettings
                {
                    // The script is stored as a server setting and run in the validation grid
                    // renderer. It checks each of the three tax blocks and the total gross, then
                    // colours the fields.
                    Settingkey = "CustomValidationScript_CloudValvalidateVAT",
                    Settingtext = 
                    "function CloudValvalidateVAT(property, val, meta, rec) {\n" +
                    "	try {\n" +
                    "		var validFieldNames = ['WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net1', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate1', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount1', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net2', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate2', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount2', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net3', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate3', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount3', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross'];\n" +
                    "		const backgroundColor = {\n" +
                    "			green: '#72a372',\n" +
                    "			yellow: '#fdfd96',\n" +
                    "			red: '#cc8f8f'\n" +
                    "		};\n" +
                    "		const validationStatus = {\n" +
                    "			correct: 'CORRECT',\n" +
                    "			incomplete: 'INCOMPLETE',\n" +
                    "			incorrect: 'INCORRECT',\n" +
                    "			empty: 'EMPTY'\n" +
                    "		}\n" +
                    "		var worstStatus = validationStatus.empty;\n" +
                    "		if (validFieldNames.includes(rec.get('FieldName'))) {\n" +
                    "			var isValidValue = function (v) {\n" +
                    "				return !Ext.isEmpty(v) && Ext.isNumeric(v) && !isNaN(v);\n" +
                    "			}\n" +
                    "\n" +
                    "			var digitFactor = function (a, b) {\n" +
                    "				var maxPrecision = Math.max(2, decimalCount(a), decimalCount(b));\n" +
                    "				return Math.pow(10, maxPrecision);\n" +
                    "			}\n" +
                    "\n" +
                    "			var mult = function (a, b) {\n" +
                    "				var df = digitFactor(a, b);\n" +
                    "				return (Math.round(a * (100 + b))) / df;\n" +
                    "			}\n" +
                    "\n" +
                    "			var add = function (a, b) {\n" +
                    "				var df = digitFactor(a, b);\n" +
                    "				return (Math.round((a + b) * df)) / df;\n" +
                    "			}\n" +
                    "\n" +
                    "			var setCorrect = function (correct, worstSumBlock) {\n" +
                    "				if (correct) {\n" +
                    "					bgColor = backgroundColor.green;\n" +
                    "					if (worstSumBlock === validationStatus.incorrect) {\n" +
                    "						bgColor = backgroundColor.red;\n" +
                    "					} else {\n" +
                    "						if (worstSumBlock === validationStatus.incomplete) {\n" +
                    "							bgColor = backgroundColor.yellow;\n" +
                    "						}\n" +
                    "					}\n" +
                    "\n" +
                    "					var oldGrossBgColor = gross.get('Backgroundcolor');\n" +
                    "					var oldarithmeticalValidationBgColor = arithmeticalValidation.get('Backgroundcolor', bgColor);\n" +
                    "					var oldarithmeticalValidationValue = arithmeticalValidation.get('value', bgColor);\n" +
                    "\n" +
                    "					if (oldGrossBgColor != bgColor) {\n" +
                    "						gross.set('Backgroundcolor', bgColor);\n" +
                    "						if (oldarithmeticalValidationBgColor != bgColor) {\n" +
                    "							arithmeticalValidation.set('Backgroundcolor', bgColor);\n" +
                    "						}\n" +
                    "\n" +
                    "						if (oldarithmeticalValidationValue != arithmeticalValidation.get('LookupValues')[1]) {\n" +
                    "							arithmeticalValidation.set('value', arithmeticalValidation.get('LookupValues')[1]);\n" +
                    "						}\n" +
                    "					}\n" +
                    "\n" +
                    "\n" +
                    "				} else {\n" +
                    "					bgColor = backgroundColor.red;\n" +
                    "					if (worstSumBlock === validationStatus.incomplete) {\n" +
                    "						bgColor = backgroundColor.yellow;\n" +
                    "					}\n" +
                    "					var oldGrossBgColor = gross.get('Backgroundcolor');\n" +
                    "					var oldarithmeticalValidationBgColor = arithmeticalValidation.get('Backgroundcolor', bgColor);\n" +
                    "					var oldarithmeticalValidationValue = arithmeticalValidation.get('value', bgColor);\n" +
                    "\n" +
                    "					if (oldGrossBgColor != bgColor) {\n" +
                    "						gross.set('Backgroundcolor', bgColor);\n" +
                    "						if (oldarithmeticalValidationBgColor != bgColor) {\n" +
                    "							arithmeticalValidation.set('Backgroundcolor', bgColor);\n" +
                    "						}\n" +
                    "\n" +
                    "						if (oldarithmeticalValidationValue != arithmeticalValidation.get('LookupValues')[2]) {\n" +
                    "							arithmeticalValidation.set('value', arithmeticalValidation.get('LookupValues')[2]);\n" +
                    "						}\n" +
                    "					}\n" +
                    "\n" +
                    "\n" +
                    "				}\n" +
                    "			}\n" +
                    "\n" +
                    "			var decimalCount = function (num) {\n" +
                    "				// Convert to String\n" +
                    "				const numStr = String(num);\n" +
                    "				// Replace possible '.' characters with ',' characters.\n" +
                    "				numStr.replace('.', ',');\n" +
                    "				// String Contains Decimal\n" +
                    "				if (numStr.includes(',')) {\n" +
                    "					return numStr.split(',')[1].length;\n" +
                    "				};\n" +
                    "				// String Does Not Contain Decimal\n" +
                    "				return 0;\n" +
                    "			};\n" +
                    "\n" +
                    "			var getWorstStatus = function (originalStatus, statusToCompareWith) {\n" +
                    "				var newStatus = originalStatus;\n" +
                    "				if (originalStatus !== statusToCompareWith) {\n" +
                    "					if (statusToCompareWith === validationStatus.incorrect) {\n" +
                    "						newStatus = statusToCompareWith;\n" +
                    "					} else {\n" +
                    "						if (statusToCompareWith === validationStatus.incomplete && originalStatus !== validationStatus.incorrect) {\n" +
                    "							newStatus = statusToCompareWith;\n" +
                    "						} else {\n" +
                    "							if (statusToCompareWith === validationStatus.correct && (originalStatus !== validationStatus.incorrect && originalStatus !== validationStatus.incomplete)) {\n" +
                    "								newStatus = statusToCompareWith;\n" +
                    "							}\n" +
                    "						}\n" +
                    "					}\n" +
                    "				}\n" +
                    "				return newStatus;\n" +
                    "			};\n" +
                    "\n" +
                    "			var gridStore = property.grid.getStore();\n" +
                    "			var net1 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net1');\n" +
                    "			var taxRate1 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate1');\n" +
                    "			var taxAmount1 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount1');\n" +
                    "			var net2 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net2');\n" +
                    "			var taxRate2 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate2');\n" +
                    "			var taxAmount2 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount2');\n" +
                    "			var net3 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net3');\n" +
                    "			var taxRate3 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate3');\n" +
                    "			var taxAmount3 = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount3');\n" +
                    "			var gross = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross');\n" +
                    "			var arithmeticalValidation = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ArithmeticalValidation');\n" +
                    "			var calcValues = [{\n" +
                    "				'net': parseFloat(net1.get('value')),\n" +
                    "				'taxRate': parseFloat(taxRate1.get('value')),\n" +
                    "				'taxAmount': parseFloat(taxAmount1.get('value')),\n" +
                    "				'netRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net1'),\n" +
                    "				'taxRateRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate1'),\n" +
                    "				'taxAmountRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount1')\n" +
                    "			},\n" +
                    "			{\n" +
                    "				'net': parseFloat(net2.get('value')),\n" +
                    "				'taxRate': parseFloat(taxRate2.get('value')),\n" +
                    "				'taxAmount': parseFloat(taxAmount2.get('value')),\n" +
                    "				'netRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net2'),\n" +
                    "				'taxRateRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate2'),\n" +
                    "				'taxAmountRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount2')\n" +
                    "			},\n" +
                    "			{\n" +
                    "				'net': parseFloat(net3.get('value')),\n" +
                    "				'taxRate': parseFloat(taxRate3.get('value')),\n" +
                    "				'taxAmount': parseFloat(taxAmount3.get('value')),\n" +
                    "				'netRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net3'),\n" +
                    "				'taxRateRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate3'),\n" +
                    "				'taxAmountRecord': gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount3')\n" +
                    "			}];\n" +
                    "			//wenn mwst auch da, dann schauen ob es stimmt wenn nicht rot machen\n" +
                    "			//am ende alle brutto werte summieren wenn nicht brutto gesamt dann brutto gesamt rot\n" +
                    "			//Wenn irgendwas rot dann rechnerisch korrekt rot\n" +
                    "			//wenn brutto ok, dann rechnerisch korrekt auf \n" +
                    "\n" +
                    "			//einzelne brutto werte berechnen wenn möglich und setzen des validationStatus\n" +
                    "			var calculatedGross = 0;\n" +
                    "			for (var i = 0; i < 3; i++) {\n" +
                    "				var v = calcValues[i];\n" +
                    "				try {\n" +
                    "					if (isValidValue(v.net) || isValidValue(v.taxAmount) || isValidValue(v.taxRate)) {\n" +
                    "						if (isValidValue(v.net) && isValidValue(v.taxAmount)) {\n" +
                    "							v.gross = add(v.net, v.taxAmount);\n" +
                    "							calculatedGross = add(calculatedGross, v.gross);\n" +
                    "							if (isValidValue(v.taxRate)) {\n" +
                    "								v.valid = v.gross === mult(v.net, v.taxRate) ? validationStatus.correct : validationStatus.incorrect;\n" +
                    "							} else {\n" +
                    "								v.valid = validationStatus.incomplete;\n" +
                    "							}\n" +
                    "						} else if (isValidValue(v.net) && isValidValue(v.taxRate)) {\n" +
                    "							v.gross = mult(v.net, v.taxRate);\n" +
                    "							calculatedGross = add(calculatedGross, v.gross);\n" +
                    "							if (isValidValue(v.taxAmount)) {\n" +
                    "								v.valid = v.gross === add(v.net, v.taxAmount) ? validationStatus.correct : validationStatus.incorrect;\n" +
                    "							} else {\n" +
                    "								v.valid = validationStatus.incomplete;\n" +
                    "							}\n" +
                    "						} else {\n" +
                    "							v.valid = validationStatus.incorrect;\n" +
                    "						}\n" +
                    "					} else {\n" +
                    "						v.valid = validationStatus.empty;\n" +
                    "					}\n" +
                    "				} catch (ex) {\n" +
                    "					Ext.log('Error while calulating in sum block ' + i + ' Details:' + ex);\n" +
                    "				}\n" +
                    "			}\n" +
                    "\n" +
                    "			//einzelne Summenblöcke farblich kennzeichnen\n" +
                    "			for (var i = 0; i < 3; i++) {\n" +
                    "				var sumBlockValidationStatus = calcValues[i].valid;\n" +
                    "				if (sumBlockValidationStatus === validationStatus.correct) {\n" +
                    "					if (calcValues[i].netRecord.get('Backgroundcolor') !== backgroundColor.green) {\n" +
                    "						calcValues[i].netRecord.set('Backgroundcolor', backgroundColor.green);\n" +
                    "						calcValues[i].taxRateRecord.set('Backgroundcolor', backgroundColor.green);\n" +
                    "						calcValues[i].taxAmountRecord.set('Backgroundcolor', backgroundColor.green);\n" +
                    "					}\n" +
                    "				} else {\n" +
                    "					if (sumBlockValidationStatus === validationStatus.incomplete) {\n" +
                    "						if (calcValues[i].netRecord.get('Backgroundcolor') !== backgroundColor.yellow) {\n" +
                    "							calcValues[i].netRecord.set('Backgroundcolor', backgroundColor.yellow);\n" +
                    "							calcValues[i].taxRateRecord.set('Backgroundcolor', backgroundColor.yellow);\n" +
                    "							calcValues[i].taxAmountRecord.set('Backgroundcolor', backgroundColor.yellow);\n" +
                    "						}\n" +
                    "					} else {\n" +
                    "						if (sumBlockValidationStatus === validationStatus.incorrect) {\n" +
                    "							if (calcValues[i].netRecord.get('Backgroundcolor') !== backgroundColor.red) {\n" +
                    "								calcValues[i].netRecord.set('Backgroundcolor', backgroundColor.red);\n" +
                    "								calcValues[i].taxRateRecord.set('Backgroundcolor', backgroundColor.red);\n" +
                    "								calcValues[i].taxAmountRecord.set('Backgroundcolor', backgroundColor.red);\n" +
                    "							}\n" +
                    "						} else {\n" +
                    "							if (!Ext.isEmpty(calcValues[i].netRecord.get('Backgroundcolor'))) {\n" +
                    "								calcValues[i].netRecord.set('Backgroundcolor', '');\n" +
                    "								calcValues[i].taxRateRecord.set('Backgroundcolor', '');\n" +
                    "								calcValues[i].taxAmountRecord.set('Backgroundcolor', '');\n" +
                    "							}\n" +
                    "						}\n" +
                    "					}\n" +
                    "				}\n" +
                    "				worstStatus = getWorstStatus(worstStatus, sumBlockValidationStatus);\n" +
                    "			}\n" +
                    "\n" +
                    "			//gesamtbrutto überprüfen\n" +
                    "			var grossValue = parseFloat(gross.get('value'));\n" +
                    "			if (isValidValue(grossValue)) {\n" +
                    "				setCorrect(grossValue === calculatedGross, worstStatus);\n" +
                    "			}\n" +
                    "\n" +
                    "			meta.style += 'background-color:' + rec.data.Backgroundcolor + ';';\n" +
                    "		}\n" +
                    "	} catch (ex) {\n" +
                    "		Ext.log(ex);\n" +
                    "	}\n" +
                    "	return val;\n" +
                    "}"
                },
                new dtoServersettings
                {
                    Settingkey = "CustomValidationScript_CloudValcalculatedCorrect",
                    Settingtext =
                    "function CloudValcalculatedCorrect(property, val, meta, rec) {\n" +
                    "	const backgroundColor = {\n" +
                    "		green: '#72a372',\n" +
                    "		yellow: '#fdfd96',\n" +
                    "		red: '#cc8f8f'\n" +
                    "	};\n" +
                    "	var gridStore = property.grid.getStore();\n" +
                    "	var rechnerisch = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ArithmeticalValidation');\n" +
                    "	var bruttoGesamt = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross');\n" +
                    "	try {\n" +
                    "		if (val != null && val !== undefined && !Ext.isEmpty(val.trim())) {\n" +
                    "			if (Ext.isString(val)) {\n" +
                    "				var bgColor = '';\n" +
                    "				if (val === rechnerisch.get('LookupValues')[1]) {\n" +
                    "					bgColor = backgroundColor.green;\n" +
                    "				} else if (val === rechnerisch.get('LookupValues')[0]) {\n" +
                    "					bgColor = backgroundColor.yellow;\n" +
                    "				} else {\n" +
                    "					bgColor = backgroundColor.red;\n" +
                    "				}\n" +
                    "\n" +
                    "				/*bruttoGesamt hat kritischere Farbe*/\n" +
                    "				if (!Ext.isEmpty(bruttoGesamt)) {\n" +
                    "					var bruttoGesamtBg = bruttoGesamt.get('Backgroundcolor');\n" +
                    "					if(!Ext.isEmpty(bruttoGesamtBg)) {\n" +
                    "						if (bruttoGesamtBg !== bgColor) {\n" +
                    "							bgColor = bruttoGesamtBg\n" +
                    "							if(rechnerisch.get('value') !== rechnerisch.get('LookupValues')[2] && (bruttoGesamtBg === backgroundColor.red || bruttoGesamtBg === backgroundColor.yellow)) {\n" +
                    "								rechnerisch.set('value', rechnerisch.get('LookupValues')[2]);\n" +
                    "							}\n" +
                    "						}\n" +
                    "					}\n" +
                    "				}\n" +
                    "				rechnerisch.set('Backgroundcolor', bgColor);\n" +
                    "			}\n" +
                    "		}\n" +
                    "	} catch (ex) {\n" +
                    "\n" +
                    "	}\n" +
                    "	meta.style += 'background-color:' + rec.data.Backgroundcolor + ';';\n" +
                    "\n" +
                    "	return val;\n" +
                    "}"
                },
                new dtoServersettings
                {
                    Settingkey = "CustomValidationScript_CloudValfactualCorrect",
                    Settingtext =
                    "function(property, val, meta, rec) {\n" +
                    "    var gridStore = property.grid.getStore();\n" +
                    "    var sachlich = gridStore.findRecord('FieldName', 'WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Taskresult');\n" +
                    "    try {\n" +
                    "        if (val != null && val !== undefined && !Ext.isEmpty(val.trim())) {\n" +
                    "            if (Ext.isString(val)) {\n" +
                    "                var bgColor='';\n" +
                    "                if (val === sachlich.get('LookupValues')[0]) {\n" +
                    "                    bgColor='#72a372';\n" +
                    "                    sachlich.set('Backgroundcolor', bgColor);\n" +
                    "                } else {\n" +
                    "                    bgColor='#cc8f8f';\n" +
                    "                    sachlich.set('Backgroundcolor', bgColor);\n" +
                    "                }\n" +
                    "            }\n" +
                    "        }\n" +
                    "    } catch (ex) {\n" +
                    "\n" +
                    "    }\n" +
                    "    meta.style += 'background-color:'+rec.data.Backgroundcolor+';';\n" +
                    "\n" +
                    "    return val;\n" +
                    "}"
                }
            };


            // The Objecttypeid values 5 to 8 are referenced by the access rules, the assignments,
            // Allowedparenttypes and the field definitions below. Changing one means changing all
            // of them.
            serverCustomization.ObjecttypeList = new List<dtoObjecttypes>
            {
                      new dtoObjecttypes
                {
                    // Object types 5 and 6 are the folder types and 7 and 8 the document types.
                    // Type 7 lists 5 in Allowedparenttypes, while type 8 sets no parent
                    // restriction. Each type carries its icon variants as embedded image data.
                    Objecttypeid = 5,
                    Name = "DV_CloudRecognition",
                    Displayname = GetTranslatedString("CloudRecognitionFolder"),
                    Description = "",
                    Updatekeyfields = "OBJ.NAME",
                    
                    Icon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAADISURBVDhPpc/dCoIwFMBxr7uKnqhH9KoXMRIVU9ESNdOSFppDzT6glzgpsdGEhEMXPzgbZ3+YtJDlv/Dh2dQwpqX0cS3LyffjHh9aWnZLv312KLlX1ZS96fGhLnIYw/bakiYvcpuxMw/QM4ExbK/XXIo9+w6/zLMj4GRzIUDSBDBOSSIGsngHGIcoEgNpGADGIfLFQOxvAccVA6HnAkbgDgK+YwPGxrLEgLc2AcMxDDFg6xpgOIYqBkx1BTiDgL5UAENTlC4gS2/B/NlQfZf2LgAAAABJRU5ErkJggg=="),
                    Mediumicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABwAAAAcCAYAAAByDd+UAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAGkSURBVEhLvdE9UsJgEIBhL2DtBbyGvb3O6MxeisoTcAIFgYgEo5FAIEaDCZA/Air2OjrarB+FuBulgNmxeIvNJPt8STaOCoV/jQ2zLIPnSYbrpJ49pLuWxYZZlsDTOMU1sqdR9Kae36f7/ooND0kCD0mMqzaN46Jq6zFN3h/TdI/uzMeGLAxhGkdqwWpNoqi42DEavaiDL31TNiSDAYxHQ1yjBaiwTXWAT/WmB3T3d2xIBj4kgwBXLQ6CBThPfd7tSRi+KvgXyobI9yEOfLVgtUb9PgPnzVF1kA/1m3bodXZT5HsQ3vdROmowcOh5MPTuUDpqMNB3XQhuXZSOGjmwB/c3DkpHDQZ6vR70nR5KRw0Gup0O3HVtlI4aOdACt9NG6ajBQMeywLFaKB01GGibJnSvTZSOGjnQANu8QumowUDLMKB9aaB01MiBOrQumigdNRho6jqYegOlowYDjXodrhrnKB01cqAGRv0MpaMGA5uaBk2thtJRg4HnlQo0qhWUjho5sAT10zJKRw0GaqUSnJVLKB01GFg7OdmtHh9b0v0YhY0vbYPDIcJp/AIAAAAASUVORK5CYII="),
                    Largeicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAADIAAAAyCAYAAAAeP4ixAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAJCSURBVGhD3dVbTlphGIVhJ9hRdQJedSD1fEARQcEDIIocN5stKh0EyepeFybGvIlC2c3XXjw3rybf+iHRjR+bm/8FjPbrKdPfQLdXgdHo6NplmeZZ9p3uLwujzbNpfqRomZ5Go8U6HoPRXtKJiuY782n+mLEfk/7RYzAaHV63t1vzdKos/2Ze0tUfg9FmyVhFe3/vdZoqG67+GIxGh9ft483XSarpcLDSYzBaNhrmX3ex6O7zZJI/ZriYJclSj8Fo+SfjT6dQdNeek0S2zGMwWjroq2h0981snGjS6y9mo689BqNN+j0Vje6+NxuP88f0FvlftE8fg9GS3qOKRnc/yv9h+nc/fQxGGz92VTS6S/JH5H+ah3rq97/Rzw2jjboPioi2GkYbPtwrItpqGG1w31FEtNUwWr9zp4hoq2G03l1bEdFWw2iP7ZYioq2G0bqtpiKirYbRHpq3ioi2Gka7v71RRLTVMFrn5loR0VbDaHfXV4qIthpGa181FBFtNYzWatQVEW01jNasXyoi2moY7fbyQhHRVsNoNxc1RURbDaNd16qKiLYaRruqnisi2moYrXFeUUS01TBavXKmiGirYbTLs7Iioq2G0S7Kp4qIthpGq52eKCLaahitelJSRLTVMNp56VgR0VbDaJXjI0VEWw2jnR0dKiLaahitfHigiGirYbTTg31FRFsNo53s7yki2moYrbS3q4hoq2G0490dRURbDaMd7WwrItpqGO1we0sR0VbDaAdbPxURbTWM/57Njd9sfqxFJt7hDQAAAABJRU5ErkJggg=="),
                    Iconselected = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAADISURBVDhPpc/dCoIwFMBxr7uKnqhH9KoXMRIVU9ESNdOSFppDzT6glzgpsdGEhEMXPzgbZ3+YtJDlv/Dh2dQwpqX0cS3LyffjHh9aWnZLv312KLlX1ZS96fGhLnIYw/bakiYvcpuxMw/QM4ExbK/XXIo9+w6/zLMj4GRzIUDSBDBOSSIGsngHGIcoEgNpGADGIfLFQOxvAccVA6HnAkbgDgK+YwPGxrLEgLc2AcMxDDFg6xpgOIYqBkx1BTiDgL5UAENTlC4gS2/B/NlQfZf2LgAAAABJRU5ErkJggg=="),
                    Typeidentifier = "C"
                },

                new dtoObjecttypes
                {
                    Objecttypeid = 6,
                    Name = "DV_CloudValidation",
                    Displayname = GetTranslatedString("CloudValidationFolder"),
                    Description = "",
                    Updatekeyfields = "OBJ.NAME",
                    
                    Icon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAD8SURBVDhPlc5ZjoJAEAbgPoJH4QjeUJ/mtY/gMUjchiFIEAibLLOmn3wuq4xNekOHhw/oqr+KZm/rNbsKsfgbhg1a0XkO1pXl4rfv33EYCH5zV3AK+27bzU/Xgerrcvn3Eobh1WfTgGmo63EJ3tLDmlAHpfujryqOwIHTML4FnR9ZtS/GTW1RcATPPHJabVxA6izjTZ7DFCW3lDVtASnPZ16lKbioOVnThkl2OnlFkoCLmpM1aziPY4HARc3KmrYgjSKBYIqRvde0BXMkYQjEasRBAMSsm2TOakTHI5Bgu/XMnvSx2y1lzmqG+z3MYS04+L7Av9MNXjr4vrgBOBKiYr+8HxUAAAAASUVORK5CYII="),
                    Iconselected = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAD8SURBVDhPlc5ZjoJAEAbgPoJH4QjeUJ/mtY/gMUjchiFIEAibLLOmn3wuq4xNekOHhw/oqr+KZm/rNbsKsfgbhg1a0XkO1pXl4rfv33EYCH5zV3AK+27bzU/Xgerrcvn3Eobh1WfTgGmo63EJ3tLDmlAHpfujryqOwIHTML4FnR9ZtS/GTW1RcATPPHJabVxA6izjTZ7DFCW3lDVtASnPZ16lKbioOVnThkl2OnlFkoCLmpM1aziPY4HARc3KmrYgjSKBYIqRvde0BXMkYQjEasRBAMSsm2TOakTHI5Bgu/XMnvSx2y1lzmqG+z3MYS04+L7Av9MNXjr4vrgBOBKiYr+8HxUAAAAASUVORK5CYII="),
                    Mediumicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABwAAAAcCAYAAAByDd+UAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAJ4SURBVEhLtZbLattAFIaVVXamlIJXydZrQ54hkGcxoi3kCbprwBAUKNmmr2C8sB8gEMeJ77f6frfruk1XwYUw/Y/IiDPSKJZTdfHZ8pz//P8caWxsfDk/dxBPT/s/F4vEej6//LVcvuO1sHAufq9WEQSdInANBMiAKBeHgf1CYavp9ONiNFohVEh+zGbZ75NJzN30Lxi9ZnN/OR6fUhgCKEQBgWnU47rm12DALDHudtcwJnMPqG3wnoLuSGewKwYmu4SZeIlpv/8IHYVqJ0X9YD4cJia93tbbb9BphDgDQ/ESw3Z7MxsM0m5T3IEo+i9Gnc4DNnTMazrsF2qCaRaNYhuYJkt66sPzj2AtKWvY0Amty89uULecZNo5TdBvtWgSKvoCbQYTHSL8zFWzA11rCk7gc2gcpMAjzGgaXzBl172GTdiB7nWOEvgceoTnleo2Ghtc0zSBkYG4tghs6goMuMYTSODZxNGcBmSyC3agBF+nt1izuEYJ4mA3MUyaBXRCA+EOBHtY/8A1vOiBTiMOUQaIgLgD6W6ZXKMUdXyrVg/xPLtoFNvwC+QapegGggg4Q6AIQrtW8wR26nWTa5Qip1kuRzFdEg0iKH6BXKMUmeigValcwIBMdsETCB+Ta5SiBNMlyvn8A8RiB/7A0PNbinWT65SipFEqxcAxgk+CQvpaoeD5W4J1E3UhUYr/AwoEQqIVSerFomBYOs02MLXJfbQiCcRCUrm7e3Ug99GKJNX7eyFB4BUa3uh0Puzlr68j6P3EfXRCB4RQkA1O7aB0e5vEuxkEaN+Dz6DOfbRBEohF2GiDJMVcToSNNkhSuLmxgAiLYi739S+meB+yuu3PHQAAAABJRU5ErkJggg=="),
                    Largeicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAADIAAAAyCAYAAAAeP4ixAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAASjSURBVGhD7ZhLbxNXGIazqCqQKvUHdMeKDX+g3SCsxERJEIuuKi8idcUfYNUNqrxnAfwCpEos2WBwboJNAs7Nca7O/R4nqVphG5LgTJ8XZayZ8bE9Hk9iC3Xx5Ixnvvf7vveMzzmGjmePH1flcGfnh38PD2N/7+8//CeXu2WKaReMN4VMHO3uPsFEbm9j45Rx+HhvL2KKbQeMN2WCpp/ub24eYuAcLIeZLpOm1VTcuHgTz2hYb6LEaDk4gSHo9upajeuDbQIOdtfXS4yWl521tU+Mg7nt7R6nttWUL5wmaNZowkGR+AHeTK8zWSv5+kcmWA9Pt1dXczLBZ8sHBd5KEl2fN2krsE080cLGSInmLL+whvKMScZ7puRXScfB1lZMb4KGzp1N+kVmyNFyMx28iYdbKyunNGMFxTYT5GvGZNxB9wBump77pYM1cYtGhjeXl09JZgXFNsNu53sDQHMXzUvGLDnum2L88vUPySIys760dMKopoJSgAGouzXTeJRJfLWRzX6UlgmImeL8Ur7ATBfJhnROXDQVCCajSI5BclU9NInr5HmCMW/rnEYunsfrQdwjxtjs5OQ1VwFudqsJNWMXCIImg1xDUPFzhmcR7idAb6+s4XPZCNdq0pXTBHFnkCFnv6uIIKCHhwM8LDAqOBBri4snbCLDatzOzfVtdsjXPCsaNGUjxGjGvc+NkOsLY9plwoYHvRRNQh40w4HQBkJTI+TT17aLe8r52Rljg2mXEVNMDQoVJmx42AdJkjZlZnVhoUSTKUGuM1OMaMYI8dWNCALuMatJiuS5luDScBqhZtwUU4PaRgTbY9kMqOBlUTbCdT81Ew5UP8V6OHLEO6lvRJCo7yJZwZMgTMpGvHD6X+f5L/Twl0dj48+IILiXbXlgeW6uSEIt5FAhd1UjQj9uifndpM3Ozvo3IkjUw1dtED6BFSb1jAjiol6dWMpkGjMimIFuxEOIT7wJm+HKjQi21C4Wnn6bnYKaCANfRgw6a3FmJpgRgZkIZkYW0ukSo07YpiBfXSMr8/NRk5YeghsRejOgbbEieaO03AjJU4xqpFl8GTHorPnp6eBGSHqbbS/JeAZWs9CQLyNenZibmgq82COcJ6/5d8BnRisMmBRfRkxa+mjcCMJOSEDRThQGV2qE/TrKwkpISGEVD5O6RlTfoGvMCHv1XRK9mhkfzzPqEAoVGvJlxKsTvo1Q5A5GXiL66E0SFrzpyzeCiQeQBZ2ioUMjBxip+99BNB2tovdnhAV1U4U0a5eEcv9kqu1ERojT23PR0BppBzgvvh0jnOI6yV0EMpKZmOhEGDfQb4oPExkBneQuqN24ETVtSobBhCk+TKjzv5EKZAQkdnFVRqrUbtwIJ3scocQuuJ+cGB29btKEAQ1/l06l7lepHcwISOwlBT9T8JpJ1wwjb958j4kb5P/DUc9JeEYodDT94cNz+I3P0TAh96/w59T79+N8NtVu3AiNxhFK3DbQUzAjIHE78W0Y4SvXuJHJsbFHY+/enSFWgnbgHI6NzdYCUYxtNjP69u0XTFkt5hzy8MLYbC20vWKmH3EaCi3mGF4sZTI//gf0sZP3+m2z/AAAAABJRU5ErkJggg=="),
                    Typeidentifier = "C"
                },

                new dtoObjecttypes
                {
                    Objecttypeid = 7,
                    Name = "DV_CloudRecognitionDocument",
                    Displayname = GetTranslatedString("DV_CloudRecognitionDocument"),
                    Allowedparenttypes="5",
                    Description = "",
                    Typeidentifier = "D",
                    Icon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAADISURBVDhPpc/dCoIwFMBxr7uKnqhH9KoXMRIVU9ESNdOSFppDzT6glzgpsdGEhEMXPzgbZ3+YtJDlv/Dh2dQwpqX0cS3LyffjHh9aWnZLv312KLlX1ZS96fGhLnIYw/bakiYvcpuxMw/QM4ExbK/XXIo9+w6/zLMj4GRzIUDSBDBOSSIGsngHGIcoEgNpGADGIfLFQOxvAccVA6HnAkbgDgK+YwPGxrLEgLc2AcMxDDFg6xpgOIYqBkx1BTiDgL5UAENTlC4gS2/B/NlQfZf2LgAAAABJRU5ErkJggg=="),
                    Mediumicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABwAAAAcCAYAAAByDd+UAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAGkSURBVEhLvdE9UsJgEIBhL2DtBbyGvb3O6MxeisoTcAIFgYgEo5FAIEaDCZA/Air2OjrarB+FuBulgNmxeIvNJPt8STaOCoV/jQ2zLIPnSYbrpJ49pLuWxYZZlsDTOMU1sqdR9Kae36f7/ooND0kCD0mMqzaN46Jq6zFN3h/TdI/uzMeGLAxhGkdqwWpNoqi42DEavaiDL31TNiSDAYxHQ1yjBaiwTXWAT/WmB3T3d2xIBj4kgwBXLQ6CBThPfd7tSRi+KvgXyobI9yEOfLVgtUb9PgPnzVF1kA/1m3bodXZT5HsQ3vdROmowcOh5MPTuUDpqMNB3XQhuXZSOGjmwB/c3DkpHDQZ6vR70nR5KRw0Gup0O3HVtlI4aOdACt9NG6ajBQMeywLFaKB01GGibJnSvTZSOGjnQANu8QumowUDLMKB9aaB01MiBOrQumigdNRho6jqYegOlowYDjXodrhrnKB01cqAGRv0MpaMGA5uaBk2thtJRg4HnlQo0qhWUjho5sAT10zJKRw0GaqUSnJVLKB01GFg7OdmtHh9b0v0YhY0vbYPDIcJp/AIAAAAASUVORK5CYII="),
                    Largeicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAADIAAAAyCAYAAAAeP4ixAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAJCSURBVGhD3dVbTlphGIVhJ9hRdQJedSD1fEARQcEDIIocN5stKh0EyepeFybGvIlC2c3XXjw3rybf+iHRjR+bm/8FjPbrKdPfQLdXgdHo6NplmeZZ9p3uLwujzbNpfqRomZ5Go8U6HoPRXtKJiuY782n+mLEfk/7RYzAaHV63t1vzdKos/2Ze0tUfg9FmyVhFe3/vdZoqG67+GIxGh9ft483XSarpcLDSYzBaNhrmX3ex6O7zZJI/ZriYJclSj8Fo+SfjT6dQdNeek0S2zGMwWjroq2h0981snGjS6y9mo689BqNN+j0Vje6+NxuP88f0FvlftE8fg9GS3qOKRnc/yv9h+nc/fQxGGz92VTS6S/JH5H+ah3rq97/Rzw2jjboPioi2GkYbPtwrItpqGG1w31FEtNUwWr9zp4hoq2G03l1bEdFWw2iP7ZYioq2G0bqtpiKirYbRHpq3ioi2Gka7v71RRLTVMFrn5loR0VbDaHfXV4qIthpGa181FBFtNYzWatQVEW01jNasXyoi2moY7fbyQhHRVsNoNxc1RURbDaNd16qKiLYaRruqnisi2moYrXFeUUS01TBavXKmiGirYbTLs7Iioq2G0S7Kp4qIthpGq52eKCLaahitelJSRLTVMNp56VgR0VbDaJXjI0VEWw2jnR0dKiLaahitfHigiGirYbTTg31FRFsNo53s7yki2moYrbS3q4hoq2G0490dRURbDaMd7WwrItpqGO1we0sR0VbDaAdbPxURbTWM/57Njd9sfqxFJt7hDQAAAABJRU5ErkJggg=="),
                    Iconselected = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAADISURBVDhPpc/dCoIwFMBxr7uKnqhH9KoXMRIVU9ESNdOSFppDzT6glzgpsdGEhEMXPzgbZ3+YtJDlv/Dh2dQwpqX0cS3LyffjHh9aWnZLv312KLlX1ZS96fGhLnIYw/bakiYvcpuxMw/QM4ExbK/XXIo9+w6/zLMj4GRzIUDSBDBOSSIGsngHGIcoEgNpGADGIfLFQOxvAccVA6HnAkbgDgK+YwPGxrLEgLc2AcMxDDFg6xpgOIYqBkx1BTiDgL5UAENTlC4gS2/B/NlQfZf2LgAAAABJRU5ErkJggg==")
                },
                new dtoObjecttypes
                {
                    Objecttypeid = 8,
                    Name = "DV_CloudValidationDocument",
                    Displayname = GetTranslatedString("DV_CloudValidationDocument"),
                    
                    Description = "",
                    Typeidentifier = "D",
                    Icon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAD8SURBVDhPlc5ZjoJAEAbgPoJH4QjeUJ/mtY/gMUjchiFIEAibLLOmn3wuq4xNekOHhw/oqr+KZm/rNbsKsfgbhg1a0XkO1pXl4rfv33EYCH5zV3AK+27bzU/Xgerrcvn3Eobh1WfTgGmo63EJ3tLDmlAHpfujryqOwIHTML4FnR9ZtS/GTW1RcATPPHJabVxA6izjTZ7DFCW3lDVtASnPZ16lKbioOVnThkl2OnlFkoCLmpM1aziPY4HARc3KmrYgjSKBYIqRvde0BXMkYQjEasRBAMSsm2TOakTHI5Bgu/XMnvSx2y1lzmqG+z3MYS04+L7Av9MNXjr4vrgBOBKiYr+8HxUAAAAASUVORK5CYII="),
                    Iconselected = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAD8SURBVDhPlc5ZjoJAEAbgPoJH4QjeUJ/mtY/gMUjchiFIEAibLLOmn3wuq4xNekOHhw/oqr+KZm/rNbsKsfgbhg1a0XkO1pXl4rfv33EYCH5zV3AK+27bzU/Xgerrcvn3Eobh1WfTgGmo63EJ3tLDmlAHpfujryqOwIHTML4FnR9ZtS/GTW1RcATPPHJabVxA6izjTZ7DFCW3lDVtASnPZ16lKbioOVnThkl2OnlFkoCLmpM1aziPY4HARc3KmrYgjSKBYIqRvde0BXMkYQjEasRBAMSsm2TOakTHI5Bgu/XMnvSx2y1lzmqG+z3MYS04+L7Av9MNXjr4vrgBOBKiYr+8HxUAAAAASUVORK5CYII="),
                    Mediumicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABwAAAAcCAYAAAByDd+UAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAJ4SURBVEhLtZbLattAFIaVVXamlIJXydZrQ54hkGcxoi3kCbprwBAUKNmmr2C8sB8gEMeJ77f6frfruk1XwYUw/Y/IiDPSKJZTdfHZ8pz//P8caWxsfDk/dxBPT/s/F4vEej6//LVcvuO1sHAufq9WEQSdInANBMiAKBeHgf1CYavp9ONiNFohVEh+zGbZ75NJzN30Lxi9ZnN/OR6fUhgCKEQBgWnU47rm12DALDHudtcwJnMPqG3wnoLuSGewKwYmu4SZeIlpv/8IHYVqJ0X9YD4cJia93tbbb9BphDgDQ/ESw3Z7MxsM0m5T3IEo+i9Gnc4DNnTMazrsF2qCaRaNYhuYJkt66sPzj2AtKWvY0Amty89uULecZNo5TdBvtWgSKvoCbQYTHSL8zFWzA11rCk7gc2gcpMAjzGgaXzBl172GTdiB7nWOEvgceoTnleo2Ghtc0zSBkYG4tghs6goMuMYTSODZxNGcBmSyC3agBF+nt1izuEYJ4mA3MUyaBXRCA+EOBHtY/8A1vOiBTiMOUQaIgLgD6W6ZXKMUdXyrVg/xPLtoFNvwC+QapegGggg4Q6AIQrtW8wR26nWTa5Qip1kuRzFdEg0iKH6BXKMUmeigValcwIBMdsETCB+Ta5SiBNMlyvn8A8RiB/7A0PNbinWT65SipFEqxcAxgk+CQvpaoeD5W4J1E3UhUYr/AwoEQqIVSerFomBYOs02MLXJfbQiCcRCUrm7e3Ug99GKJNX7eyFB4BUa3uh0Puzlr68j6P3EfXRCB4RQkA1O7aB0e5vEuxkEaN+Dz6DOfbRBEohF2GiDJMVcToSNNkhSuLmxgAiLYi739S+meB+yuu3PHQAAAABJRU5ErkJggg=="),
                    Largeicon = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAADIAAAAyCAYAAAAeP4ixAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAASjSURBVGhD7ZhLbxNXGIazqCqQKvUHdMeKDX+g3SCsxERJEIuuKi8idcUfYNUNqrxnAfwCpEos2WBwboJNAs7Nca7O/R4nqVphG5LgTJ8XZayZ8bE9Hk9iC3Xx5Ixnvvf7vveMzzmGjmePH1flcGfnh38PD2N/7+8//CeXu2WKaReMN4VMHO3uPsFEbm9j45Rx+HhvL2KKbQeMN2WCpp/ub24eYuAcLIeZLpOm1VTcuHgTz2hYb6LEaDk4gSHo9upajeuDbQIOdtfXS4yWl521tU+Mg7nt7R6nttWUL5wmaNZowkGR+AHeTK8zWSv5+kcmWA9Pt1dXczLBZ8sHBd5KEl2fN2krsE080cLGSInmLL+whvKMScZ7puRXScfB1lZMb4KGzp1N+kVmyNFyMx28iYdbKyunNGMFxTYT5GvGZNxB9wBump77pYM1cYtGhjeXl09JZgXFNsNu53sDQHMXzUvGLDnum2L88vUPySIys760dMKopoJSgAGouzXTeJRJfLWRzX6UlgmImeL8Ur7ATBfJhnROXDQVCCajSI5BclU9NInr5HmCMW/rnEYunsfrQdwjxtjs5OQ1VwFudqsJNWMXCIImg1xDUPFzhmcR7idAb6+s4XPZCNdq0pXTBHFnkCFnv6uIIKCHhwM8LDAqOBBri4snbCLDatzOzfVtdsjXPCsaNGUjxGjGvc+NkOsLY9plwoYHvRRNQh40w4HQBkJTI+TT17aLe8r52Rljg2mXEVNMDQoVJmx42AdJkjZlZnVhoUSTKUGuM1OMaMYI8dWNCALuMatJiuS5luDScBqhZtwUU4PaRgTbY9kMqOBlUTbCdT81Ew5UP8V6OHLEO6lvRJCo7yJZwZMgTMpGvHD6X+f5L/Twl0dj48+IILiXbXlgeW6uSEIt5FAhd1UjQj9uifndpM3Ozvo3IkjUw1dtED6BFSb1jAjiol6dWMpkGjMimIFuxEOIT7wJm+HKjQi21C4Wnn6bnYKaCANfRgw6a3FmJpgRgZkIZkYW0ukSo07YpiBfXSMr8/NRk5YeghsRejOgbbEieaO03AjJU4xqpFl8GTHorPnp6eBGSHqbbS/JeAZWs9CQLyNenZibmgq82COcJ6/5d8BnRisMmBRfRkxa+mjcCMJOSEDRThQGV2qE/TrKwkpISGEVD5O6RlTfoGvMCHv1XRK9mhkfzzPqEAoVGvJlxKsTvo1Q5A5GXiL66E0SFrzpyzeCiQeQBZ2ioUMjBxip+99BNB2tovdnhAV1U4U0a5eEcv9kqu1ERojT23PR0BppBzgvvh0jnOI6yV0EMpKZmOhEGDfQb4oPExkBneQuqN24ETVtSobBhCk+TKjzv5EKZAQkdnFVRqrUbtwIJ3scocQuuJ+cGB29btKEAQ1/l06l7lepHcwISOwlBT9T8JpJ1wwjb958j4kb5P/DUc9JeEYodDT94cNz+I3P0TAh96/w59T79+N8NtVu3AiNxhFK3DbQUzAjIHE78W0Y4SvXuJHJsbFHY+/enSFWgnbgHI6NzdYCUYxtNjP69u0XTFkt5hzy8MLYbC20vWKmH3EaCi3mGF4sZTI//gf0sZP3+m2z/AAAAABJRU5ErkJggg==")
                }
            };

            // Referenced by object id 1 and object type 2. Group = 1 in the rule assignments below
            // refers to this same id.
            serverCustomization.ReferencedUsersList = new List<dtoObjectsBase>
            {
                new dtoObjectsBase
                {
                    Name = "Systemadministratoren",
                    Objectid = 1,
                    Objecttype = 2
                }
            };

            // A single criterion, field -101 = "*", applies each rule to every object of its type.
            // The same list instance is shared by all four rules.
            var constrItems = new List<dtoConstritems>
                {
                    
                    new dtoConstritems
                    {
                        Andor = 0,
                        Constraintitemid = 0,
                        Constr = 0,
                        Field = -101,
                        Operator = "=",
                        Value = "*",
                        
                    }
                };
            // Constrid equals Objecttype for each rule, 5 to 8, and the assignments refer to the
            // rules by these ids. The rules use type R, while the root folder search later builds
            // a Q query with the same criterion.
            serverCustomization.AccessRules = new List<dtoConstr>
            {
                new dtoConstr
                {
                    Objecttype = 5,
                    Constraintname = "DV_CloudRecognition",
                    Constritems = constrItems,
                    Constrid = 5,
                    Constrainttype = "R",
                    Systemreference = systemReferenceId
                },
                new dtoConstr
                {
                    Objecttype = 6,
                    Constraintname = "DV_CloudValidation",
                    Constritems = constrItems,
                    Constrid = 6,
                    Constrainttype = "R",
                    Systemreference = systemReferenceId
                },
                new dtoConstr
                {
                    Objecttype = 7,
                    Constraintname = "DV_CloudRecognitionDocument",
                    Constritems = constrItems,
                    Constrid = 7,
                    Constrainttype = "R",
                    Systemreference = systemReferenceId
                },
                new dtoConstr
                {
                    Objecttype = 8,
                    Constraintname = "DV_CloudValidationDocument",
                    Constritems = constrItems,
                    Constrid = 8,
                    Constrainttype = "R",
                    Systemreference = systemReferenceId
                }
            };

            // The same rights value is given to group 1 for all four types. Group 1 is the
            // referenced "Systemadministratoren" group above.
            serverCustomization.AccessRuleAssignments = new List<dtoGroupsandrules>
            {
                new dtoGroupsandrules
                {
                    // Rule and Objecttype match one to one, from rule 5 with type 5 through rule 8
                    // with type 8.
                    Group = 1,
                    Objecttype = 5,
                    Right = 16579071,
                    Rule = 5
                },
                new dtoGroupsandrules
                {
                    Group = 1,
                    Objecttype =6,
                    Right = 16579071,
                    Rule = 6
                },
                new dtoGroupsandrules
                {
                    Group = 1,
                    Objecttype = 7,
                    Right = 16579071,
                    Rule = 7
                },
                new dtoGroupsandrules
                {
                    Group = 1,
                    Objecttype = 8,
                    Right = 16579071,
                    Rule = 8
                }
            };




            // Category names are translated once here and reused, so all fields of one category
            // share exactly the same text. A key the resources lack shows as the raw key, since
            // GetTranslatedString returns it unchanged.
            var categorySD = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_SUPPLIERDATA");
            var categoryRD = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Recipientdata");
            var categoryHD = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Headdata");
            // The three sum-block categories match the three tax baskets that the validation
            // script checks and that ParseZugFerdData fills as Net1 to Net3.
            var categorySB1 = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock1");
            var categorySB2 = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock2");
            var categorySB3 = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Sumblock3");
            var categoryID = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Invoicedata");
            var categoryOD = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Otherdata");
            var categoryTD = GetTranslatedString("CloudRecognitionObjecttypedefinitionCATEGORY_Transactiondata");

            // Field positions on type 8 are not unique (for example 17 and 1 are reused), so the
            // display order between equal positions depends on the client.
            serverCustomization.ObjecttypedefinitionList = new List<dtoObjecttypedefinition>
            {
                new dtoObjecttypedefinition
                {
                    // Type 7 gets only standard object fields, with the voucher, document, mail,
                    // validity and transaction groups hidden; the invoice fields appear only on
                    // type 8. Standard fields take their prompts and categories from the field
                    // alias resources through GetServerFieldString, and the invoice fields from
                    // the plugin resources.
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_NAME",
                    Category = GetServerFieldString("Category"),
                    Prompt = "Name",
                    Required = true,
                    System = true,
                    Position = 0,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_DESCRIPTION",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_DESCRIPTION"),
                    Required = false,
                    System = true,
                    Position = 1,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_TRANSACTIONKEY",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_TRANSACTIONKEY"),
                    Required = false,
                    System = true,
                    Position = 2,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_OBJECTTYPENAME",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_OBJECTTYPENAME"),
                    Required = false,
                    System = true,
                    Position = 3,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 2,
                    Fieldname = "OBJ_OBJECTID",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_OBJECTID"),
                    Required = false,
                    System = true,
                    Position = 4,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_DATECREATED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_DATECREATED"),
                    Required = false,
                    System = true,
                    Position = 5,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_USERCREATED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_USERCREATED"),
                    Required = false,
                    System = true,
                    Position = 6,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_DATEEDITED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_DATEEDITED"),
                    Required = false,
                    System = true,
                    Position = 7,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_USEREDITED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_USEREDITED"),
                    Required = false,
                    System = true,
                    Position = 8,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_VOUCHERNUMBER",
                    Category = GetServerFieldString("Voucher"),
                    Prompt = GetServerFieldString("OBJ_VOUCHERNUMBER"),
                    Required = false,
                    System = true,
                    Position = 9,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_VOUCHERTYPE",
                    Category = GetServerFieldString("Voucher"),
                    Prompt = GetServerFieldString("OBJ_VOUCHERTYPE"),
                    Required = false,
                    System = true,
                    Position = 10,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_VOUCHERDATE",
                    Category = GetServerFieldString("Voucher"),
                    Prompt = GetServerFieldString("OBJ_VOUCHERDATE"),
                    Required = false,
                    System = true,
                    Position = 11,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_BARCODE",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_BARCODE"),
                    Required = false,
                    System = true,
                    Position = 12,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_DOCUMENTTYPE",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_DOCUMENTTYPE"),
                    Required = false,
                    System = true,
                    Position = 13,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_EXTERNALVOUCHERNUMBER",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_EXTERNALVOUCHERNUMBER"),
                    Required = false,
                    System = true,
                    Position = 14,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_DOCUMENTDATE",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_DOCUMENTDATE"),
                    Required = false,
                    System = true,
                    Position = 15,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILFROM",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILFROM"),
                    Required = false,
                    System = true,
                    Position = 16,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILTO",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILTO"),
                    Required = false,
                    System = true,
                    Position = 17,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILCC",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILCC"),
                    Required = false,
                    System = true,
                    Position = 18,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_MAILSENDDATE",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILSENDDATE"),
                    Required = false,
                    System = true,
                    Position = 19,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILSUBJECT",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILSUBJECT"),
                    Required = false,
                    System = true,
                    Position = 20,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_VALIDFROM",
                    Category = GetServerFieldString("Validity"),
                    Prompt = GetServerFieldString("OBJ_VALIDFROM"),
                    Required = false,
                    System = true,
                    Position = 21,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 3,
                    Fieldname = "OBJ_VALIDUNTIL",
                    Category = GetServerFieldString("Validity"),
                    Prompt = GetServerFieldString("OBJ_VALIDUNTIL"),
                    Required = false,
                    System = true,
                    Position = 22,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 7,
                    Fieldtype = 1,
                    Fieldname = "OBJ_TRANSACTIONTYPE",
                    Category = GetServerFieldString("Transaction"),
                    Prompt = GetServerFieldString("OBJ_TRANSACTIONTYPE"),
                    Required = false,
                    System = true,
                    Position = 23,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_NAME",
                    Category = GetServerFieldString("Category"),
                    Prompt = "Name",
                    Required = true,
                    System = true,
                    Position = 0,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_DESCRIPTION",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_DESCRIPTION"),
                    Required = false,
                    System = true,
                    Position = 1,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_OBJECTTYPENAME",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_OBJECTTYPENAME"),
                    Required = false,
                    System = true,
                    Position = 2,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 2,
                    Fieldname = "OBJ_OBJECTID",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_OBJECTID"),
                    Required = false,
                    System = true,
                    Position = 3,
                    Fieldlookuptype = 0,
                    Valuelookup = false
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_DATECREATED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_DATECREATED"),
                    Required = false,
                    System = true,
                    Position = 4,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_USERCREATED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_USERCREATED"),
                    Required = false,
                    System = true,
                    Position = 5,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_DATEEDITED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_DATEEDITED"),
                    Required = false,
                    System = true,
                    Position = 6,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_USEREDITED",
                    Category = GetServerFieldString("Category"),
                    Prompt = GetServerFieldString("OBJ_USEREDITED"),
                    Required = false,
                    System = true,
                    Position = 7,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_BARCODE",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_BARCODE"),
                    Required = false,
                    System = true,
                    Position = 13,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_DOCUMENTTYPE",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_DOCUMENTTYPE"),
                    Required = false,
                    System = true,
                    Position = 14,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_EXTERNALVOUCHERNUMBER",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_EXTERNALVOUCHERNUMBER"),
                    Required = false,
                    System = true,
                    Position = 15,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_DOCUMENTDATE",
                    Category = GetServerFieldString("Document"),
                    Prompt = GetServerFieldString("OBJ_DOCUMENTDATE"),
                    Required = false,
                    System = true,
                    Position = 16,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILFROM",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILFROM"),
                    Required = false,
                    System = true,
                    Position = 8,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILTO",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILTO"),
                    Required = false,
                    System = true,
                    Position = 9,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILCC",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILCC"),
                    Required = false,
                    System = true,
                    Position = 10,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_MAILSENDDATE",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILSENDDATE"),
                    Required = false,
                    System = true,
                    Position = 11,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_MAILSUBJECT",
                    Category = GetServerFieldString("Mail"),
                    Prompt = GetServerFieldString("OBJ_MAILSUBJECT"),
                    Required = false,
                    System = true,
                    Position = 12,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_VALIDFROM",
                    Category = GetServerFieldString("Validity"),
                    Prompt = GetServerFieldString("OBJ_VALIDFROM"),
                    Required = false,
                    System = true,
                    Position = 22,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_VALIDUNTIL",
                    Category = GetServerFieldString("Validity"),
                    Prompt = GetServerFieldString("OBJ_VALIDUNTIL"),
                    Required = false,
                    System = true,
                    Position = 23,
                    Fieldlookuptype = 0,
                    Fieldhidden = 1
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERNAME",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERNAME"),
                    Required = true,
                    System = true,
                    Position = 1,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERADDRESS",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERADDRESS"),
                    Required = false,
                    System = true,
                    Position = 2,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERZIP",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERZIP"),
                    Required = false,
                    System = true,
                    Position = 3,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERCITY",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERCITY"),
                    Required = false,
                    System = true,
                    Position = 4,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERCOUNTRY",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERCOUNTRY"),
                    Required = false,
                    System = true,
                    Position = 5,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERIBAN",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERIBAN"),
                    Required = false,
                    System = true,
                    Position = 6,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERSWIFT",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERSWIFT"),
                    Required = false,
                    System = true,
                    Position = 7,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "TAXID",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXID"),
                    Required = false,
                    System = true,
                    Position = 17,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "SUPPLIERTAXREGISTRATION",
                    Category = categorySD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_SUPPLIERTAXREGISTRATION"),
                    Required = false,
                    System = true,
                    Position = 29,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "RECIPIENTNAME",
                    Category = categoryRD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTNAME"),
                    Required = false,
                    System = true,
                    Position = 8,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "RECIPIENTADDRESS",
                    Category = categoryRD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTADDRESS"),
                    Required = false,
                    System = true,
                    Position = 9,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "RECIPIENTZIP",
                    Category = categoryRD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTZIP"),
                    Required = false,
                    System = true,
                    Position = 10,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "RECIPIENTCITY",
                    Category =categoryRD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTCITY"),
                    Required = false,
                    System = true,
                    Position = 11,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "RECIPIENTCOUNTRY",
                    Category = categoryRD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_RECIPIENTCOUNTRY"),
                    Required = false,
                    System = true,
                    Position = 12,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_VOUCHERTYPE",
                    Category = categoryHD,
                    Prompt = GetServerFieldString("OBJ_VOUCHERTYPE"),
                    Required = false,
                    System = true,
                    Position = 13,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_VOUCHERNUMBER",
                    Category = categoryHD,
                    Prompt = GetServerFieldString("OBJ_VOUCHERNUMBER"),
                    Required = true,
                    System = true,
                    Position = 14,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 3,
                    Fieldname = "OBJ_VOUCHERDATE",
                    Category = categoryHD,
                    Prompt = GetServerFieldString("OBJ_VOUCHERDATE"),
                    Required = true,
                    System = true,
                    Position = 15,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "PAYMENTCONDITIONS",
                    Category = categoryHD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_PAYMENTCONDITIONS"),
                    Required = false,
                    System = true,
                    Position = 16,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "PAYMENTTERMS",
                    Category = categoryHD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_PAYMENTTERMS"),
                    Required = false,
                    System = true,
                    Position = 17,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "CURRENCY",
                    Category =categoryHD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_CURRENCY"),
                    Required = false,
                    System = true,
                    Position = 18,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "NET1",
                    Category =categorySB1,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_NET"),
                    Required = false,
                    System = true,
                    Position = 20,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "TAXRATE1",
                    Category = categorySB1,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXRATE"),
                    Required = false,
                    System = true,
                    Position = 21,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "TAXAMOUNT1",
                    Category = categorySB1,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT"),
                    Required = false,
                    System = true,
                    Position = 22,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "NET2",
                    Category = categorySB2,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_NET"),
                    Required = false,
                    System = true,
                    Position = 23,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "TAXRATE2",
                    Category = categorySB2,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXRATE"),
                    Required = false,
                    System = true,
                    Position = 24,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "TAXAMOUNT2",
                    Category = categorySB2,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT"),
                    Required = false,
                    System = true,
                    Position = 25,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "NET3",
                    Category =categorySB3,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_NET"),
                    Required = false,
                    System = true,
                    Position = 26,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "TAXRATE3",
                    Category = categorySB3,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXRATE"),
                    Required = false,
                    System = true,
                    Position = 27,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "TAXAMOUNT3",
                    Category = categorySB3,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_TAXAMOUNT"),
                    Required = false,
                    System = true,
                    Position = 28,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 4,
                    Fieldname = "GROSS",
                    Category = categoryID,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_GROSS"),
                    Required = false,
                    System = true,
                    Position = 30,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "CREDITORBANKACCOUNTS",
                    Category = categoryOD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_CREDITORBANKACCOUNTS"),
                    Required = false,
                    System = true,
                    Position = 33,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "COMMENT",
                    Category = categoryOD,
                    Prompt = GetTranslatedString("CloudRecognitionObjecttypedefinitionPrompt_COMMENT"),
                    Required = false,
                    System = true,
                    Position = 39,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_TRANSACTIONKEY",
                    Category = categoryTD,
                    Prompt = GetServerFieldString("OBJ_TRANSACTIONKEY"),
                    Required = false,
                    System = true,
                    Position = 40,
                    Fieldlookuptype = 0
                },
                new dtoObjecttypedefinition
                {
                    Objecttype = 8,
                    Fieldtype = 1,
                    Fieldname = "OBJ_TRANSACTIONTYPE",
                    Category = categoryTD,
                    Prompt = GetServerFieldString("OBJ_TRANSACTIONTYPE"),
                    Required = false,
                    System = true,
                    Position = 41,
                    Fieldlookuptype = 0
                }
            };


            // The default template creates both root folders. RepairCloudRecognition replaces or
            // clears this string when folders already exist.
            serverCustomization.StructureXMLTemplate = "<object type = \"DV_CloudValidation\" obj.Name = \"" + GetTranslatedString("CloudValidationFolderName") + "\" obj.description = \"\" />"
                + " <object type = \"DV_CloudRecognition\" obj.Name = \"" + GetTranslatedString("CloudRecognitionFolderName") + "\" obj.description = \"\" />";

            // Returned untrimmed. InstallPlugin decides from the Installed result whether
            // RepairCloudRecognition trims it first.
            return serverCustomization;
        }

        /// <summary>
        /// Sets status 2 on the first root folder found for each cloud type. Only the first result
        /// of the first page of 25 is changed.
        /// </summary>
        private void LockCloudRecognitionObjectInTree(NHibernate.ISession session, Usersessions usersessions, int systemreferenece)
        {
            // These business objects get no request context, like those in
            // CreateSystemWorkflowsForCloudRecognition.
            var bot = new BusinessObjectTypes(new cyravik.Services.Common.BusinessContext(session, usersessions, null));
            List<Objecttypes> oTypesList = new List<Objecttypes>();
            // One try covers both lookups. If the second lookup throws, only the recognition type
            // is in the list, and only its folder is handled below.
            try
            {
                var objectTypeRecognition = bot.GetObjectTypeByName("DV_CloudRecognition");
                var objectTypeValidation = bot.GetObjectTypeByName("DV_CloudValidation");
                oTypesList.Add(objectTypeRecognition);
                oTypesList.Add(objectTypeValidation);
            }
            catch (Exception ex)
            {
                LogError($"Could not find Objecttype {GetTranslatedString("CloudRecognitionFolder")}. Details:{ex}");

            }

            // Count is always 2 when both lookups succeed without throwing. A lookup that returned
            // null would still be added and fail on Objecttypeid.
            if (oTypesList.Count() > 0)
            {
                foreach (var objectType in oTypesList)
                {
                    var bs = new BusinessSearch(new cyravik.Services.Common.BusinessContext(session, usersessions, null));
                    // The criterion field -101 equal to * matches every object of the type in the
                    // system, the same criterion the access rules use. Only page 0 with 25 rows is
                    // fetched.
                    GetQueryResultSet request = new GetQueryResultSet
                    {
                        PageNumber = 0,
                        PageSize = 25,
                        QueryDetails = new dtoConstr
                        {
                            Constraintname = "Query for root folder",
                            Constrainttype = "Q",
                            Objecttype = objectType.Objecttypeid,
                            Systemreference = systemreferenece,
                            Constritems = new List<dtoConstritems>()
                        {
                            new dtoConstritems
                            {
                                Andor=1,
                                Field=-101,
                                Operator = "=",
                                Position = 0,
                                Value = "*",
                            }
                        }
                        }
                    };
                    int totalCount;
                    var recognitionFoldersResSet = bs.GetQueryResultSet(request, out totalCount);
                    if (recognitionFoldersResSet != null && recognitionFoldersResSet.Count > 0)
                    {
                        // No sort order is given, so which object comes first depends on the
                        // search's default order. With one root folder per type, that folder is
                        // the one taken.
                        var objectId = recognitionFoldersResSet[0].Objectid;
                        Objects folder = session.Get<Objects>(objectId);
                        folder.Status = 2;
                        session.Update(folder);
                    }

                }
            }
        }
        #endregion method

        #region Ressources

        /// <summary>
        /// Static, so all plugin instances share one manager. ReleaseAllResources during one
        /// instance's install clears the cached sets for every instance, and each one reloads them
        /// on its next lookup.
        /// </summary>
        private static System.Resources.ResourceManager _docResourceManager = new System.Resources.ResourceManager("cyravik.Services.Resources.CloudServiceGateway", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Field alias resources, the source of the standard OBJ_ field prompts and categories
        /// returned by GetServerFieldString.
        /// </summary>
        private static System.Resources.ResourceManager _fieldResourceManager = new System.Resources.ResourceManager("cyravik.Services.Resources.FieldAliases", Assembly.GetExecutingAssembly());

        #region Gets
        /// <summary>
        /// Falls back to the key itself when the resource set for the default culture lacks it, so
        /// a missing resource shows up as an internal key name in the UI.
        /// </summary>
        private string GetTranslatedString(string v)
        {
            // The lookup uses the same _language culture the keys were read from. Example: with an
            // empty key list, as before the first Init, CloudRecognitionFolderName comes back as
            // that literal text.
            if (_keys.Contains(v))
            {
                return _docResourceManager.GetString(v, new CultureInfo(_language));
            }
            else
            {
                return v;
            }
        }
        /// <summary>
        /// Unlike GetTranslatedString, this one does not check the key first and returns whatever
        /// the field alias resource manager gives for it.
        /// </summary>
        private string GetServerFieldString(string v)
        {
            // A null or empty name is returned unchanged, without touching the resources.
            if (!string.IsNullOrEmpty(v))
            {
                // No key check is made here. ResourceManager.GetString returns null for an unknown
                // name, which then becomes a null prompt or category.
                return _fieldResourceManager.GetString(v, new CultureInfo(_language));
            }
            else
            {
                return v;
            }
        }

        #endregion Gets

        #endregion Ressources

        #region UnInit

        /// <summary>
        /// Stops the collector and clears the token. Configuration, definition, language, keys and
        /// pending retries stay as they are until the next Init.
        /// </summary>
        public void UnInit()
        {
            // The collector is stopped before the token is cleared, so a pass already under way
            // finishes with the old token.
            this.CancelBatchCollectorTask();
            this._tokenCreatedTime = null;
            this._currentServiceToken = null;
        }

        private void CancelBatchCollectorTask()
        {
            // Only a running or still-waiting collector is cancelled and disposed. In any other
            // state the fields keep their old task and token source.
            if (this._batchCollectorTask.Status == TaskStatus.Running || this._batchCollectorTask.Status == TaskStatus.WaitingForActivation)
            {
                // Cancel(false) signals the token; passing false lets all registered callbacks run
                // before any exception from them is reported.
                _batchCollectorCTS.Cancel(false);
                // The collector is waited for until it has ended. The cancellation that
                // Task.Delay raises surfaces here and is expected.
                try
                {
                    // Wait blocks the calling thread until the collector's current pass and its
                    // delay have ended. The delay ends at once on cancellation.
                    _batchCollectorTask.Wait();
                }
                catch (AggregateException)
                {
                }
                // Task.Dispose is allowed only on a completed task, which the Wait above ensures.
                _batchCollectorTask.Dispose();
                _batchCollectorTask = null;
                _batchCollectorCTS.Dispose();
                _batchCollectorCTS = null;
            }
        }

        #endregion UnInit

        #region cloud api calls

        /// <summary>
        /// Zips the latest PDF version of each listed object, uploads it as one batch and returns
        /// the generated batch id. The workflow's creating user or group serves as the container
        /// that the session is built for.
        /// </summary>
        public string InitiateTransaction(string transactionInformation)
        {
            // A 12-character base-36 id. Being alphanumeric, it cannot contain the '_' separator
            // used in the entry names. It names the zip and starts every entry name.
            string batchId = UidHelper.GetBase36(12);
            // ti supplies ContainerWorkflowId and a DocumentInformation list that pairs each
            // ObjectId with its WorkflowAutoTaskId.
            CyravikCloudTransactionInformation ti = transactionInformation.FromJson<CyravikCloudTransactionInformation>();

            // Loaded in its own unit of work. Only Usercreated is read from it afterwards, and a
            // null result selects the Error path.
            var containerWf = GetWorkflowByWorkflowId(ti.ContainerWorkflowId);
            if (containerWf != null)
            {
                // Incremented inside the lambda and read there for the log line. Documents that
                // fail the PDF check are not counted.
                int docCountInZip = 0;
                var uow = new UnitOfWork();
                UnitOfWorkHelpers.Run(uow, session =>
                {
                    var container = session.Get<Objects>(containerWf.Usercreated);
                    Objects parentObject = null;
                    // Object type 1 is treated as a user whose parent object is the group used for
                    // the session. Any other container is used as its own parent.
                    if (container.Objecttype == 1)
                    {
                        parentObject = session.Get<Objects>(container.Parentobject);
                    }
                    else
                    {
                        parentObject = container;
                    }
                    var bc = new BusinessConnector(session);
                    // The session language is fixed to en-GB here, independent of the system
                    // default culture used for installation.
                    var userSessions = bc.SessionManagement.CreateSessionForWorkflowApi(container, parentObject, null, "en-GB");
                    // The connector is rebuilt around the new user session, so the browsing and
                    // version reads below run under that session rather than the bare one.
                    bc = new BusinessConnector(session, userSessions);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // leaveOpen is true so that the MemoryStream survives disposing the
                        // archive. Disposing the archive writes the zip directory before the
                        // stream is rewound and uploaded.
                        using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                        {
                            foreach (var docInfo in ti.DocumentInformation)
                            {
                                // Each object is fetched through the user-session connector, one
                                // call per listed document, in list order.
                                var o = bc.Browsing.GetObject(docInfo.ObjectId);
                                // Only objects with a PDF extension and a latest version are
                                // zipped. Others are logged and skipped, so a batch can be
                                // uploaded with fewer documents than requested, or with none.
                                if (!string.IsNullOrEmpty(o.Fileextension) && o.Fileextension.Equals("PDF", StringComparison.OrdinalIgnoreCase) && o.Latestversion != null)
                                {
                                    string tempFileName = string.Empty, tempFileExtension = string.Empty;
                                    long len = 0;

                                    // The latest version's content is opened as a stream, with
                                    // RECOGNITION passed as the last argument.
                                    using (var stream = bc.Versions.GetDocument(o.Latestversion.Value, false, false, dvGetDocumentPurpose.Default, out tempFileName, out tempFileExtension, out len, "RECOGNITION"))
                                    {
                                        // This name pattern is the only link between a recognition
                                        // result and its workflow auto task. CollectBatches splits
                                        // it on '_' and reads section 1 as the task id, so the
                                        // order and the separator must stay in step with that
                                        // parser.
                                        ZipArchiveEntry readmeEntry = archive.CreateEntry(string.Format("{0}_{1}_{2}.pdf", batchId, docInfo.WorkflowAutoTaskId, o.Objectid));
                                        // Example: batch id AB12CD34EF56, auto task 4711 and
                                        // object 815 give the entry AB12CD34EF56_4711_815.pdf,
                                        // which CollectBatches later splits into three sections
                                        // with 4711 in the middle.
                                        using (Stream writer = readmeEntry.Open())
                                        {
                                            // The copy runs in 32 KB chunks, so one document is
                                            // never read into a single array, though the whole zip
                                            // still grows inside the MemoryStream.
                                            byte[] buffer = new byte[32768];
                                            int bytesRead;
                                            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                                            {
                                                writer.Write(buffer, 0, bytesRead);
                                            }
                                        }
                                        stream.Close();
                                    }
                                    // Counts only zipped documents, for the upload log line.
                                    docCountInZip++;

                                }
                                else
                                {
                                    LogError($"Could not send object ID {docInfo.ObjectId} to recognition service. Incorrect file extension {o.Fileextension} or latest version not specified!");
                                }
                            }
                        }
                        // Rewinding is required because the upload reads from the current
                        // position, which sits at the end after writing.
                        ms.Seek(0, SeekOrigin.Begin);

                        // A separate client per upload, disposed after the response is read.
                        using (JsonServiceClient cloudServicesClient = new JsonServiceClient(this.CloudServicesUrl))
                        {
                            // The log line records size and document count before the upload, so
                            // an empty batch still appears, with DocCount 0.
                            LogInfo($"CloudServiceGateway: uploading ZIP file for batch ID {batchId} to recognition service {CloudServicesUrl}. File size: {ms.Length}, DocCount: {docCountInZip}");
                            // ServiceToken is read here, which may itself call the token endpoint
                            // before the upload starts.
                            SendBatch request = new SendBatch() { BatchId = batchId, BearerToken = this.ServiceToken };
                            // PostFileWithRequest sends the zip as a multipart file named after
                            // the batch, with the request DTO's fields sent alongside. upload is
                            // the form field name of the file part.
                            SendBatchResponse response = cloudServicesClient.PostFileWithRequest<SendBatchResponse>(ms, batchId + ".zip", request, "upload");
                            // The service echoes the batch id on success. A different id is only
                            // logged; the id is still returned and the collector restarted, so
                            // callers cannot tell from the return value that the upload went
                            // wrong.
                            if (response.BatchId == batchId)
                            {
                                LogInfo($"Successfully uploaded ZIP file for batch ID {batchId} to recognition service");
                            }
                            else
                            {
                                LogError($"Error uploading ZIP file for batch ID {batchId} to recognition service");
                            }
                        }
                    }
                });

                // The collector is restarted so that its delay falls back to the one-minute period
                // and the new batch is polled soon, not after up to an hour.
                this.RestartBatchCollector();
            }
            else
            {
                // "Error" takes the place of a batch id when the container workflow is missing, so
                // callers must test for this literal and not treat it as a real batch.
                batchId = "Error";
                LogError($"Could not find Workflow with active task {ti.ContainerWorkflowId}");
            }
            return batchId;
        }

        #endregion cloud api calls
        #region HelperMethods
        #region Logging
        /// <summary>
        /// The three plain log helpers forward to the host logger at a fixed level; LogDebug alone
        /// depends on the Debug setting.
        /// </summary>
        private void LogInfo(string message)
        {
            this.CloudServiceGatewayPluginHost.Log.Info(message);
        }

        private void LogError(string message)
        {
            this.CloudServiceGatewayPluginHost.Log.Error(message);
        }

        private void LogWarn(string message)
        {
            this.CloudServiceGatewayPluginHost.Log.Warn(message);
        }
        /// <summary>
        /// With Debug enabled, debug messages are raised to Info level so they appear without
        /// changing the log configuration.
        /// </summary>
        private void LogDebug(string message)
        {
            if (this.Debug)
            {
                this.CloudServiceGatewayPluginHost.Log.Info(message);
            }
            else
            {
                this.CloudServiceGatewayPluginHost.Log.Debug(message);
            }
        }
        #endregion Logging
        #region BatchCollectorTask
        /// <summary>
        /// Called from Init and after every upload, so each new batch resets the collector to the
        /// one-minute period.
        /// </summary>
        public void RestartBatchCollector()
        {
            // The first call only creates a token source and starts the loop. Later calls cancel
            // the current loop first, so at most one collector per plugin instance is started from
            // here.
            if (this._batchCollectorTask == null)
            {
                // RunBatchCollector runs synchronously up to its first await, so the first
                // CollectBatches pass executes on the calling thread before this assignment
                // completes. Init and InitiateTransaction therefore wait for one full collect
                // pass.
                this._batchCollectorCTS = new CancellationTokenSource();
                this._batchCollectorTask = RunBatchCollector(this._batchCollectorCTS.Token);
            }
            else
            {
                // Cancelling waits for the old loop to end, so a restart issued during a long
                // collect pass blocks until that pass is over.
                this.CancelBatchCollectorTask();
                this._batchCollectorCTS = new CancellationTokenSource();
                this._batchCollectorTask = RunBatchCollector(this._batchCollectorCTS.Token);
            }
        }

        /// <summary>
        /// The task of an async method stays in WaitingForActivation while the loop runs. That is
        /// one of the two states CancelBatchCollectorTask checks before cancelling.
        /// </summary>
        public async Task RunBatchCollector(CancellationToken cancellationToken)
        {
            // The collector polls every minute while the service reports pending batches and every
            // hour otherwise. Example: one pending batch keeps the loop at sixty polls an hour
            // until it clears.
            TimeSpan shortPeriod = new TimeSpan(0, 1, 0);
            // The one-hour wait follows any pass without pending batches, including the first pass
            // after Init.
            TimeSpan longPeriod = new TimeSpan(1, 0, 0);
            TimeSpan period = shortPeriod;
            while (!cancellationToken.IsCancellationRequested)
            {
                // Reset each round, so a pass that throws counts as nothing pending and the next
                // wait lasts an hour.
                bool openBatchesDetected = false;
                if (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // CollectBatches handles retries, listing and completion. Its return value
                        // alone chooses the next wait.
                        openBatchesDetected = this.CollectBatches();
                    }
                    catch (Exception ex)
                    {
                        // Any failure in a collect pass is logged and swallowed here, so a single
                        // bad batch or document never stops the polling loop.
                        LogError($"Unhandled error while collecting batches with cloud service gateway {this._definition.Configurationid} for system {this._definition.Systemalias}. Details:{ex}");
                    }
                }
                // A cancellation that arrives during a pass skips the wait, so the loop ends at
                // the while check without an exception.
                if (!cancellationToken.IsCancellationRequested)
                {
                    if (openBatchesDetected)
                    {
                        period = shortPeriod;
                    }
                    else
                    {
                        period = longPeriod;
                    }
                    // Task.Delay with the token ends the wait early on cancellation by throwing
                    // TaskCanceledException. That faults or cancels the collector task rather than
                    // letting the while condition end it.
                    await Task.Delay(period, cancellationToken);
                }
            }
        }


        /// <summary>
        /// Returns whether the service still reports pending batches. The collector loop uses this
        /// to choose the one-minute or the one-hour period.
        /// </summary>
        public bool CollectBatches()
        {
            LogDebug($"Collecting batches...");
            bool pendingBatchesDetected = false;
            // ToList copies the pending retries, so entries can be removed from the dictionary
            // while the loop runs. Retries run before new results are fetched.
            foreach (var autoTask in _uncompletedAutoTasks.ToList())
            {
                try
                {
                    this.CompleteAutoTask(autoTask.Key, autoTask.Value);
                    // An entry is removed only after success. A failing entry stays and is retried
                    // on every following pass.
                    _uncompletedAutoTasks.Remove(autoTask.Key);
                }
                catch (Exception ex)
                {
                    // A failed retry is logged again on every pass for as long as it stays in the
                    // dictionary.
                    LogError($"Could not complete auto task with id {autoTask.Key}. Details:{ex}");
                }
            }
            // One client serves the listing and all collect calls of this pass, and it is disposed
            // at the end of the pass.
            using (JsonServiceClient cloudServicesClient = new JsonServiceClient(this.CloudServicesUrl))
            {
                GetCollectableBatchesResponse getCollectableBatchesResponse=null;
                
                    try
                    {
                    // A failure to list batches is logged and treated as "nothing pending", which
                    // moves the loop to the hourly period.
                    getCollectableBatchesResponse = GetCollectableBatches(cloudServicesClient);
                }
                catch (Exception ex)
                {
                    // The response stays null on failure, which skips all collection below and
                    // returns false.
                    LogError($"Error while collecting batches. Details:{ex}");
                }
                
                if (getCollectableBatchesResponse != null)
                {
                    // Only PendingBatches decides the period; CollectableBatches decides what is
                    // fetched now. A response with collectable but no pending batches is processed
                    // and still leads to the hourly wait.
                    pendingBatchesDetected = getCollectableBatchesResponse.PendingBatches != null && getCollectableBatchesResponse.PendingBatches.Count > 0;
                    if (getCollectableBatchesResponse.CollectableBatches != null && getCollectableBatchesResponse.CollectableBatches.Count > 0)
                    {
                        foreach (string batchId in getCollectableBatchesResponse.CollectableBatches)
                        {
                            LogDebug("Loading data for batch " + batchId);
                            // A failure in CollectBatch is not caught here. It ends the whole
                            // pass, and the remaining batches wait for the next poll.
                            CollectBatchResponse collectBatchResponse = CollectBatch(cloudServicesClient, batchId);
                            // The logged counts are taken from the response as reported; they are
                            // not checked against ResultList.
                            LogDebug($"For batch {batchId} {collectBatchResponse.CollectedDocsInBatch} records were loaded. {collectBatchResponse.DocsWaitingForRecognitionResult} records pending.");
                            foreach (RecognitionResult rr in collectBatchResponse.ResultList)
                            {
                                // The document file name was built in InitiateTransaction as
                                // "{batchId}_{autoTaskId}_{objectId}.pdf". The middle section is
                                // the auto task id that has to be completed. The split expects
                                // exactly three sections, so any extra underscore in the name
                                // sends the result to the "no identification possible" branch.
                                string[] fileNameSections = rr.DocFileName.Split(new char[] { '_' });
                                // Example: AB12CD34EF56_4711_815.pdf splits into three sections,
                                // and 4711 is the auto task id. The third section, with the object
                                // id and the extension, is not read.
                                if (fileNameSections.Length == 3)
                                {
                                    // Convert.ToInt32 runs outside the inner try. A non-numeric
                                    // middle section therefore throws into CollectBatches' caller,
                                    // and RunBatchCollector logs it, which abandons the rest of
                                    // this collect pass.
                                    int docAutoTaskId = Convert.ToInt32(fileNameSections[1]);
                                    try
                                    {

                                        var taskProperties = new List<dvObjectProperty>();
                                        // Failed recognitions still complete the task, with the
                                        // file name as supplier name and the error text, so the
                                        // validation step shows the document rather than leaving
                                        // it waiting.
                                        if (!rr.HasError)
                                        {
                                             // The parsed list replaces the empty one. An
                                             // exception from parsing skips completion and lands
                                             // in the outer catch, so that result is not stored
                                             // for retry.
                                             taskProperties = ParseZugFerdData(rr.RecognitionDataSet);
                                        }
                                        else
                                        {
                                            // Only two fields are sent for a failed document, so
                                            // all other validation fields stay empty on that task.
                                            taskProperties = new List<dvObjectProperty> {
                                                new dvObjectProperty
                                                {
                                                    FieldId=2,
                                                    FieldName= "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierName",
                                                    FieldType="S",
                                                    FieldValueString=rr.DocFileName
                                                },
                                                new dvObjectProperty
                                                {
                                                    FieldId=1,
                                                    FieldName= "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ErrorMessage",
                                                    FieldType="S",
                                                    FieldValueString=rr.ErrorMessage
                                                },
                                            };
                                        }
                                        

                                        try
                                        {
                                            // Because results are requested with
                                            // IncludeAlreadyCollectedResults false, they may not
                                            // be delivered again: a task that fails to complete
                                            // is kept and completed on the next pass.
                                            this.CompleteAutoTask(docAutoTaskId, taskProperties);
                                        }
                                        catch (Exception ex)
                                        {
                                            // Indexing by id replaces any earlier stored
                                            // properties for the same task, so only the latest
                                            // result is retried.
                                            _uncompletedAutoTasks[docAutoTaskId] = taskProperties;
                                            LogError($"Could not complete auto task with id {docAutoTaskId}. Details:{ex}");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogError($"Could not parse ZugFerd data of document with auto task id {docAutoTaskId}. Details:{ex}");
                                    }
                                }
                                else
                                {
                                    LogError($"No identification possible for document in batch with id {batchId}");
                                }
                            }
                        }
                    }
                    else
                    {
                        LogDebug($"No new batches with results available...");
                    }
                }
            }
            return pendingBatchesDetected;
        }

        /// <summary>
        /// Converts the recognition data, expected to be a ZUGFeRD XML document, into validation
        /// task fields. FieldId is the running index in the list, so the ids depend on which fields
        /// were found.
        /// </summary>
        private List<dvObjectProperty> ParseZugFerdData(string recognitionDataSet)
        {
            // An empty or null input skips all parsing and returns the empty list. CollectBatches
            // then completes the task with no properties.
            var props = new List<dvObjectProperty> { };
            
                if (!string.IsNullOrEmpty(recognitionDataSet))
                {
                    // The string is written with StreamWriter's default UTF-8 encoding so that
                    // InvoiceDescriptor.Load can read it from the start of the stream.
                    MemoryStream ms = new MemoryStream();
                    // The writer is flushed but left open, because disposing it would also close
                    // ms before Load reads it.
                    StreamWriter sw = new StreamWriter(ms);
                    sw.Write(recognitionDataSet);
                    sw.Flush();
                    ms.Position = 0;

                        if (!string.IsNullOrEmpty(recognitionDataSet))
                        {
                            // The raw data is always stored first, with FieldId 0, so the original
                            // result is kept even when later fields are missing.
                            props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.ZugferdData", FieldType = "S", FieldValueString = recognitionDataSet });
                            
                        }
                        else
                        {
                            LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                        }
                
                // Loading is outside any try block here. Malformed XML throws to CollectBatches,
                // which logs a parse error and leaves that task uncompleted.
                InvoiceDescriptor zugferdInvoice = InvoiceDescriptor.Load(ms);

                

                // An empty seller name is replaced by a translated placeholder, so SupplierName is
                // always set, given that Seller is present.
                if (string.IsNullOrEmpty(zugferdInvoice.Seller.Name)) zugferdInvoice.Seller.Name = GetTranslatedString("CloudValidationUnknownSupplierName");
                if (!string.IsNullOrEmpty(zugferdInvoice.Seller.Name))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierName", FieldType = "S", FieldValueString = zugferdInvoice.Seller.Name });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                // ToString of the currency enum gives its member name, upper-cased here. The
                // Unknown member is compared case-insensitively and replaced below.
                var currency = zugferdInvoice.Currency.ToString().ToUpper();
                if (!string.IsNullOrEmpty(currency))
                {
                    var currencyStr = currency;
                    // An unknown enum value becomes a single space so that the field is set but
                    // shows as blank.
                    if (string.Equals(currency, "Unknown", StringComparison.OrdinalIgnoreCase)) currencyStr = " ";
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Currency", FieldType = "S", FieldValueString = currencyStr });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (!string.IsNullOrEmpty(zugferdInvoice.Seller.Street))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierAddress", FieldType = "S", FieldValueString = zugferdInvoice.Seller.Street });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (!string.IsNullOrEmpty(zugferdInvoice.Seller.Postcode))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Supplierzip", FieldType = "S", FieldValueString = zugferdInvoice.Seller.Postcode });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (!string.IsNullOrEmpty(zugferdInvoice.Seller.City))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCity", FieldType = "S", FieldValueString = zugferdInvoice.Seller.City });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (!string.IsNullOrEmpty(zugferdInvoice.Seller.Country.ToString()))
                {
                    var countryStr = zugferdInvoice.Seller.Country.ToString();
                    // Compared with invariant ignore-case rules, while the buyer branch uses
                    // ordinal ones. For the word Unknown both give the same result.
                    if (string.Equals(zugferdInvoice.Seller.Country.ToString(), "Unknown", StringComparison.InvariantCultureIgnoreCase)) countryStr = " ";
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierCountry", FieldType = "S", FieldValueString = countryStr });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (zugferdInvoice.SellerTaxRegistration != null && zugferdInvoice.SellerTaxRegistration.Count > 0)
                {
                    foreach (var tr in zugferdInvoice.SellerTaxRegistration)
                    {
                        // FC registrations fill TaxId and VA registrations fill
                        // SupplierTaxRegistration. Other schemes are ignored, and repeated schemes
                        // add the same field more than once.
                        if (tr.SchemeID == TaxRegistrationSchemeID.FC)
                        {
                            props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxId", FieldType = "S", FieldValueString = tr.No });
                        }
                        else if (tr.SchemeID == TaxRegistrationSchemeID.VA)
                        {
                            props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierTaxRegistration", FieldType = "S", FieldValueString = tr.No });
                        }
                    }
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }

                // IBAN and BIC come only from the first creditor account. All accounts are listed
                // in CreditorBankAccounts below.
                if (zugferdInvoice.CreditorBankAccounts != null && zugferdInvoice.CreditorBankAccounts.Count > 0 && !string.IsNullOrEmpty(zugferdInvoice.CreditorBankAccounts[0].IBAN.ToString()))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierIban", FieldType = "S", FieldValueString = zugferdInvoice.CreditorBankAccounts[0].IBAN.ToString() });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (zugferdInvoice.CreditorBankAccounts != null && zugferdInvoice.CreditorBankAccounts.Count > 0 && !string.IsNullOrEmpty(zugferdInvoice.CreditorBankAccounts[0].BIC.ToString()))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.SupplierSwift", FieldType = "S", FieldValueString = zugferdInvoice.CreditorBankAccounts[0].BIC.ToString() });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }

                // Buyer is checked for null before its fields are read. Each recipient field is
                // then added only when it has a value.
                if (zugferdInvoice.Buyer != null)
                {
                    if (!string.IsNullOrEmpty(zugferdInvoice.Buyer.Name))
                    {
                        props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientName", FieldType = "S", FieldValueString = zugferdInvoice.Buyer.Name });
                    }
                    else
                    {
                        LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                    }
                    if (!string.IsNullOrEmpty(zugferdInvoice.Buyer.Street))
                    {
                        props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientAddress", FieldType = "S", FieldValueString = zugferdInvoice.Buyer.Street });
                    }
                    else
                    {
                        LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                    }
                    if (!string.IsNullOrEmpty(zugferdInvoice.Buyer.Postcode))
                    {
                        props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Recipientzip", FieldType = "S", FieldValueString = zugferdInvoice.Buyer.Postcode });
                    }
                    else
                    {
                        LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                    }
                    if (!string.IsNullOrEmpty(zugferdInvoice.Buyer.City))
                    {
                        props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCity", FieldType = "S", FieldValueString = zugferdInvoice.Buyer.City });
                    }
                    else
                    {
                        LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                    }
                    if (!string.IsNullOrEmpty(zugferdInvoice.Buyer.Country.ToString()))
                    {
                        var countryStr = zugferdInvoice.Buyer.Country.ToString();
                        if (string.Equals(zugferdInvoice.Buyer.Country.ToString(), "Unknown", StringComparison.OrdinalIgnoreCase)) countryStr = " ";
                        props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.RecipientCountry", FieldType = "S", FieldValueString = countryStr });
                    }
                    else
                    {
                        LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                    }
                }

                if (zugferdInvoice.CreditorBankAccounts != null && zugferdInvoice.CreditorBankAccounts.Count > 0)
                {
                    var bankaccounts = new List<string>();
                    foreach (var bankAccount in zugferdInvoice.CreditorBankAccounts)
                    {
                        var iban = string.IsNullOrEmpty(bankAccount.IBAN) ? "" : bankAccount.IBAN;
                        var swift = string.IsNullOrEmpty(bankAccount.BIC) ? "" : bankAccount.BIC;
                        // Each account is written as "IBAN/BIC" and the accounts are joined with
                        // ';'. Example: two accounts give "DE..../ABCDEF;DE..../".
                        bankaccounts.Add(iban + "/" + swift);
                    }

                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.CreditorBankAccounts", FieldType = "S", FieldValueString = bankaccounts.Join(";") });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if(!string.IsNullOrEmpty(zugferdInvoice.Type.ToString()))
                {
                    // Example: type Invoice becomes the translated text for
                    // CloudRecognitionObjecttypedefinition_INVOICE. A type outside the four
                    // handled names is stored as its enum name.
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Receipttype", FieldType = "S", FieldValueString = GetTranslatedStringForReceipttype(zugferdInvoice.Type.ToString()) });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (!string.IsNullOrEmpty(zugferdInvoice.InvoiceNo))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Invoicenumber", FieldType = "S", FieldValueString = zugferdInvoice.InvoiceNo });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }

                // default(DateTime) stands for "no date", so only dates after 0001-01-01 are
                // written.
                var minDateTime = new DateTime();
                if (minDateTime < zugferdInvoice.InvoiceDate)
                {
                    // Stored as a date field, type D with FieldValueDateTime, the only date among
                    // the parsed properties.
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.DateOfIssue", FieldType = "D", FieldValueDateTime = zugferdInvoice.InvoiceDate });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (zugferdInvoice.PaymentTerms != null && !string.IsNullOrEmpty(zugferdInvoice.PaymentTerms.Description))
                {
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = "WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.PaymentTerms", FieldType = "S", FieldValueString = zugferdInvoice.PaymentTerms.Description });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                if (zugferdInvoice.Taxes != null)
                {
                    // i counts tax baskets, not properties. Example: two baskets fill Net1,
                    // TaxRate1, TaxAmount1, Net2, TaxRate2 and TaxAmount2, with FieldIds
                    // continuing from the properties already added.
                    var i = 1;
                    // Tax baskets are numbered from 1 in document order. Only fields Net1 to Net3
                    // exist, so properties for a fourth basket name fields that the form does not
                    // define.
                    foreach (var taxBasket in zugferdInvoice.Taxes)
                    {
                        if (!string.IsNullOrEmpty(taxBasket.BasisAmount.ToString()))
                        {
                            // Amounts use type C with FieldValueCurrency, cast from decimal to
                            // nullable double.
                            props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = $"WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Net{i}", FieldType = "C", FieldValueCurrency = (double?)taxBasket.BasisAmount });
                        }
                        else
                        {
                            LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                        }
                        if (!string.IsNullOrEmpty(taxBasket.Percent.ToString()))
                        {
                            // The rate is stored as text with a trailing "%". The validation
                            // script uses parseFloat, which reads the leading number and ignores
                            // the sign.
                            props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = $"WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxRate{i}", FieldType = "S", FieldValueString = taxBasket.Percent.ToString() + "%" });
                        }
                        else
                        {
                            LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                        }
                        if (!string.IsNullOrEmpty(taxBasket.TaxAmount.ToString()))
                        {
                            // FlattenTo adjusts the tax amount against the basis amount before the
                            // conversion to double.
                            props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = $"WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.TaxAmount{i}", FieldType = "C", FieldValueCurrency = (double?)taxBasket.TaxAmount.FlattenTo(taxBasket.BasisAmount) });
                        }
                        else
                        {
                            LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                        }
                        i++;
                    }
                }
                // A grand total of exactly zero is treated as missing and leaves Gross unset.
                if (zugferdInvoice.GrandTotalAmount != 0M)
                {
                    // Gross is added last, so its FieldId equals the number of properties before
                    // it. Example: raw data, seller and currency alone give Gross FieldId 3.
                    props.Add(new dvObjectProperty { FieldId = props.Count(), FieldName = $"WF_SYS_CLOUDVALIDATION_CHECK_RECOGNITION_AND_VALIDATION.Gross", FieldType = "C", FieldValueCurrency = (double?)zugferdInvoice.GrandTotalAmount });
                }
                else
                {
                    LogDebug($"Could not find ZUGFeRD Data in recognition data for field at position {props.Count()}");
                }
                

            }
            return props;
        }

        /// <summary>
        /// Maps the ZUGFeRD invoice type names to translated labels. Unlisted types are passed
        /// through unchanged.
        /// </summary>
        private string GetTranslatedStringForReceipttype(string v)
        {
            switch (v)
            {
                case "Invoice":
                    return v = GetTranslatedString("CloudRecognitionObjecttypedefinition_INVOICE");
                case "CreditNote":
                    return v = GetTranslatedString("CloudRecognitionObjecttypedefinition_CREDITNOTE");
                case "Cancellation":
                    return v = GetTranslatedString("CloudRecognitionObjecttypedefinition_CANCELINVOICE");
                case "Correction":
                    return v = GetTranslatedString("CloudRecognitionObjecttypedefinition_CORRECTION");
                default:
                    return v;


            }
        }

        /// <summary>
        /// The caller owns the client, and this method neither creates nor disposes it. Exceptions
        /// from Send propagate to the caller.
        /// </summary>
        public GetCollectableBatchesResponse GetCollectableBatches(JsonServiceClient cloudServicesClient)
        {
            // The request asks for all open batches from 1900 up to tomorrow, so batches of any
            // age that are not yet complete are returned.
            GetCollectableBatches request = new GetCollectableBatches
            {
                BearerToken = this.ServiceToken,
                DateFrom = new DateTime(1900, 1, 1),
                DateTo = DateTime.Today.AddDays(1),
                IncludeCompletedBatches = false
            };
            GetCollectableBatchesResponse res = cloudServicesClient.Send<GetCollectableBatchesResponse>(request);
            return res;

        }


        /// <summary>
        /// session.Get returns null for an unknown id, and InitiateTransaction turns that into the
        /// Error result. The entity is returned after its unit of work has ended.
        /// </summary>
        public cyravik.Data.Dal.Workflow GetWorkflowByWorkflowId(int wfId)
        {
            cyravik.Data.Dal.Workflow res = null;
            var uow = new UnitOfWork();
            UnitOfWorkHelpers.Run(uow, session =>
            {
                res = session.Get<cyravik.Data.Dal.Workflow>(wfId);
            });
            return res;
        }

        public CollectBatchResponse CollectBatch(JsonServiceClient cloudServicesClient, string batchId)
        {
            var bearerToken = this.ServiceToken;
            // Results already collected are excluded, so each result is delivered once. One whose
            // auto task fails to complete is kept by CollectBatches for the next pass.
            CollectBatch request = new CollectBatch { BatchId = batchId, BearerToken = bearerToken, IncludeAlreadyCollectedResults = false };
            // One request per batch. The response carries the counts that CollectBatches logs and
            // the ResultList it walks.
            CollectBatchResponse res = cloudServicesClient.Send<CollectBatchResponse>(request);
            return res;
        }

        public void CompleteAutoTask(int autoTaskId, IList<dvObjectProperty> recognitionResult)
        {
            // The properties are sent unchanged as TaskProperties, keyed by the validation
            // workflow field names built in CollectBatches and ParseZugFerdData.
            CompleteTask request = new CompleteTask() { Taskid = autoTaskId, TaskProperties = recognitionResult };
            // The task is completed through the host's API pipeline under the assignee's session,
            // so the usual workflow rules and follow-up steps apply.
            this.CloudServiceGatewayPluginHost.RunApiMethod<CompleteTaskResponse>(request, this.GetDummyUserSession(autoTaskId));

        }

        #endregion HelperMethods
    }
    #endregion


}
