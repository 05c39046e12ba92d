/*
 * Business logic for soft deletion: it sets or clears the delete flag on objects and lists the
 * objects pending deletion for the batch-delete administration. Setting and clearing walk a list
 * of requests, check rights per object, update the object row, log a history event and, when
 * asked, recurse into the object's non-link children found through the browsing component. The
 * delete list is read from a database function scoped to the session's system reference, paged and
 * sorted in SQL. Access rights for each listed object are then looked up in chunks through
 * rule-based security and widened so every row can be shown and deleted.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Browsing;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using log4net;
using NHibernate;
using NHibernate.Transform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyravik.Services.ObjectFunctions
{
    internal class BusinessObjectDelete : BusinessBase
    {
        internal BusinessObjectDelete(BusinessContext context)
            : base(context)
        {
            // Takes the shared browsing component out of read-only mode for this business context
            // before any of the methods below use it.
            Business.Browsing.IsReadOnly = false;
        }


        /// <summary>
        /// Marks each requested object as deleted (Deleteflag 1) and records who, why and when;
        /// throws at the first object the user may not delete, so later elements in the list are
        /// not processed.
        /// </summary>
        internal void SetDeleteFlag(List<dvDeleteFlagElement> deleteFlagElements)
        {
            foreach (var deleteFlag in deleteFlagElements)
            {
                Data.Dal.Objects obj = null; ;
                AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(deleteFlag.ObjectId, out obj);
                dvObjectStatus status = (dvObjectStatus)obj.Status;
                // Objects already locked for batch delete are refused the same way as objects
                // without delete rights, even when the user holds delete rights.
                if (!rights.DeleteObject || status.HasFlag(dvObjectStatus.LockedForBatchDelete))
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "SetDeleteFlag", "SetDeleteFlag_InsufficientAccessRightsException", new object[] { obj.Name, obj.Objectid });
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
                }
                obj.Deleteflag = 1;
                obj.Deleteflagsetby = ActiveUserSession.User;
                obj.Deletereason = (int)deleteFlag.DeleteReason;
                obj.Deletereasontext = deleteFlag.DeleteReasonText;
                obj.Deleteflagsetdate = DateTime.Now;

                obj.Dateedited = DateTime.Now;
                obj.Editedusername = ActiveUserSession.Userloginname;
                obj.Useredited = ActiveUserSession.User;

                // The same path update value 2 is set in RemoveDeleteFlag.
                obj.Updateabspath = 2;

                Session.Update(obj);

                // The history text is the standard text for the reason code, followed by " / " and
                // the free text when one was given.
                string eventText = DeleteReasonStandardTextHelper.GetDeleteReasonStandardText(deleteFlag.DeleteReason);
                if (!string.IsNullOrEmpty(deleteFlag.DeleteReasonText))
                    eventText += string.Format(" / {0}", deleteFlag.DeleteReasonText);
                History.EventLogger.LogEvent(Session, obj, 0, null, eventText, ActiveUserSession, dvEvent.SetDeleteFlag);

                // Children come from browsing with this object as root; links are skipped so the
                // flag is set only on real child objects, and each child request is processed
                // recursively with the same reason code.
                if (deleteFlag.IncludeSubItems)
                {
                    GetList parameter = new GetList
                    {
                        Root = obj.Objectid
                    };
                    int count;
                    IList<Data.Dal.Objects> list = Business.Browsing.GetList(parameter, out count);
                    List<dvDeleteFlagElement> deleteFlagElements2 = new List<dvDeleteFlagElement>();
                    foreach (Data.Dal.Objects element in list)
                    {
                        if (!element.IsLink)
                        {
                            // Child requests copy the reason code and the sub-item switch but not
                            // the free reason text, so their history entries carry only the
                            // standard text.
                            deleteFlagElements2.Add(new dvDeleteFlagElement
                            {
                                ObjectId = element.Objectid,
                                IncludeSubItems = deleteFlag.IncludeSubItems,
                                DeleteReason = deleteFlag.DeleteReason
                            });
                        }
                    }
                    SetDeleteFlag(deleteFlagElements2);
                }
            }
        }

        /// <summary>
        /// Clears the delete flag on each requested object and, when asked, on its non-link
        /// children, logging a RemoveDeleteFlag history event for each object.
        /// </summary>
        internal void RemoveDeleteFlag(List<dvDeleteFlagElement> deleteFlagElements)
        {
            foreach (var deleteFlag in deleteFlagElements)
            {
                Data.Dal.Objects dbObj = null;

                AccessRights rights = Business.RuleBasedSecurity.GetAccessRightsForObject(deleteFlag.ObjectId, out dbObj);
                // A batch deletion admin skips the delete-rights check; if the rights lookup
                // returned no object, the object is loaded directly by id instead.
                if (ActiveUserSession.IsBatchDeletionAdmin == 1)
                {
                    if (dbObj == null)
                    {
                        dbObj = Session.Get<Data.Dal.Objects>(deleteFlag.ObjectId);
                    }
                }
                else if (!rights.DeleteObject)
                {
                    LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(ActiveUserSession, "RemoveDeleteFlag", "RemoveDeleteFlag_InsufficientAccessRightsException", new object[] { dbObj.Name, dbObj.Objectid });
                    throw new InsufficientAccessRightsException(ActiveUserSession.Userloginname, message);
                }
                // The cleared flag becomes 0, or -1 when any version of the object still has its
                // own delete flag set; for example, one flagged version gives a count of 1 and so
                // -1.
                int? newDeleteFlag = 0;
                var criteria = Session.CreateCriteria<Versions>()
                    .Add(NHibernate.Criterion.Restrictions.Eq("Object", dbObj.Objectid))
                    .Add(NHibernate.Criterion.Restrictions.Eq("Deleteflag", 1))
                    .SetProjection(NHibernate.Criterion.Projections.Count(nameof(Data.Dal.Versions.Versionid)));
                int versionCount = criteria.UniqueResult<int>();
                if (versionCount > 0)
                    newDeleteFlag = -1;

                dbObj.Deleteflag = newDeleteFlag;
                dbObj.Deleteflagsetby = null;
                dbObj.Deletereason = null;
                dbObj.Deleteflagsetdate = null;

                dbObj.Dateedited = DateTime.Now;
                dbObj.Editedusername = ActiveUserSession.Userloginname;
                dbObj.Useredited = ActiveUserSession.User;

                dbObj.Updateabspath = 2;

                Session.Update(dbObj);
                History.EventLogger.LogEvent(Session, dbObj, 0, null, null, ActiveUserSession, dvEvent.RemoveDeleteFlag);

                // Same recursion as in SetDeleteFlag: non-link children from browsing are
                // processed with the same switch and reason code.
                if (deleteFlag.IncludeSubItems)
                {
                    GetList parameter = new GetList
                    {
                        Root = dbObj.Objectid
                    };
                    int count;
                    IList<Data.Dal.Objects> list = Business.Browsing.GetList(parameter, out count);
                    List<dvDeleteFlagElement> deleteFlagElements2 = new List<dvDeleteFlagElement>();
                    foreach (Data.Dal.Objects element in list)
                    {
                        if (!element.IsLink)
                        {
                            deleteFlagElements2.Add(new dvDeleteFlagElement
                            {
                                ObjectId = element.Objectid,
                                IncludeSubItems = deleteFlag.IncludeSubItems,
                                DeleteReason = deleteFlag.DeleteReason
                            });
                        }
                    }
                    RemoveDeleteFlag(deleteFlagElements2);
                }
            }
        }
        /// <summary>
        /// Native SQL over the database function that yields the delete list for one system
        /// reference; the {obj} alias lets NHibernate map the returned columns onto Objects
        /// entities.
        /// </summary>
        private string GetDeleteList_SqlString
        {
            get
            { 
                return $"SELECT {{obj.*}} FROM dwadmin.getdeletelist(:sysRef) {{obj}}";
            }
        }
        /// <summary>
        /// Counts the rows of the same function for the same system reference, giving the total
        /// used for paging.
        /// </summary>
        private string GetDeleteListCount_SqlString
        {
            get
            {
                return $"SELECT COUNT(*) FROM dwadmin.getdeletelist(:sysRef)";
            }
        }
        /// <summary>
        /// Returns one page of the delete list with adjusted access rights and the total row count;
        /// the page number is zero-based and a page size of 0 or less returns all rows.
        /// </summary>
        internal IList<Data.Dal.Objects> GetDeleteList(List<dvSort> sortConditions, int pageSize, int pageNumber, out int totalItemCount)
        {
            var queryCount = Session.CreateSQLQuery(GetDeleteListCount_SqlString);
            queryCount.SetInt32("sysRef", ActiveUserSession.Systemreference);
            totalItemCount = Convert.ToInt32(queryCount.UniqueResult());

            // A start row past the end falls back to the first page: page size 200, page 3 and 500
            // rows give start 600, which is reset to 0.
            int startRow = pageNumber * pageSize;
            if (startRow >= totalItemCount) startRow = 0;

            string sortClause = string.Empty;
            // Each sort condition other than NoOrder adds "property DIRECTION," using the
            // property's string value and the upper-cased order name; the trailing comma is
            // trimmed and no ORDER BY is added when nothing is left.
            if (sortConditions != null && sortConditions.Count > 0)
            {
                foreach (var sortOrder in sortConditions)
                {
                    if (sortOrder.SortOrder != dvSortOrder.NoOrder)
                    {
                        sortClause += $"{sortOrder.SortProperty.GetStringValue()} {sortOrder.SortOrder.ToString().ToUpper()},";
                    }
                }
            }
            sortClause = sortClause.Trim(',');

            string sqlString = GetDeleteList_SqlString;
            if (sortClause.Length > 0) { sqlString += $" ORDER BY {sortClause}"; }

            var query = Session.CreateSQLQuery(sqlString);
            query.AddEntity("obj", typeof(Data.Dal.Objects));
            query.SetInt32("sysRef", ActiveUserSession.Systemreference);

            if (pageSize > 0)
            {
                query.SetMaxResults(pageSize).SetFirstResult(startRow);
            }

            IList<Data.Dal.Objects> result = query.List<Data.Dal.Objects>();
            // Rule-based security is asked only for rows the user may at least see in a list.
            var minimumRights = new AccessRights((int)AccessPermission.ShowObjectEntry);

            // Rights are looked up in chunks of 50 object ids, each chunk filtered by an IN
            // restriction on Objectid and passed with the ids of all object types from the
            // business layer.
            List<int> objectIds = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Objects>, List<int>>(result);

            int getPersonalListDataChunkSize = 50;
            foreach (var objectIdsChunk in objectIds.Chunk(getPersonalListDataChunkSize))
            {
                var detachedCriteria = NHibernate.Criterion.DetachedCriteria.For<Data.Dal.Objects>("obj")
                    .Add(NHibernate.Criterion.Restrictions.In("Objectid", objectIdsChunk.ToList()));

                int[] objectTypes = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Objecttypes>, int[]>(Business.ObjectTypes.GetObjectTypes());

                IList<Data.Dal.Objects> sortedChunk = Business.RuleBasedSecurity.GetResultSetForCriteria(
                    objectTypes, detachedCriteria, minimumRights, sortConditions, getPersonalListDataChunkSize, 0, false, out int personalRows, 0);

                foreach (var o in sortedChunk)
                {
                    // Each object returned for a chunk matches one of that chunk's ids, so its
                    // access right is copied onto the matching row of the page; rows not returned
                    // keep the access right they were loaded with.
                    result.Where(x => x.Objectid == o.Objectid).First().AccessRight = o.AccessRight;
                }
            }

            // Convert to dvObjects and restrict rights to only show and delete!
            IList<Data.Dal.Objects> dvObjectResult = result
                .Select(o =>
                {
                    // Rows with no access get exactly show and delete; otherwise each of show and
                    // delete that is missing is merged into the rights read from the row.
                    AccessRights r = new AccessRights(o.AccessRight);
                    if (r.NoAccess)
                    {
                        o.AccessRight = (int)new AccessRights((int)(AccessPermission.ShowObjectEntry | AccessPermission.DeleteObject)).AccessRight;
                    }
                    else
                    {
                        if(!r.ShowObjectEntry)
                            o.AccessRight = (int)r.MergeWith(AccessPermission.ShowObjectEntry).AccessRight;
                        if (!r.DeleteObject)
                            o.AccessRight = (int)r.MergeWith(AccessPermission.DeleteObject).AccessRight;
                    }
                    return o;
                })
                .ToList();

            return dvObjectResult;
        }
    }
}
