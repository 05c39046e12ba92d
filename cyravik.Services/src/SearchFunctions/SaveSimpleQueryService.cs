/*
 * Handles a POST that saves a simple search query. The search business layer stores it inside a
 * ReadUncommitted unit of work, and the returned Usersandqueries record is mapped to a
 * dtoUsersandqueries on the response.
 */
using cyravik.Services.Common;
using ServiceStack;
using log4net ;
using NHibernate ;
using System.Data ;
using cyravik.Data.Dal;
 
namespace cyravik.Services.SearchFunctions
{
	public class SaveSimpleQueryService : cyravik.Services.Common.dvBaseSessionSecuredService
    {
		public object Post(cyravik.Contract.Operations.Search.SaveSimpleQuery request) 
        {
			// => get the response
			cyravik.Contract.Operations.Search.SaveSimpleQueryResponse response = new cyravik.Contract.Operations.Search.SaveSimpleQueryResponse();

            // => open unit-of-work
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                Usersandqueries _savedQuery = _business.Search.SaveSimpleQuery(request);
                // Unlike the advanced save, no Constr definition is produced here, so only
                // SavedQuery is filled.
                response.SavedQuery = Common.StaticObjects.AutoMapperInstance.Map<Usersandqueries, cyravik.Contract.Dto.dtoUsersandqueries>(_savedQuery);
            }, System.Data.IsolationLevel.ReadUncommitted);

            // => return reponse
            return response;

		}

	} // end class

} // namespaceend
