/*
 * Serves saved search queries over GET or POST, with GET simply forwarding to Post. Post asks the
 * search business layer for the saved-query list inside a ReadUncommitted unit of work, receiving
 * related Constr definitions through an out parameter. Both lists are mapped to contract DTOs with
 * the shared AutoMapper instance and set on one response.
 */
using System.Collections.Generic;
using cyravik.Services.Common;
using ServiceStack;
using log4net ;
using NHibernate ;
using System.Data ;
using cyravik.Data.Dal;

namespace cyravik.Services.SearchFunctions
{
	public class GetSavedQueriesService : cyravik.Services.Common.dvBaseSessionSecuredService
    {
        /// <summary>
        /// Methode mit GET anstatt POST
        /// </summary>
        public object Get(cyravik.Contract.Operations.Search.GetSavedQueries request)
        {
            // Both verbs share one code path, so any change to Post applies to GET as well.
            return Post(request);
        }

        public object Post(cyravik.Contract.Operations.Search.GetSavedQueries request) 
        {
			// => get the response
			cyravik.Contract.Operations.Search.GetSavedQueriesResponse response = new cyravik.Contract.Operations.Search.GetSavedQueriesResponse();

            // => open unit-of-work
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                IList<Constr> _constrs = null;
                IList<Usersandqueries> _savedQueries = _business.Search.GetSavedQueriesList(request, out _constrs);


                // >> list of savedqueries in the request
                response.SavedQueries = Common.StaticObjects.AutoMapperInstance.Map<IList<Usersandqueries>, List<cyravik.Contract.Dto.dtoUsersandqueries>>(_savedQueries);
                // With a null or empty Constr list, SavedQueryDefinitions is left at its default
                // value.
                if ((_constrs != null) && (_constrs.Count > 0))
                {
                    response.SavedQueryDefinitions =
                        Common.StaticObjects.AutoMapperInstance.Map<IList<Constr>, List<cyravik.Contract.Dto.dtoConstr>>(_constrs);
                }

            }, System.Data.IsolationLevel.ReadUncommitted);

            // => return reponse
            return response;

		}
	}
} // namespaceend
