/*
 * Exposes a POST endpoint, guarded by the NeedsImportAdminRights attribute, that creates or
 * updates an import user. Inside a unit of work run at ReadUncommitted isolation, it passes the
 * request's user to BusinessBatchImportAdministration.SetImportUser together with the active user
 * session. The saved entity is then mapped back to a DTO for the response.
 */
using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Data;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for setting import dashboard users
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_SetImportUserService : dvBaseSessionSecuredService
    {
        public object Post(ImportAdmin_SetImportUser request)
        {
            var response = new ImportAdmin_SetImportUserResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    var ba = new BusinessBatchImportAdministration(_session, this.ActiveUserSession);

                    var importUser = ba.SetImportUser(request.ImportUser);

                    response.ImportUser = StaticObjects.AutoMapperInstance.Map<cyravik.Data.Dal.Batchimportusers, cyravik.Contract.Dto.dtoBatchimportusers>(importUser);
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;

        }
    }
}
