/*
 * Localizes the built-in workflows, expands resource tokens of the form "$$Name" in workflow,
 * task, grid and action data, and writes workflow log rows. The Replace...ForStandardWorkflows
 * methods do one of two things. Some switch on the workflow model GUID and swap in localized names
 * and descriptions. Others pass every string that contains "$$" to
 * ReplaceAllOccurringTextFromResource, which calls ReplaceFirstOccurringTextFromResource until the
 * token pattern stops matching. Each round resolves one token through
 * GetStandardWorkflowTextFromResource, in the UI culture of the given user session. DTOs are
 * changed in place; only CreateWorkflowLogEntry saves anything.
 */
using cyravik.Services.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace cyravik.Services.BackgroundTasks
{
    public partial class WorkflowBackgroundTask
    {
        /// <summary>
        /// Builds a Workflowlog row from the task's current state and saves it in the caller's
        /// session, so the row commits or rolls back with the caller's unit of work. The user name
        /// and user id written to the log come from the task's last-activity fields. The task
        /// template name and display name are copied too, so the entry still shows which task it
        /// belongs to after the workflow has moved on.
        /// </summary>
        internal static void CreateWorkflowLogEntry(NHibernate.ISession session, Data.Dal.Workflow w, Data.Dal.Task t, Contract.WorkflowModel.dvTaskLogEntryType logType, string logMessage, string logUserName, string metadata, string taskResultDisplayValue = null)
        {
            Data.Dal.Workflowlog wfLog = new Data.Dal.Workflowlog()
            {
                Workflow = w,
                Currenttask = t.Tasktemplate,
                Currenttaskdisplayname = t.Taskdisplayname,
                Logentrytype = (int)logType,
                Logmessage = logMessage,
                Logtimestamp = DateTime.Now,
                Logusername = t.Lastactivityusername,
                Loguserid = t.Userlastactivity,
                Taskresult = string.IsNullOrEmpty(taskResultDisplayValue) ? t.Taskresult : taskResultDisplayValue,
                Metadata = metadata
            };
            session.Save(wfLog);
        }

        /// <summary>
        /// Overwrites Name, Displayname and Description of the six built-in workflow models with
        /// texts from the IntegratedWorkflows resources; any other model GUID leaves the DTO
        /// unchanged. A null session passes a null culture, and ResourceManager then uses the
        /// thread's current UI culture, so this variant also works without a session.
        /// </summary>
        internal static void ReplaceWorkflowModelDataForStandardWorkflows(cyravik.Contract.Dto.dtoWorkflowmodel wfModel, Data.Dal.Usersessions activeUserSession)
        {
            // Guid.ToString() yields lower-case hex digits, so the value is upper-cased to match
            // the upper-case case labels.
            switch (wfModel.Workflowmodelguid.ToString().ToUpper())
            {
                case "9DD2DBC0-CCCF-472C-B39B-910B0E082C5F":    //Quick information
                    // Name and Displayname receive the same localized text through the chained
                    // assignment.
                    wfModel.Name = wfModel.Displayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_INFORMATION_Displayname", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    wfModel.Description = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_INFORMATION_Description", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    break;
                case "99B0C83A-7ADA-40F1-A789-3E7296F35E51":    //Follow-up
                    wfModel.Name = wfModel.Displayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_FOLLOWUP_Displayname", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    wfModel.Description = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_FOLLOWUP_Description", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    break;
                case "44E3AC8C-C252-42E9-985F-8291E55275D4":    //Approval
                    wfModel.Name = wfModel.Displayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_APPROVAL_Displayname", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    wfModel.Description = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_APPROVAL_Description", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    break;
                case "EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3":    //Cloud Recognition
                    wfModel.Name = wfModel.Displayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDRECOGNITION_Displayname", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    wfModel.Description = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDRECOGNITION_Description", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    break;
                case "415E389E-B22A-47FD-81B7-7DC0BBF1F791":    //Cloud validation
                    wfModel.Name = wfModel.Displayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDVALIDATION_Displayname", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    wfModel.Description = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDVALIDATION_Description", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    break;
                case "5B209E01-2119-4F01-80E5-95CD2D198441":    //qSIGN Remote Signature
                    wfModel.Name = wfModel.Displayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_SIGN_DisplayName", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    wfModel.Description = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_SIGN_Description", activeUserSession != null ? activeUserSession.CurrentUICultureInfo : null);
                    break;
            }
        }

        /// <summary>
        /// Applies the same GUID switch to the workflow fields carried on a task DTO, then expands
        /// tokens in the task display name and description. Unlike the model variant, this method
        /// reads CurrentUICultureInfo from the session directly, so a non-null session is required.
        /// </summary>
        internal static void ReplaceTaskDataForStandardWorkflows(cyravik.Contract.Dto.dtoTask dtoT, Data.Dal.Usersessions activeUserSession)
        {
            switch (dtoT.Workflow_Workflowmodelguid.ToString().ToUpper())
            {
                case "9DD2DBC0-CCCF-472C-B39B-910B0E082C5F":    //Quick information
                    dtoT.Workflow_Workflowdisplayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_INFORMATION_Displayname", activeUserSession.CurrentUICultureInfo);
                    dtoT.Workflow_Workflowdescription = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_INFORMATION_Description", activeUserSession.CurrentUICultureInfo);
                    break;
                case "99B0C83A-7ADA-40F1-A789-3E7296F35E51":    //Follow-up
                    dtoT.Workflow_Workflowdisplayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_FOLLOWUP_Displayname", activeUserSession.CurrentUICultureInfo);
                    dtoT.Workflow_Workflowdescription = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_FOLLOWUP_Description", activeUserSession.CurrentUICultureInfo);
                    break;
                case "44E3AC8C-C252-42E9-985F-8291E55275D4":    //Approval
                    dtoT.Workflow_Workflowdisplayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_APPROVAL_Displayname", activeUserSession.CurrentUICultureInfo);
                    dtoT.Workflow_Workflowdescription = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_APPROVAL_Description", activeUserSession.CurrentUICultureInfo);
                    break;
                case "EF39C0F7-D50F-4808-9FEB-8BB837CFB1E3":    //Cloud Recognition
                    dtoT.Workflow_Workflowdisplayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDRECOGNITION_Displayname", activeUserSession.CurrentUICultureInfo);
                    dtoT.Workflow_Workflowdescription = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDRECOGNITION_Description", activeUserSession.CurrentUICultureInfo);
                    break;
                case "415E389E-B22A-47FD-81B7-7DC0BBF1F791":    //Cloud validation
                    dtoT.Workflow_Workflowdisplayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDVALIDATION_Displayname", activeUserSession.CurrentUICultureInfo);
                    dtoT.Workflow_Workflowdescription = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_CLOUDVALIDATION_Description", activeUserSession.CurrentUICultureInfo);
                    break;
                case "5B209E01-2119-4F01-80E5-95CD2D198441":    //qSIGN Remote Signature
                    dtoT.Workflow_Workflowdisplayname = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_SIGN_DisplayName", activeUserSession.CurrentUICultureInfo);
                    dtoT.Workflow_Workflowdescription = cyravik.Services.Resources.IntegratedWorkflows.ResourceManager.GetString("WF_SYS_SIGN_Description", activeUserSession.CurrentUICultureInfo);
                    break;
            }
            // Runs after the switch, so placeholders {0} and {1} in a tokenized display name
            // receive the workflow name and description that were just localized.
            dtoT.Taskdisplayname = ReplaceTaskDisplayNameDetailsForStandardWorkflows(dtoT, activeUserSession);
            // The Contains check skips the regex loop for the common case of text without tokens.
            if (!string.IsNullOrEmpty(dtoT.Taskdescription) && dtoT.Taskdescription.Contains("$$"))
            {
                dtoT.Taskdescription = ReplaceAllOccurringTextFromResource(dtoT.Taskdescription, _ressourceIdentifierRegex, activeUserSession);
            }
        }

        /// <summary>
        /// Only a display name that begins with "$$" is treated as a token. Its resource text
        /// becomes a composite format string with ten arguments: {0} workflow display name, {1}
        /// description, {2} date created, {3} creator id, {4} creator name, {5} last activity date,
        /// {6} last activity user id, {7} its name, {8} task start date, {9} due date. Example:
        /// resource text "{0}: due {9:d}" for workflow "Approval" gives "Approval: due " followed
        /// by the short due date. When no resource is found, the name without "$$" is used as the
        /// format string. The display name must not be null.
        /// </summary>
        internal static string ReplaceTaskDisplayNameDetailsForStandardWorkflows(cyravik.Contract.Dto.dtoTask dtoT, Data.Dal.Usersessions activeUserSession)
        {
            if (dtoT.Taskdisplayname.StartsWith("$$"))
                return string.Format(GetStandardWorkflowTextFromResource(dtoT.Taskdisplayname, activeUserSession),
                    dtoT.Workflow_Workflowdisplayname, dtoT.Workflow_Workflowdescription, dtoT.Workflow_Datecreated,
                    dtoT.Workflow_Usercreated, dtoT.Workflow_Createdusername, dtoT.Workflow_Datelastactivity,
                    dtoT.Workflow_Userlastactivity, dtoT.Workflow_Lastactivityusername, dtoT.Datestarted,
                    dtoT.Duedate);
            else return dtoT.Taskdisplayname;
        }

        /// <summary>
        /// Expands tokens in the prompt, description, string value and category of each grid
        /// property, and in every lookup value. Afterwards two follow-up fields are preset by field
        /// name: the start date is set to today and the assignee to the session's user object id. A
        /// null grid is ignored. Each property needs a non-null FieldName because of the ToUpper
        /// call, and the assignee preset needs a non-null session.
        /// </summary>
        internal static void ReplaceTaskGridDataForStandardWorkflows(Data.Dal.Usersessions activeUserSession, IList<cyravik.Contract.Common.dvObjectProperty> workflowTaskGrid)
        {
            if (workflowTaskGrid != null)
            {
                foreach (cyravik.Contract.Common.dvObjectProperty itm in workflowTaskGrid)
                {
                    if (!string.IsNullOrEmpty(itm.FieldPrompt) && itm.FieldPrompt.Contains("$$"))
                    {
                        itm.FieldPrompt = ReplaceAllOccurringTextFromResource(itm.FieldPrompt, _ressourceIdentifierRegex, activeUserSession);
                    }
                    if (!string.IsNullOrEmpty(itm.FieldDescription) && itm.FieldDescription.Contains("$$"))
                    {
                        itm.FieldDescription = ReplaceAllOccurringTextFromResource(itm.FieldDescription, _ressourceIdentifierRegex, activeUserSession);
                    }
                    if (!string.IsNullOrEmpty(itm.FieldValueString) && itm.FieldValueString.Contains("$$"))
                    {
                        itm.FieldValueString = ReplaceAllOccurringTextFromResource(itm.FieldValueString, _ressourceIdentifierRegex, activeUserSession);
                    }
                    if (!string.IsNullOrEmpty(itm.Category) && itm.Category.Contains("$$"))
                    {
                        itm.Category = ReplaceAllOccurringTextFromResource(itm.Category, _ressourceIdentifierRegex, activeUserSession);
                    }
                    if (itm.LookupValues != null)
                    {
                        // Lookup values skip the "$$" pre-check;
                        // ReplaceAllOccurringTextFromResource returns text without tokens
                        // unchanged.
                        for (int i = 0; i < itm.LookupValues.Length; i++)
                        {
                            itm.LookupValues[i] = ReplaceAllOccurringTextFromResource(itm.LookupValues[i], _ressourceIdentifierRegex, activeUserSession);
                        }
                    }
                    //Init of BOS 'Follow-Up'
                    switch (itm.FieldName.ToUpper())
                    {
                        case "WF_SYS_FOLLOWUP_FOLLOWUPTASK.DATESTARTED":
                            // DateTime.Today is midnight of the local date, with no time part.
                            itm.FieldValueDateTime = DateTime.Today;
                            break;
                        case "WF_SYS_FOLLOWUP_FOLLOWUPTASK.ASSIGNEDTOGROUPORUSER":
                            itm.FieldValueNumeric = activeUserSession.User;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Expands tokens in each action's start condition and, when the action has configuration
        /// entries, in their string values. The action templates in the list are edited in place,
        /// not copied.
        /// </summary>
        internal static void ReplaceTaskActionDataForStandardWorkflows(Data.Dal.Usersessions activeUserSession, IList<cyravik.Contract.WorkflowModel.TaskActionTemplate> taskActions)
        {
            if (taskActions != null)
            {
                foreach (cyravik.Contract.WorkflowModel.TaskActionTemplate itm in taskActions)
                {
                    if (!string.IsNullOrEmpty(itm.StartCondition) && itm.StartCondition.Contains("$$"))
                    {
                        itm.StartCondition = ReplaceAllOccurringTextFromResource(itm.StartCondition, _ressourceIdentifierRegex, activeUserSession);
                    }
                    if (itm.ActionConfig != null && itm.ActionConfig.Count > 0)
                    {
                        ReplaceTaskActionConfigDataForStandardWorkflows(activeUserSession, itm.ActionConfig);
                    }
                }
            }
        }

        /// <summary>
        /// Only FieldValueString is expanded. The inner while loop works the same way as
        /// ReplaceAllOccurringTextFromResource but writes each round straight back to the property.
        /// </summary>
        internal static void ReplaceTaskActionConfigDataForStandardWorkflows(Data.Dal.Usersessions activeUserSession, IList<cyravik.Contract.Common.dvObjectProperty> taskActionConfig)
        {
            if (taskActionConfig != null)
            {
                foreach (cyravik.Contract.Common.dvObjectProperty tAcAr in taskActionConfig)
                {
                    if (!string.IsNullOrEmpty(tAcAr.FieldValueString) && tAcAr.FieldValueString.Contains("$$"))
                    {
                        while (System.Text.RegularExpressions.Regex.IsMatch(tAcAr.FieldValueString, _ressourceIdentifierRegex))
                        {
                            tAcAr.FieldValueString = ReplaceFirstOccurringTextFromResource(tAcAr.FieldValueString, _ressourceIdentifierRegex, activeUserSession);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats single replacements until the pattern no longer matches. Each round replaces the
        /// matched token with its resource text or, if none is found, with the name stripped of
        /// "$$". Tokens that appear inside resource text are expanded in later rounds. Example:
        /// "Hello $$A and $$B" takes two rounds.
        /// </summary>
        internal static string ReplaceAllOccurringTextFromResource(string textValue, string regexPattern, Data.Dal.Usersessions activeUserSession)
        {
            string returnValue = textValue;
            //if contained in textvalue, replace $$'s
            while (System.Text.RegularExpressions.Regex.IsMatch(returnValue, regexPattern))
            {
                returnValue = ReplaceFirstOccurringTextFromResource(returnValue, regexPattern, activeUserSession);
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the first token, resolves it, then escapes both dollar signs so the token text can
        /// be used as a regex pattern ("$$X" becomes "\$\$X"). Regex.Replace replaces every
        /// occurrence of that pattern, not only the first. Repeated identical tokens are therefore
        /// resolved in one round: "$$X, $$X" becomes "T, T" when the resource text is "T".
        /// </summary>
        internal static string ReplaceFirstOccurringTextFromResource(string textValue, string regexPattern, Data.Dal.Usersessions activeUserSession)
        {
            string returnValue = "";
            string replaceValue = System.Text.RegularExpressions.Regex.Match(textValue, regexPattern).Value;
            string resourceText = GetStandardWorkflowTextFromResource(replaceValue, activeUserSession);
            replaceValue = replaceValue.Replace("$$", @"\$\$");
            returnValue = System.Text.RegularExpressions.Regex.Replace(textValue, replaceValue, resourceText);
            return returnValue;
        }

        /// <summary>
        /// Strips a leading "$$" and looks up the rest in the IntegratedWorkflows resources for the
        /// session's UI culture. Null or empty input is returned unchanged. A missing or empty
        /// resource value, or any exception during the lookup (including one caused by a null
        /// session), yields the bare name. Example: "$$WF_SYS_APPROVAL_Description" resolves to the
        /// localized description, or to "WF_SYS_APPROVAL_Description" when no entry exists.
        /// </summary>
        private static string GetStandardWorkflowTextFromResource(string resourceName, Data.Dal.Usersessions activeUserSession)
        {
            System.Diagnostics.Stopwatch wastedTime = new System.Diagnostics.Stopwatch();
            wastedTime.Start();

            string returnValue = null;
            if (string.IsNullOrEmpty(resourceName))
                return resourceName;
            else
            {
                if (resourceName.StartsWith("$$"))
                    resourceName = resourceName.Substring(2);
                try
                {
                    System.Globalization.CultureInfo cultureInfo = activeUserSession.CurrentUICultureInfo;
                    // ResourceManager falls back along the culture's parent chain to the neutral
                    // resources when the specific culture has no entry.
                    string value = _dvStringResources.GetString(resourceName, cultureInfo);
                    if (value != null && value.Length > 0)
                        return returnValue = value;
                    returnValue = resourceName;
                }
                catch
                {
                    returnValue = resourceName;
                }
                return returnValue;
            }
        }
    }
}
