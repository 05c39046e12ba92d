/*
 * Reads history log entries and the metadata archived with each entry through NHibernate, and
 * checks access before any query runs. GetLoggings validates the requested object and user filter.
 * It then builds a count query and a page query with the same restrictions and returns one page
 * with the newest log id first. GetHistoryMetadata loads one log entry, checks history rights on
 * its object, and turns the archived JSON dump into read-only properties. The two GetUser
 * overloads resolve a user filter to an object by name or by id within one system reference.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Browsing;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using NHibernate.Criterion;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.History
{
    internal class BusinessLogging : BusinessBase
    {
        internal BusinessLogging(BusinessContext context) : base(context) { }
        /// <summary>
        /// Returns one page of log entries for an object, a user, or both, and reports the full
        /// match count through totalItemCount. When includeReadAccessItems is false, the event
        /// codes in filterEvents are excluded. A non-empty request.FilterEvents additionally limits
        /// rows to those events, and both restrictions apply together.
        /// </summary>
        internal IList<Logging> GetLoggings(GetHistory request, out int totalItemCount, bool includeReadAccessItems)
        {
            // Rights are checked only for a positive ObjectId, so a request filtered only by user
            // skips this check.
            if (request.ObjectId > 0)
            {
                Objects objectsAccessor = null;
                var objectRights = Business.RuleBasedSecurity.GetAccessRightsForObject(request.ObjectId, out objectsAccessor);
                if (!objectRights.ShowHistory)
                {
                    Throw<Contract.Exceptions.InsufficientAccessRightsException>("GetLoggings", null, request.ObjectId);
                }
            }
            // Check filter user
            int userIdToFilter = 0;
            // In the DvImportContext execution context, only a session whose IsAdmin is not 0 may
            // filter by user; any other session gets an access exception.
            if (ActiveUserSession.CurrentExecutionContext == ExecutionContext.DvImportContext
                 && !string.IsNullOrEmpty(request.FilterByUser) && ActiveUserSession.IsAdmin == 0)
            {
                Throw<Contract.Exceptions.InsufficientAccessRightsException>("GetLoggings", null, request.FilterByUser);
            }
            else if (!string.IsNullOrEmpty(request.FilterByUser))
            {
                Objects userObject = null;
                // FilterByUser may hold a numeric id or a login name: "42" is looked up by
                // Objectid, and a name such as "clerk" is matched ignoring case. Both lookups are
                // scoped to the session's system reference.
                if (int.TryParse(request.FilterByUser, out userIdToFilter))
                {
                    userObject = GetUser(ActiveUserSession.Systemreference, userIdToFilter);
                }
                else
                {
                    userObject = GetUser(ActiveUserSession.Systemreference, request.FilterByUser);
                }
                // An unknown user is reported as an access failure rather than as an empty result.
                // Otherwise the filter becomes the resolved Objectid, even when the input was a
                // name.
                if (userObject == null)
                {
                    Throw<Contract.Exceptions.InsufficientAccessRightsException>("GetLoggings", null, request.FilterByUser);
                }
                else
                {
                    userIdToFilter = userObject.Objectid;
                }
            }
            // An ObjectId of exactly 0 with no user filter is rejected before any query is built.
            if (request.ObjectId == 0 && string.IsNullOrEmpty(request.FilterByUser))
            {
                Throw<Contract.Exceptions.InsufficientAccessRightsException>("GetLoggings", null, request.ObjectId);
            }
            // We need the filter events to exclude BrowserOpen and "view"
            List<int> filterEvents = new List<int>();
            // The same list is applied to both the count query and the page query whenever
            // includeReadAccessItems is false.
            filterEvents.Add(1);
            filterEvents.Add(2);
            filterEvents.Add(3);
            filterEvents.Add(15);
            filterEvents.Add(28);
            filterEvents.Add(29);
            filterEvents.Add(30);
            filterEvents.Add(31);
            filterEvents.Add(32);

            DetachedCriteria dcObjectTypes = null;
            // With DocumentsOnly, a correlated subquery keeps only log rows whose object has one
            // of the object types returned for identifier "D". The subquery refers to the outer
            // alias "l", so both queries below must keep that alias.
            if (request.DocumentsOnly)
            {
                // get all valid objecttypes
                var objectTypes = Business.ObjectTypes.GetObjectTypesByTypeIdentifier(new[] {"D"});
                // Produces the list of ints that the subquery matches against o.Objecttype.
                var objectTypeIds = StaticObjects.AutoMapperInstance.Map<IList<Objecttypes>, List<int>>(objectTypes);

                dcObjectTypes = DetachedCriteria.For<Objects>("o")
                        .Add(Restrictions.In("o.Objecttype", objectTypeIds))
                        .Add(Restrictions.EqProperty("o.Objectid", "l.Object"))
                        .SetProjection(Projections.Property("o.Objectid"));
            }

            // With a user filter and PageSize 1, the count query is skipped and the total is fixed
            // at 1, but the page query still runs. For example, PageNumber 3 gives startRowIndex
            // 3, which is at or past 1 and resets to 0, so the newest entry is returned.
            if (userIdToFilter > 0 && request.PageSize == 1)
            {
                // quick solution to get the last Historyentry of a user -> for last seen infotext
                totalItemCount = 1;
            }
            else
            {
                // The count query repeats every restriction of the page query below. A change to
                // one must be mirrored in the other, or TotalItemCount will not match the rows
                // that paging returns.
                var loggingsCriteriaTotalCount = Session.CreateCriteria<Logging>("l");
                if (request.ObjectId > 0)
                    loggingsCriteriaTotalCount.Add(Restrictions.Eq("l.Object", request.ObjectId));
                if (userIdToFilter > 0)
                    loggingsCriteriaTotalCount.Add(Restrictions.Eq("l.Actinguser", userIdToFilter));
                loggingsCriteriaTotalCount.SetProjection(Projections.Count("l.Loggingid"));

                if (!includeReadAccessItems)
                {
                    loggingsCriteriaTotalCount.Add(Restrictions.Not(Restrictions.In("l.Loggingevent", filterEvents)));
                }
                if (request.FilterEvents != null && request.FilterEvents.Count > 0)
                {
                    loggingsCriteriaTotalCount.Add(Restrictions.In("l.Loggingevent", request.FilterEvents));
                }
                if (dcObjectTypes != null)
                {
                    loggingsCriteriaTotalCount.Add(Subqueries.Exists(dcObjectTypes));
                }
                // Reads the single value produced by the Count projection.
                totalItemCount = loggingsCriteriaTotalCount.UniqueResult<int>();
            }

            // Pages are zero-based: PageNumber 2 with PageSize 200 starts at row 400. A start at
            // or past the total falls back to the first page, so with 350 matches that request
            // returns rows 0 to 199 instead of an empty page.
            int startRowIndex = request.PageNumber * request.PageSize;
            if (startRowIndex >= totalItemCount) startRowIndex = 0;

            var loggingsCriteria = Session.CreateCriteria<Logging>("l");
            if (request.ObjectId > 0)
                loggingsCriteria.Add(Restrictions.Eq("l.Object", request.ObjectId));
            if (userIdToFilter > 0)
                loggingsCriteria.Add(Restrictions.Eq("l.Actinguser", userIdToFilter));
            // Descending Loggingid puts the newest entries on page 0 and gives SetFirstResult a
            // fixed order to page through.
            loggingsCriteria.AddOrder(NHibernate.Criterion.Order.Desc("l.Loggingid"));
            if (!includeReadAccessItems)
            {
                loggingsCriteria.Add(Restrictions.Not(Restrictions.In("l.Loggingevent", filterEvents)));
            }
            if (request.FilterEvents != null && request.FilterEvents.Count > 0)
            {
                loggingsCriteria.Add(Restrictions.In("l.Loggingevent", request.FilterEvents));
            }
            if (dcObjectTypes != null)
            {
                loggingsCriteria.Add(Subqueries.Exists(dcObjectTypes));
            }
            // PageSize is not checked here; GetHistoryService limits it to 1 through 1000 before
            // calling this method.
            loggingsCriteria.SetMaxResults(request.PageSize);
            loggingsCriteria.SetFirstResult(startRowIndex);
            return loggingsCriteria.List<Logging>();
        }

        /// <summary>
        /// Returns the archived metadata properties of one log entry. An unknown loggingId, or an
        /// entry without an object, gives an empty list rather than an error. A dump that is
        /// missing or cannot be read throws MetadataNotFoundException.
        /// </summary>
        internal List<dvObjectProperty> GetHistoryMetadata(int loggingId)
        {
            var metadata = new List<dvObjectProperty>();
            var log = Session.Get<Logging>(loggingId);
            if (log != null && log.Object.HasValue)
            {
                int objectId = log.Object.Value;
                Objects objectsAccessor = null;
                // The Objects value filled in by the rights check is passed on to ExtlogdbHelper,
                // together with the log entry, to locate the archived record.
                var objectRights = Business.RuleBasedSecurity.GetAccessRightsForObject(objectId, out objectsAccessor);
                if (!objectRights.ShowHistory)
                {
                    Throw<Contract.Exceptions.InsufficientAccessRightsException>("GetHistoryMetadata", null, objectId);
                }
                // searching the correct object
                dtoLoggingMetadata metadataDump = null;
                // A lookup that throws and a lookup that returns null both leave metadataDump
                // null, so the caller gets the same MetadataNotFoundException either way.
                try
                {
                    metadataDump = ExtlogdbHelper.GetMetadataRecord(objectsAccessor, log);
                    if (metadataDump == null)
                    {
                        aku.ErrorFormat("Could not find metadatadump [LoggingId:{0}/Raised:{1}].", log.Loggingid, log.Eventraisedtimestamp);
                    }
                }
                catch (Exception ex)
                {
                    metadataDump = null;
                    aku.ErrorFormat("Could not find metadatadump [LoggingId:{0}/Raised:{1}]. Details:{2}", log.Loggingid, log.Eventraisedtimestamp, ex);
                }
                if (metadataDump == null)
                {
                    Throw<Contract.Exceptions.MetadataNotFoundException>("GetHistoryMetadata", null, objectId);
                }
                else
                {
                    // The JSON in Metadata is deserialized into a list of properties, and every
                    // one is flagged ReadOnly, so the historical snapshot comes back as read-only
                    // data.
                    metadata = metadataDump.Metadata.FromJson<IList<dvObjectProperty>>().ToList();
                    metadata.Each(p => p.ReadOnly = true);
                }
            }
            return metadata;
        }

        /// <summary>
        /// Finds an object by name, ignoring case, within one system reference, limited to
        /// Objecttype 1 and Deleteflag up to 2. UniqueResult gives null when nothing matches and
        /// throws if more than one row matches.
        /// </summary>
        internal Objects GetUser(int systemReferenceId, string userName)
        {
            var user = Session.CreateCriteria(typeof(Objects))
                .Add(Restrictions.Eq("Name", userName).IgnoreCase())
                .Add(Restrictions.Eq("Systemreference", systemReferenceId))
                .Add(Restrictions.Le("Deleteflag", 2))
                .Add(Restrictions.Eq("Objecttype", 1))
                .UniqueResult<Objects>();
            return user;
        }
        /// <summary>
        /// Uses the same filters as the name overload but matches on Objectid. An id that belongs
        /// to another object type or another system reference yields null.
        /// </summary>
        internal Objects GetUser(int systemReferenceId, int userId)
        {
            var user = Session.CreateCriteria(typeof(Objects))
                .Add(Restrictions.Eq("Objectid", userId))
                .Add(Restrictions.Eq("Systemreference", systemReferenceId))
                .Add(Restrictions.Le("Deleteflag", 2))
                .Add(Restrictions.Eq("Objecttype", 1))
                .UniqueResult<Objects>();
            return user;
        }
    }
}
