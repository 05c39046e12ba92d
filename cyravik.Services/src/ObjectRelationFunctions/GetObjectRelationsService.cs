/*
 * Serves object relation queries for GET and POST. It normalises the page size, runs
 * GetObjectRelations in a read-uncommitted unit of work, maps the entities to DTOs and derives the
 * page count from the total.
 */
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ObjectRelations;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;

namespace cyravik.Services.ObjectRelationFunctions
{
    public class GetObjectRelationsService : dvBaseSessionSecuredService
    {
        public object Get(GetObjectRelations request)
        {
            return Post(request);
        }

        public object Post(GetObjectRelations request)
        {
            GetObjectRelationsResponse response = new GetObjectRelationsResponse();

            // A page size outside 1 to 1000, such as 0 or 5000, becomes 200, which also keeps the
            // page division below from dividing by zero.
            if (request.PageSize < 1 || request.PageSize > 1000)
                request.PageSize = 200;
            response.PageSize = request.PageSize;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
            int totalItemCount;
            IList<Objects> resultList = _business.ObjectRelationFunctions.GetObjectRelations(request, out totalItemCount);
            response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(resultList);
            response.TotalItemCount = totalItemCount;
            // This is a ceiling division: 450 items at 200 per page give 2 pages plus 1 for the
            // remainder of 50, so 3 pages, and 0 items give 0 pages.
            int totalPages = totalItemCount / response.PageSize;
            if (totalItemCount % response.PageSize > 0)
                totalPages++;
            response.TotalPageCount = totalPages;
            },
            System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
