/*
 * Runs database work inside NHibernate sessions and transactions bound to the current session
 * context. UnitOfWork opens and binds a session in Begin, then commits, rolls back and closes it;
 * when a session is already bound, Begin opens nothing, and a nested flag keeps Commit, RollBack
 * and Dispose away from an outer transaction that is still active. UnitOfWorkHelpers.Run and
 * RunBusiness wrap a callback in that cycle: Begin, invoke, Commit, log and RollBack on any
 * exception, and Dispose in every case. A static counter, changed with Interlocked, tracks how
 * many instances are alive.
 */
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using log4net;
using NHibernate;
using System;
using System.Data;
using System.Threading;
using NHibernate.Context;

namespace cyravik.Services.Common
{
    public class UnitOfWork : IUnitOfWork
    {
        internal static readonly ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        internal static readonly ILog _uowLog = log4net.LogManager.GetLogger("UnitOfWork");
        internal static int _RefCounter = 0;
        private readonly ISessionFactory _sessionFactory;
        private ISession _usedSession;
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Wraps the user session and request context in a BusinessContext that has no NHibernate
        /// session yet; CurrentBusinessConnector adds the session later.
        /// </summary>
        public UnitOfWork(Usersessions activeUserSession, dvValidatedRequestContext validatedRequestContext = null, object caller = null) : 
            this(new BusinessContext(null, activeUserSession, validatedRequestContext, caller)) { }
        public UnitOfWork(BusinessContext context = null)
        {
            _uowLog.DebugFormat("UOW Create:MT{0}", Thread.CurrentThread.ManagedThreadId);
            // All instances share the global factory, so the bound-session checks below also see
            // sessions opened by another UnitOfWork in the same context.
            _sessionFactory = StaticObjects.GlobalThreadBoundDatabaseSessionFactory;
            Interlocked.Increment(ref _RefCounter); //int is passed by reference
            _currentBusinessContext = context;
        }

        /// <summary>
        /// Returns true only when it opens a new session. If a session is already bound, it returns
        /// false and sets _isNestedSession to true only if that session's transaction is active.
        /// </summary>
        public bool Begin(IsolationLevel isolationLevel = IsolationLevel.ReadUncommitted)
        {
            if (CurrentSessionContext.HasBind(_sessionFactory))
            {
                //probably nested transaction
                _isNestedSession = CurrentSession.Transaction != null && CurrentSession.Transaction.IsActive;
                return false;
            }
            else
            {
                ISession session = _sessionFactory.OpenSession();
                // FlushMode.Commit holds back writes until the transaction commits, so the
                // callback's changes are flushed together at Commit.
                session.FlushMode = FlushMode.Commit;
                session.BeginTransaction(isolationLevel);
                // After binding, the session is reachable through CurrentSession until Dispose
                // unbinds it.
                CurrentSessionContext.Bind(session);
                return true;
            }
        }

        public bool Commit()
        {
            // Returns false when nothing is bound or the unit is nested, and true after
            // committing; an exception from NHibernate's Commit reaches the caller.
            if (!CurrentSessionContext.HasBind(_sessionFactory)) return false;
            _usedSession = CurrentSession;
            if (!IsNestedSession)
            {
                _usedSession.Transaction.Commit();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same conditions as Commit, but rolls the bound transaction back.
        /// </summary>
        public bool RollBack()
        {
            if (!CurrentSessionContext.HasBind(_sessionFactory)) return false;
            _usedSession = CurrentSession;
            if (!IsNestedSession)
            {
                _usedSession.Transaction.Rollback();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only a non-nested unit unbinds and closes the session; errors from Close are swallowed,
        /// and Dispose on the session runs through finally. The counter is decremented whether or
        /// not the unit is nested.
        /// </summary>
        public void Dispose()
        {
            if (!IsNestedSession)
            {
                if (CurrentSessionContext.HasBind(_sessionFactory))
                {
                    _usedSession = CurrentSessionContext.Unbind(_sessionFactory);
                }
                else
                {
                    // With nothing bound, CurrentSession is null here, so the open check below
                    // skips closing.
                    _usedSession = CurrentSession;
                }
                if (_usedSession != null && _usedSession.IsOpen)
                {
                    try
                    {
                        try
                        {
                            _usedSession.Close();
                        }
                        catch { }
                    }
                    finally
                    {
                        _usedSession.Dispose();
                    }
                }
            }
            Interlocked.Decrement(ref _RefCounter); //int is passed by reference
        }

        /// <summary>
        /// Returns null instead of throwing when no session is bound for this factory.
        /// </summary>
        public ISession CurrentSession
        {
            get
            {
                if (!NHibernate.Context.CurrentSessionContext.HasBind(_sessionFactory))
                {
                    return null;
                }
                else
                {
                    return _sessionFactory.GetCurrentSession();
                }

            }
        }

        /// <summary>
        /// When a session and a context both exist, first replaces the context with one that
        /// carries the live session and then builds the connector from it; this order gives the
        /// connector that session. Otherwise it returns the last connector built, which is null if
        /// none has been built.
        /// </summary>
        public BusinessConnector CurrentBusinessConnector
        {
            get
            {
                if (CurrentSession != null && CurrentContext != null)
                {
                    _currentBusinessContext = new BusinessContext(CurrentSession, CurrentContext.ActiveUserSession, CurrentContext.ValidatedRequestContext, CurrentContext.Caller);
                    _currentBusinessConnector = new BusinessConnector(CurrentContext);
                }
                return _currentBusinessConnector;
            }
        }

        public IBusinessContextHolder BusinessContextHolder { get; set; }

        private BusinessConnector _currentBusinessConnector = null;
        private BusinessContext _currentBusinessContext = null;
        /// <summary>
        /// Falls back to the holder's context only while no context is set; once a context is taken
        /// it is kept, so later changes on the holder are not picked up.
        /// </summary>
        public BusinessContext CurrentContext {
            get {
                if (_currentBusinessContext == null)
                {
                    if (BusinessContextHolder != null && BusinessContextHolder.BusinessContext != null) {
                        _currentBusinessContext = BusinessContextHolder.BusinessContext;
                    }
                }
                return _currentBusinessContext; 
            }
            set {
                _currentBusinessContext = value;
            }
        }

        private bool _isNestedSession = false;
        public bool IsNestedSession {
            get
            {
                return _isNestedSession;
            }
        }

    }
    public static class UnitOfWorkHelpers
    {
        internal static readonly ILog _log = log4net.LogManager.GetLogger("cyravik.Server");
        internal static readonly ILog _uowLog = log4net.LogManager.GetLogger("UnitOfWork");

        /// <summary>
        /// Run passes the callback the current session, and RunBusiness also passes
        /// CurrentBusinessConnector; both default to ReadUncommitted.
        /// </summary>
        public static void Run(this IUnitOfWork uow, Action<ISession> action, IsolationLevel isolationLevel= IsolationLevel.ReadUncommitted)
        {
            RunPrivate(uow, action, isolationLevel);
        }

        public static void RunBusiness(this IUnitOfWork uow, Action<ISession, BusinessConnector> action, IsolationLevel isolationLevel = IsolationLevel.ReadUncommitted)
        {
            RunPrivate(uow, action, isolationLevel);
        }

        private static void RunPrivate(this IUnitOfWork uow, Delegate action, IsolationLevel isolationLevel)
        {
            // A method on the nested type Outer+Inner is logged as Outer's full name, a dot, and
            // the method name.
            string actionDesc = String.Format("{0}.{1}", GetRealDeclaringTypeName(action.Method.DeclaringType), action.Method.Name);
            // The return value of Begin is ignored; IsNestedSession decides the log level and,
            // later, whether Commit acts.
            uow.Begin(isolationLevel);
            if (uow.IsNestedSession)
            {
                _uowLog.WarnFormat("UOW Begin: Possible nested session. MT {0} runs Action {1}", Thread.CurrentThread.ManagedThreadId, actionDesc);
            }
            else
            {
                _uowLog.DebugFormat("UOW Begin: Begin transaction. MT {0} runs Action {1}", Thread.CurrentThread.ManagedThreadId, actionDesc);
            }
            _uowLog.DebugFormat("UOW Begin:MT{0}", Thread.CurrentThread.ManagedThreadId);

            // Tells the two failure sources apart: false means the callback threw, true means the
            // failure came from Commit.
            bool runned = false;
            try
            {
                _uowLog.DebugFormat("UOW Run:MT{0}", Thread.CurrentThread.ManagedThreadId);
                // Dispatch compares the exact delegate type, so a delegate of any other type is
                // not invoked, and the unit still commits.
                if (action.GetType()==typeof( Action<ISession>)) ((Action<ISession>)action).Invoke(uow.CurrentSession);
                else if (action.GetType() == typeof(Action<ISession, BusinessConnector>)) ((Action<ISession, BusinessConnector>)action).Invoke(uow.CurrentSession, uow.CurrentBusinessConnector);
                runned = true;
                if (uow.Commit()){
                    _uowLog.InfoFormat("UOW Commit:MT{0} commits {1} " , Thread.CurrentThread.ManagedThreadId, actionDesc);
                }
                else {
                }
            }
            catch (Exception ex)
            {
                if (runned)
                {
                    _uowLog.Error("UOW Error:MT:" + Thread.CurrentThread.ManagedThreadId + ":Commit:Database commit failed", ex);
                    _log.Error("Database commit failed", ex);
                }
                else if (ex is dvBaseApplicationException)
                {
                    dvBaseApplicationException bex = ex as dvBaseApplicationException;
                    _log.WarnFormat("{0}: {1}", bex.LocalizedServerMessage.Method, bex.LocalizedServerMessage.Message);
                }
                else if (ex is ApplicationException)
                {
                    _log.Warn(ex.ToString());
                }
                else
                {
                    _uowLog.Error("UOW Error:MT" + Thread.CurrentThread.ManagedThreadId + ":Commit:Error during operation", ex);
                    _log.Error("Error during operation", ex);
                }
                try
                {
                    // A failed rollback is only logged, so the caller receives the original
                    // exception.
                    uow.RollBack();
                }
                catch (Exception)
                {
                    _uowLog.WarnFormat("UOW Rollback:MT{0}:Could not roll back database operation", Thread.CurrentThread.ManagedThreadId);
                    _log.Warn("Could not roll back database operation");
                }
                // Application exceptions are rethrown unchanged; any other exception, including a
                // commit failure, is wrapped in dvUnitOfWorkException.
                if (ex is dvBaseApplicationException || ex is ApplicationException)
                {
                    throw; //Just rethrow for more information for the thin client!
                }
                else
                {
                    _uowLog.Error("UOW Error:MT" + Thread.CurrentThread.ManagedThreadId + ":Commit:Error during operation", ex);
                    throw new dvUnitOfWorkException("Error during operation", ex);
                }
            }
            finally
            {
                _uowLog.InfoFormat("UOW Close:MT{0}", Thread.CurrentThread.ManagedThreadId);
                try
                {
                    // Dispose runs on success and on failure, and its own errors are logged
                    // instead of thrown, so they don't replace the operation's result or
                    // exception.
                    uow.Dispose();
                }
                catch (Exception)
                {
                    _uowLog.WarnFormat("UOW Close:MT{0}:Could not dispose database session", Thread.CurrentThread.ManagedThreadId);
                    _log.Warn("Could not dispose database session");
                }
            }
        }

        /// <summary>
        /// Follows DeclaringType up to the top-level type and returns its FullName; a type that
        /// isn't nested returns its own FullName.
        /// </summary>
        private static string GetRealDeclaringTypeName(Type type)
        {
            if (type.DeclaringType != null)
            {
                return GetRealDeclaringTypeName(type.DeclaringType);
            }
            else
            {
                return type.FullName;
            }
        }
    }
}
