using Npgsql;
using System;
using System.Data.Common;
using System.Text;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// Reads a PostgreSQL connection string, also one written for an older Npgsql.
    /// </summary>
    public class PostGreConnectionStringBuilder
    {
        private readonly NpgsqlConnectionStringBuilder _builder;

        public PostGreConnectionStringBuilder(string connectionString)
        {
            _builder = new NpgsqlConnectionStringBuilder(FixOldNpgsqlConnectionString(connectionString));
        }

        public string UserName { get { return _builder.Username; } }

        public byte[] PasswordAsByteArray { get { return _builder.Password == null ? null : Encoding.UTF8.GetBytes(_builder.Password); } }

        /// <summary>
        /// The connection string without the parameters the current Npgsql does not know
        /// (e.g. "Preload Reader" or "Compatible" of older versions); the others keep their form.
        /// </summary>
        public static string FixOldNpgsqlConnectionString(string connectionString)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var result = new DbConnectionStringBuilder();
            var probe = new NpgsqlConnectionStringBuilder();
            foreach (string key in source.Keys)
            {
                try
                {
                    probe[key] = source[key];
                    result[key] = source[key];
                }
                catch (ArgumentException)
                {
                }
            }
            return result.ConnectionString;
        }
    }
}
