/*
 * Reads 16- and 32-bit integers with the least significant byte first; each call fills the front
 * of a reusable eight-byte buffer.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class LittleEndianStreamReader : BinaryStreamReader
    {
        private byte[] buffer;
        internal LittleEndianStreamReader(
           System.IO.Stream 
           stream)
           : base(stream)
        {
            this.buffer = new byte[8];
        }

        internal override short ReadInt16()
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 2);
            // Bytes 0x01 0x02 give 0x0201 = 513; the cast to short makes 0xFE 0xFF read as -2.
            return (short)(this.buffer[0] + (this.buffer[1] << 8));
        }

        internal override ushort ReadUInt16()
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 2);
            return (ushort)(this.buffer[0] + (this.buffer[1] << 8));
        }

        internal override int ReadInt32()
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 4);
            // The last byte lands in bits 24–31, so FE FF FF FF reads as -2.
            return this.buffer[0] +
                   (this.buffer[1] << 8) +
                   (this.buffer[2] << 16) +
                   (this.buffer[3] << 24);
        }

        internal override uint ReadUInt32()
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 4);
            // Uses the same layout cast to uint, so FE FF FF FF reads as 4294967294.
            return (uint)(this.buffer[0] +
                   (this.buffer[1] << 8) +
                   (this.buffer[2] << 16) +
                   (this.buffer[3] << 24));
        }
    }
}
