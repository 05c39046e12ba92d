using cyravik.Contract.Operations.ImportAdmin;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;


namespace cyravik.Services.BatchImportAdmin
{
    /// <summary>
    /// This class represents the service API for commenting batch imports
    /// </summary>
    [NeedsImportAdminRights]
    public class ImportAdmin_SetImportCommentService : dvBaseSessionSecuredService
    {
        /// <summary>
        /// The update is scoped by the system of the active user session. The response carries no
        /// data, so success is signalled only by the absence of an exception.
        /// </summary>
        public object Post(ImportAdmin_SetImportComment request)
        {
            var response = new ImportAdmin_SetImportCommentResponse();

            #region Business

            UnitOfWorkHelpers.Run(
                this.UnitOfWork,
                (_session) =>
                {
                    new BusinessBatchImportAdministration(_session, this.ActiveUserSession).SetImportComment(request, this.ActiveUserSession.Systemreference);
                },
                System.Data.IsolationLevel.ReadUncommitted);
            #endregion

            return response;
        }
    }
}
