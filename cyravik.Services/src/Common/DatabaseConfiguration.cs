/*
 * Builds the NHibernate session factory for the configured database engine. It picks a dialect and
 * connection string from the current base settings, adds the caller's properties, sets the default
 * schema and loads mappings from the cyravik.Data assembly. It then turns on query caching through
 * the in-memory cache provider and builds the factory. An unsupported engine throws, while missing
 * properties or a failed build are logged and return null, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using cyravik.Data;
using cyravik.Data.Dal;
using log4net;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;

namespace cyravik.Services.Common
{
    internal class DatabaseConfiguration
    {
        internal static ISessionFactory CreateSessionFactory(Dictionary<string, string> sessionFactoryProperties)
        {
            _log.Debug("Create database session factory");
            var cfg = new NHibernate.Cfg.Configuration();

            // Both supported engines share the connection string and read-uncommitted isolation;
            // only the dialect differs.
            if (StaticObjects.CurrentSettings.CurrentBaseSettings.ConnectionDatabaseEngine == cyravik.AdminContract.Common.dvDatabaseEngine.MSSQL)
            {
                cfg.DataBaseIntegration(x =>
                {
                    x.Dialect<MsSql2012Dialect>();
                    x.ConnectionString = StaticObjects.CurrentSettings.CurrentBaseSettings.ConnectionString;
                    x.IsolationLevel = System.Data.IsolationLevel.ReadUncommitted;
                });
            }
            else if (StaticObjects.CurrentSettings.CurrentBaseSettings.ConnectionDatabaseEngine == cyravik.AdminContract.Common.dvDatabaseEngine.PostgreSQL)
            {
                cfg.DataBaseIntegration(x =>
                {
                    x.Dialect<PostgreSQL82Dialect>();
                    x.ConnectionString = StaticObjects.CurrentSettings.CurrentBaseSettings.ConnectionString;
                    x.IsolationLevel = System.Data.IsolationLevel.ReadUncommitted;
                });
            }
            else
            {
                throw new ApplicationException("Invalid database configuration");
            }
            // The engine check runs first, so an unknown engine throws even when the properties
            // are null.
            if (sessionFactoryProperties != null)
            {
                cfg.AddProperties(sessionFactoryProperties);
            }
            else
            {
                _log.Error("No database parameters defined - cannot create session factory");
                return null;
            }
            cfg.Mappings(m =>
            {
                // Mapped classes that name no schema of their own are placed in this schema.
                m.DefaultSchema = "dwadmin";
            });
            cfg.AddAssembly("cyravik.Data");

            cfg.Cache(x =>
            {
                x.UseQueryCache = true;
                // Query cache entries default to 120 seconds here, while the cache provider below
                // is given a default of 600.
                x.DefaultExpiration = 120;
            });

            cfg.SessionFactory()
                    .Caching
                    .Through<NHibernate.Caches.RtMemoryCache.RtMemoryCacheProvider>()
                    .WithDefaultExpiration(600);

            ISessionFactory sf;
            try
            {
                sf = cfg.BuildSessionFactory();
            }
            catch (Exception ex)
            {
                _log.Error($"Error establishing database connection.", ex);
                sf = null;
            }
            return sf;
        }

        private static readonly ILog _log = LogManager.GetLogger("cyravik.Server");
    }
}
