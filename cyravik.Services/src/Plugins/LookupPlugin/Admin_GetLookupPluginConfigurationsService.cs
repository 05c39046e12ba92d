using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Plugins.LookupPlugin
{
   [NeedsAdminRights]
   public class Admin_GetLookupPluginConfigurationsService : dvBaseSessionSecuredService
   {
      /// <summary>
      /// GET is served by the same logic as POST.
      /// </summary>
      public object Get(Admin_GetLookupPluginConfigurations request)
      {
         return Post(request);
      }

      public object Post(Admin_GetLookupPluginConfigurations request)
      {
         Data.Dal.Registeredsystems tmpSystem = null;
         LookupPluginInfoAttribute tmpPluginInfo = null;
         
         Admin_GetLookupPluginConfigurationsResponse response = new Admin_GetLookupPluginConfigurationsResponse();
         
         UnitOfWorkHelpers.RunBusiness(UnitOfWork, delegate(NHibernate.ISession _session, BusinessConnector _business)
         {
            // A RegisteredSystem of zero or less means no filter, so configurations of every
            // system are returned.
            List<Data.Dal.Lookuppluginconfiguration> lookupPluginConfigurations = _business.LookupPluginManagement.AllLookupPluginConfigurations.Where(x => request.RegisteredSystem <= 0 || x.Systemreference == request.RegisteredSystem).ToList();
            response.ResultList = StaticObjects.AutoMapperInstance.Map<List<dtoLookuppluginconfiguration>>(lookupPluginConfigurations);

            foreach(dtoLookuppluginconfiguration dtoConfig in response.ResultList)
            {
               // A failure for one entry, such as a missing system or an unregistered plugin
               // class, only leaves that entry's display fields unset.
               try
               {
                  tmpSystem = _session.Get<Data.Dal.Registeredsystems>(dtoConfig.Systemreference);
                  tmpPluginInfo = StaticObjects.LookupPluginTypes[dtoConfig.Lookuppluginclass.ToUpper()].LookupPluginInfo;

                  dtoConfig.Systemalias = tmpSystem.Systemalias;
                  dtoConfig.Systemname = tmpSystem.Systemname;
                  dtoConfig.Lookupplugindescription = tmpPluginInfo.LookupPluginDescription;
               }
               catch (System.Exception)
               {
                  // Calls ToUpper on Lookuppluginclass again, so a null class name throws here,
                  // outside the try.
                  _log.WarnFormat("Could not set information for LookupPluginConfiguration {0}", dtoConfig.Lookuppluginclass.ToUpper());
               }
            }
         });
         return response;
      }
   }
}
