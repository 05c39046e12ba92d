/*
 * Reads a delimited text file as a sequence of records and returns each record as one page of
 * named fields. LoadSourceFile builds a CsvFileReader from the quote, delimiter and encoding
 * settings; that reader is the only cursor, so each call to GetFieldsWithoutPattern consumes the
 * next row, and the call for page 0 must come first because it skips the leading rows and reads or
 * generates the column names. CsvFileReader splits each line into quoted or unquoted columns, and
 * a quoted column may continue over several lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using log4net;

using cyravik.Contract.Configuration.AutoProfiler;

using cyravik.Contract;
using System.IO;


namespace cyravik.AutoProfiler.Logic.DocContent.Csv
{
    public class CsvContentParser : IDocContentParser
    {
        #region sonstige Variablen

        private string _sourceFile = null;

        private AutoProfilerSettings _apSettings = null;
        /// <summary>
        /// Null when Init gets settings of another type; LoadSourceFile and the page methods read
        /// it without a check, so Init must be given CSV settings.
        /// </summary>
        private CsvParserSettings _csvSettings = null;

        private CsvFileReader _csvReader = null;
        /// <summary>
        /// Column names in column order, built on the call for page 0; every later row is matched
        /// to them by position.
        /// </summary>
        private List<string> _fieldHeaders = null;

        private static readonly ILog log = LogManager.GetLogger("AUTOPROFILER_CSV");

        #endregion

        #region Konstruktoren



        #endregion

        #region Methoden

        #region IDocContentParser Member

        public void Init(AutoProfilerSettings apSettings)
        {
            _apSettings = apSettings;
            _csvSettings = apSettings.DocContentParserSettings as CsvParserSettings;

            
        }

        public void UnInit()
        {
        }

        public void LoadSourceFile(string fileName)
        {
            _sourceFile = fileName;

            // Only the first character of each setting is used, and an empty or null setting falls
            // back to a double quote and a semicolon; a delimiter setting of ", " therefore splits
            // on the comma alone.
            char quoteChar = string.IsNullOrEmpty(_csvSettings.QuoteChar) ? '"' : _csvSettings.QuoteChar[0];
            char delimChar = string.IsNullOrEmpty(_csvSettings.DelimiterChar) ? ';' : _csvSettings.DelimiterChar[0];
            
            // Encoding.Default stays in place for any enum value the switch does not name.
            Encoding fileEncoding = System.Text.Encoding.Default;
            switch (_csvSettings.FileEncoding)
            {
                case CsvFileEncoding.ASCII:
                    fileEncoding = System.Text.Encoding.ASCII;
                    break;
                case CsvFileEncoding.UTF8:
                    fileEncoding = System.Text.Encoding.UTF8;
                    break;
                case CsvFileEncoding.Win1252:
                    fileEncoding = System.Text.Encoding.GetEncoding(1252);
                    break;
            }
            
            // The reader opens the file here and keeps it open until UnloadSourceFile; its
            // constructor also counts the lines.
            _csvReader = new CsvFileReader(_sourceFile, fileEncoding, quoteChar, delimChar);
        }

        public void UnloadSourceFile()
        {
            _csvReader.Dispose();
        }

        public int GetNumberOfPages()
        {
            int numOfLines = _csvReader.NumOfLines;
            // Rows before DataStartsAtRow and the header row are not pages. Example: 10 lines,
            // DataStartsAtRow 3 and headers on gives 10 - 2 - 1 = 7; a DataStartsAtRow of 0 or 1
            // subtracts nothing.
            if (_csvSettings.DataStartsAtRow > 1) numOfLines -= (_csvSettings.DataStartsAtRow - 1);
            if (_csvSettings.FirstLineContainsHeaders) numOfLines--;

            return numOfLines;
        }


        /// <summary>
        /// Rows come in order from the single open reader, so pageIndex only decides whether the
        /// leading rows and headers are read first; a repeated or skipped index still returns the
        /// next unread row.
        /// </summary>
        public Dictionary<string, string> GetFieldsWithoutPattern(int pageIndex, out Dictionary<string, object> testResults)
        {
            testResults = null;

            // Page 0 resets the headers but cannot rewind the reader, so calling it again after
            // other pages reads further rows.
            if (pageIndex == 0)
            {
                _fieldHeaders = new List<string>();

                if (_csvSettings.DataStartsAtRow > 1)
                {
                    List<string> columnHeader = new List<string>();
                    // Discards DataStartsAtRow - 1 rows, for example two rows when the setting is
                    // 3.
                    for (int f=1; f< _csvSettings.DataStartsAtRow; f++)
                    {
                        _csvReader.ReadRow(columnHeader);
                    }
                }

                if (_csvSettings.FirstLineContainsHeaders)
                {
                    // The header row is read after the skipped rows, so it is the row at
                    // DataStartsAtRow.
                    _csvReader.ReadRow(_fieldHeaders);
                }
            }

            List<string> column = new List<string>();
            // At end of file ReadRow leaves the list empty, and the loop below then returns an
            // empty dictionary.
            _csvReader.ReadRow(column);

            // In der 1. Zeile die Anzahl der Felder auslesen und
            // Ein Header generieren
            if (pageIndex == 0 && column.Count > 0 && !_csvSettings.FirstLineContainsHeaders)
            {
                for (int f = 0; f < column.Count; f++)
                {
                    // Without a header row the names come from the width of the first data row:
                    // three columns give CSV1, CSV2 and CSV3. A later row with more columns than
                    // that loses the extra values.
                    _fieldHeaders.Add($"CSV{f + 1}");
                }
            }

            Dictionary<string, string> ret = new Dictionary<string, string>();
            for (int h = 0; h < _fieldHeaders.Count; h++)
            {
                if (column.Count > h)
                {
                    // Keys are upper-cased and compared case-sensitively. A row shorter than the
                    // header list simply omits the missing keys, and a repeated header name keeps
                    // the value of the later column.
                    ret[_fieldHeaders[h].ToUpper()] = column[h];
                }
            }
                
            return ret;
        }

        public string GetPageText(int pageIndex)
        {
            return string.Empty;
        }

        public bool CanHandleMultipage { get { return true; } }

        public SkipPageCheckResult CheckForSkipPage(int pageIndex)
        {
            // do nothing here...
            return new SkipPageCheckResult() { IsBlankPage = false, SkipThisPage = false };
        }

        public void StartNewTargetDocument(ref string targetDocName)
        {
        }

        public void AppendPage(int pageIndex)
        {
        }

        public void FinishDocument()
        {
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Behavior when an empty line is encountered.
    /// </summary>
    public enum EmptyLineBehavior
    {
        /// <summary>
        /// Empty lines are interpreted as a line with zero columns.
        /// </summary>
        NoColumns,
        /// <summary>
        /// Empty lines are interpreted as a end of file.
        /// </summary>
        EndOfFile,
        /// <summary>
        /// Empty lines are skipped over as though they weren't there.
        /// </summary>
        Ignore
    }

    /// <summary>
    /// Reads one record per ReadRow call from a StreamReader, using the current line and a position
    /// inside it as a cursor shared by the column readers.
    /// </summary>
    public class CsvFileReader : IDisposable
    {
        StreamReader _reader;

        /// <summary>
        /// A quoted column may replace this with the following lines, and it is null once a quoted
        /// column reaches end of file.
        /// </summary>
        string _currLine;
        int _currPos;

        EmptyLineBehavior _emptyLineBehavior;

        char _quoteChar;
        char _delimiterChar;

        int _numOfLines;

        /// <summary>
        /// Subclasses must call this constructor and define quote and delimiter characters.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public CsvFileReader(string path, Encoding enc, char quoteChar, char delimiterChar, EmptyLineBehavior emptyLineBehavior = EmptyLineBehavior.Ignore)
        {
            _reader = new StreamReader(path, enc);
            _quoteChar = quoteChar;
            _delimiterChar = delimiterChar;
            _emptyLineBehavior = emptyLineBehavior;

            // Counted by a separate full pass over the file, covering every physical line,
            // including empty ones and each line inside a multi-line quoted field.
            _numOfLines = File.ReadLines(path).Count();
        }

        public int NumOfLines { get { return _numOfLines; } }

        /// <summary>
        /// Reads row of columns into array.
        /// </summary>
        /// <param name="columns"></param>
        /// <returns>Returns true if row returned, false otherwise.</returns>
        /// <remarks>We return false on end of file in case the caller doesn't check EndOfStream().</remarks>
        public bool ReadRow(List<string> columns)
        {
            if (columns == null)
                throw new ArgumentNullException("columns");

            // Steps past empty lines: with the default Ignore an empty line is dropped, EndOfFile
            // stops at it, and NoColumns returns it as a row with no columns.
            while (true)
            {
                _currLine = _reader.ReadLine();
                _currPos = 0;

                // At end of file the list is left exactly as the caller passed it.
                if (_currLine == null)
                    return false;

                if (_currLine.Length != 0)
                    break;

                bool parseLine = false;
                switch (_emptyLineBehavior)
                {
                    case EmptyLineBehavior.EndOfFile: return false;
                    case EmptyLineBehavior.NoColumns: columns.Clear(); return true;
                    case EmptyLineBehavior.Ignore: break; //< just drop through
                    default: parseLine = true; break;
                }

                if (parseLine)
                    break;
            }

            string column;
            int numColumns = 0;

            // Example: the line a;"b;c"; gives the columns a, b;c and an empty string, because the
            // trailing delimiter is followed by one more, empty, unquoted column.
            while (true)
            {
                // A column counts as quoted only when the quote char is its first character; a
                // quote later in a column stays literal text.
                if (_currPos < _currLine.Length && _currLine[_currPos] == _quoteChar)
                    column = ReadQuotedColumn();
                else
                    column = ReadUnquotedColumn();

                // Add column to list
                if (numColumns < columns.Count)
                    columns[numColumns] = column;
                else
                    columns.Add(column);
                ++numColumns;

                // _currLine is null when a quoted column ran into end of file; otherwise each
                // column reader stops on a delimiter or at the end of the line.
                if (_currLine == null || _currPos == _currLine.Length)
                    break;

                Debug.Assert(_currLine[_currPos] == _delimiterChar);
                ++_currPos;
            }

            // If previous line had more columns than this one, remove the extras.
            if (numColumns < columns.Count)
                columns.RemoveRange(numColumns, columns.Count - numColumns);

            return true;
        }

        /// <summary>
        /// Starts on the opening quote and returns the text without quotes. A line break inside the
        /// quotes pulls in the next line, joined with Environment.NewLine, and end of file returns
        /// whatever was collected.
        /// </summary>
        string ReadQuotedColumn()
        {
            Debug.Assert(_currPos < _currLine.Length && _currLine[_currPos] == _quoteChar);
            ++_currPos;

            StringBuilder builder = new StringBuilder();

            while (true)
            {
                while (_currPos == _currLine.Length)
                {
                    _currLine = _reader.ReadLine();
                    _currPos = 0;

                    if (_currLine == null)
                        return builder.ToString() ;

                    builder.Append(System.Environment.NewLine);
                }

                if (_currLine[_currPos] == _quoteChar)
                {
                    // A doubled quote stands for one literal quote, so "a""b" gives a"b; a single
                    // quote ends the quoted part.
                    if (_currPos + 1 < _currLine.Length && _currLine[_currPos + 1] == _quoteChar)
                        ++_currPos;
                    else
                        break;
                }

                builder.Append(_currLine[_currPos++]);
            }

            // Text after the closing quote, up to the next delimiter, is appended as is: "ab"cd
            // gives abcd.
            if (_currPos < _currLine.Length)
            {
                Debug.Assert(_currLine[_currPos] == _quoteChar);
                ++_currPos;

                builder.Append(ReadUnquotedColumn());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the text from the cursor up to the next delimiter or the line end, and leaves
        /// _currPos on that delimiter or at the line length. ReadRow uses this position to decide
        /// whether another column follows.
        /// </summary>
        string ReadUnquotedColumn()
        {
            int start = _currPos;
            _currPos = _currLine.IndexOf(_delimiterChar, _currPos);

            if (_currPos == -1)
                _currPos = _currLine.Length;

            if (_currPos > start)
                return _currLine.Substring(start, _currPos - start);

            return string.Empty;
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the underlying file, so no further rows can be read afterwards.
        /// </summary>
        public void Dispose()
        {
            _reader.Close();
            _reader.Dispose();
        }

        #endregion
    }
}
