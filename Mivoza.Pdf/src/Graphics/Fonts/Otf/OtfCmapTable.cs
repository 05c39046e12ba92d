/*
 * Parses a font's cmap table from a stream into OtfEncodingRecordTable entries, each holding a
 * dictionary from character code to glyph index, and then picks records from them. ReadTable first
 * reads the version, the record count and every 8-byte encoding record in sequence. Only then does
 * it seek to each record's subtable, whose offset counts from the cmap table's start, and fill
 * that record's EncodingMap from subtable format 0, 2, 4, 6 or 12; other formats leave the map
 * empty. GetEncodingRecord and GetFirstEncodingRecord scan the records in file order, so ReadTable
 * or the EncodingRecords setter must have run first.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Represents a pdf document otf cmap table class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfCmapTable : OtfTable
    {
        private ushort _version;

        private ushort _numTables;

        /// <summary>
        /// One entry per encoding record, in file order; both lookup methods scan it from index 0
        /// and stop at the first hit.
        /// </summary>
        private OtfEncodingRecordTable[] _encodingRecords;

        internal OtfCmapTable()
        {
            this.tag = OtfTableTag.Cmap;
        }

        internal ushort Version
        {
            get
            {
                return this._version;
            }

            set
            {
                this._version = value;
            }
        }

        internal ushort NumTables
        {
            get
            {
                return this._numTables;
            }

            set
            {
                this._numTables = value;
            }
        }

        /// <summary>
        /// Gets or sets pdf document otf encoding records tables property value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OtfEncodingRecordTable[] EncodingRecords
        {
            get
            {
                return this._encodingRecords;
            }

            set
            {
                this._encodingRecords = value;
            }
        }

        /// <summary>
        /// Returns the first record in file order whose platform and encoding IDs both equal the
        /// arguments, or null when none does; when a pair occurs twice, only the earlier record is
        /// ever returned.
        /// </summary>
        internal OtfEncodingRecordTable GetEncodingRecord(ushort platformID, ushort encodingID)
        {
            for (int i = 0; i < this._encodingRecords.Length; i++)
            {
                if (this._encodingRecords[i].PlatformID == platformID
                   && this._encodingRecords[i].EncodingID == encodingID)
                {
                    return this._encodingRecords[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the argument as flat pairs, with a platform ID at each even index and its encoding
        /// ID right after it. Returns the first record whose own pair matches none of them, or null
        /// when every record matches some pair. Example: with {3, 1, 0, 3} and records (3,1) then
        /// (1,0), the first is listed and the second is returned. An odd-length array throws
        /// IndexOutOfRangeException once a record's platform ID equals the last element, because j
        /// + 1 is then past the end.
        /// </summary>
        internal OtfEncodingRecordTable GetFirstEncodingRecord(ushort[] preferedPlatformIDsEncodingIDs)
        {
            for (int i = 0; i < this._encodingRecords.Length; i++)
            {
                bool preferedPlatformIDsEncodingIDsFound = false;
                for (int j = 0; j < preferedPlatformIDsEncodingIDs.Length; j += 2)
                {
                    if (this._encodingRecords[i].PlatformID == preferedPlatformIDsEncodingIDs[j])
                    {
                        if (this._encodingRecords[i].EncodingID == preferedPlatformIDsEncodingIDs[j + 1])
                        {
                            preferedPlatformIDsEncodingIDsFound = true;
                        }
                    }
                }

                if (preferedPlatformIDsEncodingIDsFound == false)
                {
                    return this._encodingRecords[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the table starting at the stream's current position; tableLength only decides
        /// IsValid, and when it is 0 IsValid is left untouched. Every field read shares the table's
        /// isValid flag by reference.
        /// </summary>
        internal static OtfCmapTable ReadTable(Stream stream, UInt32 tableLength)
        {
            long startPosition = stream.Position;
            OtfCmapTable table = new OtfCmapTable();
            if (tableLength > 0)
            {
                table.IsValid = (startPosition + (long)tableLength) <= stream.Length;
            }

            table._version = OtfTable.ReadUInt16(stream, ref table.isValid);
            table._numTables = OtfTable.ReadUInt16(stream, ref table.isValid);

            // All records are read back to back before any subtable is visited, because the
            // subtable seeks below move the stream away from the record list.
            table._encodingRecords = new OtfEncodingRecordTable[(int)table._numTables];
            for (int i = 0; i < table._numTables; i++)
            {
                // Each record reads only its platform ID, encoding ID and offset; Format, Language
                // and EncodingMap are filled by the switch below.
                table._encodingRecords[i] = OtfEncodingRecordTable.ReadTable(stream, 0);
            }

            for (int i = 0; i < table.NumTables; i++)
            {
                // min length of complete table data
                if (table.EncodingRecords[i].Offset >= 0)
                {
                    // A subtable whose offset is not below the stream length is skipped, which
                    // leaves its Format at 0 and its map empty.
                    if ((long)table.EncodingRecords[i].Offset < stream.Length)
                    {
                        // Subtable offsets count from the start of the cmap table, so the saved
                        // start position is added.
                        stream.Seek(startPosition + (long)table.EncodingRecords[i].Offset, SeekOrigin.Begin);

                        table.EncodingRecords[i].Format = OtfTable.ReadUInt16(stream, ref table.isValid);

                        // A format with no case keeps an empty EncodingMap, while Format still
                        // holds the number read.
                        switch (table.EncodingRecords[i].Format)
                        {
                            case 0:
                                {
                                    // Format 0: two 16-bit header fields are followed by a
                                    // 256-byte array in which the byte at index j is the glyph
                                    // index for code j, so codes 0 to 255 all get an entry,
                                    // including those mapped to glyph 0.
                                    ushort version = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    table.EncodingRecords[i].Language = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    for (ushort j = 0; j < 256; j++)
                                    {
                                        table.EncodingRecords[i].EncodingMap[j] = (int)OtfTable.ReadByte(stream, ref table.isValid);
                                    }

                                    break;
                                }

                            case 2:
                                {
                                    // Format 2: after the header come 256 subHeaderKeys; each key
                                    // divided by 8 gives a subheader index, and the largest such
                                    // index plus one fixes how many 8-byte subheaders follow.
                                    // Example: if the largest key is 24, the index is 3 and four
                                    // subheaders are read.
                                    ushort version = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    table.EncodingRecords[i].Language = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    ushort[] subHeaderKeys = new ushort[256];
                                    int maxSubHeaderIndex = 0;
                                    for (int j = 0; j < subHeaderKeys.Length; j++)
                                    {
                                        // read sub-header keys
                                        // Array that maps high bytes to subHeaders: value is subHeader index  8
                                        // One entry for each possible byte (8 bit value) in the high byte of possibly multi byte character codes
                                        subHeaderKeys[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                        maxSubHeaderIndex = Math.Max(maxSubHeaderIndex, subHeaderKeys[j] / 8);
                                    }

                                    ushort[] firstCodes = new ushort[maxSubHeaderIndex + 1];
                                    ushort[] entryCounts = new ushort[maxSubHeaderIndex + 1];

                                    //short, signed for idDelta[]
                                    short[] idDeltas = new short[maxSubHeaderIndex + 1];

                                    //Offset, in bytes, to subarray for this subHeader, from the beginning of this field
                                    ushort[] idRangeOffset = new ushort[maxSubHeaderIndex + 1];
                                    long[] idRangeOffsetBasePositions = new long[maxSubHeaderIndex + 1];

                                    for (int j = 0; j <= maxSubHeaderIndex; j++)
                                    {
                                        // First valid low - byte for this sub header
                                        firstCodes[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                        //  Number of valid low - bytes for this sub header
                                        entryCounts[j] = OtfTable.ReadUInt16(stream, ref table.isValid);

                                        idDeltas[j] = OtfTable.ReadInt16(stream, ref table.isValid);

                                        // The stream position just before each idRangeOffset field
                                        // is kept because that offset counts from the field
                                        // itself. The loop below seeks to base plus offset to find
                                        // that subheader's glyph values.
                                        idRangeOffsetBasePositions[j] = stream.Position;
                                        idRangeOffset[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    }

                                    // Process tables
                                    for (int j = 0; j <= maxSubHeaderIndex; j++)
                                    {
                                        int firstCode = firstCodes[j];

                                        long destinationPosition = stream.Seek(idRangeOffsetBasePositions[j] + idRangeOffset[j], SeekOrigin.Begin);

                                        // Reads entryCounts[j] consecutive 16-bit glyph values
                                        // from that position and adds the subheader's idDelta to
                                        // each before storing it.
                                        for (int k = 0; k < entryCounts[j]; k++)
                                        {
                                            // Get cmap data for each sub-header which are used to get actual glyph index
                                            int key = (j * 8 << 8) + (firstCode + k);

                                            int value = OtfTable.ReadUInt16(stream, ref table.isValid);
                                            value += idDeltas[j] % 65536;

                                            table.EncodingRecords[i].EncodingMap[(ushort)key] = value;
                                        }
                                    }

                                    break;
                                }

                            case 4:
                                {
                                    // Format 4: the length field is kept to size the trailing
                                    // glyphIndexArray. segCountX2 holds the value read, halved,
                                    // which is the number of segments and the length of each of
                                    // the four segment arrays.
                                    int length = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    table.EncodingRecords[i].Language = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    ushort segCountX2 = (ushort)(OtfTable.ReadUInt16(stream, ref table.isValid) / 2U);
                                    ushort searchRange = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    ushort rangeShift = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    ushort entrySelector = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    ushort[] startCodes = new ushort[(int)segCountX2];
                                    ushort[] endCodes = new ushort[(int)segCountX2];
                                    int[] idDeltas = new int[(int)segCountX2];
                                    ushort[] idRangeOffsets = new ushort[(int)segCountX2];

                                    for (int j = 0; j < segCountX2; j++)
                                    {
                                        endCodes[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    }

                                    // A 16-bit padding field separates endCodes from startCodes
                                    // and must be consumed so the later arrays are read from the
                                    // right place.
                                    ushort reservedpaddingvalue = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    // count codes
                                    ushort countCodes = 0;
                                    for (int j = 0; j < segCountX2; j++)
                                    {
                                        startCodes[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                        if (endCodes[j] != 65535)
                                        {
                                            countCodes += (ushort)(endCodes[j] - startCodes[j] + 1);
                                        }
                                    }

                                    for (int j = 0; j < segCountX2; j++)
                                    {
                                        idDeltas[j] = OtfTable.ReadInt16(stream, ref table.isValid);
                                    }

                                    for (int j = 0; j < segCountX2; j++)
                                    {
                                        idRangeOffsets[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    }

                                    // The bytes left after the 16 header and padding bytes, and
                                    // after the four arrays of 2-byte entries per segment, hold
                                    // glyphIndexArray. Example: a length of 64 with 4 segments
                                    // gives 64 - (32 + 16) = 16 bytes, so 8 entries. A length
                                    // smaller than the fixed part is clamped to an empty array.
                                    length -= segCountX2 * 8 + 16;
                                    if (length <= 0)
                                    {
                                        length = 0;
                                    }

                                    ushort[] glyphIndexArray = new ushort[length / 2];
                                    for (int j = 0; j < glyphIndexArray.Length; j++)
                                    {
                                        glyphIndexArray[j] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    }
                                    // cmap
                                    ushort count = 0;
                                    for (ushort j = 0; j < segCountX2; j++)
                                    {
                                        // use startCode and endCode for each defined segment
                                        if (endCodes[j] != 65535)
                                        {
                                            for (ushort i2 = startCodes[j]; i2 <= endCodes[j]; i2++)
                                            {
                                                ushort glyphIndex = 0;
                                                // A nonzero idRangeOffset sends the lookup through
                                                // glyphIndexArray. A zero one adds idDelta to the
                                                // code itself: for example, code 65 with idDelta -29
                                                // gives glyph 36.
                                                if (idRangeOffsets[j] > 0)
                                                {
                                                    // Converts the byte offset stored in the j-th
                                                    // idRangeOffset slot into an index into
                                                    // glyphIndexArray, which starts right after the last
                                                    // of the segCountX2 slots, then adds the code's
                                                    // distance from startCode. Example: with 4 segments,
                                                    // j = 1, idRangeOffset 8 and a code at startCode +
                                                    // 2, the index is (8 + 4) / 2 - 5 + 2 = 3. An index
                                                    // outside the array leaves glyph 0.
                                                    int index = (int)(((idRangeOffsets[j] + (j + 1) * 2) / 2 - (segCountX2 + 1) + (i2 - startCodes[j])) % 65536);
                                                    if (index >= 0 && index < glyphIndexArray.Length)
                                                    {
                                                        // A zero array entry stays glyph 0; any other entry
                                                        // gets idDelta added modulo 65536.
                                                        glyphIndex = glyphIndexArray[index] == 0 ? (ushort)0 : (ushort)((glyphIndexArray[index] + idDeltas[j]) % 65536);
                                                    }
                                                }
                                                else
                                                {
                                                    glyphIndex = (ushort)((i2 + idDeltas[j]) % 65536);
                                                }

                                                // Glyph 0 results are stored too, so every code in a
                                                // processed segment gets a key.
                                                table.EncodingRecords[i].EncodingMap[(ushort)i2] = glyphIndex;

                                                // Codes from 0xF001 to 0xF8FF are also stored under
                                                // their low byte, so 0xF041 is stored under 0x41 as
                                                // well. An existing entry for that low byte is kept,
                                                // but a later segment that covers the low byte
                                                // itself still overwrites it through the assignment
                                                // above.
                                                if (i2 >= 0xF001 && i2 < 0xF900)
                                                {
                                                    ushort c = (ushort)(i2 & 0xFF);
                                                    if (!table.EncodingRecords[i].EncodingMap.ContainsKey(c))
                                                    {
                                                        table.EncodingRecords[i].EncodingMap[c] = glyphIndex;
                                                    }
                                                }

                                                count++;
                                            }
                                        }
                                    }

                                    break;
                                }

                            case 6:
                                {
                                    // Format 6: entryCount 16-bit glyph indices for consecutive
                                    // codes starting at firstCode. The key is cast to ushort, so
                                    // codes past 65535 wrap to low values.
                                    int length = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    table.EncodingRecords[i].Language = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    ushort firstCode = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    ushort entryCount = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    // cmap
                                    for (ushort j = 0; j < entryCount; j++)
                                    {
                                        table.EncodingRecords[i].EncodingMap[(ushort)(j + firstCode)] = OtfTable.ReadUInt16(stream, ref table.isValid);
                                    }

                                    break;
                                }

                            case 12:
                                {
                                    // Format 12: a 16-bit reserved field and a 32-bit length come
                                    // before the data; a length of 0 skips the subtable and leaves
                                    // its map empty.
                                    ushort reserverd = OtfTable.ReadUInt16(stream, ref table.isValid);

                                    if (OtfTable.ReadUInt32(stream, ref table.isValid) > 0U)
                                    {
                                        uint language = OtfTable.ReadUInt32(stream, ref table.isValid);
                                        uint numGroups = OtfTable.ReadUInt32(stream, ref table.isValid);

                                        // each group record is 12 bytes long
                                        long maxGroups = Math.Max(0L, stream.Length - stream.Position) / 12;
                                        if (numGroups > maxGroups)
                                        {
                                            numGroups = (uint)maxGroups;
                                        }

                                        long nextCharCode = 0;
                                        for (int j = 0; j < numGroups; j++)
                                        {
                                            uint startCharCode = OtfTable.ReadUInt32(stream, ref table.isValid);
                                            uint endCharCode = OtfTable.ReadUInt32(stream, ref table.isValid);
                                            int startGlyphID = (int)OtfTable.ReadUInt32(stream, ref table.isValid);

                                            // groups cover Unicode code points only and do not overlap
                                            long lastCharCode = Math.Min((long)endCharCode, 0x10FFFFL);
                                            for (long c = Math.Max((long)startCharCode, nextCharCode); c <= lastCharCode; c++)
                                            {
                                                table.EncodingRecords[i].EncodingMap[(int)c] = (int)(startGlyphID + (c - startCharCode));
                                            }

                                            // Max keeps nextCharCode from moving backward when a
                                            // later group ends below it.
                                            nextCharCode = Math.Max(nextCharCode, lastCharCode + 1);
                                        }
                                    }

                                    break;
                                }
                        }
                    }
                }
            }

            return table;
        }
    }
}
