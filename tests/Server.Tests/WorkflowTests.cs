/*
 * Runs workflows end to end against the shared server host, with the workflow engine started once
 * per process on a background thread. Each test builds a model of task templates, saves and
 * registers it through the workflow admin API, creates a document reachable through a fresh access
 * rule, and starts the workflow on it. Because the engine works asynchronously, the tests poll
 * with WaitFor for up to about 30 seconds before checking the result. Results are read back both
 * through the service API and straight from the database with the host's Scalar. Most action tests
 * share one shape: START, then an automatic ACT task whose Post-state actions run, then END.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Contract.Operations.Workflow;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Contract.WorkflowModel;
using cyravik.Services.BackgroundTasks;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// Workflows through the real host with the workflow engine running: a model registered on an
    /// object type, started on a new object, its user task completed, the log, stopping; one model
    /// per workflow-action plug-in.
    /// </summary>
    [Collection("server")]
    public class WorkflowTests
    {
        /// <summary>
        /// Static, so every WorkflowTests instance in the process shares it; the lock keeps two
        /// constructors from both seeing _engineStarted as false and starting two engines.
        /// </summary>
        private static readonly object _engineLock = new object();
        /// <summary>
        /// Set only inside the lock and after the thread has started, and never reset, so the
        /// engine runs for the rest of the test process.
        /// </summary>
        private static bool _engineStarted;

        private readonly ServerHost _host;
        /// <summary>
        /// The administrator's session from this instance's own login; every request in the class
        /// sends it as SessionGuid.
        /// </summary>
        private readonly Guid _session;
        /// <summary>
        /// The administrator's user id, used as the start user of registrations, as the
        /// assigned-user filter and as the assignee of the built-in approval task.
        /// </summary>
        private readonly int _adminId;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in again and gets its own
        /// session; the host itself is shared through the "server" collection.
        /// </summary>
        public WorkflowTests(ServerHost host)
        {
            _host = host;
            var login = host.LoginAdministrator();
            _session = Guid.Parse(login.Usersession.Sessionguid);
            _adminId = login.Usersession.User;
            // Called by every constructor, but only the first call starts anything; later calls
            // return at the flag check.
            StartEngine();
        }

        /// <summary>The workflow background task as 044's StartBackgroundServices registers it (with its poller), on its own thread.</summary>
        private static void StartEngine()
        {
            lock (_engineLock)
            {
                // Later constructors return here, so the engine thread is never started twice.
                if (_engineStarted) return;
                var engine = new WorkflowBackgroundTask(true);
                // Initialize runs on the calling thread before the engine's thread starts, so the
                // thread only ever runs an initialised task.
                engine.Initialize();
                // IsBackground keeps this endless thread from holding the test process open once
                // the tests have finished.
                new Thread(engine.RunTaskInNewThread) { IsBackground = true, Name = "WorkflowBackgroundTask" }.Start();
                // If Initialize or Start throws, the flag stays false and the next constructor
                // tries again.
                _engineStarted = true;
            }
        }

        /// <summary>
        /// With next null the template gets no transitions at all, as the End tasks need; otherwise
        /// exactly one default transition to the named task. The params array becomes the task's
        /// action list, which is empty when no actions are passed.
        /// </summary>
        private static TaskTemplate Task(string name, dvTaskTemplateTypes type, string next, string assignedTo = null, params TaskActionTemplate[] actions)
        {
            // The display name is the template name, so task names such as "REVIEW" are what
            // GetTasks and the log report.
            return new TaskTemplate
            {
                TaskTemplateName = name,
                TaskTemplateDisplayName = name,
                TaskTemplateType = type,
                TaskAssignedToUsersAndGroups = assignedTo,
                TaskTransitions = next == null ? null : new List<TaskTransitionTemplate> { new TaskTransitionTemplate { IsDefaultTransition = true, DestinationTask = next } },
                TaskActions = actions.ToList()
            };
        }

        /// <summary>An action bound to the completion (Post state) of its task.</summary>
        private static TaskActionTemplate Action(string actionClass, params dvObjectProperty[] config)
        {
            // Every action built here runs when its task reaches the Post state, that is on
            // completion; for an Auto task that is as soon as the engine reaches it.
            return new TaskActionTemplate { TaskState = dvTaskState.Post, Enabled = true, ActionClass = actionClass, ActionConfig = config.ToList() };
        }

        /// <summary>
        /// S, B and N build config and value properties of the field types "S", "B" and "N",
        /// filling only the value field matching that type.
        /// </summary>
        private static dvObjectProperty S(string name, string value) => new dvObjectProperty { FieldName = name, FieldType = "S", FieldValueString = value };

        /// <summary>Saves a model through the workflow admin API and registers it for starting on documents by the administrator.</summary>
        private int SaveModel(params TaskTemplate[] tasks)
        {
            // "WF_" plus the first ten hex digits of a new guid, upper-cased, e.g.
            // "WF_3F2A9C01BE"; unique per call, so models of different tests never clash in the
            // shared database.
            string name = "WF_" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
            using (var client = _host.Client())
            {
                // The id of the saved model comes from the response, not from the request, which
                // carries only a new guid.
                var model = client.Send<WorkflowAdmin_SetWorkflowModelResponse>(new WorkflowAdmin_SetWorkflowModel
                {
                    SessionGuid = _session,
                    WorkflowModelEntry = new dtoWorkflowmodel { Name = name, Displayname = name, Enabled = true, Workflowmodelguid = Guid.NewGuid() },
                    WorkflowModel = new WorkflowTemplate { TaskTemplates = tasks.ToList() }
                }).WorkflowModel;
                // Without this Start registration for the administrator on type 3 objects the
                // start is refused, as WorkflowWithoutStartRegistrationIsRefused shows by deleting
                // it.
                client.Send<WorkflowAdmin_SetWorkflowModelRegistrationsResponse>(new WorkflowAdmin_SetWorkflowModelRegistrations
                {
                    SessionGuid = _session,
                    WorkflowModelRegistrations = new List<dtoWorkflowmodelregistration> { new dtoWorkflowmodelregistration { Workflowmodel = model.Workflowmodelid, Objecttype = 3, Startbyuser = _adminId, Registrationtype = dvWorkflowRegistrationType.Start } }
                });
                // Callers pass this id to StartWorkflow and to the model filters of GetWorkflows.
                return model.Workflowmodelid;
            }
        }

        /// <summary>
        /// A new document object (type 3); the administrators' group is granted an access rule on
        /// all documents (item field -101 "=" "*") with full rights first.
        /// </summary>
        private int CreateDocument()
        {
            // Each call adds a new access rule and assignment, named with a guid so repeated calls
            // never collide on the rule name.
            using (var client = _host.Client())
            {
                // The rule's single item matches every document; the response returns the rule
                // with the id the server gave it.
                var rules = client.Send<LocalAdmin_SetAccessRulesResponse>(new LocalAdmin_SetAccessRules
                {
                    SessionGuid = _session,
                    AccessRuleList = new List<dtoConstr> { new dtoConstr { Objecttype = 3, Constrainttype = "R", Constraintname = "Workflow documents " + Guid.NewGuid().ToString("N"), Systemreference = 1, Constritems = new List<dtoConstritems> { new dtoConstritems { Field = -101, Operator = "=", Value = "*" } } } }
                });
                // Single() throws unless exactly one rule came back, so a failed rule save stops
                // the test here rather than at the object save.
                client.Send<LocalAdmin_SetAccessRuleAssignmentsResponse>(new LocalAdmin_SetAccessRuleAssignments
                {
                    SessionGuid = _session,
                    AssignmentList = new List<dtoGroupsandrules> { new dtoGroupsandrules { Group = 3, Rule = rules.AccessRuleList.Single().Constrid, Objecttype = 3, Right = 16579071 } }
                });
                // The object id of the new document, used as the workflow object and in the SQL
                // checks.
                return client.Send<SetObjectResponse>(new SetObject { SessionGuid = _session, ObjectToSave = new dtoObjects { Objecttype = 3, Name = "Workflow " + Guid.NewGuid().ToString("N"), Systemreference = 1 } }).SavedObject.Objectid;
            }
        }

        /// <summary>
        /// Exactly one workflow object is passed, so Single() expects one started workflow and
        /// throws on none or more; the values become the workflow's starting values.
        /// </summary>
        private int Start(int modelId, int objectId, params dvObjectProperty[] values)
        {
            using (var client = _host.Client())
                return client.Send<StartWorkflowResponse>(new StartWorkflow { SessionGuid = _session, WorkflowModelId = modelId, WorkflowObjects = new List<WorkflowObject> { new WorkflowObject { ObjectId = objectId } }, WorkflowValues = values.ToList() }).WorkflowsStarted.Single().Workflowid;
        }

        /// <summary>
        /// Single() throws if the filter finds no workflow or more than one, so a wrong id fails
        /// loudly.
        /// </summary>
        private dtoWorkflow Workflow(int workflowId)
        {
            using (var client = _host.Client())
                return client.Send<GetWorkflowsResponse>(new GetWorkflows { SessionGuid = _session, FilterByWorkflowId = workflowId }).ResultList.Single();
        }

        private IList<dtoWorkflowlog> Log(int workflowId)
        {
            using (var client = _host.Client())
                return client.Send<GetWorkflowLogResponse>(new GetWorkflowLog { SessionGuid = _session, WorkflowId = workflowId }).ResultList;
        }

        /// <summary>
        /// Polls GetTasks until a task of this workflow shows up; only the first page of 100 tasks
        /// is searched.
        /// </summary>
        private dtoTask WaitForTask(int workflowId)
        {
            dtoTask task = null;
            WaitFor(() =>
            {
                using (var client = _host.Client())
                    task = client.Send<GetTasksResponse>(new GetTasks { SessionGuid = _session, PageSize = 100 }).ResultList.FirstOrDefault(t => t.Workflow == workflowId);
                return task != null;
            });
            // WaitFor returns quietly on timeout, so this assertion is what turns a task that
            // never appeared into a failure.
            Assert.NotNull(task);
            return task;
        }

        private void WaitForEnd(int workflowId)
        {
            // No assertion here: callers check IsRunning themselves after the wait, since WaitFor
            // gives up silently after its last try.
            WaitFor(() => Workflow(workflowId).IsRunning == 0);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // The condition is checked before each sleep, so a condition already true costs no
            // wait; at most 300 checks with 100 ms sleeps, about 30 seconds, and the loop ends
            // either way.
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// A model registered on documents, started on a new document: its user task waits for the
        /// administrator in GetTasks; a comment is logged, CompleteTask moves it on to the end and the task is then closed; the log shows each step.
        /// </summary>
        [Fact]
        public void StartedWorkflowWaitsForItsUserAndRunsToTheEndOnCompletion()
        {
            // START leads to REVIEW, a single-user task assigned to "Administrator", which leads
            // to END.
            int model = SaveModel(
                Task("START", dvTaskTemplateTypes.Start, "REVIEW"),
                Task("REVIEW", dvTaskTemplateTypes.SingleUser, "END", "Administrator"),
                Task("END", dvTaskTemplateTypes.End, null));
            int document = CreateDocument();

            int workflowId = Start(model, document);
            // The engine creates the REVIEW task asynchronously after the start, hence the wait.
            dtoTask task = WaitForTask(workflowId);
            Assert.Equal("REVIEW", task.Tasktemplate);
            // IsRunning is 1 while the workflow waits at its user task.
            Assert.Equal(1, Workflow(workflowId).IsRunning);

            using (var client = _host.Client())
            {
                // The task's workflow objects hold the document the workflow was started on.
                var open = client.Send<GetTaskResponse>(new GetTask { SessionGuid = _session, Taskid = task.Taskid });
                Assert.Equal(document, open.WorkflowObjects.Single().Objectid);
                // The comment is logged as a TaskCommented entry, checked at the end of the test.
                client.Send<CommentTaskResponse>(new CommentTask { SessionGuid = _session, Taskid = task.Taskid, Taskcomment = "looks fine" });
                // A task property named "<task>.Taskresult" sets the result, here
                // "REVIEW.Taskresult" = "OK", which the TaskCompleted log entry carries.
                client.Send<CompleteTaskResponse>(new CompleteTask { SessionGuid = _session, Taskid = task.Taskid, TaskProperties = new List<dvObjectProperty> { S("REVIEW.Taskresult", "OK") } });
                // A completed task is no longer open for anybody.
                var again = Assert.Throws<WebServiceException>(() => client.Send<CompleteTaskResponse>(new CompleteTask { SessionGuid = _session, Taskid = task.Taskid }));
                Assert.Equal("TaskNotFoundException", again.ErrorCode);
            }
            // After completion the engine moves through END on its own thread, so the test waits
            // for IsRunning to drop to 0.
            WaitForEnd(workflowId);

            Assert.Equal(0, Workflow(workflowId).IsRunning);
            var log = Log(workflowId);
            // The TaskStarted entries, in log order, give the path the workflow took: START,
            // REVIEW, END.
            Assert.Equal(new[] { "START", "REVIEW", "END" }, log.Where(l => l.Logentrytype == (int)dvTaskLogEntryType.TaskStarted).Select(l => l.Currenttask).ToArray());
            Assert.Contains(log, l => l.Logentrytype == (int)dvTaskLogEntryType.TaskCompleted && l.Currenttask == "REVIEW" && l.Taskresult == "OK");
            Assert.Contains(log, l => l.Logentrytype == (int)dvTaskLogEntryType.TaskCommented && l.Logmessage == "looks fine");
        }

        /// <summary>The workflow list applies the current task, error entry, assigned user, open/completed task and value filters.</summary>
        [Fact]
        public void WorkflowListAppliesItsFilters()
        {
            int model = SaveModel(
                Task("START", dvTaskTemplateTypes.Start, "REVIEW"),
                Task("REVIEW", dvTaskTemplateTypes.SingleUser, "END", "Administrator"),
                Task("END", dvTaskTemplateTypes.End, null));
            // The workflow value CUSTOMER = "ACME" is the one the value filters below look for;
            // waiting for the task ensures the current task is REVIEW when the filters run.
            WaitForTask(Start(model, CreateDocument(), S("CUSTOMER", "ACME")));
            // Sets the session and restricts every count to this test's model on the request
            // passed in, so workflows of other tests never enter the counts.
            Func<GetWorkflows, int> count = request =>
            {
                request.SessionGuid = _session;
                request.FilterByWorkflowModelId = new List<int> { model };
                using (var client = _host.Client())
                    return client.Send<GetWorkflowsResponse>(request).ResultList.Count;
            };

            // "view" finds the workflow at task "REVIEW", so the current-task filter is expected
            // to match part of the name and to ignore case; "unknown" matches nothing.
            Assert.Equal(1, count(new GetWorkflows { FilterByCurrentTask = "view" }));
            Assert.Equal(0, count(new GetWorkflows { FilterByCurrentTask = "unknown" }));
            Assert.Equal(0, count(new GetWorkflows { FilterByErrorEntryExists = true }));
            // The administrator's REVIEW task is still open, so the open filter finds one workflow
            // and the completed filter below finds none.
            Assert.Equal(1, count(new GetWorkflows { FilterByAssignedUser = new List<int> { _adminId }, OnlyOpenTasks = true }));
            Assert.Equal(0, count(new GetWorkflows { FilterByAssignedUser = new List<int> { _adminId }, OnlyCompletedTasks = true }));
            // The key is given as "customer" while the value was started as "CUSTOMER", so the key
            // match is expected to ignore case; the value must match, as the "OTHER" case shows.
            Assert.Equal(1, count(new GetWorkflows { FilterByWorkflowValues = new List<dtoWorkflowvalue> { new dtoWorkflowvalue { Itemkey = "customer", Itemvaluestring = "ACME" } } }));
            Assert.Equal(0, count(new GetWorkflows { FilterByWorkflowValues = new List<dtoWorkflowvalue> { new dtoWorkflowvalue { Itemkey = "customer", Itemvaluestring = "OTHER" } } }));
        }

        /// <summary>The workflow designer sees the eleven action plug-ins loaded from plugins/ and an action's configuration fields.</summary>
        [Fact]
        public void AdministrationListsTheLoadedActionsAndTheirConfiguration()
        {
            using (var client = _host.Client())
            {
                // Only the class names are kept; the count and name checks below work on them.
                var actions = client.Send<WorkflowAdmin_GetAvailableWorkflowActionsResponse>(new WorkflowAdmin_GetAvailableWorkflowActions { SessionGuid = _session }).AvailableActionsList.Select(a => a.WorkflowActionClass).ToList();
                // The configuration fields the designer shows for RunTaskAction.
                var config = client.Send<WorkflowAdmin_GetWorkflowActionConfigurationResponse>(new WorkflowAdmin_GetWorkflowActionConfiguration { SessionGuid = _session, ActionClassName = "cyravik.Workflow.RunTaskAction" }).PropertiesList;

                // Exactly eleven loaded action classes carry the "cyravik.Workflow." prefix;
                // others without it are not counted.
                Assert.Equal(11, actions.Count(a => a.StartsWith("cyravik.Workflow.")));
                Assert.Contains("cyravik.Workflow.WordBookmarkReplacementAction", actions);
                // Sorted so the check does not depend on the order the server lists the fields in.
                Assert.Equal(new[] { "ProcessArgs", "ProcessFilename", "ProcessWait" }, config.Select(c => c.FieldName).OrderBy(n => n).ToArray());
            }
        }

        /// <summary>A model the user has no start registration for is refused.</summary>
        [Fact]
        public void WorkflowWithoutStartRegistrationIsRefused()
        {
            // SaveModel registers the model for the administrator, so the registrations are
            // removed next.
            int model = SaveModel(Task("START", dvTaskTemplateTypes.Start, "END"), Task("END", dvTaskTemplateTypes.End, null));
            int document = CreateDocument();
            // Every registration of this model, looked up by model id, is deleted, leaving the
            // administrator no way to start it.
            using (var client = _host.Client())
                client.Send<WorkflowAdmin_DeleteWorkflowModelRegistrationsResponse>(new WorkflowAdmin_DeleteWorkflowModelRegistrations
                {
                    SessionGuid = _session,
                    WorkflowModelRegistrationIds = client.Send<WorkflowAdmin_GetWorkflowModelRegistrationsResponse>(new WorkflowAdmin_GetWorkflowModelRegistrations { SessionGuid = _session, WorkflowModelIds = new List<int> { model } }).ResultList.Select(r => r.Workflowmodelregistrationid).ToList()
                });

            var error = Assert.Throws<WebServiceException>(() => Start(model, document));
            // The refusal reaches the client as a WebServiceException with this error code.
            Assert.Equal("WorkflowRuntimeException", error.ErrorCode);
        }

        /// <summary>StopWorkflow ends a running workflow at its user task and logs the comment.</summary>
        [Fact]
        public void StopWorkflowEndsARunningWorkflow()
        {
            int model = SaveModel(
                Task("START", dvTaskTemplateTypes.Start, "REVIEW"),
                Task("REVIEW", dvTaskTemplateTypes.SingleUser, "END", "Administrator"),
                Task("END", dvTaskTemplateTypes.End, null));
            // The workflow must be waiting at REVIEW before it is stopped, hence the wait for its
            // task.
            int workflowId = Start(model, CreateDocument());
            WaitForTask(workflowId);

            using (var client = _host.Client())
            {
                // TerminationComment is what the WorkflowStopped log entry carries.
                var stopped = client.Send<StopWorkflowResponse>(new StopWorkflow { SessionGuid = _session, WorkflowsToStop = new List<WorkflowToStop> { new WorkflowToStop { WorkflowId = workflowId, TerminationComment = "no longer needed" } } });
                // The response lists the ids actually stopped, here just the one.
                Assert.Equal(new[] { workflowId }, stopped.WorkflowIds.ToArray());
                // Stopping removes the open REVIEW task from the task list.
                Assert.DoesNotContain(client.Send<GetTasksResponse>(new GetTasks { SessionGuid = _session, PageSize = 100 }).ResultList, t => t.Workflow == workflowId);
            }
            Assert.Equal(0, Workflow(workflowId).IsRunning);
            Assert.Contains(Log(workflowId), l => l.Logentrytype == (int)dvTaskLogEntryType.WorkflowStopped && l.Logmessage == "no longer needed");
        }

        private static dvObjectProperty B(string name, bool value) => new dvObjectProperty { FieldName = name, FieldType = "B", FieldValueBool = value };

        private static dvObjectProperty N(string name, int value) => new dvObjectProperty { FieldName = name, FieldType = "N", FieldValueNumeric = value };

        /// <summary>A model whose automatic task runs the actions, started on a new document and run to its end; returns the workflow id.</summary>
        private int RunActions(int document, dvObjectProperty[] values, params TaskActionTemplate[] actions)
        {
            // ACT is an Auto task, so the engine runs its actions without a user and then goes on
            // to END.
            int model = SaveModel(
                Task("START", dvTaskTemplateTypes.Start, "ACT"),
                Task("ACT", dvTaskTemplateTypes.Auto, "END", null, actions),
                Task("END", dvTaskTemplateTypes.End, null));
            int workflowId = Start(model, document, values);
            WaitForEnd(workflowId);
            // Tests whose action fails also pass this check, so a faulted action is expected to
            // leave the workflow not running as well.
            Assert.Equal(0, Workflow(workflowId).IsRunning);
            return workflowId;
        }

        /// <summary>
        /// Reads a workflow value straight from the table; the key is compared with upper(itemkey),
        /// so callers pass keys in upper case such as "GREETING". The column name is put into the
        /// SQL text, the rest is bound.
        /// </summary>
        private object WorkflowValue(int workflowId, string key, string column)
        {
            return _host.Scalar("select " + column + " from dwadmin.workflowvalue where workflow = @p0 and upper(itemkey) = @p1", workflowId, key);
        }

        /// <summary>011: the workflow's object gets its delete flag.</summary>
        [Fact]
        public void SetDeleteFlagActionFlagsTheObject()
        {
            int document = CreateDocument();
            // DeleteFlagValue true with a reason, acting on the workflow's only object, the new
            // document.
            RunActions(document, new dvObjectProperty[0], Action("cyravik.Workflow.SetDeleteFlagAction", B("DeleteFlagValue", true), S("DeleteReason", "Test")));

            // Only a non-zero flag is checked, not a particular value.
            Assert.NotEqual(0, Convert.ToInt32(_host.Scalar("select deleteflag from dwadmin.objects where objectid = @p0", document)));
        }

        /// <summary>028: a workflow value computed from another one.</summary>
        [Fact]
        public void SetWorkflowValueActionComputesAValue()
        {
            // A starts as the number 21; "##A##" in the expression is replaced by A's value, so
            // "21 * 2" gives 42, stored as the numeric value RESULT.
            int workflowId = RunActions(CreateDocument(), new[] { N("A", 21) }, Action("cyravik.Workflow.SetWorkflowValueAction", S("FieldName", "RESULT"), S("FieldValue", "##A## * 2")));

            using (var client = _host.Client())
                Assert.Equal(42, client.Send<GetWorkflowValuesResponse>(new GetWorkflowValues { SessionGuid = _session, FilterByWorkflowId = workflowId }).ResultList.Single(v => v.Itemkey == "RESULT").Itemvaluenumeric);
        }

        /// <summary>029: a property of the workflow's object is updated.</summary>
        [Fact]
        public void PropertyUpdateActionUpdatesTheObject()
        {
            int document = CreateDocument();
            // ObjectIndex 0 picks the first workflow object, the document; the attribute string
            // sets its name.
            RunActions(document, new dvObjectProperty[0], Action("cyravik.Workflow.PropertyUpdateAction", N("ObjectIndex", 0), S("PropertyUpdateAttributesString", "obj.Name=\"Updated by workflow\"")));

            Assert.Equal("Updated by workflow", _host.Scalar("select name from dwadmin.objects where objectid = @p0", document));
        }

        /// <summary>018: an inline IronPython script changes a workflow value.</summary>
        [Fact]
        public void ScriptActionChangesAWorkflowValue()
        {
            // Reads the GREETING value from the action host, appends " world" and writes it back,
            // so "hello" becomes "hello world"; the newline separates the two statements.
            string script = "v = workflowActionHost.WorkflowValues['GREETING']\nv.FieldValueString = v.FieldValueString + ' world'\n";
            int workflowId = RunActions(CreateDocument(), new[] { S("GREETING", "hello") }, Action("cyravik.Workflow.ScriptAction", S("ScriptCodePy", script)));

            // The changed value reaches the database, which shows the script's change is saved
            // with the workflow values.
            Assert.Equal("hello world", WorkflowValue(workflowId, "GREETING", "itemvaluestring"));
        }

        /// <summary>018: an inline C# script (through the CS-Script stand-in) changes a workflow value.</summary>
        [Fact]
        public void ScriptActionRunsInlineCSharp()
        {
            // The script is a class implementing IWorkflowAction: the host is handed in through
            // the WorkflowActionHost property, and RunAction sets GREETING and reports success.
            string script = "using cyravik.Contract.Plugins.WorkflowActionPlugin;\n" +
                "public class SetGreeting : IWorkflowAction {\n" +
                "  public IWorkflowActionHost WorkflowActionHost { get; set; }\n" +
                "  public WorkflowActionResult RunAction() { WorkflowActionHost.WorkflowValues[\"GREETING\"].FieldValueString = \"from C#\"; return WorkflowActionResult.Success; }\n" +
                "}\n";
            int workflowId = RunActions(CreateDocument(), new[] { S("GREETING", "hello") }, Action("cyravik.Workflow.ScriptAction", S("ScriptCodeCs", script)));

            Assert.Equal("from C#", WorkflowValue(workflowId, "GREETING", "itemvaluestring"));
        }

        /// <summary>018: a script file of another extension than py or cs is not run and fails its task.</summary>
        [Fact]
        public void ScriptActionFailsOnAFileOfAnotherExtension()
        {
            // A .txt file holding valid Python, so the failure can only come from its extension.
            string file = System.IO.Path.Combine(_host.BaseFolder, Guid.NewGuid().ToString("N") + ".txt");
            System.IO.File.WriteAllText(file, "x = 1\n");
            int workflowId = RunActions(CreateDocument(), new dvObjectProperty[0], Action("cyravik.Workflow.ScriptAction", S("ScriptFile", file)));

            // The error entry names the file, and the workflow still reaches its end through
            // RunActions.
            Assert.Contains(Log(workflowId), l => l.Logentrytype == (int)dvTaskLogEntryType.Error && l.Logmessage.Contains(System.IO.Path.GetFileName(file)));
        }

        /// <summary>026: a process is started on the server.</summary>
        [Fact]
        public void RunTaskActionStartsAProcess()
        {
            // A fresh path inside the host's folder that does not exist before the action runs.
            string file = System.IO.Path.Combine(_host.BaseFolder, Guid.NewGuid().ToString("N"));
            // ProcessWait true makes the action wait for touch to exit, so the file is there by
            // the time the workflow has ended.
            RunActions(CreateDocument(), new dvObjectProperty[0], Action("cyravik.Workflow.RunTaskAction", S("ProcessFilename", "/bin/touch"), S("ProcessArgs", file), B("ProcessWait", true)));

            Assert.True(System.IO.File.Exists(file));
        }

        /// <summary>A failing action (a missing program) faults its task: the workflow log shows the action's message as an error.</summary>
        [Fact]
        public void FailingActionLogsItsErrorInTheWorkflow()
        {
            // A program path that does not exist, so starting the process fails inside the action.
            int workflowId = RunActions(CreateDocument(), new dvObjectProperty[0], Action("cyravik.Workflow.RunTaskAction", S("ProcessFilename", "/nonexistent/program")));

            // The action's message, which names the program, shows up as an Error entry in the
            // workflow log.
            Assert.Contains(Log(workflowId), l => l.Logentrytype == (int)dvTaskLogEntryType.Error && l.Logmessage.Contains("/nonexistent/program"));
        }

        /// <summary>An imported registration whose start user the import does not list, or lists without a match on the target, is not imported; the model is.</summary>
        [Fact]
        public void ImportSkipsARegistrationOfAnUnmappedUser()
        {
            string name = "WF_" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
            // The import holds one model with the export-side id int.MaxValue and two Start
            // registrations: one by start user int.MaxValue, not in ReferencedUsersList, and one
            // by int.MaxValue - 1, listed under a name with a guid in it that no user on the
            // target has.
            using (var client = _host.Client())
                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization
                {
                    SessionGuid = _session,
                    SystemReferenceId = 1,
                    ServerCustomization = new dtoServerCustomization
                    {
                        ReferencedUsersList = new List<dtoObjectsBase> { new dtoObjectsBase { Objectid = int.MaxValue - 1, Objecttype = 1, Name = "Nobody " + name } },
                        WorkflowModel = new List<dtoServerCustomizationWorkflows> { new dtoServerCustomizationWorkflows { WorkflowModel = new dtoWorkflowmodel { Workflowmodelid = int.MaxValue, Name = name, Displayname = name, Enabled = true, Workflowmodelguid = Guid.NewGuid() }, WorkflowTemplate = new WorkflowTemplate { TaskTemplates = new List<TaskTemplate> { Task("START", dvTaskTemplateTypes.Start, "END"), Task("END", dvTaskTemplateTypes.End, null) } } } },
                        WorkflowModelRegistrations = new List<dtoWorkflowmodelregistration>
                        {
                            new dtoWorkflowmodelregistration { Workflowmodel = int.MaxValue, Startbyuser = int.MaxValue, Startbyrole = "*", Registrationtype = dvWorkflowRegistrationType.Start },
                            new dtoWorkflowmodelregistration { Workflowmodel = int.MaxValue, Startbyuser = int.MaxValue - 1, Startbyrole = "*", Registrationtype = dvWorkflowRegistrationType.Start }
                        }
                    }
                });

            // Looked up by name, since the import gives the model an id of its own; its presence
            // shows the model was imported.
            object model = _host.Scalar("select workflowmodelid from dwadmin.workflowmodel where name = @p0", name);
            Assert.NotNull(model);
            // Both registrations were dropped, as neither start user could be mapped.
            Assert.Equal(0L, _host.Scalar("select count(*) from dwadmin.workflowmodelregistration where workflowmodel = @p0", model));
        }

        /// <summary>A model imported again keeps its one registration by a group without a start role: the import does not fail on the registration already there.</summary>
        [Fact]
        public void ImportAgainKeepsARegistrationOfAGroupWithoutARole()
        {
            string name = "WF_" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
            var customization = new dtoServerCustomization
            {
                ReferencedUsersList = new List<dtoObjectsBase> { new dtoObjectsBase { Objectid = 3, Objecttype = 2, Name = (string)_host.Scalar("select name from dwadmin.objects where objectid = 3") } },
                WorkflowModel = new List<dtoServerCustomizationWorkflows> { new dtoServerCustomizationWorkflows { WorkflowModel = new dtoWorkflowmodel { Workflowmodelid = int.MaxValue, Name = name, Displayname = name, Enabled = true, Workflowmodelguid = Guid.NewGuid() }, WorkflowTemplate = new WorkflowTemplate { TaskTemplates = new List<TaskTemplate> { Task("START", dvTaskTemplateTypes.Start, "END"), Task("END", dvTaskTemplateTypes.End, null) } } } },
                WorkflowModelRegistrations = new List<dtoWorkflowmodelregistration> { new dtoWorkflowmodelregistration { Workflowmodel = int.MaxValue, Startbygroup = 3, Registrationtype = dvWorkflowRegistrationType.Start } }
            };
            using (var client = _host.Client())
            {
                // The same customization is imported twice; the second import meets the
                // registration the first one created.
                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization { SessionGuid = _session, SystemReferenceId = 1, ServerCustomization = customization });
                client.Send<Admin_SetSystemCustomizationResponse>(new Admin_SetSystemCustomization { SessionGuid = _session, SystemReferenceId = 1, ServerCustomization = customization });
            }

            // Exactly one registration by group 3 remains for the model: the second import neither
            // failed nor added a copy.
            Assert.Equal(1L, _host.Scalar("select count(*) from dwadmin.workflowmodelregistration r join dwadmin.workflowmodel m on m.workflowmodelid = r.workflowmodel where m.name = @p0 and r.startbygroup = 3", name));
        }

        /// <summary>An export of two registered systems lists a model's registration once.</summary>
        [Fact]
        public void ExportOfTwoSystemsListsARegistrationOnce()
        {
            int modelId = SaveModel(Task("START", dvTaskTemplateTypes.Start, "END"), Task("END", dvTaskTemplateTypes.End, null));
            using (var client = _host.Client())
            {
                // A second system, disabled as the licence allows one enabled system.
                if (client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = _session }).SystemsList.Count < 2)
                    client.Send<Admin_SetRegisteredSystemResponse>(new Admin_SetRegisteredSystem { SessionGuid = _session, RegisteredSystem = new dtoRegisteredsystems { Systemname = "Export second system", Systemstatus = 1, Defaultpassword = "Initial!Passw0rd", Defaultculture = "en", Objectlogdbaddress = System.IO.Path.Combine(_host.BaseFolder, "objectlog2") } });
                // All registered systems, used as the export's system filter.
                var systems = client.Send<RegisteredSystemsResponse>(new RegisteredSystems { SessionGuid = _session }).SystemsList.Select(x => x.Systemreferenceid).ToList();
                // The test needs at least two systems, one created above if missing.
                Assert.True(systems.Count > 1);

                // The export is limited to this test's model, so only its registrations are looked
                // at.
                var customization = client.Send<Admin_GetSystemCustomizationResponse>(new Admin_GetSystemCustomization { SessionGuid = _session, FilterByRegisteredSystemIds = systems, FilterByWorkflowIds = new List<int> { modelId } }).ServerCustomization;
                // With two systems in the filter the registration must still appear exactly once.
                Assert.Single(customization.WorkflowModelRegistrations, r => r.Workflowmodel == modelId);
            }
        }

        /// <summary>012: a second workflow is started on the same object.</summary>
        [Fact]
        public void StartWorkflowActionStartsASecondWorkflow()
        {
            int second = SaveModel(Task("START", dvTaskTemplateTypes.Start, "END"), Task("END", dvTaskTemplateTypes.End, null));
            string secondName;
            // The generated name of the second model, since StartWorkflowAction refers to a model
            // by name.
            using (var client = _host.Client())
                secondName = client.Send<WorkflowAdmin_GetWorkflowModelEntriesResponse>(new WorkflowAdmin_GetWorkflowModelEntries { SessionGuid = _session, FilterByWorkflowModelId = second }).ResultList.Single().Name;
            int document = CreateDocument();
            // The action starts the second model on the document of the first workflow.
            RunActions(document, new dvObjectProperty[0], Action("cyravik.Workflow.StartWorkflowAction", S("WorkflowName", secondName)));

            // Exactly one workflow of the second model exists on this document.
            using (var client = _host.Client())
                Assert.Single(client.Send<GetWorkflowsResponse>(new GetWorkflows { SessionGuid = _session, FilterByObjectId = document, FilterByWorkflowModelId = new List<int> { second } }).ResultList);
        }

        /// <summary>043: a value selected over ODBC (Debian's PostgreSQL driver) becomes a workflow value and is written back by the update.</summary>
        [Fact]
        public void OdbcActionSelectsAndUpdatesATable()
        {
            // A table name unique to the test, in the host's own database.
            string table = "wf_odbc_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Scalar runs both statements; one row with id 1, code "abc" and copy NULL.
            _host.Scalar("create table " + table + " (id int, code varchar(20), copy varchar(20)); insert into " + table + " values (1, 'abc', null)");
            // The ODBC connection points at the same PostgreSQL database the host uses, so the
            // test can read the table directly afterwards.
            string connection = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=" + _host.DatabaseName + ";Uid=cyravik;Pwd=cyravik;";

            // The select stores column "code" as the workflow value CODE; the update then uses
            // "##CODE##", so copy gets "abc".
            int workflowId = RunActions(CreateDocument(), new dvObjectProperty[0], Action("cyravik.Workflow.OdbcAction",
                S("ConnectionString", connection), S("SelectStatement", "select code from " + table + " where id = 1"), S("UpdateStatement", "update " + table + " set copy = ##CODE## where id = 1")));

            // The selected value is saved with the workflow's values.
            Assert.Equal("abc", WorkflowValue(workflowId, "CODE", "itemvaluestring"));
            // The update wrote the selected value back into the row.
            Assert.Equal("abc", _host.Scalar("select copy from " + table + " where id = 1"));
        }

        /// <summary>043: an empty workflow value is bound as NULL, and the placeholder after it keeps its own value.</summary>
        [Fact]
        public void OdbcActionBindsAnEmptyValueAsNull()
        {
            string table = "wf_odbc_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Two rows, both with copy "old", so a wrong row or a lost value shows.
            _host.Scalar("create table " + table + " (id int, copy varchar(20)); insert into " + table + " values (1, 'old'), (2, 'old')");
            string connection = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=" + _host.DatabaseName + ";Uid=cyravik;Pwd=cyravik;";

            // NOTE is an empty string and ROW the number 2; the update binds NOTE as NULL and ROW
            // as 2, so only row 2 changes.
            RunActions(CreateDocument(), new[] { S("NOTE", ""), N("ROW", 2) }, Action("cyravik.Workflow.OdbcAction",
                S("ConnectionString", connection), S("UpdateStatement", "update " + table + " set copy = ##NOTE## where id = ##ROW##")));

            // Row 2 got NULL from the empty NOTE value.
            Assert.Null(_host.Scalar("select copy from " + table + " where id = 2"));
            // Row 1 is untouched, so ROW kept its own value 2 after the empty NOTE before it.
            Assert.Equal("old", _host.Scalar("select copy from " + table + " where id = 1"));
        }

        /// <summary>020: a mail is delivered over SMTP (MailKit) to a catcher on this machine.</summary>
        [Fact]
        public void EmailActionDeliversAMail()
        {
            // Port 0 lets the system pick a free port on the loopback address.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // The catcher waits for a connection on a pool thread before the workflow starts, so
            // the action's connection is accepted.
            var received = System.Threading.Tasks.Task.Run(() => CatchOneMail(listener));

            // Plain SMTP to the catcher's port with no encryption, so the catcher can read the
            // conversation as text.
            RunActions(CreateDocument(), new dvObjectProperty[0], Action("cyravik.Workflow.EmailAction",
                S("MailProvider", "SMTP"), S("SmtpHost", "127.0.0.1"), N("SmtpPort", port), S("SmtpSecurity", "No_Encryption"),
                S("FromAddress", "workflow@example.test"), S("ToAddress", "reviewer@example.test"), S("Subject", "Workflow mail"), S("Body", "Please review.")));
            // The workflow has ended by now; stopping the listener refuses further connections,
            // while a connection already accepted keeps running.
            listener.Stop();

            // Gives the catcher up to 10 seconds to finish its session.
            Assert.True(received.Wait(10000));
            // The recipient appears in the RCPT command the client sent.
            Assert.Contains("RCPT TO:<reviewer@example.test>", received.Result);
            Assert.Contains("Subject: Workflow mail", received.Result);
        }

        /// <summary>A minimal SMTP server for one session: every command is accepted, the whole conversation returned.</summary>
        private static string CatchOneMail(System.Net.Sockets.TcpListener listener)
        {
            // Accepts exactly one connection and records the client's side of the conversation.
            var text = new System.Text.StringBuilder();
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new System.IO.StreamReader(stream))
            using (var writer = new System.IO.StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true })
            {
                // The server greets first; an SMTP client waits for this 220 line before its first
                // command.
                writer.WriteLine("220 localhost ESMTP");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    text.AppendLine(line);
                    // Upper-cased so "quit" or "data" in any case is recognised.
                    string command = line.ToUpperInvariant();
                    // QUIT gets its 221 reply and ends the session.
                    if (command.StartsWith("QUIT")) { writer.WriteLine("221 Bye"); break; }
                    if (command.StartsWith("DATA"))
                    {
                        // After 354 the message lines are read until a line holding only ".", the
                        // end of the message; headers such as "Subject:" are recorded with the
                        // body.
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        while ((line = reader.ReadLine()) != null && line != ".")
                            text.AppendLine(line);
                        // The 250 after the message tells the client the mail was accepted.
                        writer.WriteLine("250 OK");
                    }
                    else
                        writer.WriteLine("250 OK");
                }
            }
            // Only lines the client sent are returned; the server's replies are not in the text.
            return text.ToString();
        }

        /// <summary>Uploads a version of the document as the clients do (SetVersion, then /fileupload?guid=); returns its version id.</summary>
        private int UploadVersion(int document, string fileName, byte[] content)
        {
            // SetVersion announces a new version of the document and returns the guid its upload
            // must carry.
            string guid;
            using (var client = _host.Client())
                guid = client.Send<SetVersionResponse>(new SetVersion { SessionGuid = _session, ObjectId = document, VersionOriginalFilename = fileName, VersionComment = "workflow" }).DocUploadGuid;
            // A guid in front of the name keeps files of different tests apart, while the name
            // keeps its extension.
            string file = System.IO.Path.Combine(_host.BaseFolder, Guid.NewGuid().ToString("N") + "_" + fileName);
            System.IO.File.WriteAllBytes(file, content);
            // UploadFile sends the file as a multipart POST, as /fileupload expects.
            using (var web = new System.Net.WebClient())
                web.UploadFile(_host.BaseUrl + "/fileupload?guid=" + guid, "POST", file);
            object id = null;
            // The upload is stored asynchronously, so the test polls until the document has a
            // version and takes the highest id.
            WaitFor(() => (id = _host.Scalar("select max(versionid) from dwadmin.versions where object = @p0", document)) != null);
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Giving VersionId makes the workflow act on that version rather than on the document
        /// alone.
        /// </summary>
        private int StartOnVersion(int modelId, int document, int version)
        {
            using (var client = _host.Client())
                return client.Send<StartWorkflowResponse>(new StartWorkflow { SessionGuid = _session, WorkflowModelId = modelId, WorkflowObjects = new List<WorkflowObject> { new WorkflowObject { ObjectId = document, VersionId = version } } }).WorkflowsStarted.Single().Workflowid;
        }

        private int RunActionsOnVersion(int document, int version, params TaskActionTemplate[] actions)
        {
            // The same START, ACT, END model as RunActions, started on a version and with no
            // workflow values.
            int model = SaveModel(
                Task("START", dvTaskTemplateTypes.Start, "ACT"),
                Task("ACT", dvTaskTemplateTypes.Auto, "END", null, actions),
                Task("END", dvTaskTemplateTypes.End, null));
            int workflowId = StartOnVersion(model, document, version);
            WaitForEnd(workflowId);
            Assert.Equal(0, Workflow(workflowId).IsRunning);
            return workflowId;
        }

        /// <summary>021: the workflow's document version is approved.</summary>
        [Fact]
        public void SetApprovalStatusActionApprovesTheVersion()
        {
            int document = CreateDocument();
            int version = UploadVersion(document, "note.txt", System.Text.Encoding.UTF8.GetBytes("approve me"));
            // The new status is passed as the integer value of dvVersionStatus.Approved.
            RunActionsOnVersion(document, version, Action("cyravik.Workflow.SetApprovalStatusAction", N("NewApprovalStatus", (int)dvVersionStatus.Approved)));

            Assert.Equal((int)dvVersionStatus.Approved, Convert.ToInt32(_host.Scalar("select versionstatus from dwadmin.versions where versionid = @p0", version)));
        }

        /// <summary>A one-page PDF with its cross-reference table.</summary>
        private static byte[] OnePagePdf()
        {
            // A catalog, a page tree with one kid, one 595 by 842 page and an empty content
            // stream, numbered 1 to 4 in this order.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << >> /Contents 4 0 R >>",
                "<< /Length 0 >>\nstream\n\nendstream"
            };
            // Every character is ASCII, so the builder's length is also the byte offset in the
            // final file.
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                // Each object's offset is taken before it is written, for its entry in the
                // cross-reference table.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            // Where the xref section starts, written after startxref in the trailer.
            int xref = pdf.Length;
            // Objects.Length + 1 entries, 5 here: the free entry for object 0 first, then one per
            // object.
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            // The trailer gives the entry count and object 1 as the document root.
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // ASCII matches the offsets counted above, one byte per character.
            return System.Text.Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>046: the workflow's log is appended to the PDF as a new version.</summary>
        [Fact]
        public void AppendWorkflowLogActionAddsTheLogToThePdf()
        {
            int document = CreateDocument();
            int version = UploadVersion(document, "report.pdf", OnePagePdf());
            // The action adds a new version instead of changing the uploaded one.
            RunActionsOnVersion(document, version, Action("cyravik.Workflow.AppendWorkflowLogAction", S("HeaderText", "Workflow log")));

            object newVersion = null;
            // The new version's id is above the uploaded one; the test polls for it.
            WaitFor(() => (newVersion = _host.Scalar("select max(versionid) from dwadmin.versions where object = @p0 and versionid > @p1", document, version)) != null);
            Assert.NotNull(newVersion);
            Assert.Equal("pdf", ((string)_host.Scalar("select fileextension from dwadmin.versions where versionid = @p0", newVersion)).ToLowerInvariant());
            // The new PDF is larger than the one-page original, as the log has been added.
            Assert.True(Convert.ToInt32(_host.Scalar("select filesize from dwadmin.versions where versionid = @p0", newVersion)) > OnePagePdf().Length);
        }

        /// <summary>046: the header text of the appended log is drawn in the configured colour and size.</summary>
        [Fact]
        public void AppendWorkflowLogActionDrawsTheHeaderInItsColourAndSize()
        {
            int document = CreateDocument();
            int version = UploadVersion(document, "report.pdf", OnePagePdf());
            // Red header text in size 20; the drawing commands are checked below.
            RunActionsOnVersion(document, version, Action("cyravik.Workflow.AppendWorkflowLogAction", S("HeaderText", "Workflow log"), S("HeaderTextColor", "#FF0000"), N("HeaderTextSize", 20)));

            // Polls for the version the action added after the uploaded one.
            object newVersion = null;
            WaitFor(() => (newVersion = _host.Scalar("select max(versionid) from dwadmin.versions where object = @p0 and versionid > @p1", document, version)) != null);
            Assert.NotNull(newVersion);
            byte[] content;
            // The document is fetched by POSTing the GetDocument request as JSON to the service's
            // JSON reply endpoint.
            using (var web = new System.Net.WebClient())
            {
                web.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                content = web.UploadData(_host.BaseUrl + "/json/reply/GetDocument", "POST", System.Text.Encoding.UTF8.GetBytes(new GetDocument { SessionGuid = _session, VersionId = Convert.ToInt32(newVersion), DownloadAsAttachment = true }.ToJson()));
            }
            // The content of the page at index 1 of the downloaded PDF is inspected.
            var page = new Mivoza.Pdf.PdfFixedDocument(new System.IO.MemoryStream(content)).Pages[1];
            var contents = page.CosDictionary["/Contents"];
            // Contents can be a single stream or an array of streams; parts is null in the first
            // case.
            var parts = contents as Mivoza.Pdf.Core.Cos.PdfCosArray;
            string drawn = "";
            // With an array every part is decoded in turn; otherwise the loop runs once on the
            // single stream. Code page 28591 maps each byte to one character, so the operators
            // come through unchanged.
            for (int i = 0; i < (parts != null ? parts.Length : 1); i++)
                using (var reader = new System.IO.StreamReader(((Mivoza.Pdf.Core.Cos.PdfCosStream)(parts != null ? parts[i] : contents)).DecodedStream, System.Text.Encoding.GetEncoding(28591)))
                    drawn += reader.ReadToEnd();
            // Red fill, then the header shown in a 20 pt font, with no other text between.
            Assert.Matches(@"1 0 0 sc\s[^\[]*/F\d+ 20 Tf\s\[\(Workflow log\)\] TJ", drawn);
        }

        /// <summary>A .docx whose only paragraph holds the bookmark CUSTOMER around the text "placeholder".</summary>
        private static byte[] DocxWithBookmark()
        {
            // The package is built in memory and returned as bytes.
            using (var stream = new System.IO.MemoryStream())
            {
                // The inner using ends before ToArray, so the package is saved into the stream
                // first.
                using (var doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    var main = doc.AddMainDocumentPart();
                    // One paragraph: "Dear ", then the CUSTOMER bookmark around a run holding
                    // "placeholder"; its InnerText is "Dear placeholder".
                    main.Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new DocumentFormat.OpenXml.Wordprocessing.Body(
                        new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                            new DocumentFormat.OpenXml.Wordprocessing.Run(new DocumentFormat.OpenXml.Wordprocessing.Text("Dear ")),
                            new DocumentFormat.OpenXml.Wordprocessing.BookmarkStart { Name = "CUSTOMER", Id = "1" },
                            new DocumentFormat.OpenXml.Wordprocessing.Run(new DocumentFormat.OpenXml.Wordprocessing.Text("placeholder")),
                            new DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd { Id = "1" })));
                }
                return stream.ToArray();
            }
        }

        /// <summary>041: the bookmarks of the Word document are filled from the workflow values in a new version (brarenia.DocumentWorker stand-in).</summary>
        [Fact]
        public void WordBookmarkReplacementActionFillsTheBookmarks()
        {
            int document = CreateDocument();
            int version = UploadVersion(document, "letter.docx", DocxWithBookmark());
            // ConvertToPDF false keeps the new version a .docx, so the result can be opened as
            // Word again.
            int model = SaveModel(
                Task("START", dvTaskTemplateTypes.Start, "ACT"),
                Task("ACT", dvTaskTemplateTypes.Auto, "END", null, Action("cyravik.Workflow.WordBookmarkReplacementAction", B("ConvertToPDF", false))),
                Task("END", dvTaskTemplateTypes.End, null));
            int workflowId;
            using (var client = _host.Client())
                workflowId = client.Send<StartWorkflowResponse>(new StartWorkflow { SessionGuid = _session, WorkflowModelId = model, WorkflowObjects = new List<WorkflowObject> { new WorkflowObject { ObjectId = document, VersionId = version } }, WorkflowValues = new List<dvObjectProperty> { S("CUSTOMER", "ACME Ltd") } }).WorkflowsStarted.Single().Workflowid;
            WaitForEnd(workflowId);

            // Read once without polling, since the workflow has ended by now.
            object newVersion = _host.Scalar("select max(versionid) from dwadmin.versions where object = @p0 and versionid > @p1", document, version);
            Assert.NotNull(newVersion);
            byte[] content;
            using (var web = new System.Net.WebClient())
            {
                web.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                content = web.UploadData(_host.BaseUrl + "/json/reply/GetDocument", "POST", System.Text.Encoding.UTF8.GetBytes(new GetDocument { SessionGuid = _session, VersionId = Convert.ToInt32(newVersion), DownloadAsAttachment = true }.ToJson()));
            }
            // "Dear " plus the CUSTOMER value means the bookmark's text was replaced, not added
            // to.
            using (var doc = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(new System.IO.MemoryStream(content), false))
                Assert.Equal("Dear ACME Ltd", doc.MainDocumentPart.Document.Body.InnerText);
        }

        /// <summary>
        /// The built-in approval workflow (template from IntegratedWorkflowTemplates, registered by
        /// the administrator on documents): its start marks the document's approval as pending, the
        /// approver's "yes" in the task form approves it.
        /// </summary>
        [Fact]
        public void BuiltInApprovalWorkflowApprovesTheVersion()
        {
            // The built-in model is found by its name in system 1.
            int model = Convert.ToInt32(_host.Scalar("select workflowmodelid from dwadmin.workflowmodel where systemreference = 1 and name = 'WF_SYS_APPROVAL'"));
            // Registered for the administrator on type 3 objects like the models SaveModel
            // creates, so the administrator may start it.
            using (var client = _host.Client())
                client.Send<WorkflowAdmin_SetWorkflowModelRegistrationsResponse>(new WorkflowAdmin_SetWorkflowModelRegistrations
                {
                    SessionGuid = _session,
                    WorkflowModelRegistrations = new List<dtoWorkflowmodelregistration> { new dtoWorkflowmodelregistration { Workflowmodel = model, Objecttype = 3, Startbyuser = _adminId, Registrationtype = dvWorkflowRegistrationType.Start } }
                });
            int document = CreateDocument();
            int version = UploadVersion(document, "contract.txt", System.Text.Encoding.UTF8.GetBytes("terms"));

            int workflowId;
            using (var client = _host.Client())
                workflowId = client.Send<StartWorkflowResponse>(new StartWorkflow { SessionGuid = _session, WorkflowModelId = model, WorkflowObjects = new List<WorkflowObject> { new WorkflowObject { ObjectId = document, VersionId = version } }, WorkflowValues = new List<dvObjectProperty> { N("WF_SYS_APPROVAL_ApprovalTask.Assignedtogrouporuser", _adminId) } }).WorkflowsStarted.Single().Workflowid;
            dtoTask task = WaitForTask(workflowId);
            // Starting the workflow has already set the document's approval status to pending once
            // the approval task exists.
            Assert.Equal((int)cyravik.Services.Common.dvApprovalStatus.Pending, Convert.ToInt32(_host.Scalar("select approvalstatuscode from dwadmin.objects where objectid = @p0", document)));

            // A true Taskresult for the approval task is the approver's "yes".
            using (var client = _host.Client())
                client.Send<CompleteTaskResponse>(new CompleteTask { SessionGuid = _session, Taskid = task.Taskid, TaskProperties = new List<dvObjectProperty> { B("WF_SYS_APPROVAL_ApprovalTask.Taskresult", true) } });
            WaitForEnd(workflowId);

            // The version the workflow was started on ends up approved.
            Assert.Equal((int)dvVersionStatus.Approved, Convert.ToInt32(_host.Scalar("select versionstatus from dwadmin.versions where versionid = @p0", version)));
        }
    }
}
