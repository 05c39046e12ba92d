/*
 * Holds one object type read from the config: connection string, SQL templates, id column, and
 * fields keyed by upper-case internal name. The connectors default to AND and OR when the config
 * omits them.
 */
namespace cyravik.SystemLink.ODBC
{
    public class ODBCObjectType
    {
        public string InternalName = string.Empty;
        public string ExternalName = string.Empty;
        public string IdField = string.Empty;
        public ODBCFieldDictionary Fields = new ODBCFieldDictionary();

        // FieldMapping for SystemLink config
        public string FieldMapping = string.Empty;

        public string ConnectionString = string.Empty;
        public string SqlStatement = string.Empty;
        public string SqlStatementSuffix = string.Empty;

        public string IdWhereClause = string.Empty;
        public string GetResultListAndConnector = "AND";
        public string GetResultListOrConnector = "OR";
    }
}
