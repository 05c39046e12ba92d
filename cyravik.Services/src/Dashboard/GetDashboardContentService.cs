/*
 * Serves the dashboard content request: Get forwards to Post, which runs the dashboard business
 * calls at read-uncommitted isolation through RunBusiness and fills one response, adding mapped
 * backend tasks only when the request's type flags ask for them.
 */
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.DashboardFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;

namespace cyravik.Services.Dashboard
{
    public class GetDashboardContentService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Forwarding makes GET and POST share the same handling.
        /// </summary>
        public object Get(GetDashboardContent request)
        {
            return Post(request);
        }

        public object Post(GetDashboardContent request)
        {
            var response = new GetDashboardContentResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // Tasks load only when BackendTasks is among the requested flags; otherwise
                // TaskResultList keeps the value the new response had.
                if (request.DashboardContentType.HasFlag(Contract.Common.dvDashboardType.BackendTasks))
                {
                    var rawTaskResults = _business.Dashboard.GetDashboardTaskList();
                    response.TaskResultList =
                        StaticObjects.AutoMapperInstance.Map<IList<Data.Dal.Task>, List<dtoTask>>(rawTaskResults);
                }

                // Called for every request regardless of the flags; it gets the request and writes
                // into the response object instead of returning data.
                _business.Dashboard.GetDashboardObjectsList(request, response);
            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
