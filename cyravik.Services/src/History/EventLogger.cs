/*
 * Records one event. It saves a Logging row through the caller's session, archives any metadata
 * text through ExtlogdbHelper, and queues a recent-activity element for
 * RecentActivityWriterBackgroundTask. The caller owns the session and its transaction; this code
 * only calls Save.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using NHibernate;
using NHibernate.Criterion;
using System;

namespace cyravik.Services.History
{
    internal static class EventLogger
    {
        /// <summary>
        /// MetadataAvailable is 1 only when metaData is non-empty, and only then is the archive
        /// written. The row is saved before the archive call, which receives the saved log object.
        /// </summary>
        internal static void LogEvent(ISession session, Objects o, int versionId, string metaData, string eventComment, Usersessions actingUser, dvEvent eventOccurred)
        {
            Data.Dal.Logging log = new Logging();
            log.Loggingevent = (int) eventOccurred;
            log.Object = o.Objectid;
            log.Version = versionId;
            log.Actinguser = actingUser.User;
            log.Actingusername = actingUser.Userloginname;
            log.MetadataAvailable = string.IsNullOrEmpty(metaData) ? 0: 1;
            log.Eventcomment = eventComment;
            // DateTime.Now records the server's local time, not UTC.
            log.Eventraisedtimestamp = DateTime.Now;
            session.Save(log);
            if (!string.IsNullOrEmpty(metaData))
            {
                // archive in extlog.db file
                ExtlogdbHelper.WriteLoggingMetadataRecord(o, log, metaData);
            }
            var userId = actingUser.User;
            if (o.Objectid != userId)
            {
                // do not add to collection when own userobject has been changed
                BackgroundTasks.RecentActivityWriterBackgroundTask.RecentActivityQueue.Add(new RecentActivityQueueElement()
                {
                    UserId = userId,
                    ObjectId = o.Objectid,
                    ObjectTypeId = o.Objecttype,
                    EventOccurred = eventOccurred,
                });
            }
        }
    }
}
