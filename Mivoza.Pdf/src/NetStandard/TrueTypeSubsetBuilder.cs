using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Builds the embedded subset of a TrueType font: glyph ids stay as they are (so CIDs keep
    /// mapping to the same glyphs), but the outlines of glyphs the document does not use are
    /// dropped from 'glyf' and 'loca'. Also builds the CIDSet bitmap of the glyphs kept.
    /// </summary>
    internal class TrueTypeSubsetBuilder
    {
        private OtfFont font;
        private Dictionary<int, char> usedGlyphs;
        private bool keepSubsetName;
        private PdfBlockStream cidSet;

        internal TrueTypeSubsetBuilder(OtfFont font, Dictionary<int, char> usedGlyphs)
        {
            this.font = font;
            this.usedGlyphs = usedGlyphs;
        }

        /// <summary>
        /// Whether the subset prefix of the font name is kept; handed back unchanged.
        /// </summary>
        internal bool KeepSubsetName
        {
            get { return keepSubsetName; }
            set { keepSubsetName = value; }
        }

        /// <summary>
        /// Gets the CIDSet stream (one bit per glyph id, set for the glyphs kept), once
        /// Build has run; null for fonts without 'glyf' outlines.
        /// </summary>
        internal PdfBlockStream CidSet
        {
            get { return cidSet; }
        }

        /// <summary>
        /// Returns the font program to embed.
        /// </summary>
        internal PdfBlockStream Build()
        {
            SortedDictionary<uint, byte[]> tables = new SortedDictionary<uint, byte[]>();
            foreach (KeyValuePair<OtfTableTag, OtfTable> entry in font.Tables)
            {
                if (entry.Value.TableData != null)
                {
                    tables[(uint)entry.Key] = entry.Value.TableData;
                }
            }

            byte[] glyf, loca, head;
            if (tables.TryGetValue((uint)OtfTableTag.Glyf, out glyf) && tables.TryGetValue((uint)OtfTableTag.Loca, out loca) &&
                tables.TryGetValue((uint)OtfTableTag.Head, out head) && head.Length >= 54)
            {
                // In 'head', bytes 50-51 hold indexToLocFormat; 1 means 'loca' stores 32-bit
                // offsets. The length check above keeps this read inside the table.
                bool longOffsets = ((head[50] << 8) | head[51]) == 1;
                // 'loca' has one entry more than there are glyphs; a short 'loca' of 202 bytes
                // gives 101 entries, so 100 glyphs.
                int glyphCount = (longOffsets ? loca.Length / 4 : loca.Length / 2) - 1;
                uint[] offsets = new uint[glyphCount + 1];
                for (int i = 0; i <= glyphCount; i++)
                {
                    // Short 'loca' entries store half the byte offset, so they are doubled here.
                    offsets[i] = longOffsets ? ReadUInt(loca, 4 * i) : (uint)(((loca[2 * i] << 8) | loca[2 * i + 1]) * 2);
                }

                // .notdef and every glyph used, with the components of composite glyphs.
                bool[] keep = new bool[Math.Max(glyphCount, 1)];
                Stack<int> pending = new Stack<int>();
                pending.Push(0);
                foreach (int glyph in usedGlyphs.Keys)
                {
                    pending.Push(glyph);
                }
                while (pending.Count > 0)
                {
                    int glyph = pending.Pop();
                    // Out-of-range ids from the caller or from component records are skipped, and
                    // a glyph already kept is not walked again, so composites that refer to each
                    // other still end.
                    if (glyph < 0 || glyph >= glyphCount || keep[glyph])
                    {
                        continue;
                    }
                    keep[glyph] = true;
                    uint start = offsets[glyph];
                    // A negative numberOfContours marks a composite glyph; its component records
                    // start after the 10-byte glyph header.
                    if (offsets[glyph + 1] > start + 10 && start + 10 <= glyf.Length && (short)((glyf[start] << 8) | glyf[start + 1]) < 0)
                    {
                        AddComponents(glyf, (int)start + 10, (int)offsets[glyph + 1], pending);
                    }
                }

                // New 'glyf' with the kept outlines, 4-byte aligned, and a long 'loca'.
                PdfBlockStream newGlyf = new PdfBlockStream();
                byte[] newLoca = new byte[4 * (glyphCount + 1)];
                for (int i = 0; i < glyphCount; i++)
                {
                    // A dropped glyph gets the same start and end offset, so it becomes empty
                    // while every glyph id keeps its place.
                    WriteUInt(newLoca, 4 * i, (uint)newGlyf.Length);
                    uint start = offsets[i];
                    // Clamped so a 'loca' entry past the end of 'glyf' does not read beyond the
                    // array.
                    uint end = Math.Min(offsets[i + 1], (uint)glyf.Length);
                    if (keep[i] && end > start)
                    {
                        newGlyf.Write(glyf, (int)start, (int)(end - start));
                        while (newGlyf.Length % 4 != 0)
                        {
                            newGlyf.WriteByte(0);
                        }
                    }
                }
                WriteUInt(newLoca, 4 * glyphCount, (uint)newGlyf.Length);

                byte[] newHead = (byte[])head.Clone();
                // The old checkSumAdjustment no longer matches the rebuilt file, so it is set to 0
                // here.
                WriteUInt(newHead, 8, 0);
                // The new 'loca' is always written with long offsets, so indexToLocFormat must
                // become 1.
                newHead[50] = 0;
                newHead[51] = 1;

                tables[(uint)OtfTableTag.Glyf] = newGlyf.ToArray();
                tables[(uint)OtfTableTag.Loca] = newLoca;
                tables[(uint)OtfTableTag.Head] = newHead;

                byte[] bits = new byte[(glyphCount + 7) / 8];
                for (int i = 0; i < glyphCount; i++)
                {
                    if (keep[i])
                    {
                        // Bits run from the most significant bit down; glyph 0 is 0x80 of byte 0,
                        // and 10 glyphs fill 2 bytes.
                        bits[i >> 3] |= (byte)(0x80 >> (i & 7));
                    }
                }
                cidSet = new PdfBlockStream();
                cidSet.Write(bits, 0, bits.Length);
                cidSet.Position = 0;
            }

            return WriteFont(tables);
        }

        /// <summary>
        /// Queues the glyphs a composite glyph is built from.
        /// </summary>
        private static void AddComponents(byte[] glyf, int position, int end, Stack<int> pending)
        {
            while (position + 4 <= end)
            {
                int flags = (glyf[position] << 8) | glyf[position + 1];
                pending.Push((glyf[position + 2] << 8) | glyf[position + 3]);
                position += 4;
                // Each record has flags and a glyph index, then two arguments of 2 bytes each when
                // flag 0x0001 is set, or of 1 byte each otherwise. Flags 0x0008, 0x0040 and 0x0080
                // add a transform of 2, 4 or 8 bytes.
                position += (flags & 0x0001) != 0 ? 4 : 2;
                if ((flags & 0x0008) != 0)
                    position += 2;
                else if ((flags & 0x0040) != 0)
                    position += 4;
                else if ((flags & 0x0080) != 0)
                    position += 8;
                // Flag 0x0020 says another component follows; any instructions after the last one
                // are never read.
                if ((flags & 0x0020) == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the sfnt: offset table, table directory (tags in ascending order) and the tables,
        /// each 4-byte aligned with its checksum.
        /// </summary>
        private static PdfBlockStream WriteFont(SortedDictionary<uint, byte[]> tables)
        {
            int count = tables.Count;
            int entrySelector = 0;
            // entrySelector is the floor of log2(count); for 9 tables it is 3, searchRange is 128
            // and rangeShift is 16.
            while ((1 << (entrySelector + 1)) <= count)
            {
                entrySelector++;
            }
            int searchRange = (1 << entrySelector) * 16;

            byte[] header = new byte[12 + 16 * count];
            WriteUInt(header, 0, 0x00010000);
            WriteUShort(header, 4, count);
            WriteUShort(header, 6, searchRange);
            WriteUShort(header, 8, entrySelector);
            WriteUShort(header, 10, count * 16 - searchRange);

            PdfBlockStream body = new PdfBlockStream();
            int index = 0;
            uint offset = (uint)header.Length;
            // The SortedDictionary yields tags in ascending numeric order, which the directory's
            // binary search relies on.
            foreach (KeyValuePair<uint, byte[]> table in tables)
            {
                int entry = 12 + 16 * index;
                WriteUInt(header, entry, table.Key);
                WriteUInt(header, entry + 4, CheckSum(table.Value));
                // Offsets count from the start of the file, so the header length is included.
                WriteUInt(header, entry + 8, offset + (uint)body.Length);
                WriteUInt(header, entry + 12, (uint)table.Value.Length);
                body.Write(table.Value, 0, table.Value.Length);
                while (body.Length % 4 != 0)
                {
                    body.WriteByte(0);
                }
                index++;
            }

            PdfBlockStream result = new PdfBlockStream();
            result.Write(header, 0, header.Length);
            body.Position = 0;
            body.WriteTo(result);
            result.Position = 0;
            return result;
        }

        private static uint CheckSum(byte[] data)
        {
            uint sum = 0;
            for (int i = 0; i < data.Length; i += 4)
            {
                uint value = 0;
                for (int j = 0; j < 4; j++)
                {
                    // The last partial word is padded with zeros, and the sum wraps modulo 2^32.
                    value = (value << 8) | (i + j < data.Length ? data[i + j] : 0u);
                }
                sum += value;
            }
            return sum;
        }

        private static uint ReadUInt(byte[] data, int offset)
        {
            return ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
        }

        private static void WriteUInt(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteUShort(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }
    }
}
