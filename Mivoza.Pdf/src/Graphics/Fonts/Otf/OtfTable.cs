using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Base class of the OpenType (TrueType/CFF) font tables, with the big-endian readers the
    /// tables are parsed with. A read past the end of the data clears the valid flag passed to
    /// the reader and yields 0.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfTable
    {
        /// <summary>
        /// Tag of the table.
        /// </summary>
        protected internal OtfTableTag tag;

        /// <summary>
        /// False once the table data was found short or inconsistent.
        /// </summary>
        protected internal bool isValid = true;

        /// <summary>
        /// The raw bytes of the table as read from the font file.
        /// </summary>
        protected internal byte[] tableData;

        internal OtfTable()
        {
        }

        /// <summary>
        /// Gets the table tag.
        /// </summary>
        internal OtfTableTag Tag
        {
            get { return tag; }
        }

        internal bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        /// <summary>
        /// Checksum of the table as the font's table directory gives it.
        /// </summary>
        internal uint QuotePciture { get; set; }

        internal byte[] TableData
        {
            get { return tableData; }
            set { tableData = value; }
        }

        /// <summary>
        /// Reads a table the library keeps only as raw data.
        /// </summary>
        internal static OtfTable Read(Stream stream, uint tableLength)
        {
            OtfTable table = new OtfTable();
            table.isValid = stream.Position + tableLength <= stream.Length;
            return table;
        }

        /// <summary>
        /// Reads an unsigned byte.
        /// </summary>
        internal static byte ReadByte(Stream stream, ref bool isValid)
        {
            int value = stream.ReadByte();
            if (value < 0)
            {
                isValid = false;
                return 0;
            }
            return (byte)value;
        }

        /// <summary>
        /// Reads a big-endian unsigned 16-bit value (uint16, Offset16).
        /// </summary>
        internal static ushort ReadUInt16(Stream stream, ref bool isValid)
        {
            int high = stream.ReadByte();
            int low = stream.ReadByte();
            if (low < 0)
            {
                isValid = false;
                return 0;
            }
            return (ushort)((high << 8) | low);
        }

        /// <summary>
        /// Reads a big-endian signed 16-bit value (int16, FWORD).
        /// </summary>
        internal static short ReadInt16(Stream stream, ref bool isValid)
        {
            return (short)ReadUInt16(stream, ref isValid);
        }

        /// <summary>
        /// Reads a big-endian unsigned 32-bit value (uint32, Offset32, Tag).
        /// </summary>
        internal static uint ReadUInt32(Stream stream, ref bool isValid)
        {
            byte[] buffer = new byte[4];
            if (stream.Read(buffer, 0, 4) < 4)
            {
                isValid = false;
                return 0;
            }
            return ((uint)buffer[0] << 24) | ((uint)buffer[1] << 16) | ((uint)buffer[2] << 8) | buffer[3];
        }

        /// <summary>
        /// Reads a 2.14 fixed-point value (F2DOT14).
        /// </summary>
        internal static double ReadF2Dot14(Stream stream, ref bool isValid)
        {
            return ReadInt16(stream, ref isValid) / 16384.0;
        }

        /// <summary>
        /// Fills the array with big-endian unsigned 16-bit values.
        /// </summary>
        internal static void ReadUInt16Array(Stream stream, ushort[] values, ref bool isValid)
        {
            ReadUInt16Values(stream, values, ref isValid);
        }

        /// <summary>
        /// Fills the array with CPAL colour records (stored blue, green, red, alpha) as RGBA
        /// values, red in the high byte.
        /// </summary>
        internal static void ReadColorArray(Stream stream, uint[] values, ref bool isValid)
        {
            for (int i = 0; i < values.Length; i++)
            {
                uint blue = ReadByte(stream, ref isValid);
                uint green = ReadByte(stream, ref isValid);
                uint red = ReadByte(stream, ref isValid);
                uint alpha = ReadByte(stream, ref isValid);
                values[i] = (red << 24) | (green << 16) | (blue << 8) | alpha;
            }
        }

        /// <summary>
        /// Fills the array with the next bytes of the stream.
        /// </summary>
        internal static void ReadBytes(Stream stream, byte[] values, ref bool isValid)
        {
            if (stream.Read(values, 0, values.Length) < values.Length)
            {
                isValid = false;
            }
        }

        /// <summary>
        /// Reads a 16.16 fixed-point value (Fixed).
        /// </summary>
        internal static double ReadFixed(Stream stream, ref bool isValid)
        {
            return (int)ReadUInt32(stream, ref isValid) / 65536.0;
        }

        /// <summary>
        /// Fills the array with big-endian unsigned 16-bit values.
        /// </summary>
        internal static void ReadUInt16Values(Stream stream, ushort[] values, ref bool isValid)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = ReadUInt16(stream, ref isValid);
            }
        }

        /// <summary>
        /// Fills the array with big-endian unsigned 32-bit values.
        /// </summary>
        internal static void ReadUInt32Array(Stream stream, uint[] values, ref bool isValid)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = ReadUInt32(stream, ref isValid);
            }
        }
    }
}
