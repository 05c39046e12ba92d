/*
 * Answers Web_GetWorkflowCount by passing the whole request to the workflow business object inside
 * a read-uncommitted unit of work. It returns the counters computed there unchanged. GET and POST
 * share the same code.
 */
using ServiceStack;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Contract.Operations.Web;
using cyravik.Services.Common;
using cyravik.Contract.Operations.MyWorkspaceFunctions;

namespace cyravik.Services.Web
{
    /// <summary>
    /// The Class WebGetWorkflowCountService.
    /// </summary>
    public class Web_GetWorkflowCountService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Gets the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>System.Object.</returns>
        public new object Get(Web_GetWorkflowCount request)
        {
            return this.Post(request);
        }

        public new object Post(Web_GetWorkflowCount request)
        {
            var response = new Web_GetWorkflowCountResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (_session, _business) =>
                {
                    // Any filtering by the request's fields is done inside GetWorkflowCounts; the
                    // service only copies the result into the response.
                    response.Counters = _business.Workflow.GetWorkflowCounts(request);
                }
                , System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
