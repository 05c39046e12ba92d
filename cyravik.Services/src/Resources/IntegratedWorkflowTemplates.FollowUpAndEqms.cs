/*
 * Builds two workflow templates as in-memory object graphs: a follow-up workflow with an optional
 * feedback step, and a second workflow whose tasks are assigned to roles. Each method returns a
 * new WorkflowTemplate whose TaskTemplates form a graph from START to END. The tasks are linked by
 * TaskTransitions that name their destination by TaskTemplateName and pick a branch by task
 * result. Task forms are lists of dvObjectProperty that ServiceStack's ToJson serializes inside
 * lambdas invoked on the spot, so each form is already a JSON string once construction finishes.
 * The follow-up method threads two local counters through its forms, action config and workflow
 * values in source order, while the other method fixes its single form field at id and position 0.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;
using ServiceStack;
using cyravik.Contract.WorkflowModel;


namespace cyravik.Services.Resources
{
    /// <summary>
    /// This class creates and delivers integrated workflow templates
    /// </summary>
    internal partial class IntegratedWorkflowTemplates
    {


        /// <summary>
        /// Method to create the integrated follow-up workflow template.
        /// </summary>
        /// <returns>WorkflowTemplate</returns>
        internal static WorkflowTemplate Get_WF_SYS_FOLLOWUP_WorkflowTemplate()
        {

            // Running FieldId counter shared by both task forms, the action config and the
            // workflow value list. Object initializers and the immediately invoked lambdas run in
            // source order, so the follow-up form gets 1 to 3, the action config 4 and 5, the
            // feedback form 6 and 7 and the workflow values 8 to 10. Inserting or moving a
            // property shifts every later id.
            int fieldIdCount = 1;
            // Advanced in lockstep with fieldIdCount, so each property's Position equals its
            // FieldId. Both counters restart at 1 on every call because they are locals.
            int fieldPositionCount = 1;

            // Expression string used as the action's start condition. The name between the @@
            // markers is the FieldName of the optional feedback field on the follow-up form, so
            // the condition holds once that field contains text. Renaming that field without
            // changing this string would disconnect the feedback branch.
            string feedbackStartCondition = "!String.IsNullOrEmpty(@@WF_SYS_FOLLOWUP_FeedbackTask_FeedbackMessage@@)";

            // Task templates are linked only by name, so every DestinationTask must match a
            // TaskTemplateName in this list. The graph runs START, then the follow-up task, then
            // optionally the feedback task, then END.
            var _workflowTemplate = new WorkflowTemplate
            {
                TaskTemplates = new List<TaskTemplate>
                {
                    new TaskTemplate
                    {
                        TaskTemplateName = "START",
                        TaskTemplateDisplayName = "Start",
                        TaskTemplateType = dvTaskTemplateTypes.Start,
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // The start node has only a default transition, so every run goes
                                // straight to the follow-up task.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_FOLLOWUP_FollowupTask"
                            }
                        }
                    },
                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_FOLLOWUP_FollowupTask",
                        TaskTemplateDisplayName = "$$WF_SYS_FOLLOWUP_FollowupTask_DisplayName",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        LogTaskAssignmentToUsersAndGroups = true,
                        TemporaryAccessRights = 63503,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // Fields created here take ids 1 to 3. The trailing () invokes the
                            // lambda at once, so TaskFormDefinition receives the JSON string
                            // rather than a delegate.
                            List<dvObjectProperty> properties = new List<dvObjectProperty>();

                            // Read-only display field. Its FieldName equals the name of a workflow
                            // value defined at the end of this method.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = $"WF_SYS_FOLLOWUP_FollowupTask_Message",
                                FieldPrompt = $"$$WF_SYS_FOLLOWUP_FollowupTask_Message",
                                FieldType = "S",
                                MultiLine = true,
                                Visible = true,
                                ReadOnly = true
                            });

                            // Status choice limited to the two lookup keys and required.
                            // ClearBeforeShow is set here, as on the feedback field. The feedback
                            // task later shows this same FieldName read-only.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = $"WF_SYS_FOLLOWUP_FollowupTask_Status",
                                FieldPrompt = $"$$WF_SYS_FOLLOWUP_FollowupTask_Status_FieldPrompt",
                                LookupValuesOnly = true,
                                LookupValues = new[] { $"$$WF_SYS_FOLLOWUP_FollowupTask_Status_OK", $"$$WF_SYS_FOLLOWUP_FollowupTask_Status_NotOK" },
                                FieldType = "S",
                                Visible = true,
                                Required = true,
                                ClearBeforeShow = true
                            });

                            // Optional free text. It carries the FeedbackTask prefix although it
                            // sits on this form, because feedbackStartCondition and the feedback
                            // form both use this exact name.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = $"WF_SYS_FOLLOWUP_FeedbackTask_FeedbackMessage",
                                FieldPrompt = $"$$WF_SYS_FOLLOWUP_FollowupTask_FeedbackMessage",
                                MultiLine = true,
                                FieldType = "S",
                                Visible = true,
                                Required = false,
                                ClearBeforeShow = true
                            });

                            // Serializes the three properties into the JSON string the task
                            // template stores as its form.
                            return properties.ToJson();

                        })(),
                        TaskActions = new List<TaskActionTemplate>
                        {
                            new TaskActionTemplate
                            {
                                // The action is named by a class-name string, so the compiler
                                // cannot catch a rename or typo. While the task is active and
                                // feedbackStartCondition holds, the action writes 'FEEDBACK' into
                                // WF_SYS_FOLLOWUP_FollowupTask.Taskresult. The quotes are part of
                                // FieldValueString. Its two config properties take ids 4 and 5
                                // from the shared counters.
                                ActionClass = "cyravik.Workflow.SetWorkflowValueAction",
                                Enabled = true,
                                TaskState = dvTaskState.CurrentlyActive,
                                StartConditionType =   dvActionStartConditionType.StartOnExpression,
                                StartCondition = feedbackStartCondition,
                                ActionConfig = new List<dvObjectProperty>
                                {
                                    new dvObjectProperty{FieldId= fieldIdCount++, Position=fieldPositionCount++, FieldName="FieldName", FieldType="S", FieldValueString="WF_SYS_FOLLOWUP_FollowupTask.Taskresult"},
                                    new dvObjectProperty{FieldId= fieldIdCount++, Position=fieldPositionCount++, FieldName="FieldValue", FieldType="S", FieldValueString="'FEEDBACK'"},
                                }
                            }
                        },

                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // Matches the result written by the action above, so a follow-up
                                // with feedback text goes to the feedback task. The default
                                // transition to END takes any other result.
                                IsDefaultTransition = false,
                                TaskResult = "FEEDBACK",
                                DestinationTask = "WF_SYS_FOLLOWUP_FeedbackTask"
                            },
                            new TaskTransitionTemplate
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "END"
                            }
                        }
                    },
                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_FOLLOWUP_FeedbackTask",
                        TaskTemplateDisplayName = "$$WF_SYS_FOLLOWUP_FeedbackTask_DisplayName",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERID@@",
                        LogTaskAssignmentToUsersAndGroups = true,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // This form uses ids 6 and 7, since the action config has already
                            // taken 4 and 5.
                            List<dvObjectProperty> properties = new List<dvObjectProperty>();

                            // Uses the same FieldName as the status choice on the follow-up form,
                            // shown read-only here. Unlike that field, it has no lookup list and
                            // is multi-line.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = $"WF_SYS_FOLLOWUP_FollowupTask_Status",
                                FieldPrompt = $"$$WF_SYS_FOLLOWUP_FeedbackTask_Status",
                                FieldType = "S",
                                MultiLine = true,
                                Visible = true,
                                ReadOnly = true
                            });

                            // Shows the feedback text entered on the follow-up form, under the
                            // same FieldName that feedbackStartCondition tests.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = $"WF_SYS_FOLLOWUP_FeedbackTask_FeedbackMessage",
                                FieldPrompt = $"$$WF_SYS_FOLLOWUP_FeedbackTask_FeedbackMessage",
                                FieldType = "S",
                                MultiLine = true,
                                Visible = true,
                                ReadOnly = true
                            });

                            return properties.ToJson();

                        })(),

                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // The feedback task is the last step before END. Its assignee
                                // comes from the @@WORKFLOW.CREATEDUSERID@@ placeholder set above
                                // rather than from a workflow value.
                                IsDefaultTransition = true,
                                DestinationTask = "END"
                            }
                        }
                    },
                    new TaskTemplate
                    {
                        TaskTemplateName = "END",
                        TaskTemplateDisplayName = "End",
                        TaskTemplateType = dvTaskTemplateTypes.End
                    }
                }

            };

            // Workflow values take ids 8 to 10. Names with a dot pair a task template name with a
            // property, as Taskresult does in the action config. Assignedtogrouporuser and Duedate
            // are therefore named after the follow-up task, which has no fixed assignee in its
            // template. The assignee value is type N with a user-and-group lookup, and the due
            // date is type D. Both are required.
            _workflowTemplate.WorkflowValueList = new List<dvObjectProperty>()
            {
                new dvObjectProperty{FieldId=fieldIdCount++, Position=fieldPositionCount++, Category=$"$$WF_SYS_FOLLOWUP_WorkflowValues_Category", FieldName=$"WF_SYS_FOLLOWUP_FollowupTask.Assignedtogrouporuser", FieldPrompt=$"$$WF_SYS_FOLLOWUP_User_FieldPrompt", LookupValuesOnly=true, FieldType="N", Visible=true, Required=true, FieldLookupType=dvFieldLookupType.UserAndGroup},
                new dvObjectProperty{FieldId=fieldIdCount++, Position=fieldPositionCount++, Category=$"$$WF_SYS_FOLLOWUP_WorkflowValues_Category", FieldName=$"WF_SYS_FOLLOWUP_FollowupTask_Message", FieldPrompt=$"$$WF_SYS_FOLLOWUP_Message_FieldPrompt", MultiLine=true, FieldType="S", Visible=true, Required=false, ClearBeforeShow=true},
                new dvObjectProperty{FieldId=fieldIdCount++, Position=fieldPositionCount++, Category=$"$$WF_SYS_FOLLOWUP_WorkflowValues_Category", FieldName=$"WF_SYS_FOLLOWUP_FollowupTask.Duedate", FieldPrompt=$"$$WF_SYS_FOLLOWUP_FollowupDate_FieldPrompt", FieldType="D", Visible=true, Required=true, ClearBeforeShow=true}
            };


            // A new graph is built on every call, so changes a caller makes to the returned
            // template do not reach later calls.
            return _workflowTemplate;

        }



        /// <summary>
        /// Method to create the integrated EQMS workflow template.
        /// </summary>
        /// <returns>WorkflowTemplate</returns>
        internal static WorkflowTemplate Get_WF_SYS_EQMS_WorkflowTemplate()
        {

            // The graph runs START, check, approval, information, END. The check and approval
            // tasks can each branch to the cancel information task. Texts here are literal strings
            // rather than $$ keys, and every task is assigned by role name.
            var _workflowTemplate = new WorkflowTemplate
            {
                TaskTemplates = new List<TaskTemplate>
                {
                    new TaskTemplate
                    {
                        TaskTemplateName = "START",
                        TaskTemplateDisplayName = "Start",
                        TaskTemplateType = dvTaskTemplateTypes.Start,
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // Every run begins with the check task.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_EQMS_CheckTask"
                            }
                        }
                    },

                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_EQMS_CheckTask",
                        TaskTemplateDisplayName = "QM: Kontrolle",
                        TaskTemplateDescription = "Bearbeitung des QM-Dokuments kontrollieren",
                        DisplayOptions = TaskDisplayOptions.QmsPathCreationProcess,
                        TaskAssignedToRoles = "QM-KONTROLLE",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,

                        TaskFormDefinition = new Func<string>(() =>
                        {

                            // This method keeps no counters. Each form holds a single field with
                            // FieldId and Position both set to 0.
                            List<dvObjectProperty> properties = new List<dvObjectProperty>();

                            // The field is named WF_SYS_EQMS_CheckTask.Taskresult, so the choice
                            // made on the form becomes the check task's result, which the
                            // transitions below compare against. It is required and limited to the
                            // two lookup values.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = 0,
                                Position = 0,
                                FieldName = $"WF_SYS_EQMS_CheckTask.Taskresult",
                                FieldPrompt = "QM-Kontrolle bestätigen",
                                LookupValues = new[] { "OK", "Abbrechen" },
                                LookupValuesOnly = true,
                                Category = "QM-Workflow",
                                FieldType = "S",
                                Visible = true,
                                ClearBeforeShow = true,
                                Required = true
                            });

                            return properties.ToJson();
                        })(),

                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // Only the result OK leads to approval. Choosing Abbrechen matches
                                // no explicit transition and falls to the default, the cancel
                                // information task.
                                IsDefaultTransition = false,
                                TaskResult = "OK",
                                DestinationTask = "WF_SYS_EQMS_ApprovalTask"
                            },
                            new TaskTransitionTemplate
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_EQMS_CancelInformationTask"
                            }
                        }
                    },

                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_EQMS_ApprovalTask",
                        TaskTemplateDisplayName = "QM: Freigabe",
                        TaskTemplateDescription = "QM-Dokument freigeben",
                        TaskAssignedToRoles = "QM-FREIGABE",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        DisplayOptions = TaskDisplayOptions.QmsPathCreationProcess,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {

                            List<dvObjectProperty> properties = new List<dvObjectProperty>();

                            // Same two-choice result field as the check task, here recording the
                            // approval result.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = 0,
                                Position = 0,
                                FieldName = $"WF_SYS_EQMS_ApprovalTask.Taskresult",
                                FieldPrompt = "QM-Freigabe bestätigen",
                                LookupValues = new[] { "OK", "Abbrechen" },
                                LookupValuesOnly = true,
                                Category = "QM-Workflow",
                                FieldType = "S",
                                Visible = true,
                                ClearBeforeShow = true,
                                Required = true
                            });

                            return properties.ToJson();
                        })(),

                        TaskActions = new List<TaskActionTemplate>
                        {
                            new TaskActionTemplate
                            {
                                // Starts on the task result OK rather than on an expression, so it
                                // runs only for an approved document. It gets an empty config list
                                // and, like the follow-up action, is located by a class-name
                                // string.
                                ActionClass = "cyravik.Workflow.WordBookmarkReplacementAction",
                                Enabled = true,
                                TaskState = dvTaskState.CurrentlyActive,
                                StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                StartCondition = "OK",
                                ActionConfig = new List<dvObjectProperty>(),
                            }
                        },

                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // OK after approval goes to the information task and anything else
                                // to the cancel information task, so a rejection at either step
                                // ends in the same cancel path.
                                IsDefaultTransition = false,
                                TaskResult = "OK",
                                DestinationTask = "WF_SYS_EQMS_InformationTask"
                            },
                            new TaskTransitionTemplate
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_EQMS_CancelInformationTask"
                            }
                        }
                    },

                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_EQMS_InformationTask",
                        TaskTemplateDisplayName = "QM: Kenntnisnahme",
                        TaskTemplateDescription = "Kenntnisnahme des freigegebenen QM-Dokuments",
                        TaskAssignedToRoles = "QM-KENNTNISNAHME",
                        DisplayOptions = TaskDisplayOptions.QmsPathCreationProcess,
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {

                            List<dvObjectProperty> properties = new List<dvObjectProperty>();

                            // The only lookup value is OK, so this task can record no other result
                            // and leaves through its single default transition to END.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = 0,
                                Position = 0,
                                FieldName = $"WF_SYS_EQMS_InformationTask.Taskresult",
                                FieldPrompt = "QM-Kenntnisnahme bestätigen",
                                LookupValues = new[] { "OK" },
                                LookupValuesOnly = true,
                                Category = "QM-Workflow",
                                FieldType = "S",
                                Visible = true,
                                ClearBeforeShow = true,
                                Required = true
                            });

                            return properties.ToJson();
                        })(),

                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "END"
                            }
                        }
                    },

                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_EQMS_CancelInformationTask",
                        TaskTemplateDisplayName = "QM: Abbruch Kenntnisnahme",
                        TaskTemplateDescription = "Kenntnisnahme einer abgebrochenen QM-Strecke",
                        TaskAssignedToRoles = "QM-ABBRUCH",
                        DisplayOptions = TaskDisplayOptions.QmsPathCreationProcess,
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {

                            List<dvObjectProperty> properties = new List<dvObjectProperty>();

                            // Reached from the check or the approval task when their result is not
                            // OK. Like the information task, it offers only OK before ending.
                            properties.Add(new dvObjectProperty
                            {
                                FieldId = 0,
                                Position = 0,
                                FieldName = $"WF_SYS_EQMS_CancelInformationTask.Taskresult",
                                FieldPrompt = "QM-Abbruch bestätigen",
                                LookupValues = new[] { "OK" },
                                LookupValuesOnly = true,
                                Category = "QM-Workflow",
                                FieldType = "S",
                                Visible = true,
                                ClearBeforeShow = true,
                                Required = true
                            });

                            return properties.ToJson();
                        })(),

                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "END"
                            }
                        }
                    },

                    new TaskTemplate
                    {
                        TaskTemplateName = "END",
                        TaskTemplateDisplayName = "End",
                        TaskTemplateType = dvTaskTemplateTypes.End
                    }
                }

            };




            // Unlike the follow-up method, this one assigns no WorkflowValueList, so the template
            // defines no workflow values here.
            return _workflowTemplate;

        }


    }
}
