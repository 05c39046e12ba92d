/*
 * Starts a restore from a backup instruction. This is allowed only in maintenance mode and when
 * the database information reports that a database can be created. If the backup manager returns
 * no restore instance, the instruction is treated as invalid and InvalidDataFormatException is
 * thrown. The other refusals throw InvalidOperationException, each with a message localized to the
 * maintenance session's UI culture.
 */
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using ServiceStack;
using System;

namespace cyravik.Services.Maintenance
{
    public class StartRestoreService : dvMaintenanceSessionSecuredService
    {
        public object Post(StartRestore request)
        {
            var dbManager = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbManager.DatabaseInformation;
            var response = new StartBackupResponse();

            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                // Restore depends on Cancreatedatabase instead of the version check used by the
                // other maintenance setters.
                if (dbInfo.Cancreatedatabase)
                {
                    var restore = StaticObjects.GlobalBackupManager.GenerateRestoreInstance(request.BackupInstruction);
                    if (restore != null)
                    {
                        restore.Start();
                        return response;
                    }
                    else
                    {
                        var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                                                                       "RestoreBackup", "RestoreBackup_IvalidBackupInstructionException");
                        throw new InvalidDataFormatException("", serverMessage);
                    }
                }
                else
                {
                    // Both refusal branches use the same message key, so the message alone does
                    // not tell a wrong mode apart from a database that cannot be created.
                    var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                        "RestoreBackup", "RestoreBackup_WrongMaintenanceOperationModeException");
                    throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
                }
            }
            else
            {
                var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                    "RestoreBackup", "RestoreBackup_WrongMaintenanceOperationModeException");
                throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
            }
        }
    }
}
