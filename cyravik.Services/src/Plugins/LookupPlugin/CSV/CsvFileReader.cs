using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace cyravik.Services.Plugins.LookupPlugin.CSV
{
    /// <summary>
    /// A forward-only CSV reader. A quoted value may cross line breaks, a doubled quote stands for
    /// a literal quote, and text after a closing quote is appended to the value.
    /// </summary>
    public class CsvFileReader : IDisposable
    {
        StreamReader _reader;

        string _currLine;
        int _currPos;

        EmptyLineBehavior _emptyLineBehavior;

        char _quoteChar;
        char _delimiterChar;

        int _numOfLines;

        int _currentLine;

        /// <summary>
        /// Subclasses must call this constructor and define quote and delimiter characters.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public CsvFileReader(string path, Encoding enc, char quoteChar, char delimiterChar, EmptyLineBehavior emptyLineBehavior = EmptyLineBehavior.Ignore)
        {
            _reader = new StreamReader(path, enc);
            CsvFile = path;
            _quoteChar = quoteChar;
            _delimiterChar = delimiterChar;
            _emptyLineBehavior = emptyLineBehavior;

            // The file is opened a second time to count its lines, since the StreamReader cannot
            // be rewound.
            _numOfLines = File.ReadLines(path).Count();
        }

        public int NumOfLines { get { return _numOfLines; } }

        /// <summary>
        /// Path of the file being read.
        /// </summary>
        public string CsvFile { get; private set; }

        /// <summary>
        /// Number of the line read last (1 = first line of the file).
        /// </summary>
        public int CurrentLine { get { return _currentLine; } }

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

            while (true)
            {
                _currLine = _reader.ReadLine();
                    if (_currLine != null) _currentLine++;
                _currPos = 0;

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

            while (true)
            {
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

                // _currLine is null only when a quoted value ran to the end of the file.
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

        string ReadQuotedColumn()
        {
            Debug.Assert(_currPos < _currLine.Length && _currLine[_currPos] == _quoteChar);
            ++_currPos;

            StringBuilder builder = new StringBuilder();

            while (true)
            {
                // When a quoted value reaches the end of a line, it goes on in the next line,
                // joined with Environment.NewLine. At end of file the text read so far is
                // returned.
                while (_currPos == _currLine.Length)
                {
                    _currLine = _reader.ReadLine();
                    if (_currLine != null) _currentLine++;
                    _currPos = 0;

                    if (_currLine == null)
                        return builder.ToString() ;

                    builder.Append(System.Environment.NewLine);
                }

                if (_currLine[_currPos] == _quoteChar)
                {
                    // A doubled quote char adds one literal quote and moves on. A single one
                    // closes the value.
                    if (_currPos + 1 < _currLine.Length && _currLine[_currPos + 1] == _quoteChar)
                        ++_currPos;
                    else
                        break;
                }

                builder.Append(_currLine[_currPos++]);
            }

            if (_currPos < _currLine.Length)
            {
                Debug.Assert(_currLine[_currPos] == _quoteChar);
                ++_currPos;

                builder.Append(ReadUnquotedColumn());
            }

            return builder.ToString();
        }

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

        public void Dispose()
        {
            _reader.Close();
            _reader.Dispose();
        }

        #endregion
    }
}
