/*
 * Handles a POST that deletes saved queries by passing the request's UsersAndQueriesIds to the
 * search business layer inside a RunBusiness unit of work at ReadUncommitted isolation, then
 * returning a DeleteSavedQueriesResponse.
 */
using cyravik.Services.Common;
using ServiceStack;
using log4net ;
using NHibernate ;
using System.Data ;
using cyravik.Data.Dal;


namespace cyravik.Services.SearchFunctions
{
	public class DeleteSavedQueriesService : cyravik.Services.Common.dvBaseSessionSecuredService
    {

		public object Post(cyravik.Contract.Operations.Search.DeleteSavedQueries request) 
        {

			// => get the response
			cyravik.Contract.Operations.Search.DeleteSavedQueriesResponse response = new cyravik.Contract.Operations.Search.DeleteSavedQueriesResponse();

			// => open unit-of-work
			UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
			{
                // No result is read back from the deletion, so the returned response stays exactly
                // as it was constructed.
                _business.Search.DeleteSavedQueries(request.UsersAndQueriesIds);

            }, System.Data.IsolationLevel.ReadUncommitted);

            // => return reponse
            return response;

		}


	} // DeleteSavedQueriesService

} // namespaceend
