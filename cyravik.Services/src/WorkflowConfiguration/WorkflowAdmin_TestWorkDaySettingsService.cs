/*
 * Lets a caller with workflow admin rights test work-day settings. It passes a start date, a tick
 * count and the settings to BusinessWorkflowConfiguration.CalculateDateOffset and returns the
 * resulting date.
 */
using AutoMapper;
using cyravik.Contract.Operations.WorkflowConfiguration;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using log4net;
using NHibernate;

namespace cyravik.Services.WorkflowConfiguration
{
    [NeedsWorkflowAdminRightsAttribute()]
    public class WorkflowAdmin_TestWorkDaySettingsService : dvBaseSessionSecuredService
    {
        public object Post(WorkflowAdmin_TestWorkDaySettings request)
        {
            var result = new WorkflowAdmin_TestWorkDaySettingsResponse()
            {
                ResultDate = BusinessWorkflowConfiguration.CalculateDateOffset(request.TestStartDate, request.TestTicks, request.TestWorkDaySettings)
            };
                
            return result;
        }
    }
}
