/*
 * Accepts a client's answer to a two-factor challenge and passes it to Validate2FARequest in a new
 * unit of work. A thrown exception or a false result is not rethrown. Instead it is written to the
 * HTTP response as an error DTO, and the empty response object is still returned.
 */
using cyravik.Contract.Operations.TwoFactorAuthenticationPlugin;
using cyravik.Services.Common;
using ServiceStack;
using System;
namespace cyravik.Services.UserManagement
{
    public class Validate2FARequestService : dvBaseService
    {
        #region POST
        public object Post(Validate2FARequest request)
        {
            Validate2FARequestResponse response = new Validate2FARequestResponse();

            Exception error = null;

            UnitOfWorkHelpers.Run(new UnitOfWork(),
                (_session) =>
                {   
                    BusinessTwoFactorAuthentication busTfa = new BusinessTwoFactorAuthentication(_session, null);
                    try
                    {
                        // perform a validate 
                        bool result = busTfa.Validate2FARequest(request.TwoFactorToken, request.ValidationInformation);
                        if (!result)
                        {
                            error = HttpError.Unauthorized("Two-factor validation failed.");
                        }
                    }
                    catch(Exception ex)
                    {
                        // Catching the exception inside the unit-of-work lambda keeps it from
                        // escaping UnitOfWorkHelpers.Run; it is reported below instead.
                        error = ex;
                    }
                }
            );

            if(error != null)
            {
                // The error is written to the response only after the unit of work has finished.
                Response.WriteToResponse(base.Request, DtoUtils.CreateErrorResponse(request, error));
            }

            return response;
        }
    }
    #endregion Post
}
