/*
 * Creates or updates the database in maintenance mode through the global database manager. For a
 * missing or empty database it takes the language from the request and generates a random
 * connection key. Under the GenerateUniquePassword restriction it also generates a system
 * password. It passes the plain values to UpdateDatabase and returns only their encrypted forms.
 * For an existing database the stored language is kept and both keys stay null.
 */
using cyravik.AdminContract.Configuration;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Maintenance;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.Maintenance.Database;
using ServiceStack;
using System;

namespace cyravik.Services.Maintenance
{
    public class UpdateDatabaseService : dvMaintenanceSessionSecuredService
    {
        public object Post(UpdateDatabase request)
        {
            var dbMngr = StaticObjects.GlobalDatabaseManager;
            var dbInfo = dbMngr.DatabaseInformation;
            var response = new UpdateDatabaseResponse();

            if (StaticObjects.CurrentSettings.CurrentBaseSettings.StartInMaintenanceMode)
            {
                // The language defaults to the existing database's language and is replaced by
                // request.Language only when a new database is being set up.
                string language = dbInfo.Language;
                if (dbInfo.UpdateOrCreatePossible)
                {
                    string helpKey = null;
                    string encryptedHelpKey = null;
                    string teamwareHelpKey = null;
                    string encryptedTeamwareHelpKey = null;

                    // Keys are created only during a fresh setup. An existing, non-empty database
                    // gets null keys, so the response carries a null ApiConnectionKey and a null
                    // SystemPassword.
                    if (!dbInfo.Databaseexists || dbInfo.Isemptydatabase)
                    {
                        language = request.Language;

                        helpKey = Guid.NewGuid().ToString();
                        // Rijndael encryption uses the password and salt from the
                        // ConnectionKeyPassword and ConnectionKeySalt app settings. The manager
                        // receives the plain guid, and the client receives only the encrypted
                        // text.
                        encryptedHelpKey = SymmetricCryptoHelper.Encrypt(helpKey, System.Configuration.ConfigurationManager.AppSettings["ConnectionKeyPassword"], System.Configuration.ConfigurationManager.AppSettings["ConnectionKeySalt"],
                                                AdminContract.Configuration.SymmetricCryptoProvider.SymCryptoService.Rijndael);

                        // The second key is generated only when the Restrictions dictionary
                        // contains a GenerateUniquePassword entry, whatever that entry's value is.
                        if (StaticObjects.Restrictions.ContainsKey("GenerateUniquePassword"))
                        {
                            teamwareHelpKey = Guid.NewGuid().ToString();
                            encryptedTeamwareHelpKey = SymmetricCryptoHelper.Encrypt(teamwareHelpKey, System.Configuration.ConfigurationManager.AppSettings["ConnectionKeyPassword"], System.Configuration.ConfigurationManager.AppSettings["ConnectionKeySalt"],
                                                    AdminContract.Configuration.SymmetricCryptoProvider.SymCryptoService.Rijndael);
                        }
                    }

                    // The update runs before the response is filled, so if it throws, no keys are
                    // returned.
                    dbMngr.UpdateDatabase(language, helpKey, teamwareHelpKey);
                    response.ApiConnectionKey = encryptedHelpKey;
                    response.SystemPassword = encryptedTeamwareHelpKey;
                }
                else
                {
                    var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                        "UpdateDatabase", "UpdateDatabase_WrongMaintenanceOperationModeException");
                    throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
                }
            }
            else
            {
                var serverMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions() { UiCulture = MaintenanceSession.UiCulture.ToString() },
                    "UpdateDatabase", "UpdateDatabase_WrongMaintenanceOperationModeException");
                throw new Contract.Exceptions.InvalidOperationException("", serverMessage);
            }
            return response;
        }
    }
}
