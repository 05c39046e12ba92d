// Stand-in for Microsoft.Office.Interop.Word: a plain in-memory Word (application, documents) with the
// members the add-in 047 calls, so that its code runs without Word. A document's content is kept as bytes
// and written as they are by Save/SaveAs.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatTemplate = 1, wdFormatText = 2, wdFormatRTF = 6, wdFormatXMLDocument = 12, wdFormatDocumentDefault = 16, wdFormatPDF = 17 }

    public interface _Application
    {
        Document ActiveDocument { get; }
    }

    public class ApplicationClass : _Application
    {
        public ApplicationClass() { Documents = new Documents(); }
        public Documents Documents { get; }
        public Document ActiveDocument { get { return Documents.Active; } }
    }

    public class Documents
    {
        private readonly List<Document> _list = new List<Document>();
        internal Document Active;

        public int Count { get { return _list.Count; } }

        /// <summary>A new, never saved document: "Document1", "Document2", ...</summary>
        public Document Add()
        {
            var d = new Document(null, "Document" + (_list.Count + 1), new byte[0]);
            _list.Add(d);
            return Active = d;
        }

        public Document Open(object FileName)
        {
            var path = Path.GetFullPath((string)FileName);
            var d = new Document(path, Path.GetFileName(path), File.ReadAllBytes(path));
            d.SaveFormat = string.Equals(Path.GetExtension(path), ".doc", StringComparison.OrdinalIgnoreCase) ? (int)WdSaveFormat.wdFormatDocument : (int)WdSaveFormat.wdFormatXMLDocument;
            _list.Add(d);
            return Active = d;
        }
    }

    public class Document
    {
        private string _path;

        internal Document(string path, string name, byte[] content)
        {
            _path = path;
            Name = name;
            Content = content;
            SaveFormat = (int)WdSaveFormat.wdFormatXMLDocument;
        }

        /// <summary>The document's bytes (the stand-in does not lay out text).</summary>
        public byte[] Content { get; set; }
        public string Name { get; private set; }
        /// <summary>Path and name; for a never saved document just its name.</summary>
        public string FullName { get { return _path ?? Name; } }
        public int SaveFormat { get; internal set; }

        public void Save()
        {
            if (_path == null) throw new InvalidOperationException("Word stand-in: a new document needs SaveAs.");
            File.WriteAllBytes(_path, Content);
        }

        public void SaveAs(object FileName = null, object FileFormat = null)
        {
            _path = Path.GetFullPath((string)FileName);
            Name = Path.GetFileName(_path);
            if (FileFormat != null) SaveFormat = Convert.ToInt32(FileFormat);
            File.WriteAllBytes(_path, Content);
        }
    }
}
