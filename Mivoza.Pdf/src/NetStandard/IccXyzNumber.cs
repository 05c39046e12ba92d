namespace Mivoza.Pdf.NetStandard {
    internal class IccXyzNumber {
        internal static readonly int variableToken;
        internal int rootSession;
        internal int userDataLength;
        internal int propStoreMap;
        static IccXyzNumber() {
            variableToken = 12;
        }
        internal IccXyzNumber(int firstValue, int secondValue, int thirdValue) {
            this.rootSession = firstValue;
            this.userDataLength = secondValue;
            propStoreMap = thirdValue;
        }
        /// <summary>
        /// Converts to 16.16 fixed point, rounding halves up, so 1.5 gives 98304.
        /// </summary>
        internal static int DisposeSymbol(double value) {
            return (int)System.Math.Floor(value * 65536 + 0.5);
        }
        /// <summary>
        /// Inverse of DisposeSymbol: 98304 gives 1.5.
        /// </summary>
        internal static double SaveToolbar(int value) {
            return (double)value / 65536.0;
        }
        /// <summary>
        /// Writes the three fields in order as 4-byte little-endian ints, 12 bytes in all.
        /// </summary>
        internal virtual void UpdateActivator(System.IO.Stream stream) {
            new System.IO.BinaryWriter(stream).Write(rootSession);
            new System.IO.BinaryWriter(stream).Write(userDataLength);
            new System.IO.BinaryWriter(stream).Write(propStoreMap);
        }
    }
}
