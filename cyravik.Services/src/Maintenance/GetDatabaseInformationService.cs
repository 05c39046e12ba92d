/*
 * Answers a maintenance request for database details from the shared global database manager: its
 * information object converted to the contract DTO, its current operation state and its database
 * languages. Get hands its request to Post, so both verbs return the same response.
 */
using cyravik.Contract.Dto;
using cyravik.Services.Common;
using cyravik.Services.Maintenance.Database;
using ServiceStack;
using ServiceStack.Text;
using DatabaseInformation = cyravik.Contract.Dto.dtoDatabaseinformation;


namespace cyravik.Services.Maintenance
{
    /// <summary>
    /// Get MaintenanceDatabase information
    /// </summary>
    public class GetDatabaseInformationService : dvMaintenanceSessionSecuredService
    {
        public object Get(Contract.Operations.Maintenance.GetDatabaseInformation request)
        {
            return Post(request);
        }

        public object Post(Contract.Operations.Maintenance.GetDatabaseInformation request)
        {
            Contract.Operations.Maintenance.GetDatabaseInformationResponse response = new Contract.Operations.Maintenance.GetDatabaseInformationResponse();

            // AutoMapper converts the service-side database information type into the contract DTO
            // aliased at the top of the file.
            response.DatabaseInformation = StaticObjects.AutoMapperInstance.Map<Database.DatabaseInformation, DatabaseInformation>(StaticObjects.GlobalDatabaseManager.DatabaseInformation);
            response.DatabaseManagerState = StaticObjects.GlobalDatabaseManager.OperationState;
            response.DatabaseLanguages = StaticObjects.GlobalDatabaseManager.GetDatabaseLanguages();

            return response;
        }
    }
}
