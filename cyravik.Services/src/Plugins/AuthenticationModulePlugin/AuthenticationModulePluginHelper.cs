/*
 * Loads and starts the authentication modules. LoadAndRunAuthenticationModules opens a fresh unit
 * of work and runs one UnitOfWorkHelpers.Run call at ReadUncommitted isolation. Inside it, the
 * session goes to a BusinessAuthenticationModuleManagement, which loads and initialises the stored
 * authentication module configurations.
 */
using CSScriptLibrary;
using System.Data;

using dv = cyravik.Services;
using dvr = cyravik.Services.Resources;
using dw = cyravik.Contract.Common;
using dt = cyravik.Contract.Dto;
using dtat = cyravik.Contract.Plugins.AuthenticationModulePlugin;
using dvop = cyravik.Contract.Operations;
using df = cyravik.Data.Dal;
using dtct = cyravik.Contract.Exceptions;
using dbr = cyravik.Data;
using ddal = cyravik.Data.Dal;
using NHibernate;
using NHibernate.Criterion;
using dvc = cyravik.Services.Common;
using cyravik.Contract.Plugins.AuthenticationModulePlugin;
using cyravik.Services.AuthenticationModule;

namespace cyravik.Services.Plugins.AuthenticationModulePlugin
{
    public class AuthenticationModulePluginHelper
    {
        public static void LoadAndRunAuthenticationModules()
        {
            // A new unit of work is created on every call, so loading never shares the caller's
            // unit of work.
            var unit = new dvc.UnitOfWork();

            dvc.UnitOfWorkHelpers.Run(unit,
                p =>
                {
                    BusinessAuthenticationModuleManagement mgmt = new BusinessAuthenticationModuleManagement(p);
                    mgmt.LoadAndInitAllAuthenticationModuleConfigurations();
                }, System.Data.IsolationLevel.ReadUncommitted);
        }

    }
}
