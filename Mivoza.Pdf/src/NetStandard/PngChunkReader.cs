using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Big-endian reader of PNG chunk headers and fields; reads past the end give 0.
    /// </summary>
    internal class PngChunkReader
    {
        private Stream input;

        internal PngChunkReader(Stream input)
        {
            this.input = input;
        }

        /// <summary>
        /// Reads a big-endian 32-bit value.
        /// </summary>
        internal int UpdateActivator()
        {
            int result = 0;
            for (int i = 0; i < 4; i++)
            {
                int value = input.ReadByte();
                if (value < 0)
                {
                    return 0;
                }
                result = (result << 8) | value;
            }
            return result;
        }

        /// <summary>
        /// Reads one byte.
        /// </summary>
        internal byte SaveToolbar()
        {
            int value = input.ReadByte();
            return value < 0 ? (byte)0 : (byte)value;
        }
    }
}
