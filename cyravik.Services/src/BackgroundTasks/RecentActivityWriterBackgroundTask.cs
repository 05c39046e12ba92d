/*
 * Consumes a static queue of recent-activity entries on a dedicated thread. For each user it keeps
 * at most one Recentactivities row per object. It also prunes the user's rows to the 30 highest
 * ids, separately for edit events and for other events. Each element runs in its own
 * read-uncommitted unit of work. Any exception for an element is discarded without logging, and
 * the loop moves to the next element. Cleanup ends the loop by completing the queue, and RunTask
 * returns Success without doing any work.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.History;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using cyravik.Services.Dashboard;

namespace cyravik.Services.BackgroundTasks
{
    public class RecentActivityWriterBackgroundTask : IServerBackgroundTask
    {
        // Thread-safe queue for recent activity entries.
        internal static BlockingCollection<RecentActivityQueueElement> RecentActivityQueue = new BlockingCollection<RecentActivityQueueElement>();

        private ILog _log = LogManager.GetLogger("cyravik.Server");

        private DateTime _lastRuntime = DateTime.Now;

        public bool RunInSeparateThread
        {
            get { return true; }
        }

        public string BackgroundTaskName
        {
            get { return "RecentActivityWriterBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            return BackgroundTaskResult.Success;
        }

        public void RunTaskInNewThread()
        {
            foreach (RecentActivityQueueElement recentActivityElement in RecentActivityQueue.GetConsumingEnumerable())
            {

                _lastRuntime = DateTime.Now;

                try
                {
                    UnitOfWorkHelpers.Run(new UnitOfWork(), delegate(ISession _session)
                    {
                            // Loaded up front but used only when a new row is created, for its
                            // Typeidentifier.
                            var objType = _session.Get<Objecttypes>(recentActivityElement.ObjectTypeId);

                            // An event counts as an edit event when its number is in
                            // BusinessDashboard.AllEditEvents.
                            bool isEditEvent = BusinessDashboard.AllEditEvents.Contains((int)recentActivityElement.EventOccurred);

                            var criteria = _session.CreateCriteria<Recentactivities>()
                                .Add(Restrictions.Eq("Recentuser", recentActivityElement.UserId))
                                .Add(Restrictions.Eq("Recentobject", recentActivityElement.ObjectId));

                            // UniqueResult expects at most one row per user and object. NHibernate
                            // throws when there are more, and the empty catch below discards that
                            // error.
                            Recentactivities raRec = criteria.UniqueResult<Recentactivities>();
                            if (raRec != null)
                            {
                                bool isEditEventPrv = BusinessDashboard.AllEditEvents.Contains(raRec.Loggingevent);

                                // Taken together, the branches update an existing row only when
                                // the new event is an edit event. An edit followed by a non-edit
                                // keeps the edit, and two non-edits in a row leave the date
                                // unchanged.
                                if (isEditEventPrv && !isEditEvent)
                                {
                                    // Previous event was an edit(ing) and a non-(ing)edit follows -> Do nothing
                                }
                                else if (!isEditEventPrv && !isEditEvent)
                                {
                                    // Previous event was a non-editing event and a non-editing event follows -> Do nothing
                                }
                                else
                                {
                                    raRec.Dateadded = DateTime.Now;
                                    raRec.Loggingevent = (int)recentActivityElement.EventOccurred;
                                    _session.Update(raRec);
                                }

                            }
                            else
                            {

                                // Store new element
                                Recentactivities recAct = new Recentactivities();
                                recAct.Dateadded = DateTime.Now;
                                recAct.Loggingevent = (int)recentActivityElement.EventOccurred;
                                recAct.Objecttype = recentActivityElement.ObjectTypeId;
                                recAct.Recentobject = recentActivityElement.ObjectId;
                                recAct.Recentuser = recentActivityElement.UserId;
                                recAct.Typeidentifier = objType.Typeidentifier;

                                _session.Save(recAct);

                                // Remove all older elements

                                criteria = _session.CreateCriteria<Recentactivities>()
                                    .Add(Restrictions.Eq("Recentuser", recentActivityElement.UserId))
                                    .AddOrder(Order.Desc("Recentactivityid"));

                                // Pruning looks only at rows in the same category as the new
                                // event, so edit and non-edit lists are capped independently.
                                if (isEditEvent)
                                    criteria.Add(Restrictions.In("Loggingevent", BusinessDashboard.AllEditEvents));
                                else
                                    criteria.Add(Restrictions.Not(Restrictions.In("Loggingevent", BusinessDashboard.AllEditEvents)));

                                var raList = criteria.List<Recentactivities>();
                                // Keeps the first 30 rows in descending id order and deletes the
                                // rest. For example, 33 rows lose indexes 30 to 32, the three
                                // lowest ids.
                                if (raList.Count > 30)
                                {
                                    for (int i = 30; i < raList.Count(); i++)
                                    {
                                        _session.Delete(raList[i]);
                                    }
                                }
                            }

                    }, System.Data.IsolationLevel.ReadUncommitted);


                }
                catch (Exception)
                {
                }
            }
        }


        public void Cleanup()
        {
            RecentActivityQueue.CompleteAdding();
        }

        #region IServerBackgroundTask Members


        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
