/*
 * Shows the shape of a database update script: the caller sets DatabaseUpdateScriptHost first and
 * then calls RunScript, which does nothing here.
 */
using cyravik.Data.Dal;
using System.Linq.Dynamic.Core;
using cyravik.Contract;
using cyravik.Contract.Dto;
using cyravik.Services.Common;
using cyravik.Contract.Common;
using cyravik.AdminContract;
using cyravik.AdminContract.Dto;
using NHibernate;
using System.Runtime.Remoting.Messaging;

namespace cyravik.Services.Maintenance.Database
{
    class DatabaseUpdateScriptExample : IDatabaseUpdateScript
    {
        public IDatabaseUpdateScriptHost DatabaseUpdateScriptHost { get; set; }

        public void RunScript()
        {
        }
    }
}
