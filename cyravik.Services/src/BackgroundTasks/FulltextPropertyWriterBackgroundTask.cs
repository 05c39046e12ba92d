/*
 * Copies mail header metadata onto objects on a timer and clears their indexing flag. The metadata
 * was stored as JSON in a version's Fulltextcontent, and the work covers versions whose
 * Needsindexing equals 42. Initialize creates a two-minute timer and RunTaskInNewThread starts it.
 * Each tick reads up to 500 version ids, newest first, then handles each version in its own
 * unit-of-work run while holding a write lock on its object through ObjectBackgroundTask. A
 * version that fails is set to Needsindexing 15, which the read query no longer matches. After a
 * non-empty batch the object background task is triggered, and a full batch triggers the next tick
 * at once; other code can request an early tick through
 * TriggerFulltextPropertyWriterBackgroundTask.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using log4net;
using NHibernate.Criterion;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using ServiceStack;
using cyravik.Contract.Common;
using System.Text.RegularExpressions;

namespace cyravik.Services.BackgroundTasks
{
    public class FulltextPropertyWriterBackgroundTask : IServerBackgroundTask
    {
        protected ILog _log = LogManager.GetLogger("cyravik.Server");

        private DateTime _lastRuntime = DateTime.Now;

        private const int _batchSize = 500;
        /// <summary>
        /// Static so the static trigger method can reach it. It stays null until Initialize runs.
        /// </summary>
        private static BackgroundTaskTimer _timer;

        /// <summary>
        /// A single UnitOfWork is reused for the work-list read, every per-version run and the
        /// error updates.
        /// </summary>
        private UnitOfWork _uow = new UnitOfWork();
        
        public static void TriggerFulltextPropertyWriterBackgroundTask()
        {
            // A trigger arriving before Initialize has created the timer is dropped.
            if (_timer != null) {
                _timer.TriggerNextRuntime();
            }
        }

		#region IServerBackgroundTask Members

		public bool RunInSeparateThread
        {
            get {
                return true;
            }
        }

        public string BackgroundTaskName
        {
            get { return "FulltextPropertyWriterBackgroundTask"; }
        }

        public void Initialize()
        {
            // 2 × 60 × 1000 = 120000 ms between ticks.
            int intervalInMs = 2 * 60 * 1000; // 2 min
            _timer = new BackgroundTaskTimer(intervalInMs);
            _timer.ElapsedAction += _timer_ElapsedAction;
        }

        public BackgroundTaskResult RunTask()
        {
            BackgroundTaskResult result = BackgroundTaskResult.None;
            return result;
        }

        public void RunTaskInNewThread()
        {
            _timer.Start();
        }

        private void _timer_ElapsedAction(object sender, System.Timers.ElapsedEventArgs e)
        {
            _lastRuntime = DateTime.Now;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            IList<int> workList = null;
            try
            {
                // Reads only the ids through an id projection. If this read fails, workList stays
                // null and the tick ends without processing anything.
                UnitOfWorkHelpers.Run(_uow, delegate(NHibernate.ISession session) {
                    var criteria = session.CreateCriteria<Versions>()
                                    .SetMaxResults(_batchSize)
                                    .Add(Restrictions.Eq("Needsindexing", 42))
                                    .AddOrder(Order.Desc("Versionid"))
                                    .SetProjection(Projections.Id());

                    workList = criteria.List<int>();

                }, IsolationLevel.ReadUncommitted);
            } catch (Exception ex)
            {
                _log.Error("Failed to read FullTextPropertyWriter work list", ex);
            }

            try
            {
                if (workList != null)
                {
                    foreach (int vId in workList)
                    {
                        // Stays 0 until the version is loaded, and the finally releases the write
                        // lock only when it is greater than 0.
                        int objectId = 0;
                        try
                        {
                            UnitOfWorkHelpers.Run(_uow, delegate (NHibernate.ISession session) {
                                Versions v = session.Get<Versions>(vId);
                                objectId = v.Object;
                                // The lock is held through the rest of this run and released in
                                // the finally, whether the run succeeds or throws.
                                ObjectBackgroundTask.AddWriteLock(this, objectId);
                    
                                Objects o = session.Get<Objects>(v.Object);
                                Registeredsystems bS = new Services.UserManagement.BusinessRegisteredSystemsManagement(session).RegisteredSystemsList[o.Systemreference];
                                // The session is built in memory for the object's system, using
                                // the import group as both user and group.
                                Usersessions cS = GetDvImportUserSession(o.Systemreference, bS.Importgroup);

                                Browsing.BusinessBrowsing bB = new Browsing.BusinessBrowsing(new BusinessContext(session, cS, null, null));

                                bool saveObjectExtraProperties = false;
                                // Empty content skips the mail step. Invalid JSON only logs a
                                // warning, and the object and version are still updated below.
                                if (!string.IsNullOrEmpty(v.Fulltextcontent))
                                {
                                    try
                                    {
                                        Data.DocumentServices.FullTextExtraProperties fullTextExtraProperties = v.Fulltextcontent.FromJson<Data.DocumentServices.FullTextExtraProperties>();
                                        if (fullTextExtraProperties != null)
                                        {
                                            // The extension check ignores case and accepts only
                                            // EML or MSG. Properties are written only while the
                                            // object has no message id, so a later version of the
                                            // same mail does not overwrite them.
                                            if (v.Fileextension.ToUpper() == "EML" || v.Fileextension.ToUpper() == "MSG")
                                            {
                                                if (string.IsNullOrEmpty(o.Mailmessageid))
                                                {
                                                    o.Mailbcc = CleanMailMetadataProperty(v.Versionid, o.Objectid, fullTextExtraProperties.Mailbcc);
                                                    o.Mailcc = CleanMailMetadataProperty(v.Versionid, o.Objectid, fullTextExtraProperties.Mailcc);
                                                    o.Mailfrom = CleanMailMetadataProperty(v.Versionid, o.Objectid, fullTextExtraProperties.Mailfrom);
                                                    o.Mailmessageid = CleanMailMetadataProperty(v.Versionid, o.Objectid, fullTextExtraProperties.Mailmessageid);
                                                    // The parent mail id and send date are copied as
                                                    // they are. The string fields pass through
                                                    // CleanMailMetadataProperty.
                                                    o.Mailparentmailid = fullTextExtraProperties.Mailparentmailid;
                                                    o.Mailsubject = CleanMailMetadataProperty(v.Versionid, o.Objectid, fullTextExtraProperties.Mailsubject);
                                                    o.Mailto = CleanMailMetadataProperty(v.Versionid, o.Objectid, fullTextExtraProperties.Mailto);
                                                    o.Mailsenddate = fullTextExtraProperties.Mailsenddate;
                                                    saveObjectExtraProperties = true;
                                                }
                                            }
                                        }
                                    } catch
                                    {
                                        _log.WarnFormat("Version ID {0} (Object ID: {1}) contained invalid Fulltextcontent entry", v.Versionid, v.Object);
                                    }
                                }

                                // These updates run for every processed version, whether or not
                                // mail metadata was applied. Clearing Fulltextcontent together
                                // with Needsindexing keeps the JSON from being read again.
                                o.Updateabspath = 1;
                                session.Update(o);

                                v.Needsindexing = 0;
                                v.Fulltextcontent = null;
                                session.Update(v);

                                // A history event is logged only when mail properties changed. The
                                // dump is taken after the new values are assigned.
                                if (saveObjectExtraProperties)
                                {
                                    string objectDump = bB.GetObjectMetadataDump(o);
                                    History.EventLogger.LogEvent(session, o, 0, objectDump, "UPDATE", cS, dvEvent.EditObjectDetails);
                                }
                            }, IsolationLevel.ReadUncommitted);
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error during FulltextPropertyWriter process for version ID {0}. Details: {1}", vId, ex.Message);
                            // Marks the failed version in a separate run. If this run throws as
                            // well, the exception leaves the loop after the finally, and the
                            // remaining versions of this batch are not processed in this tick.
                            UnitOfWorkHelpers.Run(_uow, delegate (NHibernate.ISession session) {
                                Versions v = session.Get<Versions>(vId);
                                v.Needsindexing = 15;
                                session.Update(v);
                            }, IsolationLevel.ReadUncommitted);
                        }
                        finally
                        {
                            if (objectId > 0)
                            {
                                ObjectBackgroundTask.RemoveWriteLock(objectId);
                            }
                        }
                    }
                    if (workList.Count > 0)
                    {
                        _log.DebugFormat("FulltextPropertyWriter: Processed {0} objects in {1} ms", workList.Count, stopWatch.ElapsedMilliseconds);
                        ObjectBackgroundTask.TriggerObjectBackgroundTask();
                        // For example, a tick that read 500 ids triggers the next tick at once,
                        // while one that read 499 waits for the normal interval.
                        if (workList.Count == _batchSize)
                            _timer.TriggerNextRuntime(); // if we filled the batch size we assume there may be more to do, so we immediately repeat
                    }
                }
            } finally
            {
                stopWatch.Stop();
            }
        }

        /// <summary>
        /// Builds an unsaved admin session with login name SYSTEM, the import execution context, an
        /// empty id list and the current thread's UI culture.
        /// </summary>
        private Usersessions GetDvImportUserSession(int systemReference, int userGroupId)
        {
            Usersessions cS = new Usersessions
            {
                Systemreference = systemReference,
                User = userGroupId,
                Usergroup = userGroupId,
                Userloginname = "SYSTEM", 
                IsAdmin = 1,
                UiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name,
                CurrentExecutionContext = ExecutionContext.DvImportContext,
                AllUserAndGroupIds = new List<int>()
            };
            return cS;
        }

        private string CleanMailMetadataProperty(int versionId, int objectId, string mailMetadataContents)
        {
            // Both null and empty input come back as null.
            if (string.IsNullOrEmpty(mailMetadataContents))
                return null;

            // Removes every run of Unicode category C characters, which covers control, format,
            // private-use, surrogate and unassigned code points. For example, "Re:\tHi" becomes
            // "Re:Hi" and the warning is logged.
            string cleanedContents = Regex.Replace(mailMetadataContents, @"\p{C}+", string.Empty); // UNICODE C: control character property
            if (cleanedContents != mailMetadataContents)
            {
                _log.WarnFormat("Stripped unprintable character from E-mail property for version ID {0} (object ID {1})", versionId, objectId);
            }
            return cleanedContents;
        }

        public void Cleanup()
        {
        }

        #endregion

        #region IServerBackgroundTask Members


        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
