/*
 * Wraps one NHibernate session and transaction from the global session factory. Run opens them,
 * hands the session to a callback, and commits on success. On failure it rolls back and rethrows,
 * and it always disposes. Begin must precede Commit, RollBack and Dispose, whose fields are null
 * until then.
 */
using NHibernate;
using System;

namespace cyravik.DocumentServices
{
    public class UnitOfWork : IUnitOfWork
    {
        private readonly ISessionFactory _sessionFactory;
        private ISession _currentSession;
        private ITransaction _currentTransaction;

        public UnitOfWork()
        {
            _sessionFactory = DatabaseConfiguration.GlobalDatabaseSessionFactory;
        }

        public void Begin()
        {
            _currentSession = _sessionFactory.OpenSession();
            _currentTransaction = _currentSession.BeginTransaction();
        }

        public void Commit()
        {
            _currentTransaction.Commit();
        }

        public void RollBack()
        {
            _currentTransaction.Rollback();
        }

        public void Dispose()
        {
            _currentTransaction.Dispose();
            if (_currentSession.IsOpen)
                _currentSession.Close();
            _currentSession.Dispose();
        }

        public ISession CurrentSession
        {
            get { return _currentSession; }
        }
    }

    public static class UnitOfWorkHelpers
    {
        internal readonly static log4net.ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void Run(this IUnitOfWork uow, System.Action<ISession> action)
        {
            uow.Begin();
            bool commited = false;

            try
            {
                action(uow.CurrentSession);
                // Set before Commit, so an exception thrown by Commit itself is logged as a commit
                // failure rather than an operation error.
                commited = true;
                uow.Commit();
            }
            catch (Exception ex)
            {
                uow.RollBack();

                if (commited)
                {
                    _log.Error("Database commit failed", ex);
                }
                else
                {
                    _log.Error("Error during operation", ex);
                }

                // The bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                uow.Dispose();
            } 
        }

    }
}
