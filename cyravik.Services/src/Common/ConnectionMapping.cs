using System.Collections.Generic;
using System.Linq;

namespace cyravik.Services.Common
{
    /// <summary>
    /// A connection mapping. The type parameter determines the data type of your mapping key.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ConnectionMapping<T>
    {
        private readonly Dictionary<T, HashSet<string>> _connections = new Dictionary<T, HashSet<string>>();

        /// <summary>
        /// The number of connections mapped.
        /// </summary>
        public int Count
        {
            get { return _connections.Count; }
        }

        /// <summary>
        /// Adds the mapping.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="connectionId">The connection identifier.</param>
        public void Add(T key, string connectionId)
        {
            lock (_connections)
            {
                HashSet<string> connections;
                if (!_connections.TryGetValue(key, out connections))
                {
                    connections = new HashSet<string>();
                    _connections.Add(key, connections);
                }

                lock (connections)
                {
                    connections.Add(connectionId);
                }
            }
        }

        /// <summary>
        /// Gets all connections for the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public IEnumerable<string> GetConnections(T key)
        {
            lock (_connections)
            {
                HashSet<string> connections;
                if (_connections.TryGetValue(key, out connections))
                {
                    lock (connections)
                    {
                        return connections.ToList();
                    }
                }
            }

            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Removes a mapping key and connection identifier.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="connectionId">The connection identifier.</param>
        public void Remove(T key, string connectionId)
        {
            lock (_connections)
            {
                HashSet<string> connections;
                if (!_connections.TryGetValue(key, out connections))
                {
                    return;
                }

                lock (connections)
                {
                    connections.Remove(connectionId);

                    if (connections.Count == 0)
                    {
                        _connections.Remove(key);
                    }
                }
            }
        }
    }
}
