using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using IDataObject = System.Windows.Forms.IDataObject;

namespace cyravik.Client.Helper
{
    /// <summary>
    /// Reads "virtual files" from a drop (mails and attachments dragged out of Outlook, files out
    /// of archives): "FileGroupDescriptorW" gives their names (string[]), "FileContents" their
    /// content (MemoryStream[], one per name, fetched per index from the COM data object as
    /// stream, storage or global memory). Any other format is passed through.
    /// </summary>
    public class FileBasedDataObject
    {
        /// <summary>
        /// These are the size of one FILEDESCRIPTORW and the offset of its cFileName field within
        /// it.
        /// </summary>
        private const int FileDescriptorSize = 592;
        private const int FileNameOffset = 72;
        private readonly IDataObject _data;

        public FileBasedDataObject(IDataObject data)
        {
            _data = data;
        }

        public object GetData(string format)
        {
            switch (format)
            {
                case "FileGroupDescriptorW":
                    return GetFileNames();
                case "FileContents":
                    // The number of names decides how many contents are fetched. Each one is
                    // requested separately by its index.
                    MemoryStream[] contents = new MemoryStream[GetFileNames().Length];
                    for (int i = 0; i < contents.Length; i++)
                        contents[i] = GetFileContent(i);
                    return contents;
                default:
                    return _data.GetData(format);
            }
        }

        /// <summary>The names of FILEGROUPDESCRIPTORW: a count, then 592-byte FILEDESCRIPTORW entries.</summary>
        private string[] GetFileNames()
        {
            MemoryStream descriptor = (MemoryStream)_data.GetData("FileGroupDescriptorW");
            byte[] bytes = descriptor.ToArray();
            // The first 4 bytes hold the entry count, and the entries start at byte 4.
            int count = BitConverter.ToInt32(bytes, 0);
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
            {
                // cFileName holds 520 bytes, which is 260 UTF-16 characters. For example, entry
                // 1's name starts at byte 4 + 592 + 72 = 668.
                string name = Encoding.Unicode.GetString(bytes, 4 + i * FileDescriptorSize + FileNameOffset, 520);
                // The field is padded with NULs, so the name ends at the first one, or at 260
                // characters if there is none.
                names[i] = name.Substring(0, name.IndexOf('\0') < 0 ? name.Length : name.IndexOf('\0'));
            }
            return names;
        }

        private MemoryStream GetFileContent(int index)
        {
            FORMATETC format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_ISTORAGE | TYMED.TYMED_HGLOBAL
            };
            STGMEDIUM medium;
            ((ComDataObject)_data).GetData(ref format, out medium);
            try
            {
                switch (medium.tymed)
                {
                    case TYMED.TYMED_ISTREAM:
                        return ReadStream((IStream)Marshal.GetObjectForIUnknown(medium.unionmember));
                    case TYMED.TYMED_ISTORAGE:
                        return ReadStorage((IStorage)Marshal.GetObjectForIUnknown(medium.unionmember));
                    case TYMED.TYMED_HGLOBAL:
                        int size = (int)GlobalSize(medium.unionmember);
                        byte[] bytes = new byte[size];
                        Marshal.Copy(GlobalLock(medium.unionmember), bytes, 0, size);
                        GlobalUnlock(medium.unionmember);
                        return new MemoryStream(bytes);
                    default:
                        throw new NotSupportedException("Unsupported medium " + medium.tymed);
                }
            }
            finally
            {
                // This runs on every path, including the unsupported-medium throw. Everything
                // returned is a managed copy, so nothing points into the freed medium.
                ReleaseStgMedium(ref medium);
            }
        }

        private static MemoryStream ReadStream(IStream stream)
        {
            MemoryStream result = new MemoryStream();
            byte[] buffer = new byte[65536];
            IntPtr readPtr = Marshal.AllocCoTaskMem(sizeof(int));
            try
            {
                while (true)
                {
                    // IStream.Read reports its count through a pointer, hence the 4-byte COM
                    // allocation read back below.
                    stream.Read(buffer, buffer.Length, readPtr);
                    int read = Marshal.ReadInt32(readPtr);
                    // A read of zero bytes marks the end of the stream.
                    if (read <= 0)
                        break;
                    result.Write(buffer, 0, read);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(readPtr);
                Marshal.ReleaseComObject(stream);
            }
            // The stream is rewound so that readers start at byte 0.
            result.Position = 0;
            return result;
        }

        /// <summary>A structured storage (an Outlook .msg): copied into a storage on memory and read as a file.</summary>
        private static MemoryStream ReadStorage(IStorage storage)
        {
            ILockBytes lockBytes;
            IStorage copy;
            // true ties the HGLOBAL's lifetime to lockBytes, so releasing lockBytes in the finally
            // frees the memory.
            Marshal.ThrowExceptionForHR(CreateILockBytesOnHGlobal(IntPtr.Zero, true, out lockBytes));
            Marshal.ThrowExceptionForHR(StgCreateDocfileOnILockBytes(lockBytes, 0x00001012, 0, out copy));
            try
            {
                // With no exclusions, every stream and sub-storage is copied.
                storage.CopyTo(0, null, IntPtr.Zero, copy);
                lockBytes.Flush();
                copy.Commit(0);
                System.Runtime.InteropServices.ComTypes.STATSTG stat;
                // Flag 1 is STATFLAG_NONAME, so no name string is allocated; only cbSize is used.
                lockBytes.Stat(out stat, 1);
                byte[] bytes = new byte[stat.cbSize];
                lockBytes.ReadAt(0, bytes, bytes.Length, null);
                return new MemoryStream(bytes);
            }
            finally
            {
                Marshal.ReleaseComObject(copy);
                Marshal.ReleaseComObject(lockBytes);
                Marshal.ReleaseComObject(storage);
            }
        }

        /// <summary>
        /// COM calls by vtable slot, not by name. These methods follow IStorage's slot order, so
        /// none may be moved or removed.
        /// </summary>
        [ComImport, Guid("0000000b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IStorage
        {
            void CreateStream(string name, int mode, int reserved1, int reserved2, out IStream stream);
            void OpenStream(string name, IntPtr reserved1, int mode, int reserved2, out IStream stream);
            void CreateStorage(string name, int mode, int reserved1, int reserved2, out IStorage storage);
            void OpenStorage(string name, IStorage priority, int mode, IntPtr exclude, int reserved, out IStorage storage);
            void CopyTo(int ciidExclude, Guid[] rgiidExclude, IntPtr snbExclude, IStorage destination);
            void MoveElementTo(string name, IStorage destination, string newName, int flags);
            void Commit(int commitFlags);
            void Revert();
            void EnumElements(int reserved1, IntPtr reserved2, int reserved3, out object enumerator);
            void DestroyElement(string name);
            void RenameElement(string oldName, string newName);
            void SetElementTimes(string name, System.Runtime.InteropServices.ComTypes.FILETIME created, System.Runtime.InteropServices.ComTypes.FILETIME accessed, System.Runtime.InteropServices.ComTypes.FILETIME modified);
            void SetClass(ref Guid clsid);
            void SetStateBits(int stateBits, int mask);
            void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG statstg, int statFlag);
        }

        /// <summary>
        /// As with IStorage, the declaration order must match ILockBytes' vtable order.
        /// </summary>
        [ComImport, Guid("0000000a-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ILockBytes
        {
            void ReadAt(long offset, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] buffer, int count, [Out] int[] read);
            void WriteAt(long offset, byte[] buffer, int count, [Out] int[] written);
            void Flush();
            void SetSize(long size);
            void LockRegion(long offset, long count, int lockType);
            void UnlockRegion(long offset, long count, int lockType);
            void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG statstg, int statFlag);
        }

        [DllImport("ole32.dll")]
        private static extern int CreateILockBytesOnHGlobal(IntPtr hGlobal, bool deleteOnRelease, out ILockBytes lockBytes);

        [DllImport("ole32.dll")]
        private static extern int StgCreateDocfileOnILockBytes(ILockBytes lockBytes, uint mode, uint reserved, out IStorage storage);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr hMem);
    }
}
