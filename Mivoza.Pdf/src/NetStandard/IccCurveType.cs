/*
 * Reads a tag body from a byte array: three values at four-byte steps from offset, the third being
 * an entry count, then that many two-byte entries kept as unsigned ints; static helpers scale raw
 * values to and from doubles.
 */
namespace Mivoza.Pdf.NetStandard {
    internal class IccCurveType : IccTagType {
        internal int[] variableToken;
        internal int rootSession;
        internal int userDataLength;
        internal int propStoreMap;
        protected internal IccCurveType(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8) {
            propStoreMap = IccBigEndianReader.CopyPath(data, offset);
            this.userDataLength = IccBigEndianReader.CopyPath(data, offset + 4);
            this.rootSession = IccBigEndianReader.CopyPath(data, offset + 8);
            // Long arithmetic keeps a huge count from overflowing; offset 0 with count 3 needs 18
            // bytes.
            if (this.rootSession < 0 || (long)offset + 12 + (long)this.rootSession * 2 > data.Length) {
                throw new System.IO.InvalidDataException("Array length exceeds the available data.");
            }
            this.variableToken = new int[this.rootSession];
            for (int i = 0; i < this.rootSession; i++) {
                // Masking keeps the low 16 bits, so each entry is 0 to 65535.
                this.variableToken[i] = IccBigEndianReader.CheckAssembly(data, offset + 12 + i * 2) & 65535;
            }
        }
        internal static double RemoveStub(int value) {
            return (double)value / 65535.0;
        }
        internal static short RebuildSolution(double value) {
            // Rounds half up: 0.25 gives 16384.
            return (short)System.Math.Floor(value * 65535 + 0.5);
        }
        internal static double ListResource(int value) {
            return (double)value / 256.0;
        }
        internal int SelectPane(int index) {
            return this.variableToken[index];
        }
    }
}
