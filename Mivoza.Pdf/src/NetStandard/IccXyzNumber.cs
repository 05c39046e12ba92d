/*
 * Holds three ints and converts between doubles and values scaled by 65536, rounding to nearest.
 */
namespace Mivoza.Pdf.NetStandard {
    internal class IccXyzNumber {
        internal static readonly int Size;
        internal int X;
        internal int Y;
        internal int Z;
        static IccXyzNumber() {
            // Matches the 12 bytes UpdateActivator writes.
            Size = 12;
        }
        internal IccXyzNumber(int firstValue, int secondValue, int thirdValue) {
            this.X = firstValue;
            this.Y = secondValue;
            Z = thirdValue;
        }
        internal static int ToFixed(double value) {
            // 1.5 gives 98304; adding 0.5 before Floor rounds half up.
            return (int)System.Math.Floor(value * 65536 + 0.5);
        }
        /// <summary>
        /// Inverse of ToFixed: 98304 gives 1.5.
        /// </summary>
        internal static double FromFixed(int value) {
            return (double)value / 65536.0;
        }
        internal virtual void UpdateActivator(System.IO.Stream stream) {
            // BinaryWriter writes each int as four little-endian bytes.
            new System.IO.BinaryWriter(stream).Write(X);
            new System.IO.BinaryWriter(stream).Write(Y);
            new System.IO.BinaryWriter(stream).Write(Z);
        }
    }
}
