using System.Collections.Generic;
using System.Data;

#region Using Directives

using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Documents;
using cyravik.Services.Common;

#endregion

namespace cyravik.Services.Documents
{
    /// <summary>
    /// The versions of a document (or a single version by id), newest first, one page at a time
    /// where a page size is given.
    /// </summary>
    public class GetVersionListService : dvBaseSessionSecuredService
    {
        public object Get(GetVersionList request)
        {
            return Post(request);
        }

        public object Post(GetVersionList request)
        {
            var response = new GetVersionListResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                int count = 0;
                var result = _business.Versions.GetVersionList(request, out count);
                response.ResultList = StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Versions>, IList<dtoVersions>>(result);
                response.TotalItemCount = count;
                response.PageSize = request.PageSize;
                if (request.PageSize > 0)
                {
                    // Ceiling division: 45 items with page size 20 gives 2 remainder 5, so 3
                    // pages.
                    int pages = count / request.PageSize;
                    if (count % request.PageSize > 0)
                        pages++;
                    response.TotalPageCount = pages;
                }
                else
                {
                    // Without paging everything is one page, or zero pages when there are no
                    // versions.
                    response.TotalPageCount = count > 0 ? 1 : 0;
                }
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
