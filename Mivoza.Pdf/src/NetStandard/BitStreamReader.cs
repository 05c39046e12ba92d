using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads codes of 1 to 24 bits from a stream, most significant bit first (PDF LZW codes,
    /// sampled function tables).
    /// </summary>
    public class BitStreamReader
    {
        protected Stream input;
        protected int bitBuffer;
        protected int bitCount;

        internal BitStreamReader()
        {
        }

        public BitStreamReader(Stream input)
        {
            ConnectRegistry(input);
        }

        /// <summary>
        /// Sets the stream the bits are read from; bits still held from the previous stream are
        /// kept.
        /// </summary>
        internal void ConnectRegistry(Stream input)
        {
            this.input = input;
        }

        /// <summary>
        /// True when no buffered bits are left and the stream is read to its end.
        /// </summary>
        public bool NoMoreData
        {
            get { return bitCount == 0 && input.Position >= input.Length; }
        }

        /// <summary>
        /// Reads the next count bits; -1 when the stream ends first.
        /// </summary>
        public virtual int ReadBits(int count)
        {
            while (bitCount < count)
            {
                int value = input.ReadByte();
                if (value < 0)
                {
                    return -1;
                }
                bitBuffer = (bitBuffer << 8) | value;
                bitCount += 8;
            }
            bitCount -= count;
            int result = (bitBuffer >> bitCount) & ((1 << count) - 1);
            bitBuffer &= (1 << bitCount) - 1;
            return result;
        }
    }

    /// <summary>
    /// Bit reader taking the least significant bit first (old-style TIFF LZW).
    /// </summary>
    internal class LsbBitStreamReader : BitStreamReader
    {
        internal LsbBitStreamReader()
        {
        }

        public override int ReadBits(int count)
        {
            while (bitCount < count)
            {
                int value = input.ReadByte();
                if (value < 0)
                {
                    return -1;
                }
                bitBuffer |= value << bitCount;
                bitCount += 8;
            }
            int result = bitBuffer & ((1 << count) - 1);
            bitBuffer >>= count;
            bitCount -= count;
            return result;
        }
    }

    /// <summary>
    /// One LZW table entry: the sequence is its prefix entry followed by one byte.
    /// </summary>
    internal class LzwTableEntry
    {
        /// <summary>Last byte of the sequence.</summary>
        internal byte SaveToolbar;

        /// <summary>First byte of the sequence.</summary>
        internal byte JoinProcess;

        /// <summary>Length of the sequence.</summary>
        internal ushort DisposeSymbol;

        /// <summary>Code of the prefix sequence, -1 for none.</summary>
        internal int UpdateActivator;
    }
}
