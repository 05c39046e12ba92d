using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for listing the import users of the session's system
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_GetImportUsersService : dvBaseSessionSecuredService
    {
        public object Get(ImportAdmin_GetImportUsers request)
        {
            return Post(request);
        }

        public object Post(ImportAdmin_GetImportUsers request)
        {
            var response = new ImportAdmin_GetImportUsersResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    var ba = new BusinessBatchImportAdministration(_session, this.ActiveUserSession);

                    // The list is limited to the system of the active user session.
                    // FilterByImportuserid is passed through to narrow it further.
                    var importUsers = ba.GetImportUsers(this.ActiveUserSession.Systemreference, request.FilterByImportuserid);

                    response.UserList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Batchimportusers>, IList<cyravik.Contract.Dto.dtoBatchimportusers>>(importUsers);
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;
        }
    }
}
