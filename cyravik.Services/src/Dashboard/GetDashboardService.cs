/*
 * Answers the dashboard request for both GET and POST, since Get only forwards to Post. Post fills
 * the response with the user's recent documents mapped to DTOs, the counters and the cached news
 * items, all inside one unit of work run at ReadUncommitted isolation.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.DashboardFunctions;
using cyravik.Contract.Operations.ObjectFunctions;
using cyravik.Contract.Operations.Workflow;
using cyravik.Data.Dal;
using cyravik.Services.BatchImportAdmin;
using cyravik.Services.Common;
using NHibernate;
using NHibernate.Criterion;
using ServiceStack;
using System.Collections.Generic;

namespace cyravik.Services.Dashboard
{
    public class GetDashboardService : dvBaseSessionSecuredService
    {
        public object Get(GetDashboard request)
        {
            return Post(request);
        }

        public object Post(GetDashboard request)
        {
            var response = new GetDashboardResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                IList<Objects> recentlyEdited = _business.Dashboard.GetMyRecentDocumentsList();
                response.MyRecentDocumentsList = StaticObjects.AutoMapperInstance.Map<IList<Objects>, IList<dtoObjectsBase>>(recentlyEdited);
                response.Counters = _business.Dashboard.GetCounters();  
                // Reads the static cache that RetrieveRssNewsfeed fills; no feed is fetched here,
                // so this is null until a retrieval has succeeded.
                response.NewsItems = NewsfeedHelper.NewsItems;
            }, System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
