// Stand-in for ServiceStack's Funq container: registrations by instance or factory, reuse scopes,
// auto-wired types (constructor and public settable properties whose types are registered).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Funq
{
    public enum ReuseScope
    {
        Hierarchy,
        Container,
        /// <summary>
        /// Request scope is cached once per container here, the same as Container. ServiceStack
        /// keeps a Request-scoped instance for each request.
        /// </summary>
        Request,
        None,
        Default = Container,
    }

    public interface IReusedOwned
    {
        IReusedOwned ReusedWithin(ReuseScope scope);
    }

    public interface IRegistration<TService> : IReusedOwned
    {
    }

    public class Container : IDisposable
    {
        private class Registration<T> : IRegistration<T>
        {
            public Func<Container, object> Factory;
            public ReuseScope Scope = ReuseScope.Default;
            public object Instance;
            public bool HasInstance;
            public readonly object Lock = new object();

            public IReusedOwned ReusedWithin(ReuseScope scope)
            {
                Scope = scope;
                return this;
            }
        }

        private interface IResolvable
        {
            object Resolve(Container c);
        }

        private class Entry : IResolvable
        {
            public Func<Container, object> Factory;
            public Func<ReuseScope> Scope;
            public Func<object> Get;
            public Action<object> Set;
            public object Lock;

            public object Resolve(Container c)
            {
                if (Scope() == ReuseScope.None)
                    return Factory(c);
                lock (Lock)
                {
                    var existing = Get();
                    if (existing != null) return existing;
                    var created = Factory(c);
                    Set(created);
                    return created;
                }
            }
        }

        private readonly Dictionary<Type, IResolvable> _entries = new Dictionary<Type, IResolvable>();
        private readonly List<IDisposable> _owned = new List<IDisposable>();

        private IRegistration<T> Add<T>(Func<Container, object> factory, object instance)
        {
            var reg = new Registration<T> { Factory = factory };
            if (instance != null)
            {
                reg.Instance = instance;
                reg.HasInstance = true;
            }
            var entry = new Entry
            {
                Factory = factory ?? (c => reg.Instance),
                Scope = () => reg.HasInstance ? ReuseScope.Container : reg.Scope,
                Get = () => reg.Instance,
                Set = o => { reg.Instance = o; if (o is IDisposable d) lock (_owned) _owned.Add(d); },
                Lock = reg.Lock,
            };
            lock (_entries) _entries[typeof(T)] = entry;
            return reg;
        }

        public IRegistration<TService> Register<TService>(TService instance)
        {
            return Add<TService>(null, instance);
        }

        public IRegistration<TService> Register<TService>(Func<Container, TService> factory)
        {
            return Add<TService>(c => factory(c), null);
        }

        public IRegistration<T> RegisterAutoWired<T>()
        {
            return Add<T>(c => c.CreateAutoWired(typeof(T)), null);
        }

        public IRegistration<TService> RegisterAutoWiredAs<T, TService>() where T : TService
        {
            return Add<TService>(c => c.CreateAutoWired(typeof(T)), null);
        }

        public bool Exists<T>() => Exists(typeof(T));

        public bool Exists(Type type)
        {
            lock (_entries) return _entries.ContainsKey(type);
        }

        public T Resolve<T>()
        {
            var result = TryResolve(typeof(T));
            if (result == null)
                throw new ResolutionException(typeof(T));
            return (T)result;
        }

        public T TryResolve<T>()
        {
            var result = TryResolve(typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public object TryResolve(Type type)
        {
            IResolvable entry;
            lock (_entries) _entries.TryGetValue(type, out entry);
            return entry?.Resolve(this);
        }

        /// <summary>Creates an instance of the type with the longest constructor whose arguments
        /// can all be resolved, then wires its properties.</summary>
        public object CreateAutoWired(Type type)
        {
            var ctors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            foreach (var ctor in ctors)
            {
                var pars = ctor.GetParameters();
                var args = new object[pars.Length];
                var ok = true;
                for (var i = 0; i < pars.Length; i++)
                {
                    args[i] = TryResolve(pars[i].ParameterType);
                    if (args[i] == null && !pars[i].HasDefaultValue) { ok = false; break; }
                    if (args[i] == null) args[i] = pars[i].DefaultValue;
                }
                if (!ok) continue;
                var instance = ctor.Invoke(args);
                AutoWire(instance);
                return instance;
            }
            throw new ResolutionException(type);
        }

        /// <summary>Sets every public settable property whose type is registered and that is still unset.</summary>
        public void AutoWire(object instance)
        {
            if (instance == null) return;
            foreach (var prop in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanWrite || prop.GetSetMethod() == null || prop.GetIndexParameters().Length > 0)
                    continue;
                if (prop.PropertyType.IsValueType || prop.PropertyType == typeof(string))
                    continue;
                if (!Exists(prop.PropertyType))
                    continue;
                if (prop.CanRead && prop.GetGetMethod() != null)
                {
                    object current;
                    try { current = prop.GetValue(instance); } catch { current = null; }
                    if (current != null) continue;
                }
                var value = TryResolve(prop.PropertyType);
                if (value != null)
                    prop.SetValue(instance, value);
            }
        }

        public void Dispose()
        {
            List<IDisposable> owned;
            lock (_owned) { owned = _owned.ToList(); _owned.Clear(); }
            foreach (var d in owned)
            {
                try { d.Dispose(); } catch { }
            }
        }
    }

    public class ResolutionException : Exception
    {
        public ResolutionException(Type missingServiceType)
            : base("Required dependency of type " + missingServiceType.FullName + " could not be resolved.")
        {
        }
    }
}
