/*
 * Deletes one lookup plugin configuration, identified by the request's id, for callers that pass
 * the admin-rights filter. The delete runs inside the request's unit of work through RunBusiness,
 * and an empty response object is returned once it completes.
 */
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Plugins.LookupPlugin
{
   [NeedsAdminRights]
   public class Admin_DeleteLookupPluginService : dvBaseSessionSecuredService
   {
      public object Post(Admin_DeleteLookupPluginConfiguration request)
      {
         Admin_DeleteLookupPluginConfigurationResponse response = new Admin_DeleteLookupPluginConfigurationResponse();
         UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(NHibernate.ISession _session, BusinessConnector _business)
         {
            _business.LookupPluginManagement.DeleteLookupPluginConfiguration(request.LookupPluginConfigurationId);
         });
         return response;
      }
   }
}
