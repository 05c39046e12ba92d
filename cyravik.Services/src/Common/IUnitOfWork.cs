using NHibernate;
using System;
using System.Data;

namespace cyravik.Services.Common
{
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// When the argument is omitted the isolation level is ReadUncommitted, so uncommitted
        /// changes of other transactions can be read.
        /// </summary>
        bool Begin(IsolationLevel isolationLevel = IsolationLevel.ReadUncommitted);

        bool Commit();

        bool RollBack();

        ISession CurrentSession { get; }

        //Will save a Holder of Businesscontext in UOW in which the UOW will needs a Company on initial load and
        //then will ask the Holder to retireve this Businesscontext into UOW.
        IBusinessContextHolder BusinessContextHolder { get; set; }
        BusinessContext CurrentContext { get; set; }
        BusinessConnector CurrentBusinessConnector { get; }

        bool IsNestedSession { get; }
    }
}
