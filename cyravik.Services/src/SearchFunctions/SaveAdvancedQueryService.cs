/*
 * Handles a POST that saves an advanced search query inside a ReadUncommitted unit of work. The
 * search business layer returns the saved Usersandqueries record and, through an out parameter, a
 * Constr definition. Both are mapped to contract DTOs with the shared AutoMapper instance and set
 * on the response.
 */
using cyravik.Services.Common;
using ServiceStack;
using log4net ;
using NHibernate ;
using System.Data ;
using cyravik.Data.Dal;

namespace cyravik.Services.SearchFunctions
{
	public class SaveAdvancedQueryService : cyravik.Services.Common.dvBaseSessionSecuredService
    {
        #region ### methods
        public object Post(cyravik.Contract.Operations.Search.SaveAdvancedQuery request) 
        {

			// => get the response
			cyravik.Contract.Operations.Search.SaveAdvancedQueryResponse response = new cyravik.Contract.Operations.Search.SaveAdvancedQueryResponse();

			// => open unit-of-work
			UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
			{

                Constr _constr;
                Usersandqueries _usersandqueries = _business.Search.SaveAdvancedQuery(request, out _constr);

                response.SavedQuery = Common.StaticObjects.AutoMapperInstance.Map<Usersandqueries, cyravik.Contract.Dto.dtoUsersandqueries>(_usersandqueries);
                // The definition may come back null, and then SavedQueryDefinition is not set,
                // while SavedQuery is mapped either way.
                if (_constr != null)
                {
                    response.SavedQueryDefinition = Common.StaticObjects.AutoMapperInstance.Map<Constr, cyravik.Contract.Dto.dtoConstr>(_constr);
                }

            }, System.Data.IsolationLevel.ReadUncommitted);

			// => return reponse
			return response;

		}



		#endregion ### methods



	} // end class

} // namespaceend
