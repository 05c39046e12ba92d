/*
 * Builds SQL text for an ODBC data source from configured statements, a static filter, the rule
 * tree in the request, sort conditions and paging settings. Each query runs on a new
 * OdbcConnection, and every result row becomes a dictionary keyed by the standard Id key and the
 * configured field names. Init must run first because the query, column and field-lookup code
 * reads the stored field configuration and display name without null checks. LookupPluginHost must
 * also be set, since logging and every error path go through it. Search values and the external
 * reference are written into the SQL text itself, after quote stripping, quote doubling or numeric
 * parsing, rather than passed as command parameters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using ServiceStack;

namespace cyravik.Plugins.LookupPlugin.ODBC
{

    // The five extended field values declared here are looked up by name, ignoring case, in each
    // field's ExtendedConfigurationValues. Ext is read in GetFieldWhereClause and GetFieldValue,
    // Disp and Format in GetFieldValue, Operators in GetOperatorExpression and Sort in
    // GetSqlOrderClause. Ext, Disp and Format are marked required, yet the lookup code still
    // checks for each of them being missing.
    [LookupPluginInfo(
        LookupPluginClass = "cyravik.Plugins.LookupPlugin.ODBC",
        LookupPluginName = "ODBC",
        LookupPluginDescription = "Provides odbc lookup functionality"
    )]
    [LookupPluginExtendedFieldConfigurationValue(
         FieldId = 1,
         FieldName = "Ext",
         FieldDescription = "External field name used in queries",
         FieldPrompt = "Ext",
         FieldType = "S",
         Position = 0,
         Required = true,
         Visible = true)]
    [LookupPluginExtendedFieldConfigurationValue(
         FieldId = 2,
         FieldName = "Disp",
         FieldDescription = "Fields used to display value",
         FieldPrompt = "Disp",
         FieldType = "S",
         Position = 1,
         Required = true,
         Visible = true)]
    [LookupPluginExtendedFieldConfigurationValue(
         FieldId = 3,
         FieldName = "Format",
         FieldDescription = "Format for display fields",
         FieldPrompt = "Format",
         FieldType = "S",
         Position = 2,
         Required = true,
         Visible = true)]
    [LookupPluginExtendedFieldConfigurationValue(
         FieldId = 4,
         FieldName = "Operators",
         FieldDescription = "Operator set used for query",
         FieldPrompt = "Operators",
         FieldType = "S",
         Position = 3,
         Required = false,
         Visible = true)]
    [LookupPluginExtendedFieldConfigurationValue(
         FieldId = 5,
         FieldName = "Sort",
         FieldDescription = "Field used for sorting",
         FieldPrompt = "Sort",
         FieldType = "S",
         Position = 3,
         Required = false,
         Visible = true)]
    internal class InternalLookupPlugin : ILookupPlugin
    {

        // Only the private Log helper reads this flag. The DebugFormat calls in
        // GetOperatorExpression and the error logging go straight to the host log at their own
        // levels.
        [LookupPluginConfigurationValue(
            FieldId = 1,
            FieldName = "Debug",
            FieldDescription = "Outputs Debug Information",
            FieldPrompt = "Debug",
            FieldType = "B",
            Position = 0,
            Required = false,
            Visible = true)]
        public bool Debug { get; set; }

        // Applied in GetFieldWhereClause after quote stripping and "*" replacement. Only the
        // search value is upper-cased; column names and operator templates are used as configured.
        // Example: "smith*" becomes "SMITH%".
        [LookupPluginConfigurationValue(
            FieldId = 2,
            FieldName = "QueryToUpper",
            FieldDescription = "By activating this all queries are case insensitive",
            FieldPrompt = "QueryToUpper",
            FieldType = "B",
            Position = 1,
            Required = false,
            Visible = true)]
        public bool QueryToUpper { get; set; }

        // Read only by GetObjectByReference, which replaces @@ExternalReference@@ ignoring case.
        // Whether the placeholder stands inside single quotes decides if the reference goes in as
        // quoted text or must parse as a number. So "id=@@ExternalReference@@" needs numeric
        // references, while "code='@@ExternalReference@@'" takes any text.
        [LookupPluginConfigurationValue(
            FieldId = 3,
            FieldName = "IdWhereClause",
            FieldDescription = "Expression used to select exactly one record. Example:id=@@ExternalReference@@",
            FieldPrompt = "IdWhereClause",
            FieldType = "S",
            Position = 2,
            Required = false,
            Visible = true)]
        public string IdWhereClause { get; set; }

        // Passed unchanged to a new OdbcConnection in each of the three query methods; nothing is
        // cached between calls.
        [LookupPluginConfigurationValue(
            FieldId = 4,
            FieldName = "ConnectionString",
            FieldDescription = "Connection to database. Example: Driver={SQL Server Native Client 11.0};Server=dbserver.example;Database=DV20ODBC;Trusted_Connection=yes;",
            FieldPrompt = "ConnectionString",
            FieldType = "S",
            Position = 3,
            Required = false,
            Visible = true)]
        public string ConnectionString { get; set; }

        // WHERE, ORDER BY and paging text are appended after a single space, so the statement must
        // end where a WHERE clause may follow. Any @@OFFSET@@ or @@PAGESIZE@@ in it both turns on
        // native paging and is replaced with numbers before the query runs. When SQLPaging is
        // empty, HasPagingParameters calls IndexOf on this value, so it must not be null then.
        [LookupPluginConfigurationValue(
            FieldId = 5,
            FieldName = "SQLStatement",
            FieldDescription = "Plain select statement for result set without WHERE, ORDER BY, OFFSET, LIMIT clauses. Example: SELECT * FROM ADDRESS",
            FieldPrompt = "SQLStatement",
            FieldType = "S",
            Position = 4,
            Required = false,
            Visible = true)]
        public string SQLStatement { get; set; }

        // Placed between the sub-clauses of every group whose type is not OR in GetSqlWhereClause,
        // with a single space on each side.
        [LookupPluginConfigurationValue(
            FieldId = 6,
            FieldName = "SQLAndConnector",
            FieldDescription = "AND operator used to connect two SQL expressions in WHERE clause. Should be AND in the most cases.",
            FieldPrompt = "SQLAndConnector",
            FieldType = "S",
            Position = 5,
            Required = false,
            Visible = true)]
        public string SQLAndConnector { get; set; }

        // Joins the sub-clauses of OR groups. It also joins the per-column conditions built when
        // one field's Ext lists several columns.
        [LookupPluginConfigurationValue(
            FieldId = 7,
            FieldName = "SQLOrConnector",
            FieldDescription = "OR operator used to connect two SQL expressions in WHERE clause. Should be OR in the most cases.",
            FieldPrompt = "SQLOrConnector",
            FieldType = "S",
            Position = 6,
            Required = false,
            Visible = true)]
        public string SQLOrConnector { get; set; }

        // When false, every "*" in a search value becomes "%" before it is inserted; when true,
        // the "*" stays in the SQL text. Example: with it off, "12*" in an unquoted numeric
        // template becomes "12" because the "%" is then dropped; with it on, "12*" fails the
        // numeric parse and throws.
        [LookupPluginConfigurationValue(
            FieldId = 8,
            FieldName = "SkipReplacingJokerChars",
            FieldDescription = "By activating this all queries are case insensitive",
            FieldPrompt = "SkipReplacingJokerChars",
            FieldType = "B",
            Position = 7,
            Required = false,
            Visible = true)]
        public bool SkipReplacingJokerChars { get; set; }

        // Each returned row must hold a non-NULL value in this column, because NULL columns are
        // left out of the row dictionary and a missing key throws. It is matched upper-cased
        // against upper-cased column names, so "Id" and "ID" both find a column named "id".
        [LookupPluginConfigurationValue(
            FieldId = 9,
            FieldName = "IdField",
            FieldDescription = "Database field which is unique for each row to identify the record. Example:id",
            FieldPrompt = "IdField",
            FieldType = "S",
            Position = 8,
            Required = false,
            Visible = true)]
        public string IdField { get; set; }

        // Used only by GetTotalItemCount. It is followed by a space and the same static and rule
        // filters as the select, but no ORDER BY or paging. Its scalar must be something
        // Convert.ToInt32 accepts.
        [LookupPluginConfigurationValue(
            FieldId = 10,
            FieldName = "SQLCountStatement",
            FieldDescription = "SQL statement used to count all records. Has to yield a scalar. Example: SELECT COUNT(*) FROM ADDRESS",
            FieldPrompt = "SQLCountStatement",
            FieldType = "S",
            Position = 9,
            Required = false,
            Visible = true)]
        public string SQLCountStatement { get; set; }

        // Inserted verbatim after "WHERE" and not bracketed by the code. When a rule clause or id
        // clause follows, SQLStaticFilterConnector goes between them, so a filter containing OR
        // keeps its own precedence only if it carries brackets, as the example does.
        [LookupPluginConfigurationValue(
            FieldId = 11,
            FieldName = "SQLStaticFilter",
            FieldDescription = "Filter which is applied before the dynamic one. Example:(addresstype='company' AND tenant=1)",
            FieldPrompt = "SQLStaticFilter",
            FieldType = "S",
            Position = 10,
            Required = false,
            Visible = true)]
        public string SQLStaticFilter { get; set; }

        // Written into the SQL only when a static filter is set and a second clause follows it.
        [LookupPluginConfigurationValue(
            FieldId = 12,
            FieldName = "SQLStaticFilterConnector",
            FieldDescription = "Operator used to connect the static filter with the dynamic filter in where clause. Should be AND in the most cases.",
            FieldPrompt = "SQLStaticFilterConnector",
            FieldType = "S",
            Position = 11,
            Required = false,
            Visible = true)]
        public string SQLStaticFilterConnector { get; set; }

        // Written after " ORDER BY " only when no requested sort condition produced a column, so
        // requested sorting replaces it rather than extending it.
        [LookupPluginConfigurationValue(
            FieldId = 13,
            FieldName = "SQLBlankOrder",
            FieldDescription = "Order which is applied if no other order is set. Is needed by MS SQL paging. Examples: id ASC,description DESC,name",
            FieldPrompt = "SQLBlankOrder",
            FieldType = "S",
            Position = 12,
            Required = false,
            Visible = true)]
        public string SQLBlankOrder { get; set; }

        // Appended after the ORDER BY part. @@OFFSET@@ is set to PageNumber times PageSize and
        // @@PAGESIZE@@ to PageSize. Example: page 3 with size 20 and "LIMIT @@PAGESIZE@@ OFFSET
        // @@OFFSET@@" gives "LIMIT 20 OFFSET 60".
        [LookupPluginConfigurationValue(
            FieldId = 14,
            FieldName = "SQLPaging",
            FieldDescription = "Use @@OFFSET@@ and @@PAGESIZE@@ or leave empty to emulate paging (much slower). Examples: (> MSSQL Server 2012) OFFSET @@OFFSET@@ ROWS FETCH NEXT @@PAGESIZE@@ ROWS ONLY,(PostgreSQL, MySQL) LIMIT @@PAGESIZE@@ OFFSET @@OFFSET@@",
            FieldPrompt = "SQLPaging",
            FieldType = "S",
            Position = 13,
            Required = false,
            Visible = true)]
        public string SQLPaging { get; set; }

        // Field configuration set by Init. Its Fields list drives the returned columns, the
        // per-row value mapping, the sort lookup by field id and the filter lookup by field name.
        private LookupPluginConfig _config;
        // Only Displayname is read from it, in error and debug messages.
        private dtoLookuppluginconfiguration _dtoConfig;

        // Stores both configurations for later calls without checking them; no connection is
        // opened here.
        public void Init(
            LookupPluginConfig config,
            dtoLookuppluginconfiguration dtoConfig)
        {
            this._config = config;
            this._dtoConfig = dtoConfig;
        }

        // Nothing to release, since every query method opens and disposes its own connection
        // within the call.
        public void UnInit()
        {
        }

        // Set by the host. Log and every error path call LookupPluginHost.Log, so it must be
        // assigned before any query method runs.
        public ILookupPluginHost LookupPluginHost { get; set; }

        // Counts matching rows using SQLCountStatement plus the static and dynamic filters.
        // Sorting and paging are not applied.
        public int GetTotalItemCount(GetLookupPluginResultSet request, object activeUserSession = null)
        {
            int totalResultCount = 0;
            bool emulatePaging = SQLPaging.IsNullOrEmpty();

            Log("Running lookup plugin GetTotalItemCount");
            dvExtendedRuleElement qd = request.QueryDetails;
            List<dvLookupSort> sorting = request.ResultSortConditions;

            // The count statement comes first, followed by a space so that "WHERE" does not run
            // into it.
            StringBuilder sbSqlCommand = new StringBuilder();
            sbSqlCommand.Append(SQLCountStatement);
            sbSqlCommand.Append(" ");

            //static filter
            if (!SQLStaticFilter.IsNullOrEmpty())
            {
                // The static filter is written first and without brackets; the rule clause below
                // is appended after it.
                sbSqlCommand.Append("WHERE");
                sbSqlCommand.Append(" ");
                sbSqlCommand.Append(SQLStaticFilter);
            }
            //formulate filter
            if (qd != null)
            {
                // The static filter and the rule filter are joined with SQLStaticFilterConnector.
                // "WHERE" is emitted only once whichever is present.
                if (SQLStaticFilter.IsNullOrEmpty())
                {
                    sbSqlCommand.Append("WHERE");
                    sbSqlCommand.Append(" ");
                }
                else
                {
                    sbSqlCommand.Append(" ");
                    sbSqlCommand.Append(SQLStaticFilterConnector);
                    sbSqlCommand.Append(" ");
                }
                // This call runs before the try block. Errors from building the filter, such as an
                // unknown field name or a non-numeric value, therefore reach the caller without
                // being wrapped by this method.
                sbSqlCommand.Append(GetSqlWhereClause(qd));
            }
            
            // The connection is created before the try so that the finally block can close and
            // dispose it even when Open fails.
            OdbcConnection conn = new OdbcConnection(ConnectionString);
            OdbcDataReader rd = null;
            try
            {
                Log("Trying to open connection to database...");
                conn.Open();
                Log("Connection open!");
                Log("Execute count statement: " + sbSqlCommand.ToString());

                // The whole statement, filter values included, goes into the command text; no
                // parameters are added.
                OdbcCommand cmd = new OdbcCommand(sbSqlCommand.ToString(), conn);

                // Convert.ToInt32 maps a DBNull or null scalar to 0 and throws if the count does
                // not fit in an int.
                totalResultCount = Convert.ToInt32(cmd.ExecuteScalar());
                Log(String.Format("Statement executed. Found {0} results...", totalResultCount));

            }
            catch (Exception ex)
            {
                // Any failure inside the try is logged with its full exception and rethrown
                // wrapped, keeping the original as InnerException.
                LookupPluginHost.Log.ErrorFormat("Error in GetLookupPluginResultSet: {0}", ex);
                throw new OdbcLookupPluginException("Error in GetLookupPluginResultSet", ex);
            }
            finally
            {
                // The reader is closed before the connection, and both are disposed even after an
                // exception.
                if (rd != null)
                {
                    if (!rd.IsClosed)
                        rd.Close();
                    rd.Dispose();
                }
                // conn cannot be null here because it was created before the try, so Close and
                // Dispose run on every exit from the try.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return totalResultCount;
        }

        // Returns one page of rows. Each row holds the standard Id key, taken from IdField, and
        // one entry per configured field converted by GetTypedFieldValue. The statement is
        // SQLStatement, then the filters, then ORDER BY, then native paging text when available.
        // An empty list comes back when nothing matches or the page lies beyond the last row.
        public IList<Dictionary<string, object>> GetLookupPluginResultSet(GetLookupPluginResultSet request, object activeUserSession = null)
        {
            IList<Dictionary<string, object>> result = null;

            Log("Running lookup plugin GetLookupPluginResultSet");
            int currentRow = 0;
            // The flag also decides below whether SQLPaging is appended and whether the read loop
            // counts and skips rows.
            bool emulatePaging = !HasPagingParameters();
            // The offset is a zero-based page number times the page size. Example: page 2 with
            // size 25 gives 50. Emulated paging skips the first offset rows and returns the next
            // PageSize rows.
            int offset = request.PageNumber * request.PageSize;
            dvExtendedRuleElement qd = request.QueryDetails;
            List<dvLookupSort> sorting = request.ResultSortConditions;

            StringBuilder sbSqlCommand = new StringBuilder();

            // Placeholders in the select itself are filled before anything is appended, so they
            // may sit anywhere in it.
            string selectsql = ReplacePagingVariables(SQLStatement, offset, request.PageSize);
            sbSqlCommand.Append(selectsql);
            sbSqlCommand.Append(" ");

            //static filter
            if (!SQLStaticFilter.IsNullOrEmpty())
            {
                sbSqlCommand.Append("WHERE");
                sbSqlCommand.Append(" ");
                sbSqlCommand.Append(SQLStaticFilter);
            }
            //formulate filter
            if (qd != null)
            {
                // Same WHERE and connector logic as in GetTotalItemCount, so the count and the
                // page are filtered alike.
                if (SQLStaticFilter.IsNullOrEmpty())
                {
                    sbSqlCommand.Append("WHERE");
                    sbSqlCommand.Append(" ");
                }
                else
                {
                    sbSqlCommand.Append(" ");
                    sbSqlCommand.Append(SQLStaticFilterConnector);
                    sbSqlCommand.Append(" ");
                }
                // As in the count method, errors from building the filter occur before the try
                // block and are not wrapped by this method.
                sbSqlCommand.Append(GetSqlWhereClause(qd));
            }
            //Sorting
            sbSqlCommand.Append(GetSqlOrderClause(sorting));

            //Pagging
            if (!emulatePaging)
            {
                // This also runs when native paging was chosen only because SQLStatement holds
                // placeholders; an empty or null SQLPaging then adds only a space.
                String pagingsql = ReplacePagingVariables(SQLPaging, offset, request.PageSize);
                sbSqlCommand.Append(" " + pagingsql);
            }

            // Created before the query, so callers get an empty list rather than null when no row
            // qualifies.
            result = new List<Dictionary<string, object>>();


            OdbcConnection conn = new OdbcConnection(ConnectionString);
            OdbcDataReader rd = null;
            try
            {
                Log("Trying to open connection to database...");
                conn.Open();
                Log("Connection open!");
                Log("Execute statement: " + sbSqlCommand.ToString());
                if (emulatePaging)
                {
                    Log("Emulating Paging. Request may be slow...");
                }
                
                OdbcCommand cmd = new OdbcCommand(sbSqlCommand.ToString(), conn);

                // The reader delivers rows one at a time, so with emulated paging the loop stops
                // reading once the page is complete.
                rd = cmd.ExecuteReader();
                Log("Statement executed. Reading results...");
                // The emulatePaging test must come after rd.Read(), and currentRow is incremented
                // only under emulation. This skips the first offset rows and stops the loop after
                // offset plus PageSize rows. Without emulation every row returned by the database
                // is read.
                while (rd.Read() && (!emulatePaging ||(emulatePaging && (currentRow++) < offset + request.PageSize)))
                {
                    // Example with offset 50 and size 25: rows 1 to 50 pass the loop test and
                    // leave currentRow at 1 to 50, so they are skipped. Rows 51 to 75 are kept. On
                    // row 76 the test compares 75 < 75 and the loop ends after that one extra
                    // Read.
                    if (emulatePaging && currentRow <= offset)
                        continue;
                    // Columns whose names differ only in case collapse into one key, with the
                    // later column winning.
                    Dictionary<string, object> dictOdbcFields = new Dictionary<string, object>();
                    for (int i = 0; i < rd.VisibleFieldCount; i++)
                    {
                        // NULL columns are left out of the dictionary, so a later lookup of them
                        // yields an empty string. Keys are upper-cased so column lookups ignore
                        // case.
                        if (rd.GetValue(i) == DBNull.Value)
                        {
                            //skip
                        }
                        else
                            dictOdbcFields[rd.GetName(i).ToUpper()] = rd.GetValue(i);
                    }

                    // A fresh dictionary per row. Only the Id entry and the configured fields go
                    // into it, so columns that no field refers to are dropped.
                    Dictionary<string, object> newRow = new Dictionary<string, object>();

                    // Every row must expose IdField. Its value is stored under the standard Id key
                    // before the configured fields, so a configured field with that same name
                    // overwrites it.
                    if (!dictOdbcFields.ContainsKey(IdField.ToUpper()))
                    {
                        String exc = string.Format("Lookup plugin {0} does not contain ID field. Please include the ID field into the SQL statement and try again!", _dtoConfig.Displayname);
                        // The exception thrown here is caught by the outer catch below and wrapped
                        // a second time.
                        LookupPluginHost.Log.Error(exc);
                        throw new OdbcLookupPluginException(exc);
                    }

                    // The Id value keeps whatever type the ODBC driver returned; no conversion is
                    // applied.
                    newRow[dvStandardField.Object_ID.GetStringValue()] = dictOdbcFields[IdField.ToUpper()];

                    // Any conversion failure stops the whole result set; no partial list is
                    // returned.
                    foreach (LookupPluginFieldConfiguration objField in _config.Fields)
                    {
                        try
                        {
                            newRow[objField.FieldName] = GetTypedFieldValue(objField, dictOdbcFields);
                        }
                        catch (Exception ex)
                        {
                            LookupPluginHost.Log.ErrorFormat("Error in GetLookupPluginResultSet while parsing values into field: {1}[{2}] Details:{0}", ex, objField.FieldName, objField.FieldType);
                            // This wrapped exception is wrapped again by the outer catch, so the
                            // field name and type sit in the first InnerException.
                            throw new OdbcLookupPluginException(
                                String.Format(
                                    "Error in GetLookupPluginResultSet while parsing values into field {0}[{1}] Details:",
                                    objField.FieldName, objField.FieldType), ex);
                        }
                    }
                    result.Add(newRow);
                }

            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the id and field errors above, leaves
                // the method as an OdbcLookupPluginException with this message.
                LookupPluginHost.Log.ErrorFormat("Error in GetLookupPluginResultSet: {0}", ex);
                throw new OdbcLookupPluginException("Error in GetLookupPluginResultSet", ex);
            }
            finally
            {
                if (rd != null)
                {
                    if (!rd.IsClosed)
                        rd.Close();
                    rd.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return result;
        }

        // Returns the single row matched by IdWhereClause, or null when no row matches. Rows after
        // the first are ignored. The WHERE clause is always emitted, so IdWhereClause must be
        // non-empty.
        public Dictionary<string, object> GetObjectByReference(string externalReference, object activeUserSession = null)
        {
            // Stays null unless a row is read, which is how callers learn that no record matched.
            Dictionary<string, object> result = null;

            StringBuilder sbSqlCommand = new StringBuilder();

            int currentRow = 0;
            int pageNumber = 0;
            int pageSize = 25;

            // Any paging placeholders in the statement are filled with offset 0 and page size 25.
            // The pageNumber variable is passed as the offset.
            string selectsql = ReplacePagingVariables(SQLStatement, pageNumber, pageSize);
            sbSqlCommand.Append(selectsql);
            sbSqlCommand.Append(" ");
            sbSqlCommand.Append("WHERE");
            sbSqlCommand.Append(" ");
            // The static filter precedes the id clause and is joined to it with
            // SQLStaticFilterConnector.
            if (!SQLStaticFilter.IsNullOrEmpty())
            {
                sbSqlCommand.Append(SQLStaticFilter);
                sbSqlCommand.Append(" ");
                sbSqlCommand.Append(SQLStaticFilterConnector);
                sbSqlCommand.Append(" ");
            }
            // Doubling single quotes lets the reference sit inside a quoted literal. Example:
            // "O'Neil" becomes "O''Neil", giving code='O''Neil'. A null reference stays null.
            string reference = externalReference?.Replace("'", "''");
            // When the placeholder stands outside single quotes in IdWhereClause, the reference is
            // inserted as a bare literal, so it must parse as an invariant-culture number.
            // Example: "1.50" becomes "1.50", "1e3" becomes "1000", and "12a" is rejected with an
            // exception.
            if (reference != null && HasUnquotedPlaceholder(this.IdWhereClause, "@@ExternalReference@@", StringComparison.OrdinalIgnoreCase))
            {
                decimal numericReference;
                // NumberStyles.Float accepts surrounding whitespace, a sign, a decimal point and
                // an exponent, but not thousands separators, so "1,000" is rejected.
                if (!decimal.TryParse(reference, NumberStyles.Float, CultureInfo.InvariantCulture, out numericReference))
                {
                    throw new OdbcLookupPluginException("cyravik.SystemLink.ODBC: Non-numeric reference for numeric id expression!");
                }
                // Formatting the parsed decimal leaves only digits, a sign and a point in the SQL.
                // Example: " 42 " becomes "42".
                reference = numericReference.ToString(CultureInfo.InvariantCulture);
            }
            // The reference is substituted as a regex replacement string, so each "$" is doubled
            // to keep it literal; single quotes were already doubled for SQL string literals. A
            // null reference makes Regex.Replace throw.
            String wpsql = Regex.Replace(this.IdWhereClause, @"@@ExternalReference@@", reference?.Replace("$", "$$"), RegexOptions.IgnoreCase);
            // With no static filter, the id clause alone follows WHERE.
            sbSqlCommand.Append(wpsql);

            OdbcConnection conn = new OdbcConnection(ConnectionString);
            OdbcDataReader rd = null;
            try
            {
                Log("Trying to open connection to database...");
                conn.Open();
                Log("Connection open!");
                Log("Execute statement: " + sbSqlCommand.ToString());
                OdbcCommand cmd = new OdbcCommand(sbSqlCommand.ToString(), conn);

                rd = cmd.ExecuteReader();
                Log("Statement executed. Reading results...");


                // Only the first row is mapped even if the clause matches several; which row comes
                // first is up to the database.
                if (rd.Read())
                {
                    Dictionary<string, object> dictOdbcFields = new Dictionary<string, object>();
                    // Same NULL skipping and upper-casing as in GetLookupPluginResultSet, so
                    // fields map identically in both methods.
                    for (int i = 0; i < rd.VisibleFieldCount; i++)
                    {
                        if (rd.GetValue(i) == DBNull.Value)
                        {
                            //skip
                        }
                        else
                            dictOdbcFields[rd.GetName(i).ToUpper()] = rd.GetValue(i);
                    }

                    result = new Dictionary<string, object>();

                    // A row without the IdField column, or with NULL in it, throws here and is
                    // wrapped again by the outer catch.
                    if (!dictOdbcFields.ContainsKey(IdField.ToUpper()))
                    {
                        String exc = string.Format("Lookup plugin {0} does not contain ID field. Please include the ID field into the SQL statement and try again!", _dtoConfig.Displayname);
                        LookupPluginHost.Log.Error(exc);
                        throw new OdbcLookupPluginException(exc);
                    }

                    result[dvStandardField.Object_ID.GetStringValue()] = dictOdbcFields[IdField.ToUpper()];

                    foreach (LookupPluginFieldConfiguration objField in _config.Fields)
                    {
                        try
                        {
                            result[objField.FieldName] = GetTypedFieldValue(objField, dictOdbcFields);
                        }
                        catch (Exception ex)
                        {
                            LookupPluginHost.Log.ErrorFormat("Error in GetObjectByReference while parsing values into field: {1}[{2}] Details:{0}", ex, objField.FieldName, objField.FieldType);
                            throw new OdbcLookupPluginException(
                                String.Format(
                                    "Error in GetObjectByReference while parsing values into field {0}[{1}] Details:",
                                    objField.FieldName, objField.FieldType), ex);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from building the id clause, such as a non-numeric reference or a null
                // reference reaching Regex.Replace, occur before the try and are not wrapped here.
                LookupPluginHost.Log.ErrorFormat("Error in GetObjectByReference: {0}", ex);
                throw new OdbcLookupPluginException("Error in GetObjectByReference", ex);
            }
            finally
            {
                if (rd != null)
                {
                    if (!rd.IsClosed)
                        rd.Close();
                    rd.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return result;
        }

        // Describes the configured fields as column properties ordered by Position, without
        // touching the database. OrderBy is stable, so fields with equal positions keep their
        // configuration order. Only metadata is copied; no field values are set.
        public IList<dvObjectProperty> GetColumnData()
        {
            IList<dvObjectProperty> result = new List<dvObjectProperty>();
            foreach (var f in _config.Fields.OrderBy(x => x.Position))
            {
                result.Add(new dvObjectProperty
                {
                    FieldId = f.FieldId,
                    FieldName = f.FieldName,
                    FieldType = f.FieldType,
                    FieldPrompt = f.FieldPrompt,
                    Position = f.Position,
                    Visible = f.Visible
                });
            }
            return result;
        }

        // With Debug on, messages go to the debug log level, otherwise to info. The generated SQL
        // is therefore logged at one of the two levels either way.
        private void Log(string message)
        {
            // LookupPluginHost is used without a null check, so logging throws if the host was
            // never set.
            if (Debug)
            {
                LookupPluginHost.Log.Debug(message);
            }
            else
            {
                LookupPluginHost.Log.Info(message);
            }
        }

        // Native paging is used when SQLPaging is set or when SQLStatement itself contains
        // @@OFFSET@@ or @@PAGESIZE@@. Otherwise all rows are read and truncated on the client.
        private bool HasPagingParameters()
        {
            bool hasParameters = false;
            // SQLPaging is tested first. SQLStatement is examined only when SQLPaging is empty,
            // and IndexOf then throws if it is null.
            if (!String.IsNullOrEmpty(SQLPaging))
                hasParameters = true;
            else if (SQLStatement.IndexOf("@@OFFSET@@", StringComparison.OrdinalIgnoreCase) >= 0 || SQLStatement.IndexOf("@@PAGESIZE@@", StringComparison.OrdinalIgnoreCase) >= 0)
                hasParameters = true;
            return hasParameters;
        }

        // Replaces @@OFFSET@@ and @@PAGESIZE@@ case-insensitively. A null or placeholder-free
        // input is returned unchanged.
        private string ReplacePagingVariables(string sqlStatementPart, int offset, int pageSize)
        {
            string newString = sqlStatementPart;
            // Example: "LIMIT @@PAGESIZE@@ OFFSET @@OFFSET@@" with offset 50 and page size 25
            // becomes "LIMIT 25 OFFSET 50". Mixed case such as "@@offset@@" is replaced too.
            if (!String.IsNullOrEmpty(newString) && (newString.IndexOf("@@OFFSET@@", StringComparison.OrdinalIgnoreCase) >= 0 || newString.IndexOf("@@PAGESIZE@@", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                newString = sqlStatementPart;
                // The replacement strings are plain integers, so they need no regex escaping.
                newString = Regex.Replace(newString, @"@@OFFSET@@", offset.ToString(), RegexOptions.IgnoreCase);
                newString = Regex.Replace(newString, @"@@PAGESIZE@@", pageSize.ToString(), RegexOptions.IgnoreCase);
            }
            return newString;
        }

        // Builds " ORDER BY ..." from the requested sort conditions, using each field's "Sort"
        // extended value as the column. Conditions with NoSorting, an unknown field id or no Sort
        // value are skipped and only logged. When nothing remains, SQLBlankOrder is used. The
        // result is empty only when SQLBlankOrder is also empty.
        private string GetSqlOrderClause(List<dvLookupSort> sorting)
        {
            StringBuilder sbOrder = new StringBuilder();
            // A null or empty list goes straight to the SQLBlankOrder fallback.
            if (!sorting.IsNullOrEmpty())
            {
                for (int i = 0; i < sorting.Count; i++)
                {
                    dvLookupSort so = sorting[i];
                    if (so.SortOrder != dvSortOrder.NoOrder)
                    {
                        // Sort conditions refer to fields by FieldId, and the first configured
                        // field with that id is used.
                        LookupPluginFieldConfiguration lpfc = _config.Fields.FirstOrDefault(f => f.FieldId == so.FieldId);
                        if (lpfc != null)
                        {
                            LookupPluginExtendedFieldConfigurationValue extSortField = lpfc.ExtendedConfigurationValues.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase("SORT"));
                            string sortFieldName = null;
                            if (extSortField != null)
                            {
                                sortFieldName = extSortField.FieldValueString;
                                if (!String.IsNullOrEmpty(sortFieldName))
                                {
                                    sbOrder.Append(sortFieldName);
                                    sbOrder.Append(" ");
                                    // Any order other than Asc and NoOrder is written as DESC.
                                    if (so.SortOrder == dvSortOrder.Asc)
                                    {
                                        sbOrder.Append("ASC");
                                    }
                                    else
                                    {
                                        sbOrder.Append("DESC");
                                    }
                                    // Example: name ascending with Sort "lastname" and city
                                    // descending with Sort "town" give "lastname ASC,town DESC,".
                                    // After the trailing comma is removed, the result is " ORDER
                                    // BY lastname ASC,town DESC".
                                    sbOrder.Append(",");
                                }
                                else
                                {
                                    Log(string.Format("Could not order by field {0}. There is no external 'Sort' field value entered for field with id {1}. Please make sure to add an extended field configuration for the sorting field and enter a valid comun name.", lpfc.FieldName, lpfc.FieldId));
                                }
                            }
                            else
                            {
                                Log(string.Format("Could not order by field {0}. There is no external sorting field configured for field with id {1}. Please make sure to add an extended field configuration for the sorting field.", lpfc.FieldName, lpfc.FieldId));
                            }
                        }
                        else
                        {
                            Log(string.Format("Could not order by field with id {0} because a field with this id does not exist.", so.FieldId));
                        }
                    }
                }
                //removing the last ','
                if (sbOrder.Length > 0 && sbOrder[sbOrder.Length - 1].Equals(','))
                    sbOrder.Remove(sbOrder.Length - 1, 1);
            }

            if (string.IsNullOrEmpty(sbOrder.ToString()) && !SQLBlankOrder.IsNullOrEmpty())
            {
                sbOrder.Append(SQLBlankOrder);
            }

            if (!string.IsNullOrEmpty(sbOrder.ToString()))
            {
                // The leading space separates ORDER BY from the filter text appended just before
                // it.
                sbOrder.Insert(0, " ORDER BY ");
            }

            return sbOrder.ToString();
        }

        // Recursively turns the rule tree into SQL. Expression leaves go through
        // GetFieldWhereClause. Groups are joined with SQLOrConnector for OrSubItems and with
        // SQLAndConnector otherwise, then wrapped in "( ... )" when non-empty. A null element
        // yields an empty string. An empty group also yields an empty string, which after "WHERE"
        // gives invalid SQL.
        private string GetSqlWhereClause(dvExtendedRuleElement ere)
        {
            StringBuilder whereClause = new StringBuilder();

            if (ere == null)
            {
                return string.Empty;
            }

            if (ere.RuleElementType == dvExtendedRuleElementType.Expression)
            {
                // The rule names its field by FieldName, matched ignoring case against the
                // configured fields.
                LookupPluginFieldConfiguration fc = GetFieldByName(ere.Field);
                whereClause.Append(GetFieldWhereClause(fc, ere));
            }
            else
            {
                // Any group type other than OR, AND included, uses SQLAndConnector.
                string connector = this.SQLAndConnector;
                if (ere.RuleElementType == dvExtendedRuleElementType.OR)
                {
                    connector = this.SQLOrConnector;
                }
                // Example: an OR group holding name = x and city = y, both string fields with
                // default templates, Ext "name" and "city", and SQLOrConnector "OR", gives "( (
                // name LIKE '%x%') OR ( city LIKE '%y%'))".
                for (int i = 0; i < ere.SubItems.Count(); i++)
                {
                    whereClause.Append(this.GetSqlWhereClause(ere.SubItems[i]));
                    if (i != ere.SubItems.Count() - 1)
                        whereClause.AppendFormat(" {0} ", connector);
                }
                if (whereClause.Length > 0)
                {
                    whereClause.Insert(0, "( ");
                    whereClause.Append(")");
                }
            }
            return whereClause.ToString();
        }

        // Builds the parenthesised condition for one expression rule. The field must have a
        // non-empty "Ext" extended value, otherwise an exception is thrown. A null field, meaning
        // the rule names an unknown field, fails here with a NullReferenceException.
        private string GetFieldWhereClause(LookupPluginFieldConfiguration field, dvExtendedRuleElement ere)
        {
            StringBuilder sbWhereClause = new StringBuilder();

            LookupPluginExtendedFieldConfigurationValue extField = field.ExtendedConfigurationValues.FirstOrDefault(
                        x => x.FieldName.EqualsIgnoreCase("EXT"));
            string ext = string.Empty;
            if (extField != null)
            {
                ext = extField.FieldValueString;
            }

            if (ext.IsNullOrEmpty())
            {
                string errormessage = String.Format("No external field configuration found for field {0} in LookupPlugin {1}.", field.FieldName, this._dtoConfig.Displayname);
                LookupPluginHost.Log.ErrorFormat(errormessage);
                throw new OdbcLookupPluginException(errormessage);
            }

            // Ext may list several columns separated by "," or ";". Each column gets the same
            // operator expression, and the results are joined with SQLOrConnector. Example:
            // "name,city" with "=" gives "( name =x OR city =x)".
            String[] extSplitted = ext.Split(new char[] { ',', ';' });

            // Column names are not trimmed, so "name, city" yields " city"; the extra space sits
            // between column and separator in the SQL.
            for (int i = 0; i < extSplitted.Length; i++)
            {
                String extCurr = extSplitted[i];

                // Each column is followed by a space, and the template starts straight after it,
                // as in "name LIKE '%x%'" or "qty =5".
                sbWhereClause.Append(extCurr);
                sbWhereClause.Append(" ");

                // Only zero or one value per expression is supported. Zero values or a null value
                // are treated as an empty string.
                if (ere.Values.Count() > 1)
                {
                    throw new OdbcLookupPluginException(String.Format("Lookupplugin {1} does not support more than one value in expression. Field: {0}", field.FieldName, this._dtoConfig.Displayname));
                }

                string fieldValue = "";
                if (ere.Values.Count() == 1 && ere.Values[0] != null)
                {
                    fieldValue = ere.Values[0];
                }

                //removing ticks and double ticks
                fieldValue = fieldValue.Replace("'", "").Replace("\"", "");

                // "*" becomes the SQL LIKE wildcard "%" unless SkipReplacingJokerChars is set.
                if (!this.SkipReplacingJokerChars)
                {
                    fieldValue = fieldValue.Replace("*", "%");
                }
                if (this.QueryToUpper)
                    fieldValue = fieldValue.ToUpper();

                string operatorExpression = GetOperatorExpression(field, ere);
                // This substitution stands for quoted placeholders; for unquoted ones it is
                // recomputed below.
                string wpe = operatorExpression.Replace("@@Field@@", fieldValue);

                // check for numeric values: values outside of quotes have to be plain literals
                if (HasUnquotedPlaceholder(operatorExpression, "@@Field@@", StringComparison.Ordinal))
                {
                    // Example: "12*" has already become "12%" and is reduced to "12" here, while a
                    // lone "*" becomes empty.
                    fieldValue = fieldValue.Replace("%", "");
                    if (fieldValue.IsNullOrEmpty())
                    {
                        // An empty value with an unquoted placeholder yields "<>-2147483648", so
                        // the expression is replaced whole by a comparison that is valid SQL for
                        // numeric columns.
                        wpe = "<>" + Int32.MinValue;
                    }
                    else
                    {
                        string literal;
                        // Type "N" accepts only values that Convert.ToInt32 can parse. Other types
                        // accept an invariant decimal or "true"/"false", and bool.ToString gives
                        // "True" or "False".
                        if (field.FieldType == "N")
                        {
                            int value;
                            try
                            {
                                // Convert.ToInt32 parses with the current culture and rejects
                                // fractions, so "1.5" and "abc" both end in the exception below.
                                // Example: "=@@Field@@" with "42" and Ext "qty" gives "( qty
                                // =42)".
                                value = Convert.ToInt32(fieldValue);
                            }
                            catch
                            {
                                throw new OdbcLookupPluginException("cyravik.SystemLink.ODBC: Non-numeric search value for numeric field!");
                            }
                            literal = value.ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            decimal number;
                            bool flag;
                            // Example for a "C" field: "1e3" becomes "1000", "2.50" stays "2.50"
                            // and "true" becomes "True".
                            if (decimal.TryParse(fieldValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                                literal = number.ToString(CultureInfo.InvariantCulture);
                            else if (bool.TryParse(fieldValue, out flag))
                                literal = flag.ToString();
                            else
                                throw new OdbcLookupPluginException("cyravik.SystemLink.ODBC: Non-numeric search value for numeric field!");
                        }
                        wpe = operatorExpression.Replace("@@Field@@", literal);
                    }
                }
                sbWhereClause.Append(wpe);

                if (i != extSplitted.Length - 1)
                    sbWhereClause.AppendFormat(" {0} ", this.SQLOrConnector); ;
            }
            // The brackets keep the OR-joined column conditions together when the clause is
            // combined with SQLAndConnector.
            if (sbWhereClause.Length > 0)
            {
                sbWhereClause.Insert(0, "( ");
                sbWhereClause.Append(")");
            }
            return sbWhereClause.ToString();
        }

        // Picks the operator template from the field's "Operators" value or from a per-type
        // default. Templates are ";"-separated in the fixed order =, <>, <=, <, >, >=, and the
        // rule operator selects by position. Fewer than six entries throw IndexOutOfRange for the
        // later operators. An unknown or empty operator leaves the result empty and throws.
        private string GetOperatorExpression(LookupPluginFieldConfiguration field, dvExtendedRuleElement ere)
        {
            string result = string.Empty;
            try
            {
                LookupPluginExtendedFieldConfigurationValue extField =
                    field.ExtendedConfigurationValues.FirstOrDefault(
                        x => x.FieldName.EqualsIgnoreCase("Operators"));
                string operators = string.Empty;
                if (extField != null)
                {
                    operators = extField.FieldValueString;
                }
                else
                {
                    LookupPluginHost.Log.DebugFormat("No operator configuration for field {0} in LookupPlugin {1}.", field.FieldName, this._dtoConfig.Displayname);
                }

                // An Operators value that exists but is empty also falls back to the defaults.
                if (string.IsNullOrEmpty(operators))
                {
                    LookupPluginHost.Log.DebugFormat("Applying standard operators for field {0} in LookupPlugin {1}.", field.FieldName, this._dtoConfig.Displayname);
                    // apply default operator set, based on field type
                    switch (field.FieldType)
                    {
                        // B, N and C share unquoted templates, so their values take the
                        // numeric-literal path in GetFieldWhereClause.
                        case "B":
                            operators =
                                "=@@Field@@;<>@@Field@@;<=@@Field@@;<@@Field@@;>@@Field@@;>=@@Field@@";
                            break;

                        case "N":
                            operators =
                                "=@@Field@@;<>@@Field@@;<=@@Field@@;<@@Field@@;>@@Field@@;>=@@Field@@";
                            break;

                        case "C":
                            operators =
                                "=@@Field@@;<>@@Field@@;<=@@Field@@;<@@Field@@;>@@Field@@;>=@@Field@@";
                            break;

                        // Values of this type are compared as quoted text; this code neither
                        // parses them nor checks their format.
                        case "D":
                            operators =
                                "='@@Field@@';<>'@@Field@@';<='@@Field@@';<'@@Field@@';>'@@Field@@';>='@@Field@@'";
                            break;

                        // For string and unknown types, "=" maps to a contains match and "<>" to a
                        // not-contains match. The range operators compare against the value with a
                        // trailing "%" inside quotes.
                        case "S":
                            operators = "LIKE '%@@Field@@%';NOT LIKE '%@@Field@@%';<='@@Field@@%';<'@@Field@@%';>'@@Field@@%';>='@@Field@@%'";
                            break;

                        default:
                            operators = "LIKE '%@@Field@@%';NOT LIKE '%@@Field@@%';<='@@Field@@%';<'@@Field@@%';>'@@Field@@%';>='@@Field@@%'";
                            break;
                    }
                }
                else
                {
                    LookupPluginHost.Log.DebugFormat("Found operators for field {0} in LookupPlugin {1}.", field.FieldName, this._dtoConfig.Displayname);
                }

                // Splitting only on ";" means a custom template cannot contain a literal
                // semicolon.
                string[] operatorExpressionsSplit = operators.Split(new char[] { ';' });

                // Matching is exact and case-sensitive. Example: with the default S set, ">="
                // picks the sixth entry, ">='@@Field@@%'".
                switch (ere.Operator)
                {
                    case "=":
                        result = operatorExpressionsSplit[0];
                        break;
                    case "<>":
                        result = operatorExpressionsSplit[1];
                        break;
                    case "<=":
                        result = operatorExpressionsSplit[2];
                        break;
                    case "<":
                        result = operatorExpressionsSplit[3];
                        break;
                    case ">":
                        result = operatorExpressionsSplit[4];
                        break;
                    case ">=":
                        result = operatorExpressionsSplit[5];
                        break;
                }
                // Also reached when the selected entry is empty, as in a configured set that
                // starts with ";" for "=".
                if (result.IsNullOrEmpty())
                {
                    throw new OdbcLookupPluginException(
                        String.Format("No external field configuration found for field {0} in LookupPlugin {1}.", field.FieldName, this._dtoConfig.Displayname));
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the try, the one above included, are logged here before
                // leaving the method.
                LookupPluginHost.Log.ErrorFormat("Error while reading operators for field {0} in LookupPlugin {1}. Details:{2}", field.FieldName, this._dtoConfig.Displayname, ex);
                // "throw ex" resets the stack trace to this line. The error has already been
                // logged above.
                throw ex;
            }

            return result;
        }

        // Scans the expression and toggles an in-quotes flag on every single quote, reporting true
        // only if the placeholder starts at a position outside quotes. A doubled quote toggles
        // twice and leaves the state unchanged. Example: "id=@@Field@@" gives true,
        // "name='@@Field@@'" gives false.
        private static bool HasUnquotedPlaceholder(string expression, string placeholder, StringComparison comparison)
        {
            bool inQuotes = false;
            // A null expression throws on Length. GetObjectByReference reaches this only with a
            // non-null reference, but it does not check IdWhereClause itself.
            for (int i = 0; i < expression.Length; i++)
            {
                // Callers pass Ordinal for "@@Field@@", matching the exact string.Replace that
                // follows, and OrdinalIgnoreCase for the reference, matching the case-insensitive
                // regex.
                if (expression[i] == '\'')
                    inQuotes = !inQuotes;
                else if (!inQuotes && string.Compare(expression, i, placeholder, 0, placeholder.Length, comparison) == 0)
                    return true;
            }
            return false;
        }

        // Returns the first configured field whose FieldName equals the name ignoring case, or
        // null when none matches.
        private LookupPluginFieldConfiguration GetFieldByName(string fieldName)
        {
            LookupPluginFieldConfiguration result = _config.Fields.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(fieldName));

            return result;
        }

        private LookupPluginFieldConfiguration GetFieldById(string fieldId)
        {
            LookupPluginFieldConfiguration result = _config.Fields.FirstOrDefault(x => x.FieldId.Equals(fieldId));

            return result;
        }

        // Builds the display value. When both "Disp" and "Format" are set, the listed columns
        // (spaces removed, split on ";" or ",") are passed as composite-format arguments. Example:
        // Disp "first,last" with Format "{1}, {0}" gives "Smith, Ann". Otherwise the raw value of
        // the "Ext" column is returned. Missing columns contribute an empty string.
        private object GetFieldValue(LookupPluginFieldConfiguration objField, Dictionary<string, object> dictOdbcFields)
        {
            object result;
            // A null field yields an empty string rather than an exception.
            if (objField == null)
                result = string.Empty;
            else
            {
                LookupPluginExtendedFieldConfigurationValue extField = objField.ExtendedConfigurationValues.FirstOrDefault(
                        x => x.FieldName.EqualsIgnoreCase("DISP"));
                string disp = null;
                if (extField != null)
                {
                    disp = extField.FieldValueString;
                }

                LookupPluginExtendedFieldConfigurationValue extField1 = objField.ExtendedConfigurationValues.FirstOrDefault(
                            x => x.FieldName.EqualsIgnoreCase("EXT"));
                string ext = null;
                if (extField1 != null)
                {
                    ext = extField1.FieldValueString;
                }

                LookupPluginExtendedFieldConfigurationValue extField2 = objField.ExtendedConfigurationValues.FirstOrDefault(
                            x => x.FieldName.EqualsIgnoreCase("FORMAT"));
                string format = null;
                if (extField2 != null)
                {
                    format = extField2.FieldValueString;
                }

                // If Disp or Format is missing or empty, the raw Ext column value is returned with
                // its driver type, and GetTypedFieldValue converts it afterwards.
                if (disp.IsNullOrEmpty() || format.IsNullOrEmpty())
                {
                    result = GetDetailValue(ext, dictOdbcFields);
                }
                else
                {
                    try
                    {
                        if (disp.Length > 0 & format.Length > 0)
                        {
                            // Example: Disp "first; last" becomes "first" and "last" once spaces
                            // are removed.
                            String[] fieldNames = disp.Replace(" ", "").Split(new char[] { ';', ',' });
                            for (int i = 0; i <= fieldNames.Length - 1; i++)
                            {
                                // Each value becomes a string before formatting, so a specifier
                                // such as "{0:N2}" acts on text and not on the number.
                                fieldNames[i] = GetDetailValue(fieldNames[i], dictOdbcFields).ToString();
                            }
                            string formatString = format;
                            object[] args = fieldNames;

                            // String.Format throws FormatException when Format names an index
                            // beyond the listed columns, for example "{2}" with two columns. That
                            // becomes the plugin exception below, which carries only the message.
                            result = String.Format(formatString, args);
                        }
                        else
                        {
                            result = GetDetailValue(ext, dictOdbcFields);
                        }
                    }
                    catch (FormatException ex)
                    {
                        string message = "Error while formatting string for field \"" + objField.FieldName +
                                         "\". Details: " + ex.Message;
                        throw new OdbcLookupPluginException(message);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determine value from dictionary
        /// </summary>
        /// <param name="fieldName">Name of the field in context</param>
        /// <param name="dictOdbcFields">Dictionary with all fields</param>
        /// <returns>Value of the field</returns>
        private Object GetDetailValue(string fieldName, Dictionary<string, object> dictOdbcFields)
        {
            // A null fieldName, as when no "Ext" value is configured, throws here.
            if (dictOdbcFields.ContainsKey(fieldName.ToUpper()))
            {
                // value is there
                return dictOdbcFields[fieldName.ToUpper()];
            }
            else
                return string.Empty;
        }

        // Converts the display value to the field type. B gives bool, C gives double, D gives
        // DateTime and N gives int, each parsed with the current culture. Empty or unparsable
        // values become null. S and unknown types become a string, empty for null.
        private object GetTypedFieldValue(LookupPluginFieldConfiguration fieldCfg, Dictionary<string, object> dictOdbc)
        {
            object result = null;
            if (fieldCfg == null)
            {
                result = null;
            }
            else
            {
                // The value is the display value from GetFieldValue, so with Disp and Format set,
                // a typed field parses the formatted string back.
                object objvalue = GetFieldValue(fieldCfg, dictOdbc);
                switch (fieldCfg.FieldType)
                {

                    case "B":
                        if (objvalue == null || objvalue is DBNull || String.IsNullOrEmpty(objvalue.ToString()))
                            result = null;
                        else
                        if (objvalue is bool)
                            result = (bool)objvalue;
                        else
                        {
                            // try to convert to bool
                            bool tmpbool;
                            if (Boolean.TryParse(objvalue.ToString(), out tmpbool))
                                result = tmpbool;
                            else
                                result = null;
                        }
                        break;


                    // A decimal column value is not a double, so it goes through ToString and
                    // double.TryParse, both in the current culture. Example: 12.5m gives 12.5.
                    case "C":
                        if (objvalue == null || objvalue is DBNull || String.IsNullOrEmpty(objvalue.ToString()))
                            result = null;
                        else
                        if (objvalue is double)
                            result = (double)objvalue;
                        else
                        {
                            // try to convert to double
                            double tmpdbl;
                            if (double.TryParse(objvalue.ToString(), out tmpdbl))
                                result = tmpdbl;
                            else
                                result = null;
                        }
                        break;

                    // A DateTime from the driver passes through. Other values are parsed from text
                    // in the current culture, and unparsable text yields null instead of an error.
                    case "D":
                        if (objvalue == null || objvalue is DBNull || String.IsNullOrEmpty(objvalue.ToString()))
                            result = null;
                        else
                        if (objvalue is DateTime)
                            result = (DateTime)objvalue;
                        else
                        {
                            // try to convert to date time
                            DateTime tmpdt;
                            if (DateTime.TryParse(objvalue.ToString(), out tmpdt))
                                result = tmpdt;
                            else
                                result = null;
                        }
                        break;

                    // Only an int passes through directly. A long or decimal is converted through
                    // its text, so 3000000000 or 2.5 yields null rather than an error.
                    case "N":
                        if (objvalue == null || objvalue is DBNull || String.IsNullOrEmpty(objvalue.ToString()))
                            result = null;
                        else
                        if (objvalue is int)
                            result = (int)objvalue;
                        else
                        {
                            // try to convert to number
                            int tmpint;
                            if (int.TryParse(objvalue.ToString(), out tmpint))
                                result = tmpint;
                            else
                                result = null;
                        }
                        break;

                    case "S":
                    default:
                        // Strings stay strings, and other types become text through ToString in
                        // the current culture.
                        if (objvalue == null || objvalue is DBNull)
                            result = String.Empty;
                        else
                            result = objvalue.ToString();
                        break;
                }
            }
            return result;
        }

        // Unlike GetTypedFieldValue, this casts the raw value directly, so a value of a different
        // runtime type, such as a string for "B", throws InvalidCastException.
        private void SetFieldValue(dvObjectProperty newField, LookupPluginFieldConfiguration fieldCfg, Dictionary<string, object> dictOdbc)
        {
            switch (newField.FieldType)
            {

                case "B":
                    newField.FieldValueBool = (Boolean)GetFieldValue(fieldCfg, dictOdbc);
                    break;

                case "N":
                    newField.FieldValueNumeric = Convert.ToInt32(GetFieldValue(fieldCfg, dictOdbc) ?? 0);
                    break;

                case "C":
                    newField.FieldValueCurrency = (Double)GetFieldValue(fieldCfg, dictOdbc);
                    break;

                case "D":
                    newField.FieldValueDateTime = (DateTime)GetFieldValue(fieldCfg, dictOdbc);
                    break;

                case "S":
                    newField.FieldValueString = (String)GetFieldValue(fieldCfg, dictOdbc);
                    break;

                default:
                    newField.FieldValueString = (String)GetFieldValue(fieldCfg, dictOdbc);
                    break;
            }

        }

        // The query methods wrap failures raised inside their try blocks in this type, keeping the
        // original as InnerException. Several validation paths throw it directly with only a
        // message.
        public class OdbcLookupPluginException : Exception
        {
            public OdbcLookupPluginException()
            {
            }

            public OdbcLookupPluginException(string message) : base(message)
            {
            }

            public OdbcLookupPluginException(string message, Exception inner) : base(message, inner)
            {
            }

            /// <summary>
            /// Serialization constructor, passing the stored state to the base Exception.
            /// </summary>
            protected OdbcLookupPluginException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }
    }


}
