/*
 * Exposes web endpoints that delete, save and read rule assignments. These endpoints carry the
 * NeedsRightsAdminRights attribute, and the save and read endpoints also carry
 * SupportsRequestContext. Each endpoint runs its work through UnitOfWorkHelpers.RunBusiness at
 * ReadUncommitted isolation. Inside, it maps assignment DTOs to Groupsandrules entities with the
 * shared AutoMapper instance and calls the AccessRuleSecurity business object. Results are mapped
 * back to DTOs on the response.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;
using NHibernate;
using dDAL = cyravik.Data.Dal;

namespace cyravik.Services.Security
{
    [NeedsRightsAdminRights]
    public class LocalAdmin_DeleteAccessRuleAssignmentsService : dvBaseSessionSecuredService
    {
        public Object Post(LocalAdmin_DeleteAccessRuleAssignments request)
        {
            LocalAdmin_DeleteAccessRuleAssignmentsResponse response = new LocalAdmin_DeleteAccessRuleAssignmentsResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // Returning from the lambda ends only the unit of work, so a null or empty list
                // still yields an empty response object.
                if (request.DeletionList == null || request.DeletionList.Count == 0)
                    return;

                // The DTOs become detached entities; the business method looks up the stored rows
                // by group and constraint id and deletes those.
                List<dDAL.Groupsandrules> groupsandrulesList = StaticObjects.AutoMapperInstance.Map<IList<dtoGroupsandrules>, List<dDAL.Groupsandrules>>(request.DeletionList);
                _business.AccessRuleSecurity.DeleteAccessRuleAssignments(groupsandrulesList);
             
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    [NeedsRightsAdminRights]
    [SupportsRequestContext]
    public class LocalAdmin_SetAccessRuleAssignmentsService : dvBaseSessionSecuredService
    {
        public Object Post(LocalAdmin_SetAccessRuleAssignments request)
        {
            LocalAdmin_SetAccessRuleAssignmentsResponse response = new LocalAdmin_SetAccessRuleAssignmentsResponse();
            
            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // With no assignments the business method is not called, and the response's
                // AssignmentList is left unset.
                if (request.AssignmentList == null || request.AssignmentList.Count == 0)
                    return;

                List<dDAL.Groupsandrules> groupsandrulesList = StaticObjects.AutoMapperInstance.Map<IList<dtoGroupsandrules>, List<dDAL.Groupsandrules>>(request.AssignmentList);
                List<dDAL.Groupsandrules> res = _business.AccessRuleSecurity.SetAccessRuleAssignments(groupsandrulesList);
                
                // The response holds the persisted rows, so newly created assignments come back
                // with their stored values.
                response.AssignmentList = StaticObjects.AutoMapperInstance.Map<List<dDAL.Groupsandrules>, List<dtoGroupsandrules>>(res);
            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }

    [NeedsRightsAdminRights]
    [SupportsRequestContext]
    public class LocalAdmin_GetAccessRulesAssignmentService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET requests take the same path as POST.
        /// </summary>
        public Object Get(LocalAdmin_GetAccessRuleAssignments request)
        {
            // dirty but works :-/ (to reuse the post function)
            return Post(request);
        }


        /// <summary>
        /// Filters in the request are passed through unchanged; the business method scopes the
        /// result to the caller's system.
        /// </summary>
        public Object Post(LocalAdmin_GetAccessRuleAssignments request)
        {
            LocalAdmin_GetAccessRuleAssignmentsResponse response = new LocalAdmin_GetAccessRuleAssignmentsResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                IList<dDAL.Groupsandrules> grulesList = _business.AccessRuleSecurity.GetAccessRuleAssignments(request);
                response.AssignmentList = StaticObjects.AutoMapperInstance.Map<IList<dDAL.Groupsandrules>, List<dtoGroupsandrules>>(grulesList);
            }, IsolationLevel.ReadUncommitted);
            
            return response;
        }
    }
}
