/*
 * Parses a GPOS chained-context positioning subtable in its coverage-based layout (format 3).
 * UpdateStub reads the header strictly in order: the format word, then the backtrack, input and
 * lookahead coverage offset lists, each preceded by its own count, then the lookup records. Only
 * after that does it seek to read each coverage table, with offsets taken from the subtable start.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class ChainedContextPositioningFormat3 : OtfChainContextPosTable
{
    /// <summary>
    /// Backtrack, input and lookahead coverage tables, one slot per offset; a zero offset leaves
    /// its slot null.
    /// </summary>
    private CoverageTable[] lastKeywords;
    private CoverageTable[] parentLine;
    private CoverageTable[] lastHandler;
    /// <summary>
    /// Lookup records kept flat as pairs: entry 2n is the sequence index and 2n+1 the lookup index,
    /// so 3 records take 6 values.
    /// </summary>
    private ushort[] lastCancel;

    internal ChainedContextPositioningFormat3()
    {
    }

    internal static ChainedContextPositioningFormat3 UpdateStub(Stream stream)
    {
        long position = stream.Position;
        var deploymentSet = new ChainedContextPositioningFormat3();
        deploymentSet.generatorLength = OtfTable.ReadUInt16(stream, ref deploymentSet.isValid);
        // Each count is read just before its own list because the header interleaves them; reading
        // all counts first would misread every value after the first list.
        ushort backtrackCount = OtfTable.ReadUInt16(stream, ref deploymentSet.isValid);
        ushort[] array = new ushort[(int)backtrackCount];
        OtfTable.ReadUInt16Values(stream, array, ref deploymentSet.isValid);
        deploymentSet.lastKeywords = new CoverageTable[(int)backtrackCount];
        ushort inputCount = OtfTable.ReadUInt16(stream, ref deploymentSet.isValid);
        ushort[] array2 = new ushort[(int)inputCount];
        OtfTable.ReadUInt16Values(stream, array2, ref deploymentSet.isValid);
        deploymentSet.parentLine = new CoverageTable[(int)inputCount];
        ushort lookaheadCount = OtfTable.ReadUInt16(stream, ref deploymentSet.isValid);
        ushort[] array3 = new ushort[(int)lookaheadCount];
        OtfTable.ReadUInt16Values(stream, array3, ref deploymentSet.isValid);
        deploymentSet.lastHandler = new CoverageTable[(int)lookaheadCount];
        ushort lookupCount = OtfTable.ReadUInt16(stream, ref deploymentSet.isValid);
        deploymentSet.lastCancel = new ushort[(int)lookupCount * 2];
        OtfTable.ReadUInt16Values(stream, deploymentSet.lastCancel, ref deploymentSet.isValid);
        // Seeking starts only here, after the entire header has been read in sequence.
        for (int i = 0; i < backtrackCount; i++)
        {
            if (array[i] > 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                deploymentSet.lastKeywords[i] = CoverageTable.Read(stream);
            }
        }

        for (int j = 0; j < inputCount; j++)
        {
            if (array2[j] > 0)
            {
                stream.Seek(position + array2[j], SeekOrigin.Begin);
                deploymentSet.parentLine[j] = CoverageTable.Read(stream);
            }
        }

        for (int k = 0; k < lookaheadCount; k++)
        {
            if (array3[k] > 0)
            {
                stream.Seek(position + array3[k], SeekOrigin.Begin);
                deploymentSet.lastHandler[k] = CoverageTable.Read(stream);
            }
        }

        return deploymentSet;
    }

    public override string AddAspect()
    {
        return "Chaining context lookup - format 3";
    }
}
