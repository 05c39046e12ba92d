/*
 * Exposes web endpoints that delete, save and read access rules. Deletion requires the
 * NeedsLocalAdminRights attribute, while saving and reading require NeedsConstraintsAdminRights.
 * Each endpoint runs the AccessRuleSecurity call inside UnitOfWorkHelpers.RunBusiness at
 * ReadUncommitted isolation. Saving maps Constr DTOs to entities with the shared AutoMapper
 * instance and maps the persisted result back.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Data;
using cyravik.Services.Common;
using cyravik.Contract.Dto;
using cyravik.Services.RequestFilters;
using cyravik.Contract.Operations.SecurityFunctions;
using dDAL = cyravik.Data.Dal;

namespace cyravik.Services.Security
{
    [NeedsLocalAdminRights]
    public class LocalAdmin_DeleteAccessRulesService : dvBaseSessionSecuredService
    {
        public Object Post(LocalAdmin_DeleteAccessRules request)
        {
            LocalAdmin_DeleteAccessRulesResponse response = new LocalAdmin_DeleteAccessRulesResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // The id list goes to the business method as is; rules there are only marked
                // DeleteTriggered, and the response carries no data.
                _business.AccessRuleSecurity.DeleteAccessRules(request.ConstrIds);
            }, IsolationLevel.ReadUncommitted);

            return response;

        }
    }


    [NeedsConstraintsAdminRights]
    [SupportsRequestContext]
    public class LocalAdmin_SetAccessRulesService : dvBaseSessionSecuredService
    {
        public Object Post(LocalAdmin_SetAccessRules request)
        {
            LocalAdmin_SetAccessRulesResponse response = new LocalAdmin_SetAccessRulesResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // With no rules the business method is not called, and the response's
                // AccessRuleList is left unset.
                if (request.AccessRuleList == null || request.AccessRuleList.Count == 0)
                    return;

                List<dDAL.Constr> constrList = StaticObjects.AutoMapperInstance.Map<IList<dtoConstr>, List<dDAL.Constr>>(request.AccessRuleList);
                List<dDAL.Constr> workingList = _business.AccessRuleSecurity.SetAccessRules(constrList);

                // Mapping the persisted list back returns ids and audit fields, including those of
                // newly inserted rules.
                response.AccessRuleList = StaticObjects.AutoMapperInstance.Map<List<dDAL.Constr>, List<dtoConstr>>(workingList);

            }, IsolationLevel.ReadUncommitted);

            return response;
        }

    }


    [NeedsConstraintsAdminRights]
    [SupportsRequestContext] 
    public class LocalAdmin_GetAccessRulesService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET requests take the same path as POST.
        /// </summary>
        public Object Get(LocalAdmin_GetAccessRules request)
        {
            // dirty but works :-/ (to reuse the post function)
            return Post(request);
        }


        public Object Post(LocalAdmin_GetAccessRules request)
        {
            LocalAdmin_GetAccessRulesResponse response = new LocalAdmin_GetAccessRulesResponse();

            UnitOfWorkHelpers.RunBusiness(this.UnitOfWork, (_session, _business) =>
            {
                // The business method applies the constraint-id or object-type filter and limits
                // results to the caller's system.
                var constrList = _business.AccessRuleSecurity.GetAccessRules(request);
                response.AccessRuleList = StaticObjects.AutoMapperInstance.Map<IList<dDAL.Constr>, List<dtoConstr>>(constrList);
            }, IsolationLevel.ReadUncommitted);
            
            return response;
        }
    }



}
