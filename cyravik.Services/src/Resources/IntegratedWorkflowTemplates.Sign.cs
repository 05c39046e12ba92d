/*
 * Builds the template for a signing workflow as an in-memory object graph. It holds six task
 * templates chained by named transitions, and each user or automatic task carries a property-grid
 * form serialized to a JSON string. Control runs from START to a parameter form, then to an
 * automatic init step. Init either jumps to the answer step on a "Failed" result or goes on to an
 * automatic wait step, which also leads to the answer step and then to END. All form-building
 * lambdas draw from two counters local to the method, so field IDs and positions run on unbroken
 * across every form, in initializer order.
 */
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
        /// Every call builds a new template from scratch. The counters are locals reset to 1 on
        /// each call, so repeated calls yield identical field IDs and positions and share no state.
        /// </summary>
        internal static WorkflowTemplate Get_WF_SYS_SIGN_WorkflowTemplate()
        {
            // All four form lambdas below share this counter and read it with post-increment, so
            // the first field gets 1 and the counter then holds 2. The lambdas run immediately and
            // in source order, because C# evaluates object and collection initializers left to
            // right. That gives IDs 1–9 to the parameter form, 10–13 to init, 14–15 to wait and
            // 16–19 to answer. Inserting, removing or reordering a field shifts the ID of every
            // field after it, including fields in later tasks.
            int fieldIdCount = 1;
            // Advances in lockstep with fieldIdCount, so each field's Position equals its FieldId;
            // for example, SIGN.MESSAGE gets 3 for both. Positions are therefore numbered across
            // all forms and do not restart at 1 for each form.
            int fieldPositionCount = 1;
            return new WorkflowTemplate()
            {
                TaskTemplates = new List<TaskTemplate>()
                {
                    new TaskTemplate()
                    {
                        // The start task has no form and a single default transition, so the
                        // workflow enters here and moves on without any condition.
                        TaskTemplateName = "START",
                        TaskTemplateDisplayName = "Start",
                        TaskTemplateType = dvTaskTemplateTypes.Start,
                        TaskTransitions = new List<TaskTransitionTemplate>()
                        {
                            new TaskTransitionTemplate()
                            {
                                // DestinationTask links to the next template by matching that
                                // template's TaskTemplateName string, not its display or
                                // description keys. Changing either the destination or that name
                                // requires changing the other to the same text.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_SIGN_PRAMS"
                            }
                        }
                    },
                    new TaskTemplate()
                    {
                        TaskTemplateName = "WF_SYS_SIGN_PRAMS",
                        TaskTemplateDisplayName = "$$WF_SYS_SIGN_PARAMS_DisplayName",
                        TaskTemplateDescription = "$$WF_SYS_SIGN_PARAMS_Description",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        LogTaskAssignmentToUsersAndGroups = true,
                        TaskAssignedToRoles = "SIGN_START_WF",
                        TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERID@@",
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // Parameter form for the workflow creator, who is named in the
                            // assignment above alongside the SIGN_START_WF role. Apart from the
                            // creator field, fields fall into three categories. SUBJECT and
                            // MESSAGE form the first. NAME1, EMAIL1 and MOBILE1 form the second,
                            // where name and e-mail are required. NAME2, EMAIL2 and MOBILE2 form
                            // the third, where every field is optional. The trailing () invokes
                            // the lambda on the spot, so TaskFormDefinition receives the JSON
                            // string rather than a delegate.
                            var fields = new List<dvObjectProperty>
                            {
                                new dvObjectProperty()
                                {
                                    // This is the only field in the form with a user-list lookup,
                                    // FieldType "N", ReadOnly set explicitly, and no Category. Its
                                    // default value is the same @@WORKFLOW.CREATEDUSERID@@ token
                                    // used in the task assignment. The answer task later assigns
                                    // itself with @@SIGN.CREATOR@@, which is this field's name
                                    // wrapped in the same @@ markers.
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.CREATOR",
                                    FieldPrompt = "$$WF_SYS_SIGN_CREATOR",
                                    FieldDescription = "$$WF_SYS_SIGN_CREATOR_DESCRIPTION",
                                    FieldType = "N",
                                    FieldValueString = "@@WORKFLOW.CREATEDUSERID@@",
                                    FieldLookupType = dvFieldLookupType.UserList,
                                    MultiLine = false,
                                    Visible = true,
                                    ReadOnly = false,
                                    Required = true
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.SUBJECT",
                                    FieldPrompt = "$$WF_SYS_SIGN_SUBJECT",
                                    MultiLine = true,
                                    FieldType = "S",
                                    FieldValueString = "$$WF_SYS_SIGN_SUBJECT_DEFAULT @@OBJECT.OBJ.NAME@@",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS1 $$WF_SYS_SIGN_PARAMS_INFORMATION"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.MESSAGE",
                                    FieldPrompt = "$$WF_SYS_SIGN_MESSAGE",
                                    MultiLine = true,
                                    FieldType = "S",
                                    FieldValueString = "$$WF_SYS_SIGN_MESSAGE_DEFAULT @@OBJECT.OBJ.NAME@@",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS1 $$WF_SYS_SIGN_PARAMS_INFORMATION"
                                },
                                
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.NAME1",
                                    FieldPrompt = "$$WF_SYS_SIGN_NAME",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = true,
                                    Category = "&SYS2 $$WF_SYS_SIGN_PARAMS_SIGN1"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.EMAIL1",
                                    FieldPrompt = "$$WF_SYS_SIGN_MAIL",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = true,
                                    Category = "&SYS2 $$WF_SYS_SIGN_PARAMS_SIGN1"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.MOBILE1",
                                    FieldPrompt = "$$WF_SYS_SIGN_MOBILE",
                                    FieldDescription = "$$WF_SYS_SIGN_MOBILE_DESCRIPTION",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS2 $$WF_SYS_SIGN_PARAMS_SIGN1"
                                },

                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.NAME2",
                                    FieldPrompt = "$$WF_SYS_SIGN_NAME",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS3 $$WF_SYS_SIGN_PARAMS_SIGN2"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.EMAIL2",
                                    FieldPrompt = "$$WF_SYS_SIGN_MAIL",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS3 $$WF_SYS_SIGN_PARAMS_SIGN2"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.MOBILE2",
                                    FieldPrompt = "$$WF_SYS_SIGN_MOBILE",
                                    FieldDescription = "$$WF_SYS_SIGN_MOBILE_DESCRIPTION",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS3 $$WF_SYS_SIGN_PARAMS_SIGN2"
                                }
                            };


                            // ServiceStack's ToJson serializes the list into the string stored as
                            // the form definition. By this point the counters have advanced nine
                            // times, so the next lambda starts at 10.
                            return fields.ToJson();
                        })(),
                        TaskTransitions = new List<TaskTransitionTemplate>()
                        {
                            new TaskTransitionTemplate()
                            {
                                // The parameter task has only this default transition, so
                                // completing the form always leads to the init step.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_SIGN_INIT"
                            }
                        }
                    },
                    new TaskTemplate()
                    {
                        TaskTemplateName = "WF_SYS_SIGN_INIT",
                        TaskTemplateDisplayName = "$$WF_SYS_SIGN_INIT_DisplayName",
                        TaskTemplateDescription = "$$WF_SYS_SIGN_INIT_Description",
                        TaskTemplateType = dvTaskTemplateTypes.Auto,
                        IsAutoTaskWaitForCompleteTask = true,
                        TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERID@@",
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // Form of the automatic init task. Its four fields set only ID,
                            // position, name, prompt and type, which leaves Visible, Required,
                            // ReadOnly and Category at their defaults. The last field's name is
                            // this task's own name followed by .TASKRESULT, and the transitions
                            // below branch on a task result of "Failed".
                            var fields = new List<dvObjectProperty>
                            {
                                new dvObjectProperty()
                                {
                                    // SIGN.STATE recurs in the wait and answer forms under the
                                    // same name but gets a new FieldId each time: 10 here, 14 in
                                    // wait and 18 in answer. An ID therefore cannot be used to
                                    // match a same-named field across forms.
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.STATE",
                                    FieldPrompt = "$$WF_SYS_SIGN_STATE",
                                    FieldType = "S"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.PORTFOLIO",
                                    FieldPrompt = "$$WF_SYS_SIGN_PORTFOLIO",
                                    FieldType = "S"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.WORKFLOW",
                                    FieldPrompt = "$$WF_SYS_SIGN_WORKFLOW",
                                    FieldType = "S"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "WF_SYS_SIGN_INIT.TASKRESULT",
                                    FieldPrompt = "$$WF_SYS_SIGN_RESULT",
                                    FieldType = "S"
                                }
                            };

                            // Serialized after IDs 10–13 are used, which leaves both counters at
                            // 14 for the wait form.
                            return fields.ToJson();
                        })(),
                        TaskTransitions = new List<TaskTransitionTemplate>()
                        {
                            new TaskTransitionTemplate()
                            {
                                // This non-default transition applies to the result "Failed" and
                                // sends the flow straight to the answer step, skipping the wait
                                // step. The default transition below covers every other case by
                                // leading to WF_SYS_SIGN_WAIT. The answer step's NAME1 and NAME2
                                // fields are read-only, so on this path they show what the
                                // parameter form stored.
                                IsDefaultTransition = false,
                                TaskResult = "Failed",
                                DestinationTask = "WF_SYS_SIGN_ANSWER"
                            },
                            new TaskTransitionTemplate()
                            {
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_SIGN_WAIT"
                            }
                        }
                    },
                    new TaskTemplate()
                    {
                        TaskTemplateName = "WF_SYS_SIGN_WAIT",
                        TaskTemplateDisplayName = "$$WF_SYS_SIGN_WAIT_DisplayName",
                        TaskTemplateDescription = "$$WF_SYS_SIGN_WAIT_Description",
                        TaskTemplateType = dvTaskTemplateTypes.Auto,
                        IsAutoTaskWaitForCompleteTask = true,
                        TaskAssignedToUsersAndGroups = "@@WORKFLOW.CREATEDUSERID@@",
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // The wait task is automatic like init and is also set to wait for
                            // completion. Its form holds only the shared state field and the wait
                            // task's own TASKRESULT field, with IDs 14 and 15.
                            var fields = new List<dvObjectProperty>
                            {
                                new dvObjectProperty()
                                {
                                    // Carries the same name as init's state field but gets FieldId
                                    // 14, because the shared counter kept running after init's
                                    // form.
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.STATE",
                                    FieldPrompt = "$$WF_SYS_SIGN_STATE",
                                    FieldType = "S"
                                },                                

                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "WF_SYS_SIGN_WAIT.TASKRESULT",
                                    FieldPrompt = "$$WF_SYS_SIGN_RESULT",
                                    FieldType = "S"
                                }
                            };

                            // After this serialization both counters stand at 16, ready for the
                            // answer form.
                            return fields.ToJson();
                        })(),
                        TaskTransitions = new List<TaskTransitionTemplate>()
                        {
                            new TaskTransitionTemplate()
                            {
                                // Unlike init, the wait task has no "Failed" branch; its only
                                // transition is the default one. Both the normal path and init's
                                // failure path therefore meet at the answer task.
                                IsDefaultTransition = true,
                                DestinationTask = "WF_SYS_SIGN_ANSWER"
                            }
                        }
                    },
                    new TaskTemplate()
                    {
                        TaskTemplateName = "WF_SYS_SIGN_ANSWER",
                        TaskTemplateDisplayName = "$$WF_SYS_SIGN_ANSWER_DisplayName",
                        TaskTemplateDescription = "$$WF_SYS_SIGN_ANSWER_Description",
                        TaskTemplateType = dvTaskTemplateTypes.SingleUser,
                        LogTaskAssignmentToUsersAndGroups = true,
                        TaskAssignedToUsersAndGroups = "@@SIGN.CREATOR@@",
                        TaskFormType = dvTaskFormTypes.PropertyGrid,
                        TaskFormDefinition = new Func<string>(() =>
                        {
                            // Answer form for the user given by the @@SIGN.CREATOR@@ assignment
                            // above. The two signer names and the state are repeated as read-only,
                            // so earlier values are shown but cannot be changed here. The note
                            // field is the only editable one and is optional. Its name uses this
                            // task's own prefix instead of SIGN.
                            var fields = new List<dvObjectProperty>
                            {
                                new dvObjectProperty()
                                {
                                    // Reuses the parameter form's SIGN.NAME1 and SIGN.NAME2 names,
                                    // but with ReadOnly set and Required false, whereas NAME1 was
                                    // required there. The two fields take IDs 16 and 17.
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.NAME1",
                                    FieldPrompt = "$$WF_SYS_SIGN_NAME",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    ReadOnly = true,
                                    Category = "&SYS1 $$WF_SYS_SIGN_ANSWER_SIGN"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.NAME2",
                                    FieldPrompt = "$$WF_SYS_SIGN_NAME",
                                    MultiLine = false,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    ReadOnly = true,
                                    Category = "&SYS1 $$WF_SYS_SIGN_ANSWER_SIGN"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "SIGN.STATE",
                                    FieldPrompt = "$$WF_SYS_SIGN_STATE",
                                    MultiLine = true,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    ReadOnly = true,
                                    Category = "&SYS2 $$WF_SYS_SIGN_ANSWER_STATE"
                                },
                                new dvObjectProperty()
                                {
                                    FieldId = fieldIdCount++,
                                    Position = fieldPositionCount++,
                                    FieldName = "WF_SYS_SIGN_ANSWER.NOTE",
                                    FieldPrompt = "$$WF_SYS_SIGN_ANSWER_COMMENT",
                                    MultiLine = true,
                                    FieldType = "S",
                                    Visible = true,
                                    Required = false,
                                    Category = "&SYS3 $$WF_SYS_SIGN_ANSWER_NOTE"
                                }
                            };

                            // This is the last use of the counters: they end at 20 after IDs
                            // 16–19, and END has no form that would use more.
                            return fields.ToJson();
                        })(),
                        TaskTransitions = new List<TaskTransitionTemplate>()
                        {
                            new TaskTransitionTemplate()
                            {
                                // Completing the answer form moves the workflow to END, which has
                                // neither transitions nor a form, so the flow stops there.
                                IsDefaultTransition = true,
                                DestinationTask = "END"
                            }
                        }
                    },
                    new TaskTemplate()
                    {
                        TaskTemplateName = "END",
                        TaskTemplateDisplayName = "End",
                        TaskTemplateType = dvTaskTemplateTypes.End
                    }
                }
            };
        }
    }
}
