/*
 * Writes export metadata as a CSV file, one row per exported item, under a header that lists every
 * column seen. InitMetadataFile must run first, because it opens the temporary data file and the
 * column map that AddMetadataRow uses as it writes each row. Columns can first appear in later
 * rows, so the header is only known at the end. FinishMetadataFile then writes that header to the
 * final file and copies the buffered rows after it. Dispose closes the temporary writer and
 * deletes the temporary file if it still exists.
 */
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Linq;

namespace cyravik.Services.Export
{
	internal class CsvMetadataGenerator : IExportMetadataGenerator, IDisposable
	{
		private Usersessions _activeUserSession = null;
		private string _metadataFile = null;
		private string _csvDataFile = null;
		private TextWriter _csvDataWriter = null;
		private bool _isFirstRow = true;
		/// <summary>
		/// Maps a field id to its column, whose ColumnIndex gives both the cell position and the
		/// header order; id 0 is taken by the original file name column.
		/// </summary>
		private Dictionary<Int32, ExportColumn> _columnDictionary = null;
		private int _columnCounter = 0;

		public string MetadataFileExtension {
			get {
				return "csv";
			}
		}

		public void InitMetadataFile(Usersessions activeUserSession, Contract.Operations.ExportFunctions.GetExportSet request, string metadataFile)
		{
			_activeUserSession = activeUserSession;
			_metadataFile = metadataFile;
			_csvDataFile = Path.GetTempFileName();
			_csvDataWriter = new StreamWriter(_csvDataFile, false, Encoding.Default);
			_columnDictionary = new Dictionary<int, ExportColumn>();
		}

		public void AddMetadataRow(int depth, IList<dvObjectProperty> propList, string docFilePath)
		{
			// The first row fixes the leading columns: the original file name at index 0, then
			// each field with a negative id, in list order.
			if (_isFirstRow) {
				_isFirstRow = false;
				// Build column dictionary
				string colCategory = Resources.Web.ResourceManager.GetString("view.object.Versions.colOriginalFilename");
				ExportColumn newColumn = new ExportColumn() { ColumnId = 0, ColumnIndex = _columnCounter++, ColumnHeader = colCategory, ColumnCategory = colCategory };
				_columnDictionary[newColumn.ColumnId] = newColumn;
				foreach (var prop in propList) {
					if (prop.FieldId < 0) {
						// A category that starts with "&SYS" keeps only the text from its first
						// space on, space included; any other category is used as it is.
						colCategory = !(String.IsNullOrEmpty(prop.Category) || !prop.Category.StartsWith("&SYS")) ? prop.Category.Substring(prop.Category.IndexOf(" ")) : prop.Category;
						newColumn = new ExportColumn() { ColumnId = prop.FieldId, ColumnIndex = _columnCounter++, ColumnHeader = prop.FieldPrompt, ColumnCategory = colCategory };
						_columnDictionary[prop.FieldId] = newColumn;
					}
				}
			}

			List<string> rowData = new List<string>();
			// Original file name
			string originalFile = string.IsNullOrEmpty(docFilePath) ? "" : docFilePath;
			rowData.Add(clsHelper.StringToCSVCell(originalFile));

			foreach (var prop in propList) {
				// Fields with id 0 get no column, so their value is never written.
				if (prop.FieldId != 0) {
					if (!_columnDictionary.ContainsKey(prop.FieldId)) {
						ExportColumn newColumn = new ExportColumn() { ColumnId = prop.FieldId, ColumnIndex = _columnCounter++, ColumnHeader = clsHelper.StringToCSVCell(prop.FieldPrompt), ColumnCategory = prop.Category };
						_columnDictionary[prop.FieldId] = newColumn;
					}
					prop.Position = _columnDictionary[prop.FieldId].ColumnIndex;
				}

				// Any value transformation for CSV goes here
				switch (prop.FieldType.ToUpper()) {
				case "B":
					prop.FieldValueString = prop.FieldValueBool.HasValue ? prop.FieldValueBool.ToString() : string.Empty;
					break;
				case "C":
					prop.FieldValueString = prop.FieldValueCurrency.HasValue ? prop.FieldValueCurrency.ToString() : string.Empty;
					break;
				case "D":
					prop.FieldValueString = prop.FieldValueDateTime.HasValue ? string.Format("{0} {1}", prop.FieldValueDateTime.Value.ToShortDateString(), prop.FieldValueDateTime.Value.ToShortTimeString()) : string.Empty;
					break;
				case "N":
					prop.FieldValueString = prop.FieldValueNumeric.HasValue ? prop.FieldValueNumeric.ToString() : string.Empty;
					break;
				}
				ExportColumn column;
				if (prop.FieldId != 0 && _columnDictionary.TryGetValue(prop.FieldId, out column)) {
					// Pads the row up to the column's index so a column added late lands in its
					// own cell; e.g. with only the file name cell present and ColumnIndex 3, cells
					// 1 to 3 are added empty and then cell 3 is set.
					while (rowData.Count <= column.ColumnIndex)
						rowData.Add(string.Empty);
					rowData[column.ColumnIndex] = clsHelper.StringToCSVCell(prop.FieldValueString);
				}
			}

			// Cells are joined with the current UI culture's list separator, so the delimiter
			// depends on the thread's culture.
			_csvDataWriter.WriteLine(String.Join(Thread.CurrentThread.CurrentUICulture.TextInfo.ListSeparator, rowData));
		}

		public void FinishMetadataRow()
		{
		}

		public void FinishMetadataFile()
		{
			// Open final output file, write header then copy the rest from csvDataFile
			if (_csvDataWriter != null) {
				_csvDataWriter.Close();
				_csvDataWriter.Dispose();
				// Setting the writer to null keeps Dispose from closing it a second time.
				_csvDataWriter = null;
			}
			using (TextWriter writer = new StreamWriter(_metadataFile, false, Encoding.Default)) {
				// The header and rows are written only if AddMetadataRow ran at least once;
				// otherwise the temporary file is left for Dispose to delete.
				if (!_isFirstRow) {
					// Header
					writer.WriteLine(String.Join(Thread.CurrentThread.CurrentUICulture.TextInfo.ListSeparator, _columnDictionary.Values.OrderBy(x => x.ColumnIndex).Select(col => col.ColumnHeader)));
					// Data
					using (TextReader reader = new StreamReader(_csvDataFile, Encoding.Default)) {
						string currentLine;
						while ((currentLine = reader.ReadLine()) != null) {
							writer.WriteLine(currentLine);
						}
						reader.Close();
					}
					File.Delete(_csvDataFile);
				}
				writer.Close();
			}
		}

		public void Dispose()
		{
			if (_csvDataWriter != null) {
				_csvDataWriter.Close();
				_csvDataWriter.Dispose();
			}
			if (File.Exists(_csvDataFile))
				File.Delete(_csvDataFile);
		}
	}
}
