/*
 * Returns the caller's user settings, optionally filtered by setting key, mapped to DTOs, together
 * with the global restriction list. Get simply delegates to Post, so both verbs behave the same.
 */
using cyravik.Contract.Operations.UserManagement;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using NHibernate;
using System.Data;

namespace cyravik.Services.UserManagement
{
    public class GetUserSettingsService : dvBaseSessionSecuredService
    {
        public object Get(GetUserSettings request)
        {
            return Post(request);
        }

        public object Post(GetUserSettings request)
        {
            var response = new GetUserSettingsResponse();

            UnitOfWorkHelpers.RunBusiness(UnitOfWork,
            (_session, _business) =>
            {

                // The filter key is passed through unchanged; the business layer decides what a
                // null or unmatched key returns.
                var settingsList = _business.UserFunctions.GetUserSettings(request.FilterBySettingKey);

                response.SettingsList = StaticObjects.AutoMapperInstance
                                                     .Map<System.Collections.Generic.IList<Usersettings>, 
                                                          System.Collections.Generic.IList<Contract.Dto.dtoUsersettings>>(settingsList);

                // Restrictions come from StaticObjects rather than the database session.
                response.RestrictionList = StaticObjects.Restrictions;


            },IsolationLevel.ReadUncommitted);

            return response;
        }
    }
}
