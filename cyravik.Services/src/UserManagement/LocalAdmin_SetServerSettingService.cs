/*
 * Lets a local administrator store one server setting through a POST-only action and returns an
 * empty response.
 */
using cyravik.Contract.Operations.UserManagement;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.UserManagement
{
    public class LocalAdmin_SetServerSettingService : dvBaseSessionSecuredService
    {
        [SupportsRequestContext]
        [NeedsLocalAdminRights]
        public object Post(LocalAdmin_SetServerSetting request)
        {
            LocalAdmin_SetServerSettingResponse response = new LocalAdmin_SetServerSettingResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var dto = StaticObjects.AutoMapperInstance.Map<Contract.Dto.dtoServersettings, Data.Dal.Serversettings>(request.ServerSetting);
                // Overwrites whatever system reference the client sent in the DTO with the one
                // from the validated request context.
                dto.Systemreference = ValidatedRequestContext.SystemReferenceId;

                _business.ServerSettings.SetServerSetting(dto);

            }, System.Data.IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
