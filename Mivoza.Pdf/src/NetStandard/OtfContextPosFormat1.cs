/*
 * Parses a GPOS context positioning subtable in its glyph-based layout (format 1): a coverage
 * table plus, for each covered glyph, a set of sequence rules. All offsets resolve from the
 * subtable start captured on entry, and each rule's offset is added to its rule set's offset.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfContextPosFormat1 : OtfContextPosTable
{
    private CoverageTable containerHeader;
    /// <summary>
    /// Indexed by rule set, then by rule; rows for zero set offsets stay null.
    /// </summary>
    private SequenceRule[][] timerCount;

    internal OtfContextPosFormat1()
    {
    }

    internal static OtfContextPosFormat1 ReduceForm(Stream stream)
    {
        long position = stream.Position;
        var projectToken = new OtfContextPosFormat1();
        projectToken.generatorLength = OtfTable.ReadUInt16(stream, ref projectToken.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref projectToken.isValid);
        ushort setCount = OtfTable.ReadUInt16(stream, ref projectToken.isValid);
        ushort[] array = new ushort[(int)setCount];
        // The rule-set offsets are read before any seek, since seeking leaves the header.
        OtfTable.ReadUInt16Values(stream, array, ref projectToken.isValid);
        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            projectToken.containerHeader = CoverageTable.Read(stream);
        }

        projectToken.timerCount = new SequenceRule[(int)setCount][];
        for (int i = 0; i < setCount; i++)
        {
            if (array[i] != 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                ushort ruleCount = OtfTable.ReadUInt16(stream, ref projectToken.isValid);
                ushort[] array2 = new ushort[(int)ruleCount];
                OtfTable.ReadUInt16Values(stream, array2, ref projectToken.isValid);
                projectToken.timerCount[i] = new SequenceRule[(int)ruleCount];
                for (int j = 0; j < ruleCount; j++)
                {
                    // Example: start 200, set offset 16 and rule offset 6 read the rule at 222.
                    stream.Seek(position + array[i] + array2[j], SeekOrigin.Begin);
                    projectToken.timerCount[i][j] = SequenceRule.Read(stream);
                }
            }
        }

        return projectToken;
    }

    public override string AddAspect()
    {
        return "Context lookup - format 1";
    }
}
