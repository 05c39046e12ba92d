using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Parses a chaining context positioning subtable in format 2, which uses three class definitions
/// for backtrack, input and lookahead glyphs.
/// </summary>
internal class ChainedContextPositioningFormat2 : OtfChainContextPosTable
{
    private CoverageTable containerHeader;
    private ClassDefinitionTable nextLock;
    private ClassDefinitionTable lastUserData;
    private ClassDefinitionTable queryCount;
    private ChainedSequenceRule[][] fontHeader;

    internal ChainedContextPositioningFormat2()
    {
    }

    /// <summary>
    /// All offsets are relative to the stream position on entry; the header fields must be read in
    /// the order shown.
    /// </summary>
    internal static ChainedContextPositioningFormat2 AllocateSelection(Stream variableToken)
    {
        long position = variableToken.Position;
        var topicToken = new ChainedContextPositioningFormat2();
        topicToken.generatorLength = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
        ushort offset = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
        ushort offset2 = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
        ushort offset3 = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
        ushort offset4 = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
        ushort setCount = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
        ushort[] array = new ushort[(int)setCount];
        // Class set offsets are read in the header, before any seek, because later seeks lose the
        // header position.
        OtfTable.ReadUInt16Values(variableToken, array, ref topicToken.isValid);
        if (offset > 0)
        {
            variableToken.Seek(position + offset, SeekOrigin.Begin);
            topicToken.containerHeader = CoverageTable.CheckTreeNode(variableToken);
        }

        // Each class definition is optional; a zero offset leaves its field null.
        if (offset2 > 0)
        {
            variableToken.Seek(position + offset2, SeekOrigin.Begin);
            topicToken.nextLock = ClassDefinitionTable.CheckTreeNode(variableToken);
        }

        if (offset3 > 0)
        {
            variableToken.Seek(position + offset3, SeekOrigin.Begin);
            topicToken.lastUserData = ClassDefinitionTable.CheckTreeNode(variableToken);
        }

        if (offset4 > 0)
        {
            variableToken.Seek(position + offset4, SeekOrigin.Begin);
            topicToken.queryCount = ClassDefinitionTable.CheckTreeNode(variableToken);
        }

        topicToken.fontHeader = new ChainedSequenceRule[(int)setCount][];
        for (int i = 0; i < setCount; i++)
        {
            // A zero class set offset means no rules for that class, so that entry stays null.
            if (array[i] != 0)
            {
                variableToken.Seek(position + array[i], SeekOrigin.Begin);
                ushort ruleCount = OtfTable.ReadUInt16(variableToken, ref topicToken.isValid);
                ushort[] array2 = new ushort[(int)ruleCount];
                OtfTable.ReadUInt16Values(variableToken, array2, ref topicToken.isValid);
                topicToken.fontHeader[i] = new ChainedSequenceRule[(int)ruleCount];
                for (int j = 0; j < ruleCount; j++)
                {
                    // Class rule offsets are relative to their class set, so both offsets are
                    // added to the subtable start.
                    variableToken.Seek(position + array[i] + array2[j], SeekOrigin.Begin);
                    topicToken.fontHeader[i][j] = ChainedSequenceRule.CheckTreeNode(variableToken);
                }
            }
        }

        return topicToken;
    }

    public override string AddAspect()
    {
        return "Chaining context lookup - format 2";
    }
}
