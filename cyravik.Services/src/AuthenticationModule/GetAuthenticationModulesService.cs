/*
 * Lists the authentication modules offered to the caller, as chosen by the business layer from the
 * caller's IP address, the registered system, the client type and a configuration filter, inside
 * one read-uncommitted unit of work. Each entity is copied field by field into a DTO. Two flags
 * are taken from the loaded plugin instance rather than from the entity.
 */
using System.Collections.Generic;
using System.Data;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.AuthenticationModule;
using cyravik.Services.Common;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.Helper;

namespace cyravik.Services.AuthenticationModule
{
    public class GetAuthenticationModulesService : dvBaseService
    {
        public object Get(GetAuthenticationModules request)
        {
            return Post(request);
        }

        public object Post(GetAuthenticationModules request)
        {
            var remoteIpAddr = IpAddressHelper.GetIpAddressFromString(Request.RemoteIp);
            var response = new GetAuthenticationModulesResponse();
            // The list is created before the query, so an empty result still returns an empty list
            // rather than null.
            response.ResultList=new List<dtoAuthenticationmoduleconfiguration>();
            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var list = _business.AuthenticationModuleManagement.GetAuthenticationModules(remoteIpAddr, request.RegisteredSystem, request.ClientType, request.AuthenticationConfigurationFilter);
                foreach (var item in list)
                {
                    // ShowInLoginScreen and CanChangePassword are read from the plugin instance
                    // registered under the same Configurationid; the other fields come from the
                    // entity.
                    response.ResultList.Add(new dtoAuthenticationmoduleconfiguration()
                    {
                        Configurationid = item.Configurationid,
                        Position = item.Position,
                        Systemreference = item.Systemreference,
                        Authenticationmodulename = item.Authenticationmodulename,
                        Authenticationmoduleclass = item.Authenticationmoduleclass,
                        ShowInLoginScreen = StaticObjects.AuthenticationModulePluginInstances[item.Configurationid].ShowInLoginScreen,
                        CanChangePassword= StaticObjects.AuthenticationModulePluginInstances[item.Configurationid].CanChangePassword
                    });
                }
            }, IsolationLevel.ReadUncommitted);
            return response;
        }


    }
}
