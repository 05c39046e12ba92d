using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NHibernate;
using NHibernate.Dialect;
using Npgsql;
using NhConfiguration = NHibernate.Cfg.Configuration;

/// <summary>
/// A fresh PostgreSQL database per test run, given the schema by the server's script file
/// (cyravik.Services/DatabaseScripts/DatabaseScripts.xml) and opened through NHibernate the way
/// 036's DatabaseConfiguration does it. Dropped again at the end.
/// </summary>
public sealed class DatabaseFixture : IDisposable
{
    public const string Language = "de";

    private readonly string _adminConnectionString;
    private readonly string _databaseName;

    public string ConnectionString { get; }
    public NhConfiguration Configuration { get; }
    public ISessionFactory SessionFactory { get; }

    public DatabaseFixture()
    {
        _adminConnectionString = ConfigurationManager.AppSettings["PostgresAdminConnection"];
        _databaseName = "cyravik_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        using (var admin = new NpgsqlConnection(_adminConnectionString))
        {
            admin.Open();
            new NpgsqlCommand("CREATE DATABASE " + _databaseName, admin).ExecuteNonQuery();
        }
        ConnectionString = new NpgsqlConnectionStringBuilder(_adminConnectionString) { Database = _databaseName }.ConnectionString;

        ApplyScripts();

        Configuration = CreateConfiguration(ConnectionString);
        SessionFactory = Configuration.BuildSessionFactory();
    }

    /// <summary>
    /// As 036's DatabaseConfiguration.CreateSessionFactory for PostgreSQL (without its query cache,
    /// whose provider is not part of cyravik.Data).
    /// </summary>
    public static NhConfiguration CreateConfiguration(string connectionString)
    {
        var cfg = new NhConfiguration();
        cfg.DataBaseIntegration(x =>
        {
            x.Dialect<PostgreSQL82Dialect>();
            x.ConnectionString = connectionString;
            x.IsolationLevel = IsolationLevel.ReadUncommitted;
        });
        cfg.Mappings(m => { m.DefaultSchema = "dwadmin"; });
        cfg.AddAssembly("cyravik.Data");
        return cfg;
    }

    /// <summary>
    /// Applies the script file straight to the fresh database (the product's own path, the
    /// maintenance API's UpdateDatabase through DatabaseManager, is tried in Server.Tests): the
    /// PostgreSQL entries for every language and for Language in order of version and position,
    /// without the one that creates the database, then the version and language rows as
    /// ExecuteVersionScriptEntry writes them.
    /// </summary>
    private void ApplyScripts()
    {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatabaseScripts", "DatabaseScripts.xml");
        var entries = XDocument.Load(file).Root.Elements("Script")
            .Where(e => (string)e.Attribute("Engine") == "PostgreSQL_Native")
            .Where(e => (string)e.Attribute("Culture") == "" || (string)e.Attribute("Culture") == Language)
            .Where(e => (string)e.Attribute("NeedsAdministrativeConnection") != "true")
            .OrderBy(e => Version.Parse((string)e.Attribute("Version")))
            .ThenBy(e => (int)e.Attribute("Position"))
            .ToList();

        using (var conn = new NpgsqlConnection(ConnectionString))
        {
            conn.Open();
            foreach (var entry in entries)
            {
                new NpgsqlCommand(entry.Value, conn).ExecuteNonQuery();
            }
            string version = entries.Select(e => (string)e.Attribute("Version")).Last();
            var cmd = new NpgsqlCommand("UPDATE dwadmin.configuration SET \"value\"=@v WHERE UPPER( \"application\" ) = 'DATABASE' AND UPPER( \"section\" ) = 'MODEL' AND UPPER( \"key\" ) = 'VERSION'; " +
                "INSERT INTO dwadmin.configuration SELECT 'Database', 'Model', 'Language', @l, '' WHERE NOT EXISTS (SELECT * FROM dwadmin.configuration WHERE UPPER( \"application\" ) = 'DATABASE' AND UPPER( \"section\" ) = 'MODEL' AND UPPER( \"key\" ) ='LANGUAGE');", conn);
            cmd.Parameters.AddWithValue("v", version);
            cmd.Parameters.AddWithValue("l", Language);
            cmd.ExecuteNonQuery();
        }
    }

    public void Dispose()
    {
        SessionFactory?.Dispose();
        NpgsqlConnection.ClearAllPools();
        using (var admin = new NpgsqlConnection(_adminConnectionString))
        {
            admin.Open();
            new NpgsqlCommand("DROP DATABASE IF EXISTS " + _databaseName, admin).ExecuteNonQuery();
        }
    }
}
