using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Web;
using cyravik.Contract.WorkflowModel;
using cyravik.Data.Dal;
using cyravik.Services.BackgroundTasks;
using cyravik.Services.Common;
using cyravik.Services.Configuration;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;

namespace cyravik.Services.WorkflowRuntime
{
    /// <summary>
    /// Workflows and tasks at run time: the active user's tasks, workflow counts, starting and
    /// stopping workflows.
    /// </summary>
    internal class BusinessWorkflow : BusinessBase
    {
        internal BusinessWorkflow(BusinessContext context) : base(context)
        {
        }

        #region Start
        /// <summary>
        /// Creates a running workflow of a model with its objects and start values. The workflow
        /// engine's poller starts it (Currenttask -1). Returns null when skipping was asked for and
        /// a workflow of this model already runs on the first object.
        /// </summary>
        internal Data.Dal.Workflow StartWorkflow(int workflowModelId, List<WorkflowObject> workflowObjects, List<dvObjectProperty> workflowValues, bool skipWhenRunningWorkflowExists)
        {
            Workflowmodel model = Session.Get<Workflowmodel>(workflowModelId);
            // A disabled model is reported the same way as a missing one.
            if (model == null || !model.Enabled)
            {
                Throw<WorkflowNotFoundException>("StartWorkflow", null);
            }

            WorkflowObject first = workflowObjects?.FirstOrDefault();
            Objects firstObject = first != null ? Session.Get<Objects>(first.ObjectId) : null;

            // Only the first object is checked: a running workflow of the same model on any later
            // object does not stop the start. Without objects there is no check at all.
            if (skipWhenRunningWorkflowExists && firstObject != null)
            {
                int running = Session.CreateCriteria<Workflowobject>("wo")
                    .CreateAlias("wo.Workflow", "w")
                    .Add(Restrictions.Eq("wo.Object", firstObject))
                    .Add(Restrictions.Eq("w.IsRunning", 1))
                    .Add(Restrictions.Eq("w.Workflowmodel", model))
                    .SetProjection(Projections.RowCount())
                    .UniqueResult<int>();
                if (running > 0)
                {
                    return null;
                }
            }

            // One timestamp serves as both creation and last activity, so the two match on a new
            // workflow.
            DateTime now = DateTime.Now;
            // Firstobjectid and Firstobjecttypeid stay 0 when no objects were given or the first
            // object no longer exists.
            Data.Dal.Workflow w = new Data.Dal.Workflow()
            {
                Systemreference = model.Systemreference,
                Workflowmodel = model,
                IsRunning = 1,
                Currenttask = -1,
                Datecreated = now,
                Usercreated = ActiveUserSession.User,
                Createdusername = ActiveUserSession.Userloginname,
                Workflowname = model.Name,
                Workflowdisplayname = model.Displayname,
                Workflowdescription = model.Description,
                Datelastactivity = now,
                Userlastactivity = ActiveUserSession.User,
                Lastactivityusername = ActiveUserSession.Userloginname,
                Firstobjectid = firstObject != null ? firstObject.Objectid : 0,
                Firstobjecttypeid = firstObject != null ? firstObject.Objecttype : 0
            };
            // The workflow is saved before its objects and values so they reference a persistent
            // workflow, and so w.Workflowid is set for the log line.
            Session.Save(w);

            if (workflowObjects != null)
            {
                foreach (WorkflowObject wo in workflowObjects)
                {
                    Objects o = Session.Get<Objects>(wo.ObjectId);
                    // Objects that cannot be loaded are skipped without an error.
                    if (o == null) continue;
                    Session.Save(new Workflowobject() { Workflow = w, Object = o, Version = wo.VersionId });
                }
            }

            if (workflowValues != null)
            {
                // Values without a field name are dropped. Keys are stored upper-cased, so
                // "approved" becomes "APPROVED". A missing type becomes "S", and "b" becomes "B".
                foreach (dvObjectProperty p in workflowValues.Where(x => !string.IsNullOrEmpty(x.FieldName)))
                {
                    string type = string.IsNullOrEmpty(p.FieldType) ? "S" : p.FieldType.ToUpper();
                    Session.Save(new Workflowvalue()
                    {
                        Workflow = w,
                        Itemkey = p.FieldName.ToUpper(),
                        Itemdatatype = type,
                        Itemvaluestring = p.FieldValueString,
                        Itemvaluebool = p.FieldValueBool,
                        Itemvaluedatetime = p.FieldValueDateTime,
                        Itemvaluenumeric = p.FieldValueNumeric,
                        Itemvaluecurrency = p.FieldValueCurrency
                    });
                }
            }

            aku.InfoFormat("StartWorkflow: workflow {0} of model {1} ({2}) created by {3}", w.Workflowid, model.Workflowmodelid, model.Name, ActiveUserSession.Userloginname);
            return w;
        }
        #endregion

        #region Tasks
        /// <summary>
        /// Open tasks of running workflows in the user's system that wait for the user: assigned
        /// to the user, one of the user's groups or one of the user's workflow roles. PageSize 0
        /// returns no tasks, only the count.
        /// </summary>
        internal IList<Data.Dal.Task> GetTasks(Contract.Operations.Workflow.GetTasks request, out int totalCount, out IList<string> validationMessages)
        {
            validationMessages = new List<string>();
            // A UserId of 0 or below means the active user.
            int userId = request.UserId > 0 ? request.UserId : ActiveUserSession.User;

            List<int> userAndGroups = new List<int>() { userId };
            Objects user = Session.Get<Objects>(userId);
            // The user's parent object is counted as the user's group.
            if (user != null && user.Parentobject > 0) userAndGroups.Add(user.Parentobject);
            // The session's group is only added when the active user lists their own tasks. For
            // another user, only that user's parent object is used.
            if (userId == ActiveUserSession.User && ActiveUserSession.Usergroup > 0 && !userAndGroups.Contains(ActiveUserSession.Usergroup))
            {
                userAndGroups.Add(ActiveUserSession.Usergroup);
            }

            IList<string> roles = Business.WorkflowConfiguration.GetWorkflowRolesForUsers(new List<int>() { userId })
                .Where(x => !string.IsNullOrEmpty(x)).ToList();

            // A left join keeps assignments that name only a role (no user or group), so the role
            // condition below can still match them.
            var assigned = DetachedCriteria.For<Taskassignment>("ta")
                .CreateAlias("ta.Assignedtogrouporuser", "u", NHibernate.SqlCommand.JoinType.LeftOuterJoin)
                .Add(Restrictions.IsNull("ta.Resolveddate"))
                .SetProjection(Projections.Property("ta.Task.Taskid"));
            Disjunction who = Restrictions.Disjunction();
            who.Add(Restrictions.In("u.Objectid", userAndGroups.ToArray()));
            // With no roles, the role condition is left out rather than added with an empty list.
            if (roles.Count > 0)
            {
                who.Add(Restrictions.In(Projections.SqlFunction("upper", NHibernateUtil.String, Projections.Property("ta.Assignedtorole")), roles.ToArray()));
            }
            assigned.Add(who);

            ICriteria crit = Session.CreateCriteria<Data.Dal.Task>("t")
                .CreateAlias("t.Workflow", "w")
                .Add(Restrictions.IsNull("t.Datecompleted"))
                .Add(Restrictions.Eq("t.Tasksystemstate", (int)dvTaskState.Wait))
                .Add(Restrictions.Eq("w.IsRunning", 1))
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference))
                .Add(Subqueries.PropertyIn("t.Taskid", assigned));

            // The DateFrom/DateTo range is applied only when DateTo is later than DateFrom; equal
            // or default dates add nothing. It combines with the TaskDateCreated bounds below.
            if (request.DateTo > request.DateFrom)
            {
                crit.Add(Restrictions.Between("t.Datecreated", request.DateFrom, request.DateTo));
            }
            if (request.TaskDateCreatedFrom.HasValue)
            {
                crit.Add(Restrictions.Ge("t.Datecreated", request.TaskDateCreatedFrom.Value));
            }
            if (request.TaskDateCreatedTo.HasValue)
            {
                crit.Add(Restrictions.Le("t.Datecreated", request.TaskDateCreatedTo.Value));
            }
            if (request.ObjectId > 0)
            {
                crit.Add(Subqueries.PropertyIn("w.Workflowid", DetachedCriteria.For<Workflowobject>("wo")
                    .Add(Restrictions.Eq("wo.Object.Objectid", request.ObjectId))
                    .SetProjection(Projections.Property("wo.Workflow.Workflowid"))));
            }
            // A case-insensitive substring match on either the task's or the workflow's display
            // name.
            if (!string.IsNullOrEmpty(request.FilterString))
            {
                crit.Add(Restrictions.Or(
                    Restrictions.InsensitiveLike("t.Taskdisplayname", request.FilterString, MatchMode.Anywhere),
                    Restrictions.InsensitiveLike("w.Workflowdisplayname", request.FilterString, MatchMode.Anywhere)));
            }

            // All matches are loaded. totalCount counts every match, and paging happens in memory.
            IList<Data.Dal.Task> tasks = crit.AddOrder(Order.Desc("t.Datecreated")).List<Data.Dal.Task>();
            totalCount = tasks.Count;

            if (request.PageSize <= 0)
            {
                return new List<Data.Dal.Task>();
            }

            // PageNumber is 1-based, and 0 or below means the first page. For example, PageNumber
            // 3 with PageSize 20 skips 40 and takes 20.
            int page = request.PageNumber > 0 ? request.PageNumber - 1 : 0;
            return tasks.Skip(page * request.PageSize).Take(request.PageSize).ToList();
        }
        #endregion

        #region Runtime
        /// <summary>
        /// Who holds which task open (ToggleTaskCheckoutState); kept for the server's lifetime only.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<int, dvTaskCheckoutElement> _taskCheckouts = new System.Collections.Concurrent.ConcurrentDictionary<int, dvTaskCheckoutElement>();

        /// <summary>
        /// A workflow model may be started on an object when a start registration for its object
        /// type (or all types) names the user, one of the user's groups or roles.
        /// </summary>
        internal void CheckWorkflowStartAllowed(int workflowModelId, IList<WorkflowObject> workflowObjects)
        {
            Workflowmodel model = Session.Get<Workflowmodel>(workflowModelId);
            // A model from another system is reported the same as a missing one.
            if (model == null || !model.Enabled || model.Systemreference != ActiveUserSession.Systemreference)
            {
                Throw<WorkflowRuntimeException>("StartWorkflow", "MissingWorkflowModel", workflowModelId);
            }
            if (workflowObjects == null || workflowObjects.Count == 0)
            {
                Throw<WorkflowRuntimeException>("StartWorkflow", "MissingObjectsForWorkflow", model.Name);
            }

            // Every object must pass. A single object of another system or of a type without a
            // start registration for this model rejects the whole start.
            var allowed = Business.WorkflowConfiguration.GetAllowedWorkflowsDictionary(dvWorkflowRegistrationType.Start);
            foreach (WorkflowObject wo in workflowObjects)
            {
                Objects o = Session.Get<Objects>(wo.ObjectId);
                if (o == null || o.Systemreference != ActiveUserSession.Systemreference)
                {
                    Throw<WorkflowRuntimeException>("StartWorkflow", "NoAccessOnObject", wo.ObjectId);
                }
                if (!allowed.ContainsKey(o.Objecttype) || !allowed[o.Objecttype].Any(x => x.Workflowmodelid == workflowModelId))
                {
                    Throw<WorkflowRuntimeException>("StartWorkflow", "WorkflowStartNotAllowed", model.Name, o.Objectid);
                }
            }
        }

        /// <summary>
        /// A task of the user's system that is open for the user: assigned to the user, a group or
        /// role of the user, or the user is workflow admin.
        /// </summary>
        internal Data.Dal.Task GetOpenTask(int taskId)
        {
            Data.Dal.Task t = Session.Get<Data.Dal.Task>(taskId);
            // Only the workflow's current task, in state Wait, qualifies. Admins skip only the
            // assignment check, not the system or state checks. Every failure is reported as the
            // same not-found error.
            if (t == null || t.Workflow.Systemreference != ActiveUserSession.Systemreference || t.Workflow.IsRunning != 1
                || t.Workflow.Currenttask != t.Taskid || t.Tasksystemstate != (int)dvTaskState.Wait
                || (ActiveUserSession.IsWorkflowAdmin != 1 && GetOpenAssignment(t) == null))
            {
                Throw<TaskNotFoundException>("GetTask", null, taskId);
            }
            return t;
        }

        /// <summary>
        /// The user's unresolved assignment of the task: to the user, a group or a role of the user.
        /// </summary>
        private Taskassignment GetOpenAssignment(Data.Dal.Task t)
        {
            // Without the precomputed id list, only the user and the session's group are used.
            List<int> userAndGroups = ActiveUserSession.AllUserAndGroupIds ?? new List<int>() { ActiveUserSession.User, ActiveUserSession.Usergroup };
            IList<string> roles = Business.WorkflowConfiguration.GetWorkflowRolesForUsers(new List<int>() { ActiveUserSession.User });
            // Roles are compared in memory after trimming the assigned role, ignoring case.
            return t.TaskAssignments.Where(x => !x.Resolveddate.HasValue).FirstOrDefault(x =>
                (x.Assignedtogrouporuser != null && userAndGroups.Contains(x.Assignedtogrouporuser.Objectid))
                || (!string.IsNullOrEmpty(x.Assignedtorole) && roles.Any(r => string.Equals(r, x.Assignedtorole.Trim(), StringComparison.InvariantCultureIgnoreCase))));
        }

        /// <summary>
        /// The task's form (TaskFormDefinition) with the current workflow values filled in.
        /// </summary>
        internal IList<dvObjectProperty> GetTaskProperties(Data.Dal.Task t)
        {
            // An empty form definition gives an empty list. Fields with no stored workflow value
            // keep the values from the definition.
            List<dvObjectProperty> properties = string.IsNullOrEmpty(t.Taskformdefinition)
                ? new List<dvObjectProperty>()
                : ServiceStack.StringExtensions.FromJson<List<dvObjectProperty>>(t.Taskformdefinition);
            foreach (dvObjectProperty p in properties.Where(x => !string.IsNullOrEmpty(x.FieldName)))
            {
                // The lookup ignores case because keys are stored upper-cased.
                Workflowvalue v = t.Workflow.WorkflowValues.FirstOrDefault(x => x.Itemkey.Equals(p.FieldName, StringComparison.InvariantCultureIgnoreCase));
                if (v == null) continue;
                p.FieldValueString = v.Itemvaluestring;
                p.FieldValueBool = v.Itemvaluebool;
                p.FieldValueDateTime = v.Itemvaluedatetime;
                p.FieldValueNumeric = v.Itemvaluenumeric;
                p.FieldValueCurrency = v.Itemvaluecurrency;
            }
            return properties;
        }

        /// <summary>
        /// The checkout of another user the task is held by, or null; TakeOverTask makes the user
        /// the holder, CloseTask releases the user's hold.
        /// </summary>
        internal dvTaskCheckoutElement ToggleTaskCheckoutState(int taskId, dvTaskCheckoutState newState)
        {
            dvTaskCheckoutElement previous;
            // The holder is read before the change, so the result reports who held the task before
            // this call. For example, if user 5 holds it and user 7 takes over, user 7 becomes the
            // holder and user 5's element is returned.
            _taskCheckouts.TryGetValue(taskId, out previous);
            // Any state other than TakeOverTask and CloseTask only reports the holder. CloseTask
            // by someone other than the holder changes nothing.
            if (newState == dvTaskCheckoutState.TakeOverTask)
            {
                _taskCheckouts[taskId] = new dvTaskCheckoutElement() { TaskId = taskId, UserId = ActiveUserSession.User, DateRetrieved = DateTime.Now };
            }
            else if (newState == dvTaskCheckoutState.CloseTask && previous != null && previous.UserId == ActiveUserSession.User)
            {
                _taskCheckouts.TryRemove(taskId, out previous);
            }
            // The user's own checkout is never returned.
            return previous != null && previous.UserId != ActiveUserSession.User ? previous : null;
        }

        /// <summary>
        /// Completes the user's part of a waiting task: the form values become workflow values
        /// ("&lt;TaskTemplate&gt;.Taskresult" the task result), the user's assignment is resolved and the
        /// completion logged. Returns the instruction the engine continues with after the commit.
        /// </summary>
        internal WorkflowProcessInstruction CompleteTask(int taskId, IList<dvObjectProperty> taskProperties)
        {
            Data.Dal.Task t = GetOpenTask(taskId);
            Data.Dal.Workflow w = t.Workflow;
            DateTime now = DateTime.Now;

            if (taskProperties != null)
            {
                foreach (dvObjectProperty p in taskProperties.Where(x => !string.IsNullOrEmpty(x.FieldName)))
                {
                    // The result field is named after the task template. For template "Approve" it
                    // is "Approve.Taskresult", matched ignoring case.
                    if (p.FieldName.Equals(t.Tasktemplate + ".Taskresult", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A yes/no result (type B, as the approval form has it) reads "True"/"False".
                        t.Taskresult = string.Equals(p.FieldType, "B", StringComparison.InvariantCultureIgnoreCase) && p.FieldValueBool.HasValue ? p.FieldValueBool.Value.ToString() : p.FieldValueString;
                    }
                    // Every named field, the result field included, is also stored as a workflow
                    // value.
                    SetWorkflowValue(w, p);
                }
            }
            if (string.IsNullOrEmpty(t.Taskresult))
            {
                aku.DebugFormat("CompleteTask: task {0} of workflow {1} completed without a task result", t.Taskid, w.Workflowid);
            }

            // Without an assignment of the user (for example, a workflow admin), the first
            // unresolved assignment is resolved in the user's name.
            Taskassignment ta = GetOpenAssignment(t) ?? t.TaskAssignments.FirstOrDefault(x => !x.Resolveddate.HasValue);
            if (ta != null)
            {
                ta.Resolveddate = now;
                ta.Resolvedbyuser = ActiveUserSession.User;
                ta.Resolvedbyusername = ActiveUserSession.Userloginname;
                ta.Resolvedtext = t.Taskresult;
                Session.Update(ta);
            }

            // The completed task stops being open in this commit (the engine goes on from this
            // state); a multi-user task stays open while other assignments are unresolved.
            if (t.Tasktemplatetype != (int)dvTaskTemplateTypes.MultiUser || t.TaskAssignments.All(x => x.Resolvedbyuser.HasValue))
                t.Tasksystemstate = (int)dvTaskState.AfterCompleteTask;
            t.Datelastactivity = now;
            t.Userlastactivity = ActiveUserSession.User;
            t.Lastactivityusername = ActiveUserSession.Userloginname;
            Session.Update(t);
            w.Datelastactivity = now;
            w.Userlastactivity = ActiveUserSession.User;
            w.Lastactivityusername = ActiveUserSession.Userloginname;
            Session.Update(w);

            WorkflowBackgroundTask.CreateWorkflowLogEntry(Session, w, t, dvTaskLogEntryType.TaskCompleted, t.Taskdisplayname, ActiveUserSession.Userloginname, null);
            // A completed task is no longer held by anyone.
            _taskCheckouts.TryRemove(t.Taskid, out _);

            // Currenttaskassignment is 0 when no assignment was resolved.
            return new WorkflowProcessInstruction()
            {
                Workflowid = w.Workflowid,
                Currenttask = t.Taskid,
                Currenttaskassignment = ta != null ? ta.Taskassignmentid : 0,
                InstructionType = WorkflowInstructionType.AfterCompleteTask,
                Tasksystemstate = t.Tasksystemstate
            };
        }

        /// <summary>
        /// Finds the value ignoring case, or creates it with an upper-cased key. The type is set
        /// only on creation; an existing value keeps its type. The new value is added to the
        /// collection so later lookups in the same request find it.
        /// </summary>
        private void SetWorkflowValue(Data.Dal.Workflow w, dvObjectProperty p)
        {
            Workflowvalue v = w.WorkflowValues.FirstOrDefault(x => x.Itemkey.Equals(p.FieldName, StringComparison.InvariantCultureIgnoreCase));
            if (v == null)
            {
                v = new Workflowvalue() { Workflow = w, Itemkey = p.FieldName.ToUpper(), Itemdatatype = string.IsNullOrEmpty(p.FieldType) ? "S" : p.FieldType.ToUpper() };
                w.WorkflowValues.Add(v);
            }
            v.Itemvaluestring = p.FieldValueString;
            v.Itemvaluebool = p.FieldValueBool;
            v.Itemvaluedatetime = p.FieldValueDateTime;
            v.Itemvaluenumeric = p.FieldValueNumeric;
            v.Itemvaluecurrency = p.FieldValueCurrency;
            Session.SaveOrUpdate(v);
        }

        /// <summary>
        /// Adds the user's comment to a task open for the user and logs it.
        /// </summary>
        internal void CommentTask(int taskId, string comment)
        {
            Data.Dal.Task t = GetOpenTask(taskId);
            // Comments are appended on a new line; the first one gets no leading line break.
            t.Taskcomment = string.IsNullOrEmpty(t.Taskcomment) ? comment : t.Taskcomment + Environment.NewLine + comment;
            t.Datelastactivity = DateTime.Now;
            t.Userlastactivity = ActiveUserSession.User;
            t.Lastactivityusername = ActiveUserSession.Userloginname;
            Session.Update(t);
            WorkflowBackgroundTask.CreateWorkflowLogEntry(Session, t.Workflow, t, dvTaskLogEntryType.TaskCommented, comment, ActiveUserSession.Userloginname, null);
        }

        /// <summary>
        /// Ends a running workflow of the user's system at once; only its creator or a workflow
        /// admin may. The current task is stopped, the objects' workflow counter released and the
        /// stop logged with the comment.
        /// </summary>
        internal void StopWorkflow(int workflowId, string terminationComment)
        {
            Data.Dal.Workflow w = Session.Get<Data.Dal.Workflow>(workflowId);
            // A stopped workflow is reported as not found. The system is checked before the access
            // rights.
            if (w == null || w.IsRunning != 1)
            {
                Throw<WorkflowNotFoundException>("StopWorkflow", null, workflowId);
            }
            if (w.Systemreference != ActiveUserSession.Systemreference)
            {
                Throw<InvalidSystemReferenceException>("StopWorkflow", null, workflowId);
            }
            if (w.Usercreated != ActiveUserSession.User && ActiveUserSession.IsWorkflowAdmin != 1)
            {
                Throw<InsufficientAccessRightsException>("StopWorkflow", null, workflowId);
            }

            DateTime now = DateTime.Now;
            // A workflow without a current task (0, or -1 before the engine started it) is only
            // flagged as stopped. No counter is released and nothing is logged.
            Data.Dal.Task t = w.Currenttask > 0 ? Session.Get<Data.Dal.Task>(w.Currenttask) : null;
            if (t != null)
            {
                t.Tasksystemstate = (int)dvTaskState.Stopped;
                t.Datecompleted = now;
                t.Datelastactivity = now;
                t.Userlastactivity = ActiveUserSession.User;
                t.Lastactivityusername = ActiveUserSession.Userloginname;
                Session.Update(t);
                if (w.WorkflowObjects != null && w.WorkflowObjects.Count > 0)
                {
                    // Each linked object's counter drops by 1 and never below 0. An object linked
                    // twice drops once, because IN matches it once. This SQL bypasses the session,
                    // so Objects already loaded in this session keep their old count.
                    Session.CreateSQLQuery("UPDATE dwadmin.objects SET activeworkflowcount = activeworkflowcount - 1 WHERE objectid IN (:objList) AND activeworkflowcount > 0")
                        .SetParameterList("objList", w.WorkflowObjects.Select(x => x.Object.Objectid).ToList())
                        .ExecuteUpdate();
                }
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "StopWorkflow", "StopWorkflow_LogMessage", ActiveUserSession.Userloginname, terminationComment);
                // Without a comment, the localized stop message is logged instead.
                WorkflowBackgroundTask.CreateWorkflowLogEntry(Session, w, t, dvTaskLogEntryType.WorkflowStopped, string.IsNullOrEmpty(terminationComment) ? message.LocalizedMessage : terminationComment, ActiveUserSession.Userloginname, null);
            }

            // IsRunning 0 takes the workflow and its task out of GetTasks and GetOpenTask.
            w.IsRunning = 0;
            w.Currenttask = 0;
            w.Currenttaskdisplayname = null;
            w.Currenttasktemplate = null;
            w.Datelastactivity = now;
            w.Userlastactivity = ActiveUserSession.User;
            w.Lastactivityusername = ActiveUserSession.Userloginname;
            Session.Update(w);
            _taskCheckouts.TryRemove(t != null ? t.Taskid : 0, out _);
        }

        /// <summary>
        /// Workflows of the user's system by the request's filters, newest first.
        /// </summary>
        internal IList<Data.Dal.Workflow> GetWorkflows(Contract.Operations.Workflow.GetWorkflows request)
        {
            ICriteria crit = Session.CreateCriteria<Data.Dal.Workflow>("w")
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference));
            if (request.FilterByWorkflowId > 0)
                crit.Add(Restrictions.Eq("w.Workflowid", request.FilterByWorkflowId));
            if (request.FilterByObjectId > 0)
                crit.Add(Subqueries.PropertyIn("w.Workflowid", DetachedCriteria.For<Workflowobject>("wo")
                    .Add(Restrictions.Eq("wo.Object.Objectid", request.FilterByObjectId))
                    .SetProjection(Projections.Property("wo.Workflow.Workflowid"))));
            // Filters are combined with AND, so asking for both only-running and only-completed
            // returns nothing.
            if (request.OnlyRunningWorkflows)
                crit.Add(Restrictions.Eq("w.IsRunning", 1));
            if (request.OnlyCompletedWorkflows)
                crit.Add(Restrictions.Eq("w.IsRunning", 0));
            if (request.FilterByWorkflowModelId != null && request.FilterByWorkflowModelId.Count > 0)
                crit.Add(Restrictions.In("w.Workflowmodel.Workflowmodelid", request.FilterByWorkflowModelId.ToArray()));
            if (request.FilterByCreatedUser != null && request.FilterByCreatedUser.Count > 0)
                crit.Add(Restrictions.In("w.Usercreated", request.FilterByCreatedUser.ToArray()));
            // Applied only when the end is later than the start, as in GetTasks.
            if (request.CreatedDateTo > request.CreatedDateFrom)
                crit.Add(Restrictions.Between("w.Datecreated", request.CreatedDateFrom, request.CreatedDateTo));
            if (request.LastActivityDateFrom.HasValue)
                crit.Add(Restrictions.Ge("w.Datelastactivity", request.LastActivityDateFrom.Value));
            if (request.LastActivityDateTo.HasValue)
                crit.Add(Restrictions.Le("w.Datelastactivity", request.LastActivityDateTo.Value));
            if (request.FilterByLastActivityUser != null && request.FilterByLastActivityUser.Count > 0)
                crit.Add(Restrictions.In("w.Userlastactivity", request.FilterByLastActivityUser.ToArray()));
            if (!string.IsNullOrEmpty(request.FilterByCurrentTask))
                crit.Add(Restrictions.InsensitiveLike("w.Currenttaskdisplayname", request.FilterByCurrentTask, MatchMode.Anywhere));
            if (request.FilterByErrorEntryExists)
                crit.Add(Subqueries.PropertyIn("w.Workflowid", LogEntries(dvTaskLogEntryType.Error)));
            if (request.FilterByWarnEntryExists)
                crit.Add(Subqueries.PropertyIn("w.Workflowid", LogEntries(dvTaskLogEntryType.Warn)));
            // Each value given matches exactly on the key and the values it sets.
            foreach (Contract.Dto.dtoWorkflowvalue v in request.FilterByWorkflowValues ?? new List<Contract.Dto.dtoWorkflowvalue>())
            {
                // Every given value filter must match, each on its own value row. A filter with
                // nothing set matches any workflow that has at least one value.
                DetachedCriteria values = DetachedCriteria.For<Workflowvalue>("v").SetProjection(Projections.Property("v.Workflow.Workflowid"));
                if (!string.IsNullOrEmpty(v.Itemkey)) values.Add(Restrictions.Eq("v.Itemkey", v.Itemkey.ToUpper()));
                if (v.Itemvaluestring != null) values.Add(Restrictions.Eq("v.Itemvaluestring", v.Itemvaluestring));
                if (v.Itemvaluebool.HasValue) values.Add(Restrictions.Eq("v.Itemvaluebool", v.Itemvaluebool.Value));
                if (v.Itemvaluenumeric.HasValue) values.Add(Restrictions.Eq("v.Itemvaluenumeric", v.Itemvaluenumeric.Value));
                if (v.Itemvaluecurrency.HasValue) values.Add(Restrictions.Eq("v.Itemvaluecurrency", v.Itemvaluecurrency.Value));
                if (v.Itemvaluedatetime.HasValue) values.Add(Restrictions.Eq("v.Itemvaluedatetime", v.Itemvaluedatetime.Value));
                crit.Add(Subqueries.PropertyIn("w.Workflowid", values));
            }
            // The task filter: a task assigned to the users (with their groups and workflow roles
            // when resolved) or roles, resolved by the users, due in the period, open or completed.
            DetachedCriteria assignments = DetachedCriteria.For<Taskassignment>("ta").SetProjection(Projections.Property("ta.Task.Taskid"));
            DetachedCriteria tasks = DetachedCriteria.For<Data.Dal.Task>("t").SetProjection(Projections.Property("t.Workflow.Workflowid"));
            // The assignment subquery is only used when at least one assignment filter is set.
            bool byAssignment = false;
            if (request.FilterByAssignedUser != null && request.FilterByAssignedUser.Count > 0)
            {
                List<int> ids = request.FilterByAssignedUser.ToList();
                Disjunction who = Restrictions.Disjunction();
                if (request.ResolveGroupsAndRolesForAssignedUser)
                {
                    // Each user's parent object is added as a group, loaded one by one.
                    ids.AddRange(request.FilterByAssignedUser.Select(x => Session.Get<Objects>(x)).Where(x => x != null && x.Parentobject > 0).Select(x => x.Parentobject));
                    IList<string> roles = Business.WorkflowConfiguration.GetWorkflowRolesForUsers(request.FilterByAssignedUser);
                    if (roles.Count > 0) who.Add(Restrictions.In(Projections.SqlFunction("upper", NHibernateUtil.String, Projections.Property("ta.Assignedtorole")), roles.ToArray()));
                }
                // Unlike GetTasks, resolved assignments match too.
                who.Add(Restrictions.In("ta.Assignedtogrouporuser.Objectid", ids.ToArray()));
                assignments.Add(who);
                byAssignment = true;
            }
            if (request.FilterByAssignedWorkflowRole != null && request.FilterByAssignedWorkflowRole.Count > 0)
            {
                // Role names are upper-cased on both sides, so the match ignores case.
                assignments.Add(Restrictions.In(Projections.SqlFunction("upper", NHibernateUtil.String, Projections.Property("ta.Assignedtorole")), request.FilterByAssignedWorkflowRole.Select(x => x.ToUpper()).ToArray()));
                byAssignment = true;
            }
            if (request.FilterByResolvingUser != null && request.FilterByResolvingUser.Count > 0)
            {
                // All assignment filters must hold on the same assignment row. For example,
                // assigned to user A and resolved by user B requires one row with both.
                assignments.Add(Restrictions.In("ta.Resolvedbyuser", request.FilterByResolvingUser.ToArray()));
                byAssignment = true;
            }
            if (byAssignment)
                tasks.Add(Subqueries.PropertyIn("t.Taskid", assignments));
            if (request.OnlyCompletedTasks)
                tasks.Add(Restrictions.IsNotNull("t.Datecompleted"));
            if (request.OnlyOpenTasks)
                tasks.Add(Restrictions.IsNull("t.Datecompleted"));
            if (request.TaskDueDateFrom.HasValue)
                tasks.Add(Restrictions.Ge("t.Duedate", request.TaskDueDateFrom.Value));
            if (request.TaskDueDateTo.HasValue)
                tasks.Add(Restrictions.Le("t.Duedate", request.TaskDueDateTo.Value));
            // The task subquery is only added when some task filter is set. All its conditions
            // must hold on the same task.
            if (byAssignment || request.OnlyCompletedTasks || request.OnlyOpenTasks || request.TaskDueDateFrom.HasValue || request.TaskDueDateTo.HasValue)
                crit.Add(Subqueries.PropertyIn("w.Workflowid", tasks));
            return crit.AddOrder(Order.Desc("w.Workflowid")).List<Data.Dal.Workflow>();
        }

        private static DetachedCriteria LogEntries(dvTaskLogEntryType type)
        {
            return DetachedCriteria.For<Workflowlog>("l").Add(Restrictions.Eq("l.Logentrytype", (int)type)).SetProjection(Projections.Property("l.Workflow.Workflowid"));
        }

        /// <summary>
        /// The log of a workflow of the user's system in order, optionally only some entry types.
        /// </summary>
        internal IList<Workflowlog> GetWorkflowLog(int workflowId, List<int> filterEvents)
        {
            ICriteria crit = Session.CreateCriteria<Workflowlog>("l")
                .CreateAlias("l.Workflow", "w")
                .Add(Restrictions.Eq("w.Workflowid", workflowId))
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference));
            if (filterEvents != null && filterEvents.Count > 0)
                crit.Add(Restrictions.In("l.Logentrytype", filterEvents.ToArray()));
            // Entries come in log id order. An unknown workflow or one of another system gives an
            // empty list, not an error.
            return crit.AddOrder(Order.Asc("l.Workflowlogid")).List<Workflowlog>();
        }

        /// <summary>
        /// The values of a workflow of the user's system (stopped or running).
        /// </summary>
        internal IList<Workflowvalue> GetWorkflowValues(int workflowId)
        {
            return Session.CreateCriteria<Workflowvalue>("v")
                .CreateAlias("v.Workflow", "w")
                .Add(Restrictions.Eq("w.Workflowid", workflowId))
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference))
                .AddOrder(Order.Asc("v.Itemkey"))
                .List<Workflowvalue>();
        }
        #endregion

        #region Counts and images
        /// <summary>
        /// Workflow counters of the user's system (names as Web_GetWorkflowCountResponse describes).
        /// </summary>
        internal Dictionary<string, int> GetWorkflowCounts(Web_GetWorkflowCount request)
        {
            int userId = request.UserId > 0 ? request.UserId : ActiveUserSession.User;
            DateTime today = DateTime.Today;

            // A factory so that each count gets a fresh criteria, because Count sets a projection
            // and the counts add different restrictions.
            Func<ICriteria> running = () => Session.CreateCriteria<Data.Dal.Workflow>("w")
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference))
                .Add(Restrictions.Eq("w.IsRunning", 1));

            var result = new Dictionary<string, int>();
            // Counts running and stopped workflows created by the user. The other counters ignore
            // the user and cover the whole system.
            result["MyWorkflow"] = Count(Session.CreateCriteria<Data.Dal.Workflow>("w")
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference))
                .Add(Restrictions.Eq("w.Usercreated", userId)));
            result["RunningWorkflows"] = Count(running());
            // Ranges start at midnight. LastWeek means from midnight 7 days ago, and LastMonth
            // means the last 30 days, not the calendar month.
            result["RunningWorkflowsToday"] = Count(running().Add(Restrictions.Ge("w.Datecreated", today)));
            result["RunningWorkflowsLastWeek"] = Count(running().Add(Restrictions.Ge("w.Datecreated", today.AddDays(-7))));
            result["RunningWorkflowsLastMonth"] = Count(running().Add(Restrictions.Ge("w.Datecreated", today.AddDays(-30))));
            // Counts only running workflows whose current task is in the error state.
            result["WorkflowsWithErrors"] = Count(running().Add(Subqueries.PropertyIn("w.Currenttask", DetachedCriteria.For<Data.Dal.Task>("t")
                .Add(Restrictions.Eq("t.Tasksystemstate", (int)dvTaskState.Error))
                .SetProjection(Projections.Property("t.Taskid")))));
            return result;
        }

        private static int Count(ICriteria crit)
        {
            return crit.SetProjection(Projections.RowCount()).UniqueResult<int>();
        }

        /// <summary>
        /// The image of a task template of a workflow model ("small", "medium" or "large"), or
        /// null where the template has none.
        /// </summary>
        internal Bitmap GetTaskTemplateImage(int workflowModelId, string taskTemplate, string size)
        {
            WorkflowTemplate template = ConfigurationCache.GetWorkflowTemplateByModelId(Session, workflowModelId);
            TaskTemplate tt = template?.TaskTemplates?.FirstOrDefault(x => string.Equals(x.TaskTemplateName, taskTemplate, StringComparison.InvariantCultureIgnoreCase));
            if (tt == null) return null;

            byte[] image;
            // Size is matched ignoring case, and anything else, null included, means small. Larger
            // sizes fall back to smaller images, never the other way round, so a missing small
            // image always gives null.
            switch ((size ?? string.Empty).ToLowerInvariant())
            {
                case "medium":
                    image = tt.ImageMedium ?? tt.ImageSmall;
                    break;
                case "large":
                    image = tt.ImageLarge ?? tt.ImageMedium ?? tt.ImageSmall;
                    break;
                default:
                    image = tt.ImageSmall;
                    break;
            }
            if (image == null || image.Length == 0) return null;

            using (MemoryStream ms = new MemoryStream(image))
            {
                return new Bitmap(ms);
            }
        }
        #endregion

        #region Maintenance
        /// <summary>
        /// Moves running follow-up workflows (WF_SYS_FOLLOWUP) that still run on an older version
        /// of the follow-up model to the newest enabled version of their system. Returns how many
        /// were moved.
        /// </summary>
        internal static int MigrateOldWorkflows()
        {
            int migrated = 0;
            // Runs in its own unit of work without a user session, across all systems.
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                Guid followUp = new Guid(ConstValues.WF_SYS_FOLLOWUP);
                IList<Workflowmodel> models = session.CreateCriteria<Workflowmodel>()
                    .Add(Restrictions.Eq("Workflowmodelguid", followUp))
                    .List<Workflowmodel>();

                foreach (var bySystem in models.GroupBy(x => x.Systemreference))
                {
                    // The newest enabled version per system is the target. Systems without an
                    // enabled version are left untouched.
                    Workflowmodel current = bySystem.Where(x => x.Enabled).OrderByDescending(x => x.Workflowmodelversion).FirstOrDefault();
                    if (current == null) continue;

                    // Only lower versions are moved, disabled ones included. Stopped workflows
                    // keep their model.
                    foreach (Workflowmodel old in bySystem.Where(x => x.Workflowmodelid != current.Workflowmodelid && x.Workflowmodelversion < current.Workflowmodelversion))
                    {
                        // The bulk update bypasses the session. ExecuteUpdate returns the number
                        // of rows changed, which is summed up.
                        migrated += session.CreateQuery("UPDATE Workflow SET Workflowmodel = :current WHERE Workflowmodel = :old AND IsRunning = 1")
                            .SetParameter("current", current)
                            .SetParameter("old", old)
                            .ExecuteUpdate();
                    }
                }
            });
            return migrated;
        }
        #endregion
    }
}
