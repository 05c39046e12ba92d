using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Xml.Linq;
using cyravik.Contract.Configuration.AutoProfiler;
using Xunit;

namespace AutoProfiler.Tests
{
    public class DataLookupTests
    {
        // PostgreSQL on loopback through Debian's psqlODBC driver (role cyravik, as .ci/run sets it up).
        private const string Server = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Uid=cyravik;Pwd=cyravik;";

        private static void Execute(string database, string sql)
        {
            using (var con = new OdbcConnection(Server + "Database=" + database + ";"))
            {
                con.Open();
                using (var cmd = new OdbcCommand(sql, con))
                    cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void OdbcLookupFillsAFieldFromADatabaseTable()
        {
            // Twelve lowercase hex characters keep the name a valid unquoted PostgreSQL identifier
            // and unique per run.
            string db = "cyravik_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The new database cannot be created from inside itself, so this connects to the
            // postgres maintenance database.
            Execute("postgres", "CREATE DATABASE " + db);
            try
            {
                Execute(db, "CREATE TABLE customers (no integer PRIMARY KEY, name varchar(50))");
                Execute(db, "INSERT INTO customers (no, name) VALUES (4711, 'Acme Ltd')");

                using (var host = new AutoProfilerHost())
                {
                    File.WriteAllText(Path.Combine(host.Folder("in"), "INV_4711_2024.pdf"), "%PDF-1.4 test");
                    var ap = host.Profile("lookup", @"^INV_(?<CUSTNO>\d+)_(?<YEAR>\d{4})\.pdf$", "<object type=\"Invoice\" Customer=\"@@CUSTOMER@@\" />");
                    ap.ProfilerMode = AutoProfilerSettings.ProfilerOperationMode.ParseFilename;
                    ap.DataLookups = new List<DataLookupSettings>
                    {
                        new DataLookupSettings
                        {
                            Name = "customer", Enabled = true, DataLookupType = DataLookupSettings.AutoProfilerDataLookupType.PerDocument,
                            ConnectionString = Server + "Database=" + db + ";",
                            DataFetchStatement = "SELECT name AS customer FROM customers WHERE no = @@CUSTNO@@"
                        }
                    };

                    host.RunCycle(ap);

                    XElement obj = XDocument.Parse(host.DvImport()).Root.Element("data").Element("object");
                    Assert.Equal("Acme Ltd", (string)obj.Attribute("Customer"));
                }
            }
            finally
            {
                // FORCE ends any sessions the profiler left open, which would otherwise block the
                // drop.
                Execute("postgres", "DROP DATABASE IF EXISTS " + db + " WITH (FORCE)");
            }
        }
    }
}
