/*
 * Parses OpenType glyph positioning subtables (single, pair and mark-to-mark adjustment) and glyph
 * substitution subtables (alternate and chaining context) from a stream into object trees, and
 * applies the substitution ones to arrays of glyph ids. Every reader records the stream position
 * at the subtable start, reads the fixed header words in order, then seeks to each nonzero offset
 * relative to that start, so the caller must place the stream at the subtable's first byte. The
 * dispatching readers peek the format word, step back two bytes and hand the stream to the
 * matching format class, which reads that word again as its first field. The chaining readers keep
 * the owning OtfGsubTable so that their ReduceDomain can run nested substitution lookups through
 * its lookup list. The alternate reader's ReduceDomain expands each covered glyph into its
 * alternate set.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds a mark-to-mark subtable: two coverage tables, the mark records read from the first
    /// array, and an anchor matrix read from the second array with one row per record and one
    /// column per class.
    /// </summary>
    internal class OtfMarkMarkPosTable : PositioningSubtable
    {
        /// <summary>
        /// First 16-bit word of the subtable; the dispatching readers in this file read the same
        /// word as the format number.
        /// </summary>
        protected ushort generatorLength;

        /// <summary>
        /// Coverage table found at the first coverage offset; null when that offset is zero.
        /// </summary>
        private CoverageTable filterSet;
        /// <summary>
        /// Coverage table found at the second coverage offset; null when that offset is zero.
        /// </summary>
        private CoverageTable lockHeader;
        /// <summary>
        /// Mark records read from the first array offset; null when that offset is zero.
        /// </summary>
        private MarkRecord[] nodeHandle;
        /// <summary>
        /// Anchors indexed [record][class]; an entry stays null when its stored offset is zero, and
        /// the whole matrix is null when the second array offset is zero.
        /// </summary>
        private OtfAnchorTable[][] versionLength;

        public OtfMarkMarkPosTable()
        {
        }

        internal ushort AllocateFile { get => generatorLength; set => generatorLength = value; }

        /// <summary>
        /// Expects the stream at the subtable's first byte, because every offset read here is added
        /// to that position. The six header words are read in a fixed order before any seek, and
        /// each read gets the same validity field by reference.
        /// </summary>
        internal static OtfMarkMarkPosTable Read(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfMarkMarkPosTable table = new OtfMarkMarkPosTable();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort firstCoverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort secondCoverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort classCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort firstArrayOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort secondArrayOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);

            // A zero offset means the table is absent, so no seek happens and the field stays
            // null.
            if (firstCoverageOffset > 0)
            {
                stream.Seek(start + firstCoverageOffset, System.IO.SeekOrigin.Begin);
                table.filterSet = CoverageTable.Read(stream);
            }

            if (secondCoverageOffset > 0)
            {
                stream.Seek(start + secondCoverageOffset, System.IO.SeekOrigin.Begin);
                table.lockHeader = CoverageTable.Read(stream);
            }

            if (firstArrayOffset > 0)
            {
                stream.Seek(start + firstArrayOffset, System.IO.SeekOrigin.Begin);
                table.nodeHandle = OtfMarkArray.Read(stream);
            }

            if (secondArrayOffset > 0)
            {
                stream.Seek(start + secondArrayOffset, System.IO.SeekOrigin.Begin);
                // The second array starts with a record count, followed by recordCount times
                // classCount anchor offsets stored row by row; these offsets are relative to the
                // start of this array, not of the subtable.
                ushort recordCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
                ushort[] anchorOffsets = new ushort[recordCount * classCount];
                Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, anchorOffsets, ref table.isValid);
                table.versionLength = new OtfAnchorTable[(int)recordCount][];

                for (int row = 0; row < recordCount; row++)
                {
                    table.versionLength[row] = new OtfAnchorTable[(int)classCount];
                    for (int column = 0; column < classCount; column++)
                    {
                        // Row-major index: with classCount 3, row 2 column 1 reads anchorOffsets[2
                        // * 3 + 1], which is anchorOffsets[7].
                        if (anchorOffsets[row * classCount + column] != 0)
                        {
                            // Anchor position is subtable start plus array offset plus anchor
                            // offset, e.g. start 1000, array offset 40 and anchor offset 12 give
                            // 1052.
                            stream.Seek(start + secondArrayOffset + anchorOffsets[row * classCount + column], System.IO.SeekOrigin.Begin);
                            table.versionLength[row][column] = OtfAnchorTable.Read(stream);
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Returns a fixed label naming the lookup type and format; it does not depend on the
        /// parsed data.
        /// </summary>
        public virtual string AddAspect()
        {
            return "Mark-to-Mark attachment lookup - format 1";
        }
    }

    /// <summary>
    /// Base for pair adjustment subtables; Read picks format 1 or 2, and the shared fields hold
    /// header values that both format readers fill.
    /// </summary>
    internal class OtfPairPosTable : PositioningSubtable
    {
        /// <summary>
        /// Format word, read again by each format reader from the subtable's first byte.
        /// </summary>
        protected ushort generatorLength;
        /// <summary>
        /// Value format for the first glyph of each pair; OtfPairValueRecord.Read reads a first
        /// value record only when this is nonzero.
        /// </summary>
        protected ushort nameDisposed;
        /// <summary>
        /// Value format for the second glyph; a nonzero value makes each pair record carry a second
        /// value record.
        /// </summary>
        protected ushort activeGenerator;
        /// <summary>
        /// Coverage table, read last by both formats; null when the coverage offset is zero.
        /// </summary>
        protected CoverageTable containerHeader;

        public OtfPairPosTable()
        {
        }

        internal ushort AllocateFile { get => generatorLength; set => generatorLength = value; }

        /// <summary>
        /// Returns null when the format word cannot be read validly or is neither 1 nor 2.
        /// </summary>
        internal static OtfPairPosTable Read(System.IO.Stream stream)
        {
            OtfPairPosTable table = null;
            bool isValid = true;
            ushort format = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref isValid);
            if (isValid)
            {
                // Steps back over the format word so the format reader sees the subtable from its
                // start and its recorded start position matches the base of the offsets.
                stream.Seek(-2, System.IO.SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        table = OtfPairPosFormat1.ReduceForm(stream);
                        break;
                    case 2:
                        table = OtfPairPosFormat2.AllocateSelection(stream);
                        break;
                }
            }
            return table;
        }
    }
    /// <summary>
    /// Pair adjustment by explicit glyph pairs: one pair set per stored set offset, each holding
    /// records that name the second glyph and its adjustments.
    /// </summary>
    internal class OtfPairPosFormat1 : OtfPairPosTable
    {
        /// <summary>
        /// Pair records indexed [set][pair], in the order the set offsets were stored.
        /// </summary>
        private OtfPairValueRecord[][] valuesSet;

        internal OtfPairPosFormat1()
        {
        }

        /// <summary>
        /// Reads the header and the set offsets, then each pair set, then the coverage table. Pair
        /// records are read with the glyph flag set, so each begins with a second-glyph id before
        /// its value records.
        /// </summary>
        internal static OtfPairPosFormat1 ReduceForm(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfPairPosFormat1 table = new OtfPairPosFormat1();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort coverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.nameDisposed = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.activeGenerator = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort setCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort[] setOffsets = new ushort[(int)setCount];
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, setOffsets, ref table.isValid);
            table.valuesSet = new OtfPairValueRecord[(int)setCount][];
            // Each pair set is read at its offset from the subtable start. Each one is a count
            // followed by that many pair records.
            for (int set = 0; set < setCount; set++)
            {
                stream.Seek(start + setOffsets[set], System.IO.SeekOrigin.Begin);
                ushort pairCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
                table.valuesSet[set] = new OtfPairValueRecord[(int)pairCount];
                for (int pair = 0; pair < pairCount; pair++)
                    table.valuesSet[set][pair] = OtfPairValueRecord.Read(stream, true, table.nameDisposed, table.activeGenerator);
            }
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }
            return table;
        }

        public virtual string AddAspect()
        {
            return "Pair adjustment lookup - format 1";
        }
    }
    /// <summary>
    /// Pair adjustment by glyph classes: a matrix of value records indexed by first-glyph class and
    /// second-glyph class, plus the two class definition tables read from the header offsets.
    /// </summary>
    internal class OtfPairPosFormat2 : OtfPairPosTable
    {
        /// <summary>
        /// Class definitions from the first class offset; null when that offset is zero.
        /// </summary>
        private ClassDefinitionTable childId;
        /// <summary>
        /// Class definitions from the second class offset; null when that offset is zero.
        /// </summary>
        private ClassDefinitionTable nameHandle;
        /// <summary>
        /// Value records indexed [first class][second class]; they carry no glyph id.
        /// </summary>
        private OtfPairValueRecord[][] pathCache;

        internal OtfPairPosFormat2()
        {
        }

        /// <summary>
        /// The class matrix follows the header directly, so it is read in place before any seek;
        /// reading the coverage or class tables first would move the stream away from it.
        /// </summary>
        internal static OtfPairPosFormat2 AllocateSelection(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfPairPosFormat2 table = new OtfPairPosFormat2();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort coverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.nameDisposed = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.activeGenerator = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort firstClassOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort secondClassOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort firstClassCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort secondClassCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            // Example: first class count 2 and second class count 3 give six records read in
            // order, and the sixth becomes pathCache[1][2].
            table.pathCache = new OtfPairValueRecord[(int)firstClassCount][];

            for (int row = 0; row < firstClassCount; row++)
            {
                table.pathCache[row] = new OtfPairValueRecord[(int)secondClassCount];
                for (int column = 0; column < secondClassCount; column++)
                    table.pathCache[row][column] = OtfPairValueRecord.Read(stream, false, table.nameDisposed, table.activeGenerator);
            }

            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }

            if (firstClassOffset > 0)
            {
                stream.Seek(start + firstClassOffset, System.IO.SeekOrigin.Begin);
                table.childId = ClassDefinitionTable.Read(stream);
            }

            if (secondClassOffset > 0)
            {
                stream.Seek(start + secondClassOffset, System.IO.SeekOrigin.Begin);
                table.nameHandle = ClassDefinitionTable.Read(stream);
            }
            return table;
        }

        public virtual string AddAspect()
        {
            return "Pair adjustment lookup - format 2";
        }
    }

    /// <summary>
    /// One pair record: an optional second glyph id and up to two value records, whose presence is
    /// set by the caller's arguments rather than by data in the record.
    /// </summary>
    internal class OtfPairValueRecord : Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable
    {
        /// <summary>
        /// Second glyph id; stays zero when read without the glyph flag, as in the class-based
        /// reader.
        /// </summary>
        private ushort lastId;
        private OtfValueRecord variableEnabled;
        private OtfValueRecord generatorEnabled;

        public OtfPairValueRecord()
        {
        }

        /// <summary>
        /// Reads in stream order: a glyph id if rootSession is true, then a value record if
        /// userDataLength is nonzero, then another if propStoreMap is nonzero. Only zero versus
        /// nonzero matters for the two formats; any nonzero value reads a full OtfValueRecord,
        /// which consumes 16 bytes.
        /// </summary>
        internal static OtfPairValueRecord Read(System.IO.Stream stream, bool rootSession, ushort userDataLength, ushort propStoreMap)
        {
            OtfPairValueRecord record = new OtfPairValueRecord();
            if (rootSession)
            {
                record.lastId = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref record.isValid);
            }

            if (userDataLength != 0)
            {
                record.variableEnabled = OtfValueRecord.Read(stream);
            }

            if (propStoreMap != 0)
            {
                record.generatorEnabled = OtfValueRecord.Read(stream);
            }
            return record;
        }
    }
    /// <summary>
    /// Base for single adjustment subtables; Read chooses format 1, with one value record, or
    /// format 2, with a counted array of value records.
    /// </summary>
    internal class OtfSinglePosTable : PositioningSubtable
    {
        protected ushort generatorLength;
        /// <summary>
        /// Value format word read from the header; neither format reader uses it to decide how many
        /// bytes a value record takes.
        /// </summary>
        protected ushort nodePosition;
        protected CoverageTable containerHeader;

        public OtfSinglePosTable()
        {
        }

        internal ushort AllocateFile { get => generatorLength; set => generatorLength = value; }

        /// <summary>
        /// Returns null for an unreadable format word or a format other than 1 or 2.
        /// </summary>
        internal static OtfSinglePosTable Read(System.IO.Stream stream)
        {
            OtfSinglePosTable table = null;
            bool isValid = true;
            ushort format = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref isValid);
            if (isValid)
            {
                // As in the pair reader, the format word is stepped back over so the format reader
                // starts at the subtable's first byte.
                stream.Seek(-2, System.IO.SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        table = OtfSinglePosFormat1.ReduceForm(stream);
                        break;
                    case 2:
                        table = OtfSinglePosFormat2.AllocateSelection(stream);
                        break;
                }
            }
            return table;
        }
    }
    internal class OtfSinglePosFormat1 : OtfSinglePosTable
    {
        private OtfValueRecord parentFilter;

        internal OtfSinglePosFormat1()
        {
        }

        /// <summary>
        /// Reads format, coverage offset and value format, then the value record that follows them,
        /// and only then seeks to the coverage table.
        /// </summary>
        internal static OtfSinglePosFormat1 ReduceForm(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfSinglePosFormat1 table = new OtfSinglePosFormat1();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort coverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.nodePosition = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            // Read regardless of the value format word, so a 16-byte record is always consumed
            // here.
            table.parentFilter = OtfValueRecord.Read(stream);
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }
            return table;
        }

        public virtual string AddAspect()
        {
            return "Single adjustment lookup - format 1";
        }
    }
    internal class OtfSinglePosFormat2 : OtfSinglePosTable
    {
        private OtfValueRecord[] rootOutput;

        internal OtfSinglePosFormat2()
        {
        }

        /// <summary>
        /// Value records follow the count directly and are read in place; the coverage table is
        /// read afterwards because seeking there first would lose the read position.
        /// </summary>
        internal static OtfSinglePosFormat2 AllocateSelection(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfSinglePosFormat2 table = new OtfSinglePosFormat2();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort coverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.nodePosition = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            // A count of zero yields an empty array and no records are read.
            ushort valueCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.rootOutput = new OtfValueRecord[(int)valueCount];

            for (int index = 0; index < valueCount; index++)
                table.rootOutput[index] = OtfValueRecord.Read(stream);

            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }
            return table;
        }

        public virtual string AddAspect()
        {
            return "Single adjustment lookup - format 2";
        }
    }

    /// <summary>
    /// A fixed-size value record of eight 16-bit words: the first four are kept as signed values,
    /// the last four are read and dropped.
    /// </summary>
    internal class OtfValueRecord : Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable
    {
        private short nodeInitialized;
        private short idHandle;
        private short optionsSet;
        private short colorList;

        public OtfValueRecord()
        {
        }

        internal static OtfValueRecord Read(System.IO.Stream stream)
        {
            OtfValueRecord value = new OtfValueRecord();
            value.nodeInitialized = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadInt16(stream, ref value.isValid);
            value.idHandle = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadInt16(stream, ref value.isValid);
            value.optionsSet = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadInt16(stream, ref value.isValid);
            value.colorList = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadInt16(stream, ref value.isValid);
            // These reads advance the stream past the remaining four words so the next record
            // starts at the right place; their values are discarded.
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref value.isValid);
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref value.isValid);
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref value.isValid);
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref value.isValid);
            return value;
        }
    }
    /// <summary>
    /// Alternate substitution: each covered glyph maps, by its coverage index, to an alternate set
    /// of glyph ids, and ReduceDomain replaces the glyph with that whole set.
    /// </summary>
    internal class OtfAlternateSubstTable : SubstitutionSubtable
    {
        private ushort generatorLength;
        /// <summary>
        /// Coverage offset, kept as a field and exposed through AttachStore, where the other
        /// readers here keep it only as a local.
        /// </summary>
        private ushort logHeader;
        private CoverageTable containerHeader;
        /// <summary>
        /// Alternate glyph ids indexed [set][alternate]; the set index is the glyph's coverage
        /// index.
        /// </summary>
        private ushort[][] handlerInitialized;

        public OtfAlternateSubstTable()
        {
        }

        internal ushort AllocateFile { get => generatorLength; set => generatorLength = value; }
        internal ushort AttachStore { get => logHeader; set => logHeader = value; }
        internal CoverageTable PrintControl { get => containerHeader; set => containerHeader = value; }
        internal ushort[][] GenerateWindow { get => handlerInitialized; set => handlerInitialized = value; }

        /// <summary>
        /// Here the coverage table is read before the sets, which works because the set offsets are
        /// already held in memory.
        /// </summary>
        internal static OtfAlternateSubstTable Read(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfAlternateSubstTable table = new OtfAlternateSubstTable();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            table.logHeader = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort setCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort[] setOffsets = new ushort[(int)setCount];
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, setOffsets, ref table.isValid);
            if (table.logHeader > 0)
            {
                stream.Seek(start + table.logHeader, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }
            table.handlerInitialized = new ushort[(int)setCount][];

            for (int set = 0; set < setCount; set++)
            {
                // Set offsets are relative to the subtable start; each set is a glyph count
                // followed by that many glyph ids.
                stream.Seek(start + setOffsets[set], System.IO.SeekOrigin.Begin);
                ushort glyphCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
                table.handlerInitialized[set] = new ushort[(int)glyphCount];
                Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, table.handlerInitialized[set], ref table.isValid);
            }
            return table;
        }

        /// <summary>
        /// Returns the input array itself when there is no coverage table. Otherwise builds a new
        /// array in which each covered glyph with a set becomes every glyph of that set and other
        /// glyphs pass through. Example: input [5, 9], glyph 5 at coverage index 0 with set [20,
        /// 21], glyph 9 not covered: output [20, 21, 9]. A covered glyph whose set is empty is
        /// dropped from the output.
        /// </summary>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            System.Collections.Generic.List<ushort> result = new System.Collections.Generic.List<ushort>(variableToken.Length);

            if (containerHeader != null)
            {
                for (int index = 0; index < variableToken.Length; index++)
                {
                    int coverageIndex = containerHeader.GetCoverageIndex(variableToken[index]);
                    // A negative index, meaning not covered, or one beyond the sets read keeps the
                    // glyph as it is.
                    if (coverageIndex >= 0 && coverageIndex < handlerInitialized.Length)
                    {
                        result.AddRange(handlerInitialized[coverageIndex]);
                    }
                    else
                    {
                        result.Add(variableToken[index]);
                    }
                }
                variableToken = result.ToArray();
            }
            return variableToken;
        }

        public virtual string AddAspect()
        {
            return "Alternate lookup";
        }
    }
    /// <summary>
    /// Base for chaining context substitution; Read dispatches to formats 1, 2 or 3 and gives the
    /// result the owning GSUB table so rules can reach its lookup list.
    /// </summary>
    internal class OtfChainContextSubstTable : SubstitutionSubtable
    {
        protected ushort generatorLength;

        /// <summary>
        /// Owning GSUB table, set by Read; the format ReduceDomain methods read its lookup list
        /// through OrderToolbar.
        /// </summary>
        private OtfGsubTable timerInstance;

        public OtfChainContextSubstTable()
        {
        }

        internal ushort AllocateFile { get => generatorLength; set => generatorLength = value; }

        internal OtfGsubTable OrderToolbar { get => timerInstance; set => timerInstance = value; }

        /// <summary>
        /// Returns null when the format word is unreadable or not 1 to 3; otherwise the format
        /// reader parses from the subtable start and the GSUB table is attached afterwards.
        /// </summary>
        internal static OtfChainContextSubstTable Read(System.IO.Stream stream, OtfGsubTable gsubTable)
        {
            OtfChainContextSubstTable table = null;
            bool isValid = true;
            ushort format = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref isValid);
            if (isValid)
            {
                stream.Seek(-2, System.IO.SeekOrigin.Current);
                switch (format)
                {
                    case 1:
                        table = OtfChainContextSubstFormat1.ReduceForm(stream);
                        break;
                    case 2:
                        table = OtfChainContextSubstFormat2.AllocateSelection(stream);
                        break;
                    case 3:
                        table = OtfChainContextSubstFormat3.UpdateStub(stream);
                        break;
                }
            }
            if (table != null)
            {
                table.timerInstance = gsubTable;
            }
            return table;
        }

        /// <summary>
        /// Returns null rather than the input; formats 1 and 2 below override it.
        /// </summary>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            return null;
        }

        public virtual string AddAspect()
        {
            return "Chaining context lookup";
        }
    }

    /// <summary>
    /// Glyph-based chaining rules: the rule set is chosen by the current glyph's coverage index,
    /// and each rule lists exact glyph ids for the rest of the input, the backtrack and the
    /// lookahead.
    /// </summary>
    internal class OtfChainContextSubstFormat1 : OtfChainContextSubstTable
    {
        private CoverageTable containerHeader;
        /// <summary>
        /// Rules indexed [coverage index][rule]; a set stays null when its offset is zero.
        /// </summary>
        private OtfChainRule[][] logCache;

        internal OtfChainContextSubstFormat1()
        {
        }

        /// <summary>
        /// Reads the header and rule set offsets, the coverage table, then each nonzero set: a rule
        /// count, rule offsets relative to the set, and the rules themselves.
        /// </summary>
        internal static OtfChainContextSubstFormat1 ReduceForm(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfChainContextSubstFormat1 table = new OtfChainContextSubstFormat1();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort coverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort setCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort[] setOffsets = new ushort[(int)setCount];
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, setOffsets, ref table.isValid);
            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }
            table.logCache = new OtfChainRule[(int)setCount][];
            for (int set = 0; set < setCount; set++)
            {
                if (setOffsets[set] != 0)
                {
                    stream.Seek(start + setOffsets[set], System.IO.SeekOrigin.Begin);
                    ushort ruleCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
                    ushort[] ruleOffsets = new ushort[(int)ruleCount];
                    Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, ruleOffsets, ref table.isValid);
                    table.logCache[set] = new OtfChainRule[(int)ruleCount];
                    for (int rule = 0; rule < ruleCount; rule++)
                    {
                        // Rule position is subtable start plus set offset plus rule offset, e.g.
                        // 500 + 20 + 8 gives 528.
                        stream.Seek(start + setOffsets[set] + ruleOffsets[rule], System.IO.SeekOrigin.Begin);
                        table.logCache[set][rule] = OtfChainRule.Read(stream);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Scans the input left to right and, at each glyph, tries the rules of its coverage set in
        /// order; the first rule whose input, backtrack and lookahead all match wins. All
        /// comparisons read the original input array, so substitutions written to the result do not
        /// affect later matches. Matched runs are written at the same length and unmatched glyphs
        /// are copied, so the result has the input's length.
        /// </summary>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            System.Collections.Generic.List<ushort> result = new System.Collections.Generic.List<ushort>(variableToken.Length);
            for (int index = 0; index < variableToken.Length; index++)
            {
                bool matched = false;
                int coverageIndex = containerHeader.GetCoverageIndex(variableToken[index]);
                // A glyph that is not covered (-1) or whose index is beyond the rule sets is
                // copied unchanged.
                if (coverageIndex != -1 && coverageIndex < logCache.Length)
                {
                    foreach (OtfChainRule rule in logCache[coverageIndex])
                    {
                        int count = 0;
                        // Input after the first glyph is compared from index + 1; running out of
                        // glyphs leaves count short, so the rule fails.
                        int position = index + 1;
                        for (; position < variableToken.Length && count < rule.ProcessEmulator.Length; position++, count++)
                        {
                            if (variableToken[position] != rule.ProcessEmulator[count])
                            {
                                break;
                            }
                        }
                        if (count == rule.ProcessEmulator.Length)
                        {
                            count = 0;
                            // Backtrack runs leftward: element 0 is compared with the glyph just
                            // before index, element 1 with the one before that.
                            position = index - 1;
                            while (position >= 0 && count < rule.ToggleWindow.Length)
                            {
                                if (variableToken[position] != rule.ToggleWindow[count])
                                {
                                    break;
                                }
                                position--;
                                count++;
                            }
                            if (count == rule.ToggleWindow.Length)
                            {
                                count = 0;
                                // Lookahead starts right after the matched input. Example: index 1
                                // with two further input glyphs starts at 1 + 2 + 1 = 4.
                                position = index + rule.ProcessEmulator.Length + 1;
                                for (; position < variableToken.Length && count < rule.RebuildPciture.Length; position++, count++)
                                {
                                    if (variableToken[position] != rule.RebuildPciture[count])
                                    {
                                        break;
                                    }
                                }
                                if (count == rule.RebuildPciture.Length)
                                {
                                    // Copies the current glyph and the rest of the matched input,
                                    // so sequence index 0 is the glyph at index.
                                    ushort[] matchedInput = new ushort[rule.ProcessEmulator.Length + 1];
                                    System.Array.Copy(variableToken, index, matchedInput, 0, matchedInput.Length);
                                    ushort[] records = rule.UnregisterTreeNode;
                                    count = 0;
                                    // Records are flat pairs of sequence index and lookup index;
                                    // count + 1 < Length stops before a lone trailing value.
                                    for (; count + 1 < records.Length; count += 2)
                                    {
                                        ushort sequenceIndex = records[count];
                                        ushort lookupIndex = records[count + 1];
                                        // A sequence index past the input length skips the record.
                                        if (sequenceIndex > rule.ProcessEmulator.Length)
                                        {
                                            continue;
                                        }
                                        ushort glyph = matchedInput[sequenceIndex];
                                        System.Collections.IList lookups = OrderToolbar.LookupList.ViewDeployment as System.Collections.IList;
                                        // A lookup index out of range, or an entry that is not
                                        // that lookup type, leaves the glyph unchanged.
                                        SubstitutionLookup lookup = lookups != null && lookupIndex < lookups.Count ? lookups[(int)lookupIndex] as SubstitutionLookup : null;
                                        if (lookup != null)
                                        {
                                            // Each record feeds the current value at its position,
                                            // so two records on the same position apply their
                                            // lookups in turn.
                                            glyph = (ushort)(lookup.CheckNode(glyph));
                                        }
                                        matchedInput[sequenceIndex] = glyph;
                                    }
                                    // Every matched input glyph is emitted, with the records'
                                    // substitutions applied.
                                    result.AddRange(matchedInput);
                                    matched = true;
                                    // Skips the rest of the matched input; with the loop's own
                                    // increment the scan resumes at the first lookahead glyph,
                                    // which stays available for further matches. Example: index 1
                                    // with two further input glyphs moves to 3, then 4.
                                    index += rule.ProcessEmulator.Length;
                                    // Stops trying rules for this glyph once one has matched.
                                    break;
                                }
                            }
                        }
                    }
                }
                if (!matched)
                {
                    result.Add(variableToken[index]);
                }
            }
            return result.ToArray();
        }

        public override string AddAspect()
        {
            return "Chaining context lookup - format 1";
        }
    }
    /// <summary>
    /// Class-based chaining rules: the current glyph must be covered, its input class picks the
    /// rule set, and rules compare classes from three class definition tables instead of glyph ids.
    /// </summary>
    internal class OtfChainContextSubstFormat2 : OtfChainContextSubstTable
    {
        private CoverageTable containerHeader;
        /// <summary>
        /// Class definitions for backtrack glyphs, from the backtrack offset; null when that offset
        /// is zero.
        /// </summary>
        private ClassDefinitionTable nextLock;
        /// <summary>
        /// Class definitions for input glyphs, also used to pick the rule set; null when that
        /// offset is zero.
        /// </summary>
        private ClassDefinitionTable lastUserData;
        /// <summary>
        /// Class definitions for lookahead glyphs, from the lookahead offset; null when that offset
        /// is zero.
        /// </summary>
        private ClassDefinitionTable queryCount;
        /// <summary>
        /// Rules indexed [input class][rule]; a set stays null when its offset is zero, which
        /// ReduceDomain checks before iterating.
        /// </summary>
        private ChainedSequenceRule[][] fontHeader;

        internal OtfChainContextSubstFormat2()
        {
        }

        /// <summary>
        /// Reads four offsets and the set offsets, then the coverage and three class tables, then
        /// each nonzero rule set; rule offsets are relative to their set.
        /// </summary>
        internal static OtfChainContextSubstFormat2 AllocateSelection(System.IO.Stream stream)
        {
            long start = stream.Position;
            OtfChainContextSubstFormat2 table = new OtfChainContextSubstFormat2();
            table.generatorLength = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort coverageOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort backtrackClassOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort inputClassOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort lookaheadClassOffset = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort setCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
            ushort[] setOffsets = new ushort[(int)setCount];
            Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, setOffsets, ref table.isValid);

            if (coverageOffset > 0)
            {
                stream.Seek(start + coverageOffset, System.IO.SeekOrigin.Begin);
                table.containerHeader = CoverageTable.Read(stream);
            }

            if (backtrackClassOffset > 0)
            {
                stream.Seek(start + backtrackClassOffset, System.IO.SeekOrigin.Begin);
                table.nextLock = ClassDefinitionTable.Read(stream);
            }

            if (inputClassOffset > 0)
            {
                stream.Seek(start + inputClassOffset, System.IO.SeekOrigin.Begin);
                table.lastUserData = ClassDefinitionTable.Read(stream);
            }

            if (lookaheadClassOffset > 0)
            {
                stream.Seek(start + lookaheadClassOffset, System.IO.SeekOrigin.Begin);
                table.queryCount = ClassDefinitionTable.Read(stream);
            }
            table.fontHeader = new ChainedSequenceRule[(int)setCount][];

            for (int set = 0; set < setCount; set++)
            {
                if (setOffsets[set] != 0)
                {
                    stream.Seek(start + setOffsets[set], System.IO.SeekOrigin.Begin);
                    ushort ruleCount = Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16(stream, ref table.isValid);
                    ushort[] ruleOffsets = new ushort[(int)ruleCount];
                    Mivoza.Pdf.Graphics.Fonts.Otf.OtfTable.ReadUInt16Values(stream, ruleOffsets, ref table.isValid);
                    table.fontHeader[set] = new ChainedSequenceRule[(int)ruleCount];
                    for (int rule = 0; rule < ruleCount; rule++)
                    {
                        stream.Seek(start + setOffsets[set] + ruleOffsets[rule], System.IO.SeekOrigin.Begin);
                        table.fontHeader[set][rule] = ChainedSequenceRule.Read(stream);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Same scan as format 1, except the coverage index only gates matching and the rule set is
        /// picked by the glyph's input class. Each rule entry holds a class number, compared with
        /// the class that the matching definition table gives for the glyph at that position.
        /// </summary>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            System.Collections.Generic.List<ushort> result = new System.Collections.Generic.List<ushort>(variableToken.Length);

            for (int index = 0; index < variableToken.Length; index++)
            {
                bool matched = false;
                int coverageIndex = containerHeader.GetCoverageIndex(variableToken[index]);
                if (coverageIndex != -1)
                {
                    // A class of -1, a class beyond the rule sets, or a set with no rules stored
                    // leaves the glyph unmatched. Example: class 2 with three sets uses
                    // fontHeader[2].
                    int glyphClass = lastUserData.GetClass(variableToken[index]);
                    if (glyphClass != -1 && glyphClass < fontHeader.Length && fontHeader[glyphClass] != null)
                    {
                        foreach (ChainedSequenceRule rule in fontHeader[glyphClass])
                        {
                            int count = 0;
                            int position = index + 1;
                            for (; position < variableToken.Length && count < rule.ProcessEmulator.Length; position++, count++)
                            {
                                // The foreach has already evaluated fontHeader[glyphClass], so
                                // reusing glyphClass for these comparisons does not change which
                                // set is iterated.
                                glyphClass = lastUserData.GetClass(variableToken[position]);
                                if (glyphClass != rule.ProcessEmulator[count])
                                    break;
                            }
                            if (count == rule.ProcessEmulator.Length)
                            {
                                count = 0;
                                position = index - 1;
                                while (position >= 0 && count < rule.ToggleWindow.Length)
                                {
                                    // Backtrack glyphs are classed by the backtrack table, walking
                                    // left from index - 1.
                                    glyphClass = nextLock.GetClass(variableToken[position]);
                                    if (glyphClass != rule.ToggleWindow[count])
                                        break;
                                    position--;
                                    count++;
                                }
                                if (count == rule.ToggleWindow.Length)
                                {
                                    count = 0;
                                    // Lookahead starts right after the matched input and uses the
                                    // lookahead class table.
                                    position = index + rule.ProcessEmulator.Length + 1;
                                    while (position < variableToken.Length && count < rule.RebuildPciture.Length)
                                    {
                                        glyphClass = queryCount.GetClass(variableToken[position]);
                                        if (glyphClass != rule.RebuildPciture[count])
                                            break;
                                        position++;
                                        count++;
                                    }
                                    if (count == rule.RebuildPciture.Length)
                                    {
                                        ushort[] matchedInput = new ushort[rule.ProcessEmulator.Length + 1];
                                        System.Array.Copy(variableToken, index, matchedInput, 0, matchedInput.Length);
                                        // Records are processed as in format 1: flat pairs,
                                        // sequence indexes past the input skipped, lookups taken
                                        // from the owning table's list.
                                        ushort[] records = rule.UnregisterTreeNode;
                                        count = 0;
                                        for (; count + 1 < records.Length; count += 2)
                                        {
                                            ushort sequenceIndex = records[count];
                                            ushort lookupIndex = records[count + 1];
                                            if (sequenceIndex > rule.ProcessEmulator.Length)
                                            {
                                                continue;
                                            }
                                            // As in format 1, sequence index 0 takes the current
                                            // glyph. Other indexes take the matched input glyph
                                            // at that position.
                                            ushort glyph = matchedInput[sequenceIndex];
                                            System.Collections.IList lookups = OrderToolbar.LookupList.ViewDeployment as System.Collections.IList;
                                            SubstitutionLookup lookup = lookups != null && lookupIndex < lookups.Count ? lookups[(int)lookupIndex] as SubstitutionLookup : null;
                                            if (lookup != null)
                                            {
                                                glyph = (ushort)(lookup.CheckNode(glyph));
                                            }
                                            matchedInput[sequenceIndex] = glyph;
                                        }
                                        result.AddRange(matchedInput);
                                        matched = true;
                                        // Resumes after the matched input, as in format 1, so the
                                        // result keeps the input's length.
                                        index += rule.ProcessEmulator.Length;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (!matched)
                {
                    result.Add(variableToken[index]);
                }
            }
            return result.ToArray();
        }

        public override string AddAspect()
        {
            return "Chaining context lookup - format 2";
        }
    }
}
