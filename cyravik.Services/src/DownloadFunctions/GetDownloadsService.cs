/*
 * Serves one page of downloads to a logged-in session: after the page size is normalised, the
 * business layer returns the rows and the total match count, which fill the mapped list and the
 * item and page totals.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.Download;
using cyravik.Services.Common;

namespace cyravik.Services.DownloadFunctions
{
    public class GetDownloadsService : dvBaseSessionSecuredService
    {
        public object Get(GetDownloads request)
        {
            return Post(request);
        }

        public object Post(GetDownloads request)
        {
            GetDownloadsResponse response = new GetDownloadsResponse();

            //PageSize limits
            if (request.PageSize < 1 || request.PageSize > 1000)
                request.PageSize = 200;
            // Out-of-range sizes were replaced by 200 above (0 or 1500 both become 200), so this
            // value is never zero.
            response.PageSize = request.PageSize;

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var totalcount = 0;
                var list = _business.Downloads.GetDownloads(request, out totalcount);
                
                response.ResultList = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Data.Dal.Downloads>, System.Collections.Generic.IList<dtoDownloads>>(list);

                response.TotalItemCount = totalcount;

                // Rounds up: 450 items at 200 per page give 2 full pages plus 50 left over, so 3.
                int totalPages = totalcount / response.PageSize;
                if ((totalcount % response.PageSize) > 0)
                    totalPages += 1;
                response.TotalPageCount = totalPages;

            }, System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
