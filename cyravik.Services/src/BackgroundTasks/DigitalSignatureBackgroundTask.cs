/*
 * On each scheduled call, signs and returns documents for every registered system whose
 * digital-signature configuration is complete. For each such system it first passes pending
 * signature rows to a QueueOriginalDoc helper, then feeds every file in the output folder to a
 * ReturnSignedDoc helper. All systems share one session inside a single read-uncommitted unit of
 * work. The returned result tells the scheduler whether to repeat at once because a full batch was
 * read, whether the work succeeded, or whether an error occurred. The task reports
 * RunInSeparateThread as false and does all its work in RunTask.
 */
using System;
using System.IO;
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.UserManagement;
using cyravik.Services.DigitalSignature;
using log4net;
using NHibernate;

namespace cyravik.Services.BackgroundTasks
{
    public class DigitalSignatureBackgroundTask : IServerBackgroundTask
    {
        private ILog _log = LogManager.GetLogger("cyravik.Server");

        private DateTime _lastRuntime = DateTime.Now;
        /// <summary>
        /// Upper limit on pending rows read per system per run. A result of exactly this many is
        /// taken to mean more may remain.
        /// </summary>
        private const int _batchSize = 200;

        public bool RunInSeparateThread
        {
            get { return false; }
        }

        public string BackgroundTaskName
        {
            get { return "DigitalSignatureBackgroundTask"; }
        }

        public void Initialize()
        {
        }

        public BackgroundTaskResult RunTask()
        {
            _lastRuntime = DateTime.Now;
            BackgroundTaskResult result = BackgroundTaskResult.None;

            UnitOfWorkHelpers.Run(new UnitOfWork(), delegate(ISession session)
            {
                BusinessRegisteredSystemsManagement bRSM = new BusinessRegisteredSystemsManagement(session);
                foreach (int rsysref in bRSM.DigitalSignatureConfigurationDictionary.Keys)
                {
                    dvDigitalSignatureConfiguration sigConfig = bRSM.DigitalSignatureConfigurationDictionary[rsysref];
                    // A system missing any folder or the signed-doc suffix, or whose folders don't
                    // exist on disk, is skipped without changing the result.
                    if (String.IsNullOrEmpty(sigConfig.SignInputFolder) || String.IsNullOrEmpty(sigConfig.SignOutputFolder) ||
                        String.IsNullOrEmpty(sigConfig.SignBadFolder) || String.IsNullOrEmpty(sigConfig.SignedDocSuffix) ||
                        !Directory.Exists(sigConfig.SignInputFolder) || !Directory.Exists(sigConfig.SignOutputFolder) ||
                        !Directory.Exists(sigConfig.SignBadFolder))
                    {
                        continue;
                    }

                    QueueOriginalDoc qod = new QueueOriginalDoc(bRSM.RegisteredSystemsList[rsysref], sigConfig, session);
                    ReturnSignedDoc rsd = new ReturnSignedDoc(bRSM.RegisteredSystemsList[rsysref], sigConfig, session);

                    // QUEUE
                    try {
                        // Selects rows of this system's objects whose pending task is 'SIG',
                        // compared case-insensitively through upper. They are ordered by ascending
                        // version id, so repeated runs work through the backlog oldest version
                        // first.
                        string hql = @"SELECT s FROM Signeddocs s, Versions v, Objects o 
                                    WHERE s.Version = v.Versionid 
                                    AND v.Object = o.Objectid 
                                    AND o.Systemreference = :systemReferenceId 
                                    AND upper(s.Taskpending) = 'SIG'
                                    ORDER BY s.Version ASC";
                        NHibernate.IQuery staPProcedureAction = session.CreateQuery(hql)
                            .SetInt32("systemReferenceId", rsysref)
                            .SetMaxResults(_batchSize);
                        var queriedSignedDocs = staPProcedureAction.List<Signeddocs>();
                        // Repeat overwrites any earlier value, including Error from a previous
                        // system, while Success is set only if nothing was set yet. For example,
                        // system A returning 200 rows gives Repeat, and system B then returning 5
                        // rows leaves it at Repeat.
                        if (queriedSignedDocs.Count == _batchSize)
                            result = BackgroundTaskResult.Repeat;
                        else if (result == BackgroundTaskResult.None)
                            result = BackgroundTaskResult.Success;

                        foreach (Signeddocs signedDoc in queriedSignedDocs)
                        {
                            qod.QueueDoc(signedDoc);
                        }
                    } catch (Exception ex)
                    {
                        _log.Error("Error processing signature batch.", ex);
                        // The return phase below still runs for this same system after a queuing
                        // error.
                        result = BackgroundTaskResult.Error;
                    }

                    // RETURN
                    try {
                        DirectoryInfo dirInfo = new DirectoryInfo(sigConfig.SignOutputFolder);
                        // Every file in the folder is handed to ReturnDoc whatever its name. An
                        // exception from one file leaves the loop, so the rest of this system's
                        // files wait for a later run.
                        FileInfo[] files = dirInfo.GetFiles();
                        foreach (FileInfo actFile in files)
                        {
                            _log.Debug("Starting RET for file " + actFile.FullName);
                            rsd.ReturnDoc(actFile);
                            _log.Debug("RET finished.");
                        }
                    } catch (Exception ex)
                    {
                        _log.Error("Error processing return batch.", ex);
                        result = BackgroundTaskResult.Error;
                    }
                }
            }, System.Data.IsolationLevel.ReadUncommitted);

            // Stays None when no system had a usable configuration.
            return result;
        }

        public void RunTaskInNewThread()
        {
        }

        public void Cleanup()
        {
        }

        #region IServerBackgroundTask Members


        public DateTime LastRuntime
        {
            get { return _lastRuntime; }
        }

        #endregion
    }
}
