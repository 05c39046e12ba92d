/*
 * Holds one cmap encoding record: its platform ID, encoding ID and subtable offset, the
 * PdfFontEncoding derived from that ID pair, and a dictionary from character code to glyph index.
 * ReadTable reads only the 8-byte record and sets Encoding. OtfCmapTable.ReadTable later seeks to
 * Offset and fills in Format, Language and EncodingMap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents pdf document otf encoding record table.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfEncodingRecordTable : OtfTable
    {
        private ushort _platformID;

        private ushort _encodingID;

        /// <summary>
        /// Byte offset of this record's subtable, counted from the start of the cmap table.
        /// </summary>
        private uint _offset;

        private ushort _format;

        private ushort _language;

        private PdfFontEncoding _encoding;

        /// <summary>
        /// Keys are character codes and values are glyph indices; the constructor creates it empty
        /// so the cmap reader can add entries directly.
        /// </summary>
        private Dictionary<int, int> _encodingMap;

        /// <summary>
        /// Initializes a new instance of the OtfEncodingRecordTable class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfEncodingRecordTable()
        {
            this._encodingMap = new Dictionary<int, int>();
        }

        /// <summary>
        /// Gets or sets pdf document otf encoding record platform ID property value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ushort PlatformID
        {
            get
            {
                return this._platformID;
            }

            set
            {
                this._platformID = value;
            }
        }

        /// <summary>
        /// Gets or sets pdf document otf encoding record encoding ID property value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ushort EncodingID
        {
            get
            {
                return this._encodingID;
            }

            set
            {
                this._encodingID = value;
            }
        }

        internal uint Offset
        {
            get
            {
                return this._offset;
            }

            set
            {
                this._offset = value;
            }
        }

        internal ushort Format
        {
            get
            {
                return this._format;
            }

            set
            {
                this._format = value;
            }
        }

        internal ushort Language
        {
            get
            {
                return this._language;
            }

            set
            {
                this._language = value;
            }
        }

        /// <summary>
        /// Gets or sets pdf document otf encoding record table encoding property value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFontEncoding Encoding
        {
            get
            {
                return this._encoding;
            }

            set
            {
                this._encoding = value;
            }
        }

        /// <summary>
        /// Gets or sets pdf document otf encoding record table encoding map property value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<int, int> EncodingMap
        {
            get
            {
                return this._encodingMap;
            }

            set
            {
                this._encodingMap = value;
            }
        }

        /// <summary>
        /// Reads the record at the current stream position; the three reads take 8 bytes, so
        /// consecutive calls read consecutive records. tableLength only affects IsValid.
        /// </summary>
        internal static OtfEncodingRecordTable ReadTable(Stream stream, int tableLength)
        {
            long startPosition = stream.Position;
            OtfEncodingRecordTable table = new OtfEncodingRecordTable();
            if (tableLength > 0)
            {
                table.IsValid = (startPosition + tableLength) <= stream.Length;
            }

            table._platformID = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._encodingID = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._offset = OtfTable.ReadUInt32(stream, ref table.isValid);

            table.Encoding = ConvertPlatformAndEncodingIDToPdfFontEncoding(table._platformID, table._encodingID);

            return table;
        }

        /// <summary>
        /// Maps an ID pair to a PdfFontEncoding. Platform 0 gives Unicode for any encoding, and
        /// platform 1 gives MacRoman only with encoding 0. Platform 3 maps encodings 0 to 6 and 10
        /// one by one. Every other pair, such as (3, 7) or (1, 1), gives None.
        /// </summary>
        internal static PdfFontEncoding ConvertPlatformAndEncodingIDToPdfFontEncoding(int platform, int encoding)
        {
            // Platform 2 returns Unicode only for encoding -1; any other platform 2 encoding falls
            // through to None.
            if (platform == 2)
            {
                if (encoding == -1)
                {
                    return PdfFontEncoding.Unicode;
                }
            }

            if (platform == 0)
            {
                return PdfFontEncoding.Unicode;
            }

            // apple
            if (platform == 1 && encoding == 0)
            {
                return PdfFontEncoding.MacRoman;
            }

            // ms
            if (platform == 3 && encoding == 0)
            {
                return PdfFontEncoding.MicrosoftSymbol;
            }
            else if (platform == 3 && encoding == 10)
            {
                return PdfFontEncoding.Unicode;
            }
            else if (platform == 3 && encoding == 1)
            {
                return PdfFontEncoding.Unicode;
            }
            else if (platform == 3 && encoding == 2)
            {
                return PdfFontEncoding.ShiftJis;
            }
            else if (platform == 3 && encoding == 3)
            {
                return PdfFontEncoding.GB2312;
            }
            else if (platform == 3 && encoding == 4)
            {
                return PdfFontEncoding.Big5;
            }
            else if (platform == 3 && encoding == 5)
            {
                return PdfFontEncoding.Wansung;
            }
            else if (platform == 3 && encoding == 6)
            {
                return PdfFontEncoding.Johab;
            }

            return PdfFontEncoding.None;
        }
    }
}
