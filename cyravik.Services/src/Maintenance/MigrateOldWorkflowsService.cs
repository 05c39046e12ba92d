/*
 * Runs the workflow migration for a maintenance session and returns the number of workflows
 * migrated, writing that count to the log.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using cyravik.Services.WorkflowRuntime;
using ServiceStack;
using System;

namespace cyravik.Services.Maintenance
{
    public class MigrateOldWorkflowsService : dvMaintenanceSessionSecuredService
    {
        public object Post(MigrateOldWorkflows request)
        {
            var dbManager = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbManager.DatabaseInformation;
            var response = new MigrateOldWorkflowsResponse();

            // Failures are logged and not rethrown, so the caller gets a normal response with
            // MigratedWorkflows left at its default value.
            try
            {
                response.MigratedWorkflows = BusinessWorkflow.MigrateOldWorkflows();
                _log.InfoFormat("Migrated {0} old follow up Workflows.", response.MigratedWorkflows);
            }
            catch (Exception ex)
            {
                _log.Error("Could not migrate Workflows:", ex);
            }
            return response;
        }
    }
}
