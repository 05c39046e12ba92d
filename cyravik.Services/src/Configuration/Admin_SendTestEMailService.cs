/*
 * Handles an admin-only request to send a test e-mail. The current session and the whole request
 * go to the configuration business logic inside a unit-of-work call, and the caller gets back an
 * empty response object.
 */
using cyravik.Contract.Operations.Configuration;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;

namespace cyravik.Services.Configuration
{
    [NeedsAdminRights]
    public class Admin_SendTestEMailService : dvBaseSessionSecuredService
    {
        public object Post(Admin_SendTestEMail request)
        {
            var response = new Admin_SendTestEMailResponse();

            UnitOfWorkHelpers.RunBusiness(
                UnitOfWork,
                (session, business) =>
                {

                    business.Configuration.SendTestEMail(session, request);

                });

            return response;
        }
    }



}
