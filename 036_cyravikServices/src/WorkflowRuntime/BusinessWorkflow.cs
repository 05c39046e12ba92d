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
            if (model == null || !model.Enabled)
            {
                Throw<WorkflowNotFoundException>("StartWorkflow", null);
            }

            WorkflowObject first = workflowObjects?.FirstOrDefault();
            Objects firstObject = first != null ? Session.Get<Objects>(first.ObjectId) : null;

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

            DateTime now = DateTime.Now;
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
            Session.Save(w);

            if (workflowObjects != null)
            {
                foreach (WorkflowObject wo in workflowObjects)
                {
                    Objects o = Session.Get<Objects>(wo.ObjectId);
                    if (o == null) continue;
                    Session.Save(new Workflowobject() { Workflow = w, Object = o, Version = wo.VersionId });
                }
            }

            if (workflowValues != null)
            {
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
            int userId = request.UserId > 0 ? request.UserId : ActiveUserSession.User;

            List<int> userAndGroups = new List<int>() { userId };
            Objects user = Session.Get<Objects>(userId);
            if (user != null && user.Parentobject > 0) userAndGroups.Add(user.Parentobject);
            if (userId == ActiveUserSession.User && ActiveUserSession.Usergroup > 0 && !userAndGroups.Contains(ActiveUserSession.Usergroup))
            {
                userAndGroups.Add(ActiveUserSession.Usergroup);
            }

            IList<string> roles = Business.WorkflowConfiguration.GetWorkflowRolesForUsers(new List<int>() { userId })
                .Where(x => !string.IsNullOrEmpty(x)).ToList();

            var assigned = DetachedCriteria.For<Taskassignment>("ta")
                .CreateAlias("ta.Assignedtogrouporuser", "u", NHibernate.SqlCommand.JoinType.LeftOuterJoin)
                .Add(Restrictions.IsNull("ta.Resolveddate"))
                .SetProjection(Projections.Property("ta.Task.Taskid"));
            Disjunction who = Restrictions.Disjunction();
            who.Add(Restrictions.In("u.Objectid", userAndGroups.ToArray()));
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
            if (!string.IsNullOrEmpty(request.FilterString))
            {
                crit.Add(Restrictions.Or(
                    Restrictions.InsensitiveLike("t.Taskdisplayname", request.FilterString, MatchMode.Anywhere),
                    Restrictions.InsensitiveLike("w.Workflowdisplayname", request.FilterString, MatchMode.Anywhere)));
            }

            IList<Data.Dal.Task> tasks = crit.AddOrder(Order.Desc("t.Datecreated")).List<Data.Dal.Task>();
            totalCount = tasks.Count;

            if (request.PageSize <= 0)
            {
                return new List<Data.Dal.Task>();
            }

            int page = request.PageNumber > 0 ? request.PageNumber - 1 : 0;
            return tasks.Skip(page * request.PageSize).Take(request.PageSize).ToList();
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

            Func<ICriteria> running = () => Session.CreateCriteria<Data.Dal.Workflow>("w")
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference))
                .Add(Restrictions.Eq("w.IsRunning", 1));

            var result = new Dictionary<string, int>();
            result["MyWorkflow"] = Count(Session.CreateCriteria<Data.Dal.Workflow>("w")
                .Add(Restrictions.Eq("w.Systemreference", ActiveUserSession.Systemreference))
                .Add(Restrictions.Eq("w.Usercreated", userId)));
            result["RunningWorkflows"] = Count(running());
            result["RunningWorkflowsToday"] = Count(running().Add(Restrictions.Ge("w.Datecreated", today)));
            result["RunningWorkflowsLastWeek"] = Count(running().Add(Restrictions.Ge("w.Datecreated", today.AddDays(-7))));
            result["RunningWorkflowsLastMonth"] = Count(running().Add(Restrictions.Ge("w.Datecreated", today.AddDays(-30))));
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
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                Guid followUp = new Guid(ConstValues.WF_SYS_FOLLOWUP);
                IList<Workflowmodel> models = session.CreateCriteria<Workflowmodel>()
                    .Add(Restrictions.Eq("Workflowmodelguid", followUp))
                    .List<Workflowmodel>();

                foreach (var bySystem in models.GroupBy(x => x.Systemreference))
                {
                    Workflowmodel current = bySystem.Where(x => x.Enabled).OrderByDescending(x => x.Workflowmodelversion).FirstOrDefault();
                    if (current == null) continue;

                    foreach (Workflowmodel old in bySystem.Where(x => x.Workflowmodelid != current.Workflowmodelid && x.Workflowmodelversion < current.Workflowmodelversion))
                    {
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
