/*
 * Saves a lookup plugin configuration sent by an admin. The request's configuration DTO is mapped
 * by AutoMapper into the data-layer entity. That entity, together with the request's property list
 * and field-configuration list, is handed to the lookup plugin management inside one unit of work,
 * and an empty response is returned.
 */
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Plugins.LookupPlugin
{
   [NeedsAdminRights]
   public class Admin_SetLookupPluginConfigurationService : dvBaseSessionSecuredService
   {
      public object Post(Admin_SetLookupPluginConfiguration request)
      {
         Admin_SetLookupPluginConfigurationResponse response = new Admin_SetLookupPluginConfigurationResponse();
         UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(NHibernate.ISession _session, BusinessConnector _business)
         {
            Lookuppluginconfiguration luconfig = StaticObjects.AutoMapperInstance.Map<Lookuppluginconfiguration>(request.LookupPluginConfiguration);
            _business.LookupPluginManagement.SetLookupPluginConfiguration(luconfig, request.ConfigurationPropertyList, request.FieldConfigurationList);
         });
         return response;
      }
   }
}
