/*
 * Validates, stores and reads workflow models, the registrations that say who may start or monitor
 * them, each user's workflow roles, and due dates that honour work days. Models are stored as
 * WorkflowTemplate JSON. SetWorkflowModel checks a template and rebuilds each action's settings
 * from the plugin's attributed properties. GetWorkflowTemplate merges stored settings back onto
 * the list that GetWorkflowActionConfiguration builds from the same plugin. Roles are kept in a
 * user's WORKFLOWROLES extended string attribute as a list split by commas or semicolons, which
 * GetAllowedWorkflowsDictionary, the role readers and SetWorkflowRoleAssignments each parse on
 * their own. Most reads and writes are limited to the session's system reference, global admins
 * may cross systems on several write paths, and failures are thrown as exceptions that carry a
 * localized message and the caller's login name.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.Plugins.WorkflowActionPlugin;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.Configuration;
using cyravik.Services.Helper;
using cyravik.Services.History;
using cyravik.Services.Plugins.WorkflowActionPlugin;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ObjectNotFoundException = cyravik.Contract.Exceptions.ObjectNotFoundException;

namespace cyravik.Services.WorkflowConfiguration
{
    /// <summary>
    /// Holds no fields of its own and works only through the Session, ActiveUserSession and
    /// Business members it inherits, plus the static plugin table and AutoMapper instance in
    /// StaticObjects. Two calls on the same instance share only that session state, so an entity
    /// loaded or changed in one call is the same tracked object in the next.
    /// </summary>
    internal class BusinessWorkflowConfiguration : Common.BusinessBase
    {
        /// <summary>
        /// Passes the context to the base class, which supplies the NHibernate session and the user
        /// session that the instance methods read.
        /// </summary>
        internal BusinessWorkflowConfiguration(BusinessContext context) : base(context)
        {
        }

        /// <summary>
        /// Builds one NHibernate criteria query limited to the caller's system, narrows it by at
        /// most one identity filter and optionally by Enabled, and then trims the list for callers
        /// who are only monitors. Callers without any of the checked rights get null rather than an
        /// empty list, so callers must test for null as well as for Count.
        /// </summary>
        internal IList<Data.Dal.Workflowmodel> GetWorkflowModels(GetWorkflowModelEntries request)
        {
            // Stays null unless the rights check below passes; the monitor filter further down
            // also tests for null before it reads the list.
            System.Collections.Generic.IList<Data.Dal.Workflowmodel> result = null;

            // Only workflow admins, roles admins, the WorkflowAdmin execution context or monitors
            // may list models. Anyone else gets null, not an empty list.
            if (ActiveUserSession.IsWorkflowAdmin == 1 || ActiveUserSession.IsWorkflowRolesAdmin == 1 || ActiveUserSession.CurrentExecutionContext == ExecutionContext.DvImportContext || ActiveUserSession.IsWorkflowMonitor == 1)
            {
                var filterCrit = Session.CreateCriteria<Data.Dal.Workflowmodel>();
                // The system filter is added before any other filter, so an id or GUID that exists
                // only in another system returns an empty list instead of throwing.
                filterCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodel.Systemreference), ActiveUserSession.Systemreference));

                // The filters are exclusive: id wins over GUID, and GUID wins over name.
                if (request.FilterByWorkflowModelId > 0)
                {
                    // Ids of zero or below count as unset and fall through to the GUID test.
                    filterCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodel.Workflowmodelid), request.FilterByWorkflowModelId));
                }
                else if (!string.IsNullOrEmpty(request.FilterByWorkflowModelGuid))
                {
                    // A GUID string that does not parse throws InvalidDataFormatException here;
                    // the query is never run for it.
                    Guid workflowGuid = ExtractWorkflowGuid(request.FilterByWorkflowModelGuid);
                    filterCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodel.Workflowmodelguid), workflowGuid));
                }
                else if (!string.IsNullOrEmpty(request.FilterByWorkflowModelName))
                {
                    // The first Replace is cancelled by the second, so both "*" and "%" end up as
                    // SQL LIKE wildcards. Example: "inv*" becomes "inv%".
                    var filterName = request.FilterByWorkflowModelName.Replace("%", "*").Replace("*", "%");
                    // InsensitiveLike treats the value as a complete pattern, so a name with no
                    // wildcard must match the whole model name, ignoring case; "inv" does not find
                    // "invoice", but "inv*" does.
                    filterCrit.Add(Restrictions.InsensitiveLike(nameof(Data.Dal.Workflowmodel.Name), filterName));
                }

                if (request.EnabledRecordsOnly)
                {
                    // When EnabledRecordsOnly is false, enabled and disabled rows are both
                    // returned.
                    filterCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodel.Enabled), true));
                }

                // Each saved version of a model is its own row, so a GUID or name filter can
                // return several versions of the same model.
                result = filterCrit.List<Data.Dal.Workflowmodel>();
            }

            // Pure monitors, with no admin right or context, see only models registered to them
            // for monitoring.
            if (result != null && result.Count > 0 && ActiveUserSession.IsWorkflowMonitor == 1 && ActiveUserSession.IsWorkflowAdmin != 1 && ActiveUserSession.IsWorkflowRolesAdmin != 1 && ActiveUserSession.CurrentExecutionContext != ExecutionContext.DvImportContext)
            {
                var filteredList = new List<Data.Dal.Workflowmodel>();
                // Monitor registrations for all object types are flattened into one list; a model
                // registered for several types shows up several times there, which the lookup by
                // id below tolerates.
                var allowedWorkflowsForUser = GetAllowedWorkflowsDictionary(dvWorkflowRegistrationType.Monitor).Values.SelectMany(x => x).ToList();

                foreach (var wfModel in result)
                {
                    // Matching is by Workflowmodelid only, so a monitor registration admits
                    // exactly the model version row it points to and not other versions sharing
                    // its GUID.
                    var wfForUser = allowedWorkflowsForUser.Where(x => x.Workflowmodelid == wfModel.Workflowmodelid).FirstOrDefault();
                    if (wfForUser != null)
                    {
                        filteredList.Add(wfModel);
                    }
                }

                // The filtered list keeps the order of the query result; models the user is not
                // registered to monitor are simply left out.
                result = filteredList;
            }

            return result;
        }

        /// <summary>
        /// A malformed GUID string is reported as a localized data-format error.
        /// </summary>
        private Guid ExtractWorkflowGuid(string guid)
        {
            try
            {
                // Guid.Parse accepts the standard GUID text formats, with or without hyphens and
                // braces; any other text, or null, ends in the catch below.
                return Guid.Parse(guid);
            }
            catch
            {
                // The original parsing exception is discarded; only the raw input string is passed
                // into the localized message text.
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "ExtractWorkflowGuid", "ExtractWorkflowGuid_InvalidDataFormatException", guid);
                throw new InvalidDataFormatException(this.ActiveUserSession.Userloginname, message);
            }
        }

        /// <summary>
        /// Loads a model by id, or through a workflow instance when only the instance id is known,
        /// parses its stored JSON into a WorkflowTemplate and refreshes each action's settings
        /// against the currently loaded plugin. A model that is missing or belongs to another
        /// system is reported as not found, and any failure while parsing or merging is reported as
        /// an invalid template.
        /// </summary>
        internal WorkflowTemplate GetWorkflowTemplate(int workflowModelId, int workflowId = 0)
        {
            // When only an instance id is given, the model id is taken from that instance. The
            // instance must belong to the caller's system.
            if (workflowModelId == 0 && workflowId > 0)
            {
                // Session.Get returns null for an unknown id, which the following check turns into
                // the not-found exception.
                var instance = this.Session.Get<Workflow>(workflowId);
                if (instance == null || instance.Systemreference != this.ActiveUserSession.Systemreference)
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetWorkflowTemplate", "GetWorkflowTemplate_WorkflowModelNotFound");
                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                }

                // From here on the id argument is replaced, so the model lookup below uses the
                // instance's model even though the caller passed zero.
                workflowModelId = instance.Workflowmodel.Workflowmodelid;
            }

            // The full entity is loaded because its Workflowdefinition text is parsed below.
            var inputWorkflowModel = this.Session.Get<Workflowmodelfull>(workflowModelId);
            // This check makes no exception for global admins, so a model of another system is
            // reported as not found for them too.
            if (inputWorkflowModel == null || inputWorkflowModel.Systemreference != this.ActiveUserSession.Systemreference)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetWorkflowTemplate", "GetWorkflowTemplate_WorkflowModelNotFound");
                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            WorkflowTemplate result;
            try
            {
                // ServiceStack's FromJson parses the stored text; a null result skips the whole
                // merge and is returned to the caller as null.
                result = inputWorkflowModel.Workflowdefinition.FromJson<WorkflowTemplate>();
                if (result != null)
                {
                    if (result.TaskTemplates != null && result.TaskTemplates.Count > 0)
                    {
                        foreach (var taskTemplate in result.TaskTemplates)
                        {
                            if (taskTemplate.TaskActions != null && taskTemplate.TaskActions.Count > 0)
                            {
                                foreach (var taskAction in taskTemplate.TaskActions)
                                {
                                    if (taskAction.ActionConfig != null && taskAction.ActionConfig.Count > 0)
                                    {
                                        // Stored action settings are merged onto the plugin's
                                        // current property list. Matching is by case-insensitive
                                        // name, so properties added to the plugin later appear
                                        // with default values.
                                        var classProperties = GetWorkflowActionConfiguration(taskAction.ActionClass);
                                        foreach (var classProp in classProperties)
                                        {
                                            // If the stored config holds two entries whose names
                                            // differ only in case, the first one found wins and
                                            // the other is ignored.
                                            var propValue = taskAction.ActionConfig.Where(p => p.FieldName.Equals(classProp.FieldName, System.StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                                            if (propValue != null)
                                            {
                                                // All five typed values are copied whatever the
                                                // FieldType is, unlike SetWorkflowModel, which
                                                // copies the string value and only the typed value
                                                // that matches the field type.
                                                classProp.FieldValueBool = propValue.FieldValueBool;
                                                classProp.FieldValueCurrency = propValue.FieldValueCurrency;
                                                classProp.FieldValueDateTime = propValue.FieldValueDateTime;
                                                classProp.FieldValueNumeric = propValue.FieldValueNumeric;
                                                classProp.FieldValueString = propValue.FieldValueString;
                                            }
                                        }

                                        // The stored list is replaced by the plugin's list, so
                                        // stored entries with no matching plugin property are
                                        // dropped from the returned template, and every entry gets
                                        // the FieldId, Position, Visible and FieldPrompt values
                                        // that GetWorkflowActionConfiguration assigns.
                                        taskAction.ActionConfig = classProperties;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the try lands here, including the not-found exception
                // GetWorkflowActionConfiguration throws for an action class that is no longer
                // loaded, so the caller sees it as an invalid template.
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetWorkflowTemplate", "GetWorkflowTemplate_InvalidWorkflowTemplate");
                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            return result;
        }

        /// <summary>
        /// The name may contain wildcards and match several models. The enabled model with the
        /// highest id is chosen. No match throws an exception.
        /// </summary>
        internal int GetWorkflowModelByNameForDvImport(string workflowModelName, out bool workflowModelIsEnabled)
        {
            // Goes through GetWorkflowModels, so its rights check and wildcard rules apply; a
            // caller without rights gets null there and the not-found exception below.
            var result = this.GetWorkflowModels(new GetWorkflowModelEntries() { FilterByWorkflowModelName = workflowModelName, EnabledRecordsOnly = true });
            if (result != null && result.Count > 0)
            {
                // Because EnabledRecordsOnly is set, the out value is always true on success.
                var wfModel = result.OrderByDescending(x => x.Workflowmodelid).FirstOrDefault();
                if (wfModel != null)
                {
                    workflowModelIsEnabled = wfModel.Enabled;
                    // Example: enabled matches with ids 12 and 40 return 40, whatever their names
                    // or version numbers are.
                    return wfModel.Workflowmodelid;
                }
            }

            // The message key is the one GetWorkflowTemplate uses for its own not-found case.
            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetWorkflowTemplate", "GetWorkflowTemplate_WorkflowModelNotFound");
            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
        }


        /// <summary>
        /// Validates a model record and its template, then either inserts a new version row or
        /// updates an existing row in place, and returns the stored Workflowmodel re-read from the
        /// session. The checks run in this order: system reference, pairing of id and version,
        /// protected models, template structure, then the rules for each task. The first failure
        /// throws before any Save or Update. A null record returns null with no check and no write.
        /// </summary>
        internal Data.Dal.Workflowmodel SetWorkflowModel(Data.Dal.Workflowmodelfull workflowModelRecord, WorkflowTemplate workflowTemplate)
        {
            aku.DebugFormat("Validate WorkflowModel {0}:{1}", workflowModelRecord?.Displayname, System.Threading.Thread.CurrentThread.ManagedThreadId);

            if (workflowModelRecord != null)
            {
                // A record with no system reference is taken into the caller's system. Only a
                // global admin may write a model into another system.
                if (workflowModelRecord.Systemreference == 0)
                {
                    workflowModelRecord.Systemreference = this.ActiveUserSession.Systemreference;
                }

                // A global admin passes for any non-zero system reference; everyone else must
                // write into their own system and otherwise gets InvalidSystemReferenceException.
                if (!this.ActiveUserSession.IsGlobalAdmin && workflowModelRecord.Systemreference != this.ActiveUserSession.Systemreference)
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_InvalidSystemReferenceException");
                    throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, message);
                }

                // Id and version must be both zero, which means create, or both non-zero, which
                // means update. A mix of the two is rejected before any validation runs.
                if ((workflowModelRecord.Workflowmodelid != 0 && workflowModelRecord.Workflowmodelversion == 0) ||
                    (workflowModelRecord.Workflowmodelid == 0 && workflowModelRecord.Workflowmodelversion != 0))
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_NeedIdAndVersionForUpdate");
                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                }

                // Type 1 models and these fixed GUIDs are never accepted here, whether the call
                // would create or update them.
                if (workflowModelRecord.Workflowmodeltype == 1 ||
                    workflowModelRecord.Workflowmodelguid == System.Guid.Parse("99B0C83A-7ADA-40F1-A789-3E7296F35E51")
                    || workflowModelRecord.Workflowmodelguid == System.Guid.Parse("9DD2DBC0-CCCF-472C-B39B-910B0E082C5F")
                    || workflowModelRecord.Workflowmodelguid == System.Guid.Parse("44E3AC8C-C252-42E9-985F-8291E55275D4")
                    || workflowModelRecord.Workflowmodelguid == System.Guid.Parse("6D837809-A30B-489B-8C93-0DA2289B42DB")
                    || workflowModelRecord.Workflowmodelguid == System.Guid.Parse("EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3")
                    || workflowModelRecord.Workflowmodelguid == System.Guid.Parse("415E389E-B22A-47FD-81B7-7DC0BBF1F791")
                    || workflowModelRecord.Workflowmodelguid == System.Guid.Parse("5B209E01-2119-4F01-80E5-95CD2D198441")
                    )
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_CannotUpdateSystemWorkflow");
                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                }

                aku.DebugFormat("Validate WorkflowTemplates for WorkflowModel {0}:{1}", workflowModelRecord.Displayname, System.Threading.Thread.CurrentThread.ManagedThreadId);

                // The try covers only the template checks. Errors other than
                // WorkflowConfigurationException, such as a null reference in a malformed template
                // or form JSON that does not parse, are logged and replaced by a general
                // validation error.
                try
                {
                    // A template needs at least one task; a null template is rejected here as
                    // well, before its ToJson call after the try.
                    if (workflowTemplate == null || workflowTemplate.TaskTemplates == null || workflowTemplate.TaskTemplates.Count == 0)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_InvalidWorkflowModel");
                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    bool hasStartTask = false;
                    bool hasEndTask = false;
                    // Holds the upper-cased names from the first loop; the second loop reads it to
                    // resolve transition targets, while the two flags above are set only in the
                    // second loop.
                    var taskTemplateNames = new List<string>();

                    foreach (var taskTemplate in workflowTemplate.TaskTemplates)
                    {
                        aku.DebugFormat("Validate WorkflowTaskTemplate {0}:{1}", taskTemplate.TaskTemplateName, System.Threading.Thread.CurrentThread.ManagedThreadId);

                        // An empty name is rejected before the regex because the pattern's *
                        // quantifier would otherwise accept the empty string.
                        if (string.IsNullOrEmpty(taskTemplate.TaskTemplateName))
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_InvalidTaskTemplateName", taskTemplate.TaskTemplateName);
                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                        }

                        // Names are compared in upper case. This makes the uniqueness check and
                        // the transition-target lookup below case-insensitive, and the regex is
                        // written for upper-case input only.
                        string forValidation = taskTemplate.TaskTemplateName.ToUpper();
                        // After upper-casing, only ASCII letters, digits, underscore and ß, Ä, Ö,
                        // Ü are allowed. Example: "Check_Invoice" becomes "CHECK_INVOICE" and
                        // passes, while "Check-Invoice" and "Check Invoice" fail on the hyphen and
                        // the space.
                        Regex taskTemplateNameRegEx = new Regex("^[A-Z0-9_ßÄÖÜ]*$");
                        if (!taskTemplateNameRegEx.IsMatch(forValidation))
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_InvalidTaskTemplateName", taskTemplate.TaskTemplateName);
                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                        }

                        // Example: "Review" and "REVIEW" give the same upper-case form, so the
                        // second of them is rejected as not unique.
                        if (taskTemplateNames.Contains(forValidation))
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskTemplateNameNotUnique", taskTemplate.TaskTemplateName);
                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                        }
                        // The upper-case form is stored, and that is what the destination lookup
                        // in the second loop compares against.
                        taskTemplateNames.Add(forValidation);
                    }

                    // This second pass needs the complete name list from the first loop, because a
                    // transition may point to a task declared later in the list.
                    foreach (TaskTemplate taskTemplate in workflowTemplate.TaskTemplates)
                    {
                        // At most one Start task and at most one End task are allowed; this loop
                        // does not require either of them to be present.
                        if (taskTemplate.TaskTemplateType == dvTaskTemplateTypes.Start)
                        {
                            if (hasStartTask)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_MultipleStartTaskTemplates");
                                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                            }

                            hasStartTask = true;
                        }

                        if (taskTemplate.TaskTemplateType == dvTaskTemplateTypes.End)
                        {
                            if (hasEndTask)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_MultipleEndTaskTemplates");
                                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                            }
                            hasEndTask = true;

                            // An End task must have no transitions. Every other task needs at
                            // least one transition and at most one default transition. A default
                            // transition may not carry a TaskResult.
                            if (taskTemplate.TaskTransitions != null && taskTemplate.TaskTransitions.Count > 0)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_EndTaskTemplateWithTransition", taskTemplate.TaskTemplateName);
                                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                            }
                        }

                        // This branch covers Start tasks and every other non-End type, so a Start
                        // task also needs at least one outgoing transition.
                        if (taskTemplate.TaskTemplateType != dvTaskTemplateTypes.End)
                        {
                            if (taskTemplate.TaskTransitions == null || taskTemplate.TaskTransitions.Count == 0)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskTemplateWithoutTransitions", taskTemplate.TaskTemplateName);
                                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                            }

                            bool hasDefaultTransition = false;
                            foreach (var transition in taskTemplate.TaskTransitions)
                            {
                                if (string.IsNullOrEmpty(transition.DestinationTask))
                                {
                                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_MissingTransitionDestination", taskTemplate.TaskTemplateName);
                                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                }

                                // Destinations are compared in upper case against the names
                                // collected above; a transition may point back to its own task,
                                // since that task's name is in the list too.
                                if (!taskTemplateNames.Contains(transition.DestinationTask.ToUpper()))
                                {
                                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TransitionDestinationNotFound", taskTemplate.TaskTemplateName, transition.DestinationTask);
                                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                }

                                // Only default transitions are checked for a TaskResult; several
                                // non-default transitions may carry the same result or none at
                                // all.
                                if (transition.IsDefaultTransition)
                                {
                                    if (!string.IsNullOrEmpty(transition.TaskResult))
                                    {
                                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_DefaultTransitionContainsResult", taskTemplate.TaskTemplateName, transition.DestinationTask);
                                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                    }

                                    if (hasDefaultTransition)
                                    {
                                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_MultipleDefaultTransitions", taskTemplate.TaskTemplateName);
                                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                    }
                                    hasDefaultTransition = true;
                                }
                            }
                        }

                        // A null action list is allowed. Each action is checked for its bound
                        // state first, then for its class, then its configuration is rebuilt.
                        if (taskTemplate.TaskActions != null)
                        {
                            foreach (var taskAction in taskTemplate.TaskActions)
                            {
                                // Actions may bind only to these task states. Any other state
                                // fails validation.
                                switch (taskAction.TaskState)
                                {
                                    case dvTaskState.Post:
                                    case dvTaskState.Retry:
                                    case dvTaskState.Running:
                                    case dvTaskState.Deleted:
                                    case dvTaskState.Failed:
                                    case dvTaskState.Withdrawn:
                                    case dvTaskState.Timeout:
                                        break;
                                    default:
                                        {
                                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskActionCannotBeBoundToState", taskAction.ActionClass, taskAction.TaskState);
                                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                        }
                                }

                                // Plugin keys are stored in upper case, so ActionClass matching
                                // ignores case; when the plugin table is null, every action fails
                                // here.
                                if (string.IsNullOrEmpty(taskAction.ActionClass) || StaticObjects.WorkflowActionPluginTypes == null || !StaticObjects.WorkflowActionPluginTypes.ContainsKey(taskAction.ActionClass.ToUpper()))
                                {
                                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_ActionClassNotFound", taskAction.ActionClass);
                                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                }

                                // This check is always true once the test above has passed. The
                                // else branch is therefore never reached.
                                if (StaticObjects.WorkflowActionPluginTypes.ContainsKey(taskAction.ActionClass.ToUpper()))
                                {
                                    var validationResult = new System.Collections.Generic.List<dvObjectProperty>();
                                    // WorkflowActionType is the plugin's class; its public
                                    // properties that carry WorkflowActionConfigurationAttribute
                                    // define which settings an action may have.
                                    var type = StaticObjects.WorkflowActionPluginTypes[taskAction.ActionClass.ToUpper()];
                                    // The stored ActionConfig is rebuilt from the plugin's
                                    // attributed properties. Entries whose name matches no such
                                    // property are dropped. A blank FieldType takes the
                                    // attribute's type; a differing type is rejected.
                                    var workflowActionProps = from prop in type.WorkflowActionType.GetProperties()
                                                              where prop.IsDefined(typeof(WorkflowActionConfigurationAttribute), false)
                                                              select prop;
                                    foreach (var prop in workflowActionProps)
                                    {
                                        // A property carrying more than one such attribute is
                                        // skipped, so it does not appear in the rebuilt config at
                                        // all.
                                        var values = (WorkflowActionConfigurationAttribute[])prop.GetCustomAttributes(typeof(WorkflowActionConfigurationAttribute), false);
                                        if (values != null && values.Length == 1)
                                        {
                                            // AutoMapper copies the attribute's field definition
                                            // into a new dvObjectProperty, which is kept even when
                                            // the stored config has no entry for it, so new plugin
                                            // settings appear with the attribute's values.
                                            dvObjectProperty resultProp = StaticObjects.AutoMapperInstance.Map<WorkflowActionConfigurationAttribute, dvObjectProperty>(values[0]);
                                            dvObjectProperty propFromConfig = null;
                                            if (taskAction.ActionConfig != null)
                                            {
                                                // Names are compared in the current culture ignoring
                                                // case, and the first matching entry wins.
                                                propFromConfig = taskAction.ActionConfig.Where(x => x.FieldName.Equals(resultProp.FieldName, System.StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                                            }

                                            if (propFromConfig != null)
                                            {
                                                // Filling a blank FieldType writes into the caller's
                                                // config entry itself, before that entry is replaced
                                                // by the rebuilt list.
                                                if (string.IsNullOrEmpty(propFromConfig.FieldType))
                                                    propFromConfig.FieldType = resultProp.FieldType;

                                                // Example: attribute type "N" and stored type "n"
                                                // pass; a stored type "S" against attribute type "N"
                                                // fails with the wrong-field-type error.
                                                if (!resultProp.FieldType.Equals(propFromConfig.FieldType, System.StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskActionConfigWrongFieldType", taskAction.ActionClass, taskAction.TaskState);
                                                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                                }

                                                resultProp.FieldValueString = propFromConfig.FieldValueString;
                                                // FieldValueString is always copied. Only the typed
                                                // value matching the field type (B, C, D or N) is
                                                // copied as well.
                                                switch (resultProp.FieldType.ToUpper())
                                                {
                                                    case "B":
                                                        resultProp.FieldValueBool = propFromConfig.FieldValueBool;
                                                        break;
                                                    case "C":
                                                        resultProp.FieldValueCurrency = propFromConfig.FieldValueCurrency;
                                                        break;
                                                    case "D":
                                                        resultProp.FieldValueDateTime = propFromConfig.FieldValueDateTime;
                                                        break;
                                                    case "N":
                                                        resultProp.FieldValueNumeric = propFromConfig.FieldValueNumeric;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }

                                            // Each attributed property with exactly one attribute
                                            // gives one entry, matched or not, in the order
                                            // reflection returns the properties.
                                            validationResult.Add(resultProp);
                                        }
                                    }

                                    // Replacing the list here is what limits the saved JSON to
                                    // settings the plugin knows, because the template is
                                    // serialized after validation ends.
                                    taskAction.ActionConfig = validationResult;
                                }
                                else
                                {
                                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskActionClassNotFound", taskAction.ActionClass);
                                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                }
                            }
                        }

                        // Delay may not exceed Due, and may not exceed Reminder. Reminder may not
                        // exceed Timeout. A check is skipped when its upper bound is 0 or less.
                        if (taskTemplate.TaskDue > 0 && taskTemplate.TaskDelay > taskTemplate.TaskDue)
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_DueBeforeStart", taskTemplate.TaskTemplateName);
                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                        }
                        // Example: Delay 2 and Reminder 1 fail here even when Due is 0 and the
                        // first check was skipped.
                        if (taskTemplate.TaskReminder > 0 && taskTemplate.TaskDelay > taskTemplate.TaskReminder)
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_ReminderBeforeStart", taskTemplate.TaskTemplateName);
                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                        }
                        // Timeout is compared with Reminder only, not with Delay; Delay 9, Due 0,
                        // Reminder 0 and Timeout 5 pass all three checks.
                        if (taskTemplate.TaskTimeout > 0 && taskTemplate.TaskReminder > taskTemplate.TaskTimeout)
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TimeoutBeforeStart", taskTemplate.TaskTemplateName);
                            throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                        }

                        // Requested rights must be a subset of full access rights. Any bit outside
                        // that mask is rejected.
                        var accessRights = (int)AccessRights.CreateFullAccessRights().AccessRight;
                        // Zero means no rights are requested and skips the mask test.
                        if (taskTemplate.TemporaryAccessRights != 0)
                        {
                            // Example: with a full-rights mask of binary 0111, a request of 0101
                            // passes because the AND leaves it unchanged, while 1001 fails because
                            // the AND gives 0001.
                            if ((taskTemplate.TemporaryAccessRights & accessRights) != taskTemplate.TemporaryAccessRights)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskTemplateIllegalAccessRights", taskTemplate.TaskTemplateName);
                                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                            }
                        }
                        if (taskTemplate.PermanentAccessRights != 0)
                        {
                            if ((taskTemplate.PermanentAccessRights & accessRights) != taskTemplate.PermanentAccessRights)
                            {
                                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TaskTemplateIllegalAccessRights", taskTemplate.TaskTemplateName);
                                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                            }
                        }

                        // The form definition is parsed only to check its fields; the text itself
                        // is saved inside the template unchanged.
                        if (!string.IsNullOrEmpty(taskTemplate.TaskFormDefinition))
                        {
                            var wfDefinition = taskTemplate.TaskFormDefinition.FromJson<System.Collections.Generic.List<dvObjectProperty>>();
                            if (wfDefinition != null)
                            {
                                foreach (var dvObjectTemplate in wfDefinition)
                                {
                                    // A field with a user-list lookup must have type "N". A field
                                    // with a null FieldType throws a null reference here, which
                                    // the general handler turns into the general validation error.
                                    if (dvObjectTemplate.FieldLookupType == dvFieldLookupType.UserList && !dvObjectTemplate.FieldType.Equals("N", System.StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_UserListNonNumeric", taskTemplate.TaskTemplateName, dvObjectTemplate.FieldName);
                                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                    }

                                    if (dvObjectTemplate.Required && !dvObjectTemplate.Visible)
                                    {
                                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_RequiredFieldNotVisible", taskTemplate.TaskTemplateName, dvObjectTemplate.FieldName);
                                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                    }

                                    // Fields of type "T" are rejected whatever their other
                                    // settings are.
                                    if (dvObjectTemplate.FieldType.Equals("T", System.StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_TextFormatInvalid", taskTemplate.TaskTemplateName, dvObjectTemplate.FieldName);
                                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (WorkflowConfigurationException ex)
                {
                    // Validation errors already carrying a specific localized message are rethrown
                    // as they are, so the general handler below does not replace them.
                    throw ex;
                }
                catch (System.Exception ex)
                {
                    // Other exceptions are logged with their details here, and the caller sees
                    // only the general validation message.
                    aku.Error("SetWorkflowModel error", ex);
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_GeneralValidationError");
                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                }

                // On create, the template JSON is written before saving. On update, this
                // assignment is what line 556 copies onto the existing record.
                workflowModelRecord.Workflowdefinition = workflowTemplate.ToJson();

                // Because the earlier check rejects mixed pairs, id and version here are either
                // both zero or both non-zero, so this test alone selects the create path.
                if (workflowModelRecord.Workflowmodelid == 0 && workflowModelRecord.Workflowmodelversion == 0)
                {
                    int maxVersionOfWorkflowModel = 0;
                    // A new GUID starts at version 1. A known GUID gets the highest stored version
                    // in this system plus one, so re-saving under the same GUID creates a new
                    // version row and leaves the old ones in place.
                    if (workflowModelRecord.Workflowmodelguid == Guid.Empty)
                    {
                        // A fresh GUID has no earlier versions, so the version computed below is 0
                        // + 1 = 1.
                        workflowModelRecord.Workflowmodelguid = Guid.NewGuid();
                    }
                    else
                    {
                        // The lookup is limited to the record's system, so the same GUID used in
                        // two systems keeps two separate version counters.
                        var wfModelByGuidCriteria = this.Session.CreateCriteria<Data.Dal.Workflowmodel>()
                            .Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodel.Workflowmodelguid), workflowModelRecord.Workflowmodelguid))
                            .Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodel.Systemreference), workflowModelRecord.Systemreference))
                            .AddOrder(Order.Desc(nameof(Data.Dal.Workflowmodel.Workflowmodelversion)))
                            .SetMaxResults(1);
                        var wfModelFromDb = wfModelByGuidCriteria.List<Data.Dal.Workflowmodel>();
                        if (wfModelFromDb.Count > 0)
                        {
                            // Example: stored versions 1, 2 and 3 for this GUID give the new row
                            // version 4.
                            maxVersionOfWorkflowModel = wfModelFromDb[0].Workflowmodelversion;
                        }
                    }

                    workflowModelRecord.Workflowmodelversion = maxVersionOfWorkflowModel + 1;
                    // DateTime.Now gives local server time, and the same clock is used for
                    // Dateedited on update.
                    workflowModelRecord.Datecreated = System.DateTime.Now;
                    workflowModelRecord.Usercreated = this.ActiveUserSession.User;
                    workflowModelRecord.Createdusername = this.ActiveUserSession.Userloginname;
                    // Edit fields are cleared on create, even if the incoming record carried
                    // values in them.
                    workflowModelRecord.Dateedited = null;
                    workflowModelRecord.Useredited = null;
                    workflowModelRecord.Editedusername = null;

                    // Save lets NHibernate assign the new id, which the log line and the re-read
                    // below depend on.
                    this.Session.Save(workflowModelRecord);
                    aku.InfoFormat("Created workflow model {0} (ID: {1}, display name: {2}, GUID: {3}, Model version no: {4})",
                        workflowModelRecord.Name, workflowModelRecord.Workflowmodelid, workflowModelRecord.Displayname, workflowModelRecord.Workflowmodelguid, workflowModelRecord.Workflowmodelversion);

                    // A Workflowmodel is loaded by the new id and returned in place of the
                    // Workflowmodelfull record that was saved.
                    var returnObject = this.Session.Get<Data.Dal.Workflowmodel>(workflowModelRecord.Workflowmodelid);
                    return returnObject;
                }

                // An update changes this row in place; unlike create, it writes no new version
                // row.
                var existingWfModel = this.Session.Get<Workflowmodelfull>(workflowModelRecord.Workflowmodelid);
                // On update, version, GUID and system must all match the stored row. A mismatch is
                // reported as not found rather than silently overwriting.
                if (existingWfModel == null || existingWfModel.Workflowmodelversion != workflowModelRecord.Workflowmodelversion ||
                    existingWfModel.Workflowmodelguid != workflowModelRecord.Workflowmodelguid || existingWfModel.Systemreference != workflowModelRecord.Systemreference)
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModel", "SetWorkflowModel_WorkflowConfigurationException_WorkflowModelNotFound");
                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                }

                // Only the fields below are taken from the request; the stored GUID, version,
                // model type, system and creation fields stay as they were.
                existingWfModel.Name = workflowModelRecord.Name;
                existingWfModel.Displayname = workflowModelRecord.Displayname;
                existingWfModel.Category = workflowModelRecord.Category;
                existingWfModel.Description = workflowModelRecord.Description;
                existingWfModel.Workflowdefinition = workflowTemplate.ToJson();
                existingWfModel.Useredited = this.ActiveUserSession.User;
                existingWfModel.Editedusername = this.ActiveUserSession.Userloginname;
                existingWfModel.Dateedited = DateTime.Now;
                existingWfModel.Enabled = workflowModelRecord.Enabled;
                existingWfModel.Workflowdefinition = workflowModelRecord.Workflowdefinition;

                this.Session.Update(existingWfModel);
                aku.InfoFormat("Updated workflow model {0} (ID: {1}, display name: {2}, GUID: {3}, Model version no: {4})",
                    workflowModelRecord.Name, workflowModelRecord.Workflowmodelid, workflowModelRecord.Displayname, workflowModelRecord.Workflowmodelguid, workflowModelRecord.Workflowmodelversion);

                // The cached template for this id is cleared so that readers pick up the new
                // definition.
                ConfigurationCache.ClearWorkflowTemplateCache(existingWfModel.Workflowmodelid);

                // Reloaded as Workflowmodel so both branches return the same entity type.
                var returnObject2 = this.Session.Get<Data.Dal.Workflowmodel>(existingWfModel.Workflowmodelid);
                return returnObject2;
            }

            // Reached only when the record argument is null.
            return null;
        }

        /// <summary>
        /// Type 1 models cannot be deleted. A model that any workflow instance still references
        /// cannot be deleted either.
        /// </summary>
        internal void DeleteWorkflowModel(int workflowModelId)
        {
            // The checks run as existence, model type, then system, so a type 1 model of another
            // system reports the system-workflow error rather than the system-reference error.
            var existingWfModel = this.Session.Get<Data.Dal.Workflowmodel>(workflowModelId);
            if (existingWfModel == null)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteWorkflowModel", "DeleteWorkflowModel_WorkflowConfigurationException_WorkflowModelNotFound");
                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
            }
            if (existingWfModel.Workflowmodeltype == 1)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteWorkflowModel", "DeleteWorkflowModel_WorkflowConfigurationException_CannotDeleteSystemWorkflow");
                // This case throws InvalidSystemReferenceException carrying the system-workflow
                // message, not a WorkflowConfigurationException.
                throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, message);
            }

            if (!this.ActiveUserSession.IsGlobalAdmin && existingWfModel.Systemreference != this.ActiveUserSession.Systemreference)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteWorkflowModel", "DeleteWorkflowModel_InvalidSystemReferenceException");
                throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, message);
            }

            // Counts Workflow rows that reference this exact model row; instances of other
            // versions with the same GUID do not stop the delete.
            var countCrit = this.Session.CreateCriteria<Data.Dal.Workflow>()
                .Add(Restrictions.Eq(nameof(Data.Dal.Workflow.Workflowmodel), existingWfModel))
                .SetProjection(Projections.Count(nameof(Data.Dal.Workflow.Workflowid)));
            var countResult = countCrit.UniqueResult<int>();
            if (countResult > 0)
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteWorkflowModel", "DeleteWorkflowModel_WorkflowConfigurationException_ExistingWorkflowsFound");
                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            // The delete is queued in the NHibernate session; the row leaves the database when the
            // session is flushed.
            this.Session.Delete(existingWfModel);

            aku.InfoFormat("Deleted workflow model {0} (ID: {1}, display name: {2}, GUID: {3}, version no: {4})",
                existingWfModel.Name, existingWfModel.Workflowmodelid, existingWfModel.Displayname, existingWfModel.Workflowmodelguid, existingWfModel.Workflowmodelversion);
        }

        /// <summary>
        /// Results are limited to the caller's system unless the caller is a global admin.
        /// </summary>
        internal IList<Data.Dal.Workflowmodelregistration> GetWorkflowModelRegistrations(List<int> workflowModelIds)
        {
            // The alias joins each registration to its model, so both the id list and the system
            // filter act on the model's columns.
            var filterCriteria = this.Session.CreateCriteria<Data.Dal.Workflowmodelregistration>("wfmReg")
                                    .CreateAlias(nameof(Data.Dal.Workflowmodelregistration.Workflowmodel), "wfm")
                                    .Add(Restrictions.In("wfm.Workflowmodelid", workflowModelIds));
            if (!this.ActiveUserSession.IsGlobalAdmin)
            {
                filterCriteria.Add(Restrictions.Eq("wfm.Systemreference", this.ActiveUserSession.Systemreference));
            }

            return filterCriteria.List<Data.Dal.Workflowmodelregistration>();
        }

        /// <summary>
        /// Loads the listed registrations and deletes them one at a time after a system check. Ids
        /// that match no row are ignored, since only rows returned by the query are visited.
        /// </summary>
        internal void DeleteWorkflowModelRegistrations(List<int> workflowModelRegistrationIds)
        {
            var filterCriteria = this.Session.CreateCriteria<Data.Dal.Workflowmodelregistration>().Add(Restrictions.In(nameof(Data.Dal.Workflowmodelregistration.Workflowmodelregistrationid), workflowModelRegistrationIds));
            var storeList = filterCriteria.List<Data.Dal.Workflowmodelregistration>();
            foreach (var item in storeList)
            {
                // One foreign registration aborts the loop with an exception. Deletions already
                // issued for earlier items stay in the session.
                if (!this.ActiveUserSession.IsGlobalAdmin && item.Workflowmodel.Systemreference != this.ActiveUserSession.Systemreference)
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "DeleteWorkflowModelRegistrations", "DeleteWorkflowModelRegistrations_InvalidSystemReferenceException");
                    throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, message);
                }

                this.Session.Delete(item);
                aku.InfoFormat("Deleted workflow model registration {0} (user:{1}, group:{2}, role:{3}, object type: {4}) for workflow model {5} (ID: {6}) in system {7}",
                    item.Workflowmodelregistrationid, item.Startbyuser, item.Startbygroup, item.Startbyrole, item.Objecttype, item.Workflowmodel.Name, item.Workflowmodel.Workflowmodelid, item.Workflowmodel.Systemreference);
            }
        }

        /// <summary>
        /// Validates and stores each registration in list order: object type, model and its system,
        /// principals, duplicates, then insert or update. An exception on one item ends the loop
        /// and leaves the saves and updates of earlier items in the session. The returned list is
        /// the input list itself, with each Workflowmodel replaced by the loaded entity and a
        /// Registrationtype of 0 rewritten.
        /// </summary>
        internal IList<Data.Dal.Workflowmodelregistration> SetWorkflowModelRegistrations(List<Data.Dal.Workflowmodelregistration> storeList)
        {
            foreach (var item in storeList)
            {
                // An object type of -1 means all types, and 0 skips the lookup. Values below -1
                // are rejected.
                if (item.Objecttype < -1)
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_ObjecttypeNotFoundException");
                    throw new ObjecttypeNotFoundException(this.ActiveUserSession.Userloginname, message);
                }

                // Positive object types must exist in the object type service; -1 and 0 pass
                // without a lookup.
                if (item.Objecttype > 0)
                {
                    var objType = this.Business.ObjectTypes.GetObjectType(item.Objecttype);

                    if (objType == null)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_ObjecttypeNotFoundException");
                        throw new ObjecttypeNotFoundException(this.ActiveUserSession.Userloginname, message);
                    }
                }

                // The incoming Workflowmodel is used only for its id; it is replaced by the loaded
                // entity, so the stored registration references a persistent model row.
                var wfModelToRegister = this.Session.Get<Data.Dal.Workflowmodel>(item.Workflowmodel.Workflowmodelid);
                if (wfModelToRegister != null)
                {
                    item.Workflowmodel = wfModelToRegister;
                    // The model's system must still have a Registeredsystems row; when it does
                    // not, the item is rejected even for a global admin.
                    var systemRefFromDb = this.Session.Get<Registeredsystems>(wfModelToRegister.Systemreference);
                    if (systemRefFromDb == null || (!this.ActiveUserSession.IsGlobalAdmin && (systemRefFromDb.Systemreferenceid != this.ActiveUserSession.Systemreference)))
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_InvalidSystemReferenceException");
                        throw new InvalidSystemReferenceException(this.ActiveUserSession.Userloginname, message);
                    }

                    // A registration names exactly one of user, group or role at most. Any
                    // combination of two or more is rejected.
                    if ((!string.IsNullOrEmpty(item.Startbyrole) && (item.Startbyuser > 0 || item.Startbygroup > 0)) ||
                        (item.Startbyuser > 0 && (!string.IsNullOrEmpty(item.Startbyrole) || item.Startbygroup > 0)) ||
                        (item.Startbygroup > 0 && (!string.IsNullOrEmpty(item.Startbyrole) || item.Startbyuser > 0)))
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_WorkflowConfigurationException_OnlyOneRegistrationAllowed");
                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    // Users and groups are checked against the Objects table by id, while a role
                    // string is accepted without any lookup.
                    if (item.Startbyuser > 0)
                    {
                        var obj = this.Session.Get<Data.Dal.Objects>(item.Startbyuser);
                        // A user must have object type 1 and a group object type 2. Either must
                        // have Deleteflag of 2 or less and be in the model's system.
                        if (obj == null || (obj.Objecttype != 1 || obj.Deleteflag > 2 || obj.Systemreference != wfModelToRegister.Systemreference))
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_ObjectNotFoundException_UserOrGroupNotFound");
                            throw new ObjectNotFoundException(this.ActiveUserSession.Userloginname, message);
                        }
                    }

                    if (item.Startbygroup > 0)
                    {
                        var obj = this.Session.Get<Data.Dal.Objects>(item.Startbygroup);
                        if (obj == null || (obj.Objecttype != 2 || obj.Deleteflag > 2 || obj.Systemreference != wfModelToRegister.Systemreference))
                        {
                            LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_ObjectNotFoundException_UserOrGroupNotFound");
                            throw new ObjectNotFoundException(this.ActiveUserSession.Userloginname, message);
                        }
                    }

                    // Duplicate detection counts registrations with the same model, object type,
                    // registration type and principal. On update this also matches the row being
                    // edited unless something changed.
                    var existingRegistrationCrit = this.Session.CreateCriteria<Data.Dal.Workflowmodelregistration>()
                        .Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Workflowmodel), wfModelToRegister))
                        .Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Objecttype), item.Objecttype))
                        .Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Registrationtype), item.Registrationtype))
                       .SetProjection(Projections.Count(nameof(Data.Dal.Workflowmodelregistration.Workflowmodelregistrationid)));
                    // Role names are compared ignoring case. When no principal is set at all, the
                    // count covers every registration with the same model, object type and
                    // registration type.
                    if (!string.IsNullOrEmpty(item.Startbyrole))
                    {
                        existingRegistrationCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Startbyrole), item.Startbyrole).IgnoreCase());
                    }
                    if (item.Startbyuser > 0)
                    {
                        existingRegistrationCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Startbyuser), item.Startbyuser));
                    }
                    if (item.Startbygroup > 0)
                    {
                        existingRegistrationCrit.Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Startbygroup), item.Startbygroup));
                    }

                    // The count uses Registrationtype as passed, before a 0 is rewritten to
                    // WorkflowExecution further down, so a 0 is compared with rows stored as 0.
                    var countResult = existingRegistrationCrit.UniqueResult<int>();
                    if (countResult > 0)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_WorkflowConfigurationException_ExistingRegistrationFound");
                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }
                }
                else
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_WorkflowModelNotFoundException");
                    throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                }

                // A registration type of 0 is stored as WorkflowExecution.
                if (item.Registrationtype == 0)
                {
                    // for compatibility with old records !
                    item.Registrationtype = (int)dvWorkflowRegistrationType.WorkflowExecution;
                }

                // A positive id updates that row; it must exist and point to the same model, so a
                // registration cannot be moved to another model this way.
                if (item.Workflowmodelregistrationid > 0)
                {
                    var existingRegistration = this.Session.Get<Data.Dal.Workflowmodelregistration>(item.Workflowmodelregistrationid);
                    if (existingRegistration == null || existingRegistration.Workflowmodel.Workflowmodelid != item.Workflowmodel.Workflowmodelid)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowModelRegistrations", "SetWorkflowModelRegistrations_WorkflowModelNotFoundException");
                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    // Only principals, object type and registration type are updated; the stored
                    // model link stays as it is.
                    existingRegistration.Startbygroup = item.Startbygroup;
                    existingRegistration.Startbyuser = item.Startbyuser;
                    existingRegistration.Startbyrole = item.Startbyrole;
                    existingRegistration.Objecttype = item.Objecttype;
                    existingRegistration.Registrationtype = item.Registrationtype;
                    this.Session.Update(existingRegistration);
                }
                else
                {
                    // Save inserts the caller's own object, which becomes the tracked entity and
                    // receives the new id.
                    this.Session.Save(item);
                }

                aku.InfoFormat("Registered workflow model {0} (ID: {1}) for object type {2} for execution (user: {3}, group: {4}, role: {5}, type:{6} )",
                    item.Workflowmodel.Name, item.Workflowmodel.Workflowmodelid, item.Objecttype, item.Startbyuser, item.Startbygroup, item.Startbyrole, item.Registrationtype);
            }

            return storeList;
        }

        /// <summary>
        /// Returns allowed models keyed by object type. Registrations for -1 are spread across
        /// every object type. MaintenanceExecution registrations are always included, and only
        /// WorkflowExecution also requires the model to be enabled.
        /// </summary>
        public Dictionary<int, List<dtoWorkflowmodel>> GetAllowedWorkflowsDictionary(dvWorkflowRegistrationType registrationType = dvWorkflowRegistrationType.WorkflowExecution, int userObjectId = 0, List<int> userAndGroupIds = null)
        {
            // When no user is given, the session's user and its user and group ids are used; with
            // no session the defaults stay at 0 and null.
            if (userObjectId == 0 && this.ActiveUserSession != null)
            {
                userObjectId = this.ActiveUserSession.User;
            }

            if (userAndGroupIds == null && this.ActiveUserSession != null)
            {
                userAndGroupIds = this.ActiveUserSession.AllUserAndGroupIds;
            }

            // The user's own system reference, not the session's, decides which models are
            // searched.
            var user = this.Session.Get<Data.Dal.Objects>(userObjectId);
            var objTypeTypeUser = this.Business.ObjectTypes.GetObjectType((int)dvObjectType.User);

            var wfRolesDef = (Data.Dal.Objecttypedefinition)null;
            // "*" is always in the role list, so role registrations with "*" apply to every user.
            var workFlowRolesForUser = new List<string>()
                                        {
                                            "*",
                                        };

            try
            {
                // A lookup failure is swallowed. Without the definition, the user matches by "*",
                // by user id and by group only.
                wfRolesDef = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objTypeTypeUser, "WORKFLOWROLES", true);
            }
            catch (System.Exception)
            {
            }

            // Roles come from the user's WORKFLOWROLES attribute, split on commas and semicolons,
            // trimmed and upper-cased. Example: "Approver; clerk" adds "APPROVER" and "CLERK" next
            // to "*".
            if (wfRolesDef != null && user.ExSA != null && user.ExSA.ContainsKey(wfRolesDef))
            {
                var wfRolesString = ((Extendedattributes)user.ExSA[wfRolesDef]).Value as string;
                if (!string.IsNullOrEmpty(wfRolesString))
                {
                    var wfRolesArr = wfRolesString.ToUpper().Split(new char[] { ',', ';' });
                    foreach (var item in wfRolesArr)
                    {
                        workFlowRolesForUser.Add(item.Trim().ToUpper());
                    }
                }
            }

            var dictResult = new Dictionary<int, System.Collections.Generic.List<Data.Dal.Workflowmodel>>();

            // AutoMapper turns the object type entities into plain ids; these become the keys when
            // a registration applies to all object types.
            var objTypes = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Objecttypes>, List<int>>(this.Business.ObjectTypes.GetObjectTypes());
            // The requested type and MaintenanceExecution are fetched in one query; when
            // MaintenanceExecution itself is requested, the array simply holds it twice.
            var registrationTypes = new int[] { (int)registrationType, (int)dvWorkflowRegistrationType.MaintenanceExecution };
            // A registration matches when any one of user id, group id or role fits; the stored
            // role is upper-cased in SQL and compared with the upper-cased role list.
            var filterCriteria = this.Session.CreateCriteria<Data.Dal.Workflowmodelregistration>()
                                    .CreateAlias(nameof(Data.Dal.Workflowmodelregistration.Workflowmodel), "wfm")
                                    .Add(Restrictions.Eq("wfm.Systemreference", user.Systemreference))
                                    .Add(Restrictions.In("Registrationtype", registrationTypes))
                                    .Add(Restrictions.Disjunction()
                                                .Add(Restrictions.Eq(nameof(Data.Dal.Workflowmodelregistration.Startbyuser), user.Objectid))
                                                .Add(Restrictions.In(nameof(Data.Dal.Workflowmodelregistration.Startbygroup), userAndGroupIds))
                                                .Add(Restrictions.In(Projections.SqlFunction("upper", NHibernate.NHibernateUtil.String, Projections.Property(nameof(Data.Dal.Workflowmodelregistration.Startbyrole))), workFlowRolesForUser))
                                );

            if (registrationType == dvWorkflowRegistrationType.WorkflowExecution)
            {
                // The Enabled filter applies to the whole query, so MaintenanceExecution rows
                // fetched with a WorkflowExecution request are also limited to enabled models.
                filterCriteria.Add(Restrictions.Eq("wfm.Enabled", true));
            }

            var listResult = filterCriteria.List<Data.Dal.Workflowmodelregistration>();
            foreach (var registration in listResult)
            {
                // Any object type of 0 or below lands in the else branch, so 0 is spread across
                // all object types just like -1.
                if (registration.Objecttype > 0)
                {
                    if (!dictResult.ContainsKey(registration.Objecttype))
                    {
                        dictResult[registration.Objecttype] = new List<Data.Dal.Workflowmodel>();
                    }

                    // Contains compares entity objects, so a model reached through several
                    // registrations is listed once per object type.
                    if (!dictResult[registration.Objecttype].Contains(registration.Workflowmodel))
                    {
                        dictResult[registration.Objecttype].Add(registration.Workflowmodel);
                    }
                }
                else
                {
                    // -1 == registration for all object types !!!

                    foreach (var objTypeforWf in objTypes)
                    {
                        if (!dictResult.ContainsKey(objTypeforWf))
                        {
                            dictResult[objTypeforWf] = new List<Data.Dal.Workflowmodel>();
                        }

                        if (!dictResult[objTypeforWf].Contains(registration.Workflowmodel))
                        {
                            dictResult[objTypeforWf].Add(registration.Workflowmodel);
                        }
                    }
                }
            }

            var result = new Dictionary<int, List<dtoWorkflowmodel>>();

            foreach (var kvp in dictResult)
            {
                // Each list is mapped to DTOs separately, so a model listed under two object types
                // becomes two independent DTO objects.
                result[kvp.Key] = StaticObjects.AutoMapperInstance.Map<List<Data.Dal.Workflowmodel>, List<dtoWorkflowmodel>>(kvp.Value).ToList();
                foreach (var wfModel in result[kvp.Key])
                {
                    if (wfModel.Workflowmodeltype == (int)cyravik.Contract.WorkflowModel.dvWorkflowModelType.SystemDefinedWorkflow)
                    {
                        // System-defined models have their DTO data replaced in place by the
                        // background task helper before the list is sorted.
                        WorkflowBackgroundTask.ReplaceWorkflowModelDataForStandardWorkflows(wfModel, this.ActiveUserSession);
                    }
                }

                // Each list is sorted by display name after standard-model data has been replaced.
                result[kvp.Key] = result[kvp.Key].OrderBy(v => v.Displayname).ToList();
            }

            return result;
        }

        /// <summary>
        /// Collects the ActionInfo of each loaded action plugin and, when a filter is given, keeps
        /// only those whose WorkflowActionName equals it, ignoring case. No filter returns all of
        /// them, and a null plugin table gives an empty list.
        /// </summary>
        internal IList<WorkflowActionInfoAttribute> GetAvailableWorkflowActions(string filterByActionName)
        {
            List<WorkflowActionInfoAttribute> result = new List<WorkflowActionInfoAttribute>();
            if (StaticObjects.WorkflowActionPluginTypes != null)
            {
                foreach (var item in StaticObjects.WorkflowActionPluginTypes)
                {
                    result.Add(item.Value.ActionInfo);
                }
            }

            if (!string.IsNullOrEmpty(filterByActionName))
            {
                result = result.Where(x => x.WorkflowActionName.Equals(filterByActionName, System.StringComparison.CurrentCultureIgnoreCase)).ToList();
            }

            return result;
        }

        /// <summary>
        /// Builds the editable settings list of one action plugin from its attributed properties.
        /// An empty or unknown class name throws; the name is matched against the plugin table in
        /// upper case. GetWorkflowTemplate uses this list as the base onto which stored values are
        /// merged.
        /// </summary>
        internal IList<dvObjectProperty> GetWorkflowActionConfiguration(string actionClassName)
        {
            if (string.IsNullOrEmpty(actionClassName))
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetWorkflowActionConfiguration", "GetWorkflowActionConfiguration_WorkflowConfigurationException_WorkflowActionNotFound", "<undefined>");
                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            if (StaticObjects.WorkflowActionPluginTypes == null || !StaticObjects.WorkflowActionPluginTypes.ContainsKey(actionClassName.ToUpper()))
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "GetWorkflowActionConfiguration", "GetWorkflowActionConfiguration_WorkflowConfigurationException_WorkflowActionNotFound", actionClassName);
                throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
            }

            List<dvObjectProperty> result = new List<dvObjectProperty>();

            var position = 0;
            var type = StaticObjects.WorkflowActionPluginTypes[actionClassName.ToUpper()];
            var workflowActionProps = from prop in type.WorkflowActionType.GetProperties()
                                      where prop.IsDefined(typeof(WorkflowActionConfigurationAttribute), false)
                                      select prop;
            foreach (var prop in workflowActionProps)
            {
                var values = (WorkflowActionConfigurationAttribute[])prop.GetCustomAttributes(typeof(WorkflowActionConfigurationAttribute), false);
                if (values != null && values.Length == 1)
                {
                    dvObjectProperty mappedProp = StaticObjects.AutoMapperInstance.Map<WorkflowActionConfigurationAttribute, dvObjectProperty>(values[0]);
                    // FieldId and Position follow reflection order, then the list is sorted by
                    // Category. Because reflection order is not guaranteed, ids are not stable
                    // across plugin builds.
                    mappedProp.FieldId = mappedProp.Position = position++;
                    mappedProp.Visible = true;

                    // A missing prompt falls back to the field name, so every entry has a label to
                    // show.
                    if (string.IsNullOrEmpty(mappedProp.FieldPrompt))
                        mappedProp.FieldPrompt = mappedProp.FieldName;

                    result.Add(mappedProp);
                }
            }

            // Example: properties A in category "Mail", B in "Basic" and C in "Mail" at positions
            // 0, 1 and 2 come out as B, A, C.
            result = result.OrderBy(x => x.Category).ThenBy(x => x.Position).ToList();
            return result;
        }

        /// <summary>
        /// Returns the distinct upper-case roles held by the given objects. Empty entries from
        /// adjacent separators are kept as "".
        /// </summary>
        internal IList<string> GetWorkflowRolesForUsers(IList<int> objectIds)
        {
            var result = new List<string>();

            var objTypeTypeUser = this.Business.ObjectTypes.GetObjectType((int)dvObjectType.User);
            var wfRolesDef = (Data.Dal.Objecttypedefinition)null;

            try
            {
                wfRolesDef = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objTypeTypeUser, "WORKFLOWROLES", true);
            }
            catch (System.Exception)
            {
            }

            // The inner join keeps only objects that have the WORKFLOWROLES attribute, so ids
            // without roles add nothing to the result.
            var crit = this.Session.CreateCriteria<Data.Dal.Objects>("o")
                                    .CreateAlias("o.ExSA", "extS", NHibernate.SqlCommand.JoinType.InnerJoin, Restrictions.Eq("extS.Objecttypedefinition", wfRolesDef))
                                    .Add(Restrictions.In("o.Objectid", objectIds.ToArray()))
                                    .SetCacheMode(NHibernate.CacheMode.Get) // to access the L2 or LRU cache !!
                                    .SetCacheable(true);

            var listResult = crit.List<Data.Dal.Objects>();
            foreach (var obj in listResult)
            {
                if (obj.ExSA.ContainsKey(wfRolesDef))
                {
                    var rolesAssigned = ((Extendedattributes)obj.ExSA[wfRolesDef]).Value as string;
                    if (!string.IsNullOrEmpty(rolesAssigned))
                    {
                        var wfRolesArr = rolesAssigned.Split(new char[] { ';', ',' });
                        foreach (var item in wfRolesArr)
                        {
                            // Roles are trimmed and upper-cased before the duplicate test.
                            // Example: "a; B" and "b,c" give A, B and C.
                            if (!result.Contains(item.ToUpper().Trim()))
                            {
                                result.Add(item.ToUpper().Trim());
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the role-grid row for one user from a prepared assignment list: each role column
        /// yields the matching assignment, a placeholder entry, or nothing.
        /// </summary>
        internal List<WorkflowRoleAssignment> GetWorkflowRolesForUser(Usersessions activeUserSession, int userId, IList<WorkflowRolesGridColumnDefinition> columns, IList<WorkflowRoleAssignment> assignments)
        {
            List<WorkflowRoleAssignment> result = new List<WorkflowRoleAssignment>();
            string tmpWorkflowRole = string.Empty;
            IEnumerable<WorkflowRoleAssignment> wa;
            Objects user;

            // Builds one row per role column. A missing assignment produces Assigned -1 for an
            // existing, non-deleted user in the caller's system. Duplicate matches produce no row.
            foreach (var column in columns)
            {
                // Columns with dataIndex "name" or "groupName" are not treated as roles.
                if (column.dataIndex == "name" || column.dataIndex == "groupName")
                    continue;

                tmpWorkflowRole = column.dataIndex;
                // The query is lazy and runs again for Count and First; it captures
                // tmpWorkflowRole, which still holds this column's name each time it runs.
                wa = assignments.Where(x => x.User != null && x.User.Objectid == userId && tmpWorkflowRole.Equals(x.Role, System.StringComparison.CurrentCultureIgnoreCase));
                switch (wa.Count())
                {
                    case 0:
                        // The user is loaded again for every column that has no matching
                        // assignment.
                        user = this.Session.Get<Data.Dal.Objects>(userId);
                        if (user != null && user.Systemreference == this.ActiveUserSession.Systemreference && user.Deleteflag <= 2)
                        {
                            result.Add(
                                new WorkflowRoleAssignment()
                                {
                                    User = StaticObjects.AutoMapperInstance.Map<Data.Dal.Objects, dtoObjectsBase>(user),
                                    Role = column.dataIndex,
                                    Assigned = -1,
                                });
                        }

                        break;
                    case 1:
                        // This mutates the caller's assignment object so that its Role carries the
                        // column's exact spelling.
                        wa.First().Role = tmpWorkflowRole;
                        // First runs the query again and returns the same object whose Role was
                        // just set.
                        result.Add(wa.First());
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns one entry with Assigned = 1 for each role of each user in the given system, read
        /// from that user's WORKFLOWROLES attribute. Users with Deleteflag above 2 and objects that
        /// are not users are excluded, and if the attribute definition cannot be found the list is
        /// empty. Unlike GetWorkflowRolesForUsers, roles keep their case and duplicates are kept.
        /// </summary>
        internal IList<WorkflowRoleAssignment> GetWorkflowRoleAssignments(int systemReference)
        {
            var result = new List<WorkflowRoleAssignment>();

            var objTypeTypeUser = this.Business.ObjectTypes.GetObjectType((int)dvObjectType.User);
            var wfRolesDef = (Data.Dal.Objecttypedefinition)null;

            try
            {
                wfRolesDef = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objTypeTypeUser, "WORKFLOWROLES", true);
            }
            catch (System.Exception)
            {
            }

            if (wfRolesDef != null)
            {
                var crit = this.Session.CreateCriteria<Data.Dal.Objects>("o")
                                    .CreateAlias("o.ExSA", "extS", NHibernate.SqlCommand.JoinType.InnerJoin, Restrictions.Eq("extS.Objecttypedefinition", wfRolesDef))
                                    .Add(Restrictions.Eq(nameof(Data.Dal.Objects.Systemreference), systemReference))
                                    .Add(Restrictions.Le(nameof(Data.Dal.Objects.Deleteflag), 2)) // only the standard and deactivated users
                                    .Add(Restrictions.Eq(nameof(Data.Dal.Objects.Objecttype), (int)dvObjectType.User))
                                    .SetCacheMode(NHibernate.CacheMode.Get) // to access the L2 or LRU cache !!
                                    .SetCacheable(true); ;

                var listResult = crit.List<Data.Dal.Objects>();
                foreach (var obj in listResult)
                {
                    if (obj.ExSA.ContainsKey(wfRolesDef))
                    {
                        var rolesAssigned = ((Extendedattributes)obj.ExSA[wfRolesDef]).Value as string;
                        if (!string.IsNullOrEmpty(rolesAssigned))
                        {
                            var wfRolesArr = rolesAssigned.Split(new char[] { ';', ',' });
                            foreach (var item in wfRolesArr)
                            {
                                // Example: "Approver;;Clerk" gives three entries, the middle one
                                // with an empty Role.
                                result.Add(new WorkflowRoleAssignment()
                                {
                                    Assigned = 1,
                                    Role = item.Trim(),
                                    User = StaticObjects.AutoMapperInstance.Map<Data.Dal.Objects, dtoObjectsBase>(obj)
                                });
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// All entries must be for the same user as the first entry; an empty list fails at index
        /// 0. Assigned -1 removes a role and any other value adds it. The result is always an empty
        /// list.
        /// </summary>
        internal IList<WorkflowRoleAssignment> SetWorkflowRoleAssignments(List<WorkflowRoleAssignment> wras)
        {
            var result = new List<WorkflowRoleAssignment>();

            // Stays true until an existing attribute row is found; it decides between Save and
            // Update after the loop.
            var createExSA = true;
            var removedRoles = new System.Collections.Generic.List<string>();
            var addedRoles = new System.Collections.Generic.List<string>();

            var objTypeTypeUser = this.Business.ObjectTypes.GetObjectType((int)dvObjectType.User);
            var wfRolesDef = (Data.Dal.Objecttypedefinition)null;

            try
            {
                wfRolesDef = this.Business.ObjecttypeDefinition.GetObjectTypeDefinitionByName(objTypeTypeUser, "WORKFLOWROLES", true);
            }
            catch (System.Exception)
            {
            }

            var userId = wras[0].User.Objectid;

            // Without the attribute definition nothing is read or written, and the call still
            // returns an empty list.
            if (wfRolesDef != null)
            {
                // Reads the user's WORKFLOWROLES row directly; UniqueResult throws if more than
                // one row matches.
                var extCrit = this.Session.CreateCriteria<Data.Dal.Extendedstringattributes>("extS")
                                    .Add(Restrictions.Eq("extS.Objecttypedefinition", wfRolesDef))
                                    .Add(Restrictions.Eq("extS.Object.Objectid", wras[0].User.Objectid));

                var extSA = extCrit.UniqueResult<Data.Dal.Extendedstringattributes>();
                var rolesList = new List<string>();

                if (extSA != null)
                {
                    createExSA = false;
                    if (extSA.Value != null)
                    {
                        // Stored text is split on both separators, trimmed and cleared of empty
                        // entries, while the case of each role is kept.
                        rolesList = extSA.Value?.ToString().Split(new string[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()).Where(i => (i != string.Empty)).ToList();
                    }
                }
                else
                {
                    // A new attribute row is built in memory for the user and is saved only after
                    // all entries have been applied.
                    extSA = new Extendedstringattributes()
                    {
                        Object = this.Session.Get<Objects>(userId),
                        Objecttypedefinition = wfRolesDef
                    };
                }

                foreach (var wra in wras)
                {
                    // A mismatch can occur after earlier entries have changed rolesList, but since
                    // nothing has been written yet, the throw leaves the stored roles as they
                    // were.
                    if (userId != wra.User.Objectid)
                    {
                        LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetWorkflowRoleAssignments", "SetWorkflowRoleAssignments_MultipleUsersForAssignments");
                        throw new WorkflowConfigurationException(this.ActiveUserSession.Userloginname, message);
                    }

                    if (wra.Assigned == -1)
                    {
                        // Removal ignores case. Example: stored "Approver, Clerk" with a removal
                        // of "clerk" leaves "Approver".
                        rolesList.RemoveAll(n => n.Equals(wra.Role, System.StringComparison.InvariantCultureIgnoreCase));
                        removedRoles.Add(wra.Role);
                    }
                    else
                    {
                        // Adding a role that is already held, in any case, changes nothing and is
                        // not logged as added.
                        if (!rolesList.Any(r => r.Equals(wra.Role, System.StringComparison.InvariantCultureIgnoreCase)))
                        {
                            rolesList.Add(wra.Role);
                            addedRoles.Add(wra.Role);
                        }
                    }
                }

                // Roles are stored sorted and joined by ", ". An empty set is stored as null
                // rather than "".
                extSA.Value = rolesList.Count > 0 ? string.Join(", ", rolesList.OrderBy(x => x).ToArray()) : null;

                if (createExSA)
                {
                    this.Session.Save(extSA);
                }
                else
                {
                    this.Session.Update(extSA);
                }

                // Removals and additions are logged as separate events. A removal is logged even
                // when the role was not held.
                if (removedRoles.Count > 0)
                {
                    // Each event is logged against the user object, with the role names joined by
                    // commas as its text.
                    EventLogger.LogEvent(
                           this.Session,
                           this.Session.Get<Objects>(userId),
                           0,
                           null,
                           string.Join(",", removedRoles),
                           this.ActiveUserSession,
                           dvEvent.RemoveWorkflowRole);
                }

                if (addedRoles.Count > 0)
                {
                    EventLogger.LogEvent(
                           this.Session,
                           this.Session.Get<Objects>(userId),
                           0,
                           null,
                           string.Join(",", addedRoles),
                           this.ActiveUserSession,
                           dvEvent.SetWorkflowRole);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds a duration to a start date while honouring configured work days. Negative ticks
        /// return the start unchanged. With no settings, or no work days and no weekend shift, this
        /// is plain tick addition.
        /// </summary>
        internal static DateTime CalculateDateOffset(DateTime startDate, long ticks, WorkDaySettings workDaySettings)
        {
            if (ticks < 0)
                return startDate;

            if (workDaySettings == null || (workDaySettings.ActiveWorkDays == WorkflowWorkDays.None && !workDaySettings.ShiftToNextWorkdayFromWeekend))
                return startDate.AddTicks(ticks);

            DateTime result = startDate;

            if (workDaySettings.ActiveWorkDays != WorkflowWorkDays.None)
            {
                // Days counts only the whole days of the span; hours, minutes and smaller parts go
                // into the remainder below.
                TimeSpan ts = TimeSpan.FromTicks(ticks);

                // Only whole days are counted against work days. Each step advances at least one
                // calendar day and then skips excluded days. Example: Mon–Fri active, start Friday
                // 10:00, 2 days gives Monday, then Tuesday 10:00.
                for (int i = 0; i < ts.Days; i++)
                {
                    result = result.AddDays(1);
                    while (!IsDayOfWeekIncluded(result.DayOfWeek, workDaySettings))
                    {
                        result = result.AddDays(1);
                    }
                }

                // The sub-day remainder is added as plain time after the day walk. It can cross
                // midnight into an excluded day, which the next check corrects by a single day.
                var remains = ts.Subtract(TimeSpan.FromDays(ts.Days));
                // Example: 1 day 6 hours from Friday 20:00 with Monday to Friday active gives
                // Monday 20:00 after the day walk, then Tuesday 02:00 after the remainder.
                result = result.AddTicks(remains.Ticks);

                // This moves forward one day only. If several excluded days follow in a row, the
                // result can still land on a day that is not active.
                if (!IsDayOfWeekIncluded(result.DayOfWeek, workDaySettings))
                    result = result.AddDays(1);
            }
            else
            {
                // With no work days set, only the weekend shift is active: the whole span is added
                // as plain time, and the shift below moves a weekend result.
                result = result.AddTicks(ticks);
            }

            // The weekend shift runs after the work-day walk and also applies when no work days
            // are set. It moves Saturday by 2 days and Sunday by 1, so both land on Monday.
            if (workDaySettings.ShiftToNextWorkdayFromWeekend)
            {
                // Example: plain addition that ends on Saturday 15:00 becomes Monday 15:00,
                // keeping the time of day.
                if (result.DayOfWeek == DayOfWeek.Saturday)
                    result = result.AddDays(2);
                else if (result.DayOfWeek == DayOfWeek.Sunday)
                    result = result.AddDays(1);
            }

            return result;
        }

        /// <summary>
        /// Maps a DayOfWeek to the matching flag in ActiveWorkDays. Thursday is tested against the
        /// flag named Thruesday.
        /// </summary>
        private static bool IsDayOfWeekIncluded(DayOfWeek day, WorkDaySettings workDaySettings)
        {
            // Each weekday is tested against one flag with HasFlag, so ActiveWorkDays may combine
            // any set of days.
            switch (day)
            {
                case DayOfWeek.Sunday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Sunday);

                case DayOfWeek.Monday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Monday);

                case DayOfWeek.Tuesday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Tuesday);
                case DayOfWeek.Wednesday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Wednesday);

                case DayOfWeek.Thursday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Thruesday);

                case DayOfWeek.Friday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Friday);

                case DayOfWeek.Saturday:
                    return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Saturday);
            }

            // This is reached only for a DayOfWeek value outside the seven named days. Such a
            // value is treated like Sunday.
            return workDaySettings.ActiveWorkDays.HasFlag(WorkflowWorkDays.Sunday);
        }
    }
}
