/*
 * Runs workflow instances as a state machine over their tasks, fed by one static priority queue.
 * Callers and a timer-driven poller enqueue instructions under a lock and pulse the consumer loop
 * in RunTaskInNewThread, which passes each instruction to ProcessWorkflowInstruction. That method
 * advances the current task inside one unit of work until the task waits for users, moves to
 * another task, or reaches a state with configured actions. Actions then run on a pool thread
 * after commit, and their completion enqueues the next instruction. The poller timer is
 * rescheduled from the earliest due date stored in the database.
 */
using cyravik.Contract;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Configuration;
using cyravik.Services.Helper;
using cyravik.Services.History;
using cyravik.Services.ServerEvents;
using cyravik.Services.UserManagement;
using cyravik.Services.WorkflowActions;
using cyravik.Services.WorkflowConfiguration;
using cyravik.Services.WorkflowRuntime;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using Priority_Queue;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;

namespace cyravik.Services.BackgroundTasks
{
    public partial class WorkflowBackgroundTask : IServerBackgroundTask
    {
        /// <summary>
        /// Passed to the queue as a float priority: Low is 1, High is 10. Poller findings and
        /// re-queued follow-ups use Low; continuations after task actions use High.
        /// </summary>
        internal enum WorkflowInstructionPriority
        {
            Low = 1,
            High = 10
        }

        private static System.Reflection.Assembly _dvAssembly = Assembly.GetExecutingAssembly();
        /// <summary>
        /// Resource set behind GetStandardWorkflowTextFromResource, loaded from this assembly under
        /// the IntegratedWorkflows base name.
        /// </summary>
        private static System.Resources.ResourceManager _dvStringResources = new System.Resources.ResourceManager("cyravik.Services.Resources.IntegratedWorkflows", _dvAssembly);
        /// <summary>
        /// Static, so it is shared by every instance. Cleanup sets it, and the consumer loop checks
        /// it once per pass.
        /// </summary>
        private static bool _stopMe = false;
        /// <summary>
        /// Guards every Enqueue and Dequeue and is also the Monitor object the consumer waits on
        /// and producers pulse.
        /// </summary>
        private static object _workflowProcessQueueLock = new object();
        /// <summary>
        /// Static queue shared by all producers: the poller, ProcessWorkflowInstruction itself, the
        /// action continuations, and internal callers of QueueWorkflowProcessInstruction.
        /// </summary>
        private static SimplePriorityQueue<WorkflowProcessInstruction> _workflowProcessQueue = new SimplePriorityQueue<WorkflowProcessInstruction>();

        protected static ILog _log = LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Matches "$$" followed by any run of letters, digits or underscores, including none. In
        /// "$$WF_SYS_X text" it matches "$$WF_SYS_X".
        /// </summary>
        private static string _ressourceIdentifierRegex = @"\$\$\w*";

        /// <summary>
        /// When false, RunTaskInNewThread creates no timer, and only instructions queued by callers
        /// or follow-ups are processed.
        /// </summary>
        private bool _runWorkflowPoller;
        /// <summary>
        /// In minutes. GetNextTimerEvent never schedules the poller further ahead than this.
        /// </summary>
        private const int _defaultWorkflowPollerInterval = 10;
        private System.Timers.Timer _wfPollerTimer = null;
        /// <summary>
        /// The due time the poller timer is currently aimed at. CreateTask compares the new task's
        /// dates with it to decide whether to pull the timer forward.
        /// </summary>
        private DateTime _nextTimerEvent = DateTime.Now;
        /// <summary>
        /// Updated whenever an instruction is processed or the poller fires, and exposed through
        /// LastRuntime.
        /// </summary>
        private System.DateTime _lastRuntime = DateTime.Now;

        public WorkflowBackgroundTask(bool runWorkflowPoller)
        {
            _runWorkflowPoller = runWorkflowPoller;
        }

        internal static int WorkflowQueueCount { get => _workflowProcessQueue.Count; }

        /// <summary>
        /// Pulse wakes the consumer if it is blocked in Monitor.Wait. Pulse must be called while
        /// holding the lock, which is why it sits inside the lock block. Pulsing with no waiter has
        /// no effect; the consumer finds the item on its next pass.
        /// </summary>
        internal static void QueueWorkflowProcessInstruction(WorkflowProcessInstruction wpi, WorkflowInstructionPriority prio)
        {
            lock (_workflowProcessQueueLock)
            {
                _workflowProcessQueue.Enqueue(wpi, (float)prio);
                Monitor.Pulse(_workflowProcessQueueLock);
            }
        }

        #region IServerBackgroundTask-Eigenschaften und -Methoden

        /// <summary>
        /// Gibt TRUE zurück, wenn der Hintergrundtask in einem eigenen Thread ausgeführt wird
        /// </summary>
        public bool RunInSeparateThread
        {
            get { return true; }
        }

        /// <summary>
        /// Gibt den Namen des Hintergrundtasks zurück
        /// </summary>
        public string BackgroundTaskName
        {
            get { return "WorkflowBackgroundTask"; }
        }

        /// <summary>
        /// Initialisierungsmethode des Hintergrundtasks.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Gibt immer BackgroundTaskResult.None zurück, da der Task in einem eigenen Thread läuft.
        /// </summary>
        /// <returns></returns>
        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.None;
        }

        /// <summary>
        /// Startet den Workflow-Poller und verarbeitet die Workflow-Anweisungen aus der Warteschlange.
        /// </summary>
        public void RunTaskInNewThread()
        {
            // The poller timer is created only here. CreateTask and the Elapsed handler later
            // change its interval and restart it.
            if (_runWorkflowPoller)
            {
                _nextTimerEvent = GetNextTimerEvent();
                double timerInt = (_nextTimerEvent - DateTime.Now).TotalMilliseconds;
                // A due time that has already passed gives an interval of zero or less, which
                // System.Timers.Timer rejects, so 500 ms is used instead.
                if (timerInt <= 0) timerInt = 500;
                _wfPollerTimer = new System.Timers.Timer(timerInt);
                // Elapsed fires on a thread-pool thread, so polling runs in parallel with this
                // consumer loop and only hands over work through the shared queue.
                _wfPollerTimer.Elapsed += _wfPollerTimer_Elapsed;
                _wfPollerTimer.Start();
            }

            // Instructions run one after another on this thread, so two instructions are never
            // processed at the same time here. Only the action tasks started by
            // ProcessWorkflowInstruction run on other threads.
            while (!_stopMe)
            {
                WorkflowProcessInstruction wpi = null;
                lock (_workflowProcessQueueLock)
                {
                    if (_workflowProcessQueue.Count == 0)
                    {
                        // Wait releases the lock and blocks until a Pulse. After waking, wpi stays
                        // null for this pass; the loop goes round again and dequeues on the next
                        // pass.
                        Monitor.Wait(_workflowProcessQueueLock);
                    }
                    else if (_workflowProcessQueue.Count > 0)
                    {
                        wpi = _workflowProcessQueue.Dequeue();
                    }
                }
                // Processing happens outside the lock, so producers can enqueue while a long
                // instruction runs.
                if (wpi != null)
                    ProcessWorkflowInstruction(wpi);
            }
        }

        /// <summary>
        /// Beendet die Verarbeitung der Workflow-Anweisungen beim Herunterfahren des Servers.
        /// </summary>
        public void Cleanup()
        {
            // Takes effect the next time the loop checks the flag: after the current instruction,
            // or after a Pulse wakes a waiting consumer.
            _stopMe = true;
        }

        public System.DateTime LastRuntime { get => _lastRuntime; }

        /// <summary>
        /// Processes one instruction for one workflow. The guard checks, task creation and every
        /// state step run inside a single ReadUncommitted unit of work. The inner loop moves the
        /// task from state to state until it must wait, reaches a state with actions, or
        /// transitions to another task. Steps that must follow the commit run afterwards in this
        /// order: notify users, release object write locks, start the action task, release ACL
        /// write locks and activate index commands, and re-queue the instruction when the next task
        /// can start at once.
        /// </summary>
        private void ProcessWorkflowInstruction(WorkflowProcessInstruction wpi)
        {
            Contract.WorkflowModel.WorkflowTemplate wfTemplate;
            _lastRuntime = DateTime.Now;
            Usersessions workflowDummyUserSession = null;
            CultureInfo currentCultureInfo = null;
            // Set only by the Post branch. When true, the rewritten instruction is queued again
            // after all locks are released.
            bool reProcessWorkflow = false;
            // Filled by RunTaskTransition with the objects whose ACLs were write-locked. They are
            // released and reindexed only after the transaction has ended.
            List<int> securityWriteLockAndIndexCommandList = new List<int>();
            // Objects write-locked through ObjectBackgroundTask. The finally block releases them
            // whatever happens.
            List<int> writeLockedObjects = new List<int>();
            // Collected during the transaction and sent only after the unit of work completed
            // without exception, so no user is told about an assignment that was rolled back.
            List<Contract.ServerEvents.UserMessage> usersToInform = new List<Contract.ServerEvents.UserMessage>();

            Contract.Dto.dtoWorkflow dtoW = null;
            Contract.Dto.dtoTask dtoT = null;
            IList<cyravik.Contract.Dto.dtoTask> dtoTaskList = null;
            // These locals carry results out of the transaction lambda to the action task that
            // starts after commit.
            cyravik.Contract.WorkflowModel.dvTaskState currentTaskState = cyravik.Contract.WorkflowModel.dvTaskState.BeforeCompleteTask;
            List<Contract.WorkflowModel.TaskActionTemplate> taskActionTemplates = null;

            try
            {
                //workflow engine may write to objects, thus set WL to prevent objects from being changed between
                using (UnitOfWork uow = new UnitOfWork(null))
                {
                    UnitOfWorkHelpers.Run(uow, (ISession session) =>
                    {
                        // The workflow is read fresh for each instruction, so instructions queued
                        // long ago are checked against its current state.
                        Data.Dal.Workflow w = session.Get<Data.Dal.Workflow>(wpi.Workflowid);
                        try
                        {
                            if (w == null)
                            {
                                _log.ErrorFormat("Workflow engine error: Could not process workflow instruction for workflow ID {0}. Workflow not found.", wpi.Workflowid);
                                return;
                            }
                            // Only workflows with IsRunning 1 are processed. RunTaskTransition
                            // sets it to 0 when the workflow ends, so late instructions for ended
                            // workflows are logged and dropped here.
                            if (w.IsRunning != 1)
                            {
                                _log.ErrorFormat("Workflow engine error: Could not process workflow instruction for workflow ID {0}. Workflow not running.", wpi.Workflowid);
                                return;
                            }
                            // A task mismatch drops reminder and timeout instructions here. Other
                            // stale instructions are dropped further down by the state comparison.
                            if (w.Currenttask != wpi.Currenttask)
                            {
                                _log.WarnFormat("Workflow engine warning: Workflow {0} cannot process instruction on task {1}. Workflow is now on task {2}", w.Workflowid, wpi.Currenttask, w.Currenttask);
                                if (wpi.InstructionType == WorkflowInstructionType.Remind || wpi.InstructionType == WorkflowInstructionType.Timeout)
                                    return;
                            }

                            var regsysMan = new BusinessRegisteredSystemsManagement(session);
                            // The workflow's system reference must belong to a registered system,
                            // whose default culture drives localization below.
                            if (!regsysMan.RegisteredSystemsList.ContainsKey(w.Systemreference))
                            {
                                _log.ErrorFormat("Workflow engine error: Could not process workflow instruction for workflow ID {0}. System reference {1} for workflow not found.", wpi.Workflowid, w.Systemreference);
                                return;
                            }
                            var regsys = regsysMan.RegisteredSystemsList[w.Systemreference];

                            //Multilanguage support
                            if (!string.IsNullOrEmpty(regsys.Defaultculture))
                            {
                                try
                                {
                                    // An unknown culture name makes the CultureInfo constructor
                                    // throw. The catch then falls back to the invariant culture
                                    // for both thread cultures.
                                    System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(regsys.Defaultculture);
                                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(regsys.Defaultculture);
                                }
                                catch
                                {
                                    System.Threading.Thread.CurrentThread.CurrentCulture = LocalizedMessageHelper.InvariantCultureInfo;
                                    System.Threading.Thread.CurrentThread.CurrentUICulture = LocalizedMessageHelper.InvariantCultureInfo;
                                }
                            }
                            else
                            {
                                System.Threading.Thread.CurrentThread.CurrentCulture = LocalizedMessageHelper.InvariantCultureInfo;
                                System.Threading.Thread.CurrentThread.CurrentUICulture = LocalizedMessageHelper.InvariantCultureInfo;
                                // An empty default culture is replaced by "en-GB" on the
                                // registered-system entry, so the session created below always
                                // gets a culture name.
                                regsys.Defaultculture = "en-GB";
                            }
                            // Captured so that the action task and its continuation, which run on
                            // pool threads, use the same culture as this processing step.
                            currentCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;

                            Data.Dal.Objects owner = session.Get<Data.Dal.Objects>(w.Usercreated);
                            // The creator must be an existing object of the same system, with
                            // Deleteflag 0 or 1 and no hidden date. Otherwise the instruction is
                            // dropped with an error log, and the workflow stays as it is.
                            if (owner == null || owner.Systemreference != w.Systemreference || owner.Deleteflag > 1 || owner.Hiddenflagsetdate.HasValue)
                            {
                                _log.ErrorFormat("Workflow engine exception: Workflow owner (user object) not found for workflow id {0}", (object)w.Workflowid);
                                return;
                            }
                            // The owner's parent object serves as the root group. An owner without
                            // a parent object acts as its own root group.
                            var userOwnerRootGroup = session.Get<Data.Dal.Objects>(owner.Parentobject);
                            if (userOwnerRootGroup == null) userOwnerRootGroup = owner;

                            //User session of the user which started the workflow
                            var userSessionMan = new BusinessSessionManagement(session);
                            // Actions, placeholder replacement and localized messages run under
                            // this session, in the name of the workflow's creator.
                            workflowDummyUserSession = userSessionMan.CreateSessionForWorkflowApi(owner, userOwnerRootGroup, null, regsys.Defaultculture);

                            //Load workflow template
                            wfTemplate = ConfigurationCache.GetWorkflowTemplateByModelId(session, w.Workflowmodel.Workflowmodelid);

                            //Get task
                            Data.Dal.Task t = null;
                            // Currenttask -1 marks a started workflow that has no task yet. The
                            // poller finds such workflows and sends Start instructions whose
                            // Currenttask is also -1, so the task-mismatch check above passes.
                            if (w.Currenttask == -1)
                            {
                                //Start workflow and create start task
                                var taskTemplate = wfTemplate.TaskTemplates.Where(stt => stt.TaskTemplateType == cyravik.Contract.WorkflowModel.dvTaskTemplateTypes.Start).First();
                                t = CreateTask(session, wpi, w, workflowDummyUserSession, wfTemplate, taskTemplate);
                                // Copies the new task's state into the instruction, so the
                                // stale-instruction check further down compares equal for the task
                                // just created.
                                wpi.Tasksystemstate = t.Tasksystemstate;

                                //Lock attached objects during execution of workflow
                                if (w.WorkflowObjects != null && w.WorkflowObjects.Count > 0)
                                {
                                    foreach (int objId in w.WorkflowObjects.Select(x => x.Object.Objectid).ToList())
                                    {
                                        ObjectBackgroundTask.AddWriteLock(this, objId);
                                        writeLockedObjects.Add(objId);
                                    }

                                    // A direct SQL update in the same transaction, so the count
                                    // commits or rolls back together with the new task.
                                    var queryIncActivityCount = session.CreateSQLQuery("UPDATE dwadmin.objects SET activeworkflowcount = activeworkflowcount + 1 WHERE objectid IN (:objList)").SetParameterList("objList", w.WorkflowObjects.Select(x => x.Object.Objectid));
                                    queryIncActivityCount.ExecuteUpdate();
                                }
                            }
                            else
                            {
                                t = session.Get<Data.Dal.Task>(w.Currenttask);
                            }
                            if (t == null)
                            {
                                _log.ErrorFormat("Workflow engine error: Could not find task {0} for workflow ID {1} (name: {2})", w.Currenttask, w.Workflowid, w.Workflowname);
                                return;
                            }
                            // Compares entity references. Within one session NHibernate returns
                            // one instance per row, so a task belonging to another workflow is a
                            // different instance.
                            if (t.Workflow != w)
                            {
                                _log.ErrorFormat("Workflow engine error: Task {0} does not belong to workflow ID {1} (name: {2})", w.Currenttask, w.Workflowid, w.Workflowname);
                                return;
                            }

                            //Load task template
                            Contract.WorkflowModel.TaskTemplate tt = wfTemplate.TaskTemplates.FirstOrDefault(x => x.TaskTemplateName.Equals(t.Tasktemplate, StringComparison.CurrentCultureIgnoreCase));
                            if (tt == null)
                            {
                                _log.ErrorFormat("Workflow engine error: TaskTemplate {0} for task {1} in workflow ID {2} (name: {3}) not found.", t.Tasktemplate, t.Taskid, w.Workflowid, w.Workflowname);
                                return;
                            }

                            //Instruction may be not latest
                            if (t.Tasksystemstate != wpi.Tasksystemstate)
                            {
                                // An instruction whose state differs from the stored task state
                                // was overtaken by other processing, so it is dropped silently.
                                // Only instructions that carry the Reminder or Timeout state
                                // survive a mismatch.
                                if (wpi.Tasksystemstate != (int)Contract.WorkflowModel.dvTaskState.Reminder && wpi.Tasksystemstate != (int)Contract.WorkflowModel.dvTaskState.Timeout)
                                    return;
                            }

                            //Set current state for running actions in this state
                            if (wpi.InstructionType == WorkflowInstructionType.Remind)
                                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Reminder;
                            if (wpi.InstructionType == WorkflowInstructionType.Timeout)
                                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Timeout;
                            // An AfterCompleteTask instruction moves a waiting task into the
                            // completion check, which chooses between Post and going back to Wait.
                            if (wpi.InstructionType == WorkflowInstructionType.AfterCompleteTask)
                                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.AfterCompleteTask;

                            //Iterate through states
                            while (true)
                            {
                                // Each pass reads the state written by the previous pass. A task
                                // without actions can therefore move through NotStarted, Init and
                                // Post within one instruction.
                                currentTaskState = (Contract.WorkflowModel.dvTaskState)t.Tasksystemstate;
                                taskActionTemplates = new List<Contract.WorkflowModel.TaskActionTemplate>();
                                // Error instructions look up the actions configured for the Error
                                // state, whatever state is stored, so the error handlers run for a
                                // failure in any state.
                                Contract.WorkflowModel.dvTaskState actionLookupTaskState = wpi.InstructionType == WorkflowInstructionType.Error ? Contract.WorkflowModel.dvTaskState.Error : currentTaskState;
                                if (tt.TaskActions != null)
                                {
                                    taskActionTemplates.AddRange(
                                        tt.TaskActions.Where(a => a.TaskState == actionLookupTaskState && a.Enabled).ToList()
                                        );
                                }
                                // Global actions are appended after the task's own actions, and so
                                // run after them, for every task type except Start and End.
                                if (wfTemplate.GlobalWorkflowActions != null && tt.TaskTemplateType != cyravik.Contract.WorkflowModel.dvTaskTemplateTypes.Start && tt.TaskTemplateType != cyravik.Contract.WorkflowModel.dvTaskTemplateTypes.End)
                                {
                                    taskActionTemplates.AddRange(
                                        wfTemplate.GlobalWorkflowActions.Where(a => a.TaskState == actionLookupTaskState && a.Enabled).ToList()
                                        );
                                }

                                // Model type 1 marks the built-in workflows, whose action data
                                // carries "$$" resource tokens that must be localized before the
                                // actions see it.
                                if (w.Workflowmodel.Workflowmodeltype == 1) //Standard Workflow
                                {
                                    ReplaceTaskActionDataForStandardWorkflows(workflowDummyUserSession, taskActionTemplates);
                                }

                                //Check for task actions
                                if (taskActionTemplates != null && taskActionTemplates.Count > 0)
                                {
                                    //Task starts action, update state to action start state and update entity. Do not continue
                                    switch (currentTaskState)
                                    {
                                        case Contract.WorkflowModel.dvTaskState.Init:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.InitActionsInProgress;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.Post:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.PostActionsInProgress;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.Error:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.ErrorActionsInProgress;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.Reminder:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.ReminderActionsInProgress;
                                            // Marks the reminder as sent. The poller's reminder
                                            // query requires an empty Datesentreminder, so the
                                            // task is not reminded again.
                                            t.Datesentreminder = DateTime.Now;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.Timeout:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.TimeoutActionsInProgress;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.BeforeCompleteTask:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.RunTaskBeforeCompleteActions;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.AfterCompleteTask:
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.AfterCompleteTaskActionsInProgress;
                                            break;
                                    }
                                    // Saved before the actions run, so the follow-up instruction,
                                    // which carries this in-progress state, passes the stale-state
                                    // check. States without a case above, such as NotStarted or
                                    // Wait, keep their value.
                                    session.Update(t);

                                    //Set new valid tasksystemstate
                                    currentTaskState = (Contract.WorkflowModel.dvTaskState)t.Tasksystemstate;

                                    //Map to dto for running actions
                                    dtoW = Common.StaticObjects.AutoMapperInstance.Map<Data.Dal.Workflow, Contract.Dto.dtoWorkflow>(w);
                                    dtoT = Common.StaticObjects.AutoMapperInstance.Map<Data.Dal.Task, Contract.Dto.dtoTask>(t);
                                    // All tasks of the workflow, including completed ones, are
                                    // passed to the actions as the workflow's task list.
                                    var tasks = session.CreateCriteria<Data.Dal.Task>("t").Add(Restrictions.Eq("Workflow", w)).List<Data.Dal.Task>();
                                    dtoTaskList = Common.StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Task>, IList<Contract.Dto.dtoTask>>(tasks);
                                    break;   //exit while, go run actions
                                }
                                else
                                {
                                    //GO deeper into TASK - no actions to wait for and process
                                    switch (currentTaskState)
                                    {
                                        case Contract.WorkflowModel.dvTaskState.NotStarted:
                                            // A task reaching NotStarted here has come due. Its
                                            // Init actions, if any, run on the next pass;
                                            // otherwise Init is handled at once.
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Init;
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.Init:
                                        case Contract.WorkflowModel.dvTaskState.InitActionsInProgress:
                                            // Single-user, multi-user and auto tasks that wait for
                                            // completion stop in Wait for their users. Every other
                                            // task type goes straight to Post.
                                            if (tt.TaskTemplateType == Contract.WorkflowModel.dvTaskTemplateTypes.SingleUser
                                                || tt.TaskTemplateType == Contract.WorkflowModel.dvTaskTemplateTypes.MultiUser
                                                || (tt.TaskTemplateType == Contract.WorkflowModel.dvTaskTemplateTypes.Auto && tt.IsAutoTaskWaitForCompleteTask))
                                            {
                                                //Task waits for user input
                                                if (t.TaskAssignments == null || t.TaskAssignments.Count == 0)
                                                {
                                                    // Without any assignment no user could ever complete
                                                    // the task. It is pushed to BeforeCompleteTask with
                                                    // a warning in the workflow log, and the next pass
                                                    // runs that state's actions or moves on to Post.
                                                    t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.BeforeCompleteTask;
                                                    Contract.Common.LocalizedServerMessage noAssignmentMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", "WorkflowEngine_NoTaskAssignment", t.Tasktemplate);
                                                    CreateWorkflowLogEntry(session, w, t, Contract.WorkflowModel.dvTaskLogEntryType.Warn, noAssignmentMessage.LocalizedMessage, t.Lastactivityusername, null);
                                                }
                                                else
                                                {
                                                    t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Wait;
                                                    List<Contract.Dto.dtoObjectsBase> assignedUsers = new List<Contract.Dto.dtoObjectsBase>();
                                                    // Mapped on demand because dtoT is only filled when
                                                    // actions were found, and the assignment helper
                                                    // needs it.
                                                    if (dtoT == null)
                                                        dtoT = Common.StaticObjects.AutoMapperInstance.Map<Data.Dal.Task, Contract.Dto.dtoTask>(t);
                                                    var assignmentHelper = new TaskAssignmentHelper(session, dtoT);
                                                    // Groups and roles resolve to users. When more than
                                                    // one user results, duplicates are filtered out,
                                                    // such as a user named directly and again through a
                                                    // group, so nobody gets two messages.
                                                    assignedUsers.AddRange(assignmentHelper.ResolveUsersForTaskAssignments(t.TaskAssignments, false, session, w.Systemreference));
                                                    if (assignedUsers.Count > 1)
                                                    {
                                                        assignedUsers = assignmentHelper.FilterDuplicateUser(assignedUsers).ToList();
                                                    }
                                                    //Inform assigned users
                                                    foreach (var assignedUser in assignedUsers)
                                                    {
                                                        usersToInform.Add(new Contract.ServerEvents.UserMessage()
                                                        {
                                                            ReceiverId = assignedUser.Objectid,
                                                            MsgScope = Contract.ServerEvents.UserMessageScope.User,
                                                            MsgType = Contract.ServerEvents.UserMessageType.TaskAssigned
                                                        });
                                                    }
                                                    session.Update(t);
                                                    // Returning ends the lambda without an exception, so
                                                    // the Wait state commits and the collected
                                                    // TaskAssigned messages are sent afterwards.
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Post;
                                            }
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.AfterCompleteTask:
                                        case Contract.WorkflowModel.dvTaskState.AfterCompleteTaskActionsInProgress:
                                            //Task ends user action, need to check OR or AND transition first
                                            bool taskShouldComplete = false;
                                            // Task types 3 and 2 complete on the first completion.
                                            // Type 4 (multi-user) has to pass the checks below.
                                            if (t.Tasktemplatetype == 3 || t.Tasktemplatetype == 2) //Task or Autotask
                                            {
                                                taskShouldComplete = true;
                                            }
                                            else if (t.Tasktemplatetype == 4) //MultiUserTask
                                            {
                                                // Example: three assignments with two resolved gives
                                                // false, so the validation and abort checks decide;
                                                // all three resolved gives true.
                                                taskShouldComplete = t.TaskAssignments.Where(x => !x.Resolvedbyuser.HasValue).ToList().Count == 0;           //Wait for all completed
                                                Taskassignment ta = t.TaskAssignments.Where(x => x.Taskassignmentid == wpi.Currenttaskassignment).FirstOrDefault();
                                                if (!taskShouldComplete && wpi.CurrentValidationResult != null)
                                                {
                                                    taskShouldComplete = wpi.CurrentValidationResult.ValidationStatus == Contract.WorkflowModel.TaskFormValidationResult.TaskFormValidationStatus.Success;    //Multiuser - Only validation button that completes workflow (hard coded in workflow form, user may not change that!)
                                                }
                                                // Example: abort results ["Reject"] and a finishing
                                                // assignment resolved with "reject" complete the
                                                // task at once, because the comparison ignores case.
                                                // The task result is checked the same way next.
                                                if (!taskShouldComplete && ta != null && tt.MultiUserTaskAbortResults != null)
                                                    taskShouldComplete = tt.MultiUserTaskAbortResults.Any(s => s.Equals(ta.Resolvedtext, StringComparison.OrdinalIgnoreCase));    //Multiuser - Aborting task resolved text
                                                if (!taskShouldComplete && !string.IsNullOrEmpty(t.Taskresult) && tt.MultiUserTaskAbortResults != null)
                                                    taskShouldComplete = tt.MultiUserTaskAbortResults.Any(s => s.Equals(t.Taskresult, StringComparison.OrdinalIgnoreCase));    //Multiuser - Aborting task result
                                            }
                                            if (taskShouldComplete)
                                            {
                                                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Post;
                                            }
                                            else
                                            {
                                                //Go back to running task state instead
                                                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Wait;
                                                // The state goes back to Wait and is committed, so
                                                // the remaining assignees can still complete the
                                                // task.
                                                session.Update(t);
                                                return;
                                            }
                                            break;
                                        case Contract.WorkflowModel.dvTaskState.Post:
                                        case Contract.WorkflowModel.dvTaskState.PostActionsInProgress:
                                            // Returns true when the next task starts at once and
                                            // the instruction should be queued again. The out list
                                            // receives the objects whose ACLs were write-locked
                                            // for the transition.
                                            reProcessWorkflow = RunTaskTransition(session, wpi, w, wfTemplate, t, tt, workflowDummyUserSession, out securityWriteLockAndIndexCommandList);
                                            // IsRunning is 0 after an End task and also after a
                                            // task for which no transition matched.
                                            if (w.IsRunning == 0)
                                            {
                                                //Workflow has ended, decrement active workflow count of attached objects
                                                if (w.WorkflowObjects != null && w.WorkflowObjects.Count > 0)
                                                {
                                                    foreach (int objId in w.WorkflowObjects.Select(x => x.Object.Objectid).ToList())
                                                    {
                                                        // The objects are locked again while their counter
                                                        // is decremented; the finally block releases these
                                                        // locks together with any others taken in this call.
                                                        ObjectBackgroundTask.AddWriteLock(this, objId);
                                                        writeLockedObjects.Add(objId);
                                                    }

                                                    var queryIncActivityCount = session.CreateSQLQuery("UPDATE dwadmin.objects SET activeworkflowcount = activeworkflowcount - 1 WHERE objectid IN (:objList)").SetParameterList("objList", w.WorkflowObjects.Select(x => x.Object.Objectid));
                                                    // Mirrors the increment made when the Start task was
                                                    // created. Both run as SQL in the workflow's
                                                    // transaction.
                                                    queryIncActivityCount.ExecuteUpdate();

                                                    foreach (Workflowobject workflowObject in w.WorkflowObjects)
                                                    {
                                                        Objects obj = workflowObject.Object;
                                                        if (obj != null)
                                                        {
                                                            // One successful-finish event per attached object,
                                                            // written with the version that was attached to the
                                                            // workflow.
                                                            EventLogger.LogEvent(session, obj, workflowObject.Version, null, w.Workflowdisplayname, workflowDummyUserSession, cyravik.Contract.Common.dvEvent.WorkflowSuccessfulFinish);
                                                        }
                                                    }
                                                }

                                                reProcessWorkflow = false; //Workflow is done. Do not queue instruction
                                            }
                                            else
                                            {
                                                //Continuee with next task, no actions for new task
                                                wpi.Currenttask = w.Currenttask;
                                                // The instruction is rewritten for the new task.
                                                // When RunTaskTransition returned true, it is queued
                                                // again after commit and matches the new task's Init
                                                // state in the stale-state check.
                                                wpi.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Init;
                                                wpi.InstructionType = WorkflowInstructionType.Advance;
                                            }
                                            // Only one transition happens per instruction. The new
                                            // task is processed by the re-queued instruction or,
                                            // for a delayed start, by the poller once its start
                                            // date is reached.
                                            return;
                                        case Contract.WorkflowModel.dvTaskState.Reminder:
                                        case Contract.WorkflowModel.dvTaskState.ReminderActionsInProgress:
                                            if (currentTaskState == Contract.WorkflowModel.dvTaskState.Reminder)
                                            {
                                                //Set task reminder's done date
                                                t.Datesentreminder = t.Datelastactivity;
                                            }
                                            //Waiting for task assigned user
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Wait;
                                            session.Update(t);
                                            return;
                                        case Contract.WorkflowModel.dvTaskState.Error:
                                        case Contract.WorkflowModel.dvTaskState.Timeout:
                                        case Contract.WorkflowModel.dvTaskState.BeforeCompleteTask:
                                        case Contract.WorkflowModel.dvTaskState.ErrorActionsInProgress:
                                        case Contract.WorkflowModel.dvTaskState.TimeoutActionsInProgress:
                                        case Contract.WorkflowModel.dvTaskState.RunTaskBeforeCompleteActions:
                                            // These states have nothing left to wait for once
                                            // their actions are done, so they lead straight to
                                            // Post; the loop continues with the transition.
                                            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Post;
                                            session.Update(t);
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and rethrown, so UnitOfWorkHelpers.Run sees
                            // the failure and changes made before the error are not committed.
                            _log.Error(string.Format("Workflow engine error: Unhandled exception while processing workflow ID {0}", wpi.Workflowid), ex);
                            throw;
                        }
                    }, System.Data.IsolationLevel.ReadUncommitted);
                }
                // Sent after the using block, so users are only notified of assignments that were
                // committed.
                foreach (var userMessage in usersToInform)
                {
                    ServerEventsManager.Instance.QueueMessage(userMessage);
                }
            }
            catch (Exception exx)
            {
                //Handle exception from transaction
                _log.Error(string.Format("Workflow engine error: Unhandled exception while processing workflow ID {0}", wpi.Workflowid), exx);
            }
            finally
            {
                // Runs on success and on failure, so a lock taken before an exception is still
                // released.
                foreach (int objId in writeLockedObjects)
                {
                    ObjectBackgroundTask.RemoveWriteLock(objId);
                }
            }

            // Run in a task. This should not stop the flow (exception in workflow actions will not be processed by workflow engine)
            if (taskActionTemplates != null && taskActionTemplates.Count > 0)
            {
                // The culture captured inside the transaction is applied again because the pool
                // thread does not take over the processing thread's culture.
                var mainTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCultureInfo;
                    Thread.CurrentThread.CurrentUICulture = currentCultureInfo;
                    RunTaskActions(dtoW, dtoT, dtoTaskList, currentTaskState, taskActionTemplates, workflowDummyUserSession);
                })
                .ContinueWith(previousTask =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCultureInfo;
                    Thread.CurrentThread.CurrentUICulture = currentCultureInfo;
                    // A fault means RunTaskActions threw, either because an action failed, an
                    // action class was unknown, or an action raised an exception.
                    if (previousTask.IsFaulted)
                    {
                        // A failure in normal actions queues an Error instruction. A failure
                        // inside the Error actions continues the task instead, so errors do not
                        // queue further Error instructions.
                        if (wpi.InstructionType != WorkflowInstructionType.Error)
                        {
                            SetTaskToFaulted(dtoW, dtoT, currentTaskState, previousTask.Exception, wpi);
                        }
                        else
                        {
                            _log.Error("Error in 'ERROR' state workflow actions");
                            ContinueTaskAfterActions(dtoW, dtoT, currentTaskState, wpi);    //Need to continue after error because workflow ends in error state
                        }
                    }
                    else
                    {
                        // Success queues an Advance instruction at High priority; it picks the
                        // task up in the in-progress state saved before the actions.
                        ContinueTaskAfterActions(dtoW, dtoT, currentTaskState, wpi);
                    }
                });

            }
            // Released only after the transaction has ended, so the access rule task and the
            // indexer see the committed ACL changes.
            if (securityWriteLockAndIndexCommandList != null && securityWriteLockAndIndexCommandList.Count > 0)
            {
                foreach (int objectID in securityWriteLockAndIndexCommandList)
                {
                    AccessRuleUpdateBackgroundTask.RemoveAclSecurityWriteLock(objectID);
                    // Activates the "IND" commands that CreateIndexWriterQueueCommands queued for
                    // the same objects.
                    IndexDataCollectorBackgroundTask.ActivateIndexWorkerQueueCommand(objectID);
                }
            }

            // Queued with Low priority, like the poller's instructions, so the next task's Init is
            // processed in a new unit of work.
            if (reProcessWorkflow)
                QueueWorkflowProcessInstruction(wpi, WorkflowInstructionPriority.Low);
        }

        /// <summary>
        /// Creates and saves the next task of a workflow from a task template and makes it the
        /// workflow's current task. Dates come from the template offsets and can be overridden by
        /// workflow values named "&lt;TaskTemplateName&gt;.&lt;Field&gt;". Text fields pass through
        /// the placeholder replacement of a WorkflowActionHost built for the new task, and then
        /// assignments and access rights are set. A task whose start equals its creation time
        /// starts in Init; otherwise it waits in NotStarted for the poller, whose timer is pulled
        /// forward if this task is due earlier.
        /// </summary>
        private Data.Dal.Task CreateTask(ISession session, WorkflowProcessInstruction wpi, Data.Dal.Workflow w,
            Usersessions workflowDummyUserSession, Contract.WorkflowModel.WorkflowTemplate wfTemplate,
            Contract.WorkflowModel.TaskTemplate taskTemplate)
        {
            // Existing tasks, ordered by id, are passed to the action host as the workflow's task
            // list for placeholder replacement.
            IList<Data.Dal.Task> tsks = session.CreateCriteria<Data.Dal.Task>("t")
                    .Add(Restrictions.Eq("Workflow", w))
                    .AddOrder(Order.Asc("t.Taskid"))
                    .List<Data.Dal.Task>();
            IList<Contract.Dto.dtoTask> dtotsks = Common.StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Task>, IList<Contract.Dto.dtoTask>>(tsks);

            // One timestamp is used for every computed date and for the Datecreated value compared
            // with Datestarted below.
            DateTime now = DateTime.Now;

            //Use global or task setting for date calculation
            Contract.WorkflowModel.WorkDaySettings startDateOffsetWDSettings = taskTemplate.TaskDelayWorkDaySettings ?? wfTemplate.WorkflowWorkDaySettings;
            Contract.WorkflowModel.WorkDaySettings dueDateOffsetWDSettings = taskTemplate.TaskDueWorkDaySettings ?? wfTemplate.WorkflowWorkDaySettings;
            Contract.WorkflowModel.WorkDaySettings reminderDateOffsetWDSettings = taskTemplate.TaskReminderWorkDaySettings ?? wfTemplate.WorkflowWorkDaySettings;
            Contract.WorkflowModel.WorkDaySettings timeoutDateOffsetWDSettings = taskTemplate.TaskTimeoutWorkDaySettings ?? wfTemplate.WorkflowWorkDaySettings;

            Data.Dal.Task initTask = new Data.Dal.Task()
            {
                Datecreated = now,
                Datestarted = BusinessWorkflowConfiguration.CalculateDateOffset(now, taskTemplate.TaskDelay, startDateOffsetWDSettings),
                Duedate = BusinessWorkflowConfiguration.CalculateDateOffset(now, taskTemplate.TaskDue, dueDateOffsetWDSettings),
                Reminddate = (taskTemplate.TaskReminder <= 0) ? null : (DateTime?)BusinessWorkflowConfiguration.CalculateDateOffset(now, taskTemplate.TaskReminder, reminderDateOffsetWDSettings),
                Timeoutdate = (taskTemplate.TaskTimeout <= 0) ? null : (DateTime?)BusinessWorkflowConfiguration.CalculateDateOffset(now, taskTemplate.TaskTimeout, timeoutDateOffsetWDSettings),
                Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.NotStarted,
                Tasktemplate = taskTemplate.TaskTemplateName,
                Tasktemplatetype = (int)taskTemplate.TaskTemplateType,
                Taskdisplayname = taskTemplate.TaskTemplateDisplayName,
                Taskdescription = taskTemplate.TaskTemplateDescription,
                Taskformtype = (int)taskTemplate.TaskFormType,
                Taskdisplayoptions = (int)taskTemplate.DisplayOptions,
                Userlastactivity = w.Usercreated,
                Datelastactivity = now,
                Lastactivityusername = w.Createdusername,
                Lastactivityuseremail = w.Createduseremail,
                Workflow = w
            };

            // Update dates from presets        ATTENTION HARDCODED PRESETS
            Workflowvalue wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Datestarted", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            // Example: for template "Review", a workflow value "Review.Datestarted" replaces the
            // computed start date. Start, reminder and timeout presets are accepted only when not
            // in the past; a due date preset is taken as it is.
            if (wfv != null && wfv.Itemvaluedatetime != null && wfv.Itemvaluedatetime >= now)
                initTask.Datestarted = wfv.Itemvaluedatetime.Value;
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Duedate", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null && wfv.Itemvaluedatetime != null)
                initTask.Duedate = wfv.Itemvaluedatetime.Value;
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Reminddate", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null && wfv.Itemvaluedatetime != null && wfv.Itemvaluedatetime >= now)
                initTask.Reminddate = wfv.Itemvaluedatetime.Value;
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Timeoutdate", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null && wfv.Itemvaluedatetime != null && wfv.Itemvaluedatetime >= now)
                initTask.Timeoutdate = wfv.Itemvaluedatetime.Value;

            //Calculate and set data using placeholder functions
            var mappedWf = Common.StaticObjects.AutoMapperInstance.Map<Data.Dal.Workflow, Contract.Dto.dtoWorkflow>(w);
            var mappedTask = Common.StaticObjects.AutoMapperInstance.Map<Data.Dal.Task, Contract.Dto.dtoTask>(initTask);
            // The action host is built for the unsaved task, in the Init state and without action
            // info, only to expand placeholders in the task's texts.
            WorkflowActionHost fakeActionHost = new WorkflowActionHost(mappedWf, mappedTask, null, Contract.WorkflowModel.dvTaskState.Init, dtotsks, workflowDummyUserSession);
            fakeActionHost.InitActionHost(session);
            // The form definition escapes single quotes in replaced values; the form HTML below is
            // replaced without that escaping.
            initTask.Taskformdefinition = fakeActionHost.ReplaceStringValues(taskTemplate.TaskFormDefinition,
                Contract.WorkflowModel.FieldReplacementEscapeConfiguration.EscapeSingleQuotes, false);
            initTask.Taskformhtml = fakeActionHost.ReplaceStringValues(taskTemplate.TaskFormHtml, false);
            // Built-in workflows localize the display name through "$$" resources. Other workflows
            // expand placeholders in the template's display name.
            if (w.Workflowmodel.Workflowmodeltype == 1) //Standard Workflow
            {
                ReplaceTaskDataForStandardWorkflows(mappedTask, workflowDummyUserSession);
                initTask.Taskdisplayname = mappedTask.Taskdisplayname;
            }
            else
            {
                initTask.Taskdisplayname = fakeActionHost.ReplaceStringValues(taskTemplate.TaskTemplateDisplayName, false, 255);
            }
            initTask.Taskdescription = fakeActionHost.ReplaceStringValues(taskTemplate.TaskTemplateDescription, false, 255);
            // An empty result falls back to the template name.
            if (string.IsNullOrEmpty(initTask.Taskdisplayname))
                initTask.Taskdisplayname = taskTemplate.TaskTemplateName;

            // The template's role list can be overridden by a non-empty
            // "<TaskTemplateName>.Assignedtorole" value, which goes through placeholder
            // replacement as well.
            string assignedRoles = fakeActionHost.ReplaceStringValues(taskTemplate.TaskAssignedToRoles);
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Assignedtorole", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                if (!string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    assignedRoles = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring);
                }
            }

            string assignedUsersAndGroups = fakeActionHost.ReplaceStringValues(taskTemplate.TaskAssignedToUsersAndGroups);
            List<int> assignedUsersAndGroupsIds = new List<int>();
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Assignedtogrouporuser", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            // A string override ("S") replaces the user and group list. A numeric override ("N")
            // adds a single object id and keeps the template's list.
            if (wfv != null)
            {
                if (wfv.Itemdatatype.Equals("S", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    assignedUsersAndGroups = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring);
                }
                else if (wfv.Itemdatatype.Equals("N", StringComparison.CurrentCultureIgnoreCase) && wfv.Itemvaluenumeric != null)
                {
                    assignedUsersAndGroupsIds.Add((int)wfv.Itemvaluenumeric);
                }
            }

            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Taskformtype", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                // A negative number keeps the template's form type.
                if (wfv.Itemvaluenumeric != null && wfv.Itemvaluenumeric >= 0)
                {
                    initTask.Taskformtype = (int)wfv.Itemvaluenumeric;
                }
            }
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Taskformdefinition", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                if (!string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    initTask.Taskformdefinition = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring,
                        Contract.WorkflowModel.FieldReplacementEscapeConfiguration.EscapeSingleQuotes, false);
                }
            }
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Taskformhtml", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                if (!string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    initTask.Taskformhtml = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring);
                }
            }
            // The overrides are applied after the defaults above, so a non-empty workflow value
            // wins over the template text.
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Taskdisplayname", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                if (!string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    initTask.Taskdisplayname = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring);
                }
            }
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Taskdescription", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                if (!string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    initTask.Taskdescription = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring);
                }
            }
            wfv = w.WorkflowValues.Where(x => x.Itemkey.Equals(taskTemplate.TaskTemplateName + ".Taskcomment", StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            if (wfv != null)
            {
                if (!string.IsNullOrEmpty(wfv.Itemvaluestring))
                {
                    initTask.Taskcomment = fakeActionHost.ReplaceStringValues(wfv.Itemvaluestring);
                }
            }

            //Assign users, groups and roles
            var taskAssignments = AssignUsersGroupsAndRoles(session, workflowDummyUserSession, w, taskTemplate, initTask, assignedUsersAndGroupsIds, assignedUsersAndGroups, assignedRoles);

            List<string> logedAssignmentsList = new List<string>();
            // Only assignments the template asks to log are listed: roles by role name, users and
            // groups by Name. The joined text feeds the "AssignedTo" log messages.
            foreach (var assignment in taskAssignments)
            {
                if (taskTemplate.LogTaskAssignmentToRoles && !string.IsNullOrEmpty(assignment.Assignedtorole))
                    logedAssignmentsList.Add(assignment.Assignedtorole);
                if (taskTemplate.LogTaskAssignmentToUsersAndGroups && assignment.Assignedtogrouporuser != null)
                    logedAssignmentsList.Add(assignment.Assignedtogrouporuser.Name);
            }
            string logedAssignments = string.Join(", ", logedAssignmentsList);

            // Example: with no delay the dates are equal, the task starts in Init,
            // RunTaskTransition returns true and the instruction is queued again. With a delay the
            // task stays NotStarted until the poller sees that Datestarted has been reached.
            if (initTask.Datecreated == initTask.Datestarted)
            {
                initTask.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Init;  //We can start immidiately, else poller start the task
            }

            // Saved before the workflow update, because the new Taskid is read right afterwards as
            // the workflow's Currenttask.
            session.Save(initTask);
            w.Currenttask = initTask.Taskid;
            w.Currenttaskdisplayname = initTask.Taskdisplayname;
            w.Currenttasktemplate = initTask.Tasktemplate;
            session.Update(w);

            //Write log
            Contract.Common.LocalizedServerMessage localizedMessage = null;
            string logMetadata = null;
            switch (taskTemplate.TaskTemplateType)
            {
                case Contract.WorkflowModel.dvTaskTemplateTypes.Start:
                    localizedMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", "WorkflowEngine_StartTask");
                    // Only the Start task's log entry carries the instruction's metadata.
                    logMetadata = wpi.Metadata;
                    break;
                case Contract.WorkflowModel.dvTaskTemplateTypes.End:
                    localizedMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", "WorkflowEngine_EndTask");
                    break;
                case Contract.WorkflowModel.dvTaskTemplateTypes.MultiUser:
                    // fmtString is declared here and stays in scope for the default branch, which
                    // reuses it.
                    var fmtString = (string.IsNullOrEmpty(logedAssignments)) ? "WorkflowEngine_MultiUserTask" : "WorkflowEngine_MultiUserTaskAssignedTo";
                    localizedMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", fmtString, logedAssignments);
                    break;
                case Contract.WorkflowModel.dvTaskTemplateTypes.Auto:
                    localizedMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", "WorkflowEngine_AutoTask");
                    break;
                default:
                    fmtString = (string.IsNullOrEmpty(logedAssignments)) ? "WorkflowEngine_NewTask" : "WorkflowEngine_NewTaskAssignedTo";
                    localizedMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", fmtString, logedAssignments);
                    break;
            }
            CreateWorkflowLogEntry(session, w, initTask, Contract.WorkflowModel.dvTaskLogEntryType.TaskStarted, localizedMessage.LocalizedMessage, initTask.Lastactivityusername, logMetadata);

            // Takes the earliest of the new reminder, timeout and delayed start. A start equal to
            // the creation time is not a timer event, because that task is already in Init.
            DateTime nextTimerEvent = _nextTimerEvent;
            if (initTask.Reminddate != null && initTask.Reminddate < nextTimerEvent)
                nextTimerEvent = initTask.Reminddate.Value;
            if (initTask.Timeoutdate != null && initTask.Timeoutdate < nextTimerEvent)
                nextTimerEvent = initTask.Timeoutdate.Value;
            if (initTask.Datecreated != initTask.Datestarted && initTask.Datestarted < nextTimerEvent)
                nextTimerEvent = initTask.Datestarted;

            //Update next expiry in this instance for the poller method
            if (nextTimerEvent < _nextTimerEvent)
            {
                // Restarts the timer with the shorter interval. A date already passed gives 5000
                // ms, which keeps Interval positive.
                _wfPollerTimer.Stop();
                double timerInt = (nextTimerEvent - DateTime.Now).TotalMilliseconds;
                if (timerInt <= 0)
                {
                    timerInt = 5000;
                }
                _wfPollerTimer.Interval = timerInt;
                _wfPollerTimer.Start();
            }
            return initTask;
        }

        /// <summary>
        /// Rebuilds the task's assignment list from three sources and grants access rights on the
        /// workflow's objects. Ids in userOrGroupIdAssignment are added after an existence check
        /// only. The comma- or semicolon-separated list holds ids or names of users and groups, and
        /// the role list holds role names. The id list passed in is extended in place, so
        /// afterwards it names everyone who receives temporary or permanent rights. Returns a copy
        /// of the assignment list.
        /// </summary>
        internal static List<Data.Dal.Taskassignment> AssignUsersGroupsAndRoles(ISession session,
            Usersessions workflowDummyUserSession,
            Data.Dal.Workflow w,
            Contract.WorkflowModel.TaskTemplate taskTemplate,
            Data.Dal.Task t,
            List<int> userOrGroupIdAssignment,
            string userOrGroupAssignment,
            string roleAssignment)
        {
            // Existing assignments are cleared, so calling this again replaces the assignments
            // instead of adding to them.
            if (t.TaskAssignments == null)
            {
                t.TaskAssignments = new List<Data.Dal.Taskassignment>();
            }
            else
            {
                t.TaskAssignments.Clear();
            }

            //Users and Groups based on ID -- REGARDLESS object type!!!
            foreach (int userOrGroupId in userOrGroupIdAssignment)
            {
                // Ids from this list are accepted for any object type and any system, as long as
                // the object exists.
                var assignedToObj = session.Get<Data.Dal.Objects>(userOrGroupId);
                if (assignedToObj != null)
                {
                    t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                    {
                        Assignedtogrouporuser = assignedToObj,
                        Task = t
                    });
                }
            }

            //Users and Groups either based on ID or name
            if (!string.IsNullOrEmpty(userOrGroupAssignment))
            {
                // Example: "12; Sales,Approvers" splits into "12", " Sales" and "Approvers", and
                // each token is trimmed before use.
                var usersAndGroups = userOrGroupAssignment.Split(new char[] { ',', ';' });
                var userMan = new BusinessUserManagement(session);
                foreach (string uOg in usersAndGroups)
                {
                    int objId = 0;
                    // A token that is not an integer leaves objId at 0 and is treated as a name. A
                    // negative number is treated as a name as well.
                    try { objId = Convert.ToInt32(uOg.Trim()); } catch { }
                    if (objId > 0)
                    {
                        var assignedToObj = session.Get<Data.Dal.Objects>(objId);
                        // Numeric tokens are accepted only for objects of the session's system
                        // with Objecttype below 3 that are not yet assigned. The id is then
                        // recorded, so the same object named again later is skipped.
                        if (assignedToObj != null && assignedToObj.Systemreference == workflowDummyUserSession.Systemreference && assignedToObj.Objecttype < 3 && !userOrGroupIdAssignment.Contains(objId))   //Functional only
                        {
                            t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                            {
                                Assignedtogrouporuser = assignedToObj,
                                Task = t
                            });
                            userOrGroupIdAssignment.Add(objId);
                        }
                    }
                    else
                    {
                        //If user then same ID can't be a group or root group. This is checked during save though - not here.
                        var assignedToObj = userMan.GetUser(w.Systemreference, uOg.Trim());
                        if (assignedToObj != null)
                        {
                            if (!userOrGroupIdAssignment.Contains(assignedToObj.Objectid))
                            {
                                t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                                {
                                    Assignedtogrouporuser = assignedToObj,
                                    Task = t
                                });
                                userOrGroupIdAssignment.Add(assignedToObj.Objectid);
                            }
                        }
                        else
                        {
                            assignedToObj = userMan.GetGroup(w.Systemreference, uOg.Trim());
                            if (assignedToObj != null)
                            {
                                //Grant or user task => Display task, else all users in group
                                if (t.Tasktemplatetype == 3 || t.Tasktemplatetype == 2)
                                {
                                    if (!userOrGroupIdAssignment.Contains(assignedToObj.Objectid))
                                    {
                                        t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                                        {
                                            Assignedtogrouporuser = assignedToObj,
                                            Task = t
                                        });
                                        userOrGroupIdAssignment.Add(assignedToObj.Objectid);
                                    }
                                }
                                else if (t.Tasktemplatetype == 4)
                                {
                                    //Fetch all users, reset paging
                                    var conn = new BusinessConnector(session, workflowDummyUserSession);
                                    // Users are fetched in batches of 200, sorted by name.
                                    // pagingStart grows by one per round, and the loop ends when a
                                    // call returns fewer than 200 objects.
                                    int pagingCount = 200;
                                    int pagingStart = 0;
                                    int totalCount = 0;
                                    int exportedUsers = 0;
                                    // Only objects of type 1 are fetched for the group.
                                    int[] filterdObjectTypes = new int[] { 1 };    //function only
                                    do
                                    {
                                        var docSortOrder = new List<Contract.Common.dvSort>
                                    {
                                        new Contract.Common.dvSort() { SortProperty = Contract.Common.dvStandardField.Object_Name, SortOrder = Contract.Common.dvSortOrder.Asc }
                                    };
                                        var allObjs = conn.Browsing.GetObjectsForRoot((int)assignedToObj.Objectid, filterdObjectTypes, cyravik.Contract.Common.dvBrowseMode.Default, docSortOrder, pagingCount, pagingStart, out totalCount);
                                        exportedUsers = allObjs.Count;

                                        foreach (var u in allObjs)
                                        {
                                            if (!userOrGroupIdAssignment.Contains(u.Objectid))
                                            {
                                                t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                                                {
                                                    Assignedtogrouporuser = u,
                                                    Task = t
                                                });
                                                userOrGroupIdAssignment.Add(u.Objectid);
                                            }
                                        }
                                        pagingStart++;
                                    } while (exportedUsers == pagingCount);

                                }
                            }
                        }
                    }
                }
            }

            //Roles
            if (!string.IsNullOrEmpty(roleAssignment))
            {
                // Role names are trimmed, and each one is matched case-insensitively against the
                // system's role assignments.
                var roles = roleAssignment.Split(new char[] { ',', ';' }).Select(p => p.Trim()).ToList();
                foreach (var role in roles)
                {
                    var conn = new BusinessConnector(session, workflowDummyUserSession);
                    var roleAssignments = conn.WorkflowConfiguration.GetWorkflowRoleAssignments(w.Systemreference).Where(x => x.Role.Equals(role, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    //Get all users for a role, if workflow user is missing, user can't be assigned
                    if (t.Tasktemplatetype == 3 || t.Tasktemplatetype == 2)
                    {
                        t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                        {
                            Assignedtorole = role,
                            Task = t
                        });
                    }
                    else if (t.Tasktemplatetype == 4)
                    {
                        foreach (var ra in roleAssignments)
                        {
                            var u = session.Get<Data.Dal.Objects>(ra.User.Objectid);
                            if (u != null && !userOrGroupIdAssignment.Contains(ra.User.Objectid))
                            {
                                t.TaskAssignments.Add(new Data.Dal.Taskassignment()
                                {
                                    Assignedtogrouporuser = u,
                                    Task = t
                                });
                            }
                        }
                    }
                    // Role users are added to the id list for every task type, so they receive the
                    // access rights below even when the assignment itself names only the role.
                    foreach (var ra in roleAssignments)
                    {
                        if (!userOrGroupIdAssignment.Contains(ra.User.Objectid))
                            userOrGroupIdAssignment.Add(ra.User.Objectid);
                    }
                }
            }

            //Transient ACL setting (valid until transition) to workflow objects
            if (taskTemplate.TemporaryAccessRights > 0 && userOrGroupIdAssignment.Count > 0 && w.WorkflowObjects != null)
            {
                foreach (int assignedId in userOrGroupIdAssignment)
                {
                    foreach (var wfObj in w.WorkflowObjects)
                    {
                        var aclSec = new Data.Dal.Aclsecurity()
                        {
                            Secobject = wfObj.Object.Objectid,
                            Secuser = assignedId,
                            Sectype = 2,    //Workflow
                            Secright = taskTemplate.TemporaryAccessRights,
                            Validfrom = DateTime.Now,
                            Validto = DateTime.Now.AddYears(1),
                            Datecreated = DateTime.Now,
                            Usercreated = w.Usercreated,
                            Createdusername = string.Format("WF-{0}", w.Workflowid)
                        };

                        session.Save(aclSec);
                    }
                }
            }

            //Permanent ACL setting (until end of times per default) to workflow objects
            if (taskTemplate.PermanentAccessRights > 0 && userOrGroupIdAssignment.Count > 0 && w.WorkflowObjects != null)
            {
                foreach (int assignedId in userOrGroupIdAssignment)
                {
                    foreach (var wfObj in w.WorkflowObjects)
                    {
                        // Permanent rights use Sectype 3 and are upserted. An existing row for
                        // this object and user is updated with the template's rights; otherwise a
                        // new row is created. Both get the fixed end date set below.
                        var uacQuery = session.CreateCriteria<Data.Dal.Aclsecurity>()
                            .Add(Restrictions.Eq("Secobject", wfObj.Object.Objectid))
                            .Add(Restrictions.Eq("Secuser", assignedId))
                            .Add(Restrictions.Eq("Sectype", 3));

                        var aclSec = uacQuery.UniqueResult<Data.Dal.Aclsecurity>();
                        bool isNew = aclSec == null;
                        if (isNew)
                        {
                            //If user AC exists in ACL already, update setting - else create new ACL.
                            aclSec = new Data.Dal.Aclsecurity()
                            {
                                Secobject = wfObj.Object.Objectid,
                                Secuser = assignedId,
                                Sectype = 3,    //User and workflow
                                Datecreated = DateTime.Now,
                                Usercreated = w.Usercreated,
                                Createdusername = string.Format("WF-{0}", w.Workflowid)
                            };
                        }
                        aclSec.Secright = taskTemplate.PermanentAccessRights;
                        aclSec.Validfrom = DateTime.Now;
                        aclSec.Validto = new DateTime(2099, 12, 31); 

                        if (isNew)
                        {
                            session.Save(aclSec);
                        }
                        else
                        {
                            // Only updated rows record an editor, tagged with the same "WF-<id>"
                            // name used for created rows.
                            aclSec.Dateedited = DateTime.Now;
                            aclSec.Useredited = w.Usercreated;
                            aclSec.Editedusername = string.Format("WF-{0}", w.Workflowid);
                            session.Update(aclSec);
                        }
                    }
                }
            }

            return t.TaskAssignments.ToList();  //List copy no reference
        }

        /// <summary>
        /// Run Transition, True if end of task not reached
        /// </summary>
        private bool RunTaskTransition(ISession session, WorkflowProcessInstruction wpi, Data.Dal.Workflow w, Contract.WorkflowModel.WorkflowTemplate wfTemplate, Data.Dal.Task t, Contract.WorkflowModel.TaskTemplate tt, Usersessions workflowDummyUserSession, out List<int> writeLockAndReIndexObjects)
        {
            // Completes the current task and either ends the workflow or creates the destination
            // task. Temporary rights of the finished task are removed first. The return value
            // follows the new task's initial state from CreateTask: true for a task that starts at
            // once, false for a delayed task or an ended workflow.
            writeLockAndReIndexObjects = new List<int>();

            //Clean transient ACL before new ACL, with write lock for deleting the transient ACL and creating the new ACL
            if (tt.TemporaryAccessRights > 0 && w.WorkflowObjects != null)
            {
                // The write locks and "IND" commands cover both this delete and any rights
                // CreateTask adds. ProcessWorkflowInstruction releases the locks and activates the
                // commands after commit.
                writeLockAndReIndexObjects = SetAclSecurityWriteLock(w.WorkflowObjects);
                CreateIndexWriterQueueCommands(w.WorkflowObjects);
                // Deletes only Sectype 2 rows tagged with this workflow's "WF-<id>" name, leaving
                // other workflows' rows and permanent rights in place.
                var queryDeleteAcl = session.CreateQuery("DELETE FROM Aclsecurity a WHERE a.Secobject IN (:objList) AND a.Sectype=:wfSecType AND a.Createdusername=:wfId")
                .SetParameterList("objList", writeLockAndReIndexObjects)
                .SetInt32("wfSecType", 2)
                    .SetString("wfId", string.Format("WF-{0}", w.Workflowid));
                queryDeleteAcl.ExecuteUpdate();
            }

            // An End task finishes the workflow. Currenttask 0 and IsRunning 0 remove it from
            // every poller query.
            if (tt.TaskTemplateType == cyravik.Contract.WorkflowModel.dvTaskTemplateTypes.End)
            {
                //Task is completed and is End task
                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.NotStarted;
                t.Datecompleted = DateTime.Now;
                t.Lastactivityusername = w.Createdusername;
                t.Lastactivityuseremail = w.Createduseremail;
                t.Userlastactivity = w.Usercreated;
                t.Datelastactivity = DateTime.Now;
                session.Update(t);

                t.Workflow.Currenttask = 0;
                t.Workflow.Currenttaskdisplayname = null;
                t.Workflow.Currenttasktemplate = null;
                t.Workflow.IsRunning = 0;
                session.Update(t.Workflow);
                return false;
            }

            Contract.WorkflowModel.TaskTransitionTemplate transitionTemplate = null;
            // The task result picks the transition by case-insensitive match. Example: result
            // "approved" matches a transition whose result is "Approved".
            if (!string.IsNullOrEmpty(t.Taskresult))
            {
                transitionTemplate = tt.TaskTransitions.Where(x => !string.IsNullOrEmpty(x.TaskResult) &&
                    x.TaskResult.Equals(t.Taskresult, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
            }
            // Without a matching result, the transition marked as default is used.
            if (transitionTemplate == null)
            {
                transitionTemplate = tt.TaskTransitions.Where(x => x.IsDefaultTransition == true).FirstOrDefault();
            }
            if (transitionTemplate == null)
            {
                // When no transition exists at all, the workflow stops: the task is completed, a
                // WorkflowStopped log entry is written, and a non-successful finish event is
                // recorded for every attached object.
                t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.NotStarted;
                t.Datecompleted = DateTime.Now;
                t.Lastactivityusername = w.Createdusername;
                t.Lastactivityuseremail = w.Createduseremail;
                t.Userlastactivity = w.Usercreated;
                t.Datelastactivity = DateTime.Now;
                session.Update(t);

                t.Workflow.Currenttask = 0;
                t.Workflow.Currenttaskdisplayname = null;
                t.Workflow.Currenttasktemplate = null;
                t.Workflow.IsRunning = 0;
                session.Update(t.Workflow);

                Contract.Common.LocalizedServerMessage localizedMessage = LocalizedMessageHelper.GetMessage(workflowDummyUserSession, "WorkflowEngine", "WorkflowEngine_NoTransitionFound", t.Taskdisplayname, t.Taskresult);
                CreateWorkflowLogEntry(session, w, t, Contract.WorkflowModel.dvTaskLogEntryType.WorkflowStopped, localizedMessage.LocalizedMessage, t.Lastactivityusername, null);

                //Send Workflow log event
                if (w.WorkflowObjects != null)
                {
                    foreach (Workflowobject workflowObject in w.WorkflowObjects)
                    {
                        Objects obj = session.Get<Objects>(workflowObject.Object.Objectid);
                        EventLogger.LogEvent(session, obj, workflowObject.Version, null, w.Workflowdisplayname, workflowDummyUserSession, cyravik.Contract.Common.dvEvent.WorkflowNonSuccessfulFinish);
                    }
                }

                return false;
            }

            t.Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.NotStarted;
            t.Datecompleted = DateTime.Now;
            session.Update(t);

            // FirstOrDefault returns null when no task template has the destination name.
            var dt = wfTemplate.TaskTemplates.Where(x => x.TaskTemplateName.Equals(transitionTemplate.DestinationTask, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

            // Locks are taken here only when the finished task did not already lock the objects
            // and the destination task grants rights.
            if (writeLockAndReIndexObjects.Count == 0)
            {
                if (dt.TemporaryAccessRights > 0 || dt.PermanentAccessRights > 0)
                {
                    writeLockAndReIndexObjects = SetAclSecurityWriteLock(w.WorkflowObjects);
                    CreateIndexWriterQueueCommands(w.WorkflowObjects);
                }
            }

            // CreateTask also moves the workflow's current task to the new task and adjusts the
            // poller timer.
            var tsk = CreateTask(session, wpi, w, workflowDummyUserSession, wfTemplate, dt);

            if (tsk.Tasksystemstate == (int)Contract.WorkflowModel.dvTaskState.NotStarted) //last ended task
                return false;
            else    //Wait for timer
                return true;
        }

        /// <summary>
        /// Write-locks every workflow object for access rule updates and returns their ids. The
        /// caller releases them after commit through RemoveAclSecurityWriteLock.
        /// </summary>
        private List<int> SetAclSecurityWriteLock(IList<Data.Dal.Workflowobject> workflowObjects)
        {
            var objIdList = new List<int>();
            if (workflowObjects != null)
            {
                foreach (var obj in workflowObjects)
                {
                    objIdList.Add(obj.Object.Objectid);
                    AccessRuleUpdateBackgroundTask.AddWAclSecurityWriteLock(this, obj.Object.Objectid, true);
                }
            }
            return objIdList;
        }

        /// <summary>
        /// Writes one "IND" index command per workflow object. ProcessWorkflowInstruction activates
        /// them after commit through ActivateIndexWorkerQueueCommand.
        /// </summary>
        private void CreateIndexWriterQueueCommands(IList<Data.Dal.Workflowobject> workflowObjects)
        {
            if (workflowObjects != null)
            {
                foreach (var obj in workflowObjects)
                {
                    var cmd = new IndexDataCollectorBackgroundTask.IndexWorkerQueueCommand()
                    {
                        Idxobject = obj.Object.Objectid,
                        Taskpending = "IND"
                    };
                    IndexDataCollectorBackgroundTask.WriteNewIndexWorkerQueueCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Runs the given actions one after another on a pool thread. Each action class is looked
        /// up by its upper-cased name, instantiated, and given its own WorkflowActionHost,
        /// initialised in a separate unit of work. The action is then configured from the template,
        /// checked against its start condition, and run. The task DTO returned by
        /// FinalizeActionHost is passed on to the next action. An unknown action class, any
        /// exception, or a Failure result makes the method throw, which faults the task and leads
        /// to an Error instruction.
        /// </summary>
        private void RunTaskActions(Contract.Dto.dtoWorkflow dtoW,
            Contract.Dto.dtoTask dtoT,
            IList<cyravik.Contract.Dto.dtoTask> dtoTaskList,
            Contract.WorkflowModel.dvTaskState taskState,
            List<Contract.WorkflowModel.TaskActionTemplate> taskActionTemplates,
            Usersessions workflowDummyUserSession)
        {
            bool errorInAnyWorkflowAction = false;
            foreach (var actionTemplateConfig in taskActionTemplates)
            {
                // Plugin type keys are compared in upper case, so the configured class name is
                // matched case-insensitively.
                if (Common.StaticObjects.WorkflowActionPluginTypes.ContainsKey(actionTemplateConfig.ActionClass.ToUpper()))
                {
                    _log.DebugFormat("Preparing to run workflow action {0} in workflow {1} (ID: {2}) / task {3} (ID: {4})", actionTemplateConfig.ActionClass, dtoW.Workflowname, dtoW.Workflowid, dtoT.Tasktemplate, dtoT.Taskid);

                    var actionClassType = Common.StaticObjects.WorkflowActionPluginTypes[actionTemplateConfig.ActionClass.ToUpper()].WorkflowActionType;
                    var actionInfo = Common.StaticObjects.WorkflowActionPluginTypes[actionTemplateConfig.ActionClass.ToUpper()].ActionInfo;
                    var actionObj = (Contract.Plugins.WorkflowActionPlugin.IWorkflowAction)Activator.CreateInstance(actionClassType);

                    var actionHost = new WorkflowActionHost(dtoW, dtoT, actionInfo, taskState, dtoTaskList, workflowDummyUserSession);
                    // Each action gets its own unit of work, committed before the action runs.
                    UnitOfWork uow = new UnitOfWork(null);
                    UnitOfWorkHelpers.Run(uow, (ISession session) =>
                    {
                        actionHost.InitActionHost(session);
                    }, System.Data.IsolationLevel.ReadUncommitted);
                    actionObj.WorkflowActionHost = actionHost;

                    //init actionObj
                    if (actionTemplateConfig.ActionConfig != null && actionTemplateConfig.ActionConfig.Count > 0)
                    {
                        // Only properties marked with the configuration attribute are set. Each
                        // takes its value from the config entry whose FieldName matches the
                        // attribute's FieldName, ignoring case.
                        IEnumerable<System.Reflection.PropertyInfo> pInfoProperties = actionClassType.GetProperties().Where(prop => prop.IsDefined(typeof(Contract.Plugins.WorkflowActionPlugin.WorkflowActionConfigurationAttribute), false));
                        foreach (PropertyInfo pInfo in pInfoProperties)
                        {
                            Contract.Plugins.WorkflowActionPlugin.WorkflowActionConfigurationAttribute[] customAttrs =
                                (Contract.Plugins.WorkflowActionPlugin.WorkflowActionConfigurationAttribute[])pInfo.GetCustomAttributes(typeof(Contract.Plugins.WorkflowActionPlugin.WorkflowActionConfigurationAttribute), false);
                            // A property carrying the attribute more than once is skipped.
                            if (customAttrs != null && customAttrs.Length == 1)
                            {
                                Contract.Plugins.WorkflowActionPlugin.WorkflowActionConfigurationAttribute wfCfgAttr = customAttrs[0];
                                Contract.Common.dvObjectProperty actObjCfgAttr = actionTemplateConfig.ActionConfig.Where(p => p.FieldName.Equals(wfCfgAttr.FieldName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                                if (actObjCfgAttr != null)
                                {
                                    switch (actObjCfgAttr.FieldType.ToUpper())
                                    {
                                        case "B":
                                            // For B, C, D and N, a non-empty string value is
                                            // placeholder-expanded and converted. A failed
                                            // conversion is ignored and the property keeps its
                                            // default. Without a string, the entry's typed value
                                            // is used.
                                            if (!string.IsNullOrEmpty(actObjCfgAttr.FieldValueString))
                                            {
                                                try
                                                {
                                                    bool val = Convert.ToBoolean(actionHost.ReplaceStringValues(actObjCfgAttr.FieldValueString, wfCfgAttr.ReplaceEmptyStringsByNullText));
                                                    pInfo.SetValue(actionObj, val, null);
                                                }
                                                catch { }
                                            }
                                            else
                                                pInfo.SetValue(actionObj, actObjCfgAttr.FieldValueBool, null);
                                            break;
                                        case "C":
                                            if (!string.IsNullOrEmpty(actObjCfgAttr.FieldValueString))
                                            {
                                                try
                                                {
                                                    // Currency values are converted using the session
                                                    // and the entry's field format, not with Convert.
                                                    double val = Helper.clsHelper.ToDoubleDv(actionHost.ReplaceStringValues(actObjCfgAttr.FieldValueString, wfCfgAttr.ReplaceEmptyStringsByNullText), workflowDummyUserSession, actObjCfgAttr.FieldFormat);
                                                    pInfo.SetValue(actionObj, val, null);
                                                }
                                                catch { }
                                            }
                                            else
                                                pInfo.SetValue(actionObj, actObjCfgAttr.FieldValueCurrency, null);
                                            break;
                                        case "D":
                                            if (!string.IsNullOrEmpty(actObjCfgAttr.FieldValueString))
                                            {
                                                try
                                                {
                                                    // Convert.ToDateTime parses with the current
                                                    // culture, which the caller set from the registered
                                                    // system.
                                                    DateTime val = Convert.ToDateTime(actionHost.ReplaceStringValues(actObjCfgAttr.FieldValueString, wfCfgAttr.ReplaceEmptyStringsByNullText));
                                                    pInfo.SetValue(actionObj, val, null);
                                                }
                                                catch { }
                                            }
                                            else
                                                pInfo.SetValue(actionObj, actObjCfgAttr.FieldValueDateTime, null);
                                            break;
                                        case "N":
                                            if (!string.IsNullOrEmpty(actObjCfgAttr.FieldValueString))
                                            {
                                                try
                                                {
                                                    int val = Convert.ToInt32(actionHost.ReplaceStringValues(actObjCfgAttr.FieldValueString, wfCfgAttr.ReplaceEmptyStringsByNullText));
                                                    pInfo.SetValue(actionObj, val, null);
                                                }
                                                catch { }
                                            }
                                            else
                                                pInfo.SetValue(actionObj, actObjCfgAttr.FieldValueNumeric, null);
                                            break;
                                        case "S":
                                        default:
                                            //One-for-All Helper functions
                                            if (wfCfgAttr.ReadOnly)
                                                pInfo.SetValue(actionObj, actObjCfgAttr.FieldValueString, null);
                                            else
                                                pInfo.SetValue(actionObj, actionHost.ReplaceStringValues(actObjCfgAttr.FieldValueString, wfCfgAttr.ReplaceEmptyStringsByNullText), null);
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    WorkflowActionStartConditionChecker conCheck = new WorkflowActionStartConditionChecker();
                    // A false start condition skips only this action; the loop continues with the
                    // next one.
                    if (!conCheck.ShouldRunThisAction(dtoW, dtoT, actionHost.WorkflowFieldsReplacementDictionary, actionTemplateConfig))
                        //Condition test false - no exception if value could not be evaluated...)
                        continue;

                    var resultOfAction = actionObj.RunAction();

                    //We only fail on task action exceptions. Thus, only catch those exceptions
                    if (resultOfAction == Contract.Plugins.WorkflowActionPlugin.WorkflowActionResult.Success)
                    {
                        _log.DebugFormat("Successfully terminated workflow action {0} in workflow {1} (ID: {2}) / task {3} (ID: {4})", actionTemplateConfig.ActionClass, dtoW.Workflowname, dtoW.Workflowid, dtoT.Tasktemplate, dtoT.Taskid);
                    }
                    else if (resultOfAction == Contract.Plugins.WorkflowActionPlugin.WorkflowActionResult.Failure)
                    {
                        //The action returned 'Failed', stop running further actions
                        errorInAnyWorkflowAction = true;
                        _log.ErrorFormat("Error in workflow action {0} in workflow {1} (ID: {2}) / task {3} (ID: {4})", actionTemplateConfig.ActionClass, dtoW.Workflowname, dtoW.Workflowid, dtoT.Tasktemplate, dtoT.Taskid);
                        // Failure stops the loop at this action. Later actions do not run, and no
                        // DTO is finalized for this one.
                        break;
                    }

                    // Use dtoTask from this action run and pass it to the next
                    dtoT = actionHost.FinalizeActionHost();
                }
                else
                {
                    //Cannot be tolerated
                    string errorMessage = string.Format("Workflow engine error (RunTaskActions): Action {0} not found in workflow {1} (ID: {2}) and task {3} (ID: {4})", actionTemplateConfig.ActionClass, dtoW.Workflowname, dtoW.Workflowid, dtoT.Tasktemplate, dtoT.Taskid);
                    // Throwing ends the loop at once, so later actions do not run either.
                    throw new WorkflowActionException(errorMessage);
                }
            }

            //Fail if any action failed
            if (errorInAnyWorkflowAction)
            {
                // The exception marks the action task as faulted, and the continuation turns that
                // into an Error instruction.
                throw new WorkflowActionException("Error while running workflow actions");
            }
        }

        private void ContinueTaskAfterActions(Contract.Dto.dtoWorkflow dtoW,
            Contract.Dto.dtoTask dtoT,
            Contract.WorkflowModel.dvTaskState currentTaskState,
            WorkflowProcessInstruction previousWorkflowProcessInstruction
            )
        {
            // Queues an Advance instruction for the task after its actions succeeded.
            // Tasksystemstate is the in-progress state written before the actions, so the
            // instruction passes the stale-state check unless the task has moved since. The
            // assignment id and validation result of the previous instruction are carried over for
            // the multi-user completion check.
            WorkflowProcessInstruction wpi = null;
            try
            {
                wpi = new WorkflowProcessInstruction()
                {
                    Currenttask = dtoT.Taskid,
                    Currenttaskassignment = previousWorkflowProcessInstruction?.Currenttaskassignment ?? 0,  //for multiuser reasons
                    CurrentValidationResult = previousWorkflowProcessInstruction?.CurrentValidationResult,
                    InstructionType = WorkflowInstructionType.Advance,
                    Tasksystemstate = dtoT.Tasksystemstate,
                    Workflowid = dtoW.Workflowid
                };
            }
            catch (Exception ex)
            {
                string message = $"Workflow engine error: Unhandled exception while finishing workflow actions on state '{currentTaskState}' for workflow ID {dtoW.Workflowid}, task {dtoT.Tasktemplate}";
                _log.Error(message, ex);
            }
            if (wpi != null)
                QueueWorkflowProcessInstruction(wpi, WorkflowInstructionPriority.High);
        }

        private void SetTaskToFaulted(Contract.Dto.dtoWorkflow dtoW,
            Contract.Dto.dtoTask dtoT,
            Contract.WorkflowModel.dvTaskState currentTaskState,
            AggregateException taskActionException,
            WorkflowProcessInstruction previousWorkflowProcessInstruction
            )
        {
            // Queues an Error instruction carrying the same fields as ContinueTaskAfterActions.
            // Processing it runs the task's Error actions instead of the actions of the current
            // state. A failure while building or queuing the instruction is only logged.
            try
            {
                var wpi = new WorkflowProcessInstruction()
                {
                    Currenttask = dtoT.Taskid,
                    Currenttaskassignment = previousWorkflowProcessInstruction?.Currenttaskassignment ?? 0,
                    CurrentValidationResult = previousWorkflowProcessInstruction?.CurrentValidationResult,
                    InstructionType = WorkflowInstructionType.Error,
                    Tasksystemstate = dtoT.Tasksystemstate,
                    Workflowid = dtoW.Workflowid
                };
                QueueWorkflowProcessInstruction(wpi, WorkflowInstructionPriority.High);
            }
            catch (Exception ex)
            {
                string message = $"Workflow engine error (SetTaskToFaulted): Unhandled exception while finishing workflow actions (with error) on state '{currentTaskState}' for workflow ID {dtoW.Workflowid}, task {dtoT.Tasktemplate}";
                _log.Error(message, ex);
            }
        }

        private void _wfPollerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped at once, so a long poll cannot overlap the next Elapsed event. The finally
            // block always restarts the timer.
            _wfPollerTimer.Stop();
            // Each of the four queries reads at most this many rows. A full batch sets
            // continueBatch, so the next poll follows after 5 s instead of waiting for the next
            // due date.
            int maxBatchSize = 200;
            bool continueBatch = false;
            _lastRuntime = DateTime.Now;
            try
            {
                // With 500 or more queued instructions the poll is skipped. The finally block
                // still reschedules the timer, so polling resumes once the queue has drained.
                if (_workflowProcessQueue.Count >= 500)
                {
                    return;
                }
                List<WorkflowProcessInstruction> pollerCommandList = new List<WorkflowProcessInstruction>();
                // The rows are only read here. Instructions are queued after the unit of work
                // completes.
                UnitOfWorkHelpers.Run(new UnitOfWork(null), (ISession session) =>
                {
                    // Due starts: current tasks of running workflows that are NotStarted and whose
                    // Datestarted has been reached, oldest first. Completed tasks also stay in
                    // NotStarted, but the current-task join excludes them.
                    var c = session.CreateCriteria<Data.Dal.Task>("t")
                        .CreateAlias("Workflow", "wf", JoinType.InnerJoin)
                        .Add(Restrictions.Eq("wf.IsRunning", 1))
                        .Add(Restrictions.EqProperty("t.Taskid", "wf.Currenttask"))
                        .Add(Restrictions.Eq("t.Tasksystemstate", (int)Contract.WorkflowModel.dvTaskState.NotStarted))
                        .Add(Restrictions.Le("t.Datestarted", DateTime.Now))
                        .SetMaxResults(maxBatchSize)
                        .AddOrder(Order.Asc("t.Datestarted"));

                    IList<Data.Dal.Task> pollerListStart = c.List<Data.Dal.Task>();
                    if (pollerListStart.Count == maxBatchSize)
                        continueBatch = true;   //As there might be many more workflows to start
                    foreach (var t in pollerListStart)
                    {
                        pollerCommandList.Add(new WorkflowProcessInstruction()
                        {
                            Currenttask = t.Taskid,
                            InstructionType = WorkflowInstructionType.Start,
                            Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.NotStarted,
                            Workflowid = t.Workflow.Workflowid
                        });
                    }

                    // Due reminders: waiting current tasks whose Reminddate has passed and whose
                    // Datesentreminder is empty, so each task is reminded once.
                    c = session.CreateCriteria<Data.Dal.Task>("t")
                        .CreateAlias("Workflow", "wf", JoinType.InnerJoin)
                        .Add(Restrictions.Eq("wf.IsRunning", 1))
                        .Add(Restrictions.EqProperty("t.Taskid", "wf.Currenttask"))
                        .Add(Restrictions.Eq("t.Tasksystemstate", (int)Contract.WorkflowModel.dvTaskState.Wait))
                        .Add(Restrictions.IsNull("t.Datesentreminder"))
                        .Add(Restrictions.Le("t.Reminddate", DateTime.Now))
                        .SetMaxResults(maxBatchSize)
                        .AddOrder(Order.Asc("t.Reminddate"));

                    IList<Data.Dal.Task> pollerListRemind = c.List<Data.Dal.Task>();
                    if (pollerListRemind.Count == maxBatchSize)
                        continueBatch = true;   //As there might be many more workflows to start
                    foreach (var t in pollerListRemind)
                    {
                        pollerCommandList.Add(new WorkflowProcessInstruction()
                        {
                            Currenttask = t.Taskid,
                            InstructionType = WorkflowInstructionType.Remind,
                            Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Wait,
                            Workflowid = t.Workflow.Workflowid
                        });
                    }

                    // Due timeouts: waiting current tasks past their Timeoutdate. Such a task is
                    // selected on every poll until processing of the Timeout instruction moves it
                    // out of Wait.
                    c = session.CreateCriteria<Data.Dal.Task>("t")
                        .CreateAlias("Workflow", "wf", JoinType.InnerJoin)
                        .Add(Restrictions.Eq("wf.IsRunning", 1))
                        .Add(Restrictions.EqProperty("t.Taskid", "wf.Currenttask"))
                        .Add(Restrictions.Eq("t.Tasksystemstate", (int)Contract.WorkflowModel.dvTaskState.Wait))
                        .Add(Restrictions.Le("t.Timeoutdate", DateTime.Now))
                        .SetMaxResults(maxBatchSize)
                        .AddOrder(Order.Asc("t.Timeoutdate"));

                    IList<Data.Dal.Task> pollerListTimeout = c.List<Data.Dal.Task>();
                    if (pollerListTimeout.Count == maxBatchSize)
                        continueBatch = true;   //As there might be many more workflows to start
                    foreach (var t in pollerListTimeout)
                    {
                        pollerCommandList.Add(new WorkflowProcessInstruction()
                        {
                            Currenttask = t.Taskid,
                            InstructionType = WorkflowInstructionType.Timeout,
                            Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.Wait,
                            Workflowid = t.Workflow.Workflowid
                        });
                    }

                    // Workflows with Currenttask -1 have been started but have no task yet. Their
                    // Start instruction makes ProcessWorkflowInstruction create the Start task.
                    c = session.CreateCriteria<Data.Dal.Workflow>()
                        .Add(Restrictions.Eq("IsRunning", 1))
                        .Add(Restrictions.Eq("Currenttask", -1))
                        .SetMaxResults(maxBatchSize);
                    IList<Data.Dal.Workflow> pollerListHotWorkflows = c.List<Data.Dal.Workflow>();
                    if (pollerListHotWorkflows.Count == maxBatchSize)
                        continueBatch = true;   //As there might be many more workflows to start
                    foreach (var hw in pollerListHotWorkflows)
                    {
                        pollerCommandList.Add(new WorkflowProcessInstruction()
                        {
                            Currenttask = -1,
                            InstructionType = WorkflowInstructionType.Start,
                            Tasksystemstate = (int)Contract.WorkflowModel.dvTaskState.NotStarted,
                            Workflowid = hw.Workflowid
                        });
                    }
                }, System.Data.IsolationLevel.ReadUncommitted);

                foreach (WorkflowProcessInstruction wpi in pollerCommandList)
                    QueueWorkflowProcessInstruction(wpi, WorkflowInstructionPriority.Low);
            }
            catch (Exception ex)
            {
                string message = "Workflow engine error: Unhandled exception while running workflow poller.";
                _log.Error(message, ex);
            }
            finally
            {
                // Recomputed after every poll, including polls that failed or were skipped.
                _nextTimerEvent = GetNextTimerEvent();
                double timerInt = (_nextTimerEvent - DateTime.Now).TotalMilliseconds;
                // Example: if the earliest due date is 3 minutes away, the interval is 180000 ms.
                // A due time already reached, or a full batch, gives 5000 ms.
                if (timerInt <= 0 || continueBatch)
                {
                    timerInt = 5000;
                }
                _wfPollerTimer.Interval = timerInt;
                _wfPollerTimer.Start();
            }
        }


        /// <summary>
        /// Returns the earliest of four times: the start date of the first not-started current
        /// task, the first unsent reminder, the first timeout of a waiting task, and now if a
        /// workflow still awaits its first task. The result is capped at ten minutes ahead and
        /// never earlier than now. On an error, the exception is logged and the value found so far
        /// is returned.
        /// </summary>
        private DateTime GetNextTimerEvent()
        {
            // Example: when nothing is pending, the result lies ten minutes from now.
            DateTime dtNextTimerEvent = DateTime.Now.AddMinutes(_defaultWorkflowPollerInterval);
            try
            {
                UnitOfWorkHelpers.Run(new UnitOfWork(null), (ISession session) =>
                {
                    // Unlike the poller, these queries apply no date limit: the earliest pending
                    // start, past or future, is taken.
                    var c = session.CreateCriteria<Data.Dal.Task>("t")
                    .CreateAlias("Workflow", "wf", JoinType.InnerJoin)
                    .Add(Restrictions.Eq("wf.IsRunning", 1))
                    .Add(Restrictions.EqProperty("t.Taskid", "wf.Currenttask"))
                    .Add(Restrictions.Eq("t.Tasksystemstate", (int)Contract.WorkflowModel.dvTaskState.NotStarted))
                    .SetMaxResults(1)
                    .AddOrder(Order.Asc("t.Datestarted"));

                    Data.Dal.Task pollerListStart = c.UniqueResult<Data.Dal.Task>();
                    if (pollerListStart != null && pollerListStart.Datestarted < dtNextTimerEvent)
                    {
                        dtNextTimerEvent = pollerListStart.Datestarted;
                    }

                    c = session.CreateCriteria<Data.Dal.Task>("t")
                        .CreateAlias("Workflow", "wf", JoinType.InnerJoin)
                        .Add(Restrictions.Eq("wf.IsRunning", 1))
                        .Add(Restrictions.EqProperty("t.Taskid", "wf.Currenttask"))
                        .Add(Restrictions.Eq("t.Tasksystemstate", (int)Contract.WorkflowModel.dvTaskState.Wait))
                        .Add(Restrictions.IsNotNull("t.Reminddate"))
                        .Add(Restrictions.IsNull("t.Datesentreminder"))
                        .SetMaxResults(1)
                        .AddOrder(Order.Asc("t.Reminddate"));

                    Data.Dal.Task pollerListRemind = c.UniqueResult<Data.Dal.Task>();
                    if (pollerListRemind != null && pollerListRemind.Reminddate < dtNextTimerEvent)
                    {
                        dtNextTimerEvent = (DateTime)pollerListRemind.Reminddate;
                    }

                    c = session.CreateCriteria<Data.Dal.Task>("t")
                        .CreateAlias("Workflow", "wf", JoinType.InnerJoin)
                        .Add(Restrictions.Eq("wf.IsRunning", 1))
                        .Add(Restrictions.EqProperty("t.Taskid", "wf.Currenttask"))
                        .Add(Restrictions.Eq("t.Tasksystemstate", (int)Contract.WorkflowModel.dvTaskState.Wait))
                        .Add(Restrictions.IsNotNull("t.Timeoutdate"))
                        .SetMaxResults(1)
                        .AddOrder(Order.Asc("t.Timeoutdate"));

                    Data.Dal.Task pollerListTimeout = c.UniqueResult<Data.Dal.Task>();
                    if (pollerListTimeout != null && pollerListTimeout.Timeoutdate < dtNextTimerEvent)
                    {
                        dtNextTimerEvent = (DateTime)pollerListTimeout.Timeoutdate;
                    }

                    c = session.CreateCriteria<Data.Dal.Workflow>()
                        .Add(Restrictions.Eq("IsRunning", 1))
                        .Add(Restrictions.Eq("Currenttask", -1))
                        .SetMaxResults(1);
                    var pollerListHotWorkflows = c.List<Data.Dal.Workflow>();
                    if (pollerListHotWorkflows.Count > 0)
                    {
                        dtNextTimerEvent = DateTime.Now;
                    }
                }, System.Data.IsolationLevel.ReadUncommitted);
            }
            catch (Exception ex)
            {
                string message = "Workflow engine error: Unhandled exception while determining next workflow event.";
                _log.Error(message, ex);
            }

            // Past dates are clamped to now. Callers then compute an interval of zero or less and
            // replace it with their own minimum (500 ms or 5000 ms).
            if (dtNextTimerEvent < DateTime.Now)
                dtNextTimerEvent = DateTime.Now;
            return dtNextTimerEvent;
        }

        #endregion IServerBackgroundTask-Eigenschaften und  -Methoden  
    }
}
