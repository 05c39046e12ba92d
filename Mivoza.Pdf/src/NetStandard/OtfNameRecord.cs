/*
 * Reads one 12-byte record of an OpenType 'name' table: six 16-bit values that say where one
 * string sits and how it is encoded. OtfNameTable reads these records in order and then uses
 * Length and Offset to find each string.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents PDF 'NAME' OTF table 'nameRecord' structure class.
    /// </summary>
    internal class OtfNameRecord : OtfTable
    {
        #region Fields

        /// <summary>
        /// OtfNameTable decodes records with platform 0 or 3 as UTF-16 big-endian when their length
        /// is even.
        /// </summary>
        private ushort platformId;
        private ushort encodingId;
        private ushort languageId;
        /// <summary>
        /// OtfNameTable keeps the strings with nameId 1 and 6 as the family name and the PostScript
        /// name.
        /// </summary>
        private ushort nameId;
        private ushort length;
        /// <summary>
        /// Byte offset measured from the table's string storage, not from the table start;
        /// OtfNameTable adds start + stringOffset to it.
        /// </summary>
        private ushort offset;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Sets no tag, unlike the table classes in this namespace.
        /// </summary>
        internal OtfNameRecord()
        {
        }

        #endregion Constructors

        internal ushort PlatformId
        {
            get { return platformId; }
            set { platformId = value; }
        }

        internal ushort EncodingId
        {
            get { return encodingId; }
            set { encodingId = value; }
        }

        internal ushort LanguageId
        {
            get { return languageId; }
            set { languageId = value; }
        }

        internal ushort NameId
        {
            get { return nameId; }
            set { nameId = value; }
        }

        internal ushort Length
        {
            get { return length; }
            set { length = value; }
        }

        internal ushort Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        #region Methods

        /// <summary>
        /// tableLength is an int here, and passing 0 skips the bounds check. The stream advances 12
        /// bytes.
        /// </summary>
        internal static OtfNameRecord Read(Stream stream, int tableLength)
        {
            long start = stream.Position;
            OtfNameRecord record = new OtfNameRecord();
            if (tableLength > 0)
                record.IsValid = (start + tableLength) <= stream.Length;

            record.platformId = ReadUInt16(stream, ref record.isValid);
            record.encodingId = ReadUInt16(stream, ref record.isValid);
            record.languageId = ReadUInt16(stream, ref record.isValid);
            record.nameId = ReadUInt16(stream, ref record.isValid);
            record.length = ReadUInt16(stream, ref record.isValid);
            record.offset = ReadUInt16(stream, ref record.isValid);
            return record;
        }

        #endregion Methods
    }
}
