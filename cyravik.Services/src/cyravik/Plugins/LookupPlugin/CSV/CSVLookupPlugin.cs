/*
 * Serves lookup queries from CSV files: each query reads the whole file, maps every row into a
 * case-insensitive dictionary keyed by configured field names, then filters, sorts and pages those
 * rows in memory. The three query entry points run LoadDataFromSource, which resolves the file
 * through GetCsvFile, opens it with the configured quote, delimiter and encoding, and builds rows
 * through GetData, GetColumnHeaders and ParseCsvDataIntoDict. Filters arrive as a tree of rule
 * elements that GetQuery turns into one LINQ expression, and sort conditions become chained
 * OrderBy/ThenBy calls. Init must run after the configuration properties are set, since it fixes
 * single-file or multi-file mode; in multi-file mode a filter value chooses the file, and its name
 * is added to every row as an extra column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;
using cyravik.Contract.Plugins.LookupPlugin;
using cyravik.Services.Plugins.LookupPlugin.CSV;
using ServiceStack;

namespace cyravik.Plugins.LookupPlugin.CSV
{
    /// <summary>
    /// Plugin registered under the name CSV; the extended field value "Ext" on a field
    /// configuration names the CSV column that feeds that field, and both GetFieldByExtThenByName
    /// and GetColumnHeaders honor it. No data is cached between calls: every query re-reads its
    /// source file.
    /// </summary>
    [LookupPluginInfo(LookupPluginClass = "cyravik.Plugins.LookupPlugin.CSV",
        LookupPluginName = "CSV",
        LookupPluginDescription = "Provides csv lookup functionality")]
    [LookupPluginExtendedFieldConfigurationValue(FieldId = 1,
        FieldName =
            "Ext",
        FieldDescription =
            "Column name in csv file",
        FieldPrompt = "ColumnNameInCsv", FieldType = "S", Position = 0, Required = true, Visible = true)]
    internal class CSVLookupPlugin : ILookupPlugin
    {
        /// <summary>
        /// Allowed shape for the field name held in File in multi-file mode: one or more ASCII
        /// letters, digits, underscores or hyphens and nothing else.
        /// </summary>
        private static readonly Regex FieldFormat = new Regex("^[a-zA-Z0-9_-]+$");
        private LookupPluginConfig _config;
        private dtoLookuppluginconfiguration _dtoConfig;

        /// <summary>
        /// Set only by Init from MultiCsvFolder; changing MultiCsvFolder afterwards does not switch
        /// modes until Init runs again.
        /// </summary>
        private bool _isMultiCsvConfiguration = false;

        [LookupPluginConfigurationValue(FieldId = 1,
            FieldName = "Debug", FieldDescription = "Outputs Debug Information", FieldPrompt = "Debug",
            FieldType = "B", Position = 0, Required = false, Visible = true)]
        public bool Debug { get; set; }

        /// <summary>
        /// In single-file mode this is the path of the CSV file; in multi-file mode it is the name
        /// of the field whose filter value picks the file and which receives the file name as an
        /// extra column on every row.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 2, FieldName = "File",
            FieldDescription =
                "Source csv file. In Multicsv configuration this field contain the field name in which the dynamic csv file is transported.",
            FieldPrompt = "File",
            FieldType = "S", Position = 1, Required = false, Visible = true)]
        public string File { get; set; }

        /// <summary>
        /// Only the first character is used; null or empty falls back to a double quote in
        /// LoadSourceFile.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 3, FieldName = "QuoteChar",
            FieldDescription = "Character which can surround a csv value.", FieldPrompt = "QuoteChar", FieldType = "S",
            Position = 2, Required = false, Visible = true, FieldValueString = "\"")]
        public string QuoteChar { get; set; }

        /// <summary>
        /// Only the first character is used; null or empty falls back to a semicolon.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 4, FieldName = "DelimiterChar",
            FieldDescription = "Character which separates two csv files", FieldPrompt = "DelimiterChar",
            FieldType = "S", Position = 3, Required = false, Visible = true, FieldValueString = ";")]
        public string DelimiterChar { get; set; }

        /// <summary>
        /// Parsed with Enum.TryParse without ignoring case, so "utf8" does not select UTF-8 and
        /// falls back to Encoding.Default like any unknown text.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 5, FieldName = "FileEncoding",
            FieldDescription = "File Encoding of csv file. [Default|ASCII|UTF8|Win1252]", FieldPrompt = "FileEncoding",
            FieldType = "S", Position = 4, Required = false, Visible = true, FieldValueString = "Default")]
        public string FileEncoding { get; set; }

        /// <summary>
        /// Counted from 1: rows 1 to DataStartsAtRow minus 1 are skipped, so 0 and 1 both start at
        /// the first row, and 3 skips two rows before the header or first data row.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 6,
            FieldName = "DataStartsAtRow",
            FieldDescription = "First row with data or column headers in csv file.",
            FieldPrompt = "DataStartsAtRow", FieldType = "N", Position = 5, Required = false, Visible = true,
            FieldValueString = "0")]
        public int DataStartsAtRow { get; set; }

        [LookupPluginConfigurationValue(FieldId = 7,
            FieldName = "FirstLineContainsHeaders",
            FieldDescription =
                "True to read column headers from first line. Otherwise use columnheaders field or column configuration to determine column headers.",
            FieldPrompt = "FirstLineContainsHeaders", FieldType = "B", Position = 6, Required = false, Visible = true,
            FieldValueString = "true")]
        public bool FirstLineContainsHeaders { get; set; }

        /// <summary>
        /// Split on both semicolons and commas regardless of DelimiterChar, and used only when
        /// FirstLineContainsHeaders is false; entries are matched by position to the values in each
        /// row.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 8,
            FieldName = "ColumnHeaders",
            FieldDescription =
                "Semikolon separated list of all column headers which have to refer to EXT field or FieldName of the column configuration.",
            FieldPrompt = "ColumnHeaders", FieldType = "S", Position = 7, Required = false, Visible = true)]
        public string ColumnHeaders { get; set; }

        /// <summary>
        /// A non-empty value switches the plugin into multi-file mode at Init; files are looked up
        /// only among the entries directly inside this folder.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 9,
            FieldName = "MultiCsvFolder",
            FieldDescription =
                "Source folder for csv files. Insert valid folder to add dynamic csv support. The field with the name declared in the file field has to be configured in the column configuration of the plugin.",
            FieldPrompt = "MultiCsvFolder", FieldType = "S", Position = 9, Required = false, Visible = true)]
        public string MultiCsvFolder { get; set; }

        /// <summary>
        /// Every parsed row must contain this field or ParseCsvDataIntoDict throws, and
        /// GetObjectByReference matches references against it; the matching column is also copied
        /// under the standard internal id key.
        /// </summary>
        [LookupPluginConfigurationValue(FieldId = 10, FieldName = "IdField",
            FieldDescription = "Column which is unique for each row to identify the record. Example:id",
            FieldPrompt = "IdField", FieldType = "S", Position = 8, Required = false, Visible = true,
            FieldValueString = "")]
        public string IdField { get; set; }

        /// <summary>
        /// Stores the configuration objects used by field lookups and error messages and derives
        /// the mode flag, so the properties must already hold their values when this runs.
        /// </summary>
        public void Init(LookupPluginConfig config, dtoLookuppluginconfiguration dtoConfig)
        {
            _config = config;
            _dtoConfig = dtoConfig;
            _isMultiCsvConfiguration = !string.IsNullOrEmpty(MultiCsvFolder);
        }

        public void UnInit()
        {
        }


        public ILookupPluginHost LookupPluginHost { get; set; }

        /// <summary>
        /// Counts the rows left after filtering, without sorting or paging, so the result is the
        /// size of the full filtered set and the file is read completely each time.
        /// </summary>
        public int GetTotalItemCount(GetLookupPluginResultSet request, object activeUserSession = null)
        {
            Log("Running csv lookup plugin GetTotalItemCount");

            var sourceRows = LoadDataFromSource(request.QueryDetails);
            var filteredRows = FilterData(sourceRows, request.QueryDetails);
            return filteredRows.Count();
        }

        public IList<Dictionary<string, object>> GetLookupPluginResultSet(GetLookupPluginResultSet request,
            object activeUserSession = null)
        {
            Log("Running csv lookup plugin GetLookupPluginResultSet");

            IList<Dictionary<string, object>> retVal = new List<Dictionary<string, object>>();
            var sourceRows = LoadDataFromSource(request.QueryDetails);
            var filteredRows = FilterData(sourceRows, request.QueryDetails);
            var orderedList = OrderData(filteredRows, request.ResultSortConditions);
            // PageNumber is zero-based, and a page starting at or past the end yields an empty
            // list. Example: 25 rows, PageSize 10, PageNumber 2 starts at 20 and, since 30 exceeds
            // 25, takes 25 % 10 = 5 rows.
            if (request.PageNumber * request.PageSize < orderedList.Count)
            {
                //pagination
                var amount = request.PageSize;
                // Only a partial last page shrinks the amount; with 20 rows and PageSize 10, page
                // 1 gives 20 > 20 false and keeps all 10 rows, so the modulo is never reached with
                // a zero remainder.
                if ((request.PageNumber + 1) * request.PageSize > orderedList.Count)
                {
                    amount = orderedList.Count % request.PageSize;
                }

                retVal = orderedList.GetRange(request.PageNumber * request.PageSize, amount);
            }

            return retVal;
        }

        /// <summary>
        /// Reads the entire file without a filter and returns the first row whose id column equals
        /// the reference under case-sensitive string comparison, or null when none does.
        /// </summary>
        public Dictionary<string, object> GetObjectByReference(string externalReference,
            object activeUserSession = null)
        {
            Log("Running csv lookup plugin GetObjectByReference");

            // Multi-file mode needs a filter value to choose a file, and a plain reference lookup
            // has none, so it is refused here.
            if (_isMultiCsvConfiguration)
            {
                LookupPluginHost.Log.ErrorFormat(
                    "Multi csv file configuration is not supported for workspace objects.{0}",
                    _dtoConfig.Lookuppluginname);

                throw new CsvLookupPluginException(
                    string.Format("Multi csv file configuration is not supported for workspace objects.{0}",
                        _dtoConfig.Lookuppluginname));
            }

            var sourceRows = LoadDataFromSource(null);
            // Row dictionaries ignore key case, so upper-casing does not change which key matches;
            // the cast holds because rows store the raw strings read from the file.
            return sourceRows.FirstOrDefault(dict =>
                dict.ContainsKey(IdField.ToUpper()) && ((string)dict[IdField]).Equals(externalReference));
        }

        /// <summary>
        /// Describes the columns from the plugin's field configuration sorted by Position,
        /// independent of what any CSV file actually contains.
        /// </summary>
        public IList<dvObjectProperty> GetColumnData()
        {
            //return columns as of configuration
            var columns = new List<dvObjectProperty>();
            foreach (var field in _config.Fields.OrderBy(x => x.Position))
            {
                columns.Add(new dvObjectProperty()
                {
                    FieldId = field.FieldId,
                    FieldName = field.FieldName,
                    FieldType = field.FieldType,
                    FieldPrompt = field.FieldPrompt,
                    Position = field.Position,
                    Visible = field.Visible
                });
            }

            return columns;
        }

        #region internal

        /// <summary>
        /// Progress messages go through the host logger at debug level when Debug is set and at
        /// info level otherwise.
        /// </summary>
        private void Log(string message)
        {
            if (Debug) LookupPluginHost.Log.Debug(message);
            else LookupPluginHost.Log.Info(message);
        }

        /// <summary>
        /// Resolves the path to read and throws CsvLookupPluginException when nothing usable is
        /// found. In multi-file mode the file name is the first filter value given for the field
        /// named in File, matched case-insensitively against the names in MultiCsvFolder; a filter
        /// that never mentions that field leaves the path empty and ends in the could-not-find
        /// error.
        /// </summary>
        private string GetCsvFile(dvExtendedRuleElement filter)
        {
            var file = string.Empty;
            if (!_isMultiCsvConfiguration)
            {
                file = File;
            }
            else
            {
                var fileFieldName = File;
                // The field name is checked before use; an empty or non-matching name throws its
                // own error instead of falling through to the not-found error.
                if (!string.IsNullOrEmpty(fileFieldName) && FieldFormat.IsMatch(fileFieldName))
                {
                    var requestedFile = GetFileFromFilter(fileFieldName, filter);
                    if (!string.IsNullOrEmpty(requestedFile) && MultiCsvFolder.DirectoryExists())
                    {
                        var dir = new DirectoryInfo(MultiCsvFolder);
                        // Only real directory entries are candidates, so the filter value selects
                        // a file by name and is never combined into a path itself.
                        var filefI = dir.GetFiles().ToList()
                            .FirstOrDefault(fi => fi.Name.EqualsIgnoreCase(requestedFile));
                        if (filefI != null)
                        {
                            file = filefI.FullName;
                        }
                    }
                }
                else
                {
                    LookupPluginHost.Log.ErrorFormat("File contains no or invalid chracters for a fieldname.");
                    throw new CsvLookupPluginException("File contains no or invalid chracters for a fieldname.");
                }
            }

            // Both modes end here, so a configured single-file path that does not exist fails the
            // same way as an unmatched multi-file request.
            if (!string.IsNullOrEmpty(file) && file.FileExists())
            {
                return file;
            }
            else
            {
                LookupPluginHost.Log.ErrorFormat("Could not find csv source for {0}.", _dtoConfig.Displayname);
                throw new CsvLookupPluginException(
                    string.Format("Could not find csv source for {0}.", _dtoConfig.Displayname));
            }
        }

        /// <summary>
        /// Depth-first search of the filter tree for the first expression on the given field; group
        /// nodes recurse into their children in order, and an empty result from one child lets the
        /// search continue with the next. Only the first value of a matching expression is
        /// considered.
        /// </summary>
        private string GetFileFromFilter(string fileFieldName, dvExtendedRuleElement filter)
        {
            string file = null;

            if (filter != null)
            {
                if (filter.RuleElementType == dvExtendedRuleElementType.Expression)
                {
                    if (filter.Field.EqualsIgnoreCase(fileFieldName))
                    {
                        return filter.Values[0];
                    }
                }
                else
                {
                    if (filter.SubItems != null)
                    {
                        foreach (var element in filter.SubItems)
                        {
                            var res = GetFileFromFilter(fileFieldName, element);
                            if (!string.IsNullOrEmpty(res))
                            {
                                return res;
                            }
                        }
                    }
                }
            }

            return file;
        }

        /// <summary>
        /// Builds the reader from the configured quote, delimiter and encoding; the reader is told
        /// to ignore empty lines.
        /// </summary>
        private CsvFileReader LoadSourceFile(string fileName)
        {
            var quote = string.IsNullOrEmpty(QuoteChar) ? '"' : QuoteChar[0];
            var delimiter = string.IsNullOrEmpty(DelimiterChar) ? ';' : DelimiterChar[0];

            var fileEncoding = CsvFileEncoding.Default;
            Encoding enc = Encoding.Default;
            // Default, and any text that does not parse, leaves Encoding.Default in place, which
            // is why the switch needs no case for Default.
            if (Enum.TryParse(FileEncoding, out fileEncoding))
            {
                switch (fileEncoding)
                {
                    case CsvFileEncoding.ASCII:
                        enc = Encoding.ASCII;
                        break;
                    case CsvFileEncoding.UTF8:
                        enc = Encoding.UTF8;
                        break;
                    case CsvFileEncoding.Win1252:
                        enc = Encoding.GetEncoding(1252);
                        break;
                }
            }

            return new CsvFileReader(fileName, enc, quote, delimiter, EmptyLineBehavior.Ignore);
        }

        /// <summary>
        /// File resolution runs outside the try block, so its exceptions reach the caller
        /// unwrapped; every failure while opening or parsing is logged and rethrown wrapped, so
        /// errors already raised as CsvLookupPluginException in GetData arrive nested one level
        /// deeper.
        /// </summary>
        private List<Dictionary<string, object>> LoadDataFromSource(dvExtendedRuleElement filter)
        {
            var retVal = new List<Dictionary<string, object>>();
            var csvFile = GetCsvFile(filter);
            try
            {
                Log("Trying to open csv file [" + csvFile + "] ...");
                using (var stream = LoadSourceFile(csvFile))
                {
                    Log("File open!");
                    // The row count only feeds the log message and does not limit what GetData
                    // reads.
                    var countLines = GetNumberOfRows(stream);
                    Log("Reading all " + countLines.ToString() + " lines");
                    retVal = GetData(stream);
                }
            }
            catch (Exception ex)
            {
                LookupPluginHost.Log.ErrorFormat("Error in LoadDataFromSource: {0}", ex);
                throw new CsvLookupPluginException("Error in LoadDataFromSource", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Estimates data rows from the reader's line count. Example: 100 lines, DataStartsAtRow 3
        /// and a header row give 100 - 2 - 1 = 97; DataStartsAtRow of 0 or 1 subtracts nothing.
        /// </summary>
        private int GetNumberOfRows(CsvFileReader csvReader)
        {
            int retVal = csvReader.NumOfLines;
            if (DataStartsAtRow > 1) retVal -= DataStartsAtRow - 1;
            if (FirstLineContainsHeaders) retVal--;
            return retVal;
        }

        /// <summary>
        /// Picks header names in priority order: the current row when FirstLineContainsHeaders is
        /// set, otherwise the ColumnHeaders list, otherwise one name per configured field using its
        /// EXT value when present and its FieldName otherwise, in configuration order rather than
        /// by Position.
        /// </summary>
        private List<string> GetColumnHeaders(List<string> currentRowData)
        {
            List<string> columnHeaders;
            if (FirstLineContainsHeaders)
            {
                if (currentRowData != null && currentRowData.Count() > 0)
                {
                    // ConvertAll builds a separate list, which matters because the reader refills
                    // the same row list for every later row.
                    columnHeaders = currentRowData.ConvertAll(s => (string)s.Clone()).ToList();
                }
                else
                {
                    LookupPluginHost.Log.Error("Awaiting columnheaders in first row but found nothing.");
                    throw new CsvLookupPluginException("Awaiting columnheaders in first row but found nothing.");
                }
            }
            else if (!string.IsNullOrEmpty(ColumnHeaders))
            {
                columnHeaders = ColumnHeaders.Split(';', ',').ToList();
            }
            else
            {
                columnHeaders = new List<string>();
                foreach (var field in _config.Fields)
                {
                    // In multi-file mode the file field is not a column of the csv file; its
                    // column is appended separately.
                    if (_isMultiCsvConfiguration && field == GetFieldByExtThenByName(File)) continue;
                    var name = field.FieldName;
                    var extConfig = field.ExtendedConfigurationValues.FirstOrDefault(
                        x => x.FieldName.EqualsIgnoreCase("EXT"));
                    if (extConfig != null && !string.IsNullOrEmpty(extConfig.FieldValueString))
                    {
                        name = extConfig.FieldValueString;
                    }

                    columnHeaders.Add(name);
                }
            }

            return columnHeaders;
        }

        /// <summary>
        /// Pairs headers with row values by position and keys each value by the configured
        /// FieldName of the matching field, so headers matching no field are dropped. Values stay
        /// the raw strings, yet Convert.ChangeType still runs on each, so a value that cannot
        /// become the field's type throws, for example "abc" in an "N" field. When a row has fewer
        /// values than headers, the remaining columns read as null; extra values are ignored. Two
        /// headers mapping to one field make Add throw on the duplicate key.
        /// </summary>
        private Dictionary<string, object> ParseCsvDataIntoDict(List<string> csvColumnsList,
            List<string> currentRowData)
        {
            var colData = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            var iter = currentRowData.GetEnumerator();
            // Positions the enumerator on the first value; each loop pass reads Current and then
            // advances once.
            iter.MoveNext();
            foreach (var csvColumn in csvColumnsList)
            {
                var valueFromCsv = (string)iter.Current;
                var column = GetFieldByExtThenByName(csvColumn);
                if (column != null)
                {
                    var convertedValue = Convert.ChangeType(valueFromCsv, GetTypeFromFieldType(column.FieldType));
                    colData.Add(column.FieldName, valueFromCsv);
                    if (column.FieldName.EqualsIgnoreCase(IdField))
                    {
                        colData.Add(StringEnum.GetStringValue(dvStandardField.InternalId), valueFromCsv);
                    }
                }
                iter.MoveNext();
            }

            // Checked after mapping, so a row is rejected when no header maps to the IdField
            // field.
            if (!colData.ContainsKey(IdField.ToUpper()))
            {
                var msg = string.Format(
                    "Lookup plugin {0} does not contain ID field. Please include the ID field into the SQL statement and try again!",
                    _dtoConfig.Displayname);
                LookupPluginHost.Log.Error(msg);
                throw new CsvLookupPluginException(msg);
            }

            return colData;
        }

        /// <summary>
        /// Reads all rows after the skipped leading rows. The first row read always fixes the
        /// header list, even when names come from ColumnHeaders or the configuration; that row is
        /// consumed as a header only when FirstLineContainsHeaders is set and otherwise becomes the
        /// first data row.
        /// </summary>
        private List<Dictionary<string, object>> GetData(CsvFileReader csvReader)
        {
            var rowData = new List<string>();
            var rowlist = new List<Dictionary<string, object>>();
            List<string> colData = null;
            bool parseHeader = true;
            bool skipHeaderRow = FirstLineContainsHeaders;
            for (int i = 1; i < DataStartsAtRow; i++)
            {
                csvReader.ReadRow(rowData);
            }

            while (csvReader.ReadRow(rowData))
            {
                if (parseHeader)
                {
                    colData = GetColumnHeaders(rowData);
                    // In multi-file mode the file field gets an extra trailing column, filled per
                    // row below with the bare file name as found in the folder, so filters and
                    // results on that field show which file a row came from.
                    if (_isMultiCsvConfiguration)
                    {
                        colData.Add(File);
                    }

                    parseHeader = false;
                }

                if (skipHeaderRow)
                {
                    skipHeaderRow = false;
                    continue;
                }

                if (colData != null)
                {
                    try
                    {
                        if (_isMultiCsvConfiguration)
                        {
                            rowData.Add(Path.GetFileName(csvReader.CsvFile));
                        }

                        rowlist.Add(ParseCsvDataIntoDict(colData, rowData));
                    }
                    catch (Exception ex)
                    {
                        // Any mapping failure aborts the whole load and reports the reader's
                        // current line.
                        LookupPluginHost.Log.ErrorFormat(
                            "Error while mapping csv data to columns in line {1}. Details:{0}", ex,
                            csvReader.CurrentLine);

                        throw new CsvLookupPluginException(
                            string.Format("Error while mapping csv data to columns in line {1}. Details:{0}", ex,
                                csvReader.CurrentLine), ex);
                    }
                }
            }

            return rowlist;
        }

        /// <summary>
        /// Case-insensitive match on FieldName only; returns null when no field matches.
        /// </summary>
        private LookupPluginFieldConfiguration GetFieldByName(string fieldName)
        {
            var retVal = _config.Fields.FirstOrDefault(x => x.FieldName.EqualsIgnoreCase(fieldName));
            return retVal;
        }

        /// <summary>
        /// The test is applied per field: the first field in configuration order that matches
        /// either by EXT value or by FieldName wins, both compared case-insensitively, so an
        /// earlier name match beats a later EXT match.
        /// </summary>
        private LookupPluginFieldConfiguration GetFieldByExtThenByName(string fieldName)
        {
            var retVal = _config.Fields.FirstOrDefault(x =>
                x.ExtendedConfigurationValues.Exists(e =>
                    e.FieldName.EqualsIgnoreCase("EXT") && e.FieldValueString.EqualsIgnoreCase(fieldName)) ||
                x.FieldName.EqualsIgnoreCase(fieldName));
            return retVal;
        }

        private LookupPluginFieldConfiguration GetFieldById(string fieldId)
        {
            var retVal = _config.Fields.FirstOrDefault(x => x.FieldId.Equals(fieldId));
            return retVal;
        }

        /// <summary>
        /// Maps the single-letter field types to .NET types for conversion; any other letter, and
        /// null, is treated as string.
        /// </summary>
        private Type GetTypeFromFieldType(string fieldType)
        {
            switch (fieldType)
            {
                case "B":
                    return typeof(bool);
                case "N":
                    return typeof(int);
                case "C":
                    return typeof(double);
                case "D":
                    return typeof(DateTime);
                case "S":
                    return typeof(string);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Sorts by one key per condition, the first through OrderBy and the rest through ThenBy,
        /// so earlier conditions take precedence. Keys are the values' ToString, so sorting is
        /// textual and "10" sorts before "9". Without conditions the input list is returned
        /// unchanged.
        /// </summary>
        private List<Dictionary<string, object>> OrderData(List<Dictionary<string, object>> sourceList,
            List<dvLookupSort> sortConditions)
        {
            var res = sourceList;
            if (sortConditions != null && sortConditions.Count() > 0)
            {
                bool first = true;
                IOrderedEnumerable<Dictionary<string, object>> items = null;
                foreach (var s in sortConditions)
                {
                    // cfg is declared inside the loop, so each key lambda keeps its own field even
                    // though sorting runs only at ToList; a FieldId with no configured field, or a
                    // row missing the key, throws only then.
                    var cfg = _config.Fields.FirstOrDefault(f => f.FieldId == s.FieldId);
                    if (first)
                    {
                        if (s.SortOrder == dvSortOrder.Asc)
                        {
                            // order first time (by first criteria)
                            items = sourceList.OrderBy(x => x[cfg.FieldName].ToString());
                        }
                        else
                        {
                            // order first time (by first criteria)
                            items = sourceList.OrderByDescending(x => x[cfg.FieldName].ToString());
                        }

                        first = false;
                    }
                    else
                    {
                        if (s.SortOrder == dvSortOrder.Asc)
                        {
                            // order all following times (by all following criterias)
                            items = items.ThenBy(x => x[cfg.FieldName].ToString());
                        }
                        else
                        {
                            // order all following times (by all following criterias)
                            items = items.ThenByDescending(x => x[cfg.FieldName].ToString());
                        }
                    }
                }

                res = items.ToList();
            }

            return res;
        }

        /// <summary>
        /// A null or unusable filter returns the input list itself; otherwise the expression is
        /// compiled by the in-memory query provider and applied to every row.
        /// </summary>
        private List<Dictionary<string, object>> FilterData(List<Dictionary<string, object>> sourceList,
            dvExtendedRuleElement filter)
        {
            var query = GetQuery(filter);
            if (query != null)
            {
                return sourceList.AsQueryable().Where(GetQuery(filter)).ToList();
            }
            else
            {
                return sourceList;
            }
        }

        /// <summary>
        /// Turns the rule tree into one predicate. Expression leaves become comparisons; OR groups
        /// start from false, and AND groups, which cover every other element type, start from true,
        /// so an OR group with no usable children matches nothing while such an AND group matches
        /// every row. Children that yield null, such as unknown operators, are left out.
        /// </summary>
        private Expression<Func<Dictionary<string, object>, bool>> GetQuery(dvExtendedRuleElement filter)
        {
            Expression<Func<Dictionary<string, object>, bool>> exp = null;
            if (filter != null)
            {
                if (filter.RuleElementType == dvExtendedRuleElementType.Expression)
                {
                    exp = BuildFilterExpression(filter);
                }
                else if (filter.RuleElementType == dvExtendedRuleElementType.OR)
                {
                    exp = PredicateBuilder.False<Dictionary<string, object>>();
                    foreach (var element in filter.SubItems)
                    {
                        var left = GetQuery(element);
                        if (left != null)
                        {
                            exp = PredicateBuilder.Or(exp, left);
                        }
                    }
                }
                else
                {
                    //AND
                    exp = PredicateBuilder.True<Dictionary<string, object>>();
                    foreach (var element in filter.SubItems)
                    {
                        var left = GetQuery(element);
                        if (left != null)
                        {
                            exp = PredicateBuilder.And(exp, left);
                        }
                    }
                }
            }

            return exp;
        }

        /// <summary>
        /// Returns null for an unrecognized operator. Each predicate indexes the row by the
        /// filter's field name, case-insensitively through the row dictionary's comparer, and
        /// throws when a row lacks that key; only the first filter value is compared.
        /// </summary>
        private Expression<Func<Dictionary<string, object>, bool>> BuildFilterExpression(dvExtendedRuleElement ere)
        {
            Expression<Func<Dictionary<string, object>, bool>> expression = null;
            var field = GetFieldByName(ere.Field);
            switch (ere.Operator)
            {
                case "=":
                    expression = r => GetEqual(r[ere.Field], ere.Values);
                    break;
                case "<>":
                    expression = r => GetNotEqual(r[ere.Field], ere.Values);
                    break;
                case "<=":
                    expression = r => GetLessOrEqual(r[ere.Field], ere.Values);
                    break;
                case "<":
                    expression = r => GetLess(r[ere.Field], ere.Values);
                    break;
                case ">":
                    expression = r => GetGreater(r[ere.Field], ere.Values);
                    break;
                case ">=":
                    expression = r => GetGreaterOrEqual(r[ere.Field], ere.Values);
                    break;
            }

            return expression;
        }

        /// <summary>
        /// For text, "=" is a case-insensitive containment test after removing every asterisk, and
        /// a lone asterisk matches all: "Berlin" matches "*er*" and also "er". Other types need
        /// exact equality with the parsed value, bool never matches, and null or unknown types give
        /// false.
        /// </summary>
        private bool GetEqual(object v, List<string> values)
        {
            if (v is string)
            {
                if (values[0].Equals("*")) return true;
                return ((string)v).ToUpper().Contains(values[0].Replace("*", "").ToUpper());
            }
            if (v is int) return (int)v == Convert.ToInt32(values[0]);
            if (v is double) return (double)v == Convert.ToDouble(values[0]);
            if (v is DateTime) return (DateTime)v == DateTime.Parse(values[0]);
            if (v is bool) return false;
            return false;
        }

        /// <summary>
        /// Plain negation, so "&lt;&gt;" with a lone asterisk matches nothing and "&lt;&gt;" with
        /// "er" excludes every value containing "er".
        /// </summary>
        private bool GetNotEqual(object v, List<string> values)
        {
            return !GetEqual(v, values);
        }

        /// <summary>
        /// Text compares case-insensitively as strings, so "10" counts as less than "9"; the
        /// numeric and date branches parse the filter value and apply only when the row holds such
        /// a type. The three comparisons below follow the same pattern.
        /// </summary>
        private bool GetLessOrEqual(object v, List<string> values)
        {
            if (v is string) return ((string)v).CompareIgnoreCase(values[0]) <= 0;
            if (v is int) return (int)v <= Convert.ToInt32(values[0]);
            if (v is double) return (double)v <= Convert.ToDouble(values[0]);
            if (v is DateTime) return (DateTime)v <= DateTime.Parse(values[0]);
            if (v is bool) return false;
            return false;
        }

        private bool GetLess(object v, List<string> values)
        {
            if (v is string) return ((string)v).CompareIgnoreCase(values[0]) < 0;
            if (v is int) return (int)v < Convert.ToInt32(values[0]);
            if (v is double) return (double)v < Convert.ToDouble(values[0]);
            if (v is DateTime) return (DateTime)v < DateTime.Parse(values[0]);
            if (v is bool) return false;
            return false;
        }

        private bool GetGreaterOrEqual(object v, List<string> values)
        {
            if (v is string) return ((string)v).CompareIgnoreCase(values[0]) >= 0;
            if (v is int) return (int)v >= Convert.ToInt32(values[0]);
            if (v is double) return (double)v >= Convert.ToDouble(values[0]);
            if (v is DateTime) return (DateTime)v >= DateTime.Parse(values[0]);
            if (v is bool) return false;
            return false;
        }

        private bool GetGreater(object v, List<string> values)
        {
            if (v is string) return ((string)v).CompareIgnoreCase(values[0]) > 0;
            if (v is int) return (int)v > Convert.ToInt32(values[0]);
            if (v is double) return (double)v > Convert.ToDouble(values[0]);
            if (v is DateTime) return (DateTime)v > DateTime.Parse(values[0]);
            if (v is bool) return false;
            return false;
        }

        #endregion

        /// <summary>
        /// Raised for configuration, file and mapping failures in this plugin, usually right after
        /// the same message is logged through the host.
        /// </summary>
        public class CsvLookupPluginException : Exception
        {
            public CsvLookupPluginException()
            {
            }

            public CsvLookupPluginException(string message) : base(message)
            {
            }

            public CsvLookupPluginException(string message, Exception inner) : base(message, inner)
            {
            }

            /// <summary>
            /// Lets the exception be rebuilt from serialized data through the base Exception
            /// support.
            /// </summary>
            protected CsvLookupPluginException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }
    }
}
