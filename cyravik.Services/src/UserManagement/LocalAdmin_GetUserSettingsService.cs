/*
 * Lets a local administrator read server settings, optionally filtered by setting key: GET
 * forwards to POST, and the business layer's rows are mapped to DTOs in a read-uncommitted unit of
 * work.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.UserManagement;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.UserManagement
{
    public class LocalAdmin_GetUserSettingsService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// Both actions carry the rights check; Get calls Post as a plain method, so Post's
        /// attribute alone would not cover GET requests.
        /// </summary>
        [NeedsLocalAdminRights]
        public object Get(LocalAdmin_GetServerSettings request)
        {
            return Post(request);
        }

        [NeedsLocalAdminRights]
        public object Post(LocalAdmin_GetServerSettings request)
        {
            LocalAdmin_GetServerSettingsResponse response = new LocalAdmin_GetServerSettingsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork, (_session, _business) =>
            {
                var list = _business.ServerSettings.GetServerSettings(request.FilterBySettingKey, 0);

                response.SettingsList = StaticObjects.AutoMapperInstance.Map<System.Collections.Generic.IList<Data.Dal.Serversettings>, System.Collections.Generic.IList<dtoServersettings>>(list);

            }, System.Data.IsolationLevel.ReadUncommitted);
            return response;
        }
    }
}
