/*
 * Applies a batch of access rule assignment changes. Each incoming assignment with Right set to -1
 * is treated as a removal, and every other one as an insert or update. Both groups are mapped to
 * Groupsandrules entities and handed to the access rule business object in one unit of work,
 * updates first, then deletions.
 */
using ServiceStack;
using System.Collections.Generic;
using System.Linq;
using cyravik.Contract.Dto;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations;
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Contract.Operations.MyWorkspaceFunctions;
using cyravik.Contract.Operations.Web;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Web
{
    [NeedsRightsAdminRights]
    public class WebUpdateAccessRuleAssignmentsService : dvBaseSessionSecuredService
    {
        public new object Post(Web_UpdateAccessRuleAssignments request)
        {
            var response = new Web_UpdateAccessRuleAssignmentsResponse();

            var updateAssignments = new List<dtoGroupsandrules>();
            var deleteAssignments = new List<dtoGroupsandrules>();

            // A null AssignmentList makes this loop throw before any data access. An empty list
            // leads to no business calls and a response without AssignmentList.
            foreach (var item in request.AssignmentList)
            {
                if (item.Right == -1) deleteAssignments.Add(item);
                else updateAssignments.Add(item);
            }

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (_session, _business) =>
                 {
                    if ((updateAssignments != null) && (updateAssignments.Count() > 0))
                    {
                        var ruleAssignmentList = (List<cyravik.Data.Dal.Groupsandrules>)StaticObjects.AutoMapperInstance.Map<IList<dtoGroupsandrules>, List<cyravik.Data.Dal.Groupsandrules>>(updateAssignments);

                        var retVal = _business.AccessRuleSecurity.SetAccessRuleAssignments(ruleAssignmentList);

                        // Only the saved updates are mapped back into the response; deletions are
                        // not echoed. When the batch holds only deletions, AssignmentList stays
                        // unset.
                        response.AssignmentList = StaticObjects.AutoMapperInstance.Map
                            <List<cyravik.Data.Dal.Groupsandrules>, List<dtoGroupsandrules>
                            >(retVal);
                    }

                    if ((deleteAssignments != null) && (deleteAssignments.Count() > 0))
                    {
                        var ruleAssignmentList = (List<cyravik.Data.Dal.Groupsandrules>)StaticObjects.AutoMapperInstance.Map<IList<dtoGroupsandrules>, List<cyravik.Data.Dal.Groupsandrules>>(deleteAssignments);

                        _business.AccessRuleSecurity.DeleteAccessRuleAssignments(ruleAssignmentList);
                    }
                 }
                , System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }        
    }
}
