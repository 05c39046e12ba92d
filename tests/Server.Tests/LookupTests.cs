using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Contract.Plugins.SystemLinkPlugin;
using cyravik.Services.Common;
using ServiceStack;
using Xunit;

namespace Server.Tests
{
    [Collection("server")]
    public class LookupTests
    {
        private readonly ServerHost _host;

        public LookupTests(ServerHost host)
        {
            _host = host;
        }

        /// <summary>A CSV lookup configured by the admin answers a query on one of its columns with the matching rows.</summary>
        [Fact]
        public void CsvLookupReturnsMatchingRows()
        {
            string file = Path.Combine(_host.BaseFolder, "customers.csv");
            // Two of the three names, Miller and Millford, must match the query for 'mill'.
            // ConfigureAndQuery expects exactly two rows.
            File.WriteAllText(file, "Number;Name;City\n1001;Miller;Bern\n1002;Smith;Basel\n1003;Millford;Bern\n");

            // A null title column selects the Number/Name/City fields and the 'mill' filter.
            var rows = ConfigureAndQuery("CsvCustomers", "cyravik.Plugins.LookupPlugin.CSV", new List<LookupPluginConfigurationValue>
            {
                Value("File", "S", file),
                Value("DelimiterChar", "S", ";"),
                Value("FileEncoding", "S", "UTF8"),
                new LookupPluginConfigurationValue { FieldName = "FirstLineContainsHeaders", FieldType = "B", FieldValueBool = true },
                Value("IdField", "S", "Number")
            }, null);

            Assert.Equal(new[] { "Miller", "Millford" }, rows.Select(r => r["Name"].ToString()).OrderBy(n => n));
        }

        /// <summary>An ODBC lookup on a PostgreSQL table (unixODBC, DSN-less connection string) answers the same kind of query.</summary>
        [Fact]
        public void OdbcLookupReturnsMatchingRows()
        {
            // Created without a drop, so the test runs once per database.
            _host.Scalar("create table public.lookup_articles (artno varchar(10), title varchar(50), price numeric(8,2))");
            // Exactly two titles contain 'Blue', the value ConfigureAndQuery filters by.
            _host.Scalar("insert into public.lookup_articles values ('A1', 'Blue chair', 40.5), ('A2', 'Red table', 120), ('A3', 'Blue table', 99)");
            // DSN-less: the driver name in braces must match a driver registered with unixODBC.
            string connection = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=" + _host.DatabaseName + ";Uid=cyravik;Pwd=cyravik;";

            var rows = ConfigureAndQuery("OdbcArticles", "cyravik.Plugins.LookupPlugin.ODBC", new List<LookupPluginConfigurationValue>
            {
                Value("ConnectionString", "S", connection),
                Value("SQLStatement", "S", "SELECT artno, title, price FROM public.lookup_articles"),
                Value("SQLCountStatement", "S", "SELECT COUNT(*) FROM public.lookup_articles"),
                Value("SQLAndConnector", "S", "AND"),
                Value("SQLOrConnector", "S", "OR"),
                Value("IdField", "S", "artno")
            }, "title");

            Assert.Equal(new[] { "Blue chair", "Blue table" }, rows.Select(r => r["Title"].ToString()).OrderBy(n => n));
        }

        /// <summary>
        /// 040's ODBC system link, loaded by the server from plugins/ and configured through its
        /// .dll.config (read again when the file changes), answers a query on an external type.
        /// </summary>
        [Fact]
        public void SystemLinkFromThePluginFolderAnswersALookup()
        {
            _host.Scalar("create table public.systemlink_customers (custno varchar(10), custname varchar(50))");
            _host.Scalar("insert into public.systemlink_customers values ('K1', 'Alpine Ltd'), ('K2', 'Baltic AG'), ('K3', 'Alpine Tours')");
            string connection = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=" + _host.DatabaseName + ";Uid=cyravik;Pwd=cyravik;";
            // StaticObjects keeps its plug-in tables in non-public static properties. Reflection
            // reaches the instance the server loaded, the one that rereads the changed file.
            var links = (Dictionary<string, ISystemLink>)typeof(StaticObjects).GetProperty("SystemLinkPluginTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ISystemLink link = links.Values.Single(l => l.GetType().FullName == "cyravik.SystemLink.ODBC.ODBC");
            // The config file sits next to the plug-in assembly, named after it with .dll.config.
            string config = Path.Combine(Path.GetDirectoryName(link.GetType().Assembly.Location), "cyravik.SystemLink.ODBC.dll.config");
            // Kept so finally can write the shipped text back, since other tests read the same
            // file.
            string shipped = File.ReadAllText(config);
            try
            {
                // Inserted right after <objecttypes>, so the shipped object types stay in place.
                File.WriteAllText(config, shipped.Replace("<objecttypes>", "<objecttypes><objecttype name=\"H10Customer\" ext=\"customers\" idfield=\"custno\" connectionString=\"" + connection + "\" sqlStatement=\"SELECT custno, custname FROM public.systemlink_customers WHERE\" idWhereClause=\"custno = '@@Id@@'\"><field name=\"Name\" ext=\"custname\" /></objecttype>"));
                // The type is configured as H10Customer but provided in upper case. A null
                // description or list counts as no types yet while the file is reread.
                ServerHost.WaitFor(() => (link.GetProviderDescription()?.ProvidedTypes ?? new string[0]).Contains("H10CUSTOMER"));

                // Type and field names are passed in upper case, as the plug-in reports them.
                var result = link.GetResultList(new QueryParam { RequestedType = "H10CUSTOMER", QueryDetails = new List<QueryItemParam> { new QueryItemParam { FieldName = "NAME", FieldValue = "Alpine" } } });

                // 'Alpine' must match K1 and K3, and not K2.
                Assert.Equal(new[] { "K1", "K3" }, result.Select(r => r.ExternalReference).OrderBy(r => r));
                Assert.Equal("Alpine Tours", result.Single(r => r.ExternalReference == "K3").ObjectDetails["NAME"]);
            }
            finally
            {
                // The plug-in may still be reading the file after the change; the shipped text goes back once it is done.
                ServerHost.WaitFor(() => { try { File.WriteAllText(config, shipped); return true; } catch (IOException) { return false; } });
            }
        }

        /// <summary>A comment inside the system link's appSettings does not keep its configuration from loading.</summary>
        [Fact]
        public void SystemLinkConfigurationWithACommentInItsSettingsLoads()
        {
            var links = (Dictionary<string, ISystemLink>)typeof(StaticObjects).GetProperty("SystemLinkPluginTypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ISystemLink link = links.Values.Single(l => l.GetType().FullName == "cyravik.SystemLink.ODBC.ODBC");
            string config = Path.Combine(Path.GetDirectoryName(link.GetType().Assembly.Location), "cyravik.SystemLink.ODBC.dll.config");
            string shipped = File.ReadAllText(config);
            try
            {
                // Adds a comment first inside appSettings, plus a type that is only listed and
                // never queried. Its connection string is therefore never used.
                File.WriteAllText(config, shipped.Replace("<appSettings>", "<appSettings><!-- settings of the ODBC system link -->").Replace("<objecttypes>", "<objecttypes><objecttype name=\"H43Supplier\" ext=\"suppliers\" idfield=\"suppno\" connectionString=\"Driver={PostgreSQL Unicode}\" sqlStatement=\"SELECT suppno FROM suppliers WHERE\" idWhereClause=\"suppno = '@@Id@@'\"><field name=\"Name\" ext=\"suppname\" /></objecttype>"));
                ServerHost.WaitFor(() => (link.GetProviderDescription()?.ProvidedTypes ?? new string[0]).Contains("H43SUPPLIER"));

                Assert.Contains("H43SUPPLIER", link.GetProviderDescription().ProvidedTypes);
            }
            finally
            {
                // Written back even if the wait fails, and retried while the file is still locked.
                ServerHost.WaitFor(() => { try { File.WriteAllText(config, shipped); return true; } catch (IOException) { return false; } });
            }
        }

        /// <summary>A query for a lookup name configured nowhere is refused.</summary>
        [Fact]
        public void UnknownLookupIsRefused()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                var refused = Assert.Throws<WebServiceException>(() => client.Send<GetLookupPluginResultSetResponse>(new GetLookupPluginResultSet { SessionGuid = session, LookupName = "NoSuchLookup", PageSize = 10 }));

                // This refusal is told apart by its ErrorCode.
                Assert.Equal("LookupPluginNotFoundException", refused.ErrorCode);
            }
        }

        private IList<Dictionary<string, object>> ConfigureAndQuery(string name, string pluginClass, List<LookupPluginConfigurationValue> values, string titleColumn)
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            using (var client = _host.Client())
            {
                // Without a title column, the field names match the CSV header, so they carry no
                // Ext. The ODBC fields carry their column names as Ext.
                var fields = titleColumn == null
                    ? new List<LookupPluginFieldConfiguration> { Field(1, "Number", null), Field(2, "Name", null), Field(3, "City", null) }
                    : new List<LookupPluginFieldConfiguration> { Field(1, "Artno", "artno"), Field(2, "Title", titleColumn) };
                client.Send<Admin_SetLookupPluginConfigurationResponse>(new Admin_SetLookupPluginConfiguration
                {
                    SessionGuid = session,
                    LookupPluginConfiguration = new dtoLookuppluginconfiguration { Systemreference = 1, Lookuppluginclass = pluginClass, Lookuppluginname = name, Displayname = name, Isactive = 1 },
                    ConfigurationPropertyList = values,
                    FieldConfigurationList = fields
                });

                var configurations = client.Send<Admin_GetLookupPluginConfigurationsResponse>(new Admin_GetLookupPluginConfigurations { SessionGuid = session, RegisteredSystem = 1 });
                // The saved configuration must be listed for system 1 before it is queried.
                Assert.Contains(configurations.ResultList, c => c.Lookuppluginname == name && c.Lookuppluginclass == pluginClass);

                string filterField = titleColumn == null ? "Name" : "Title";
                var result = client.Send<GetLookupPluginResultSetResponse>(new GetLookupPluginResultSet
                {
                    SessionGuid = session,
                    LookupName = name,
                    QueryDetails = new dvExtendedRuleElement { RuleElementType = dvExtendedRuleElementType.Expression, Field = filterField, Operator = "=", Values = new List<string> { titleColumn == null ? "mill" : "Blue" } },
                    PageSize = 10
                });
                // The total must be 2, which fits within the page size of 10.
                Assert.Equal(2, result.TotalItemCount);
                return result.ResultList;
            }
        }

        private static LookupPluginConfigurationValue Value(string name, string type, string value)
        {
            return new LookupPluginConfigurationValue { FieldName = name, FieldType = type, FieldValueString = value };
        }

        private static LookupPluginFieldConfiguration Field(int id, string name, string ext)
        {
            var extended = new List<LookupPluginExtendedFieldConfigurationValue>();
            // Ext is added only when a column is given.
            if (ext != null)
                extended.Add(new LookupPluginExtendedFieldConfigurationValue { FieldName = "Ext", FieldType = "S", FieldValueString = ext });
            // Position follows the id, so fields keep the order they are listed in.
            return new LookupPluginFieldConfiguration { FieldId = id, FieldName = name, FieldType = "S", Position = id, Visible = true, ExtendedConfigurationValues = extended };
        }

        /// <summary>
        /// An internal lookup on folders limited by its query definition to one name hands out that
        /// folder by its id and refuses a folder outside the definition.
        /// </summary>
        [Fact]
        public void InternalLookupByReferenceKeepsToItsQueryDefinition()
        {
            var session = Guid.Parse(_host.LoginAdministrator().Usersession.Sessionguid);
            int permitted, outside;
            using (var client = _host.Client())
            {
                permitted = client.Send<cyravik.Contract.Operations.ObjectFunctions.SetObjectResponse>(new cyravik.Contract.Operations.ObjectFunctions.SetObject { SessionGuid = session, ObjectToSave = new dtoObjects { Name = "Lookup permitted", Objecttype = 4, Parentobject = 0, Systemreference = 1 } }).SavedObject.Objectid;
                outside = client.Send<cyravik.Contract.Operations.ObjectFunctions.SetObjectResponse>(new cyravik.Contract.Operations.ObjectFunctions.SetObject { SessionGuid = session, ObjectToSave = new dtoObjects { Name = "Lookup outside", Objecttype = 4, Parentobject = 0, Systemreference = 1 } }).SavedObject.Objectid;
                client.Send<Admin_SetLookupPluginConfigurationResponse>(new Admin_SetLookupPluginConfiguration
                {
                    SessionGuid = session,
                    LookupPluginConfiguration = new dtoLookuppluginconfiguration { Systemreference = 1, Lookuppluginclass = "cyravik.Plugins.LookupPlugin.Internal", Lookuppluginname = "InternalFolders", Displayname = "InternalFolders", Isactive = 1 },
                    ConfigurationPropertyList = new List<LookupPluginConfigurationValue>
                    {
                        new LookupPluginConfigurationValue { FieldName = "UseDvImportContext", FieldType = "B", FieldValueBool = true },
                        Value("QueryDefinition", "S", "{\"RuleElementType\":\"Expression\",\"Field\":\"obj.Name\",\"Operator\":\"=\",\"Values\":[\"Lookup permitted\"],\"SubItems\":[]}"),
                        new LookupPluginConfigurationValue { FieldName = "Objecttype", FieldType = "N", FieldValueNumeric = 4 }
                    },
                    FieldConfigurationList = new List<LookupPluginFieldConfiguration> { Field(1, "Name", "obj.Name") }
                });
            }
            // The configuration id keys the instance table read below, so it is looked up by the
            // lookup's name.
            int configuration = Convert.ToInt32(_host.Scalar("select configurationid from dwadmin.lookuppluginconfiguration where lookuppluginname = 'InternalFolders'"));
            // The instance for this id must already exist after the configuration was set;
            // otherwise the indexer throws.
            var instances = (System.Collections.Concurrent.ConcurrentDictionary<int, ILookupPlugin>)typeof(StaticObjects).GetProperty("LookupPluginInstances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            Assert.Equal(permitted, Convert.ToInt32(instances[configuration].GetObjectByReference(permitted.ToString(), null)["obj.Objectid"]));
            // Only the message text is fixed, not the exception type. ToString includes inner
            // exceptions, so the text may sit in any of them.
            var refused = Assert.ThrowsAny<Exception>(() => instances[configuration].GetObjectByReference(outside.ToString(), null));
            Assert.Contains("Object is not available in this lookup.", refused.ToString());
        }
    }
}
