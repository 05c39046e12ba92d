/*
 * Stores one user setting for the caller by mapping the request's DTO to a Usersettings entity and
 * handing it to the business layer; the response carries no data.
 */
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using System.Data;

namespace cyravik.Services.UserManagement
{
    public class SetUserSettingService : dvBaseSessionSecuredService
    {
        public object Post(SetUserSetting request)
        {
            var response = new SetUserSettingResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
            (_session, _business) =>
            {
                var objUserSetting = StaticObjects.AutoMapperInstance
                                                  .Map<Contract.Dto.dtoUsersettings, Usersettings>(request.UserSetting);

                // The owner is overwritten with the active session's user, so any user value in
                // the DTO is ignored and the setting is always saved for the caller.
                objUserSetting.User = ActiveUserSession.User;

                _business.UserFunctions.SetUserSetting(objUserSetting);

            }, IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
