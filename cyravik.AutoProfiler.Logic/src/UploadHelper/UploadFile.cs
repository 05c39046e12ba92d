/*
 * Describes one file for an upload: the stream to send, the form field name, the file name and the
 * content type. The path-based constructors open the file for reading and keep only its name
 * without the folder. The single-argument constructor uses no field name and
 * application/octet-stream as the content type.
 */
namespace cyravik.AutoProfiler.Logic.UploadHelper
{
    using System.IO;

    public class UploadFile
    {

        private Stream _data;
        private string _fieldName;
        private string _fileName;
        private string _contentType;

        public UploadFile(Stream data, string fieldName, string fileName, string contentType)
        {
            this._data = data;
            this._fieldName = fieldName;
            this._fileName = fileName;
            this._contentType = contentType;
        }

        /// <summary>
        /// The stream opened here is not disposed by this class; whoever uses the UploadFile owns
        /// it.
        /// </summary>
        public UploadFile(string fileName, string fieldName, string contentType)
            : this(File.OpenRead(fileName), fieldName, Path.GetFileName(fileName), contentType)
        {
        }

        public UploadFile(string fileName)
            : this(fileName, null, "application/octet-stream")
        {
        }

        public Stream Data
        {
            get { return this._data; }
            set { this._data = value; }
        }

        public string FieldName
        {
            get { return this._fieldName; }
            set { this._fieldName = value; }
        }

        public string FileName
        {
            get { return this._fileName; }
            set { this._fileName = value; }
        }

        public string ContentType
        {
            get { return this._contentType; }
            set { this._contentType = value; }
        }
    }
}
