using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using System.Collections.Generic;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for the sessions (runs) of one batch import
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_GetImportSessionsService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// GET and POST share one code path.
        /// </summary>
        public object Get(ImportAdmin_GetImportSessions request)
        {
            return Post(request);
        }

        public object Post(ImportAdmin_GetImportSessions request)
        {
            var response = new ImportAdmin_GetImportSessionsResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    var ba = new BusinessBatchImportAdministration(_session, this.ActiveUserSession);

                    // Sessions are looked up by BatchImportId alone, and the whole mapped list is
                    // returned without paging.
                    var sessions = ba.GetImportSessions(request.BatchImportId);

                    response.SessionList = StaticObjects.AutoMapperInstance.Map<IList<cyravik.Data.Dal.Batchimportsessions>, IList<cyravik.Contract.Dto.dtoBatchimportsessions>>(sessions);
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;
        }
    }
}
