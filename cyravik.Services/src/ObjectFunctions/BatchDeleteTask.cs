using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using Res = cyravik.Services.Resources.BatchDeleteTask;

namespace cyravik.Services.ObjectFunctions
{
    /// <summary>
    /// The batch deletion job of a system: objects flagged for deletion (the delete list) and
    /// flagged versions of other objects are removed. With the system's delete mode 1 records and
    /// files are removed for good; otherwise they are hidden (virtual deletion). Every step is
    /// written to the server log.
    /// </summary>
    internal class BatchDeleteTask
    {
        private static readonly ILog _log = LogManager.GetLogger("cyravik.Server");
        private readonly Usersessions _activeUserSession;
        private readonly bool _skipFilesystemErrors;
        /// <summary>
        /// Failures of both passes add to one counter. Skipped items that are merely not ready do
        /// not count.
        /// </summary>
        private int _errorCount = 0;

        internal BatchDeleteTask(Usersessions activeUserSession, bool skipFilesystemErrors)
        {
            _activeUserSession = activeUserSession;
            _skipFilesystemErrors = skipFilesystemErrors;
        }

        /// <summary>
        /// Objects are handled before versions. An exception escaping either pass skips what
        /// follows, but the finished message is still logged.
        /// </summary>
        internal void RunBatchDeleteJob()
        {
            try
            {
                _log.InfoFormat("{0} ({1})", Res.DelList_Title, _activeUserSession.Userloginname);
                DeleteObjects();
                DeleteVersions();
                _log.InfoFormat("{0}: {1} {2}", Res.ProcessSummary, Res.ErrorCount, _errorCount);
                _log.Info(_errorCount > 0 ? Res.TerminatedWithErrors : Res.TerminatedWithoutErrors);
            }
            catch (Exception e)
            {
                _log.Error(Res.Failure, e);
            }
            finally
            {
                _log.Info(Res.MsgBatchDeletionFinished);
            }
        }

        private bool IsPhysicalDeletion(ISession session)
        {
            // The system record is read again for every item. When the record is missing, the item
            // is deleted virtually.
            Registeredsystems rs = session.Get<Registeredsystems>(_activeUserSession.Systemreference);
            return rs != null && rs.Deletemode == 1;
        }

        #region Objects
        private void DeleteObjects()
        {
            _log.Info(Res.DelList_StartingProcess);

            List<int> ids = null;
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                // Entries with a higher Lvl are handled first, so an object is processed before
                // entries of a lower level.
                ids = session.CreateSQLQuery("SELECT {obj.*} FROM dwadmin.getdeletelist(:sysRef) {obj}")
                    .AddEntity("obj", typeof(Objects))
                    .SetInt32("sysRef", _activeUserSession.Systemreference)
                    .List<Objects>()
                    .OrderByDescending(x => x.Lvl)
                    .Select(x => x.Objectid)
                    .ToList();
            });

            // An empty delete list ends this pass only; the version pass still runs.
            if (ids.Count == 0)
            {
                _log.Info(Res.MsgNoItemsToDelete);
                return;
            }

            _log.InfoFormat("{0}: {1}", Res.DelListHeadline, ids.Count);
            foreach (int id in ids)
            {
                try
                {
                    // Each object gets its own unit of work, so a failing object does not stop the
                    // loop or undo objects already handled.
                    UnitOfWorkHelpers.Run(new UnitOfWork(), (session) => DeleteObject(session, id));
                }
                catch (Exception e)
                {
                    _errorCount++;
                    _log.Error(string.Format("{0} {1}: {2}", Res.ObjectIdHeadline, id, Res.Failure), e);
                }
            }
        }

        private void DeleteObject(ISession session, int objectId)
        {
            Objects o = session.Get<Objects>(objectId);
            if (o == null)
            {
                _errorCount++;
                _log.WarnFormat("{0} {1}: {2}", Res.ObjectIdHeadline, objectId, Res.ErrorObjectNotFound);
                return;
            }

            // System elements are refused and counted as errors.
            if ((o.Status & (int)dvObjectStatus.System) != 0)
            {
                _errorCount++;
                _log.WarnFormat("{0} {1} ({2}): {3}", Res.ObjectIdHeadline, o.Objectid, o.Name, Res.MsgCannotDeleteSystemElement);
                return;
            }

            // Objects with active workflows, or not flagged with the simple delete flag, are
            // skipped without counting as an error.
            if (o.Activeworkflowcount > 0 || o.Deleteflag != (int)dvDeleteFlag.DeletedSimpleFlag)
            {
                _log.WarnFormat("{0} {1} ({2}): {3}", Res.ObjectIdHeadline, o.Objectid, o.Name, Res.MsgNotReadyToDelete);
                return;
            }

            _log.InfoFormat("{0} {1} {2} ({3}, {4} {5})", Res.Deleting, Res.ObjectIdHeadline, o.Objectid, o.Name, Res.DelList_LevelHeadline, o.Lvl);

            if (!IsPhysicalDeletion(session))
            {
                // Virtual deletion only sets the hidden date; versions, relations and ACL rows
                // stay.
                o.Hiddenflagsetdate = DateTime.Now;
                session.Update(o);
                _log.InfoFormat("{0}: {1}", Res.VirtualDeletionSuccessful, o.Objectid);
                return;
            }

            IList<Versions> versions = session.CreateCriteria<Versions>().Add(Restrictions.Eq("Object", o.Objectid)).List<Versions>();
            foreach (Versions v in versions)
            {
                // Files of all versions go before any record. On a failure that is not skipped, no
                // record is removed, but files deleted so far stay deleted.
                if (!DeleteVersionFiles(v))
                {
                    return;
                }
            }

            // Dependent rows (versions, relations in either direction, ACL entries) are removed
            // before the object row.
            session.CreateQuery("DELETE FROM Versions WHERE Object = :id").SetInt32("id", o.Objectid).ExecuteUpdate();
            session.CreateQuery("DELETE FROM Objectrelations WHERE Sourceobject = :o OR Relatedobject = :o").SetParameter("o", o).ExecuteUpdate();
            session.CreateQuery("DELETE FROM Aclsecurity WHERE Secobject = :id").SetInt32("id", o.Objectid).ExecuteUpdate();
            session.Delete(o);
            _log.InfoFormat("{0}: {1}", Res.DeletionSuccessful, objectId);
        }
        #endregion

        #region Versions
        private void DeleteVersions()
        {
            _log.Info(Res.DelList_StartingVersionDeleteProcess);

            List<int> ids = null;
            UnitOfWorkHelpers.Run(new UnitOfWork(), (session) =>
            {
                // Only flagged, not yet hidden versions of this system qualify. Versions of
                // objects that are themselves flagged 1 belong to the object pass. Hidden versions
                // drop out, so virtual deletion is not repeated.
                ids = session.CreateQuery("SELECT v.Versionid FROM Versions v, Objects o WHERE v.Object = o.Objectid AND v.Deleteflag = 1 AND o.Systemreference = :sysRef AND (o.Deleteflag IS NULL OR o.Deleteflag <> 1) AND v.Versionhidden IS NULL")
                    .SetInt32("sysRef", _activeUserSession.Systemreference)
                    .List<int>()
                    .ToList();
            });

            if (ids.Count == 0)
            {
                _log.Info(Res.MsgNoVersionsToDelete);
                return;
            }

            _log.InfoFormat("{0}: {1}", Res.DelVersionListHeadline, ids.Count);
            foreach (int id in ids)
            {
                try
                {
                    UnitOfWorkHelpers.Run(new UnitOfWork(), (session) => DeleteVersion(session, id));
                }
                catch (Exception e)
                {
                    _errorCount++;
                    _log.Error(string.Format("{0} {1}: {2}", Res.VersionIdHeadline, id, Res.Failure), e);
                }
            }
        }

        private void DeleteVersion(ISession session, int versionId)
        {
            Versions v = session.Get<Versions>(versionId);
            if (v == null)
            {
                _errorCount++;
                _log.WarnFormat("{0} {1}: {2}", Res.VersionIdHeadline, versionId, Res.MsgVersionRecordNotFound);
                return;
            }
            Objects o = session.Get<Objects>(v.Object);

            // The approved version of an object is never deleted.
            if (o != null && o.Approvedversion == v.Versionid)
            {
                _log.WarnFormat("{0} {1}: {2}", Res.VersionIdHeadline, versionId, Res.MsgCannotDeleteVersion_ApprovedVersion);
                return;
            }

            IList<Versions> all = session.CreateCriteria<Versions>().Add(Restrictions.Eq("Object", v.Object)).List<Versions>();
            // Another version must remain that is unflagged and not preliminary. Example: flagged
            // A plus preliminary B leaves A in place.
            if (!all.Any(x => x.Versionid != v.Versionid && x.Deleteflag == 0 && x.Versionstatus != (int)dvVersionStatus.Preliminary))
            {
                _log.WarnFormat("{0} {1}: {2}", Res.VersionIdHeadline, versionId, Res.MsgCannotDeleteVersion_LastVersion);
                return;
            }

            // Counts workflow rows for this version whose workflow has IsRunning = 1.
            int running = session.CreateCriteria<Workflowobject>("wo")
                .CreateAlias("wo.Workflow", "w")
                .Add(Restrictions.Eq("wo.Version", v.Versionid))
                .Add(Restrictions.Eq("w.IsRunning", 1))
                .SetProjection(Projections.RowCount())
                .UniqueResult<int>();
            if (running > 0)
            {
                _log.WarnFormat("{0} {1}: {2}", Res.VersionIdHeadline, versionId, Res.MsgCannotDeleteVersion_RunningWorkflow);
                return;
            }

            _log.InfoFormat("{0} {1} {2} ({3}: {4})", Res.Deleting, Res.VersionIdHeadline, v.Versionid, Res.VersionCommentHeadline, v.Versioncomment);

            if (!IsPhysicalDeletion(session))
            {
                // Setting Versionhidden keeps the version out of later runs of the query above.
                v.Versionhidden = 1;
                v.Hiddenflagsetdate = DateTime.Now;
                session.Update(v);
                _log.InfoFormat("{0}: {1}", Res.VirtualDeletionSuccessful_Version, v.Versionid);
                return;
            }

            // The record is only removed once its files are gone or their errors are skipped.
            if (!DeleteVersionFiles(v))
            {
                return;
            }
            session.Delete(v);
            _log.InfoFormat("{0}: {1}", Res.DeletionSuccessful_Version, v.Versionid);
        }

        /// <summary>
        /// Removes the document, preview and full text files of a version. False when a file could
        /// not be deleted and file system errors are not to be skipped.
        /// </summary>
        private bool DeleteVersionFiles(Versions v)
        {
            // Nothing is on disk when the content is stored in the database or no server is set.
            if (v.Storedindb == true || string.IsNullOrEmpty(v.Server)) return true;

            string dir = Path.Combine(v.Server, v.Path ?? string.Empty);
            var files = new[]
            {
                Tuple.Create(v.Filename, Res.MsgDeletedDocFile),
                Tuple.Create(v.Previewfilename, Res.MsgDeletedPreviewFile),
                Tuple.Create(v.Fulltextfilename, Res.MsgDeletedFulltextFile)
            };
            foreach (var f in files)
            {
                // Empty names and the values "n/a" and "B" are not treated as files.
                if (string.IsNullOrEmpty(f.Item1) || f.Item1 == "n/a" || f.Item1 == "B") continue;
                string file = Path.Combine(dir, f.Item1);
                try
                {
                    // A file that is already absent is not an error.
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                        _log.InfoFormat("{0}: {1}", f.Item2, file);
                    }
                }
                catch (Exception e)
                {
                    _errorCount++;
                    _log.Error(string.Format("{0}: {1}", Res.MsgErrorDeletingFile, file), e);
                    // When errors are skipped, the error is counted and the remaining files are
                    // still tried.
                    if (!_skipFilesystemErrors) return false;
                }
            }
            return true;
        }
        #endregion
    }
}
