/*
 * Builds and caches the one NHibernate session factory the service uses. The SQL dialect is chosen
 * from the configured database engine, and entity mappings are loaded from a separate assembly.
 * The first read of GlobalDatabaseSessionFactory builds the factory, and later reads return that
 * same instance.
 */
using cyravik.AdminContract.Common;
using Mono.Unix;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using NHibernate.Cfg;

using log4net;
using System;
using System.Data;

namespace cyravik.DocumentServices
{
	class DatabaseConfiguration
	{
		/// <summary>
		/// Null until the first property read; after that it holds the shared factory.
		/// </summary>
		private static ISessionFactory _globalSessionFactory;

		public static ISessionFactory GlobalDatabaseSessionFactory
		{
			get
			{
				if (_globalSessionFactory == null)
					_globalSessionFactory = CreateSessionFactory();

				return _globalSessionFactory;
			}
		}

		private static ISessionFactory CreateSessionFactory()
		{
			Configuration config = new Configuration();
			// Both supported engines share the connection string and isolation level and differ
			// only in dialect. Any other engine value throws before mappings are loaded.
			if (Program.ProgramSettings.SelectedDatabaseEngine == dvDatabaseEngine.MSSQL)
			{
                config.DataBaseIntegration(x =>
                {
                    x.Dialect<NHibernate.Dialect.MsSql2000Dialect>();
                    x.ConnectionString = Program.ProgramSettings.ConnectionString;
                    // ReadUncommitted lets sessions read rows that other transactions have not yet
                    // committed.
                    x.IsolationLevel = IsolationLevel.ReadUncommitted;
                });
			}
			else if (Program.ProgramSettings.SelectedDatabaseEngine == dvDatabaseEngine.PostgreSQL)
			{
                config.DataBaseIntegration(x =>
                {
                    x.Dialect<NHibernate.Dialect.PostgreSQL82Dialect>();
                    x.ConnectionString = Program.ProgramSettings.ConnectionString;
                    x.IsolationLevel = IsolationLevel.ReadUncommitted;
                });
            }
			else
				throw new ApplicationException("Invalid database configuration");
			
                config.Mappings(m =>
                {
                    // Applied to mapped tables that name no schema of their own.
                    m.DefaultSchema = "dwadmin";
                });
			
			// Mappings are loaded from the "cyravik.Data" assembly, which must be resolvable at
			// runtime.
			config.AddAssembly("cyravik.Data");

			ISessionFactory sessionFactory;
			try
			{
				sessionFactory = config.BuildSessionFactory();
			}
			catch (Exception)
			{
				throw;
			}

			return sessionFactory;
		}

		protected ILog _log = LogManager.GetLogger("cyravik.DocumentServices");
	}
}
