/*
 * Defines one NHibernate session and transaction that callers begin, commit or roll back, and
 * dispose.
 */
using NHibernate;
using System;

namespace cyravik.DocumentServices
{
    public interface IUnitOfWork : IDisposable
    {
        void Begin();
        void Commit();
        void RollBack();
        ISession CurrentSession { get; }
    }
}
