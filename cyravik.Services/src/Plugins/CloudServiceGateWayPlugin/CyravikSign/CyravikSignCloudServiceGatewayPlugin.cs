/*
 * Runs a background loop that moves workflow documents through an external cloud signing service.
 * Each pass finds running workflows of the configured model that stand at the init task. For each
 * one it builds a multipart form from the creator and the numbered signer workflow values, uploads
 * the first document, and completes the task with the returned portfolio and workflow identifiers.
 * The pass then finds workflows at the wait task and asks the service whether their signing
 * workflow is completed. If it is, the pass downloads the signed file, stores it as a new document
 * version and completes that task. Init must run first: it copies configuration values into
 * fields, loads resource keys and starts the loop, which UnInit cancels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using Newtonsoft.Json;
using NHibernate;

namespace cyravik.Services.Plugins.CloudServiceGateWayPlugin.CyravikSign
{
    /// <summary>
    /// Gateway plugin that does all its work through CloudServiceGatewayPluginHost. The host must
    /// be set before Init, because Init reads the system reference from it and every log, API call
    /// and document fetch goes through it.
    /// </summary>
    [CloudServiceGatewayPluginInfo(
        CloudServiceGatewayPluginClass = "CyravikSignCloudServiceGatewayPlugin",
        CloudServiceGatewayPluginName = "cyravik Sign Services",
        CloudServiceGatewayPluginDescription = "Gateway to cyravik sign services.")]
    public class CyravikSignCloudServiceGatewayPlugin : ICloudServiceGatewayPlugin
    {
        // PLUGIN    
        private const string CSGP_FIELD_DEBUG = "Debug";
        /// <summary>
        /// Field names shared by the configuration attributes below and the lookups in Init. If a
        /// name has no matching entry in the config values, FirstOrDefault in Init yields null and
        /// reading FieldValueString throws.
        /// </summary>
        private const string CSGP_FIELD_CLOUDSERVICEURL = "CloudServicesUrl";
        private const string CSGP_FIELD_CLOUDSERVICEKEY = "CloudServicesKey";
        private const string CSGP_FIELD_SIGNMETHOD = "SignMethod";
        private const string CSGP_FIELD_CUSTOMWORKFLOWNAME = "CustomSignWorkflowName";
        private const string CSGP_FIELD_CUSTOMINITTASKNAME = "CustomInitTaskName";
        private const string CSGP_FIELD_CUSTOMWAITTASKNAME = "CustomWaitTaskName";
        private const string CSGP_FIELD_INTERVAL = "Interval";
        private const string CSGP_FIELD_SIGNLANGUAGE = "SignLanguage";

        /// <summary>
        /// The five sign method values offered as lookups for SignMethod. AddSignersToForm checks
        /// them again, case-sensitively, when a signer supplies its own method.
        /// </summary>
        private const string CSGP_VALUE_SIGNMETHOD_SES = "ses";
        private const string CSGP_VALUE_SIGNMETHOD_AES = "aes";
        private const string CSGP_VALUE_SIGNMETHOD_QES_CH = "qes_ch";
        private const string CSGP_VALUE_SIGNMETHOD_QES_EU = "qes_eu";
        private const string CSGP_VALUE_SIGNMETHOD_INFO = "info";
        /// <summary>
        /// Interval values matched exactly by the switch in RunBatchCollector. Any other value,
        /// including the empty default of the interval field or null, makes the loop wait one
        /// minute.
        /// </summary>
        private const string CSGP_VALUE_INTERVAL_QUARTER_HOURLY = "QuarterHourly";
        private const string CSGP_VALUE_INTERVAL_HALF_HOURLY = "HalfHourly";
        private const string CSGP_VALUE_INTERVAL_HOURLY = "Hourly";
        private const string CSGP_VALUE_INTERVAL_DAILY = "Daily";        

        /// <summary>
        /// Number of days sent as dispose_after, together with dispose_enabled set to true, in
        /// AddOptionsToForm.
        /// </summary>
        private const int CSGP_DISPOSE_VALUE = 30;

        // WORKFLOW    
        private const string WF_MODEL_SIGN = "WF_SYS_SIGN";
        /// <summary>
        /// These task names and the default model name are used by CollectBatchesAsync whenever the
        /// matching custom configuration value is null or empty.
        /// </summary>
        private const string WF_TASK_INIT = "WF_SYS_SIGN_INIT";
        private const string WF_TASK_WAIT = "WF_SYS_SIGN_WAIT";
        /// <summary>
        /// Item keys of workflow values. GetWorkflowValue compares the upper-cased item key with
        /// these constants, so they must stay upper case. NAME, EMAIL, MOBILE and METHOD with a
        /// numeric suffix form signer groups. The bare NAME and EMAIL also serve as keys of the
        /// creator dictionary.
        /// </summary>
        private const string WF_FIELD_CREATOR = "SIGN.CREATOR";
        private const string WF_FIELD_NAME = "SIGN.NAME";
        private const string WF_FIELD_EMAIL = "SIGN.EMAIL";
        private const string WF_FIELD_MOBILE = "SIGN.MOBILE";
        private const string WF_FIELD_SIGNMETHOD = "SIGN.METHOD";
        private const string WF_FIELD_STATE = "SIGN.STATE";
        private const string WF_FIELD_PORTFOLIO = "SIGN.PORTFOLIO";
        private const string WF_FIELD_WORKFLOW = "SIGN.WORKFLOW";
        /// <summary>
        /// Sent with the template name as a prefix, so for the default init task the property name
        /// becomes "WF_SYS_SIGN_INIT.TASKRESULT".
        /// </summary>
        private const string WF_FIELD_RESULT = "TASKRESULT";
        private const string WF_FIELD_SUBJECT = "SIGN.SUBJECT";
        private const string WF_FIELD_MESSAGE = "SIGN.MESSAGE";        

        // RESOURCE    
        private const string RESOURCE_SIGN_STATE_INIT = "CyravikSignStateInit";
        /// <summary>
        /// Resource keys that GetTranslatedString resolves. A key absent from the loaded resource
        /// set is returned unchanged as the text.
        /// </summary>
        private const string RESOURCE_SIGN_STATE_WAIT = "CyravikSignStateWait";
        private const string RESOURCE_SIGN_SUBJECT = "CyravikSignSubject";
        private const string RESOURCE_SIGN_MESSAGE = "CyravikSignMessage";
        private const string RESOURCE_SIGN_VERSION_COMMENT = "CyravikSignVersionComment";
        private const string RESOURCE_SIGN_ERROR_NOUSER = "CyravikSignErrorNoUser";
        private const string RESOURCE_SIGN_ERROR_NOSIGNER = "CyravikSignErrorNoSigner";
        private const string RESOURCE_SIGN_ERROR_SIGNERINFORMATION = "CyravikSignErrorSignerInformation";

        // API       
        private const string AS_TASK_TYPE = "task_type";
        /// <summary>
        /// Form field names posted to the service's process endpoint. The task_* fields are
        /// repeated once for each valid signer, in ascending step order.
        /// </summary>
        private const string AS_TASK_STEP = "task_step";
        private const string AS_TASK_EMAIL = "task_email";
        private const string AS_TASK_MOBILE = "task_mobile";
        private const string AS_TASK_FULLNAME = "task_fullname";
        private const string AS_TASK_LANGUAGE = "task_language";
        private const string AS_SENDER_EMAIL = "sender_email";
        private const string AS_SENDER_FULLNAME = "sender_fullname";
        private const string AS_SUBJECT = "subject";
        private const string AS_MESSAGE = "message";
        private const string AS_DISPOSE_ENABLED = "dispose_enabled";
        private const string AS_DISPOSE_AFTER_DAYS = "dispose_after";

        private CloudServiceGatewayPluginConfig _config = null;
        private cyravik.Contract.Dto.dtoCloudservicegatewaypluginconfiguration _definition = null;
        /// <summary>
        /// Cancellation source and loop task are always replaced as a pair in RestartBatchCollector
        /// and cleared as a pair in CancelBatchCollectorTask.
        /// </summary>
        private CancellationTokenSource _batchCollectorCTS = null;
        private Task _batchCollectorTask = null;
        /// <summary>
        /// Passed as the system argument on every RunApiMethod call and to GetDocument.
        /// </summary>
        private int _systemreference;
        /// <summary>
        /// Filled in Init from config.Values, not from the attributed properties, which this class
        /// never reads.
        /// </summary>
        private string _url;
        private string _key;
        private string _interval;
        private string _signMethod;
        private string _signLanguage;
        /// <summary>
        /// Only chooses which resource set supplies the key list. Translated text itself is looked
        /// up with _signLanguage.
        /// </summary>
        private string _language = "";

        /// <summary>
        /// Null or empty means that CollectBatchesAsync uses the WF_SYS_SIGN defaults.
        /// </summary>
        private string _wfModel;
        private string _wfInitTask;
        private string _wfWaitTask;

        /// <summary>
        /// Keys known to the resource set. GetTranslatedString only asks the resource manager for
        /// keys in this list.
        /// </summary>
        private List<string> _keys = new List<string>();

        /// <summary>
        /// Holds 0 or 1; changed only through Interlocked in SignBatches so that two sign passes
        /// never run at once.
        /// </summary>
        private int _signBatchesActive = 0;

        /// <summary>
        /// Static, so one resource manager serves every plugin instance; it reads the
        /// CloudServiceGateway resources embedded in this assembly.
        /// </summary>
        private static System.Resources.ResourceManager _docResourceManager =
            new System.Resources.ResourceManager("cyravik.Services.Resources.CloudServiceGateway", Assembly.GetExecutingAssembly());

        /// <summary>
        /// When true, LogDebug writes at Info level so that debug messages show in the normal
        /// server log.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 1,
            FieldName = CSGP_FIELD_DEBUG,
            FieldDescription = "Enables output of debug information to cyravik.Server-Log",
            FieldPrompt = "Enable Debug",
            FieldType = "B",
            Position = 0,
            Required = false,
            Visible = true)]
        public bool Debug { get; set; }

        /// <summary>
        /// Used as the HttpClient BaseAddress for the relative paths "process" and
        /// "portfolios/...". With a base that lacks a trailing slash, standard Uri resolution
        /// replaces the base's last segment.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 2,
            FieldName = CSGP_FIELD_CLOUDSERVICEURL,
            FieldDescription = "URL to actasign Cloud-Services",
            FieldPrompt = "Cloud-Service URL",
            FieldType = "S",
            Position = 1,
            FieldValueString = "https://demo.actasign.ch/api/",
            Required = true,
            Visible = true)]
        public string CloudServicesUrl { get; set; }

        /// <summary>
        /// Sent as the bearer token on every call to the service, including the download of the
        /// signed file from the portfolio's asset URI.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 3,
            FieldName = CSGP_FIELD_CLOUDSERVICEKEY,
            FieldDescription = "Key for actasign Cloud-Services",
            FieldPrompt = "Cloud-Service Key",
            FieldType = "S",
            Position = 2,
            FieldValueString = "",
            Required = true,
            Visible = true)]
        public string CloudServicesKey { get; set; }

        /// <summary>
        /// Default method for every signer. A signer's own SIGN.METHODn value overrides it. Any
        /// method other than ses and info requires a mobile number for that signer.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 4,
            FieldName = CSGP_FIELD_SIGNMETHOD,
            FieldDescription = "ses: simple electronic signature - aes: advanced electronic signature - qes_ch: qualified electronic signature according to Swiss law ZertES - qes_eu: qualified electronic signature according to EU regulation eIDAS - info: This task just informs the recipients and allows to access the portfolio",
            FieldPrompt = "Sign Method",
            FieldType = "S",
            Position = 3,
            FieldValueString = CSGP_VALUE_SIGNMETHOD_AES,
            LookupValues = new[] { CSGP_VALUE_SIGNMETHOD_SES, CSGP_VALUE_SIGNMETHOD_AES, CSGP_VALUE_SIGNMETHOD_QES_CH, CSGP_VALUE_SIGNMETHOD_QES_EU, CSGP_VALUE_SIGNMETHOD_INFO },
            LookupValuesOnly = true,
            Required = true,
            Visible = true)]
        public string SignMethod { get; set; }

        /// <summary>
        /// Sent as task_language for each signer and used as the culture for every translated
        /// string.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 5,
            FieldName = CSGP_FIELD_SIGNLANGUAGE,
            FieldDescription = "Language for Sign Process",
            FieldPrompt = "Language",
            FieldType = "S",
            Position = 4,
            FieldValueString = "de",
            LookupValues = new[] { "de", "en", "fr" },
            LookupValuesOnly = true,
            Required = true,
            Visible = true)]
        public string SignLanguage { get; set; }

        /// <summary>
        /// Replaces WF_SYS_SIGN as the model whose running workflows are searched; it is matched by
        /// model name.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 6,
            FieldName = CSGP_FIELD_CUSTOMWORKFLOWNAME,
            FieldDescription = "Technical name of the signature workflow overwrites the standard workflow WF_SYS_SIGN if a custom workflow is to be used with WorkflowServer",
            FieldPrompt = "Technical Name Workflow",
            FieldType = "S",
            Position = 5,
            FieldValueString = "",
            Required = false,
            Visible = true)]
        public string CustomSignWorkflowName { get; set; }

        /// <summary>
        /// Workflows whose current task template equals this name are picked up for upload by
        /// SignBatches.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 7,
            FieldName = CSGP_FIELD_CUSTOMINITTASKNAME,
            FieldDescription = "Technical name of the workflow task init signing, overrides the standard task WF_SYS_SIGN_INIT",
            FieldPrompt = "Technical Name Init Task",
            FieldType = "S",
            Position = 6,
            FieldValueString = "",
            Required = false,
            Visible = true)]
        public string CustomTechnicalInitTaskName { get; set; }

        /// <summary>
        /// Workflows whose current task template equals this name are polled for a completed
        /// signature by CheckSignBatches.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 8,
            FieldName = CSGP_FIELD_CUSTOMWAITTASKNAME,
            FieldDescription = "Technical name of the workflow task waiting for signing, overrides the standard task WF_SYS_SIGN_WAIT",
            FieldPrompt = "Technical Name Wait Task",
            FieldType = "S",
            Position = 7,
            FieldValueString = "",
            Required = false,
            Visible = true)]
        public string CustomTechnicalWaitTaskName { get; set; }

        /// <summary>
        /// Its default is empty, which matches no case in RunBatchCollector's switch, so an unset
        /// interval means a pass every minute.
        /// </summary>
        [CloudServiceGatewayPluginConfigurationValue(
            FieldId = 9,
            FieldName = CSGP_FIELD_INTERVAL,
            FieldDescription = "Specifies the frequency at which the system will execute the task. Options range from every 15 minutes to once a day.",
            FieldPrompt = "Interval Option",
            FieldType = "S",
            LookupValues = new[] { CSGP_VALUE_INTERVAL_QUARTER_HOURLY, CSGP_VALUE_INTERVAL_HALF_HOURLY, CSGP_VALUE_INTERVAL_HOURLY, CSGP_VALUE_INTERVAL_DAILY },
            LookupValuesOnly = true,
            Position = 8,
            FieldValueString = "",
            Required = true,
            Visible = true)]
        public string CloudServiceGatewayPluginInterval { get; set; }
        public ICloudServiceGatewayPluginHost CloudServiceGatewayPluginHost { get; set; }

        /// <summary>
        /// Copies each configuration value by field name; a missing entry throws. It then records
        /// the keys of the resource set for the current culture, with parent cultures tried, and
        /// starts the loop last so that the first pass sees the fields already set.
        /// </summary>
        public void Init(CloudServiceGatewayPluginConfig config, dtoCloudservicegatewaypluginconfiguration definition)
        {
            _config = config;
            _definition = definition;
            // The system reference comes from the host's configuration, not from the definition
            // argument.
            _systemreference = CloudServiceGatewayPluginHost.CloudServiceGatewayPluginConfiguration.Systemreference;

            _url = _config.Values.Where(x => x.FieldName == CSGP_FIELD_CLOUDSERVICEURL).FirstOrDefault().FieldValueString;
            _key = _config.Values.Where(x => x.FieldName == CSGP_FIELD_CLOUDSERVICEKEY).FirstOrDefault().FieldValueString;
            _interval = _config.Values.Where(x => x.FieldName == CSGP_FIELD_INTERVAL).FirstOrDefault().FieldValueString;
            _signMethod = _config.Values.Where(x => x.FieldName == CSGP_FIELD_SIGNMETHOD).FirstOrDefault().FieldValueString;
            _signLanguage = _config.Values.Where(x => x.FieldName == CSGP_FIELD_SIGNLANGUAGE).FirstOrDefault().FieldValueString;

            _wfModel = _config.Values.Where(x => x.FieldName == CSGP_FIELD_CUSTOMWORKFLOWNAME).FirstOrDefault().FieldValueString;
            _wfInitTask = _config.Values.Where(x => x.FieldName == CSGP_FIELD_CUSTOMINITTASKNAME).FirstOrDefault().FieldValueString;
            _wfWaitTask = _config.Values.Where(x => x.FieldName == CSGP_FIELD_CUSTOMWAITTASKNAME).FirstOrDefault().FieldValueString;

            _language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // Both flags are true: the set is loaded if it is not cached yet, and parent cultures
            // down to the neutral resources are tried when no set exists for the exact culture.
            System.Resources.ResourceSet resourceSet = _docResourceManager.GetResourceSet(new System.Globalization.CultureInfo(_language), true, true);
            foreach (System.Collections.DictionaryEntry entry in resourceSet)
            {
                _keys.Add((string)entry.Key);
            }
            LogDebug("Init CyravikSignCloudServiceGatewayPlugin");

            RestartBatchCollector();
        }

        /// <summary>
        /// Does no transaction work and always returns an empty string after logging.
        /// </summary>
        public string InitiateTransaction(string transactionInformation)
        {            
            LogDebug("InitiateTransaction CyravikSignCloudServiceGatewayPlugin");
            return "";
        }

        /// <summary>
        /// Stops the loop. CancelBatchCollectorTask reads the task's status, so this expects Init
        /// to have created the task.
        /// </summary>
        public void UnInit()
        {
            CancelBatchCollectorTask();
            LogDebug("UnInit CyravikSignCloudServiceGatewayPlugin");
        }

        private void LogInfo(string message)
        {
            CloudServiceGatewayPluginHost.Log.Info(message);
        }

        private void LogError(string message)
        {
            CloudServiceGatewayPluginHost.Log.Error(message);
        }

        private void LogWarn(string message)
        {
            CloudServiceGatewayPluginHost.Log.Warn(message);
        }

        /// <summary>
        /// Routes debug output to Info when the Debug option is on, otherwise to the host's Debug
        /// level.
        /// </summary>
        private void LogDebug(string message)
        {
            // use standard log if marked as debug message
            if (Debug)
            {
                CloudServiceGatewayPluginHost.Log.Info(message);
            } 
            else
            {
                CloudServiceGatewayPluginHost.Log.Debug(message);
            }
        }

        /// <summary>
        /// RunBatchCollector is async and runs on the calling thread until its first await that
        /// does not finish at once. The first collection pass therefore starts before this method
        /// returns, and in Init before Init returns.
        /// </summary>
        public void RestartBatchCollector()
        {
            if (_batchCollectorTask == null)
            {
                _batchCollectorCTS = new CancellationTokenSource();
                _batchCollectorTask = this.RunBatchCollector(_batchCollectorCTS.Token);
            }
            else
            {
                // Cancel batch collector task
                this.CancelBatchCollectorTask();

                // Create new CTS and Task objects
                _batchCollectorCTS = new CancellationTokenSource();
                _batchCollectorTask = this.RunBatchCollector(_batchCollectorCTS.Token);
            }
        }

        /// <summary>
        /// An async method's task reports WaitingForActivation while it awaits Task.Delay, so that
        /// is the usual status when cancelling. In any other status the fields are left untouched,
        /// and RestartBatchCollector then overwrites them with a new pair.
        /// </summary>
        private void CancelBatchCollectorTask()
        {
            // Do nothing if the task is neither running nor waiting for activation.
            if (_batchCollectorTask.Status == TaskStatus.Running || 
                _batchCollectorTask.Status == TaskStatus.WaitingForActivation)
            {
                // Signal the batch collector task to cancel execution
                _batchCollectorCTS.Cancel(false);

                if (_batchCollectorTask.Status == TaskStatus.Running)
                {
                    _batchCollectorTask.Wait();
                }

                // Dispose the CT task
                if (_batchCollectorTask.IsCompleted)
                {
                    _batchCollectorTask.Dispose();
                }
                _batchCollectorTask = null;

                // Dispose the CTS instance
                _batchCollectorCTS.Dispose();
                _batchCollectorCTS = null;
            }
        }

        /// <summary>
        /// Loops until cancellation. Each pass runs CollectBatchesAsync inside its own try so that
        /// one failure does not end the loop, then waits for the configured interval. For example,
        /// "HalfHourly" waits 30 minutes and an unset interval waits 1 minute. Cancelling during
        /// the wait throws out of Task.Delay and ends the method with the task cancelled.
        /// </summary>
        public async Task RunBatchCollector(CancellationToken cancellationToken)
        {
            TimeSpan tsIntervalQuarterHourly = System.TimeSpan.FromMinutes(15);
            TimeSpan tsIntervalHalfHourly = System.TimeSpan.FromMinutes(30);
            TimeSpan tsIntervalHourly = System.TimeSpan.FromHours(1);
            TimeSpan tsIntervalDaily = System.TimeSpan.FromDays(1);
            TimeSpan tsIntervalFallback = System.TimeSpan.FromMinutes(1);

            // Run this loop until cancellation has been requested
            while (!cancellationToken.IsCancellationRequested)
            {
                bool openBatchesDetected = false;
                if (!cancellationToken.IsCancellationRequested)
                {
                    // Use a separate try/catch block inside the loop so unhandled exceptions don't break the loop
                    try
                    {
                        openBatchesDetected = this.CollectBatchesAsync();
                    }
                    catch (Exception ex)
                    {
                        LogError(string.Format("Unhandled error while collecting batches with cloud service gateway {0} for system {1}. Details:{2}",
                            _definition.Configurationid, _definition.Systemalias, ex));
                    }
                }

                // Check whether cancellation has been requested before proceeding.
                if (!cancellationToken.IsCancellationRequested)
                {
                    // Starts at the fallback, so any value not listed below, null included, waits
                    // one minute.
                    TimeSpan tsDelay = tsIntervalFallback;
                    switch (_interval)
                    {
                        case CSGP_VALUE_INTERVAL_QUARTER_HOURLY: { tsDelay = tsIntervalQuarterHourly; break; }
                        case CSGP_VALUE_INTERVAL_HALF_HOURLY: { tsDelay = tsIntervalHalfHourly; break; }
                        case CSGP_VALUE_INTERVAL_HOURLY: { tsDelay = tsIntervalHourly; break; }
                        case CSGP_VALUE_INTERVAL_DAILY: { tsDelay = tsIntervalDaily; break; }
                        default: { tsDelay = tsIntervalFallback; break; }
                    }

                    LogDebug($"RunBatchCollector waiting {tsDelay} (configured interval: '{_interval ?? "(null)"}')");
                    await Task.Delay(tsDelay, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Resolves model and task names, then starts the sign pass before the check pass. Both are
        /// async void, so each returns to this method at its first incomplete await and continues
        /// later. This try only sees exceptions raised before that point, and the check pass can
        /// begin while an upload is still pending.
        /// </summary>
        public bool CollectBatchesAsync()
        {
            LogDebug("Collecting batches...");

            bool openBatchesDetected = false;
            try
            {
                // Check if there are open batches
                string model = string.IsNullOrEmpty(_wfModel) ? WF_MODEL_SIGN : _wfModel;
                // A blank CustomInitTaskName, for example, yields WF_SYS_SIGN_INIT.
                string initTask = string.IsNullOrEmpty(_wfInitTask) ? WF_TASK_INIT : _wfInitTask;
                string waitTask = string.IsNullOrEmpty(_wfWaitTask) ? WF_TASK_WAIT : _wfWaitTask;

                this.SignBatches(model, initTask);                
                this.CheckSignBatches(model, waitTask);
            }
            catch (Exception ex)
            {
                LogError($"Error while collecting batches. Details: {ex}");
            }
            return openBatchesDetected;
        }

        /// <summary>
        /// For each workflow at the init task, loads its values, fetches its first document and
        /// starts a sign process. Success and Failed both complete the task, recording the result,
        /// the state message and any portfolio and workflow ids. A Warning or a null result leaves
        /// the task open, so the next pass tries that workflow again.
        /// </summary>
        public async void SignBatches(string wfmn, string wftt)
        {
            // Sets the flag from 0 to 1 and proceeds only if it was 0; otherwise a pass that is
            // still awaiting uploads owns it and this pass returns at once.
            if (Interlocked.CompareExchange(ref _signBatchesActive, 1, 0) != 0)
            {
                LogDebug("Sign batches still in progress, pass skipped.");
                return;
            }
            try
            {                
                LogDebug("Sign batches...");
                IList<dtoWorkflow> lWorkflows = this.GetWorkflowsByWorkflowTaskTemplate(wfmn, wftt);
                foreach (dtoWorkflow dtoWf in lWorkflows)
                {
                    LogDebug($"Found workflow WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid}");
                    IList<dtoWorkflowvalue> lWfValues = this.GetWorkflowValuesByWorkflowId(dtoWf.Workflowid);
                    // GetDocument returns the HTTP response whose body stream UploadToSign reads
                    // and uploads as the file.
                    CyravikSignProcessResponse prResult = await this.StartSignProcess(
                        CloudServiceGatewayPluginHost.GetDocument(new GetDocument() { ObjectId = dtoWf.Firstobjectid }, _systemreference), lWfValues);
                    if (prResult != null && (prResult.result == CyravikSignProcessResponse.CyravikSignProcessResult.Success ||
                                             prResult.result == CyravikSignProcessResponse.CyravikSignProcessResult.Failed))
                    {
                        LogDebug($"Signinig startet WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid}");
                        // The result is stored as the enum name, such as "Success" or "Failed". On
                        // Failed the portfolio and workflow values come from a fresh response
                        // object, which StartSignProcess does not fill.
                        this.CompleteAutoTask(dtoWf.Currenttask, new List<dvObjectProperty>() {
                                           new dvObjectProperty() { FieldName = wftt+"."+WF_FIELD_RESULT, FieldType = "S", FieldValueString = prResult.result.ToString() },
                                           new dvObjectProperty() { FieldName = WF_FIELD_STATE, FieldType = "S", FieldValueString = prResult.message },
                                           new dvObjectProperty() { FieldName = WF_FIELD_PORTFOLIO, FieldType = "S", FieldValueString = prResult.portfolio },
                                           new dvObjectProperty() { FieldName = WF_FIELD_WORKFLOW, FieldType = "S", FieldValueString = prResult.workflow }
                        });
                        if (prResult.result == CyravikSignProcessResponse.CyravikSignProcessResult.Success)
                        {                            
                            LogDebug($"AutoTask compeleted {wftt} WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid}");
                        }                                
                        else
                        {
                            LogError($"Signing abort WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid} Message: {prResult.message}");
                        }                            
                    }            
                }                
            }
            catch (Exception ex)
            {
                LogError($"Error while collecting batches. WorkflowTask: {wftt} Details: {ex}");
            }
            finally
            {
                // Cleared in finally so that an exception does not leave the flag set and block
                // every later pass.
                Interlocked.Exchange(ref _signBatchesActive, 0);
            }
        }

        /// <summary>
        /// For each workflow at the wait task, asks the service whether signing is complete and
        /// then imports the signed file as a new version. Only when both steps succeed is the task
        /// completed with the translated wait state; otherwise the task stays open and is checked
        /// again on the next pass. This method has no overlap guard like the one in SignBatches.
        /// </summary>
        public async void CheckSignBatches(string wfmn, string wftt)
        {
            try
            {                
                LogDebug("Check sign batches...");
                IList<dtoWorkflow> lWorkflows = this.GetWorkflowsByWorkflowTaskTemplate(wfmn, wftt);
                foreach (dtoWorkflow dtoWf in lWorkflows)
                {
                    IList<dtoWorkflowvalue> lWfValues = this.GetWorkflowValuesByWorkflowId(dtoWf.Workflowid);
                    LogDebug($"Found workflow WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid}");
                    if (await this.CheckSignedDocument(lWfValues))
                    {
                        if (await this.ImportSignedDocument(lWfValues, dtoWf.Firstobjectid))
                        {
                            LogDebug($"Check signature success WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid}");
                            this.SetWorkflowToCurrentVersion(dtoWf);
                            this.CompleteAutoTask(dtoWf.Currenttask, new List<dvObjectProperty>() { 
                                new dvObjectProperty() { FieldName = WF_FIELD_STATE, FieldType = "S", FieldValueString = this.GetTranslatedString(RESOURCE_SIGN_STATE_WAIT) } });
                            LogDebug($"AutoTask compeleted {wftt} WorkflowId: {dtoWf.Workflowid} ObjectId: {dtoWf.Firstobjectid}");
                        }
                    }                        
                }
            }
            catch (Exception ex)
            {                
                LogError($"Error while collecting batches. WorkflowTask: {wftt} Details: {ex}");
            }
        }

        /// <summary>
        /// Returns the first match. When the call fails or finds nothing, it logs an error and
        /// returns a new, default-valued dtoWorkflow rather than null.
        /// </summary>
        public dtoWorkflow GetWorkflowByWorkflowId(int wfId)
        {
            dtoWorkflow wf = new dtoWorkflow();
            GetWorkflows gwf = new GetWorkflows() { FilterByWorkflowId = wfId };
            GetWorkflowsResponse response = (GetWorkflowsResponse)CloudServiceGatewayPluginHost.RunApiMethod<GetWorkflowsResponse>(gwf, _systemreference);
            if (response?.ResultList?.Count > 0)
            {
                wf=response.ResultList.FirstOrDefault();
            }
            else
            {
                this.LogError($"Error while get workflow by id. WorkflowId:{wfId}");
            }
            return wf;
        }

        /// <summary>
        /// Returns an empty list when nothing is found. Every GetWorkflowValue lookup on that list
        /// then yields null, so StartSignProcess fails with the no-user message.
        /// </summary>
        public IList<dtoWorkflowvalue> GetWorkflowValuesByWorkflowId(int wfId)
        {
            IList<dtoWorkflowvalue> lwfValues = new List<dtoWorkflowvalue>();
            GetWorkflowValues gwfv = new GetWorkflowValues() { FilterByWorkflowId = wfId };
            GetWorkflowValuesResponse response = (GetWorkflowValuesResponse)CloudServiceGatewayPluginHost.RunApiMethod<GetWorkflowValuesResponse>(gwfv, _systemreference);
            if (response?.ResultList?.Count > 0)
            {
                lwfValues = response.ResultList;
            }
            else
            {
                this.LogError($"Error while get workflow values by workflow id. WorkflowId:{wfId}");
            }
            return lwfValues;
        }

        /// <summary>
        /// Loads the workflow entity directly through an NHibernate session in a read-uncommitted
        /// unit of work. ISession.Get returns null when no row has that id, and the boolean
        /// parameter is not read.
        /// </summary>
        public cyravik.Data.Dal.Workflow GetWorkflowByWorkflowId(int wfId,bool wfvalues)
        {
            cyravik.Data.Dal.Workflow wf = null;
            UnitOfWorkHelpers.Run(
                  new UnitOfWork(null),
                   session =>
                   {
                       wf = session.Get<cyravik.Data.Dal.Workflow>(wfId);
                   },
                       IsolationLevel.ReadUncommitted);
            return wf;
        }

        /// <summary>
        /// Finds the model by name and takes the first entry, then pages through its running
        /// workflows with open tasks, 100 per request. It keeps only those whose current task
        /// template equals wftt, compared ordinally and case-sensitively. After the first response,
        /// page numbers 1 through TotalPageCount - 1 are fetched; with TotalPageCount 3, pages 1
        /// and 2 follow. An exception is logged and the workflows gathered so far are returned.
        /// </summary>
        public IList<dtoWorkflow> GetWorkflowsByWorkflowTaskTemplate(string wfmn, string wftt)
        {
            IList<dtoWorkflow> lWorkflows=new List<dtoWorkflow>();
            try
            {                
                // check if workflow model is defined
                WorkflowAdmin_GetWorkflowModelEntries registryRequest = new WorkflowAdmin_GetWorkflowModelEntries() { FilterByWorkflowModelName = wfmn };
                WorkflowAdmin_GetWorkflowModelEntriesResponse registryResponse = (WorkflowAdmin_GetWorkflowModelEntriesResponse)this.CloudServiceGatewayPluginHost.RunApiMethod<WorkflowAdmin_GetWorkflowModelEntriesResponse>(registryRequest, _systemreference);
                if (registryResponse?.ResultList?.Count > 0)
                {
                    dtoWorkflowmodel wfModel = registryResponse.ResultList.FirstOrDefault();
                    // The running workflows of the model with open tasks are fetched a page of
                    // 100 at a time and filtered to the task template in memory.
                    GetWorkflows request = new GetWorkflows() { 
                          FilterByWorkflowModelId = new List<int> { wfModel.Workflowmodelid } // filter only by workflow model
                        , OnlyRunningWorkflows = true                           // running workflow only
                        , OnlyOpenTasks = true                                  // with current open tasks
                        , PageSize = 100                                        // results per page
                    };
                    GetWorkflowsResponse response = (GetWorkflowsResponse)this.CloudServiceGatewayPluginHost.RunApiMethod<GetWorkflowsResponse>(request, _systemreference);                    
                    if (response?.ResultList?.Count>0)
                    {
                        lWorkflows = response.ResultList.Where(x => x.Currenttasktemplate == wftt).ToList();
                        // the further pages; a workflow that moved to another page meanwhile is taken once
                        for (request.PageNumber = 1; request.PageNumber < response.TotalPageCount; request.PageNumber++)
                        {
                            GetWorkflowsResponse page = (GetWorkflowsResponse)this.CloudServiceGatewayPluginHost.RunApiMethod<GetWorkflowsResponse>(request, _systemreference);
                            lWorkflows = lWorkflows.Concat(page.ResultList.Where(x => x.Currenttasktemplate == wftt && !lWorkflows.Any(w => w.Workflowid == x.Workflowid))).ToList();
                        }
                        LogDebug($"Running workflows with model and specific task. Workflows: {lWorkflows?.Count}, WorkflowTaskTemplate: {wftt}");
                    }                        
                    else
                    {
                        // nothing to process
                        LogDebug($"No running workflows with model. WorkflowId: {wfModel.Workflowmodelid} - {wfmn}");
                    }                    
                }
                else
                {
                    LogError("Error while get workflow model entrie by name. WorkflowModel: "+wfmn);                    
                }           
            }
            catch (Exception ex)
            {                
                LogError($"Error in GetWorkflowsByWorkflowTaskTemplate. WorkflowModel: {wfmn}, WorkflowTaskTemplate: {wftt} - {ex}");
            }
            return lWorkflows;
        }

        /// <summary>
        /// Completes the task with the given properties as task values; the response is not
        /// inspected, so a failed completion leaves the workflow at its task for the next pass.
        /// </summary>
        public void CompleteAutoTask(int autoTaskId, IList<dvObjectProperty> signResult)
        {
            CompleteTask comTask = new CompleteTask()
            {
                Taskid = autoTaskId,
                TaskProperties = signResult                
            };
            this.CloudServiceGatewayPluginHost.RunApiMethod<CompleteTaskResponse>(comTask, _systemreference);
        }

        private void SetWorkflowToCurrentVersion(dtoWorkflow wf)
        {
            GetVersionList request = new GetVersionList() { FilterByObjectId = wf.Firstobjectid, LatestOnly=true };
            GetVersionListResponse response = (GetVersionListResponse)this.CloudServiceGatewayPluginHost.RunApiMethod<GetVersionListResponse>(request, _systemreference);
            if (response?.ResultList?.Count > 0)
            {
            }
        }

        /// <summary>
        /// Matches the upper-cased item key against the given key, so the key must already be upper
        /// case. An item key "Sign.Creator" matches "SIGN.CREATOR". Returns the first match, or
        /// null for a null or empty list or when there is no match.
        /// </summary>
        private dtoWorkflowvalue GetWorkflowValue(IList<dtoWorkflowvalue> wfv, string key)
        {
            if (wfv == null || wfv.Count == 0) return null;
            dtoWorkflowvalue workflowValue = wfv.Where(x => x.Itemkey.ToUpper() == key).FirstOrDefault();
            if (workflowValue != null)
            { 
                return workflowValue; 
            }
            else
                return null;
        }

        /// <summary>
        /// Looks models up by GUID and keeps the first one whose system reference equals the given
        /// system. Returns null on no match or on any exception, which is logged without details.
        /// </summary>
        private dtoWorkflowmodel GetWorkflowModel(string guid,int system)
        {
            dtoWorkflowmodel ret = null;            
            try
            {
                WorkflowAdmin_GetWorkflowModelEntries registryRequest = new WorkflowAdmin_GetWorkflowModelEntries()
                {                    
                    FilterByWorkflowModelGuid = guid
                };
                WorkflowAdmin_GetWorkflowModelEntriesResponse registryResponse = (WorkflowAdmin_GetWorkflowModelEntriesResponse)
                    this.CloudServiceGatewayPluginHost.RunApiMethod<WorkflowAdmin_GetWorkflowModelEntriesResponse>(registryRequest, system);
                if (registryResponse?.ResultList?.Count > 0)
                {
                    ret = registryResponse.ResultList.Where(x => x.Systemreference == system).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                this.LogError("GetWorkflowModels error searching for workflow models.");                
            }
            return ret;
        }

        /// <summary>
        /// Reads the user object's properties with field ids -102 and -231 into the name and email
        /// entries. A null response gives an empty dictionary, which ValidateAndGetUser then
        /// rejects. If either property is absent, FirstOrDefault yields null and reading it throws
        /// to the caller.
        /// </summary>
        public Dictionary<string, string> GetUserProperties(int oid)
        {
            Dictionary<string, string> dicUserProperties = new Dictionary<string, string>();
            GetObjectProperties gop = new GetObjectProperties() { ObjectId = oid };
            GetObjectPropertiesResponse response = (GetObjectPropertiesResponse)CloudServiceGatewayPluginHost.RunApiMethod<GetObjectPropertiesResponse>(gop, _systemreference);
            if (response != null)
            {
                dicUserProperties.Add(WF_FIELD_NAME, response.ObjectPropertyList.Where(x => x.FieldId == -102).FirstOrDefault().FieldValueString);
                dicUserProperties.Add(WF_FIELD_EMAIL, response.ObjectPropertyList.Where(x => x.FieldId == -231).FirstOrDefault().FieldValueString);
            }
            else
            {
                this.LogError($"Error in GetUserProperties. User not found. ObjectId: {oid}");
            }
            return dicUserProperties;
        }

        /// <summary>
        /// Asks for a new version of the object with a fixed file name, so object 4711 gets
        /// "4711_signed-document.pdf" and a translated comment. Returns the upload GUID that
        /// ImportLocalFileWithUploadGuid needs, or null when no GUID comes back or the call throws.
        /// </summary>
        private string CreateNewDocumentVersion(int oid)
        {
            try
            {   
                var request = new SetVersion()
                {
                    ObjectId = oid,
                    VersionOriginalFilename = $"{oid}_signed-document.pdf",
                    VersionComment = this.GetTranslatedString(RESOURCE_SIGN_VERSION_COMMENT)
                };
                SetVersionResponse response = (SetVersionResponse)CloudServiceGatewayPluginHost.RunApiMethod<SetVersionResponse>(request, _systemreference);

                if (response?.DocUploadGuid == null)
                {
                    this.LogError($"Failed to create upload guid for ObjectId: {oid}");
                    return null;
                }
                return response.DocUploadGuid;
            }
            catch (Exception ex)
            {
                this.LogError($"Error creating new version: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Checks, in order, the creator, the presence of signer groups and the validity of every
        /// signer. Each check returns Failed with a translated message before the document stream
        /// is read. Only a fully valid form reaches UploadToSign, and the form is disposed after
        /// the awaited upload completes.
        /// </summary>
        public async Task<CyravikSignProcessResponse> StartSignProcess(System.Net.HttpWebResponse httpwr, IList<dtoWorkflowvalue> wfvalues)
        {            
            Dictionary<string, string> dicUser = this.ValidateAndGetUser(wfvalues);

            CyravikSignProcessResponse prResult = new CyravikSignProcessResponse();
            if (dicUser == null)
            {
                // abort
                prResult.result = CyravikSignProcessResponse.CyravikSignProcessResult.Failed;
                prResult.message =this.GetTranslatedString(RESOURCE_SIGN_ERROR_NOUSER);
                return prResult;
            }

            Dictionary<int, Dictionary<string, string>> dicSignerGroups = this.BuildSignatureGroups(wfvalues);
            if (dicSignerGroups.Count == 0)
            {
                // abort
                this.LogError($"StartSignProcess abort - no signer defined");
                prResult.result = CyravikSignProcessResponse.CyravikSignProcessResult.Failed;
                prResult.message = this.GetTranslatedString(RESOURCE_SIGN_ERROR_NOSIGNER);
                return prResult;
            }

            using (MultipartFormDataContent mpForm = new MultipartFormDataContent())
            {
                this.AddMessageAndSubjectToForm(mpForm, wfvalues, dicUser);

                this.AddOptionsToForm(mpForm);

                this.AddUserToForm(mpForm, dicUser);

                if (!this.AddSignersToForm(mpForm, dicSignerGroups))
                {
                    // abort
                    this.LogError($"StartSignProcess abort - no valid signer defined");
                    prResult.result = CyravikSignProcessResponse.CyravikSignProcessResult.Failed;
                    prResult.message = this.GetTranslatedString(RESOURCE_SIGN_ERROR_SIGNERINFORMATION);
                    return prResult;
                }

                return await this.UploadToSign(mpForm, httpwr);
            }                
        }

        /// <summary>
        /// Starts from Warning, so an unreadable stream, a non-success status or a request
        /// exception all return Warning, which SignBatches retries later. If the service body is
        /// the JSON literal null, DeserializeObject yields null, the next assignment throws inside
        /// the try, and the method returns null; SignBatches treats that the same way.
        /// </summary>
        private async Task<CyravikSignProcessResponse> UploadToSign(MultipartFormDataContent form, System.Net.HttpWebResponse httpwr)
        {
            CyravikSignProcessResponse tiResult = new CyravikSignProcessResponse();
            tiResult.result = CyravikSignProcessResponse.CyravikSignProcessResult.Warning;

            using (Stream responseStream = httpwr.GetResponseStream())
            {
                if (responseStream == null || !responseStream.CanRead)
                {
                    LogError("StartSignProcess abort - document stream invalid");
                    return tiResult;
                }

                string sContentType = httpwr.ContentType;
                // A missing or JSON content type is sent as PDF instead.
                if (string.IsNullOrEmpty(sContentType) || sContentType.Contains("application/json"))
                {
                    sContentType = "application/pdf";
                }

                // Drops parameters, so "application/pdf; charset=binary" becomes
                // "application/pdf". A semicolon at index 0 is left in place because only
                // positions above 0 are cut.
                int iSemicolon = sContentType.IndexOf(';');
                if (iSemicolon > 0)
                {
                    sContentType = sContentType.Substring(0, iSemicolon).Trim();
                }

                LogDebug("UploadToSign using content type: " + sContentType);

                using (MemoryStream memStream = new MemoryStream())
                {
                    // The whole document is buffered in memory so that the form part can be sent
                    // from a seekable stream positioned at the start.
                    responseStream.CopyTo(memStream);
                    memStream.Position = 0;

                    StreamContent fileContent = new StreamContent(memStream);
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue(sContentType);
                    // The part is always named "files" with the file name "uploaded-file.pdf",
                    // whatever the content type.
                    form.Add(fileContent, "files", "uploaded-file.pdf");

                    using (HttpClient httpClient = new HttpClient { BaseAddress = new Uri(_url) })
                    {
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _key);

                        try
                        {
                            // "process" resolves against the configured base URL.
                            HttpResponseMessage hrmResponse = await httpClient.PostAsync("process", form);
                            if (hrmResponse.IsSuccessStatusCode)
                            {
                                string res = await hrmResponse.Content.ReadAsStringAsync();
                                tiResult = JsonConvert.DeserializeObject<CyravikSignProcessResponse>(res);
                                tiResult.result = CyravikSignProcessResponse.CyravikSignProcessResult.Success;
                                tiResult.message = this.GetTranslatedString(RESOURCE_SIGN_STATE_INIT);

                                this.LogDebug($"StartSignProcess upload success {res}");
                                this.LogDebug($"SIGN.PORTFOLIO : {tiResult.portfolio}, SIGN.WORKFLOW : {tiResult.workflow}");
                            }
                            else
                            {
                                this.LogError($"StartSignProcess upload error {hrmResponse.StatusCode}.");
                                string res = await hrmResponse.Content.ReadAsStringAsync();
                                this.LogError(res ?? "");
                            }                            
                        }
                        catch (Exception ex)
                        {
                            this.LogError($"StartSignProcess http request failed {ex}");
                        }
                    }
                }
            }
            return tiResult;
        }

        /// <summary>
        /// The name and email keys are present and non-empty here, because ValidateAndGetUser
        /// returns null otherwise and StartSignProcess stops before this call.
        /// </summary>
        private void AddUserToForm(MultipartFormDataContent form, Dictionary<string, string> user)
        {
            form.Add(new StringContent(user[WF_FIELD_EMAIL]), AS_SENDER_EMAIL);
            form.Add(new StringContent(user[WF_FIELD_NAME]), AS_SENDER_FULLNAME);            
        }

        private void AddOptionsToForm(MultipartFormDataContent form)
        {
            // bool.ToString gives "True", which is lowered to "true", and the day count is sent as
            // "30".
            form.Add(new StringContent(true.ToString().ToLowerInvariant()), AS_DISPOSE_ENABLED);
            form.Add(new StringContent(CSGP_DISPOSE_VALUE.ToString()), AS_DISPOSE_AFTER_DAYS);
        }

        /// <summary>
        /// Uses SIGN.SUBJECT and SIGN.MESSAGE when they have text; an empty or missing value falls
        /// back to translated defaults.
        /// </summary>
        private void AddMessageAndSubjectToForm(MultipartFormDataContent form, IList<dtoWorkflowvalue> wfvalues, Dictionary<string, string> user)
        {
            dtoWorkflowvalue wfvalueSubject = this.GetWorkflowValue(wfvalues, WF_FIELD_SUBJECT);
            dtoWorkflowvalue wfvalueMessage = this.GetWorkflowValue(wfvalues, WF_FIELD_MESSAGE);

            if (wfvalueSubject != null && !string.IsNullOrEmpty(wfvalueSubject.Itemvaluestring))
            {
                form.Add(new StringContent(wfvalueSubject.Itemvaluestring), AS_SUBJECT);
            }
            else
            {
                form.Add(new StringContent($"{this.GetTranslatedString(RESOURCE_SIGN_SUBJECT)}"), AS_SUBJECT);                
            }

            if (wfvalueMessage != null && !string.IsNullOrEmpty(wfvalueMessage.Itemvaluestring))
            {
                form.Add(new StringContent(wfvalueMessage.Itemvaluestring), AS_MESSAGE);
            } 
            else
            {
                // The default message is the sender's name followed by the translated text, e.g.
                // "<name> <CyravikSignMessage text>".
                form.Add(new StringContent($"{user[WF_FIELD_NAME]} {this.GetTranslatedString(RESOURCE_SIGN_MESSAGE)}"), AS_MESSAGE);                
            }            
        }

        /// <summary>
        /// Walks the signer groups in ascending step order and adds the task fields for each
        /// complete signer. It returns true only if there is at least one signer and every group is
        /// valid. Steps 1 and 2 with name and email under method ses give 2 valid of 2, so true. If
        /// step 2 lacks its email, 1 of 2 is valid, so false, and StartSignProcess abandons the
        /// form.
        /// </summary>
        private bool AddSignersToForm(MultipartFormDataContent form, Dictionary<int, Dictionary<string, string>> groups)
        {
            int iValidSigner = 0;

            foreach (var group in groups.OrderBy(g => g.Key))
            {
                Dictionary<string, string> signer = group.Value;

                if (signer.ContainsKey(WF_FIELD_NAME) && signer.ContainsKey(WF_FIELD_EMAIL) &&
                    !string.IsNullOrEmpty(signer[WF_FIELD_NAME]) && !string.IsNullOrEmpty(signer[WF_FIELD_EMAIL]))
                {                    
                    string sSignMethod = _signMethod;

                    // A signer's method is used only if it is exactly one of the five lowercase
                    // values; "AES", for example, is ignored and the configured method applies.
                    if (signer.ContainsKey(WF_FIELD_SIGNMETHOD) &&
                        new[] { CSGP_VALUE_SIGNMETHOD_SES, CSGP_VALUE_SIGNMETHOD_AES, CSGP_VALUE_SIGNMETHOD_QES_CH, CSGP_VALUE_SIGNMETHOD_QES_EU, CSGP_VALUE_SIGNMETHOD_INFO }.Contains(signer[WF_FIELD_SIGNMETHOD]))
                    {
                        sSignMethod = signer[WF_FIELD_SIGNMETHOD];
                    }

                    // Every method except ses and info needs a non-empty mobile number; a signer
                    // without one is skipped and so makes the whole set invalid.
                    if (sSignMethod != CSGP_VALUE_SIGNMETHOD_SES && sSignMethod != CSGP_VALUE_SIGNMETHOD_INFO &&
                        (!signer.ContainsKey(WF_FIELD_MOBILE) || string.IsNullOrEmpty(signer[WF_FIELD_MOBILE])))
                    {
                        this.LogError($"StartSignProcess abort for signer - mobile number required for sign method {sSignMethod}. Signer: {group.Key}");

                        continue;
                    }

                    form.Add(new StringContent(sSignMethod), AS_TASK_TYPE);
                    form.Add(new StringContent(group.Key.ToString()), AS_TASK_STEP);
                    form.Add(new StringContent(signer[WF_FIELD_NAME]), AS_TASK_FULLNAME);
                    form.Add(new StringContent(signer[WF_FIELD_EMAIL]), AS_TASK_EMAIL);
                    form.Add(new StringContent(this._signLanguage), AS_TASK_LANGUAGE);

                    // Sent whenever the key exists. BuildSignatureGroups stores only non-empty
                    // values, so an existing key holds text.
                    if (signer.ContainsKey(WF_FIELD_MOBILE))
                    {
                        form.Add(new StringContent(signer[WF_FIELD_MOBILE]), AS_TASK_MOBILE);
                    }

                    iValidSigner++;
                }
                else
                {
                    this.LogDebug($"StartSignProcess abort for signer - signer information incomplete. Signer: {group.Key}");
                }
            }

            // Ensure all signers are valid
            bool bSignerSetValid = iValidSigner > 0 && iValidSigner == groups.Count();

            return bSignerSetValid;            
        }

        /// <summary>
        /// Reads SIGN.CREATOR's numeric value as the user object id; a null or non-positive value
        /// counts as no user. Returns the name and email dictionary only when both are present and
        /// non-empty, otherwise null after logging.
        /// </summary>
        private Dictionary<string, string> ValidateAndGetUser(IList<dtoWorkflowvalue> wfvalues)
        {
            dtoWorkflowvalue wfValueCreator = this.GetWorkflowValue(wfvalues, WF_FIELD_CREATOR);
            Dictionary<string, string> dicUserProperties = null;
            if (wfValueCreator != null && wfValueCreator.Itemvaluenumeric > 0)
            {
                dicUserProperties = this.GetUserProperties(wfValueCreator.Itemvaluenumeric.Value);
                if (dicUserProperties == null || !dicUserProperties.ContainsKey(WF_FIELD_NAME) ||
                    !dicUserProperties.ContainsKey(WF_FIELD_EMAIL) ||
                    string.IsNullOrEmpty(dicUserProperties[WF_FIELD_NAME]) ||
                    string.IsNullOrEmpty(dicUserProperties[WF_FIELD_EMAIL]))
                {
                    this.LogError($"StartSignProcess abort - user information incomplete. ObjectId: {wfValueCreator.Itemvaluenumeric}");
                    dicUserProperties = null;
                }
            }
            else
            {
                this.LogError($"StartSignProcess abort - no user defined");
            }
            return dicUserProperties;
        }
        
        /// <summary>
        /// Groups the non-empty values whose upper-cased key is a signer field followed by digits,
        /// keyed by the parsed step. SIGN.NAME1, SIGN.EMAIL01 and SIGN.NAME2 give step 1 with name
        /// and email and step 2 with name only. A later duplicate key overwrites an earlier one.
        /// Keys without digits are ignored, and a digit string too large for int makes int.Parse
        /// throw.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> BuildSignatureGroups(IList<dtoWorkflowvalue> wfvalues)
        {
            Dictionary<int, Dictionary<string, string>> dicGroups = new Dictionary<int, Dictionary<string, string>>();

            foreach (dtoWorkflowvalue wfv in wfvalues)
            {
                Match match = Regex.Match(wfv.Itemkey.ToUpper(), @"^(SIGN.NAME|SIGN.EMAIL|SIGN.MOBILE|SIGN.METHOD)(\d+)$");
                if (match.Success && !string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    string field = match.Groups[1].Value;
                    int step = int.Parse(match.Groups[2].Value);

                    if (!dicGroups.ContainsKey(step))
                    {
                        dicGroups[step] = new Dictionary<string, string>();
                    }

                    dicGroups[step][field] = wfv.Itemvaluestring;
                }
            }
            return dicGroups;
        }

        /// <summary>
        /// Returns true only when both the portfolio and workflow ids are present, the GET on
        /// portfolios/{portfolio}/workflows/{workflow} succeeds, and the reported status is
        /// completed. Every other outcome, exceptions included, returns false.
        /// </summary>
        private async Task<bool> CheckSignedDocument(IList<dtoWorkflowvalue> wfvalues)
        {
            // this will check if the signed document is available. 

            bool bCheckResult = false;
            dtoWorkflowvalue wfValuePortfolio = this.GetWorkflowValue(wfvalues, WF_FIELD_PORTFOLIO);
            dtoWorkflowvalue wfValueWorkflow = this.GetWorkflowValue(wfvalues, WF_FIELD_WORKFLOW);            

            try
            {
                if (wfValuePortfolio != null && !string.IsNullOrEmpty(wfValuePortfolio.Itemvaluestring) &&
                    wfValueWorkflow != null && !string.IsNullOrEmpty(wfValueWorkflow.Itemvaluestring))
                {
                    using (HttpClient httpClient = new HttpClient { BaseAddress = new Uri(_url) })
                    {
                        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _key);

                        // The requests are waited on synchronously, so the method has finished by
                        // the time its returned task is awaited.
                        HttpResponseMessage hrmResponse = httpClient.GetAsync("portfolios/" + wfValuePortfolio.Itemvaluestring + "/workflows/" + wfValueWorkflow.Itemvaluestring).GetAwaiter().GetResult();
                        if (hrmResponse.IsSuccessStatusCode)
                        {
                            string res = hrmResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            CyravikSignWorkflowResponse wrResult = JsonConvert.DeserializeObject<CyravikSignWorkflowResponse>(res);
                            if (wrResult != null)
                            {
                                if (wrResult.status == CyravikSignWorkflowStatus.completed)
                                {
                                    bCheckResult = true;
                                    this.LogDebug("CheckSignedDocument success Workflow: " + wfValueWorkflow.Itemvaluestring + " Portfolio: " + wfValuePortfolio.Itemvaluestring);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError($"CheckSignedDocument http request failed {ex}");
            }

            return bCheckResult;
        }

        /// <summary>
        /// Resolves the portfolio's first asset URI, downloads it to a temporary file, creates a
        /// new version of the object and imports the file under the returned upload GUID. It
        /// returns true only when all of these succeed.
        /// </summary>
        private async Task<bool> ImportSignedDocument(IList<dtoWorkflowvalue> wfvalues, int oid)
        {            
            bool bImportResult = false;
            // GetTempFileName creates an empty file at once; DownloadSignedDocument later
            // truncates and fills it.
            string sDocumentPath = Path.GetTempFileName();

            dtoWorkflowvalue wfValuePortfolio = this.GetWorkflowValue(wfvalues, WF_FIELD_PORTFOLIO);
            if (wfValuePortfolio != null && !string.IsNullOrEmpty(wfValuePortfolio.Itemvaluestring))
            {
                string documentUrl = this.GetPortfolioUrl(wfValuePortfolio.Itemvaluestring);
                if (string.IsNullOrEmpty(documentUrl))
                {
                    this.LogError("ImportSignedDocument abort - portfolio url not found. Portfolio: " + wfValuePortfolio.Itemvaluestring);
                    return bImportResult;
                }

                try
                {
                    if (await this.DownloadSignedDocument(documentUrl, sDocumentPath))
                    {
                        string sUploadGuid = this.CreateNewDocumentVersion(oid);
                        if (!string.IsNullOrEmpty(sUploadGuid))
                        {                            
                            CloudServiceGatewayPluginHost.ImportLocalFileWithUploadGuid(sDocumentPath, sUploadGuid);
                            this.LogDebug($"ImportSignedDocument create new version for ObjectId: {oid}");
                            bImportResult = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.LogError($"ImportSignedDocument failed {ex}");
                }
                finally
                {
                    // Runs after the download and import, whether they succeed or throw, so the
                    // temporary copy is removed once it has been handed to the host.
                    if (File.Exists(sDocumentPath))
                    {
                        try
                        {
                            File.Delete(sDocumentPath);
                        }
                        catch (Exception ex)
                        {
                            this.LogError($"ImportSignedDocument cleanup failed {ex}");
                        }
                    }
                }
            }
            return bImportResult;
        }

        /// <summary>
        /// The URL is used as given, with no base address, and the bearer key is still attached.
        /// The body is streamed to the file, and the method returns false on a non-success status
        /// or any exception.
        /// </summary>
        private async Task<bool> DownloadSignedDocument(string url, string path)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _key);
                    HttpResponseMessage response = await httpClient.GetAsync(url);

                    if (!response.IsSuccessStatusCode)
                    {
                        this.LogError($"DownloadSignedDocument failed to download signed document. Status: {response.StatusCode}");
                        return false;
                    }

                    using (FileStream fsDocument = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await response.Content.CopyToAsync(fsDocument);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                this.LogError($"DownloadSignedDocument error downloading signed document: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Fetches the portfolio and returns the boxUri of its first asset. Returns an empty string
        /// when the request fails, the body is null or the asset list is empty; any exception is
        /// logged and also gives an empty string.
        /// </summary>
        private string GetPortfolioUrl(string portfolio)
        {            
            string url = "";
            try
            {
                using (HttpClient httpClient = new HttpClient { BaseAddress = new Uri(_url) })
                {
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _key);

                    HttpResponseMessage hrmResponse = httpClient.GetAsync("portfolios/" + portfolio).GetAwaiter().GetResult();
                    if (hrmResponse.IsSuccessStatusCode)
                    {
                        string res = hrmResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        CyravikSignPortfolioResponse wrResult = JsonConvert.DeserializeObject<CyravikSignPortfolioResponse>(res);
                        if (wrResult != null && wrResult.assets.Count > 0)
                        {
                            url = wrResult.assets[0].boxUri;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError($"GetPortfolioUrl http request failed {ex}");
            }           
            return url;
        }

        /// <summary>
        /// Looks up only keys recorded in Init and uses the configured sign language as the
        /// culture. An unknown key comes back as itself, so a missing RESOURCE_SIGN_SUBJECT would
        /// send "CyravikSignSubject" as the subject.
        /// </summary>
        private string GetTranslatedString(string v)
        {
            if (_keys.Contains(v))
            {
                return _docResourceManager.GetString(v, new System.Globalization.CultureInfo(_signLanguage));
            } 
            else
            {
                // fallback return original string, so no resource lookup
                return v;
            }            
        }
    }
}
