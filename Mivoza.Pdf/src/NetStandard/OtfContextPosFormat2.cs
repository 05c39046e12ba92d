/*
 * Parses a GPOS context positioning subtable in its class-based layout (format 2): a coverage
 * table, one class definition, and rule sets indexed by class. The header fields and the rule-set
 * offset list are read in order. The coverage table, the class definition and each rule are then
 * reached by seeking from the subtable start, with rules found through their set's offset.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfContextPosFormat2 : OtfContextPosTable
{
    private CoverageTable containerHeader;
    /// <summary>
    /// Class definition from the second header offset; it stays null when that offset is zero.
    /// </summary>
    private ClassDefinitionTable logLength;
    /// <summary>
    /// Indexed by rule set, then by rule; a zero set offset leaves the row null.
    /// </summary>
    private SequenceRule[][] timerCount;

    internal OtfContextPosFormat2()
    {
    }

    internal static OtfContextPosFormat2 AllocateSelection(Stream stream)
    {
        long position = stream.Position;
        var projectQueue = new OtfContextPosFormat2();
        projectQueue.generatorLength = OtfTable.ReadUInt16(stream, ref projectQueue.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref projectQueue.isValid);
        ushort offset2 = OtfTable.ReadUInt16(stream, ref projectQueue.isValid);
        ushort setCount = OtfTable.ReadUInt16(stream, ref projectQueue.isValid);
        ushort[] array = new ushort[(int)setCount];
        // All offsets are taken while the stream is still in the header, before any seek moves it.
        OtfTable.ReadUInt16Values(stream, array, ref projectQueue.isValid);
        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            projectQueue.containerHeader = CoverageTable.Read(stream);
        }

        if (offset2 > 0)
        {
            stream.Seek(position + offset2, SeekOrigin.Begin);
            projectQueue.logLength = ClassDefinitionTable.Read(stream);
        }

        projectQueue.timerCount = new SequenceRule[(int)setCount][];
        for (int i = 0; i < setCount; i++)
        {
            if (array[i] != 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                ushort ruleCount = OtfTable.ReadUInt16(stream, ref projectQueue.isValid);
                ushort[] array2 = new ushort[(int)ruleCount];
                OtfTable.ReadUInt16Values(stream, array2, ref projectQueue.isValid);
                projectQueue.timerCount[i] = new SequenceRule[(int)ruleCount];
                for (int j = 0; j < ruleCount; j++)
                {
                    // Start plus set offset plus rule offset, because rule offsets are relative to
                    // their set.
                    stream.Seek(position + array[i] + array2[j], SeekOrigin.Begin);
                    projectQueue.timerCount[i][j] = SequenceRule.Read(stream);
                }
            }
        }

        return projectQueue;
    }

    public override string AddAspect()
    {
        return "Context lookup - format 2";
    }
}
