/*
 * Parses the same count-prefixed list of two-byte entries as IccCurveType and forwards its scaling
 * helpers to it, so values behave identically apart from entry order.
 */
namespace Mivoza.Pdf.NetStandard {
    internal class OptionsProvider : IccTagType {
        internal int[] variableToken;
        internal int rootSession;
        internal int userDataLength;
        internal int propStoreMap;
        /// <summary>
        /// Same layout and checks as IccCurveType, but the entries are stored in reverse order.
        /// </summary>
        protected internal OptionsProvider(int tag, byte[] data, int offset) : base(tag, data, offset, offset + 8) {
            propStoreMap = IccBigEndianReader.CopyPath(data, offset);
            this.userDataLength = IccBigEndianReader.CopyPath(data, offset + 4);
            this.rootSession = IccBigEndianReader.CopyPath(data, offset + 8);
            // Rejects a negative count or one that runs past the array, using long so count * 2
            // cannot overflow.
            if (this.rootSession < 0 || (long)offset + 12 + (long)this.rootSession * 2 > data.Length) {
                throw new System.IO.InvalidDataException("Array length exceeds the available data.");
            }
            this.variableToken = new int[this.rootSession];
            for (int i = 0; i < this.rootSession; i++) {
                // With count 3, the entry read first lands at index 2 and the last at index 0.
                this.variableToken[this.rootSession - 1 - i] = IccBigEndianReader.CheckAssembly(data, offset + 12 + i * 2) & 65535;
            }
        }
        internal static double RemoveStub(int value) {
            return IccCurveType.RemoveStub(value);
        }
        internal static short RebuildSolution(int value) {
            // The int is widened to double before being scaled by 65535 and rounded.
            return IccCurveType.RebuildSolution(value);
        }
        internal static double ListResource(int value) {
            return IccCurveType.ListResource(value);
        }
        internal int SelectPane(int index) {
            // Indexes the reversed array, so index 0 yields the last entry in the data.
            return this.variableToken[index];
        }
    }
}
