/*
 * Parses a GPOS chained-context positioning subtable in its glyph-based layout (format 1): a
 * coverage table and, for each covered glyph, a set of chained rules. The header and rule-set
 * offsets are read in sequence first. Each set is then reached by seeking, its rule offsets are
 * read, and each rule is read from the set start plus its rule offset.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfChainContextPosFormat1 : OtfChainContextPosTable
{
    private CoverageTable containerHeader;
    /// <summary>
    /// One row per rule set; a zero rule-set offset leaves its row null, while a set with no rules
    /// gives an empty row.
    /// </summary>
    private OtfChainRule[][] logCache;

    internal OtfChainContextPosFormat1()
    {
    }

    internal static OtfChainContextPosFormat1 ReduceForm(Stream stream)
    {
        long position = stream.Position;
        var nodeInfo = new OtfChainContextPosFormat1();
        nodeInfo.generatorLength = OtfTable.ReadUInt16(stream, ref nodeInfo.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref nodeInfo.isValid);
        ushort setCount = OtfTable.ReadUInt16(stream, ref nodeInfo.isValid);
        ushort[] array = new ushort[(int)setCount];
        // All rule-set offsets are read before any seek, since the first seek leaves the header.
        OtfTable.ReadUInt16Values(stream, array, ref nodeInfo.isValid);
        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            nodeInfo.containerHeader = CoverageTable.Read(stream);
        }

        nodeInfo.logCache = new OtfChainRule[(int)setCount][];
        for (int i = 0; i < setCount; i++)
        {
            if (array[i] != 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                ushort ruleCount = OtfTable.ReadUInt16(stream, ref nodeInfo.isValid);
                ushort[] array2 = new ushort[(int)ruleCount];
                OtfTable.ReadUInt16Values(stream, array2, ref nodeInfo.isValid);
                nodeInfo.logCache[i] = new OtfChainRule[(int)ruleCount];
                for (int j = 0; j < ruleCount; j++)
                {
                    // Rule offsets are relative to their rule set, so both offsets are added to
                    // the subtable start; with start 300, set 20 and rule 4 the rule is at 324.
                    stream.Seek(position + array[i] + array2[j], SeekOrigin.Begin);
                    nodeInfo.logCache[i][j] = OtfChainRule.Read(stream);
                }
            }
        }

        return nodeInfo;
    }

    public override string AddAspect()
    {
        return "Chaining context lookup - format 1";
    }
}
