/*
 * Exposes BusinessInstallation.CheckServiceAccount over GET and POST for the caller's session. The
 * request's name, password and both flags pass straight through. A false result becomes an
 * invalid-credentials CheckServiceAccountException, and exceptions thrown by the check itself
 * propagate unchanged. An empty response means success; the validated user and domain are not
 * returned to the client.
 */
using AutoMapper;
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Exceptions;
using cyravik.Admin.Helpers;
using cyravik.Admin.RequestFilters;
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Operations.InstalledProducts;
using cyravik.AdminContract.Operations.Common;
using System.ServiceModel;
using System.ServiceProcess;
using log4net;
using ServiceStack;

namespace cyravik.Admin.Logic.Installation
{
    public class CheckServiceAccountService : dvAdminBaseSessionSecuredService
    {
        public object Get(CheckServiceAccount request)
        {
            return this.Post(request);
        }

        public object Post(CheckServiceAccount request)
        {
            CheckServiceAccountResponse response = new CheckServiceAccountResponse();
            using (BusinessInstallation business = new BusinessInstallation(this.ActiveUserSession))
            {
                string validatedUsername = null;
                string validatedDomain = null;

                // The session is passed in so that exceptions thrown inside the check use the
                // caller's UI culture.
                var check = business.CheckServiceAccount(request.Username, request.Password,
                    request.CreateIfNotExists, request.AllowExisting, out validatedUsername, out validatedDomain);

                // False arrives only after a failed login for an account that was newly created or
                // may be reused; other failures have already thrown.
                if (!check)
                    throw new CheckServiceAccountException(ActiveUserSession.UiCulture, "Check service account", MessagesResources.CheckServiceAccountException_InvalidCredentials, request.Username);

            }

            return response;
        }

    }

}
