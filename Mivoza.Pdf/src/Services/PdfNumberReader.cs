/*
 * Static readers for big-endian numbers from a stream, of the kind used in font tables. Multi-byte
 * readers fill the caller's scratch buffer first, so it must hold at least four bytes for the
 * largest read. The unsigned and signed variants reinterpret the same bits.
 */
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Services
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfNumberReader
    {
        public static int ReadByte(Stream stream)
        {
            return stream.ReadByte();
        }

        /// <summary>
        /// F2Dot14: the top two bits are a signed integer and the low 14 bits a fraction. 0x7000
        /// gives 1 + 12288 / 16384 = 1.75, and 0xC000 gives integer bits 3, sign-extended to -1, so
        /// -1.0.
        /// </summary>
        public static double ReadF2Dot14(Stream stream, byte[] buffer)
        {
            var raw = ReadUShort(stream, buffer);
            var integerPart = (ushort)(raw >> 14);

            if ((integerPart & 0x0002) == 0x0002)
            {
                integerPart |= 0xfffe;
            }

            return (short)integerPart + (raw & 0x3FFF) / 16384.0f;
        }

        public static uint ReadUInt(Stream stream, byte[] buffer)
        {
            return (uint)ReadInt(stream, buffer);
        }

        /// <summary>
        /// Bytes combine in big-endian order; a first byte of 0x80 or above gives a negative int,
        /// which ReadUInt reinterprets as unsigned.
        /// </summary>
        public static int ReadInt(Stream stream, byte[] buffer)
        {
            stream.Read(buffer, 0, 4);

            return (buffer[0] << 24) + (buffer[1] << 16) + (buffer[2] << 8) + (buffer[3]);
        }

        public static uint ReadUInt24(Stream stream, byte[] buffer)
        {
            // 24-bit big-endian value; bytes 01 00 00 give 65536.
            stream.Read(buffer, 0, 3);

            return ((uint)buffer[0] << 16) + ((uint)buffer[1] << 8) + (buffer[2]);
        }

        public static double ReadFixed(Stream stream, byte[] buffer)
        {
            // 16.16 fixed point: 0x00018000 gives 1.5. Read as signed, so negative values come
            // out negative.
            return ReadInt(stream, buffer) / 65536.0f;
        }

        public static ushort ReadUShort(Stream stream, byte[] buffer)
        {
            // Big-endian; bytes FF FE give 65534, which ReadShort reinterprets as -2.
            stream.Read(buffer, 0, 2);

            return (ushort)((buffer[0] << 8) + buffer[1]);
        }


        public static short ReadShort(Stream stream, byte[] buffer)
        {
            return (short)ReadUShort(stream, buffer);
        }
    }
}
