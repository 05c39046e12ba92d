using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for setting or clearing the resolved flag of batch imports
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_SetImportResolvedFlagService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// The flag change is scoped by the system of the active user session. The response is
        /// empty, and errors surface as exceptions from the business layer.
        /// </summary>
        public object Post(ImportAdmin_SetImportResolvedFlag request)
        {
            var response = new ImportAdmin_SetImportResolvedFlagResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    new BusinessBatchImportAdministration(_session, this.ActiveUserSession).SetImportResolvedFlag(request, this.ActiveUserSession.Systemreference);
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;
        }
    }
}
