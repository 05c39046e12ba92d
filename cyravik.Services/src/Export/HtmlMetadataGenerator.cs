/*
 * Writes export metadata as an HTML page, rendering each exported item as a table row and
 * buffering the rows in a temporary file until the column set is complete. InitMetadataFile must
 * run first to open that file and the column map. AddMetadataRow registers columns, formats typed
 * values as strings and passes the property list to a row template. FinishMetadataFile writes the
 * page header and, if any row was added, the table header built from the ordered columns, the
 * buffered rows and the closing table tags. It always closes the page, and Dispose closes the
 * temporary writer and deletes the file if it remains.
 */
using cyravik.Contract.Common;
using cyravik.Data.Dal;
using cyravik.Services.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

namespace cyravik.Services.Export
{
	internal class HtmlMetadataGenerator : IExportMetadataGenerator, IDisposable
	{
		private Usersessions _activeUserSession = null;
		private string _metadataFile = null;
		private string _htmlDataFile = null;
		private TextWriter _htmlDataWriter = null;
		private bool _isFirstRow = true;
		/// <summary>
		/// Starts false, so the first row gets the "oddrow" class, and the classes alternate after
		/// that.
		/// </summary>
		private bool _isEvenRow = false;
		private Dictionary<Int32, ExportColumn> _columnDictionary = null;
		private int _columnCounter = 0;

		public string MetadataFileExtension {
			get {
				return "html";
			}
		}

		public void InitMetadataFile(Usersessions activeUserSession, Contract.Operations.ExportFunctions.GetExportSet request, string metadataFile)
		{
			_activeUserSession = activeUserSession;
			_metadataFile = metadataFile;
			_htmlDataFile = Path.GetTempFileName();
			_htmlDataWriter = new StreamWriter(_htmlDataFile, false, Encoding.Default);
			_columnDictionary = new Dictionary<Int32, ExportColumn>();
		}

		public void AddMetadataRow(int depth, IList<dvObjectProperty> propList, string docFilePath)
		{
			// The first row fixes the leading columns: each field with a negative id, in list
			// order.
			if (_isFirstRow) {
				_isFirstRow = false;
				foreach (var prop in propList) {
					if (prop.FieldId < 0) {
						// A category that starts with "&" and has a space after its first
						// character keeps only the text from that space on, space included; e.g.
						// "&X Dates" gives " Dates".
						string fieldCategory = (prop.Category.StartsWith("&") && prop.Category.IndexOf(" ") > 0) ? prop.Category.Substring(prop.Category.IndexOf(" ")) : prop.Category;
						ExportColumn newColumn = new ExportColumn() { ColumnId = prop.FieldId, ColumnIndex = _columnCounter++, ColumnHeader = prop.FieldPrompt, ColumnCategory = fieldCategory };
						_columnDictionary[prop.FieldId] = newColumn;
					}
				}
			}

			HtmlTableRow htmlRowGenerator = null;
			string htmlDataString = null;

			foreach (var prop in propList) {
				// In every row only positive ids can add a column, appended after the existing
				// ones; Position is set only for these fields.
				if (prop.FieldId > 0) {
					string fieldCategory = (prop.Category.StartsWith("&") && prop.Category.IndexOf(" ") > 0) ? prop.Category.Substring(prop.Category.IndexOf(" ")) : prop.Category;
					if (!_columnDictionary.ContainsKey(prop.FieldId)) {
						ExportColumn newColumn = new ExportColumn() { ColumnId = prop.FieldId, ColumnIndex = _columnCounter++, ColumnHeader = prop.FieldPrompt, ColumnCategory = fieldCategory };
						_columnDictionary[prop.FieldId] = newColumn;
					}
					prop.Position = _columnDictionary[prop.FieldId].ColumnIndex;
				}

				// Any value transformation for HTML goes here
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
			}

			// The template gets the property list after Position and FieldValueString were set
			// above, plus the file path, depth and row class.
			htmlRowGenerator = new HtmlTableRow {
				RowClass = _isEvenRow ? "evenrow" : "oddrow",
				PropertyList = propList,
				DocFilePath = docFilePath,
				Depth = depth
			};
			htmlDataString = htmlRowGenerator.TransformText();
			// Write adds no line break of its own; FinishMetadataFile copies the buffer line by
			// line with WriteLine.
			_htmlDataWriter.Write(htmlDataString);
			_isEvenRow = !_isEvenRow;
		}

		public void FinishMetadataRow()
		{
		}

		public void FinishMetadataFile()
		{
			// Open final output file, write header, copy the rows from htmlDataFile, add footer
			if (_htmlDataWriter != null) {
				_htmlDataWriter.Close();
				_htmlDataWriter.Dispose();
			}

			using (TextWriter writer = new StreamWriter(_metadataFile, false, Encoding.Default)) {
				HtmlPageHeader htmlPageHeader = new HtmlPageHeader {
					ExportTitle = "Export",
					ExportUser = _activeUserSession.Userloginname,
					ExportDate = DateTime.Now,
					lblExportUser = LocalizedMessageHelper.GetFixedFieldPrompt(_activeUserSession, "UserName") + ":",
					lblExportDate = LocalizedMessageHelper.GetFixedFieldPrompt(_activeUserSession, "EventRaisedTimeStamp") + ":"
				};
				string htmlPageHeaderData = htmlPageHeader.TransformText();
				writer.Write(htmlPageHeaderData);

				// An export with no rows gets only the page header and the closing body and html
				// tags.
				if (!_isFirstRow) {
					List<ExportColumn> columnList = _columnDictionary.Values.OrderBy(x => x.ColumnIndex).ToList();
					HtmlTableHeader htmlTableHeader = new HtmlTableHeader { ColumnList = columnList };
					string htmlTableHeaderData = htmlTableHeader.TransformText();
					writer.Write(htmlTableHeaderData);
					using (TextReader reader = new StreamReader(_htmlDataFile, Encoding.Default)) {
						string currentLine;
						while ((currentLine = reader.ReadLine()) != null) {
							writer.WriteLine(currentLine);
						}
						reader.Close();
					}
					// The temporary file is deleted once copied; when no row was added, Dispose
					// removes it instead.
					File.Delete(_htmlDataFile);
					writer.WriteLine("</tbody></table>");
				}
				writer.WriteLine("</body></html>");
				writer.Close();
			}
		}

		public void Dispose()
		{
			if (_htmlDataWriter != null) {
				_htmlDataWriter.Close();
				_htmlDataWriter.Dispose();
			}
			if (File.Exists(_htmlDataFile))
				File.Delete(_htmlDataFile);
		}
	}
}
