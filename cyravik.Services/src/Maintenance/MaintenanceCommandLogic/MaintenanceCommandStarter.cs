/*
 * Looks up maintenance command rows whose status is new and runs them one after another on a
 * background thread. Each known command name is mapped to a migration logic class; when that
 * class's Run returns the row is set to COMPLETE, when it throws to ERROR, and names that match no
 * case are set to UNKNOWN. Each status change is written by a bulk HQL update in its own unit of
 * work, after the command has run.
 */
using log4net;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using cyravik.Services.Common;

namespace cyravik.Services.Maintenance.MaintenanceCommandLogic
{
    public class MaintenanceCommandStarter
    {
        private ILog _log = LogManager.GetLogger("cyravik.Server");
        public MaintenanceCommandStarter()
        {
        }

        public void CheckAndStartMaintenanceCommands()
        {
            IList<cyravik.Data.Dal.Maintenancecommands> maintenanceCommands = null;
            UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
            {
                ICriteria criteria = _session.CreateCriteria<cyravik.Data.Dal.Maintenancecommands>();
                // The status match ignores case, so rows stored as NEW or New are picked up too.
                criteria.Add(Restrictions.Eq("Cmdstatus", "new").IgnoreCase());
                maintenanceCommands = criteria.List<cyravik.Data.Dal.Maintenancecommands>();

            }, IsolationLevel.ReadUncommitted);

            // The command list is read once per call; no thread is started when nothing matches,
            // and rows added later wait for the next call.
            if (maintenanceCommands != null && maintenanceCommands.Count > 0)
            {
                Thread thread = new Thread(() => RunMaintenanceCommands(maintenanceCommands));
                // A background thread does not keep the process alive; a command cut off by
                // process exit never reaches its status update, so it stays new and is found again
                // on the next check.
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void RunMaintenanceCommands(IList<cyravik.Data.Dal.Maintenancecommands> commands)
        {
            foreach (var command in commands)
            {
                // Command names are compared upper-cased, so stored names may use any case.
                switch (command.Cmd.ToUpper())
                {
                    case "MIGRATE_BATCHIMPORTLOGS":
                        _log.InfoFormat("Running maintenance command '{0}'", command.Cmd);
                        try
                        {
                            MigrateBatchimportlogsCommandLogic migrateBatchimportlogsCommand = new MigrateBatchimportlogsCommandLogic();
                            migrateBatchimportlogsCommand.Run();
                            // COMPLETE is written only after Run returns without throwing; if this
                            // update itself throws, the catch below marks the command ERROR
                            // instead.
                            UpdateMaintenanceCommand(command.Maintenancecommandid, "COMPLETE");
                            _log.InfoFormat("Completed maintenance command '{0}'", command.Cmd);
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error running {0}. Details: {1}", command.Cmd, ex);
                            UpdateMaintenanceCommand(command.Maintenancecommandid, "ERROR");
                        }
                        break;
                    case "MIGRATE_OBJECTLOGMETADATA":
                        _log.InfoFormat("Running maintenance command '{0}'", command.Cmd);
                        try
                        {
                            MigrateObjectLogMetadataCommandLogic logObjectMetadata = new MigrateObjectLogMetadataCommandLogic();
                            logObjectMetadata.Run();
                            UpdateMaintenanceCommand(command.Maintenancecommandid, "COMPLETE");
                            _log.InfoFormat("Completed maintenance command '{0}'", command.Cmd);
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error running {0}. Details: {1}", command.Cmd, ex);
                            UpdateMaintenanceCommand(command.Maintenancecommandid, "ERROR");
                        }
                        break;
                    case "MIGRATE_OLDEXTLOGDATA":
                        _log.InfoFormat("Running maintenance command '{0}'", command.Cmd);
                        try
                        {
                            MigrateCombinedExternalLogsCommandLogic logCombinedExternalLogs = new MigrateCombinedExternalLogsCommandLogic();
                            logCombinedExternalLogs.Run();
                            UpdateMaintenanceCommand(command.Maintenancecommandid, "COMPLETE");
                            _log.InfoFormat("Completed maintenance command '{0}'", command.Cmd);
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("Error running {0}. Details: {1}", command.Cmd, ex);
                            UpdateMaintenanceCommand(command.Maintenancecommandid, "ERROR");
                        }
                        break;
                    default:
                        _log.ErrorFormat("Unknwon maintenance command '{0}'", command.Cmd);
                        // Giving unknown commands their own status keeps them out of the next
                        // selection of new rows.
                        UpdateMaintenanceCommand(command.Maintenancecommandid, "UNKNOWN");
                        break;

                }
            }

        }

        /// <summary>
        /// An HQL bulk update writes the status directly, without loading the command entity.
        /// </summary>
        private void UpdateMaintenanceCommand(int maintenanceCommandId, string newStatus)
        {
            UnitOfWorkHelpers.Run(new UnitOfWork(null), _session =>
            {
                IQuery query = _session.CreateQuery("UPDATE Maintenancecommands SET Cmdstatus=:newstatus WHERE Maintenancecommandid=:cmdid");
                query.SetString("newstatus", newStatus);
                query.SetInt32("cmdid", maintenanceCommandId);
                query.ExecuteUpdate();
            }, IsolationLevel.ReadUncommitted);
        }


    }
}
