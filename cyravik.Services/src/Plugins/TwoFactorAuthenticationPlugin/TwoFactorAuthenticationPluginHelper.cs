/*
 * Startup entry point: it creates a unit of work and, through UnitOfWorkHelpers.Run with
 * ReadUncommitted isolation, uses the session to instantiate and initialize every stored
 * two-factor plugin configuration.
 */
using cyravik.Services.Common;
using NHibernate;
using System.Data;

namespace cyravik.Services.Plugins.TwoFactorAuthenticationPlugin
{
    public class TwoFactorAuthenticationPluginHelper
    {
        public static void LoadAndRunTwoFactorAuthenticationPlugins()
        {
            // ["Create dbSession"]
            var uow = new UnitOfWork(null);

            // ["Start processing objects"]
            UnitOfWorkHelpers.Run(uow, (session) =>
            {
                // No user session is passed, which suits this call because the loading path logs
                // its failures instead of building localized exceptions.
                BusinessTwoFactorAuthenticationPluginManagement oplm = new BusinessTwoFactorAuthenticationPluginManagement(session);
                oplm.LoadAndInitAllTwoFactorAuthenticationPluginConfigurations();

            }, IsolationLevel.ReadUncommitted);
        }
    }
}
