namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// CRC-32 (ISO 3309, polynomial 0xEDB88320) as PNG chunks carry it.
    /// </summary>
    internal class Crc32
    {
        private static readonly uint[] table = CreateTable();

        private uint crc = 0xFFFFFFFF;

        internal Crc32()
        {
        }

        /// <summary>
        /// Adds count bytes of the buffer from offset to the checksum.
        /// </summary>
        internal void Update(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
        }

        /// <summary>
        /// Gets the checksum of the bytes added so far.
        /// </summary>
        internal int Value
        {
            get { return (int)(crc ^ 0xFFFFFFFF); }
        }

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                result[n] = c;
            }
            return result;
        }
    }
}
