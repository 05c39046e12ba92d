using cyravik.Services.Common;
using log4net;
using NHibernate;
using System.Data;

namespace cyravik.Services.Plugins.LookupPlugin
{
    public class LookupPluginHelper
    {
        /// <summary>
        /// Runs in its own unit of work without a user session, so it is suited to server startup.
        /// </summary>
        public static void LoadAndRunLookupPlugins()
        {
            UnitOfWork uow = new UnitOfWork();
            UnitOfWorkHelpers.Run(uow, delegate (ISession session)
            {
                BusinessLookupPluginManagement blpm = new BusinessLookupPluginManagement(session);
                blpm.LoadAndInitAllLookupPluginConfigurations();
            }, IsolationLevel.ReadUncommitted);
        }
    }
}
