/*
 * Holds one configured field mapping; every member defaults to an empty string rather than null.
 */
namespace cyravik.SystemLink.ODBC
{
    public class ODBCField
    {
        public string InternalName = string.Empty;
        public string ExternalName = string.Empty;
        public string DisplayFields = string.Empty;
        public string DisplayFormat = string.Empty;
        public string Operators = string.Empty;
    }
}
