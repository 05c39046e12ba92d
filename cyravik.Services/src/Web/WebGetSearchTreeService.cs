/*
 * Returns saved search queries shaped for a tree, selected by a UsersAndQueryItemId of the form
 * "user-query". All saved queries visible to the session are loaded once, mapped to
 * dtoUsersandqueries, and then reduced in memory. "0-0" yields one node per user, and "7-0" yields
 * every query of user 7. Other combinations leave UsersAndQueriesList unset.
 */
using ServiceStack;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Contract.Operations.Web;
using cyravik.Contract.Operations.Search;

namespace cyravik.Services.Web
{
    /// <summary>
    /// The Class WebGetSearchTreeService.
    /// </summary>
    public class WebGetSearchTreeService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Gets the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>System.Object.</returns>
        public new object Get(Web_GetSearchTree request)
        {
            // GET is handled by the Post logic.
            return this.Post(request);
        }

        public new object Post(Web_GetSearchTree request)
        {
            var response = new Web_GetSearchTreeResponse();

            // Splitting on '-' and int.Parse throw on a value without '-' or with non-numeric
            // parts, before any data access.
            var userId = int.Parse(request.UsersAndQueryItemId.Split('-')[0]);
            var usersAndQueryId = int.Parse(request.UsersAndQueryItemId.Split('-')[1]);

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (_session, _business) =>
                {
                    IList<cyravik.Data.Dal.Constr> cList = null;

                    // Zero and null filters fetch every saved query without details. Narrowing to
                    // one user happens after the load.
                    var filter = new GetSavedQueries
                    {
                        FilterByQueryType = null,
                        FilterByUsersAndQueriesId = 0,
                        IncludeQueryDetails = false,
                        SessionGuid = System.Guid.Parse(this.ActiveUserSession.Sessionguid)
                    };
                    
                    var uList = _business.Search.GetSavedQueriesList(filter, out cList);

                    IList<dtoUsersandqueries> unList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Usersandqueries>, List<dtoUsersandqueries>
                        >(uList);

                    if (unList != null)
                    {
                        if ((userId == 0) && (usersAndQueryId == 0))
                        {
                            // Query and row ids are zeroed so each node stands for a user rather
                            // than a query. GroupBy then keeps the first row per Userid, so the
                            // description and query text come from that first row.
                            var usrList = from item in unList select new dtoUsersandqueries
                            {
                                Querydescription = item.Querydescription,
                                Querytype = item.Querytype,
                                Queryid = 0,
                                Userid = item.Userid,
                                Usersandqueriesid = 0,
                                Simplequerytext = item.Simplequerytext
                            };

                            response.UsersAndQueriesList = usrList.GroupBy(obj => obj.Userid).Select(grp => grp.First()).ToList();
                        }
                        else if ((userId != 0) && (usersAndQueryId == 0))
                        {
                            // Returns the full mapped query rows of the given user, in the order
                            // the business call delivered them.
                            response.UsersAndQueriesList = (from obj in unList where obj.Userid == userId select obj).ToList();
                        }
                        else
                        {
                            // this condition cannot occur in the moment because the Web.Api doesnt offer a function to query UsersAndQueriesList for one item
                        }
                    }
                }
                , System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
