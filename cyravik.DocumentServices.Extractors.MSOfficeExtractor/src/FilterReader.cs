using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace cyravik.DocumentServices.Extractors
{
    /// <summary>
    /// Reads the text of a file through the Windows IFilter registered for its type (query.dll
    /// LoadIFilter). Windows only: elsewhere the constructor throws (DllNotFoundException), which
    /// MSOfficeExtractor.GetContent reports as an extraction error.
    /// </summary>
    public class FilterReader : TextReader
    {
        private IFilter _filter;
        private readonly StringBuilder _text = new StringBuilder();
        private int _position;

        /// <summary>
        /// All text is read here, so Read, Peek and ReadToEnd only walk the buffered string.
        /// </summary>
        public FilterReader(string fileName)
        {
            object unknown;
            int hr = LoadIFilter(fileName, IntPtr.Zero, out unknown);
            if (hr != 0 || unknown == null)
                throw new IOException(string.Format("No IFilter found for {0} (HRESULT 0x{1:X8}).", fileName, hr));
            _filter = (IFilter)unknown;

            uint flags;
            // IFILTER_INIT_CANON_PARAGRAPHS | HARD_LINE_BREAKS | CANON_HYPHENS | CANON_SPACES | APPLY_INDEX_ATTRIBUTES
            _filter.Init(0x1 | 0x2 | 0x4 | 0x8 | 0x10, 0, IntPtr.Zero, out flags);
            ReadAllChunks();
        }

        private void ReadAllChunks()
        {
            char[] buffer = new char[4096];
            STAT_CHUNK chunk;
            // Any nonzero result ends the loop. This covers the normal end of chunks as well as
            // errors.
            while (_filter.GetChunk(out chunk) == 0)
            {
                // Value and property chunks are skipped; only text chunks add to the output.
                if ((chunk.flags & 1) == 0) // CHUNK_TEXT
                    continue;
                while (true)
                {
                    // On input, size is the buffer capacity; on output, it is the number of chars
                    // written.
                    uint size = (uint)buffer.Length;
                    int hr = _filter.GetText(ref size, buffer);
                    // Negative HRESULTs, including the no-more-text result, end this chunk.
                    if (hr < 0 || size == 0)
                        break;
                    _text.Append(buffer, 0, (int)size);
                    if (hr != 0) // FILTER_S_LAST_TEXT
                        break;
                }
                // A line break follows each text chunk so that chunks don't run together.
                _text.AppendLine();
            }
        }

        public override int Peek()
        {
            return _position < _text.Length ? _text[_position] : -1;
        }

        public override int Read()
        {
            return _position < _text.Length ? _text[_position++] : -1;
        }

        public override string ReadToEnd()
        {
            // At the end this returns an empty string, not null.
            string rest = _text.ToString(_position, _text.Length - _position);
            _position = _text.Length;
            return rest;
        }

        protected override void Dispose(bool disposing)
        {
            // The null check makes a second Dispose do nothing.
            if (_filter != null)
            {
                Marshal.ReleaseComObject(_filter);
                _filter = null;
            }
            base.Dispose(disposing);
        }

        [DllImport("query.dll", CharSet = CharSet.Unicode)]
        private static extern int LoadIFilter(string pwcsPath, IntPtr pUnkOuter, [MarshalAs(UnmanagedType.IUnknown)] out object ppIUnk);

        [StructLayout(LayoutKind.Sequential)]
        private struct FULLPROPSPEC
        {
            public Guid guidPropSet;
            public uint ulKind;
            public IntPtr propid;
        }

        /// <summary>
        /// Field order and types must match the native STAT_CHUNK layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct STAT_CHUNK
        {
            public uint idChunk;
            public int breakType;
            public int flags;
            public uint locale;
            public FULLPROPSPEC attribute;
            public uint idChunkSource;
            public uint cwcStartSource;
            public uint cwcLenSource;
        }

        /// <summary>
        /// Method order must match the native vtable. Reordering or removing entries calls the
        /// wrong methods.
        /// </summary>
        [ComImport, Guid("89BCB740-6119-101A-BCB7-00DD010655AF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFilter
        {
            [PreserveSig] int Init(uint grfFlags, uint cAttributes, IntPtr aAttributes, out uint pFlags);
            [PreserveSig] int GetChunk(out STAT_CHUNK pStat);
            [PreserveSig] int GetText(ref uint pcwcBuffer, [Out, MarshalAs(UnmanagedType.LPArray)] char[] awcBuffer);
            [PreserveSig] int GetValue(out IntPtr ppPropValue);
            [PreserveSig] int BindRegion(IntPtr origPos, ref Guid riid, out IntPtr ppunk);
        }
    }
}
