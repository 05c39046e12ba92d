/*
 * Reads 16- and 32-bit integers with the most significant byte first; each call fills the front of
 * a reusable eight-byte buffer.
 */
using System.IO;


namespace Mivoza.Pdf.NetStandard
{
    internal class BigEndianStreamReader : BinaryStreamReader
    {
        private byte[] buffer;
        internal BigEndianStreamReader(
           System.IO.Stream 
           stream) 
           : base(stream)
        {
            this.buffer = new byte[8];
        }

        internal override short ReadInt16() 
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 2);
            // Bytes 0x01 0x02 give 0x0102 = 258; the cast to short makes 0xFF 0xFE read as -2.
            return (short)(this.buffer[1] + (this.buffer[0] << 8));
        }

        internal override ushort ReadUInt16() 
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 2);
            return (ushort)(this.buffer[1] + (this.buffer[0] << 8));
        }

        internal override int ReadInt32() 
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 4);
            // The first byte lands in bits 24–31, so a first byte of 0x80 or more gives a negative
            // result: FF FF FF FE reads as -2.
            return this.buffer[3] + 
                   (this.buffer[2] << 8) + 
                   (this.buffer[1] << 16) + 
                   (this.buffer[0] << 24);
        }

        internal override uint ReadUInt32()
        {
            int bytesRead = this.baseStream.Read(buffer, 0, 4);
            // Uses the same layout cast to uint, so FF FF FF FE reads as 4294967294.
            return (uint)(this.buffer[3] + 
                   (this.buffer[2] << 8) + 
                   (this.buffer[1] << 16) + 
                   (this.buffer[0] << 24));
        }
    }
}
