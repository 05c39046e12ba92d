// Stand-in for Microsoft.Office.Interop.Excel: a plain in-memory Excel (application, workbooks) with the
// members the add-in 047 calls, so that its code runs without Excel. A workbook's content is kept as bytes
// and written as they are by Save/SaveAs.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlCSV = 6, xlExcel4 = 33, xlExcel5 = 39, xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52, xlExcel8 = 56, xlWorkbookNormal = -4143 }
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    public interface _Application
    {
        Workbook ActiveWorkbook { get; }
    }

    public class ApplicationClass : _Application
    {
        public ApplicationClass() { Workbooks = new Workbooks(); }
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get { return Workbooks.Active; } }
    }

    public class Workbooks
    {
        private readonly List<Workbook> _list = new List<Workbook>();
        internal Workbook Active;

        public int Count { get { return _list.Count; } }

        /// <summary>A new, never saved workbook: "Book1", "Book2", ...</summary>
        public Workbook Add(object Template = null)
        {
            var w = new Workbook(null, "Book" + (_list.Count + 1), new byte[0], XlFileFormat.xlOpenXMLWorkbook);
            _list.Add(w);
            return Active = w;
        }

        public Workbook Open(string Filename)
        {
            // A missing file comes out as FileNotFoundException from File.ReadAllBytes, whereas
            // Excel raises a COM exception.
            var path = Path.GetFullPath(Filename);
            XlFileFormat format;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xls": format = XlFileFormat.xlExcel8; break;
                case ".xlsm": format = XlFileFormat.xlOpenXMLWorkbookMacroEnabled; break;
                case ".csv": format = XlFileFormat.xlCSV; break;
                default: format = XlFileFormat.xlOpenXMLWorkbook; break;
            }
            var w = new Workbook(path, Path.GetFileName(path), File.ReadAllBytes(path), format);
            _list.Add(w);
            return Active = w;
        }
    }

    public class Workbook
    {
        private string _path;

        internal Workbook(string path, string name, byte[] content, XlFileFormat format)
        {
            _path = path;
            Name = name;
            Content = content;
            FileFormat = format;
        }

        /// <summary>The workbook's bytes (the stand-in does not calculate sheets).</summary>
        public byte[] Content { get; set; }
        public string Name { get; private set; }
        /// <summary>Path and name; for a never saved workbook just its name.</summary>
        public string FullName { get { return _path ?? Name; } }
        public XlFileFormat FileFormat { get; private set; }

        public void Save()
        {
            if (_path == null) throw new InvalidOperationException("Excel stand-in: a new workbook needs SaveAs.");
            File.WriteAllBytes(_path, Content);
        }

        /// <summary>
        /// Only FileFormat is taken from the arguments, and it changes nothing but the reported
        /// format; Password, AccessMode and the rest are ignored, whereas Excel converts the file
        /// to the chosen format and applies them.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
            XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            _path = Path.GetFullPath((string)Filename);
            Name = Path.GetFileName(_path);
            if (FileFormat is XlFileFormat f) this.FileFormat = f;
            File.WriteAllBytes(_path, Content);
        }
    }
}
