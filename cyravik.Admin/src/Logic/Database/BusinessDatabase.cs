/*
 * Builds a database manager for the given source, runs its database check and reports through the
 * out flag whether an update or creation is possible. A missing check result counts as not
 * possible.
 */
using Npgsql;
using log4net;
using cyravik.Admin.Logic.Installation.Migration;
using cyravik.Admin.Data;
using System.Windows.Forms;

namespace cyravik.Admin.Logic.Database
{
    public class BusinessDatabase
    {
        private static ILog _log = LogManager.GetLogger("cyravik.Admin");

        public BusinessDatabase()
        {
        }

        static internal DatabaseSource CheckDatabaseSource(DatabaseSource source, out bool updateOrCreationPossible)
        {
            DatabaseSource createdRepository = null;
            DatabaseManager mgr = DatabaseManager.CreateDatabaseManager(source);
            DatabaseInformation dbInformation = mgr.CheckDatabase();
            // The out parameter has to be assigned on every path, so a null check result sets it
            // to false rather than leaving it unset.
            if (dbInformation != null)
                updateOrCreationPossible = dbInformation.UpdateOrCreatePossible;
            else
                updateOrCreationPossible = false;

            return createdRepository;
        }
    }
}
