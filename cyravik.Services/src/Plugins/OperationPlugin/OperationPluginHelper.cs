/*
 * Startup entry point that opens its own unit of work and loads and initializes every active
 * operation plugin configuration.
 */
using cyravik.Services.Common;
using log4net;
using NHibernate;
using System.Data;

namespace cyravik.Services.Plugins.OperationPlugin
{
    public class OperationPluginHelper
    {
        public static void LoadAndRunOperationPlugins()
        {
            UnitOfWork uow = new UnitOfWork();
            UnitOfWorkHelpers.Run(uow, delegate (ISession session)
            {
                BusinessOperationPluginManagement bopm = new BusinessOperationPluginManagement(session);
                // Errors in individual plugins are logged inside this call and are not passed out
                // of it.
                bopm.LoadAndInitAllOperationPluginConfigurations();
            }, IsolationLevel.ReadUncommitted);
        }
    }
}
