using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;

namespace cyravik.Client.ScanModule.Win32
{
    /// <summary>
    /// Reads virtual files dropped from Outlook (mail attachments): "FileGroupDescriptor(W)" gives their names,
    /// "FileContents" one stream per name, fetched from the underlying COM data object by index.
    /// </summary>
    public class OutlookDataObject
    {
        private readonly System.Windows.IDataObject _underlyingDataObject;
        private readonly System.Runtime.InteropServices.ComTypes.IDataObject _comUnderlyingDataObject;

        public OutlookDataObject(System.Windows.IDataObject underlyingDataObject)
        {
            _underlyingDataObject = underlyingDataObject;
            // A WPF DataObject from another process wraps an OleConverter, which holds the COM data object.
            var innerData = GetField(underlyingDataObject, "_innerData");
            _comUnderlyingDataObject = GetField(innerData, "_innerData") as System.Runtime.InteropServices.ComTypes.IDataObject;
        }

        private static object GetField(object instance, string name)
        {
            return instance?.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(instance);
        }

        public object GetData(string format)
        {
            switch (format)
            {
                case "FileGroupDescriptor":
                case "FileGroupDescriptorW":
                    return ReadFileNames(format);
                case "FileContents":
                    string[] names = ReadFileNames("FileGroupDescriptorW") ?? ReadFileNames("FileGroupDescriptor");
                    MemoryStream[] contents = new MemoryStream[names.Length];
                    for (int i = 0; i < names.Length; i++)
                        contents[i] = GetData(format, i);
                    return contents;
            }
            return _underlyingDataObject.GetData(format, true);
        }

        /// <summary>
        /// FILEGROUPDESCRIPTOR: a count, then one FILEDESCRIPTOR per file (592 bytes wide, 332 ANSI) with the name
        /// at offset 72 (260 characters).
        /// </summary>
        private string[] ReadFileNames(string format)
        {
            var stream = _underlyingDataObject.GetData(format, true) as MemoryStream;
            if (stream == null)
                return null;

            bool unicode = format.EndsWith("W");
            int descriptorSize = unicode ? 592 : 332;
            byte[] bytes = stream.ToArray();
            int count = BitConverter.ToInt32(bytes, 0);
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                int offset = 4 + i * descriptorSize + 72;
                string name = unicode ? Encoding.Unicode.GetString(bytes, offset, 520) : Encoding.Default.GetString(bytes, offset, 260);
                names[i] = name.Substring(0, name.IndexOf('\0') < 0 ? name.Length : name.IndexOf('\0'));
            }
            return names;
        }

        /// <summary>Fetches the contents of the file at the index as a stream or global memory block.</summary>
        public MemoryStream GetData(string format, int index)
        {
            FORMATETC formatetc = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(format).Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };

            _comUnderlyingDataObject.GetData(ref formatetc, out STGMEDIUM medium);
            try
            {
                switch (medium.tymed)
                {
                    case TYMED.TYMED_ISTREAM:
                        {
                            IStream iStream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                            iStream.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG stat, 0);
                            byte[] data = new byte[stat.cbSize];
                            iStream.Read(data, data.Length, IntPtr.Zero);
                            Marshal.ReleaseComObject(iStream);
                            return new MemoryStream(data);
                        }
                    case TYMED.TYMED_HGLOBAL:
                        {
                            IntPtr source = GlobalLock(medium.unionmember);
                            try
                            {
                                byte[] data = new byte[GlobalSize(medium.unionmember).ToInt64()];
                                Marshal.Copy(source, data, 0, data.Length);
                                return new MemoryStream(data);
                            }
                            finally
                            {
                                GlobalUnlock(medium.unionmember);
                            }
                        }
                    default:
                        throw new NotSupportedException(string.Format("FileContents as {0} cannot be read.", medium.tymed));
                }
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalSize(IntPtr hMem);
    }
}
