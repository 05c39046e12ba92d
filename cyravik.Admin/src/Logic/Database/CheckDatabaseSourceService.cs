/*
 * Answers a CheckDatabaseSource request for a session-secured admin service. It maps the contract
 * DTO to a DatabaseSource, lets BusinessInstallation check it, maps the resulting source back and
 * reports the check's validity flag as Success.
 */
using cyravik.Admin.Common;
using cyravik.Admin.Data;
using cyravik.Admin.Logic.Installation;
using cyravik.AdminContract.Operations.DatabaseConnections;
using ServiceStack;

namespace cyravik.Admin.Logic.Database
{
    public class CheckDatabaseSourceService : dvAdminBaseSessionSecuredService
    {

        public object Get(CheckDatabaseSource request)
        {
            // GET takes exactly the POST path, so both verbs give the same response.
            return Post(request);
        }


        public object Post(CheckDatabaseSource request)
        {
            CheckDatabaseSourceResponse response = new CheckDatabaseSourceResponse();
            bool _isValid;
            DatabaseSource dbSource = MappingHelper.AutoMapperInstance.Map<AdminContract.Dto.dtoDatabaseSource,DatabaseSource>(request.DatabaseSource);
            // With no database name given, the check targets the database named "cyravik".
            if (string.IsNullOrEmpty(dbSource.Database)) dbSource.Database = "cyravik";
            // The source returned by the check replaces the mapped request source, so the response
            // carries what the check hands back, not the request as sent.
            dbSource = new BusinessInstallation(ActiveUserSession).CheckDatabaseSource(dbSource, out _isValid);
            response.Success = _isValid;
            response.DatabaseSource = MappingHelper.AutoMapperInstance.Map<DatabaseSource, AdminContract.Dto.dtoDatabaseSource>(dbSource);
            return response;
        }
    }
}
