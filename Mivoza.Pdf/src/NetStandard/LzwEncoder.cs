using System.Collections.Generic;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Writes codes of 9 to 12 bits to a stream, most significant bit first.
    /// </summary>
    internal class LzwCodeWriter
    {
        private Stream output;
        private int bitBuffer;
        private int bitCount;

        internal LzwCodeWriter(Stream output)
        {
            this.output = output;
        }

        internal void WriteBits(int code, int count)
        {
            bitBuffer = (bitBuffer << count) | code;
            bitCount += count;
            while (bitCount >= 8)
            {
                bitCount -= 8;
                output.WriteByte((byte)(bitBuffer >> bitCount));
            }
            bitBuffer &= (1 << bitCount) - 1;
        }

        /// <summary>
        /// Writes the bits still held, padded with zeros to a whole byte.
        /// </summary>
        internal void Flush()
        {
            if (bitCount > 0)
            {
                output.WriteByte((byte)(bitBuffer << (8 - bitCount)));
                bitCount = 0;
                bitBuffer = 0;
            }
            output.Flush();
        }
    }

    /// <summary>
    /// LZW encoder as TIFF and PDF use it: clear code 256, end code 257, codes of 9 to 12 bits
    /// that grow one code early (EarlyChange 1).
    /// </summary>
    internal class LzwEncoder
    {
        private const int ClearCode = 256;
        private const int EndCode = 257;

        private LzwCodeWriter writer;
        private Dictionary<int, int> table = new Dictionary<int, int>();
        private int nextCode;
        private int codeSize;
        private int prefix = -1;

        /// <param name="name">Name of the data, not used in the coding.</param>
        internal LzwEncoder(LzwCodeWriter writer, string name)
        {
            this.writer = writer;
        }

        /// <summary>
        /// Starts the code stream with a clear code; returns true.
        /// </summary>
        internal bool Start()
        {
            ResetTable();
            writer.WriteBits(ClearCode, codeSize);
            return true;
        }

        /// <summary>
        /// Returns true once the encoder is ready for data.
        /// </summary>
        internal bool IsReady()
        {
            return codeSize != 0;
        }

        /// <summary>
        /// Codes count bytes of the buffer from offset.
        /// </summary>
        internal void Encode(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                int value = buffer[i];
                if (prefix < 0)
                {
                    prefix = value;
                    continue;
                }
                int key = (prefix << 8) | value;
                int code;
                if (table.TryGetValue(key, out code))
                {
                    prefix = code;
                    continue;
                }
                writer.WriteBits(prefix, codeSize);
                table[key] = nextCode++;
                // With early change the reader widens its codes one code sooner.
                if (nextCode + 1 > (1 << codeSize))
                {
                    if (codeSize < 12)
                    {
                        codeSize++;
                    }
                }
                if (nextCode >= 4094)
                {
                    writer.WriteBits(ClearCode, codeSize);
                    ResetTable();
                }
                prefix = value;
            }
        }

        /// <summary>
        /// Writes the last code and the end code.
        /// </summary>
        internal void Finish()
        {
            if (prefix >= 0)
            {
                writer.WriteBits(prefix, codeSize);
                nextCode++;
                if (nextCode + 1 > (1 << codeSize) && codeSize < 12)
                {
                    codeSize++;
                }
            }
            writer.WriteBits(EndCode, codeSize);
            writer.Flush();
        }

        private void ResetTable()
        {
            table.Clear();
            nextCode = 258;
            codeSize = 9;
        }
    }
}
