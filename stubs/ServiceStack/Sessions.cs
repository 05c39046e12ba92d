// Stand-in for ServiceStack's cache and session parts: ICacheClient/MemoryCacheClient (ServiceStack.Caching),
// SessionFeature (ss-id/ss-pid cookies, sessions kept in the cache), AuthUserSession/IAuthSession (ServiceStack.Auth).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ServiceStack.Auth;
using ServiceStack.Caching;
using ServiceStack.Web;

namespace ServiceStack.Caching
{
    public interface ICacheClient : IDisposable
    {
        T Get<T>(string key);
        bool Set<T>(string key, T value);
        bool Set<T>(string key, T value, TimeSpan expiresIn);
        bool Set<T>(string key, T value, DateTime expiresAt);
        bool Add<T>(string key, T value);
        bool Remove(string key);
        void RemoveAll(IEnumerable<string> keys);
        void FlushAll();
    }

    /// <summary>An in-process cache with absolute expiry per entry.</summary>
    public class MemoryCacheClient : ICacheClient
    {
        private class Entry
        {
            public object Value;
            public DateTime? ExpiresAt;
            public bool Expired => ExpiresAt.HasValue && ExpiresAt.Value <= DateTime.UtcNow;
        }

        private readonly ConcurrentDictionary<string, Entry> _memory = new ConcurrentDictionary<string, Entry>();

        public T Get<T>(string key)
        {
            if (!_memory.TryGetValue(key, out var entry))
                return default(T);
            if (entry.Expired)
            {
                _memory.TryRemove(key, out _);
                return default(T);
            }
            return entry.Value is T t ? t : default(T);
        }

        public bool Set<T>(string key, T value)
        {
            _memory[key] = new Entry { Value = value };
            return true;
        }

        public bool Set<T>(string key, T value, TimeSpan expiresIn)
        {
            _memory[key] = new Entry { Value = value, ExpiresAt = DateTime.UtcNow.Add(expiresIn) };
            return true;
        }

        public bool Set<T>(string key, T value, DateTime expiresAt)
        {
            _memory[key] = new Entry { Value = value, ExpiresAt = expiresAt.ToUniversalTime() };
            return true;
        }

        public bool Add<T>(string key, T value)
        {
            if (_memory.TryGetValue(key, out var existing) && !existing.Expired)
                return false;
            return Set(key, value);
        }

        public bool Remove(string key) => _memory.TryRemove(key, out _);

        public void RemoveAll(IEnumerable<string> keys)
        {
            foreach (var key in keys) Remove(key);
        }

        public void FlushAll() => _memory.Clear();

        public IEnumerable<string> GetKeysByPattern(string pattern)
        {
            var prefix = pattern.TrimEnd('*');
            return _memory.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }

        public void Dispose()
        {
        }
    }
}

namespace ServiceStack.Auth
{
    public interface IAuthSession
    {
        string Id { get; set; }
        string UserAuthId { get; set; }
        string UserAuthName { get; set; }
        string UserName { get; set; }
        string DisplayName { get; set; }
        string Email { get; set; }
        DateTime CreatedAt { get; set; }
        DateTime LastModified { get; set; }
        List<string> Roles { get; set; }
        List<string> Permissions { get; set; }
        bool IsAuthenticated { get; set; }
    }

    public class AuthFeature : IPlugin
    {
        /// <summary>
        /// Register does nothing in this stub. ServiceStack's AuthFeature registers the
        /// authentication services and their routes, such as /auth.
        /// </summary>
        public void Register(IAppHost appHost)
        {
        }
    }
}

namespace ServiceStack
{
    public class AuthUserSession : IAuthSession
    {
        public AuthUserSession()
        {
            CreatedAt = DateTime.UtcNow;
            LastModified = CreatedAt;
        }

        public string Id { get; set; }
        public string UserAuthId { get; set; }
        public string UserAuthName { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastModified { get; set; }
        public List<string> Roles { get; set; }
        public List<string> Permissions { get; set; }
        public virtual bool IsAuthenticated { get; set; }
    }

    /// <summary>Gives every client a temporary (ss-id) and permanent (ss-pid) session id cookie; sessions live in the ICacheClient.</summary>
    public class SessionFeature : IPlugin
    {
        public static TimeSpan DefaultSessionExpiry = TimeSpan.FromDays(14);

        public void Register(IAppHost appHost)
        {
            if (!appHost.Container.Exists<ICacheClient>())
                appHost.Container.Register<ICacheClient>(new MemoryCacheClient());
            appHost.PreRequestFilters.Insert(0, (req, res) =>
            {
                if (req.GetTemporarySessionId() == null)
                    res.CreateTemporarySessionId(req);
                if (!req.Cookies.ContainsKey(Keywords.PermanentSessionId))
                {
                    var pid = CreateRandomSessionId();
                    req.Items[Keywords.PermanentSessionId] = pid;
                    res.SetCookie(new Cookie(Keywords.PermanentSessionId, pid, "/") { HttpOnly = true, Expires = DateTime.UtcNow.AddYears(20) });
                }
            });
        }

        public static string GetSessionKey(string sessionId)
        {
            return sessionId == null ? null : "urn:iauthsession:" + sessionId;
        }

        public static string CreateRandomSessionId()
        {
            return Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }

    public static class SessionExtensions
    {
        public static string GetTemporarySessionId(this IRequest req)
        {
            if (req.Items.TryGetValue(Keywords.SessionId, out var id) && id is string s)
                return s;
            return req.Cookies.TryGetValue(Keywords.SessionId, out var cookie) ? cookie.Value : null;
        }

        /// <summary>
        /// This stub always gives the temporary ss-id. ServiceStack gives the permanent ss-pid when
        /// the request's ss-opt cookie asks for a permanent session.
        /// </summary>
        public static string GetSessionId(this IRequest req) => req.GetTemporarySessionId();

        public static string CreateTemporarySessionId(this IResponse res, IRequest req)
        {
            var sessionId = SessionFeature.CreateRandomSessionId();
            req.Items[Keywords.SessionId] = sessionId;
            res.SetCookie(new Cookie(Keywords.SessionId, sessionId, "/") { HttpOnly = true });
            return sessionId;
        }

        private static ICacheClient Cache => HostContext.TryResolve<ICacheClient>();

        public static IAuthSession GetSession(this IRequest req, bool reload = false)
        {
            if (req == null) return null;
            if (!reload && req.Items.TryGetValue(Keywords.Session, out var cached) && cached is IAuthSession s)
                return s;
            var sessionId = req.GetSessionId();
            IAuthSession session = null;
            if (sessionId != null)
                session = Cache?.Get<IAuthSession>(SessionFeature.GetSessionKey(sessionId));
            if (session == null)
                session = new AuthUserSession { Id = sessionId };
            req.Items[Keywords.Session] = session;
            return session;
        }

        public static void SaveSession(this IRequest req, IAuthSession session, TimeSpan? expiresIn = null)
        {
            if (req == null || session == null) return;
            var sessionId = req.GetSessionId() ?? req.Response.CreateTemporarySessionId(req);
            session.Id = sessionId;
            session.LastModified = DateTime.UtcNow;
            Cache?.Set(SessionFeature.GetSessionKey(sessionId), session, expiresIn ?? SessionFeature.DefaultSessionExpiry);
            req.Items[Keywords.Session] = session;
        }

        public static void RemoveSession(this IRequest req)
        {
            if (req == null) return;
            var sessionId = req.GetSessionId();
            if (sessionId != null)
                Cache?.Remove(SessionFeature.GetSessionKey(sessionId));
            req.Items.Remove(Keywords.Session);
        }

        public static void SaveSession(this Service service, IAuthSession session, TimeSpan? expiresIn = null)
            => service.Request.SaveSession(session, expiresIn);

        public static void RemoveSession(this Service service) => service.Request.RemoveSession();
    }
}
