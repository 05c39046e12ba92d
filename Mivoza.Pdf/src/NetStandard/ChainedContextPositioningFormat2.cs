/*
 * Parses a GPOS chained-context positioning subtable in its class-based layout (format 2) from a
 * font stream. AllocateSelection first records where the subtable starts. It then reads the fixed
 * header and the rule-set offset list in sequence. After that it seeks to each coverage table,
 * class definition and rule they point to, and resolves each offset from the recorded start. Rule
 * offsets are nested: each is relative to its own rule set, and the rule set is relative to the
 * subtable.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class ChainedContextPositioningFormat2 : OtfChainContextPosTable
{
    /// <summary>
    /// Coverage table read from the first header offset; it stays null when that offset is zero.
    /// </summary>
    private CoverageTable containerHeader;
    /// <summary>
    /// Class definitions come from the second, third and fourth header offsets, which in OpenType
    /// order are backtrack, input and lookahead; each stays null when its offset is zero.
    /// </summary>
    private ClassDefinitionTable nextLock;
    private ClassDefinitionTable lastUserData;
    private ClassDefinitionTable queryCount;
    /// <summary>
    /// Rules indexed by rule set, then by rule; a rule set whose offset is zero leaves a null row.
    /// </summary>
    private ChainedSequenceRule[][] fontHeader;

    internal ChainedContextPositioningFormat2()
    {
    }

    internal static ChainedContextPositioningFormat2 AllocateSelection(Stream stream)
    {
        // Every later offset is measured from this start, so it must be captured before anything
        // is read.
        long position = stream.Position;
        var topicToken = new ChainedContextPositioningFormat2();
        topicToken.generatorLength = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
        ushort offset2 = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
        ushort offset3 = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
        ushort offset4 = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
        ushort setCount = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
        // The whole offset list is read now, while the stream still sits in the header, because
        // the seeks below move it away.
        ushort[] array = new ushort[(int)setCount];
        OtfTable.ReadUInt16Values(stream, array, ref topicToken.isValid);
        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            topicToken.containerHeader = CoverageTable.Read(stream);
        }

        if (offset2 > 0)
        {
            stream.Seek(position + offset2, SeekOrigin.Begin);
            topicToken.nextLock = ClassDefinitionTable.Read(stream);
        }

        if (offset3 > 0)
        {
            stream.Seek(position + offset3, SeekOrigin.Begin);
            topicToken.lastUserData = ClassDefinitionTable.Read(stream);
        }

        if (offset4 > 0)
        {
            stream.Seek(position + offset4, SeekOrigin.Begin);
            topicToken.queryCount = ClassDefinitionTable.Read(stream);
        }

        topicToken.fontHeader = new ChainedSequenceRule[(int)setCount][];
        for (int i = 0; i < setCount; i++)
        {
            if (array[i] != 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                ushort ruleCount = OtfTable.ReadUInt16(stream, ref topicToken.isValid);
                ushort[] array2 = new ushort[(int)ruleCount];
                OtfTable.ReadUInt16Values(stream, array2, ref topicToken.isValid);
                topicToken.fontHeader[i] = new ChainedSequenceRule[(int)ruleCount];
                for (int j = 0; j < ruleCount; j++)
                {
                    // Example: a subtable at 1000 with rule set offset 40 and rule offset 12 reads
                    // the rule at 1052.
                    stream.Seek(position + array[i] + array2[j], SeekOrigin.Begin);
                    topicToken.fontHeader[i][j] = ChainedSequenceRule.Read(stream);
                }
            }
        }

        // The stream is left wherever the last nested read stopped, so callers seek before reading
        // further.
        return topicToken;
    }

    public override string AddAspect()
    {
        return "Chaining context lookup - format 2";
    }
}
