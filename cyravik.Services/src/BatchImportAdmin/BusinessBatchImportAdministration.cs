using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObjectNotFoundException = cyravik.Contract.Exceptions.ObjectNotFoundException;



namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class contains the implementation of CRUD operations for the ImportAdmin
    /// </summary>
    internal class BusinessBatchImportAdministration
    {

        private ISession _session;
        private Usersessions _activeUserSession = null;
        protected ILog _log = LogManager.GetLogger("cyravik.Server");


        internal BusinessBatchImportAdministration(ISession session, Usersessions activeUserSession)
        {
            _session = session;
            _activeUserSession = activeUserSession;
        }


        /// <summary>
        /// Sets the ImportComment for the specified Imports
        /// </summary>
        /// <param name="request">Request containing parameters for comment</param>
        /// <param name="systemreference">Systemreference for bulk update</param>
        internal void SetImportComment(ImportAdmin_SetImportComment request, int systemreference)
        {
            string hqlCommand = string.Empty;

            hqlCommand = @"UPDATE Batchimports b SET b.Comment = :comment, b.Datecommented = :commenteddate, b.Usercommented = :commenteduser, b.Commentedusername = :commentedusername WHERE b.Systemreference = :systemreference and b.Batchimportid IN (:batchimportids)";

            int count = _session.CreateQuery(hqlCommand)
                .SetParameterList("batchimportids", request.BatchImportIds)
                .SetInt32("systemreference", _activeUserSession.Systemreference)
                .SetString("comment", request.Comment)
                .SetDateTime("commenteddate", DateTime.Now)
                .SetString("commentedusername", _activeUserSession.Userloginname)
                .SetInt32("commenteduser", _activeUserSession.User)
                .ExecuteUpdate();
        }

        /// <summary>
        /// Gets the import users for a given systemreference
        /// </summary>
        /// <param name="systemReference">Current systemreference</param>
        /// <param name="filterByBatchimportusername">Optional username filter</param>
        /// <returns>The collection of import users</returns>
        public IList<Batchimportusers> GetImportUsers(int systemReference, string filterByBatchimportusername)
        {
            var originalCriteria = _session.CreateCriteria<Batchimportusers>()
                .Add(Restrictions.Eq("Systemreference", systemReference))
                .AddOrder(Order.Asc("Username"));

            if (!string.IsNullOrEmpty(filterByBatchimportusername))
            {
                originalCriteria.Add(Restrictions.Eq("Username", filterByBatchimportusername));
            }

            // return the user list
            return originalCriteria.List<Batchimportusers>();
        }

        /// <summary>
        /// Gets the import users for a given systemreference
        /// </summary>
        /// <param name="systemReference">Current systemreference</param>
        /// <param name="filterByBatchimportuserid">Optional import user id filter</param>
        /// <returns>The collection of import users</returns>
        public IList<Batchimportusers> GetImportUsers(int systemReference, int filterByBatchimportuserid)
        {
            var originalCriteria = _session.CreateCriteria<Batchimportusers>()
                .Add(Restrictions.Eq("Systemreference", systemReference))
                .AddOrder(Order.Asc("Username"));

            if (filterByBatchimportuserid > 0)
            {
                originalCriteria.Add(Restrictions.Eq("Batchimportuserid", filterByBatchimportuserid));
            }

            // return the user list
            return originalCriteria.List<Batchimportusers>();
        }

        /// <summary>
        /// Checks if a import user already exists
        /// </summary>
        /// <param name="systemReference">The current systemreference</param>
        /// <param name="importUsername">The import username to check</param>
        /// <returns>True, if the user already exists, otherwise false</returns>
        public bool ImportUserExists(int systemReference, string importUsername)
        {
            ICriteria originalCriteria = this._session.CreateCriteria<Batchimportusers>()
                .Add(Restrictions.Eq("Systemreference", systemReference))
                .Add(Restrictions.Eq("Username", importUsername).IgnoreCase())
                .SetProjection(Projections.Count(Projections.Id())); // just get the count

            return originalCriteria.UniqueResult<int>() != 0;
        }

        /// <summary>
        /// Counts the imports for a single user
        /// </summary>
        /// <param name="systemReference">The current system</param>
        /// <param name="owner">the import owner</param>
        /// <param name="fromFilter">Import Start date filter</param>
        /// <param name="toFilter">Import End date filter</param>
        /// <param name="textFilter">Filters on the import tagname or import name</param>
        /// <returns>The list of group by status results</returns>
        public IList<dvBatchImportStatusCount> CountImportsForUser(int systemReference,
            Batchimportusers owner, DateTime fromFilter, DateTime toFilter, string textFilter)
        {
            IQuery originalQuery;
            string hqlCommand = @"SELECT b.Status, COUNT(b.Status) FROM Batchimports b " +
                    "WHERE b.Systemreference = :systemreference ";

            if (fromFilter != DateTime.MinValue) hqlCommand += "AND b.Datecreated>=:fromfilter ";
            if (toFilter != DateTime.MinValue) hqlCommand += "AND b.Datecreated<=:tofilter ";
            if (owner.Batchimportuserid != 0) hqlCommand += " AND b.Owner = :owner ";

            // Add filter
            if (!string.IsNullOrEmpty(textFilter))
                hqlCommand += " AND (UPPER(b.Name) like CONCAT('%',:textfilter,'%') OR UPPER(b.Tagname) like CONCAT('%',:textfilter,'%')) ";

            hqlCommand += "GROUP BY b.Status";

            List<dvBatchImportStatusCount> result = new List<dvBatchImportStatusCount>();

            originalQuery = this._session.CreateQuery(hqlCommand).SetParameter<int>("systemreference", systemReference);
            if (fromFilter != DateTime.MinValue) originalQuery.SetParameter<DateTime>("fromfilter", fromFilter);
            if (toFilter != DateTime.MinValue) originalQuery.SetParameter<DateTime>("tofilter", toFilter);
            if (owner.Batchimportuserid != 0) originalQuery.SetParameter<Batchimportusers>("owner", owner);
            if (!string.IsNullOrEmpty(textFilter)) originalQuery.SetParameter<string>("textfilter", textFilter.ToUpper());

            IList<object> interimQueryResult = originalQuery.List<object>();

            // Convert native IEnumerable<object> to IEnumerable<dvBatchImportStatusCount>
            // because NH does not support mapping to systemTypes
            foreach (object o in interimQueryResult)
            {
                result.Add(new dvBatchImportStatusCount()
                {
                    Status = Convert.ToInt32((o as object[])[0]),
                    Count = Convert.ToInt32((o as object[])[1])
                });
            }

            return result;
        }


        /// <summary>
        /// Gets a list of batchimports to display in
        /// </summary>
        /// <param name="request">import admin request</param>
        /// <param name="systemreference">The current systemreference</param>
        /// <param name="totalItemCount">out variable for total item count</param>
        /// <returns>batchimports depending on request parameter ImportStatusMask and ExcludedImportStatusMask</returns>
        internal IList<Batchimports> GetImportList(ImportAdmin_GetImportList request, int systemreference, out int totalItemCount)
        {
            dvBatchImportStatusEnum statusMaskIncluded = (dvBatchImportStatusEnum)0x7FFF;
            dvBatchImportStatusEnum statusMaskExcluded = (dvBatchImportStatusEnum)0;

            statusMaskIncluded = (dvBatchImportStatusEnum)request.ImportStatusMask;
            statusMaskExcluded = (dvBatchImportStatusEnum)request.ExcludedImportStatusMask;

            // Get imports depending on incl. and excl status flags
            var result = GetImports(
                systemreference,
                request.UserId,
                statusMaskIncluded,
                statusMaskExcluded,
                request.FromFilter,
                request.ToFilter,
                request.TextFilter,
                request.ResultSortConditions,
                request.PageSize, 
                request.PageNumber,
                out totalItemCount);
            return result;
        }


        /// <summary>
        /// Gets the batchimport list for a single user
        /// </summary>
        /// <param name="systemReference">The current system</param>
        /// <param name="userId">Current userId, if user filter is to be applied</param>
        /// <param name="importStatus">Required State of import</param>
        /// <param name="excludedImportStatus">Excluded, must NOT have this state</param>
        /// <param name="fromFilter">Start Date filter</param>
        /// <param name="toFilter">End Date filter</param>
        /// <param name="textFilter">Filters on the import tagname, import name or import id</param>
        /// <param name="sortConditions">The sorting conditions</param>
        /// <param name="pageSize">Paging result set: pagesize</param>
        /// <param name="pageNumber">Paging result set: page number</param>
        /// <param name="totalItemCount">out variable for total item count</param>
        /// <returns>The list of import records</returns>
        internal IList<Batchimports> GetImports(int systemReference, int userId, dvBatchImportStatusEnum importStatus,
            dvBatchImportStatusEnum excludedImportStatus, DateTime fromFilter, DateTime toFilter, string textFilter,
            List<dvSortBatchImports> sortConditions, int pageSize, int pageNumber, out int totalItemCount)
        {
            try
            {
                // Prepare counting query: Using DistinctRootEntity causes errors in linq.Sum counting
                // methods, so numbers differ on horizontal and vertical lists
                ICriteria originalCriteria = _session.CreateCriteria<Batchimports>()
                    .CreateAlias("Systemreference", "r")
                    .Add(Restrictions.Eq("r.Systemreferenceid", systemReference))
                    .Add(Expression.Sql(string.Format("status & {0} > 0", (int)importStatus)))
                    .SetProjection(Projections.Count("Batchimportid"));

                if ((int)excludedImportStatus > 0)
                {
                    originalCriteria.Add(Expression.Sql(string.Format("status & {0} = 0", (int)excludedImportStatus)));
                }

                if (fromFilter != DateTime.MinValue)
                {
                    originalCriteria.Add(Restrictions.Ge("Datecreated", fromFilter));
                }

                if (toFilter != DateTime.MinValue)
                {
                    originalCriteria.Add(Restrictions.Le("Datecreated", toFilter));
                }

                // Create Query for total item count
                if (!string.IsNullOrEmpty(textFilter))
                {
                    Disjunction textFilterCriterium = Restrictions.Disjunction();
                    textFilterCriterium.Add(Restrictions.InsensitiveLike("Tagname", textFilter, MatchMode.Anywhere));
                    textFilterCriterium.Add(Restrictions.InsensitiveLike("Name", textFilter, MatchMode.Anywhere));

                    // If Search text is compatible with int, also search for a explicit batchimportid
                    int parsedId = 0;
                    if (int.TryParse(textFilter, out parsedId))
                    {
                        textFilterCriterium.Add(Restrictions.Eq("Batchimportid", parsedId));
                    }
                    originalCriteria.Add(textFilterCriterium);
                }

                // Filter by user (if wanted)
                if (userId != 0)
                {
                    originalCriteria.CreateAlias("Owner", "o")
                        .Add(Restrictions.Eq("o.Batchimportuserid", userId));
                }

                // get total item count
                totalItemCount = originalCriteria.UniqueResult<int>();

                // calculate range and check boundaries, no data if pagesize is zero
                IList<Batchimports> result = null;
                if (pageSize > 0)
                {
                    int computedStart = (int)pageNumber * pageSize;
                    if (!(computedStart < totalItemCount)) computedStart = 0;

                    // Re-Create query object to get data
                    originalCriteria =
                        _session.CreateCriteria<Batchimports>()
                           .CreateAlias("Systemreference", "r")
                           .Add(Restrictions.Eq("r.Systemreferenceid", systemReference))
                           .Add(Expression.Sql(string.Format("status & {0} >0", (int)importStatus)));

                    if ((int)excludedImportStatus > 0)
                    {
                        originalCriteria.Add(Expression.Sql(string.Format("status & {0} = 0", (int)excludedImportStatus)));
                    }

                    // Filter on start and end date
                    if (fromFilter != DateTime.MinValue)
                        originalCriteria.Add(Restrictions.Ge("Datecreated", fromFilter));

                    if (toFilter != DateTime.MinValue)
                        originalCriteria.Add(Restrictions.Le("Datecreated", toFilter));

                    // Add filter
                    if (!string.IsNullOrEmpty(textFilter))
                    {
                        Disjunction textFilterCriterium = Restrictions.Disjunction();
                        textFilterCriterium.Add(Restrictions.InsensitiveLike("Tagname", textFilter, MatchMode.Anywhere));
                        textFilterCriterium.Add(Restrictions.InsensitiveLike("Name", textFilter, MatchMode.Anywhere));

                        // If Search text is compatible with int, also search for a explicit batchimportid
                        int parsedId = 0;
                        if (int.TryParse(textFilter, out parsedId))
                        {
                            textFilterCriterium.Add(Restrictions.Eq("Batchimportid", parsedId));
                        }

                        originalCriteria.Add(textFilterCriterium);
                    }

                    // Filter by user (if wanted)
                    if (userId != 0)
                    {
                        originalCriteria.CreateAlias("Owner", "o")
                            .Add(Restrictions.Eq("o.Batchimportuserid", userId));
                    }

                    originalCriteria.SetMaxResults(pageSize)
                        .SetFirstResult(computedStart);

                    // Apply passed Sorting
                    if (sortConditions != null)
                    {
                        foreach (dvSortBatchImports sortCondition in sortConditions)
                        {
                            switch (sortCondition.SortOrder)
                            {
                                case dvSortOrder.Asc:
                                    originalCriteria.AddOrder(Order.Asc(StringEnum.GetStringValue(sortCondition.SortProperty)));
                                    break;
                                case dvSortOrder.Desc:
                                    originalCriteria.AddOrder(Order.Desc(StringEnum.GetStringValue(sortCondition.SortProperty)));
                                    break;
                            }
                        }
                    }

                    // Get Data, Paging
                    result = originalCriteria
                        .List<Batchimports>();
                }
                return result;
            }
            catch (Exception exc)
            {
                _log.ErrorFormat("GetImports: Error running query. Details: {0}", exc.ToString());
                throw;
            }
        }


        /// <summary>
        /// Gets a batchimport list by id array
        /// </summary>
        /// <param name="batchImportIds">Filter</param>
        /// <returns>A list with all batchimports with a specific import id</returns>
        internal IList<Batchimports> GetImports(int[] batchImportIds)
        {
            if (batchImportIds == null || batchImportIds.Count() == 0)
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "GetImports_InvalidDataFormatException");
                throw new InvalidDataFormatException(_activeUserSession.Userloginname,
                    message);
            }
            
            int systemreference = _activeUserSession.Systemreference;

            // Prepare Query
            ICriteria originalCriteria = _session.CreateCriteria<Batchimports>()
                .CreateAlias("Systemreference", "r")
                .Add(Restrictions.Eq("r.Systemreferenceid", systemreference))
                .Add(Restrictions.In("Batchimportid", batchImportIds));

            IList<Batchimports> result = originalCriteria.List<Batchimports>();

            return result;
        }

        /// <summary>
        /// Gets a list of batchimports sessions, each import reset results in a new import session, to group the log files
        /// </summary>
        /// <param name="batchImportId">The batch import's id</param>
        /// <returns></returns>
        internal IList<Batchimportsessions> GetImportSessions(int batchImportId)
        {
            try
            {
                if (batchImportId < 1)
                {
                    LocalizedServerMessage message;
                    message = LocalizedMessageHelper.GetMessage(_activeUserSession, "GetImportSessions", "GetImportSessions_InvalidDataFormatException");
                    throw new InvalidDataFormatException(
                        _activeUserSession.Userloginname, message);
                }

                // Prepare Query
                ICriteria originalCriteria = _session.CreateCriteria<Batchimportsessions>()
                    .CreateAlias("Batchimport", "bi")
                    .CreateAlias("bi.Systemreference", "sr")
                    .Add(Restrictions.Eq("bi.Batchimportid", batchImportId))
                    .Add(Restrictions.Eq("sr.Systemreferenceid", _activeUserSession.Systemreference));

                IList<Batchimportsessions> result = originalCriteria.List<Batchimportsessions>();

                return result;
            }
            catch (Exception exc)
            {
                _log.ErrorFormat("GetImportSessions: Error running query. Details: {0}", exc.ToString());
                throw;
            }
        }


        /// <summary>
        /// Gets the logrows for a given import, paged
        /// </summary>
        /// <param name="batchImportId">The batch import's ID</param>
        /// <param name="batchImportSessionId">The batch import session's ID</param>
        /// <param name="sortConditions">The sort conditions</param>
        /// <param name="pageSize">Max. Items in Result Set</param>
        /// <param name="pageNumber">Result set pagenumber, starting at 0</param>
        /// <param name="totalItemCount">Out: Total items meeting the import log criteria, needed for paging</param>
        /// <returns></returns>
        internal List<dtoBatchimportlog> GetImportLog(int batchImportId, int batchImportSessionId,
            List<dvSortBatchImportLogs> sortConditions, int pageSize, int pageNumber, out int totalItemCount)
        {
            try
            {
                // Double security: check if Batchimport exists in customer database
                var result = _session.Get<Batchimports>(batchImportId);
                if (result == null || result.Systemreference.Systemreferenceid != this._activeUserSession.Systemreference)
                {
                    throw new ApplicationException(string.Format("Batchimport {0} not found.", batchImportId));
                }

                // Double security: check if the import session belongs to the Batchimport
                Batchimportsessions importsession = _session.Get<Batchimportsessions>(batchImportSessionId);
                if (importsession == null || importsession.Batchimport.Batchimportid != result.Batchimportid)
                {
                    throw new ApplicationException(string.Format("Batchimport {0} not found. (Wrong session)", batchImportId));
                }

                // Get logs
                var logs = ExtlogdbHelper.GetBatchImportLogRecords(result, batchImportSessionId, sortConditions, pageSize, pageNumber,
                        out totalItemCount);

                return logs;
            }
            catch (Exception exc)
            {
                _log.ErrorFormat("GetImportLog: Error running query. Details: {0}", exc.ToString());
                throw;
            }
        }


        #region CRUD: Batchimportusers



        /// <summary>
        /// Sets an import user
        /// </summary>
        /// <param name="importUser">Import User to write to database</param>
        /// <returns>The fully populated saved data entity</returns>
        public Batchimportusers SetImportUser(dtoBatchimportusers importUser)
        {
            if (importUser == null ||
                string.IsNullOrEmpty(importUser.Username)
                )
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_InvalidDataFormatException");
                throw new InvalidDataFormatException(_activeUserSession.Userloginname, message);
            }

            // Default to the systemreference of the active user session
            if (importUser.Systemreference == 0)
            {
                importUser.Systemreference = _activeUserSession.Systemreference;
            }

            // Check if the user already exists
            if (importUser.Batchimportuserid == 0 &&
                ImportUserExists(importUser.Systemreference, importUser.Username))
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_UserAlreadyExistsException", importUser.Username);
                throw new DuplicateUserOrGroupException(importUser.Username, message);
            }

            // Check if Systemreference exists
            Registeredsystems sysRef = _session.Get<Registeredsystems>(importUser.Systemreference);
            if ((sysRef == null || sysRef.Systemstatus == 1) || sysRef.Systemstatus == 3)
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_InvalidSystemReferenceException",
                    sysRef != null ? sysRef.Systemname : importUser.Systemreference.ToString());
                throw new InvalidSystemReferenceException(_activeUserSession.Userloginname, message);
            }

            // Check if user is global administrator or user tries to write to his own systemreference
            if (!_activeUserSession.IsGlobalAdmin && !(importUser.Systemreference == _activeUserSession.Systemreference))
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_InvalidSystemReferenceException", sysRef.Systemname);
                throw new InvalidSystemReferenceException(_activeUserSession.Userloginname, message);
            }

            try
            {
                IpAddressHelper.CheckForValidSubnetList(importUser.Allowednetworks);
            }
            catch(Exception)
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_InvalidSubnetListException", importUser.Allowednetworks);
                throw new InvalidDataFormatException(_activeUserSession.Userloginname, message);
            }

            try
            {
                IpAddressHelper.CheckForValidSubnetList(importUser.Blockednetworks);
            }
            catch (Exception)
            {
                LocalizedServerMessage message;
                message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_InvalidSubnetListException", importUser.Blockednetworks);
                throw new InvalidDataFormatException(_activeUserSession.Userloginname, message);
            }



            // Try to get original import user
            Batchimportusers result = null;

            // Do update
            if (importUser.Batchimportuserid > 0)
            {
                result = _session.Get<Batchimportusers>(importUser.Batchimportuserid);
                if (result == null ||
                    (!_activeUserSession.IsGlobalAdmin && result.Systemreference != _activeUserSession.Systemreference))
                {
                    LocalizedServerMessage message;
                    message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_ObjectNotFoundException");
                    throw new ObjectNotFoundException(_activeUserSession.Userloginname, message);
                }

                result.Username = importUser.Username;
                result.Allowlogin = importUser.Allowlogin;
                result.Batchimportuseremail = importUser.Batchimportuseremail;
                result.Systemreference = sysRef.Systemreferenceid;
                result.Batchimportusertype = importUser.Batchimportusertype;
                result.Allowednetworks = importUser.Allowednetworks;
                result.Blockednetworks = importUser.Blockednetworks;
            }
            else // Do insert
            {
                result = new Batchimportusers()
                {
                    Systemreference = sysRef.Systemreferenceid,
                    Allowlogin = importUser.Allowlogin,
                    Batchimportuseremail = importUser.Batchimportuseremail,
                    Username = importUser.Username,
                    Batchimportusertype = importUser.Batchimportusertype,
                    Allowednetworks = importUser.Allowednetworks,
                    Blockednetworks = importUser.Blockednetworks
                };
            }

            // Domain accounts do not need a corresponding password
            if (result.Username.Contains(@"\"))
            {
                result.Hashedpassword = "n.a.";
                result.Salt = "n.a.";
            }
            else // Assume this to be an ordinary username, and set password if importUser.NewPassword is not empty
            {
                if (!string.IsNullOrEmpty(importUser.NewPassword))
                {
                    result.Salt = Guid.NewGuid().ToString();
                    result.Hashedpassword = BusinessBatchImportUserManagement.GenerateHashWithSalt(importUser.NewPassword, result.Salt);
                }

                if (string.IsNullOrEmpty(result.Salt) || string.IsNullOrEmpty(result.Hashedpassword))
                {
                    LocalizedServerMessage message;
                    message = LocalizedMessageHelper.GetMessage(_activeUserSession, "SetImportUser", "SetImportUser_InvalidDataFormatException");
                    throw new InvalidDataFormatException(_activeUserSession.Userloginname, message);
                }
            }

            if (result.Batchimportuserid == 0)
            {
                _session.Save(result);
            }
            else
            {
                _session.Update(result);
            }

            return result;
        }


        #endregion

        /// <summary>
        /// Sets ImportResolvedFlag 
        /// </summary>
        /// <param name="request">request containing the import ids and the resolved flag</param>
        /// <param name="systemreference">The current systemreference</param>
        internal void SetImportResolvedFlag(ImportAdmin_SetImportResolvedFlag request, int systemreference)
        {
            string hqlCommand = string.Empty;
            int statusFlagResolved = 1024;

            // Set status resolved bit
            if (request.Resolved)
            {                
                hqlCommand = @"UPDATE Batchimports b SET b.Status = b.Status|:resolved,b.Dateresolved = :resolveddate, b.Userresolved = :resolveduser, b.Resolvedusername = :resolvedusername WHERE b.Systemreference = :systemreference and b.Batchimportid IN (:batchimportids)";
            }
            else // Clear status resolved bit
            {
                statusFlagResolved = ~statusFlagResolved;

                hqlCommand = @"UPDATE Batchimports b SET b.Status = (b.Status&(:resolved)), b.Dateresolved = :resolveddate, b.Userresolved = :resolveduser, b.Resolvedusername = :resolvedusername WHERE b.Systemreference = :systemreference and b.Batchimportid IN (:batchimportids)";
            }

            int count = _session.CreateQuery(hqlCommand)
                .SetParameterList("batchimportids", request.BatchImportIds)
                .SetInt32("systemreference", _activeUserSession.Systemreference)
                .SetInt32("resolved", statusFlagResolved)
                .SetDateTime("resolveddate", DateTime.Now)
                .SetString("resolvedusername", _activeUserSession.Userloginname)
                .SetInt32("resolveduser", _activeUserSession.User)
                .ExecuteUpdate();
        }

        private string GetDownloadFileName(int batchImportId, string batchImportName, string fileExtension)
        {
            if (string.IsNullOrEmpty(batchImportName))
                return string.Format("{0}.{1}", batchImportId, fileExtension);

            string validFilename = batchImportName;
            string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            foreach (char c in invalidChars)
            {
                validFilename = validFilename.Replace(c.ToString(), "");
            }
            if (string.IsNullOrEmpty(validFilename))
                return string.Format("{0}.{1}", batchImportId, fileExtension);

            // The batchimportname can be long, so take only the first characters of reasonable limit
            if (validFilename.Length > 25)
                validFilename = validFilename.Substring(0, 25);

            return string.Format("{0}_{1}.{2}", validFilename, batchImportId, fileExtension);
        }
    }
}
