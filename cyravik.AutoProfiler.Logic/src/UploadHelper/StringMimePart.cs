/*
 * A MimePart whose data is a string encoded as UTF-8. Setting StringData replaces the stream, and
 * Data stays null until that happens.
 */
namespace cyravik.AutoProfiler.Logic.UploadHelper
{
    using System.IO;
    using System.Text;

    public class StringMimePart:MimePart
    {

        private Stream _data;

        public string StringData
        {
            set
            {
                this._data = new MemoryStream(Encoding.UTF8.GetBytes(value));
            }
        }

        public override Stream Data
        {
            get { return _data; }
        }
    }
}
