namespace Mivoza.Pdf.NetStandard {
    /// <summary>
    /// Big-endian readers for the numbers of an ICC profile (the tag types built on IccTagType).
    /// </summary>
    internal static class IccBigEndianReader {
        /// <summary>
        /// Reads a signed 32-bit big-endian int at offset.
        /// </summary>
        internal static int CopyPath(byte[] data, int offset) {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
        /// <summary>
        /// Reads a signed 16-bit big-endian value at offset, so 0xFFFF gives -1.
        /// </summary>
        internal static short CheckAssembly(byte[] data, int offset) {
            return (short)((data[offset] << 8) | data[offset + 1]);
        }
        /// <summary>
        /// Reads an XYZ number: three 16.16 fixed-point ints, IccXyzNumber.Size bytes in all.
        /// </summary>
        internal static IccXyzNumber ReduceTextFile(byte[] data, int offset) {
            return new IccXyzNumber(CopyPath(data, offset), CopyPath(data, offset + 4), CopyPath(data, offset + 8));
        }
    }
}
