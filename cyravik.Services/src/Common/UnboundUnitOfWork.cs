/*
 * Provides a unit of work that opens its own session from the global factory on each Begin instead
 * of sharing one. It also adds an extension that wraps an action in Begin, Commit or RollBack, and
 * Dispose. Callers must call Begin before using CurrentSession, Commit or RollBack, because the
 * session is only created there.
 */
using System;
using System.Data;
using cyravik.Data;
using log4net;
using NHibernate;

namespace cyravik.Services.Common
{
    public partial class UnboundUnitOfWork : IUnitOfWork, IDisposable
    {
        private readonly ISessionFactory _sessionFactory;

        internal static ILog _log = LogManager.GetLogger("cyravik.Server");

        public UnboundUnitOfWork()
        {
            _sessionFactory = StaticObjects.GlobalThreadBoundDatabaseSessionFactory;
        }

        public ISession CurrentSession { get; private set; }

        public bool IsNestedSession => false;

        public bool Begin(IsolationLevel isolationLevel = IsolationLevel.ReadUncommitted)
        {
            CurrentSession = _sessionFactory.OpenSession();
            // With commit flush mode, pending changes reach the database only when the transaction
            // commits.
            CurrentSession.FlushMode = FlushMode.Commit;
            CurrentSession.BeginTransaction();
            return true;
        }

        public bool Commit()
        {
            CurrentSession.Transaction.Commit();
            return true;
        }

        public bool RollBack()
        {
            CurrentSession.Transaction.Rollback();
            return true;
        }

        public void Dispose()
        {
            // Dispose does nothing if Begin never ran or the session is already closed, and the
            // session is disposed even if Close throws.
            if (CurrentSession != null && CurrentSession.IsOpen)
            {
                try
                {
                    CurrentSession.Close();
                }
                finally
                {
                    CurrentSession.Dispose();
                }
            }
        }
    }

    public static class UnboundUnitOfWorkHelpers
    {
        public static void RunUnbound(this IUnitOfWork uow, Action<ISession> action, IsolationLevel isolationLevel = IsolationLevel.ReadUncommitted)
        {
            uow.Begin(isolationLevel);
            try
            {
                action(uow.CurrentSession);
                uow.Commit();
            }
            catch
            {
                // The bare throw rethrows the original exception after the rollback and keeps its
                // stack trace.
                uow.RollBack();
                throw;
            }
            finally
            {
                uow.Dispose();
            }
        }
    }
}
