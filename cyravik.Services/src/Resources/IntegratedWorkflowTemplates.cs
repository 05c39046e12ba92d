/*
 * Builds two built-in workflow definitions as in-memory WorkflowTemplate objects. In the
 * information flow, a chosen user sees a message and may send feedback to the workflow creator. In
 * the approval flow, a chosen user answers yes or no. Each builder keeps two local counters that
 * hand out field IDs and positions in the order the object initializer is evaluated, including
 * inside the form lambdas, which run at once and serialize their fields to JSON with
 * ServiceStack's ToJson. Tasks are linked only by name strings in transitions, so every task name
 * must match its transitions exactly, and the two methods share no state.
 */
using cyravik.Contract;
using cyravik.Contract.Common;
using cyravik.Contract.WorkflowModel;
using ServiceStack;
using System;
using System.Collections.Generic;

namespace cyravik.Services.Resources
{
    internal partial class IntegratedWorkflowTemplates
    {
        /// <summary>
        /// Builds the information workflow: START leads to the information task, which goes to the
        /// feedback task when its result is FEEDBACK and to END otherwise, and the feedback task
        /// then goes to END. IDs are handed out in this order: the information form takes 1 and 2,
        /// the action config 3 and 4, the feedback form 5, and the workflow values 6 and 7, with
        /// positions equal to IDs.
        /// </summary>
        internal static WorkflowTemplate Get_WF_SYS_INFORMATION_WorkflowTemplate()
        {
            // The form lambdas below capture this variable and are invoked immediately with (), so
            // increments made inside them carry over to every field built after them. Moving a
            // field, action or lambda therefore renumbers all later fields.
            int fieldIdCount = 1;
            // Advances in step with fieldIdCount throughout this method; changing one increment
            // without the other makes IDs and positions diverge.
            int fieldPositionCount = 1;

            // The @@...@@ token names the editable feedback field on the information task's form,
            // so the Post action below runs only when the assignee typed a non-empty feedback
            // message. With an empty message the action does not set FEEDBACK, and the default
            // transition to END applies.
            var startCondition_InformationTaskFeedbackCondition = "!String.IsNullOrEmpty(@@WF_SYS_INFORMATION_FeedbackTask_FeedbackMessage@@)";

            // The list holds START, the working tasks and END, but transitions refer to tasks by
            // TaskTemplateName, not by their place in this list.
            var template = new WorkflowTemplate
            {
                TaskTemplates = new List<TaskTemplate>
                {
                    new TaskTemplate
                    {
                        // START has only a default transition, so every run goes straight into the
                        // information task.
                        TaskTemplateName = "START",
                        TaskTemplateDisplayName = "Start",
                        TaskTemplateType = dvTaskTemplateTypes.Start,
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                // As the only transition and marked default, it needs no
                                // TaskResult to be taken.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_INFORMATION_InformationTask"
                            }
                        }
                    },
                    #region sys_information_tasks
                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_INFORMATION_InformationTask",
                        TaskTemplateDisplayName = "$$WF_SYS_INFORMATION_InformationTask_DisplayName",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        LogTaskAssignmentToUsersAndGroups = true,
                        TaskFormType = dvTaskFormTypes.HtmlForm,
                        TemporaryAccessRights = 63503,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // The assignee's form shows the creator's message read-only and offers
                            // an optional feedback field.
                            var objectPropertyListInformationTaskDetails = new List<dvObjectProperty>();

                            // ID 1, position 1. Its FieldName matches the workflow value filled in
                            // at creation (ID 7 below), so the message entered there is displayed
                            // here without being editable.
                            objectPropertyListInformationTaskDetails.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = "WF_SYS_INFORMATION_InformationTask_Message",
                                FieldPrompt = "$$WF_SYS_INFORMATION_InformationTask_Message",
                                FieldType = "S",
                                MultiLine = true,
                                Visible = true,
                                ReadOnly = true
                            });

                            // ID 2. The name carries the FeedbackTask prefix although it sits on
                            // the information task. The start condition tests this exact name, and
                            // the feedback task's form displays it, so all three spellings must
                            // stay identical.
                            objectPropertyListInformationTaskDetails.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = "WF_SYS_INFORMATION_FeedbackTask_FeedbackMessage",
                                FieldPrompt = "$$WF_SYS_INFORMATION_InformationTask_FeedbackMessage",
                                MultiLine = true,
                                FieldType = "S",
                                Visible = true,
                                Required = false,
                                ClearBeforeShow = true
                            });

                            // The list is serialized here, and the lambda is called at once, so
                            // TaskFormDefinition receives a JSON string, not a delegate.
                            return objectPropertyListInformationTaskDetails.ToJson();
                        })(),
                        TaskActions = new List<TaskActionTemplate>
                        {
                            new TaskActionTemplate
                            {
                                // Runs in the Post state and only when the start condition
                                // expression holds. It writes the task's Taskresult value, which
                                // the FEEDBACK transition below compares.
                                ActionClass = "cyravik.Workflow.SetWorkflowValueAction",
                                Enabled = true,
                                TaskState = dvTaskState.Post,
                                StartConditionType = dvActionStartConditionType.StartOnExpression,
                                StartCondition = startCondition_InformationTaskFeedbackCondition,
                                ActionConfig = new List<dvObjectProperty>
                                {
                                    new dvObjectProperty
                                    {
                                        // IDs 3 and 4: FieldName names the target value and
                                        // FieldValue the value to write. FEEDBACK is written in
                                        // single quotes here while the transition's TaskResult is
                                        // the bare word, so renaming the result means changing
                                        // both spellings.
                                        FieldId = fieldIdCount++,
                                        Position = fieldPositionCount++,
                                        FieldName = "FieldName",
                                        FieldType = "S",
                                        FieldValueString = "WF_SYS_INFORMATION_InformationTask.Taskresult"
                                    },
                                    new dvObjectProperty
                                    {
                                        FieldId = fieldIdCount++,
                                        Position = fieldPositionCount++,
                                        FieldName = "FieldValue",
                                        FieldType = "S",
                                        FieldValueString = "'FEEDBACK'"
                                    }
                                }
                            }
                        },
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                             new TaskTransitionTemplate
                             {
                                 // Taken when the task result equals FEEDBACK and leads to the
                                 // feedback task. Otherwise the default transition ends the
                                 // workflow, so the creator gets a task only when feedback was
                                 // given.
                                 IsDefaultTransition = false,
                                 TaskResult = "FEEDBACK",
                                 DestinationTask = "WF_SYS_INFORMATION_FeedbackTask"
                             },
                             new TaskTransitionTemplate
                             {
                                 IsDefaultTransition = true,
                                 DestinationTask = "END"
                             }
                        }
                    },
                    #endregion sys_information_tasks
                    #region sys_information_feedback_tasks
                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_INFORMATION_FeedbackTask",
                        TaskTemplateDisplayName = "$$WF_SYS_INFORMATION_FeedbackTask_DisplayName",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.HtmlForm,
                        // The workflow creator is assigned to the task.
                        TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERID@@",
                        LogTaskAssignmentToUsersAndGroups = true,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // The feedback form has a single field with ID 5, because the
                            // information form and its action already consumed 1 to 4.
                            var objectPropertyListFeedbackTaskDetails = new List<dvObjectProperty>();

                            // Same FieldName as the editable field on the information task, shown
                            // read-only so the creator reads the assignee's reply.
                            objectPropertyListFeedbackTaskDetails.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = "WF_SYS_INFORMATION_FeedbackTask_FeedbackMessage",
                                FieldPrompt = "$$WF_SYS_INFORMATION_FeedbackTask_FeedbackMessage",
                                FieldType = "S",
                                MultiLine = true,
                                Visible = true,
                                ReadOnly = true
                            });

                            // Serialized immediately like the information form; this is the last
                            // use of the counters inside a lambda.
                            return objectPropertyListFeedbackTaskDetails.ToJson();
                        })(),
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                             new TaskTransitionTemplate
                             {
                                 // The feedback task has no actions and only a default transition,
                                 // so completing it always ends the workflow.
                                 IsDefaultTransition = true,
                                 DestinationTask = "END"
                             }
                        }
                    },
                    #endregion sys_information_feedback_tasks
                    new TaskTemplate
                    {
                        TaskTemplateName = "END",
                        TaskTemplateDisplayName = "End",
                        TaskTemplateType = dvTaskTemplateTypes.End
                    }
                },
                #region sys_information_values
                WorkflowValueList = new List<dvObjectProperty>
                {
                    new dvObjectProperty
                    {
                        // IDs 6 and 7 go to the values entered when the workflow is created. This
                        // one has FieldType N, the same code the approval actions pair with
                        // FieldValueNumeric, and is picked from the user list, with
                        // LookupValuesOnly limiting it to listed entries.
                        FieldId = fieldIdCount++,
                        Position = fieldPositionCount++,
                        Category = "$$WF_SYS_INFORMATION_WorkflowValues_Category",
                        FieldName = "WF_SYS_INFORMATION_InformationTask.Assignedtogrouporuser",
                        FieldPrompt = "$$WF_SYS_INFORMATION_User_FieldPrompt",
                        LookupValuesOnly = true,
                        FieldType = "N",
                        Visible = true,
                        Required = true,
                        FieldLookupType = dvFieldLookupType.UserList
                    },
                    new dvObjectProperty
                    {
                        FieldId = fieldIdCount++,
                        Position = fieldPositionCount++,
                        Category = "$$WF_SYS_INFORMATION_WorkflowValues_Category",
                        FieldName = "WF_SYS_INFORMATION_InformationTask_Message",
                        FieldPrompt = "$$WF_SYS_INFORMATION_Message_FieldPrompt",
                        MultiLine = true,
                        FieldType = "S",
                        Visible = true,
                        Required = true,
                        ClearBeforeShow = true
                    }
                }
                #endregion sys_information_values
            };
            // Every call builds new objects from scratch, so changing a returned template does not
            // affect later calls.
            return template;
        }

        /// <summary>
        /// Builds the approval workflow: START, one approval task and END. The approval task always
        /// moves to END, so the outcome is kept only through the status actions. IDs are handed out
        /// as follows: the Taskresult field is fixed at 0, the comment field takes 1, the three
        /// action configs 2, 3 and 4, and the workflow value 5.
        /// </summary>
        internal static WorkflowTemplate Get_WF_SYS_APPROVAL_WorkflowTemplate()
        {
            // Fresh counters for this template, so its numbering does not depend on the
            // information template.
            int fieldIdCount = 1;
            int fieldPositionCount = 1;

            var template = new WorkflowTemplate
            {
                TaskTemplates = new List<TaskTemplate>
                {
                    new TaskTemplate
                    {
                        // START and END follow the same naming as in the information template,
                        // since transitions find them by name.
                        TaskTemplateName = "START",
                        TaskTemplateDisplayName = "Start",
                        TaskTemplateType = dvTaskTemplateTypes.Start,
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                            new TaskTransitionTemplate
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_APPROVAL_ApprovalTask"
                            }
                        }
                    },
                    new TaskTemplate
                    {
                        TaskTemplateName = "WF_SYS_APPROVAL_ApprovalTask",
                        TaskTemplateDisplayName = "$$WF_SYS_APPROVAL_ApprovalTask_DisplayName",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        TaskFormType = dvTaskFormTypes.HtmlForm,
                        TemporaryAccessRights = 63503,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // The approval form has a required yes/no choice and an optional
                            // comment.
                            var objectPropertyListApprovalTask = new List<dvObjectProperty>();

                            // FieldId and Position are set to 0 directly and do not advance the
                            // counters, so the comment field below still gets 1. Type B with
                            // IsListType pairs the two lookup labels by index with ListValuesBool:
                            // the first maps to true and the second to false. The field is named
                            // Taskresult, matching the true and false start conditions of the Post
                            // actions.
                            objectPropertyListApprovalTask.Add(new dvObjectProperty
                            {
                                FieldId = 0,
                                Position = 0,
                                FieldName = "WF_SYS_APPROVAL_ApprovalTask.Taskresult",
                                FieldPrompt = "$$WF_SYS_APPROVAL_ApprovalTask_ApprovalPrompt",
                                LookupValues = new string[] {"$$WF_SYS_APPROVAL_FollowupTask_Status_OK","$$WF_SYS_APPROVAL_FollowupTask_Status_NotOK"},
                                ListValuesBool = new bool?[] {true, false},
                                LookupValuesOnly = true,
                                Category = "$$WF_SYS_APPROVAL_WorkflowValues_Category",
                                FieldType = "B",
                                IsListType = true,
                                Visible = true,
                                ClearBeforeShow = true,
                                Required = true
                            });

                            // ID 1, position 1. An optional multi-line comment kept in the task's
                            // Taskcomment value.
                            objectPropertyListApprovalTask.Add(new dvObjectProperty
                            {
                                FieldId = fieldIdCount++,
                                Position = fieldPositionCount++,
                                FieldName = "WF_SYS_APPROVAL_ApprovalTask.Taskcomment",
                                FieldPrompt = "$$WF_SYS_APPROVAL_ApprovalTask_CommentPrompt",
                                Category = "$$WF_SYS_APPROVAL_WorkflowValues_Category",
                                MultiLine = true,
                                FieldType = "S",
                                Visible = true,
                                Required = false,
                                ClearBeforeShow = true
                            });

                            // Serialized at construction time, like the information forms.
                            return objectPropertyListApprovalTask.ToJson();
                        })(),
                        TaskActions = new List<TaskActionTemplate>
                        {
                            new TaskActionTemplate
                            {
                                // All three status actions use this class and differ only in
                                // state, condition and number. In the Init state the status is set
                                // to 1. In the Post state it becomes 2 or 0 depending on the task
                                // result.
                                ActionClass = "cyravik.Workflow.SetApprovalStatusAction",
                                Enabled = true,
                                TaskState = dvTaskState.Init,
                                ActionConfig = new List<dvObjectProperty>
                                {
                                    new dvObjectProperty
                                    {
                                        // ID 2. The new status is read from FieldValueNumeric.
                                        // This Init action has no start condition.
                                        FieldId = fieldIdCount++,
                                        Position = fieldPositionCount++,
                                        FieldName = "NewApprovalStatus",
                                        FieldType = "N",
                                        FieldValueNumeric = 1,
                                    }
                                }
                            },
                            new TaskActionTemplate
                            {
                                ActionClass = "cyravik.Workflow.SetApprovalStatusAction",
                                Enabled = true,
                                TaskState = dvTaskState.Post,
                                StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                StartCondition = "true",
                                ActionConfig = new List<dvObjectProperty>
                                {
                                    new dvObjectProperty
                                    {
                                        // ID 3. Runs on Post only when the task result matches
                                        // true, the first lookup entry on the form.
                                        FieldId = fieldIdCount++,
                                        Position = fieldPositionCount++,
                                        FieldName = "NewApprovalStatus",
                                        FieldType = "N",
                                        FieldValueNumeric = 2,
                                    }
                                }
                            },
                            new TaskActionTemplate
                            {
                                ActionClass = "cyravik.Workflow.SetApprovalStatusAction",
                                Enabled = true,
                                TaskState = dvTaskState.Post,
                                StartConditionType = dvActionStartConditionType.StartOnTaskResult,
                                StartCondition = "false",
                                ActionConfig = new List<dvObjectProperty>
                                {
                                    new dvObjectProperty
                                    {
                                        // ID 4. Runs on Post when the result matches false. The
                                        // true and false conditions cannot both hold, so at most
                                        // one Post action replaces the status set on Init.
                                        FieldId = fieldIdCount++,
                                        Position = fieldPositionCount++,
                                        FieldName = "NewApprovalStatus",
                                        FieldType = "N",
                                        FieldValueNumeric = 0,
                                    }
                                }
                            }
                        },
                        TaskTransitions = new List<TaskTransitionTemplate>
                        {
                             new TaskTransitionTemplate
                             {
                                 // Single default transition: approval and rejection both end
                                 // here, with the outcome recorded only by the status the actions
                                 // set.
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
                },
                WorkflowValueList = new List<dvObjectProperty>
                {
                    new dvObjectProperty
                    {
                        // ID 5. A creation-time value restricted to the user list. Unlike the
                        // information template, there is no message value to fill in.
                        FieldId = fieldIdCount++,
                        Position = fieldPositionCount++,
                        Category = "$$WF_SYS_APPROVAL_WorkflowValues_Category",
                        FieldName = "WF_SYS_APPROVAL_ApprovalTask.Assignedtogrouporuser",
                        FieldPrompt = "$$WF_SYS_APPROVAL_User_FieldPrompt",
                        LookupValuesOnly = true,
                        FieldType = "N",
                        Visible = true,
                        Required = true,
                        FieldLookupType = dvFieldLookupType.UserList
                    }
                }
            };
            // A new template per call, as in the information builder.
            return template;
        }
    }
}
