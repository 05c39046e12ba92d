/*
 * Holds a character-code map that turns multi-byte source codes into CIDs or short value lists for
 * rendering. A map is built as an identity map, by a named built-in builder, or by tokenizing a
 * decoded PDF stream; each path adds codespace ranges and range mappings, then calls SortMapping.
 * SortMapping orders the mappings and folds adjacent ones together, moving non-contiguous CIDs
 * into the shared ushort table. At lookup time CodespaceMap cuts the next code out of a byte
 * array, and MappingIndex or Map binary-search the sorted mappings, falling back to the parent map
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal partial class CMap
    {
        /// <summary>
        /// Byte-length-tagged code ranges that CodespaceMap tests to decide how many bytes form one
        /// source code.
        /// </summary>
        private List<CodespaceRange> _codespaceranges;
        /// <summary>
        /// Range mappings, kept in sorted order after SortMapping; the binary searches in
        /// MappingIndex and Map depend on that order.
        /// </summary>
        private List<CMapRangeMapping> _mappings;
        /// <summary>
        /// Side table of ushort values: kind r mappings index it with one entry per source code,
        /// and kind g mappings point at a count followed by that many values. Capped at 65536
        /// entries by AddCidToDstringtable.
        /// </summary>
        private List<ushort> _dstringtable;
        private string _name;
        private Boolean _predefined;
        /// <summary>
        /// Map consulted by MappingIndex and Map when no local mapping covers a code; null ends the
        /// chain.
        /// </summary>
        private CMap _parent;

        internal CMap()
        {
            _codespaceranges = new List<CodespaceRange>();
            _mappings = new List<CMapRangeMapping>();
            _dstringtable = new List<ushort>();
        }

        internal string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        internal CMap Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal Boolean Predefined
        {
            get { return _predefined; }
            set { _predefined = value; }
        }

        /// <summary>
        /// Returns the live list, so GetPredefined and LoadFromPdfStream add ranges to it directly.
        /// </summary>
        internal List<CodespaceRange> Codespaceranges
        {
            get { return _codespaceranges; }
        }

        internal List<CMapRangeMapping> Mappings
        {
            get { return _mappings; }
        }

        internal List<ushort> Dstringtable
        {
            get { return _dstringtable; }
        }

        /// <summary>
        /// Appends one value to the side table and returns false instead of growing past 65536
        /// entries, so SortMapping can leave a mapping unmerged when the table is full.
        /// </summary>
        private bool AddCidToDstringtable(ushort value)
        {
            if (_dstringtable.Count >= 65536)
                return false;
            _dstringtable.Add(value);
            return true;
        }

        /// <summary>
        /// Records one mapping for codes srccodelo through srccodehi. NumBytes stores the span hi
        /// minus lo, so a single-code mapping stores 0. A reversed range is dropped silently.
        /// </summary>
        internal void AddPartialMapping(ushort srccodelo, ushort srccodehi, CMapMappingKind dstMapping, ushort dstloCid)
        {
            if (srccodelo > srccodehi)
            {
                return;
            }
            // Spans wider than 16383 are split recursively. The first call covers srccodelo to
            // srccodelo+16383, and the second starts at srccodelo+16383 with the destination CID
            // advanced by the same 16383, so the code-to-CID offset is unchanged. For example,
            // 0..40000 from CID 0 becomes 0..16383 from 0 plus 16383..40000 from 16383, and the
            // latter is split again.
            if (srccodehi - srccodelo > 16383)
            {
                AddPartialMapping(srccodelo, (ushort)(srccodelo + 16383), dstMapping, dstloCid);
                AddPartialMapping((ushort)(srccodelo + 16383), srccodehi, dstMapping, (ushort)(dstloCid + 16383));
                return;
            }

            CMapRangeMapping rangeMapping = new CMapRangeMapping();
            rangeMapping.SrcCodeLo = srccodelo;
            rangeMapping.NumBytes = (ushort)(srccodehi - srccodelo);
            rangeMapping.DstMapping = dstMapping;
            rangeMapping.DstLoCid = dstloCid;

            _mappings.Add(rangeMapping);
        }

        /// <summary>
        /// Chooses kind y for a multi-code range and kind x for a single code, so 0x41..0x41
        /// becomes x and 0x41..0x5A becomes y. Both map code c to dstloCid plus c minus srccodelo.
        /// </summary>
        internal void AddMapping(ushort srccodelo, ushort srccodehi, ushort dstloCid)
        {
            var srcloMapped = srccodelo;
            var srchiMapped = srccodehi;
            var dstMapping = srccodehi - srccodelo != 0 ? CMapMappingKind.y : CMapMappingKind.x;

            AddPartialMapping(srcloMapped, srchiMapped, dstMapping, dstloCid);
        }

        /// <summary>
        /// Sorts the mappings with CMapRangeMapping.Compare, then walks them once. Here j marks the
        /// last kept entry and i the candidate; each candidate is either folded into entry j
        /// (continue) or copied to position j+1. Lookups rely on this having run after the last
        /// mapping was added.
        /// </summary>
        internal void SortMapping()
        {
            if (_mappings.Count <= 1)
                return;

            _mappings.Sort(CMapRangeMapping.Compare);
            var j = 0;
            var i = 1;
            // Read once before the loop; if this entry has kind g, every later entry is copied
            // forward without any merging.
            var secondMapping = _mappings[i];

            for (; i < _mappings.Count; i++)
            {
                var rangeMapping1 = _mappings[j];
                var rangeMapping2 = _mappings[i];
                if (secondMapping.DstMapping == CMapMappingKind.g)
                {
                    _mappings[++j] = _mappings[i];
                }
                else if (rangeMapping1.SrcCodeHi + 1 == rangeMapping2.SrcCodeLo)
                {
                    // The codes are already adjacent; this test checks that the CIDs continue too,
                    // meaning entry j's last CID plus one equals the candidate's first. For
                    // example, 0x20..0x22 from CID 5 followed by 0x23 at CID 8 qualifies, since
                    // 2+5+1 = 8.
                    if (rangeMapping1.SrcCodeHi - rangeMapping1.SrcCodeLo + rangeMapping1.DstLoCid + 1 == rangeMapping2.DstLoCid)
                    {
                        // Plain or range mappings with contiguous CIDs merge into one kind y
                        // range. This happens only while the merged span stays within the 16383
                        // limit that AddPartialMapping also keeps.
                        if (rangeMapping1.DstMapping == CMapMappingKind.x || rangeMapping1.DstMapping == CMapMappingKind.y)
                        {
                            if (rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo <= 16383)
                            {
                                rangeMapping1.DstMapping = CMapMappingKind.y;
                                rangeMapping1.NumBytes = (ushort)(rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo);
                                continue;
                            }
                        }
                        // A table-backed r mapping absorbs a following single code by appending
                        // that code's CID to the table. Lookups read the table at DstLoCid plus
                        // the code's offset from SrcCodeLo.
                        if (rangeMapping1.DstMapping == CMapMappingKind.r && rangeMapping2.DstMapping == CMapMappingKind.x)
                        {
                            if (rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo <= 16383)
                            {
                                if (AddCidToDstringtable(rangeMapping2.DstLoCid))
                                {
                                    rangeMapping1.NumBytes = (ushort)(rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo);
                                    continue;
                                }
                            }
                        }
                        // Entries that are adjacent and contiguous but fit none of the merge cases
                        // are kept as separate entries.
                        _mappings[++j] = _mappings[i];
                    }
                    else
                    {
                        // Adjacent codes whose CIDs do not continue cannot share one offset. Two
                        // single codes are therefore turned into an r mapping whose two CIDs go
                        // into the table. The & operator evaluates both appends even when the
                        // first returns false.
                        if (rangeMapping1.DstMapping == CMapMappingKind.x && rangeMapping2.DstMapping == CMapMappingKind.x)
                        {
                            var result = AddCidToDstringtable(rangeMapping1.DstLoCid) & AddCidToDstringtable(rangeMapping2.DstLoCid);
                            if (result)
                            {
                                rangeMapping1.DstMapping = CMapMappingKind.r;
                                rangeMapping1.NumBytes = (ushort)(rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo);
                                // Points at the first of the two values just appended, so code
                                // SrcCodeLo reads table[Count-2] and the next code reads
                                // table[Count-1].
                                rangeMapping1.DstLoCid = (ushort)(_dstringtable.Count - 2);
                                continue;
                            }
                        }
                        else if (rangeMapping1.DstMapping == CMapMappingKind.r && rangeMapping2.DstMapping == CMapMappingKind.x)
                        {
                            // Same absorption of a single code into an r mapping as above, for the
                            // non-contiguous case; the 16383 span limit still applies.
                            if (rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo <= 16383)
                            {
                                if (AddCidToDstringtable(rangeMapping2.DstLoCid))
                                {
                                    rangeMapping1.NumBytes = (ushort)(rangeMapping2.SrcCodeHi - rangeMapping1.SrcCodeLo);
                                    continue;
                                }
                            }
                        }
                        _mappings[++j] = _mappings[i];
                    }
                }
                else
                {
                    // Codes that are not adjacent are never merged.
                    _mappings[++j] = _mappings[i];
                }
            }
        }

        /// <summary>
        /// Reads up to four bytes from offset len one at a time, building a big-endian value. After
        /// each byte it checks every codespace range whose byte length equals the bytes read so
        /// far, and the first match wins, so a shorter code beats a longer one starting with it.
        /// Example: for bytes 0x81 0x40 with ranges 0x00..0x80 (one byte) and 0x8140..0x9FFC (two
        /// bytes), it returns 0x8140 with numBytes 2.
        /// </summary>
        internal int CodespaceMap(byte[] srcCode, int len, out int numBytes)
        {
            var value = 0;
            var numCodes = Math.Min(srcCode.Length - len, 4);

            for (var i = 0; i < numCodes; i++)
            {
                value = (value << 8) | srcCode[i + len];

                for (var j = 0; j < _codespaceranges.Count; j++)
                {
                    if (_codespaceranges[j].NumBytes == i + 1)
                    {
                        if (value >= _codespaceranges[j].CodeLo)
                        {
                            if (value <= _codespaceranges[j].CodeHi)
                            {
                                numBytes = i + 1;
                                return value;
                            }
                        }
                    }
                }
            }
            // No range matched within four bytes, or len is at or past the array end: report one
            // byte consumed and value 0.
            numBytes = 1;
            return 0;
        }

        /// <summary>
        /// Returns the single CID for a source code, or -1 if there is none. The binary search
        /// assumes the sorted order SortMapping leaves. Within a matching entry the result is the
        /// code's offset plus DstLoCid; for example, code 0x25 in an entry starting at 0x20 with
        /// DstLoCid 100 gives 105.
        /// </summary>
        internal int MappingIndex(int srccodelo)
        {
            var start = 0;
            var end = _mappings.Count - 1;

            while (start <= end)
            {
                var mid = (start + end) >> 1;
                if (srccodelo < _mappings[mid].SrcCodeLo)
                {
                    end = mid - 1;
                }
                else if (srccodelo > _mappings[mid].SrcCodeHi)
                {
                    start = mid + 1;
                }
                else
                {
                    var dscCid = srccodelo - _mappings[mid].SrcCodeLo + _mappings[mid].DstLoCid;
                    // For r entries the offset-based value is a table index rather than a CID, so
                    // it is bounds-checked and then looked up.
                    if (_mappings[mid].DstMapping == CMapMappingKind.r)
                    {
                        if (dscCid < 0 || dscCid >= _dstringtable.Count)
                        {
                            return -1;
                        }
                        return _dstringtable[dscCid];
                    }
                    // g entries map to a list of values with no single CID, so -1 is returned; Map
                    // is the method that reads such lists.
                    if (_mappings[mid].DstMapping == CMapMappingKind.g)
                    {
                        return -1;
                    }
                    return dscCid;
                }
            }
            // Unmatched codes fall through to the parent chain, which is searched the same way.
            if (_parent != null) return _parent.MappingIndex(srccodelo);
            return -1;
        }

        /// <summary>
        /// Writes the values for a source code into dst and returns how many were written. A result
        /// of 0 means no mapping or no room in dst. It uses the same binary search as MappingIndex.
        /// </summary>
        internal int Map(int srccodelo, int[] dst)
        {
            int index;
            int cidIndex;
            int i;
            var start = 0;
            var end = _mappings.Count - 1;

            while (start <= end)
            {
                var mid = (start + end) >> 1;
                if (srccodelo < _mappings[mid].SrcCodeLo)
                {
                    end = mid - 1;
                }
                else if (srccodelo > _mappings[mid].SrcCodeHi)
                {
                    start = mid + 1;
                }
                else
                {
                    index = srccodelo - _mappings[mid].SrcCodeLo + _mappings[mid].DstLoCid;

                    if (_mappings[mid].DstMapping == CMapMappingKind.r)
                    {
                        if (index < 0 || index >= _dstringtable.Count || dst.Length < 1)
                        {
                            return 0;
                        }
                        dst[0] = _dstringtable[index];
                        return 1;
                    }
                    // For g entries, DstLoCid is a table index holding a count, followed by that
                    // many values. If the table holds 2, 10, 11 from index 5, dst receives 10 and
                    // 11 and the result is 2. The code's offset within the entry is not used here.
                    if (_mappings[mid].DstMapping == CMapMappingKind.g)
                    {
                        cidIndex = _mappings[mid].DstLoCid;
                        if (cidIndex >= _dstringtable.Count)
                        {
                            return 0;
                        }
                        var count = _dstringtable[cidIndex];
                        // Rejects lists that do not fit in dst or would read past the end of the
                        // table.
                        if (count > dst.Length || cidIndex + count >= _dstringtable.Count)
                        {
                            return 0;
                        }
                        for (i = 0; i < count; ++i)
                        {
                            dst[i] = _dstringtable[cidIndex + i + 1];
                        }
                        return _dstringtable[cidIndex];
                    }
                    else
                    {
                        // x and y entries yield one value, the offset-based CID.
                        if (dst.Length < 1)
                        {
                            return 0;
                        }
                        dst[0] = index;
                        return 1;
                    }
                }
            }

            // Falls back to the parent, returning 0 when there is none.
            if (_parent != null) return _parent.Map(srccodelo, dst);
            return 0;
        }

        /// <summary>
        /// Builds an identity map named Identity-H or Identity-V, with one codespace range over
        /// 0..65535 and a mapping that sends each code to the same number. AddMapping splits that
        /// mapping into chunks at the 16383 span limit before SortMapping runs. Predefined is set
        /// from horizontal, and wMode goes into the range's first constructor argument.
        /// </summary>
        internal static CMap GetPredefined(Boolean horizontal, int wMode)
        {
            var systemFile = new CMap();
            systemFile.Name = "Identity-" + (horizontal ? "H" : "V");
            systemFile.Predefined = horizontal;
            systemFile.Codespaceranges.Add(new CodespaceRange((ushort)wMode, 0, UInt16.MaxValue));

            systemFile.AddMapping(0, UInt16.MaxValue, 0);
            systemFile.SortMapping();

            return systemFile;
        }

        /// <summary>
        /// Parses a CMap program from the stream's decoded data into a new map marked Predefined.
        /// Section keywords switch the parser state, and operands inside a section are collected
        /// into item as value and length pairs. Any other token is ignored, and mappings are sorted
        /// at the end so lookups work.
        /// </summary>
        internal static CMap LoadFromPdfStream(PdfCosStream stream)
        {
            var file = new CMap();
            file.Predefined = true;
            const int maxTokenSize = 16384;
            var token = new byte[maxTokenSize];
            var inCodeSpaceRangeSection = false;
            var inCidRangeSection = false;
            var inCidCharSection = false;
            // The decoded stream is cast to PdfBlockStream for the Tokenizer; the as cast yields
            // null for any other stream type.
            var blockStream = stream.DecodedStream as PdfBlockStream;

            var endOfFile = false;
            int tokenSize;
            var tokenNum = 0;
            // Holds one entry's operands as pairs: slots 0, 2 and 4 are values, and slots 1, 3 and
            // 5 are their token byte lengths.
            var item = new ushort[128];
            var tokenizer = new Tokenizer(blockStream);

            TokenType tokenType = TokenType.parentGenerator;

            while (!endOfFile)
            {
                tokenSize = tokenizer.ReadToken(token, out tokenType);

                // A negative size or a TokenType.parentGenerator token ends parsing.
                if ((tokenSize < 0) || (tokenType == TokenType.parentGenerator))
                {
                    endOfFile = true;
                    break;
                }

                // Keywords are compared as trimmed UTF-8 text, while operands still use the raw
                // token bytes.
                var currentToken = Encoding.UTF8.GetString(token, 0, tokenSize).Trim();

                if (currentToken == "begincodespacerange")
                {
                    inCodeSpaceRangeSection = true;
                    // tokenNum is reset at each section start so that a partial entry from earlier
                    // does not carry over.
                    tokenNum = 0;
                }
                else if (currentToken == "endcodespacerange")
                {
                    inCodeSpaceRangeSection = false;
                }
                else if (currentToken == "begincidchar")
                {
                    inCidCharSection = true;
                    tokenNum = 0;
                }
                else if (currentToken == "begincidrange")
                {
                    inCidRangeSection = true;
                    tokenNum = 0;
                }
                else if (currentToken == "endcidchar")
                {
                    inCidCharSection = false;
                }
                else if (currentToken == "endcidrange")
                {
                    inCidRangeSection = false;
                }
                else if (inCodeSpaceRangeSection)
                {
                    // A codespace entry is two tokens, low and high. The low token's byte length
                    // becomes the range's byte count, so two-byte tokens 0x8140 and 0x9FFC give a
                    // two-byte range 0x8140..0x9FFC.
                    item[tokenNum++] = GetParsedNumber(token, tokenSize);
                    item[tokenNum++] = (ushort)tokenSize;

                    if (tokenNum == 4)
                    {
                        file.Codespaceranges.Add(new CodespaceRange(item[1], item[0], item[2]));
                        tokenNum = 0;
                    }
                }
                else if ((inCidCharSection) || (inCidRangeSection))
                {
                    // Tokens of TokenType.generator are read as big-endian bytes through
                    // GetParsedNumber. Other tokens are read as decimal digits through GetGids and
                    // truncated to ushort.
                    if (tokenType == TokenType.generator)
                    {
                        item[tokenNum++] = GetParsedNumber(token, tokenSize);
                    }
                    else
                    {
                        item[tokenNum++] = (ushort)GetGids(token, tokenSize);
                    }

                    item[tokenNum++] = (ushort)tokenSize;
                    // In a cidchar section, two tokens (code and CID) complete an entry and become
                    // a single-code x mapping. In a cidrange section four slots is only partway,
                    // so nothing happens until the third token.
                    if (tokenNum == 4)
                    {
                        if (inCidCharSection)
                        {
                            file.AddPartialMapping(item[0], item[0], CMapMappingKind.x, item[2]);
                            tokenNum = 0;
                        }
                        else if (!inCidRangeSection)
                        {
                            tokenNum = 0;
                        }
                    }
                    // Three tokens (low code, high code and starting CID) make a y range mapping.
                    // For example, 0x20 0x7E 1 maps 0x20 to CID 1 and 0x7E to CID 95.
                    if (tokenNum == 6)
                    {
                        if (inCidRangeSection)
                        {
                            file.AddPartialMapping(item[0], item[2], CMapMappingKind.y, item[4]);
                        }
                        tokenNum = 0;
                    }
                }
            }

            // Sorting is needed by the binary searches in MappingIndex and Map; it also merges
            // adjacent entries.
            file.SortMapping();
            return file;
        }

        /// <summary>
        /// Reads one whitespace-separated token into the buffer. Leading space, LF, CR and tab
        /// bytes are skipped, and reading stops at the first such byte after data, at end of
        /// stream, or when the buffer is full. Returns the byte count, which is 0 when only
        /// whitespace or nothing remained; the terminating whitespace byte is consumed.
        /// </summary>
        private static int ReadToken(Stream fontStream, byte[] token)
        {
            var tokenSize = 0;
            var currentByte = 0;
            var hasData = false;

            while (tokenSize < token.Length)
            {
                currentByte = fontStream.ReadByte();

                if (currentByte == -1)
                {
                    break;
                }

                if ((currentByte == ' ') || (currentByte == 0x0A) || (currentByte == 0x0D) || (currentByte == 0x09))
                {
                    if (hasData)
                    {
                        break;
                    }
                    continue;
                }

                token[tokenSize++] = (byte)currentByte;

                hasData = true;
            }

            return tokenSize;
        }

        /// <summary>
        /// Interprets a one- or two-byte token as a big-endian number, so bytes 0x12 0x34 give
        /// 4660; any other length yields 0.
        /// </summary>
        private static ushort GetParsedNumber(byte[] token, int length)
        {
            ushort retval = 0;
            if (length == 1)
            {
                retval = token[0];
            }
            else if (length == 2)
            {
                retval = (ushort)(256 * token[0] + token[1]);
            }
            return retval;
        }

        /// <summary>
        /// Parses the token as decimal by subtracting 48 from each byte, with the rightmost digit
        /// least significant. The text 123 gives 3 + 20 + 100 = 123.
        /// </summary>
        private static int GetGids(byte[] token, int length)
        {
            var num = 0;

            var mult = 1;
            for (var i = length - 1; i >= 0; i--)
            {
                num = num + (token[i] - 48) * mult;
                mult = mult * 10;
            }

            return num;
        }

        /// <summary>
        /// Returns a built-in map for a name given with its leading slash. Several names reuse
        /// another name's builder, and any name not listed throws NotSupportedException.
        /// </summary>
        internal static CMap GetObject(string name)
        {
            CMap predefined = null;

            switch (name)
            {
                case "/Adobe-CNS1-UCS2":
                    predefined = GetPredefinedCMAP_Adobe_Cns1_Ucs2();
                    break;
                case "/Adobe-GB1-UCS2":
                    predefined = GetPredefinedCMAP_Adobe_Gb1_Ucs2();
                    break;
                case "/Adobe-Japan1-UCS2":
                    predefined = GetPredefinedCMAP_Adobe_Japan1_Ucs2();
                    break;
                case "/Adobe-Japan2-UCS2":
                    predefined = GetPredefinedCMAP_Adobe_Japan1_Ucs2();
                    break;
                case "/Adobe-Korea1-UCS2":
                    predefined = GetPredefinedCMAP_Adobe_Korea1_Ucs2();
                    break;
                case "/83pv-RKSJ-H":
                    predefined = GetPredefinedCMAP__83Pv_Rksj_H();
                    break;
                case "/90ms-RKSJ-H":
                    predefined = GetPredefinedCMAP__90Ms_Rksj_H();
                    break;
                case "/90ms-RKSJ-V":
                    predefined = GetPredefinedCMAP__90Ms_Rksj_H();
                    break;
                case "/90msp-RKSJ-H":
                    predefined = GetPredefinedCMAP__90Msp_Rksj_H();
                    break;
                case "/UniCNS-UCS2-H":
                    predefined = GetPredefinedCMAP_UniCns_Ucs2_H();
                    break;
                case "/UniCNS-UTF16-H":
                    predefined = GetPredefinedCMAP_UniCns_Utf16_H();
                    break;
                case "/UniGB-UCS2-H":
                    predefined = GetPredefinedCMAP_UniGb_Ucs2_H();
                    break;
                case "/UniGB-UTF16-H":
                    predefined = GetPredefinedCMAP_UniGb_Utf16_H();
                    break;
                case "/GBK-EUC-H":
                    predefined = GetPredefinedCMAP_Gbk_Euc_H();
                    break;
                case "/GBK2K-H":
                    predefined = GetPredefinedCMAP_Gbk2K_H();
                    break;
                case "/GBK2K-V":
                    predefined = GetPredefinedCMAP_Gbk2K_H();
                    break;
                case "/UniJIS-UCS2-H":
                    predefined = GetPredefinedCMAP_UniJis_ucs2_H();
                    break;
                case "/UniJIS-UCS2-HW-H":
                    predefined = GetPredefinedCMAP_UniJis_ucs2_Hw_H();
                    break;
                case "/UniJIS-UTF16-H":
                    predefined = GetPredefinedCMAP_UniJis_ucs2_H();
                    break;
                case "/KSCpc-EUC-H":
                    predefined = GetPredefinedCMAP_Kscpc_Euc_H();
                    break;
                case "/KSC-EUC-H":
                    predefined = GetPredefinedCMAP_Ksc_Euc_H();
                    break;
                case "/KSCms-UHC-H":
                    predefined = GetPredefinedCMAP_Kscms_Uhc_H();
                    break;
                case "/UniKS-UCS2-H":
                    predefined = GetPredefinedCMAP_UniKS_Ucs2_H();
                    break;
                case "/UniKS-UTF16-H":
                    predefined = GetPredefinedCMAP_UniKS_Utf16_H();
                    break;
                default:
                    throw new NotSupportedException();
            }

            return predefined;
        }
    }
}
