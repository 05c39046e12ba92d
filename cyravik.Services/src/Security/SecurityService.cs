/*
 * Three service endpoints delete, read and set extended access rules, each passing the request's
 * values to the business layer's extended rule security inside a unit of work through
 * UnitOfWorkHelpers.RunBusiness and then returning a response. Deletion is marked with the local
 * admin rights attribute; reading and setting are marked with the constraints admin rights
 * attribute.
 */
using cyravik.Contract;
using cyravik.Contract.Operations.SecurityFunctions;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Security
{
    /// <summary>
    /// DELETE EXTENDED ACCESS RULES
    /// </summary>
    [NeedsLocalAdminRights]
    public class LocalAdmin_DeleteExtendedAccessRulesService : dvBaseSessionSecuredService
    {
        public object Post(LocalAdmin_DeleteExtendedAccessRules request)
        {
            // No fields are set on this response here, so it is returned as constructed once the
            // delete call has run.
            var response = new LocalAdmin_DeleteExtendedAccessRulesResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.ExtendedRuleSecurity.DeleteExtendedRules(request.ConstrIds);
            });

            return response;
        }
    }
    /// <summary>
    /// GET THE ACCESS RULE CONFIGURATION
    /// </summary>
    [NeedsConstraintsAdminRights]
    public class LocalAdmin_GetExtendedAccessRulesService : dvBaseSessionSecuredService
    {
        public object Get(LocalAdmin_GetExtendedAccessRules request)
        {
            // GET delegates to Post, so both verbs return the same result.
            return Post(request);
        }
        public object Post(LocalAdmin_GetExtendedAccessRules request)
        {
            // Declared outside the lambda because it is assigned inside it and returned
            // afterwards.
            LocalAdmin_GetExtendedAccessRulesResponse response = null;
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                // The four request fields are passed through unchanged; the business layer builds
                // the whole response.
                response = _business.ExtendedRuleSecurity.GetExtendedAccessRules(
                    request.FilterByUserOrGroupId, request.RetrieveRuleList, request.FilterByConstrId,
                    request.RetrieveRuleDetails);
            });
            return response;
        }
    }

    /// <summary>
    /// SET AN EXTENDED ACCESS RULE
    /// </summary>
    [NeedsConstraintsAdminRights]
    public class LocalAdmin_SetExtendedAccessRuleService : dvBaseSessionSecuredService
    {
        public object Post(LocalAdmin_SetExtendedAccessRule request)
        {
            var response = new LocalAdmin_SetExtendedAccessRuleResponse();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                _business.ExtendedRuleSecurity.SetExtendedAccessRule(request.ExtendedRule);
            });
            return response;
        }
    }
}
